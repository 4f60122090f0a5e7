/*
 * Builds the Character_Selection scene by hand, setting each field of characterSelection and the
 * other scripts directly. Runners.Characters drives both halves: one model under "Characters" and
 * one scroll button per name, with the same index i in characterList and snap.bttn. The buttons,
 * EventTrigger entries and custom-panel buttons hold persistent listeners, so Host.Click and
 * Host.Drag reach the scripts through them. The custom panel reads characterList[0], so the model
 * loop must run before it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// Character_Selection: "CharacterSelection" holds characterSelection, characterManager, MyPlayFabTransac and an
	/// AudioSource; the twelve models (a storeBlendShapes face on each mesh) under "Characters"; the snapping scroll
	/// of character buttons; the buy/select bar, skills, confirm and message panels, the custom panel and the
	/// features form. The top bar is a prefab the screen puts under "BARRAS".
	/// </summary>
	static class CharacterSelection
	{
		[Scene("Character_Selection")]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			var canvas = Make.Panel("Canvas", null);
			Make.Panel("BARRAS", canvas);
			var screen = Make.Object("CharacterSelection", null, typeof(AudioSource));
			Make.Fill(screen.AddComponent<MyPlayFabTransac>());
			var manager = screen.AddComponent<characterManager>();
			var select = screen.AddComponent<characterSelection>();
			select.topBar = Play.TopBar.Prefab();
			select.buySound = Make.Clip("buy");
			select.selectSound = Make.Clip("select");
			// Made assets, so the particles act as prefabs to spawn rather than scene objects that
			// are woken when the build ends.
			select.buyParticle = Engine.MakeAsset(Make.Object("BuyParticle", null, typeof(ParticleSystem), typeof(autoDestroy)));
			select.selectParticle = Engine.MakeAsset(Make.Object("SelectParticle", null, typeof(ParticleSystem), typeof(autoDestroy)));
			manager.loadingPanel = Make.Panel("LoadingPanel", canvas, false).gameObject;
			Make.Text("LoadingText", manager.loadingPanel.transform, "Loading...");

			// the models, and the scroll of their buttons (each button goes to its character)
			var models = Make.Object("Characters");
			var scroll = Make.Panel("CharacterScroll", canvas);
			var content = Make.Panel("Content", scroll);
			var rect = scroll.gameObject.AddComponent<ScrollRect>();
			rect.content = content;
			// With vertical off, Host.Drag moves the content only along x, so a drag's dy has no
			// effect.
			rect.vertical = false;
			var snap = scroll.gameObject.AddComponent<ScrollController>();
			snap.panel = content;
			snap.center = Make.Panel("Center", scroll);
			// Sized from Characters, so each button lines up with the model of the same index in
			// characterList.
			snap.bttn = new RectTransform[Runners.Characters.Length];
			for (int i = 0; i < Runners.Characters.Length; i++)
			{
				string character = Runners.Characters[i];
				var model = Make.Object(character, models.transform, typeof(Animator));
				var face = Make.Object(character + "Mesh", model.transform, typeof(SkinnedMeshRenderer), typeof(storeBlendShapes));
				face.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = character, blendShapeCount = 10 };
				select.characterList.Add(model);
				// For example, "digit" gives "BtnDigit". The argument is i + 1, so digit sends 1
				// and yubi, the twelfth, sends 12. The empty label leaves the button's text blank.
				string button = "Btn" + char.ToUpper(character[0]) + character.Substring(1);
				snap.bttn[i] = Make.Button(button, content, select, "gotoCharacter", i + 1, "").GetComponent<RectTransform>();
				// 200 apart, so the twelve buttons sit from x 0 to x 2200 along the content.
				snap.bttn[i].anchoredPosition = new Vector2(i * 200, 0);
			}
			var trigger = scroll.gameObject.AddComponent<EventTrigger>();
			// Host.Drag raises BeginDrag and then EndDrag on this trigger a frame apart. The
			// ScrollRect moves the content between the two calls.
			trigger.triggers.Add(Trigger(EventTriggerType.BeginDrag, snap, "StartDrag"));
			trigger.triggers.Add(Trigger(EventTriggerType.EndDrag, snap, "EndDrag"));
			select.scrollController = scroll.gameObject;

			// the shown character: name, prices, buy or select
			var bottom = Make.Panel("BottomBar", canvas);
			select.bottomBar = bottom.gameObject;
			select.name = Make.Text("CharName", bottom);
			// Gems first, then coins, in the same order as currencyImg.
			select.price = new[] { Make.Text("PriceGems", bottom), Make.Text("PriceCoins", bottom) };
			select.currencyImg = new[] { Make.Image("IconGems", bottom), Make.Image("IconCoins", bottom) };
			select.buyBtn = Make.Button("BtnBuy", bottom, select, "OnClickBuy", label: "Buy").gameObject;
			select.selectBtn = Make.Button("BtnSelect", bottom, select, "OnClickSelect", label: "Select").gameObject;
			// No target, so this button's onClick holds no call and clicking it does nothing.
			select.selected = Make.Button("BtnSelected", bottom, label: "Selected").gameObject;
			select.selectHand = Make.Image("SelectHand", bottom).gameObject;
			var skills = Make.Panel("SkillsPanel", canvas);
			select.skillsPanel = skills.gameObject;
			select.skills = Make.Text("Skills", skills);
			select.skillSpeed = Make.Text("Speed", skills);
			select.skillPower = Make.Text("Power", skills);
			select.skillAgility = Make.Text("Agility", skills);
			select.skillStamina = Make.Text("Stamina", skills);
			var confirm = Make.Panel("ConfirmPanel", canvas, false);
			select.confirmPanel = confirm.gameObject;
			Make.Text("ConfirmText", confirm, "Buy this character?");
			Make.Button("BtnYes", confirm, select, "buyYes", label: "Yes");
			// No and Ok call SetActive(false) on their own panel, hiding it without going through
			// any script.
			Make.Button("BtnNo", confirm, confirm.gameObject, "SetActive", false, "No");
			var message = Make.Panel("MessagePanel", canvas, false);
			select.messagePanel = message.gameObject;
			Make.Text("MessageText", message, "You need more coins or gems");
			Make.Button("BtnOk", message, message.gameObject, "SetActive", false, "Ok");

			// the custom panel: the first model's materials
			var custom = Make.Panel("CustomPanel", canvas);
			select.customPanel = custom.gameObject;
			foreach (string colour in new[] { "Red", "Blue" })
			{
				var button = Make.Button("BtnDigit" + colour, custom, label: colour);
				var changer = button.gameObject.AddComponent<MaterialChanger>();
				// The face mesh is the model's only child, so GetChild(0) reaches the first
				// character's mesh object.
				changer.m_object = select.characterList[0].transform.GetChild(0).gameObject;
				changer.mat = (Material)Resources.Placeholder(typeof(Material), "digit" + colour);
				button.onClick.AddPersistentListener(changer, "changeMaterial");
			}

			// a character's features: its id ("01".."12") and level
			var features = Make.Panel("FeaturesPanel", canvas);
			var json = features.gameObject.AddComponent<JsonCreate>();
			json.idCharacter = Make.Input("IdCharacter", features);
			json.level = Make.Input("Level", features);
			Make.Button("BtnSaveJson", features, json, "saveJson", label: "Save features");
		}

		/// <summary>
		/// The entry's callback calls method on target with no argument when an event of that kind
		/// is raised on the trigger.
		/// </summary>
		static EventTrigger.Entry Trigger(EventTriggerType kind, Object target, string method)
		{
			var entry = new EventTrigger.Entry { eventID = kind };
			entry.callback.AddPersistentListener(target, method);
			return entry;
		}
	}
}
