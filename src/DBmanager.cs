using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The guest's progress, kept in the local file ftr16Data.gd of the data folder.
/// </summary>
public static class DBmanager {

	public static MyStructs.GameData savedData = new MyStructs.GameData();

	public static string filePath {
		get { return Application.persistentDataPath + "/ftr16Data.gd"; }
	}

	public static void LoadDB() {
		if (!File.Exists(filePath)) {
			MyStructs.DataFileCreator.createDataFile();
		}
		savedData = JsonSerializer.Deserialize<MyStructs.GameData>(File.ReadAllText(filePath), MyStructs.DataFileCreator.options);
	}

	public static void SaveDB() {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(filePath, JsonSerializer.Serialize(savedData, MyStructs.DataFileCreator.options));
	}
}
