using System;
using System.Collections.Generic;
using UnityEngine;

namespace Play
{
	/// <summary>The prefabs behind Resources.Load paths, built on first use.</summary>
	static class Prefabs
	{
		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();

		public static UnityEngine.Object Load(string path, Type type)
		{
			if (!builders.TryGetValue(path, out var build)) return null;
			GameObject prefab = null;
			Engine.Build(() => prefab = build());
			return Engine.MakeAsset(prefab);
		}
	}
}
