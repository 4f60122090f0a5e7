/*
 * Splash scene. On a first run, detected when the local save file and all three login keys are
 * absent, it seeds the default runner name, login flags and audio settings. On every launch it
 * records the current time, clears per-session flags, saves them and loads the main menu one
 * second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;

public class IntroGame : MonoBehaviour {

	void Awake() {
		string localPath = Application.persistentDataPath + "/ftr16Data.gd";
		//Check if this is first time user open the game
		if (!File.Exists (localPath) && !PlayerPrefs.HasKey ("guestLogin") && !PlayerPrefs.HasKey ("facebookLogin") && !PlayerPrefs.HasKey ("ixrarioLogin")) {
			Ixrario.PlayerPrefs.SetString ("currentRunnerName", "DIGIT");
			PlayerPrefs.SetInt ("guestLogin", 0);
			PlayerPrefs.SetInt ("facebookLogin", 0);
			PlayerPrefs.SetInt ("ixrarioLogin", 0);
			PlayerPrefs.SetInt ("musicOn", 1);
			PlayerPrefs.SetInt ("sfxOn", 1);
		}

		// DateTime.ToBinary packs the ticks and the DateTime kind into one long, stored here as
		// its decimal string.
		PlayerPrefs.SetString ("sysString", System.DateTime.Now.ToBinary ().ToString ());
		Ixrario.PlayerPrefs.SetBoolACT ("inGame", false);
		Ixrario.PlayerPrefs.SetIntACT ("raceEnded", 0);
		PlayerPrefs.SetInt ("sharingToFB", 0);
		PlayerPrefs.SetInt ("diffSeconds", 0);
		PlayerPrefs.SetInt ("showGemsPanel", 0);
		Ixrario.PlayerPrefs.saveACT();
	}

	void Start () {
		StartCoroutine (dlyToStart ());	
	}
	
	IEnumerator dlyToStart() {
		// A one-second pause before the main menu scene loads.
		yield return new WaitForSeconds (1);
		SceneManager.LoadScene (GameVariables.sceneMainMenuKey);
	}
		
}
