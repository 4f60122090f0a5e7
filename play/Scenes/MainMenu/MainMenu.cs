using UnityEngine;
using UnityEngine.EventSystems;

namespace Play
{
	/// <summary>
	/// SceneMainMenu_07, the main menu, built in parts: the menu panels (MainMenu.Menu.cs), the account canvas
	/// (MainMenu.Account.cs), and the screens reached from the panels. "Canvas" is the menu's UI root, with
	/// PanelManager and MyPlayFabTransac on it; each menu panel has an Animator that PanelManager opens and closes.
	/// </summary>
	public static partial class MainMenu
	{
		static RectTransform canvas, header, accountCanvas;
		static GameObject account;
		static MyPlayFabTransac transac;
		static PanelManager panelManager;
		static System.Collections.Generic.Dictionary<string, Animator> panels;
		static RectTransform[] eventPanels;
		/// <summary>The opponents of each event, in the order the menu offers them.</summary>
		public static readonly string[][] Opponents = {
			new[] { "thumby", "pinky", "yubi", "toe" }, new[] { "thumby", "pinky", "toe", "yubi" }, new[] { "thumby", "yubi", "toe", "pinky" },
			new[] { "toe", "thumby", "yubi", "pinky" }, new[] { "thumby", "yubi", "toe", "pinky" } };

		[Scene("SceneMainMenu_07")]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			canvas = Make.Panel("Canvas", null);
			transac = canvas.gameObject.AddComponent<MyPlayFabTransac>();
			panelManager = canvas.gameObject.AddComponent<PanelManager>();
			header = Make.Panel("Header", canvas);
			BuildPanels();
			BuildChests();
			BuildAccount();
			BuildMenu();
			BuildShop();
			BuildStats();
			BuildFriends();
			BuildHighJump();
		}
	}
}
