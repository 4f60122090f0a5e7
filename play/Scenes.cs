using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Play
{
	/// <summary>Marks a static method that builds a scene (the scene files are not in the repo).</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class SceneAttribute : Attribute
	{
		public readonly string Name;
		public SceneAttribute(string name) { Name = name; }
	}

	/// <summary>The scenes the game loads, each built by its [Scene] builder.</summary>
	static class Scenes
	{
		static Dictionary<string, Action> builders;

		static Dictionary<string, Action> Builders => builders ?? (builders = typeof(Scenes).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.SelectMany(m => m.GetCustomAttributes<SceneAttribute>().Select(a => (a.Name, m)))
			.ToDictionary(p => p.Name, p => (Action)Delegate.CreateDelegate(typeof(Action), p.m)));

		/// <summary>Scene names are matched in any case, as Unity does.</summary>
		public static string Resolve(string name) =>
			Builders.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));

		public static void Build(string name) => Builders[name]();
	}
}
