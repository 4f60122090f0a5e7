using UnityEngine;

namespace Play
{
	/// <summary>SceneMainMenu_07: the main menu.</summary>
	static class SceneMainMenu
	{
		public static void Build()
		{
		}
	}
}
