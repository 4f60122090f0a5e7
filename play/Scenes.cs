using System;
using System.Collections.Generic;
using System.Linq;

namespace Play
{
	/// <summary>The scenes the game loads, each built by its builder (the scene files are not in the repo).</summary>
	static class Scenes
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
		{
			["SceneIntro"] = SceneIntro.Build,
			["SceneMainMenu_07"] = SceneMainMenu.Build,
		};

		/// <summary>Scene names are matched in any case, as Unity does.</summary>
		public static string Resolve(string name) =>
			builders.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));

		public static void Build(string name) => builders[name]();
	}
}
