/*
 * Picks the runner at startup from the saved key, storing "A01" when none comes back. It then
 * shows only the matching child object and saves that character's name, or "DIGIT" when no name
 * list is stored.
 */
using Ixrario;
using System.Collections.Generic;
using UnityEngine;

public class characterMain : MonoBehaviour {

	public List<GameObject> characterList = new List<GameObject>();

	void Awake () {
		GameVariables.currentCharacterKey = Ixrario.PlayerPrefs.GetStringACT("multiplayerCharacter");
		if(GameVariables.currentCharacterKey == null) {
			GameVariables.currentCharacterKey = "A01";
			Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", "A01");
		}
		Ixrario.PlayerPrefs.saveACT();
		setCharacter();
	}

	public void setCharacter() {
		// Digits after the first character give a 1-based index: "A01" becomes "01", then 1, then
		// index 0.
		int charIndex = int.Parse(GameVariables.currentCharacterKey.Substring(1, 2));
		charIndex--;
		for(int i = 0; i < characterList.Count; i++) {
			if(i != charIndex) { characterList[i].SetActive(false); }
			else { characterList[i].SetActive(true); }
		}
		string[] _charNames = new string[GameVariables.totalCharactersKey];
		_charNames = Ixrario.PlayerPrefs.GetStringArrayACT ("characterNames", ",");
		if(_charNames.Length > 0) { Ixrario.PlayerPrefs.SetString ("currentRunnerName", _charNames[charIndex]); }
		else { Ixrario.PlayerPrefs.SetString ("currentRunnerName", "DIGIT"); }
	}
}
