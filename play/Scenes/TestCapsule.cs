using UnityEngine;
using UnityEngine.Networking;

namespace Play
{
	/// <summary>
	/// TestCapsule, the developer's network test scene with no way in from the game (the host's --scene): this
	/// device hosts, and its player, a capsule with PlayerCapsuleCtrl and PlayerSyncPos, is spawned as the local
	/// player (arrow keys: the host's `key Horizontal|Vertical VALUE`); the camera (CameraController) flies in along
	/// its two points, then the capsule's controller keeps it 5 behind.
	/// </summary>
	static class TestCapsule
	{
		[Scene("TestCapsule")]
		static void Build()
		{
			var floor = Make.Object("floor", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
			floor.center = new Vector3(0, -0.5f, 0);
			floor.size = new Vector3(40, 1, 40);

			var camera = Make.Object("Main Camera", null, typeof(Camera), typeof(AudioListener));
			camera.tag = "MainCamera";
			var fly = camera.AddComponent<CameraController>();
			fly.moveDuration = 1f;
			fly.cameraPos = new[] { Make.Object("CameraPos1").transform, Make.Object("CameraPos2").transform };
			fly.cameraPos[0].position = camera.transform.position = new Vector3(0, 6, -12);
			fly.cameraPos[1].position = new Vector3(0, 1, -5);

			var capsule = Make.Object("PlayerCapsule", null, typeof(MeshRenderer), typeof(CapsuleCollider), typeof(NetworkIdentity));
			capsule.GetComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
			capsule.AddComponent<PlayerCapsuleCtrl>();
			capsule.AddComponent<PlayerSyncPos>();
			capsule.GetComponent<NetworkIdentity>().Spawn(true, true, true);
		}
	}
}
