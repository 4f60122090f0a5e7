using UnityEngine;

public class editorFunctionsScript : MonoBehaviour {

	public void resetData() {
		// you can also delete the whole directory and all files in it: 
		Debug.Log("***   DB CLEANED   ***");
		// Both the Ixrario store and Unity's own PlayerPrefs are cleared, so keys saved through
		// either store are removed.
		Ixrario.PlayerPrefs.DeleteAll();
		PlayerPrefs.DeleteAll();

		string savePath = Application.dataPath + "/ftr16Data.gd";

		if (!System.IO.File.Exists(savePath)) {
			System.IO.Directory.Delete(Application.persistentDataPath, true);
		}
	}
}
