using UnityEngine;

namespace Play
{
	/// <summary>
	/// SceneEvent-05-(High Jump), reached from the main menu's heights (HeightsManager.callScene): the common race
	/// scene without its replay, the runway ("piso") with the take-off zone between the "inZone" and "outZone"
	/// triggers, the bar ("horizontalBar", HorizontalBar, raised by the referee to the chosen height) and the mat
	/// ("colchoneta") behind it, the track's edge beside the runway's lane ("TrackEdge": a runner lying on the runway,
	/// short of the mat, touches it; one running does not); the height and attempt texts, and the result panel with
	/// the three attempt marks.
	/// </summary>
	static class SceneHighJump
	{
		[Scene("SceneEvent-05-(High Jump)")]
		static void Build()
		{
			var manager = CampaignRace.Build(new Vector3(40, 10, -25), new Vector3(15, 5, -12), new Vector3(4.33f, 1.65f, -5.4f));
			manager.replay = false;
			var gui = manager._GUI.GetComponent<GUIManagerCampaign>();
			var canvas = gui.transform;
			manager.heightTXT = Make.Text("HeightTXT", canvas);
			manager.attemptTXT = Make.Text("AttemptTXT", canvas);

			var result = gui.transitionHeightGUI = Make.Panel("TransitionHeightPanel", canvas, false);
			gui.marks = new[] { Make.Image("Mark1", result), Make.Image("Mark2", result), Make.Image("Mark3", result) };
			gui.heightTXT = Make.Text("HeightResult", result);
			gui.btnNext = Make.Button("BtnNextHeight", result, gui, "buttonRetry", label: "Next").GetComponent<RectTransform>();
			Make.Button("BtnHomeHeight", result, gui, "buttonHome", label: "Home");

			CampaignRace.Box("piso", new Vector3(25, -0.5f, 0), new Vector3(80, 1, 20), false);
			CampaignRace.Box("TrackEdge", new Vector3(25, -0.5f, 5.3f), new Vector3(80, 1, 9.4f), false);
			CampaignRace.Box("inZone", new Vector3(20.5f, 2, 0), new Vector3(0.2f, 4, 4), true);
			CampaignRace.Box("outZone", new Vector3(25.5f, 2, 0), new Vector3(0.2f, 4, 4), true);
			var bar = CampaignRace.Box("horizontalBar", new Vector3(28, 1, 0), new Vector3(0.05f, 0.05f, 4), false);
			var body = bar.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.constraints = RigidbodyConstraints.FreezeAll;
			bar.AddComponent<HorizontalBar>();
			CampaignRace.Box("colchoneta", new Vector3(32.3f, 0.3f, 0), new Vector3(8, 0.6f, 6), false);
		}
	}
}
