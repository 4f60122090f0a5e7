using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Play
{
	/// <summary>
	/// SceneEvent4Campaign, the 100 m freestyle against a campaign opponent: the common race scene with the
	/// swimming camera (CameraController) and no replay, the pool, the swimmers' prefabs
	/// (characters/Principal/swimming/nameSwim, characters/campaign/swimming/oppSwim) and the swimming HUD.
	/// The swimmers stand on the blocks at x 0, 2 above the water (player lane z 0, opponent z 1.5, yubi z -3),
	/// dive toward +x, the player onto "floorCollider" (its top at y 0.5, where the player swims), turn at the
	/// far wall and finish back under the blocks.
	/// </summary>
	static class SceneEvent4Campaign
	{
		/// <summary>Each opponent's pace in the water (its inspector's speed), in the order the event meets them.</summary>
		static readonly (string name, float speed)[] opponents = { ("toe", 2f), ("thumby", 2.15f), ("yubi", 2.3f), ("pinky", 2.45f) };
		/// <summary>The turn at the wall ("girar"): its clip ends with the turnAround(int) event.</summary>
		const float Turn = 1f;

		[Scene("SceneEvent4Campaign")]
		static void Build()
		{
			var manager = CampaignRace.Build(new Vector3(25, 16, -22), new Vector3(12, 11, -14), new Vector3(4, 8, -9));
			manager.replay = false;
			// the strokes are not counted: the result has no tap total
			var result = GameObject.Find("GUI").GetComponent<GUIManagerCampaign>();
			Object.DestroyImmediate(result.touchesTotalTXT.gameObject);
			result.touchesTotalTXT = null;
			var camera = GameObject.Find("Main Camera");
			var flyIn = camera.GetComponent<CameraControllerCampaign>();
			camera.AddComponent<CameraController>().cameraPos = flyIn.cameraPos;
			Object.DestroyImmediate(flyIn);
			GameObject.Find("playerPosition").transform.position = new Vector3(0, 2, 0);
			GameObject.Find("Spawn Position 2").transform.position = new Vector3(0, 2, 1.5f);
			Make.Object("Spawn Position 3", null).transform.position = new Vector3(0, 2, -3);
			Make.Object("TouchTrail", null);

			CampaignRace.Box("floorCollider", new Vector3(14, 0, 0), new Vector3(40, 1, 12), false);
			CampaignRace.Box("splashColl", new Vector3(4, 0, 0), new Vector3(4, 1, 8), true);
			// the sink starts 1.5 before the turn, so the swimmer turns before the push-off circle's window (1.8 s)
			CampaignRace.Box("toSink", new Vector3(27, 0.5f, 0), new Vector3(0.2f, 3, 8), true);
			CampaignRace.Box("FlagTurn", new Vector3(28.5f, 0.5f, 0), new Vector3(0.2f, 3, 8), true);
			// in the water only, so the swimmers on the blocks and in the dive pass over it
			CampaignRace.Box("Finish", new Vector3(1, 0.25f, 0), new Vector3(0.2f, 2.5f, 8), true).tag = "Finish";
		}

		static string Name(string path) => path.Substring(path.LastIndexOf('/') + 1);

		[Prefab("characters/Principal/swimming/")]
		static GameObject Player(string path)
		{
			string name = Name(path).Replace("Swim", "");
			if (!Runners.Characters.Contains(name) || path != "characters/Principal/swimming/" + name + "Swim") return null;
			var swimmer = Swimmer(name, "Player");
			// the water slows the swimmer between strokes
			swimmer.GetComponent<Rigidbody>().drag = 0.25f;
			var controller = swimmer.AddComponent<PlayerControllerSwimming>();
			controller.m_GUI = Hud();
			controller.swimmSound = Make.Clip("swimming-loop");
			controller.coughSound = Make.Clip("cough", 0.8f);
			Make.Fill(controller);
			return swimmer;
		}

		[Prefab("characters/campaign/swimming/")]
		static GameObject Opponent(string path)
		{
			var pace = opponents.FirstOrDefault(o => path == "characters/campaign/swimming/" + o.name + "Swim");
			if (pace.name == null) return null;
			var swimmer = Swimmer(pace.name, "Opponent");
			// its script moves it through the water, physics does not
			swimmer.GetComponent<Rigidbody>().isKinematic = true;
			var controller = swimmer.AddComponent<OppControllerSwimming>();
			controller.speed = pace.speed;
			Make.Fill(controller);
			return swimmer;
		}

		/// <summary>A runner's body (Runners.Body) as a swimmer: its face's BlendshapesManager, and the turn in its Animator.</summary>
		static GameObject Swimmer(string name, string tag)
		{
			var swimmer = Runners.Body(name, tag);
			swimmer.name = name + "Swim";
			swimmer.AddComponent<BlendshapesManager>();
			swimmer.GetComponent<Animator>().states.Add(new AnimatorState { name = "girar", when = a => a.GetBool("girar"), length = Turn,
				eventMethod = "turnAround", eventArgument = 0, eventTime = Turn });
			return swimmer;
		}

		/// <summary>
		/// The swimming HUD prefab (GUI_Player): the dive button, the two stroke buttons dragged downward, the breath
		/// button with the air meter, and the push-off panel whose circle empties toward the wall.
		/// </summary>
		static GameObject Hud()
		{
			var hud = Make.Panel("GUI_Player", null);
			hud.gameObject.tag = "GUIPlayer";
			hud.gameObject.AddComponent<AudioSource>();
			var gui = hud.gameObject.AddComponent<GUIPlayerSwimming>();
			gui.btnJump = Make.Button("BtnDive", hud, gui, "getTouches", "jump", "Dive");
			gui.touchGUI = Make.Panel("TouchGUI", hud);
			gui.btnImage1 = Stroke(gui, "1", out gui.grayArrow1, out gui.coloredArrow1);
			gui.btnImage2 = Stroke(gui, "2", out gui.grayArrow2, out gui.coloredArrow2);

			gui.btnBreath = Make.Button("BtnBreath", hud, gui, "beginBreath", label: "Breathe");
			gui.airPanel = Make.Panel("AirPanel", hud);
			gui.airPanel.gameObject.AddComponent<Animation>();
			gui.airBar = Make.Slider("AirBar", gui.airPanel, 5f);
			gui.airFill = Make.Image("AirFill", gui.airBar.transform);
			gui.airText = Make.Text("AirText", gui.airPanel, "Air");

			var spin = Make.Panel("PanelSpin", hud);
			gui.panelSpin = spin.gameObject;
			gui.btnSpin = Make.Button("BtnSpin", spin, gui, "tapSpin", label: "Push");
			gui.spinCircle = Make.Panel("SpinCircle", spin).gameObject.AddComponent<UICircle>();
			gui.spinCircleOk = Make.Panel("SpinCircleOk", spin).gameObject.AddComponent<UICircle>();
			gui.spinCircleOk.fillPercent = 10;
			gui.spinText = Make.Text("SpinText", spin, "Push as the circle closes!");
			gui.spinText.gameObject.AddComponent<Animator>();
			gui.msgText = Make.Text("MsgText", hud);
			gui.msgText.gameObject.AddComponent<Animator>();
			gui.msgText.gameObject.SetActive(false);
			Make.Fill(gui);
			return Engine.MakeAsset(hud.gameObject);
		}

		/// <summary>A stroke button: dragged, its EventTrigger calls beginDrag, dragging and endDrag with its number; its arrow fills as it goes.</summary>
		static Image Stroke(GUIPlayerSwimming gui, string n, out GameObject grayArrow, out GameObject coloredArrow)
		{
			var button = Make.Image("BtnStroke" + n, gui.touchGUI);
			var trigger = button.gameObject.AddComponent<EventTrigger>();
			foreach (var (kind, method) in new[] { (EventTriggerType.BeginDrag, "beginDrag"), (EventTriggerType.Drag, "dragging"), (EventTriggerType.EndDrag, "endDrag") })
			{
				var entry = new EventTrigger.Entry { eventID = kind };
				entry.callback.AddPersistentListener(gui, method, n);
				trigger.triggers.Add(entry);
			}
			grayArrow = Make.Image("GrayArrow" + n, button.transform).gameObject;
			coloredArrow = Make.Image("ColoredArrow" + n, button.transform).gameObject;
			return button;
		}
	}
}
