/*
 * Drives the height-selection screen for the high jump. The first run stores the buttons' labels
 * as the heights and records one state per button. After that, the stored labels and states are
 * applied, with "r" shown red, "b" black and "g" green, and callScene loads the jump scene for any
 * height that is not "b".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HeightsManager : MonoBehaviour {

	public Image[] heightButtons;
	private string[] heightsState;
	private int buttonsTotal = 25;

	void Awake () {
		// Until heights are stored, the buttons' own labels are the heights: the first one open,
		// the others locked.
		if (!Ixrario.PlayerPrefs.HasKey("heights")) {
			string[] labels = new string[heightButtons.Length];
			string[] states = new string[heightButtons.Length];
			for(var i = 0; i < heightButtons.Length; i++) {
				labels[i] = heightButtons[i].GetComponentInChildren<Text>().text;
				states[i] = i == 0 ? "r" : "b";
			}
			Ixrario.PlayerPrefs.SetStringArray("heights", labels, ",");
			Ixrario.PlayerPrefs.SetStringArray("heightsState", states, ",");
		}

		// Indexes the buttons by the stored list, which assumes at least as many buttons as stored
		// heights.
		string[] heights = Ixrario.PlayerPrefs.GetStringArray("heights", ",");
		for(var i = 0; i < heights.Length; i++) {
			Text heightText = heightButtons [i].GetComponentInChildren<Text> (); 
			if (heightText != null) {
				heightText.text = heights[i];
			}
		}
	}

	void Start() {
		heightsState = Ixrario.PlayerPrefs.GetStringArray ("heightsState", ",");

		for(var i = 0; i < heightsState.Length; i++) {
			if(heightsState[i] == "r") {
				heightButtons [i].color = Color.red;
			}

			if(heightsState[i] == "b") {
				heightButtons [i].color = Color.black;
			}

			if(heightsState[i] == "g") {
				heightButtons [i].color = new Color (0.2f, 0.8f, 0);
			}
		}
	}

	public void callScene(string height) {

		// The height text is one-based, so "3" maps to the state at index 2; a non-numeric string
		// makes int.Parse throw.
		int numHeight = int.Parse (height) - 1;

		if (heightsState [numHeight] != "b") {
			Ixrario.PlayerPrefs.SetString ("currentHeight", height);
			// Each opened height starts back at attempt 1.
			Ixrario.PlayerPrefs.SetInt ("attempt", 1);
			SceneManager.LoadScene("SceneEvent-05-(High Jump)");
		}
	}
}
