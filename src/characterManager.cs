/*
 * Loads character catalog entries from PlayFab title data into index-aligned lists and records
 * character purchases. Start shows the loading panel and requests title data, and either callback
 * hides the panel again. A purchase marks the character in the stored comma list and sends the
 * whole list to PlayFab user data. Only on success does it save the list locally, refresh the
 * sibling characterSelection and deduct currency through MyPlayFabTransac.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixrario;
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;

// ********** Todo acerca de personajes
[Serializable]
public class characterData {
	/// <summary>
	/// All lists are filled together per catalog entry, so one index refers to the same character
	/// in every list.
	/// </summary>
	public List<string> array_ids = new List<string>();
	public List<string> array_hardcurrency = new List<string>();
	public List<string> array_softcurrency = new List<string>();
	public List<string> array_skill1 = new List<string>();
	public List<string> array_skill2 = new List<string>();
	public List<string> array_skill3 = new List<string>();
	public List<string> array_skill4 = new List<string>();
	/// <summary>
	/// Filled from each entry's description field, not from a skill field.
	/// </summary>
	public List<string> array_skills = new List<string>();
	public characterData() {
		array_ids.Clear ();
		array_hardcurrency.Clear ();
		array_softcurrency.Clear ();
		array_skill1.Clear (); array_skill2.Clear (); array_skill3.Clear (); array_skill4.Clear (); array_skills.Clear ();
	}
}
// ********** Fin

public class characterManager : MonoBehaviour {

	[HideInInspector]
	public characterData _CD = new characterData();

	string[] charPurchased;

	characterSelection charslctn_script;
	MyPlayFabTransac mpft_script;

	/// <summary>
	/// Set while a purchase request is in flight, so further purchases are ignored until either
	/// callback clears it.
	/// </summary>
	bool buying;

	public GameObject loadingPanel;

	// Use this for initialization
	void Start () {
		if(loadingPanel != null) { loadingPanel.SetActive (true); }
		charslctn_script = GetComponent <characterSelection> ();
		mpft_script = GetComponent <MyPlayFabTransac> ();
		PlayFab.ClientModels.GetTitleDataRequest titleDataRequest = new PlayFab.ClientModels.GetTitleDataRequest();
		PlayFabClientAPI.GetTitleData(titleDataRequest, titleDataResult, titleDataError);
	}

	void titleDataResult(GetTitleDataResult result) {
		foreach (KeyValuePair<String, string> entry in result.Data) {
			// Only keys containing "character" in any letter case are catalog entries, and other
			// title data is skipped.
			if (("" + entry.Key).ToLower ().Contains ("character")) {
				Dictionary<string, System.Object> objTemp = Facebook.MiniJSON.Json.Deserialize (entry.Value) as Dictionary<string, System.Object>;
				// A value that does not deserialize to a JSON object stops the loop, so later
				// character entries are not loaded.
				if (objTemp != null) {
					// Objects without an id are skipped. Objects with one must carry every other
					// field, since each field is read with the indexer.
					if (objTemp.ContainsKey ("id")) {
						_CD.array_ids.Add (objTemp ["id"].ToString ());
						_CD.array_hardcurrency.Add (objTemp ["hardcurrency"].ToString ());
						_CD.array_softcurrency.Add (objTemp ["softcurrency"].ToString ());
						_CD.array_skill1.Add (objTemp ["skill1"].ToString ());
						_CD.array_skill2.Add (objTemp ["skill2"].ToString ());
						_CD.array_skill3.Add (objTemp ["skill3"].ToString ());
						_CD.array_skill4.Add (objTemp ["skill4"].ToString ());
						_CD.array_skills.Add (objTemp ["description"].ToString ());
					}
				} else { break; }
			}
		}
		if(loadingPanel != null) { loadingPanel.SetActive (false); }
	}

	void titleDataError(PlayFabError error) {
		Debug.Log("- Got error getting titleData: " + error.ErrorMessage);
		if(loadingPanel != null) { loadingPanel.SetActive (false); }
	}
		
	public void savePlayFabPurchase(string currency, int idChar, int amount) {
		if(buying) { return; }
		buying = true;
		charPurchased = Ixrario.PlayerPrefs.GetStringArrayACT ("CharacterPurchased", ",");
		// idChar indexes the stored list directly, so it is zero-based.
		charPurchased [idChar] = "1";
		string temp = string.Empty;
		for(int i = 0; i < charPurchased.Length; i++) {
			temp += charPurchased [i] + ",";
		}
		// Drops the trailing comma, so ["1","0","0"] with idChar 2 becomes "1,0,1".
		temp = temp.Remove(temp.Length-1);
		var request = new UpdateUserDataRequest { Data = new Dictionary<string, string> {
				{"CharacterPurchased", temp}},
			Permission = UserDataPermission.Public };
		PlayFabClientAPI.UpdateUserData (request, result => {
			Debug.Log ("Successfully updated user data");
			// Local storage is written only after the server accepts the list, so a failed request
			// leaves the local list unchanged.
			Ixrario.PlayerPrefs.SetStringArrayACT ("CharacterPurchased", charPurchased, ",");
			Ixrario.PlayerPrefs.saveACT ();
			if (charslctn_script != null) {
				for (int i = 0; i < charPurchased.Length; i++) {
					charslctn_script.charPurchased [i] = charPurchased [i];
				}
				charslctn_script.setCurrChar ();
			}
			if (mpft_script != null) {
				mpft_script.subtractUserVC (currency, amount);
			}
			buying = false;
		}, error => {
			Debug.Log ("Got error setting user data Ancestor to Arthur");
			Debug.Log (error.ErrorDetails);
			buying = false;
		});
	}
}
