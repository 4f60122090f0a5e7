using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// Plays Unity's part for the game: sets up the engine stand-in, builds the scenes and prefabs it asks for,
	/// runs the player loop (paced to the wall clock, or as fast as it can for tests) and carries out the
	/// player's commands.
	/// </summary>
	public class Host
	{
		/// <summary>The app's version, as Application.version gives it.</summary>
		public const string AppVersion = "1.3.2";
		public const float FrameTime = 0.02f;
		readonly bool paced;
		readonly TextWriter output;

		public Host(string dataPath, TextWriter output, bool paced = false)
		{
			this.paced = paced;
			this.output = output;
			Statics.Reset(typeof(Engine).Assembly, typeof(IntroGame).Assembly);
			Directory.CreateDirectory(dataPath);
			Engine.DataPath = dataPath;
			Engine.Version = AppVersion;
			Engine.Log = output;
			Engine.SceneResolver = Scenes.Resolve;
			Engine.SceneBuilder = Scenes.Build;
			Engine.AssetProvider = Prefabs.Load;
		}

		bool stopped;
		public bool Stopped => stopped || Engine.QuitRequested;

		/// <summary>Starts the game at SceneIntro, or at a scene the game has no way to (the test scenes).</summary>
		public void Start(string scene = "SceneIntro") => Engine.LoadScene(scene);

		readonly Stopwatch clock = Stopwatch.StartNew();
		/// <summary>The wall-clock milliseconds the paced loop has run up to.</summary>
		double played;

		/// <summary>
		/// Runs the loop for a number of seconds of game time. Paced, game time keeps up with the wall clock from
		/// command to command; a pause longer than a few frames between commands (a player typing) is not made up.
		/// </summary>
		public void Wait(float seconds)
		{
			if (clock.ElapsedMilliseconds - played > 5 * FrameTime * 1000) played = clock.ElapsedMilliseconds;
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !Stopped; i++)
			{
				Engine.Frame(FrameTime);
				played += FrameTime * 1000;
				if (paced)
				{
					int ahead = (int)(played - clock.ElapsedMilliseconds);
					if (ahead > 0) Thread.Sleep(ahead);
				}
			}
		}

		/// <summary>Carries out one command line; unknown commands are reported.</summary>
		public void Command(string line)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return;
			string rest = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
				case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "click": { var p = rest.Split(' ', 2); Click(p[0], p.Length > 1 ? p[1] : null); break; }
				case "type": { var p = rest.Split(' ', 2); Type(p[0], p.Length > 1 ? p[1] : ""); break; }
				case "drag": { var p = rest.Split(' '); Drag(p[0], Number(p, 1), Number(p, 2)); break; }
				case "key": { var p = rest.Split(' '); Input.axes[p[0]] = Number(p, 1); break; }
				case "show": output.Write(Show()); break;
				case "pause": Pause(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "facebook": Facebook.Unity.Graph.CancelSignIn = rest == "cancel"; break;
				case "network": Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
				case "peer": Peer(rest.Split(' ')); break;
				case "quit": stopped = true; break;
				default: output.WriteLine("? unknown command: " + words[0]); break;
			}
		}

		/// <summary>Presses the active button of that name: selects it, then runs its onClick (with arg in place of the scene's argument, if given) and a frame. A toggle flips.</summary>
		public bool Click(string name, string arg = null)
		{
			var toggle = Find<Toggle>(name);
			if (toggle != null && toggle.interactable) { toggle.isOn = !toggle.isOn; Wait(FrameTime); return true; }
			var button = Find<Button>(name);
			if (button == null) { output.WriteLine("? no active button " + name); return false; }
			if (!button.interactable) { output.WriteLine("? button " + name + " is not interactable"); return false; }
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(button.gameObject);
			if (arg == null) button.onClick.Invoke(); else button.onClick.InvokeWith(arg);
			Wait(FrameTime);
			return true;
		}

		/// <summary>Types into the active input field of that name.</summary>
		public bool Type(string name, string text)
		{
			var field = Find<InputField>(name);
			if (field == null) { output.WriteLine("? no active input field " + name); return false; }
			field.text = text;
			field.onEndEdit.Invoke(text);
			return true;
		}

		/// <summary>The LAN's other device: "join USER SECONDS" listens for a game, "host USER SECONDS" broadcasts one; it runs the race in SECONDS.</summary>
		static void Peer(string[] words)
		{
			if (words[0] == "host") Prototype.NetworkLobby.LanPeer.Host(words[1], Number(words, 2));
			else Prototype.NetworkLobby.LanPeer.Join(words[1], Number(words, 2));
		}

		static float Number(string[] words, int i) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0f;

		/// <summary>
		/// Drags across the active object of that name by (dx, dy), a frame apart: the pointer (Input.mousePosition)
		/// goes down on the object and moves by (dx, dy), its EventTrigger gets BeginDrag, Drag and EndDrag, a
		/// ScrollRect on it moves its content along the axes it scrolls, and a Slider's handle moves by dx over the
		/// slider's width.
		/// </summary>
		public bool Drag(string name, float dx, float dy)
		{
			var g = Engine.SceneObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
			if (g == null) { output.WriteLine("? no active object " + name); return false; }
			var trigger = g.GetComponent<EventTrigger>();
			var scroll = g.GetComponent<ScrollRect>();
			var slider = g.GetComponent<Slider>();
			Vector2 from = g.transform.position;
			var data = new PointerEventData(EventSystem.current) { pressPosition = from, position = from, delta = new Vector2(dx, dy) };
			Input.mousePosition = from;
			if (trigger != null) trigger.Raise(EventTriggerType.BeginDrag, data);
			Input.mousePosition = data.position = from + data.delta;
			if (scroll != null && scroll.content != null)
				scroll.content.anchoredPosition += new Vector2(scroll.horizontal ? dx : 0, scroll.vertical ? dy : 0);
			if (slider != null && slider.interactable) slider.normalizedValue += dx / ((RectTransform)g.transform).sizeDelta.x;
			if (trigger != null) trigger.Raise(EventTriggerType.Drag, data);
			Wait(FrameTime);
			if (trigger != null) trigger.Raise(EventTriggerType.EndDrag, data);
			Wait(FrameTime);
			return true;
		}

		static T Find<T>(string name) where T : Component =>
			Engine.SceneObjects().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

		/// <summary>The app goes to the background for a number of seconds of wall clock: paused, no frames, resumed.</summary>
		public void Pause(float seconds)
		{
			Engine.SendToAll("OnApplicationPause", true);
			Thread.Sleep((int)(seconds * 1000));
			Engine.SendToAll("OnApplicationPause", false);
		}

		/// <summary>The scene's name and every active Text that says something (and IMGUI label) as "name: text".</summary>
		public string Show()
		{
			var w = new StringWriter();
			w.WriteLine("scene: " + Engine.ActiveScene);
			foreach (var g in Engine.SceneObjects())
			{
				var t = g.GetComponent<Text>();
				if (t != null && t.isActiveAndEnabled && t.text != "") w.WriteLine(g.name + ": " + t.text.Replace("\n", " / "));
			}
			foreach (string label in GUI.labels) w.WriteLine("label: " + label);
			return w.ToString();
		}

		public void Quit() => Engine.Quit();
	}
}
