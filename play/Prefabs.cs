using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Play
{
	/// <summary>Marks a static method that builds the prefabs under a Resources path (it gets the whole path, returns null for none).</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class PrefabAttribute : Attribute
	{
		public readonly string Path;
		public PrefabAttribute(string path) { Path = path; }
	}

	/// <summary>The prefabs behind Resources.Load paths, built on first use by the [Prefab] builder of the longest matching path.</summary>
	static class Prefabs
	{
		static List<KeyValuePair<string, Func<string, GameObject>>> builders;

		static List<KeyValuePair<string, Func<string, GameObject>>> Builders => builders ?? (builders = typeof(Prefabs).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.SelectMany(m => m.GetCustomAttributes<PrefabAttribute>().Select(a => new KeyValuePair<string, Func<string, GameObject>>(a.Path,
				(Func<string, GameObject>)Delegate.CreateDelegate(typeof(Func<string, GameObject>), m))))
			.OrderByDescending(p => p.Key.Length).ToList());

		public static UnityEngine.Object Load(string path, Type type)
		{
			if (!typeof(GameObject).IsAssignableFrom(type) && type != typeof(UnityEngine.Object)) return null;
			var build = Builders.FirstOrDefault(b => path.StartsWith(b.Key, StringComparison.Ordinal)).Value;
			if (build == null) return null;
			GameObject prefab = null;
			// made an asset inside the build, so the end of the build does not wake it as a scene object
			Engine.Build(() => { prefab = build(path); if (prefab != null) Engine.MakeAsset(prefab); });
			return prefab;
		}
	}
}
