using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Ixrario {

	/// <summary>
	/// The game's prefs. The plain methods are Unity's PlayerPrefs (bools as 1/0, arrays joined by a separator).
	/// The ACT methods keep a store of their own, written to the data folder by saveACT and read back at the
	/// next start.
	/// </summary>
	public static class PlayerPrefs {

		/// <summary>
		/// Null until first use; actStore then loads it once. A later change to the file is not
		/// seen.
		/// </summary>
		static Dictionary<string, string> act;

		static string actPath {
			get { return Path.Combine(Application.persistentDataPath, "ACTPrefs.json"); }
		}

		static Dictionary<string, string> actStore {
			get {
				if(act == null) {
					// A missing file starts an empty store.
					act = File.Exists(actPath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(actPath))
						: new Dictionary<string, string>();
				}
				return act;
			}
		}

		public static void SetInt(string key, int value) { UnityEngine.PlayerPrefs.SetInt(key, value); }
		/// <summary>
		/// An unset key gives Unity's default of 0. The float and string getters give 0 and "".
		/// </summary>
		public static int GetInt(string key) { return UnityEngine.PlayerPrefs.GetInt(key); }
		public static void SetFloat(string key, float value) { UnityEngine.PlayerPrefs.SetFloat(key, value); }
		public static float GetFloat(string key) { return UnityEngine.PlayerPrefs.GetFloat(key); }
		public static void SetString(string key, string value) { UnityEngine.PlayerPrefs.SetString(key, value); }
		public static string GetString(string key) { return UnityEngine.PlayerPrefs.GetString(key); }
		public static void SetBool(string key, bool value) { UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0); }
		/// <summary>
		/// Any stored value but 1 reads as false.
		/// </summary>
		public static bool GetBool(string key) { return UnityEngine.PlayerPrefs.GetInt(key) == 1; }
		public static bool HasKey(string key) { return UnityEngine.PlayerPrefs.HasKey(key); }

		public static void SetStringArray(string key, string[] values, string separator) {
			UnityEngine.PlayerPrefs.SetString(key, string.Join(separator, values));
		}

		public static string[] GetStringArray(string key, string separator) {
			// An empty array writes "", which reads back as one empty string, not as no items.
			return UnityEngine.PlayerPrefs.HasKey(key) ? UnityEngine.PlayerPrefs.GetString(key).Split(separator) : new string[0];
		}

		public static void DeleteAll() {
			UnityEngine.PlayerPrefs.DeleteAll();
			// The cleared store is written at once, so the file is empty too.
			actStore.Clear();
			saveACT();
		}

		/// <summary>
		/// The ACT setters change only memory. Nothing lasts until saveACT runs.
		/// </summary>
		public static void SetStringACT(string key, string value) { actStore[key] = value; }

		// A key never set gives null.
		public static string GetStringACT(string key) {
			string value;
			return actStore.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// Invariant culture keeps writing and reading in one format whatever the device locale.
		/// </summary>
		public static void SetIntACT(string key, int value) { actStore[key] = value.ToString(CultureInfo.InvariantCulture); }

		public static int GetIntACT(string key) {
			int value;
			// A missing or unparsable value gives 0.
			return int.TryParse(GetStringACT(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public static void SetBoolACT(string key, bool value) { actStore[key] = value ? "1" : "0"; }
		public static bool GetBoolACT(string key) { return GetStringACT(key) == "1"; }

		public static void SetStringArrayACT(string key, string[] values, string separator) {
			actStore[key] = string.Join(separator, values);
		}

		// A key never set gives an empty array.
		public static string[] GetStringArrayACT(string key, string separator) {
			string value = GetStringACT(key);
			// As in GetStringArray, an empty array that was saved reads back as one empty string.
			return value == null ? new string[0] : value.Split(separator);
		}

		public static void saveACT() {
			// WriteAllText fails if the folder does not exist.
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(actPath, JsonSerializer.Serialize(actStore));
		}
	}
}
