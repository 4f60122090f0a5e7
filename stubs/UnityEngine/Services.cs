// Stand-in for UnityEngine's services: PlayerPrefs (a file in the data folder), Application, Debug, Resources,
// SceneManager, and the small settings classes (Screen, SystemInfo, QualitySettings, Handheld).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.json");

		// The file holds each key as [kind, value]: "i" int, "f" float, "s" string.
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
						prefs[p.Key] = p.Value[0] == "i" ? int.Parse(p.Value[1], CultureInfo.InvariantCulture)
							: p.Value[0] == "f" ? float.Parse(p.Value[1], CultureInfo.InvariantCulture) : (object)p.Value[1];
				return prefs;
			}
		}

		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetFloat(string key, float value) => Prefs[key] = value;
		public static void SetString(string key, string value) => Prefs[key] = value ?? "";
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteAll() => Prefs.Clear();
		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs.ToDictionary(p => p.Key, p => new[] {
				p.Value is int ? "i" : p.Value is float ? "f" : "s", Convert.ToString(p.Value, CultureInfo.InvariantCulture) })));
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath => Path.GetFullPath(Path.Combine(Engine.DataPath, "app"));
		public static string dataPath => Path.GetFullPath(Path.Combine(Engine.DataPath, "Data"));
		public static string version => Engine.Version;
		public static RuntimePlatform platform => Engine.Platform;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only writes the address to the log; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("[Application.OpenURL] " + url);
		public static void Quit()
		{
			Debug.Log("[Application.Quit]");
			Engine.QuitRequested = true;
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			Engine.RequestScene(name, op);
			return op;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log.WriteLine(message);
		public static void LogError(object message) => Engine.Log.WriteLine("[error] " + message);
		/// <summary>
		/// Draws nothing; Unity draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (loaded.TryGetValue(key, out var asset) && asset) return asset;
			asset = Engine.AssetProvider?.Invoke(path, type);
			// A missing asset of any type other than GameObject or Object becomes a blank
			// placeholder, cached like a real one; Unity's Resources.Load returns null for a path
			// with no asset.
			if (asset == null && !typeof(GameObject).IsAssignableFrom(type) && type != typeof(Object))
				asset = Placeholder(type, path);
			if (asset != null) loaded[key] = asset;
			return asset;
		}
		/// <summary>A blank asset of a type that has no art here (sprite, texture, clip, material).</summary>
		public static Object Placeholder(Type type, string path)
		{
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = path.Substring(path.LastIndexOf('/') + 1);
			return asset;
		}
	}

	public static class Screen
	{
		public static int height { get; set; } = 720;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed name here; Unity reports the model of the device it runs on.
		/// </summary>
		public static string deviceModel => "Stand-in device";
	}

	public static class QualitySettings
	{
		public static float shadowDistance { get; set; } = 150;
	}

	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("[Handheld.Vibrate]");
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
		public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, null);
	}
}
