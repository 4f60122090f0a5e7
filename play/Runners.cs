using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// The runners' prefabs: the player's character (characters/Principal/name) with its HUD, the campaign
	/// opponents (characters/campaign/name), the online rivals (characters/Opponent/name_opp, digit_opp_blue), the
	/// shadow under the player when both run the same character (charShadow) and the shop models on the podium
	/// (characters/store/name-store).
	/// Body gives what every runner has, so the other events' prefabs (hurdles, swimming) can build on it.
	/// </summary>
	static class Runners
	{
		/// <summary>The characters of the title data's multiplayerSequence; the last four are the campaign opponents.</summary>
		public static readonly string[] Characters = { "digit", "naily", "knuckle", "dedinho", "cuticle", "shizhi", "lunula", "palets", "pinky", "thumby", "toe", "yubi" };

		/// <summary>Each opponent's pace on the 100 m (its inspector's speedLimit and overSpeed).</summary>
		static readonly (string name, float limit, float over)[] opponents = { ("thumby", 0.95f, 0.1f), ("pinky", 1f, 0.1f), ("yubi", 1.05f, 0.1f), ("toe", 1.1f, 0.1f) };

		static string Name(string path) => path.Substring(path.LastIndexOf('/') + 1);

		[Prefab("characters/Principal/")]
		static GameObject Player(string path)
		{
			string name = Name(path);
			if (!Characters.Contains(name) || path != "characters/Principal/" + name) return null;
			var runner = Body(name, "Player");
			runner.GetComponent<Rigidbody>().drag = 0.5f;
			var controller = runner.AddComponent<PlayerControllerCampaign>();
			controller.m_GUI = Hud();
			Make.Fill(controller);
			return runner;
		}

		[Prefab("characters/campaign/")]
		static GameObject Opponent(string path)
		{
			string name = Name(path);
			var pace = opponents.FirstOrDefault(o => path == "characters/campaign/" + o.name);
			if (pace.name == null) return null;
			var runner = Body(name, "Opponent");
			var controller = runner.AddComponent<OpponentController>();
			controller.speedLimit = pace.limit;
			controller.overSpeed = pace.over;
			Make.Fill(controller);
			return runner;
		}

		/// <summary>An online rival: any character, moved by its recorded time; digit_opp_blue is the digit in blue.</summary>
		[Prefab("characters/Opponent/")]
		static GameObject Rival(string path)
		{
			string name = Name(path);
			string character = name == "digit_opp_blue" ? "digit" : name.EndsWith("_opp") ? name.Substring(0, name.Length - 4) : null;
			if (!Characters.Contains(character) || path != "characters/Opponent/" + name) return null;
			var runner = Body(character, "Opponent");
			runner.name = name;
			Make.Fill(runner.AddComponent<OpponentController>());
			return runner;
		}

		[Prefab("charShadow")]
		static GameObject Shadow(string path) => path == "charShadow" ? new GameObject(path, typeof(MeshRenderer)) : null;

		[Prefab("characters/store/")]
		static GameObject StoreModel(string path)
		{
			string name = Name(path);
			if (!name.EndsWith("-store") || !Characters.Contains(name.Substring(0, name.Length - 6))) return null;
			var model = new GameObject(name);
			Face(model, typeof(storeBlendShapes));
			return model;
		}

		/// <summary>
		/// A runner standing at its origin, facing +x once turned 90° as the game places it: the body (rigidbody,
		/// capsule 2 high), its Animator and AudioSource, the face mesh with the character's blend shapes, a shadow.
		/// </summary>
		public static GameObject Body(string name, string tag)
		{
			var runner = new GameObject(name, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(AudioSource)) { tag = tag };
			runner.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
			var capsule = runner.GetComponent<CapsuleCollider>();
			capsule.center = new Vector3(0, 1, 0);
			capsule.radius = 0.4f;
			Face(runner, typeof(digitBlendShapes).Assembly.GetType(name + "BlendShapes"));
			Make.Object("shadow", runner.transform);
			return runner;
		}

		/// <summary>The face: a mesh with blend shapes and the script that sets them.</summary>
		static void Face(GameObject owner, Type script)
		{
			var mesh = Make.Object(owner.name + "Mesh", owner.transform, typeof(SkinnedMeshRenderer));
			mesh.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = owner.name, blendShapeCount = 16 };
			if (script != null) mesh.AddComponent(script);
		}

		/// <summary>The player's HUD prefab (GUI_Player): the run and jump buttons, the stamina bar, the tap-rate slider.</summary>
		static GameObject Hud()
		{
			var hud = Make.Panel("GUI_Player", null);
			hud.gameObject.tag = "GUIPlayer";
			var gui = hud.gameObject.AddComponent<GUIPlayerCampaign>();
			gui.touchGUI = Make.Panel("TouchGUI", hud);
			Make.Button("BtnRun", gui.touchGUI, gui, "getTouches", "run", "Run");
			gui.btnJump = Make.Button("BtnJump", hud, gui, "getTouches", "jump", "Jump");
			gui.stamineGUI = Make.Panel("StamineGUI", hud);
			var stamina = gui.stamineGUI.gameObject.AddComponent<StamineManager>();
			stamina.stamine = Make.Image("StamineBar", gui.stamineGUI);
			stamina.textStamine = Make.Text("StamineText", gui.stamineGUI, "Stamina");
			gui.textSpeed = Make.Text("TextSpeed", gui.stamineGUI);
			gui.speedSlider = Make.Slider("SpeedSlider", hud, 10f);
			gui.kidPanel = Make.Panel("KidPanel", hud).gameObject;
			return Engine.MakeAsset(hud.gameObject);
		}
	}
}
