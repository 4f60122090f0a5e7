using UnityEngine;

namespace Play
{
	/// <summary>
	/// SceneTraining, the skipping rope: the player (trainingController, its hop, the Digit face), the rope
	/// (ropeController on its root, turned by its Animator) over the "floor" it raycasts to, and the GUI prefab with
	/// GUIPlayerTraining that the player instantiates.
	/// </summary>
	static class SceneTraining
	{
		/// <summary>Degrees the rope clip turns in a second at speed 1; the rope plays it at its "speed" (0.2 to 0.5).</summary>
		const float RopeTurn = 720f;
		/// <summary>The hop's length: it lands before trainingController releases "jump" (0.2 s).</summary>
		const float Hop = 0.18f;

		[Scene("SceneTraining")]
		static void Build()
		{
			var floor = Make.Object("floor", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
			floor.center = new Vector3(0, -0.5f, 0);
			floor.size = new Vector3(4, 1, 4);

			var player = Make.Object("Player", null, typeof(Animator), typeof(AudioSource));
			player.tag = "Player";
			player.GetComponent<Animator>().states.Add(new AnimatorState { name = "jump", when = a => a.GetBool("jump"), length = Hop,
				curves = (t, time) => t.localPosition = new Vector3(0, 0.5f * Mathf.Sin(Mathf.PI * Mathf.Min(time / Hop, 1f)), 0) });
			var digit = Make.Object("Digit", player.transform, typeof(SkinnedMeshRenderer));
			digit.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = "Digit", blendShapeCount = 9 };
			digit.AddComponent<digitBlendShapes>();
			var tc = player.AddComponent<trainingController>();
			tc._GUI = BuildGUI();
			tc.jumpSound = Make.Clip("jump", 0.3f);
			tc.knockSound = Make.Clip("knock", 0.3f);
			tc.ughSound = Make.Clip("ugh", 0.6f);
			tc.dustParticle = Engine.MakeAsset(Make.Object("dustParticle", null, typeof(ParticleSystem)));
			tc.cryParticle = Engine.MakeAsset(Make.Object("cryParticle", null, typeof(ParticleSystem)));
			tc.cryPos = Make.Object("cryPos", player.transform).transform;
			tc.cryPos.localPosition = new Vector3(0, 1.6f, 0.2f);

			// The rope turns about x, downwards from its rest pose (-140) through the player's feet; its local right
			// runs along the rope and meets the floor while the rope is low.
			var rope = Make.Object("rope", null, typeof(Animator));
			rope.transform.position = new Vector3(0, 1f, 0);
			rope.transform.localEulerAngles = new Vector3(-140f, 0, -90f);
			rope.GetComponent<Animator>().states.Add(new AnimatorState { name = "ropeAnim", length = 360f / RopeTurn, speedParameter = "speed",
				curves = (t, time) => t.localEulerAngles = new Vector3(-140f - RopeTurn * time, 0, -90f) });
			var rc = rope.AddComponent<ropeController>();
			rc.ropeGO = rope;
			rc.ropePos = Make.Object("ropePos").transform;
			rc.ropePos.position = rope.transform.position;
		}

		static GameObject BuildGUI()
		{
			var root = Make.Panel("GUI_Player", null);
			var gui = root.gameObject.AddComponent<GUIPlayerTraining>();
			gui.countDownText = Make.Text("countDownText", root);
			gui.infoPanel = Make.Panel("infoPanel", root);
			gui.jumpsText = Make.Text("jumpsText", gui.infoPanel);
			gui.faultsText = Make.Text("faultsText", gui.infoPanel);
			gui.pointsText = Make.Text("pointsText", gui.infoPanel);
			gui.stamine = Make.Image("stamine", root);
			gui.btnJump = Make.Button("btnJump", root, gui, "getTouches", "jump", "Jump");
			Make.Button("btnBack", root, gui, "getTouches", "buttonBack", "Back");
			return Engine.MakeAsset(root.gameObject);
		}
	}
}
