using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// TestRunner, a developer's test scene with no way in from the game (the host's --scene): a runner with
	/// playerTest on a floor, its sliders (deltaSpeed, speedLimit, inclination) and the Auto Run toggle, its face
	/// with useBlendShapes, and the camera with cameraTest that follows it.
	/// </summary>
	static class TestRunner
	{
		[Scene("TestRunner")]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			var floor = Make.Object("floor", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
			floor.center = new Vector3(100, -0.5f, 0);
			floor.size = new Vector3(300, 1, 20);

			var runner = Runners.Body("runner", "Player");
			var face = runner.GetComponentInChildren<SkinnedMeshRenderer>().gameObject;
			face.AddComponent<useBlendShapes>();
			var test = runner.AddComponent<playerTest>();
			var canvas = Make.Panel("Canvas", null);
			canvas.gameObject.AddComponent<Canvas>();
			test.slideDelta = Make.Slider("slideDelta", canvas, 2f);
			test.deltaValue = Make.Text("deltaValue", canvas);
			test.slideLimit = Make.Slider("slideLimit", canvas, 15f);
			test.limitValue = Make.Text("limitValue", canvas);
			test.slideInclin = Make.Slider("slideInclin", canvas, 45f);
			test.slideInclin.minValue = -45f;
			test.inclinValue = Make.Text("inclinValue", canvas);
			test.toggleAuto = Make.Panel("toggleAuto", canvas).gameObject.AddComponent<Toggle>();
			Make.Text("toggleAutoLabel", test.toggleAuto.transform, "Auto Run");

			var camera = Make.Object("Main Camera", null, typeof(Camera), typeof(AudioListener));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0.5f, 2f, -8f);
			camera.AddComponent<cameraTest>();
		}
	}
}
