/*
 * Builds the two single-player runner scenes from one method, where only the length and hurdle
 * count differ. It starts a UNet host first, then adds the GameManager, the GUI, a camera that
 * flies in, the player and opponent bodies, and the track with its finish, replay zone and
 * hurdles. GUIManager1 and the networked GUIManager share one skip button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// SceneRunner110 and SceneRunner400, the single-player runner variant (no way in from the game: the host's
	/// --scene): this device hosts (UNet), "GameManager" holds the networked GameManager (countdown and clock), "GUI"
	/// holds GUIManager1 (the touch pad, the jump button, the stamina bar, the result panel and its buttons) and the
	/// networked GUIManager (the replay's skip button); the player runs with PlayerController1 against a campaign
	/// opponent on a straight track ("TERRENO") with the replay at the line; SceneRunner110 has hurdles in the
	/// player's lane, SceneRunner400 is 400 long and drains the stamina.
	/// </summary>
	static class SceneRunner
	{
		/// <summary>
		/// A 110 track with ten hurdles.
		/// </summary>
		[Scene("SceneRunner110")]
		static void Hurdles() => Build(110f, 10);

		/// <summary>
		/// A 400 track with no hurdles.
		/// </summary>
		[Scene("SceneRunner400")]
		static void Flat() => Build(400f, 0);

		static void Build(float length, int hurdles)
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			// The host starts before any other object is built, so this device acts as both server
			// and client.
			Make.Object("NetworkManager", null, typeof(NetworkManager)).GetComponent<NetworkManager>().StartHost();
			var gm = Make.Object("GameManager", null, typeof(AudioSource)).AddComponent<GameManager>();
			var canvas = Make.Panel("GUI", null);
			canvas.gameObject.AddComponent<Canvas>();
			gm.timerTXT = Make.Text("TimerTXT", canvas);
			gm.countdownTXT = Make.Text("CountdownTXT", canvas);
			Make.Fill(gm);

			var gui = canvas.gameObject.AddComponent<GUIManager1>();
			// The touch pad and the jump button both start hidden.
			gui.touchGUI = Make.Panel("TouchGUI", canvas, false);
			Make.Button("BtnRun", gui.touchGUI, gui, "getTouches", "run", "Run");
			gui.btnJump = Make.Button("BtnJump", canvas, gui, "getTouches", "jump", "Jump");
			gui.btnJump.gameObject.SetActive(false);
			gui.stamineGUI = Make.Panel("StamineGUI", canvas, false);
			var stamina = gui.stamineGUI.gameObject.AddComponent<StamineManager>();
			stamina.stamine = Make.Image("StamineBar", gui.stamineGUI);
			stamina.textStamine = Make.Text("StamineText", gui.stamineGUI, "Stamina");
			stamina.textStamine.gameObject.AddComponent<Animator>();
			gui.btnHome = Make.Button("BtnHome", canvas, gui, "getTouches", "home", "Home").GetComponent<RectTransform>();
			gui.btnSkip = Make.Button("BtnSkipReplay", canvas, gui, "getTouches", "skipReplay", "Skip replay").GetComponent<RectTransform>();
			gui.btnSkip.gameObject.SetActive(false);
			var result = gui.transitionGUI = Make.Panel("TransitionPanel", canvas, false);
			gui.timeDigitTXT = Make.Text("PlayerTime", result);
			gui.nameOppTXT = Make.Text("OpponentName", result);
			gui.timeOppTXT = Make.Text("OpponentTime", result);
			gui.touchesTotalTXT = Make.Text("TouchesTotal", result);
			gui.oppImage = Make.Image("OpponentPicture", result);
			gui.btnNextCommon = Make.Button("BtnNext", result, gui, "buttonNext", label: "Next").GetComponent<RectTransform>();
			Make.Button("BtnRetry", result, gui, "buttonRetry", label: "Retry");
			Make.Button("BtnHomeResult", result, gui, "buttonHome", label: "Home");
			Make.Fill(gui, "player");
			var network = canvas.gameObject.AddComponent<GUIManager>();
			// Both managers point at the same RectTransform, so showing or hiding it through
			// either one affects the same button.
			network.btnSkip = gui.btnSkip;
			// This race has no attempt marks, so the array is empty and not null.
			network.marks = new Image[0];

			var camera = Make.Object("Main Camera", null, typeof(Camera), typeof(AudioListener));
			camera.tag = "MainCamera";
			var fly = camera.AddComponent<CameraController>();
			fly.cameraPos = new[] { Make.Object("CameraPos1").transform, Make.Object("CameraPos2").transform };
			// The chained assignment also puts the camera itself on the first point, at (30, 10,
			// -25).
			fly.cameraPos[0].position = camera.transform.position = new Vector3(30, 10, -25);
			fly.cameraPos[1].position = new Vector3(4, 2, -6);

			var player = Runners.Body("digit", "Player");
			// Turning 90 degrees about y points the body's forward along +x, toward the finish at
			// x = length.
			player.transform.rotation = Quaternion.Euler(0, 90, 0);
			player.GetComponent<Rigidbody>().drag = 0.5f;
			var runner = player.AddComponent<PlayerController1>();
			runner.deltaSpeed = 2f;
			runner.speedLimit = 9f;
			runner.jumpSound = Make.Clip("jump", 0.4f);
			var opponent = Runners.Body("thumby", "Opponent");
			// The opponent runs in the lane at z 1.5, and the player stays at the origin.
			opponent.transform.position = new Vector3(0, 0, 1.5f);
			opponent.transform.rotation = player.transform.rotation;
			var ai = opponent.AddComponent<OpponentController>();
			// Only the 400 gives a slower cap: a length of 400 gives 0.7, and 110 gives 0.95.
			ai.speedLimit = length > 110 ? 0.7f : 0.95f;
			ai.overSpeed = 0.1f;
			Make.Fill(ai);

			// The ground is centred on the track and overhangs 30 at each end; for 110 it spans x
			// -30 to 140.
			CampaignRace.Box("TERRENO", new Vector3(length / 2, -0.5f, 0), new Vector3(length + 60, 1, 20), false);
			CampaignRace.Box("Finish", new Vector3(length, 2, 0), new Vector3(0.2f, 4, 10), true).tag = "Finish";
			// The zone spans from length - 15 to length + 2.5, for example 385 to 402.5 on the
			// 400, so recording covers the finish.
			var zone = CampaignRace.Box("ReplayZone", new Vector3(length - 6.25f, 2, 0), new Vector3(17.5f, 4, 10), true);
			zone.tag = "Recorder";
			zone.AddComponent<Recorder>();
			Make.Object("EZReplayManager", null, typeof(EZReplayManager));
			for (int h = 0; h < hurdles; h++)
			{
				// The hurdles sit in the player's lane only, from 13.72 to 95.98 (h = 9). Each box
				// is 0.6 high and centred at 0.3, so it stands on y 0.
				var hurdle = CampaignRace.Box("hurdle" + (h + 1), new Vector3(13.72f + 9.14f * h, 0.3f, 0), new Vector3(0.1f, 0.6f, 1), false);
				// Kinematic, so collisions with the runner do not move it.
				hurdle.AddComponent<Rigidbody>().isKinematic = true;
				hurdle.AddComponent<Animator>();
				hurdle.AddComponent<AudioSource>();
				Make.Fill(hurdle.AddComponent<HurdleController>());
			}
		}
	}
}
