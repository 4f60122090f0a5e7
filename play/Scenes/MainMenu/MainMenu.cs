using UnityEngine;
using UnityEngine.EventSystems;

namespace Play
{
	/// <summary>
	/// SceneMainMenu_07, the main menu, built in parts: the account canvas (MainMenu.Account.cs), the menu panels,
	/// and the screens reached from them. "Canvas" is the menu's UI root, with MyPlayFabTransac on it.
	/// </summary>
	static partial class MainMenu
	{
		static RectTransform canvas, header;
		static MyPlayFabTransac transac;
		static RectTransform[] eventPanels;

		[Scene("SceneMainMenu_07")]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			canvas = Make.Panel("Canvas", null);
			transac = canvas.gameObject.AddComponent<MyPlayFabTransac>();
			header = Make.Panel("Header", canvas);
			eventPanels = new RectTransform[5];
			for (int i = 0; i < 5; i++) eventPanels[i] = Make.Panel("Event" + (i + 1) + "Menu", canvas, false);
			BuildAccount();
		}
	}
}
