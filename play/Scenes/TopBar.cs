using UnityEngine;

namespace Play
{
	/// <summary>
	/// The top bar prefab of the secondary screens (characterSelection.topBar, put under "BARRAS"): name, level,
	/// trophies, gems and coins, and Back to the main menu.
	/// </summary>
	public static class TopBar
	{
		public static GameObject Prefab()
		{
			var bar = Make.Panel("TopBar", null);
			var top = bar.gameObject.AddComponent<topBarManager>();
			top.userNameTXT = Make.Text("TopName", bar);
			top.userLevelTXT = Make.Text("TopLevel", bar);
			top.userBarLevel = Make.Slider("TopLevelBar", bar);
			top.trophCurrLevelTXT = Make.Text("TopTrophies", bar);
			top.hardCurrencyTXT = Make.Text("TopGems", bar);
			top.softCurrencyTXT = Make.Text("TopCoins", bar);
			top.backBtn = Make.Button("BtnBack", bar, label: "Back");
			return Engine.MakeAsset(bar.gameObject);
		}
	}
}
