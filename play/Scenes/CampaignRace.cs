using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// What every campaign race scene (SceneEvent1..5Campaign) holds: "GameManager" (the campaign and online
	/// referees, MyPlayFabTransac), "GUI" (GUIManagerCampaign with the race's texts, the result panel, the prize
	/// messages, the podium), the MainCamera with its fly-in points, the start positions, the replay zone, ads,
	/// light and fireworks. Each event's builder adds its track (Track gives a straight one) and its own parts.
	/// </summary>
	static class CampaignRace
	{
		/// <summary>
		/// The common scene, its race replayed; the runners start at x 0 (player lane z 0, opponent lane z 1.5) and
		/// run toward +x. Gives the campaign referee, for the event's own settings.
		/// </summary>
		public static GameManagerCampaign Build(params Vector3[] cameraPath)
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			var canvas = Make.Panel("GUI", null);
			canvas.gameObject.AddComponent<Canvas>();
			var gui = canvas.gameObject.AddComponent<GUIManagerCampaign>();
			var gm = Make.Object("GameManager", null, typeof(AudioSource), typeof(MyPlayFabTransac));
			var manager = gm.AddComponent<GameManagerCampaign>();
			var online = gm.AddComponent<GameManagerMultiplayer>();
			manager.replay = online.replay = true;

			// the race's texts
			manager._GUI = online._GUI = canvas.gameObject;
			manager.timerPanel = online.timerPanel = Make.Panel("TimerPanel", canvas).gameObject;
			manager.timerTXT = online.timerTXT = Make.Text("TimerTXT", manager.timerPanel.transform);
			manager.countdownTXT = online.countdownTXT = Make.Text("CountdownTXT", canvas);
			manager.fireworksGO = online.fireworksGO = Make.Object("Fireworks", null, typeof(ParticleSystem));
			manager.fireworksGO.AddComponent<AudioSource>().clip = Make.Clip("fireworks", 4f);
			manager.fireworksGO.AddComponent<AudioSource>().clip = Make.Clip("frrrr", 2f);
			manager.fireworksGO.AddComponent<soundActivator>();
			manager.player1Banner = Make.Object("Player1Banner", null);
			manager.player2Banner = Make.Object("Player2Banner", null);
			gui.btnSkip = Make.Button("BtnSkip", canvas, gui, "skipButton", label: "Skip").GetComponent<RectTransform>();
			gui.btnSkip.gameObject.SetActive(false);
			gui.btnHome = Make.Button("BtnHome", canvas, gui, "getTouches", "home", "Home").GetComponent<RectTransform>();
			gui.iconSfx = Make.Button("BtnSfx", canvas, gui, "setSfxState", label: "Sound").GetComponent<Image>();
			Make.Button("REPLAY", canvas, gui, "getTouches", "skipReplay", "Skip replay");

			// the help shown against the first opponent
			gui.help100 = Make.Panel("Help100", canvas, false).gameObject;
			Make.Text("Help100Text", gui.help100.transform, "Tap RUN as fast as you can!");
			gui.help110 = Make.Panel("Help110", canvas, false).gameObject;
			Make.Text("Help110Text", gui.help110.transform, "Tap RUN to run and JUMP over the hurdles!");
			// the first-win messages
			Result(gui, canvas, true);

			// the podium after the event's last opponent
			gui.podium = Make.Object("Podium", null);
			gui.podiumCamera = Make.Object("PodiumCamera", null, typeof(Camera));
			gui.podiumPanel = Make.Panel("PodiumPanel", canvas, false).gameObject;
			gui.btnNextEvent = Make.Button("BtnNextEvent", gui.podiumPanel.transform, gui, "buttonNextEvent", label: "Next event").GetComponent<RectTransform>();
			Make.Button("BtnHomePodium", gui.podiumPanel.transform, gui, "buttonHome", label: "Home");
			gui.msgMedal = Make.Panel("MedalsWindow", canvas, false).gameObject;
			Make.Text("MedalsText", gui.msgMedal.transform, "Gold medal!");
			gui.registerPanel = Make.Panel("RegisterPanel", canvas, false);
			Make.Text("RegisterText", gui.registerPanel);
			Make.Button("BtnRegister", gui.registerPanel, gui, "registerButton", label: "Sign up");
			Make.Fill(gui);

			// the camera flies in along its points and ends at the last
			var camera = Make.Object("Main Camera", null, typeof(Camera), typeof(AudioListener));
			camera.tag = "MainCamera";
			var cameraCtrl = camera.AddComponent<CameraControllerCampaign>();
			cameraCtrl.cameraPos = new Transform[cameraPath.Length];
			for (int i = 0; i < cameraPath.Length; i++)
				(cameraCtrl.cameraPos[i] = Make.Object("CameraPos" + (i + 1), null).transform).position = cameraPath[i];
			camera.transform.position = cameraPath[0];

			Make.Object("playerPosition", null);
			Make.Object("Spawn Position 2", null).transform.position = new Vector3(0, 0, 1.5f);
			Make.Object("CharacterLight", null, typeof(Light)).tag = "CharacterLight";
			Make.Object("_UnityAds", null, typeof(AdsManager));
			Make.Object("EZReplayManager", null, typeof(EZReplayManager));
			Make.Fill(manager);
			Make.Fill(online);
			return manager;
		}

		/// <summary>
		/// A straight track: the floor ("piso"), the Finish at x = length, and the replay zone (tag Recorder)
		/// from 15 before the line to 2.5 past it, which records as the first runner comes in and replays once
		/// both have left it.
		/// </summary>
		public static void Track(float length)
		{
			Box("piso", new Vector3(length / 2, -0.5f, 0), new Vector3(length + 60, 1, 20), false);
			Box("Finish", new Vector3(length, 2, 0), new Vector3(0.2f, 4, 10), true).tag = "Finish";
			var zone = Box("ReplayZone", new Vector3(length - 6.25f, 2, 0), new Vector3(17.5f, 4, 10), true);
			zone.tag = "Recorder";
			zone.AddComponent<Recorder>();
		}

		/// <summary>
		/// A hurdle standing at position, turned by yaw, across a 1.2 wide lane: HurdleController with what it
		/// takes (a held rigidbody, its Animator and knock sound) and the knock-over Animation the runners play.
		/// The player's hurdles are solid (it collides with them), the opponent's are triggers (it jumps them).
		/// </summary>
		public static void Hurdle(Vector3 position, float yaw, float height, bool trigger)
		{
			var hurdle = Box("hurdle", position + Vector3.up * height / 2, new Vector3(0.1f, height, 1.2f), trigger);
			hurdle.transform.rotation = Quaternion.Euler(0, yaw, 0);
			hurdle.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			hurdle.AddComponent<Animator>();
			hurdle.AddComponent<AudioSource>().clip = Make.Clip("hurdleKnock");
			hurdle.AddComponent<Animation>().clip = new AnimationClip { name = "hurdleFall", length = 0.5f };
			Make.Fill(hurdle.AddComponent<HurdleController>());
		}

		public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger = false)
		{
			var g = Make.Object(name, null, typeof(BoxCollider));
			g.transform.position = center;
			var box = g.GetComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return g;
		}

		/// <summary>The prize messages and the result panel of a race's GUI (the tap total only where the HUD counts taps).</summary>
		public static void Result(GUIManagerCampaign gui, RectTransform canvas, bool tapTotal)
		{
			gui.topBar = Make.Panel("TopBar", canvas, false);
			gui.msgTrophy = Message("MsgTrophy", gui.topBar);
			gui.msgSoft = Message("MsgCoins", gui.topBar);
			gui.msgHard = Message("MsgGems", gui.topBar);
			gui.msgLevel = Message("MsgLevel", gui.topBar);
			gui.msgAchiev = Message("MsgMedal", gui.topBar);

			// the result panel
			var result = gui.transitionGUI = Make.Panel("TransitionPanel", canvas, false);
			gui.panelBack = Make.Panel("PanelBack", result);
			gui.timeDigitTXT = Make.Text("PlayerTime", result);
			gui.namePlayerTXT = Make.Text("PlayerName", result);
			gui.timeOppTXT = Make.Text("OpponentTime", result);
			gui.nameOppTXT = Make.Text("OpponentName", result);
			gui.oppImage = Make.Image("OpponentPicture", result);
			if (tapTotal) gui.touchesTotalTXT = Make.Text("TouchesTotal", result);
			gui.btnNextCommon = Make.Button("BtnNext", result, gui, "buttonNext", label: "Next").GetComponent<RectTransform>();
			gui.btnRetryCommon = Make.Button("BtnRetry", result, gui, "buttonRetry", label: "Retry").GetComponent<RectTransform>();
			gui.btnHomeCommon = Make.Button("BtnHomeResult", result, gui, "buttonHome", label: "Home").GetComponent<RectTransform>();
			gui.btnFacebookShare = Make.Button("BtnShareFB", result, gui, "ShareToFacebook", label: "Share").gameObject;
		}

		/// <summary>A prize message: a text with its animation and sound, hidden until shown.</summary>
		public static Text Message(string name, Transform parent)
		{
			var t = Make.Text(name, parent);
			t.gameObject.AddComponent<Animation>();
			t.gameObject.AddComponent<AudioSource>();
			t.gameObject.SetActive(false);
			return t;
		}
	}
}
