using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// SceneEvent1Lan, the LAN 100 m: "GameManager" (GameManagerLan with the race's texts, MyPlayFabTransac), "GUI"
	/// (GUIManagerCampaign: the result panel, the prize messages, Home and Sound), the MainCamera that flies in
	/// (CameraControllerMultiplayer), the two start positions the lobby spawns the runners at, the straight track.
	/// </summary>
	static class SceneEvent1Lan
	{
		[Scene(LobbyLan.RaceScene)]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			var canvas = Make.Panel("GUI", null);
			canvas.gameObject.AddComponent<Canvas>();
			var gui = canvas.gameObject.AddComponent<GUIManagerCampaign>();
			var manager = Make.Object("GameManager", null, typeof(AudioSource), typeof(MyPlayFabTransac)).AddComponent<GameManagerLan>();
			manager._GUI = canvas.gameObject;
			manager.timerPanel = Make.Panel("TimerPanel", canvas, false).gameObject;
			manager.timerTXT = Make.Text("TimerTXT", manager.timerPanel.transform);
			manager.countdownTXT = Make.Text("CountdownTXT", canvas);
			gui.btnHome = Make.Button("BtnHome", canvas, gui, "getTouches", "home", "Home").GetComponent<RectTransform>();
			gui.iconSfx = Make.Button("BtnSfx", canvas, gui, "setSfxState", label: "Sound").GetComponent<Image>();

			CampaignRace.Result(gui, canvas, false);
			Make.Fill(gui, "touchesTotalTXT");

			var path = new[] { new Vector3(60, 12, -30), new Vector3(25, 6, -15), new Vector3(4.33f, 1.65f, -5.4f) };
			var camera = Make.Object("Main Camera", null, typeof(Camera), typeof(AudioListener));
			camera.tag = "MainCamera";
			camera.transform.position = path[0];
			camera.AddComponent<CameraControllerMultiplayer>().cameraPos = path.Select((p, i) =>
			{
				var point = Make.Object("CameraPos" + (i + 1)).transform;
				point.position = p;
				return point;
			}).ToArray();

			Make.Object("StartPosition1", null, typeof(NetworkStartPosition));
			Make.Object("StartPosition2", null, typeof(NetworkStartPosition)).transform.position = new Vector3(0, 0, 1.5f);
			CampaignRace.Track(100f);
			Make.Fill(manager);
		}
	}
}
