using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// The high jump's heights (HeightsMenu, opened from the play menu): HeightsManager colours a button a height
	/// (open, cleared, locked) and its callScene starts the jump at that height. The buttons' labels are the bar's
	/// heights.
	/// </summary>
	public static partial class MainMenu
	{
		public static readonly string[] Heights = { "1.00", "1.10", "1.20", "1.30", "1.40" };

		static void BuildHighJump()
		{
			var menu = Make.Panel("HeightsMenu", canvas, false);
			panels["HeightsMenu"] = Make.PanelAnimator(menu.gameObject);
			Make.Button("BtnBackHeightsMenu", menu, panelManager, "OpenPanel", Panel("MainMenu"), "Back");
			Make.Button("BtnHighJump", Panel("PlayMenu").transform, panelManager, "OpenPanel", Panel("HeightsMenu"), "High jump");
			var heights = menu.gameObject.AddComponent<HeightsManager>();
			heights.heightButtons = new Image[Heights.Length];
			for (int h = 0; h < Heights.Length; h++)
				heights.heightButtons[h] = Make.Button("BtnHeight" + (h + 1), menu, heights, "callScene", (h + 1).ToString(), Heights[h]).GetComponent<Image>();
		}
	}
}
