using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine.UI;

using Facebook.MiniJSON;


/// <summary>
/// Builds one flat JSON object holding every character's id, level and last training time, and
/// uploads it as a single public PlayFab user data entry.
/// </summary>
public class JsonCreate : MonoBehaviour {

	public InputField idCharacter;
	public InputField level;

	public void saveJson() {
		// The id must be the two-digit form, "01" and up, or it never matches any index and
		// nothing is saved locally.
		string charId = idCharacter.text;

		Dictionary <string, string> characterJson = new Dictionary <string, string> ();

		//LISTA STRING COM OS DADOS DO PERSONAGEM SELECIONADO
		string[] tmpString = new string[] { string.Empty, string.Empty, string.Empty };

		for(int a = 0; a < GameVariables.totalCharactersKey; a++) {
			// Index 0 becomes "01", so keys read idChar01, level01, lastTrainning01 and so on.
			string tmpIndex = (a+1).ToString("00");

			if(tmpIndex == charId) {
				string tmpLastTraining = System.DateTime.UtcNow.ToString();

				characterJson.Add("idChar" + tmpIndex, idCharacter.text);
				characterJson.Add("level" + tmpIndex, level.text);
				// The key spelling "lastTrainning" is part of the stored data, so renaming it
				// breaks reading of existing entries.
				characterJson.Add("lastTrainning" + tmpIndex, tmpLastTraining);

				//LISTA STRING COM OS DADOS DO PERSONAGEM SELECIONADO
				tmpString[0] = idCharacter.text;
				tmpString[1] = level.text;
				tmpString[2] = tmpLastTraining;


				//SALVA O PERSONAGEM SELECIONADO
				Ixrario.PlayerPrefs.SetStringArrayACT("CharacterFeatures" + tmpIndex, tmpString, ",");

				Ixrario.PlayerPrefs.saveACT();


			}
			else {
				//EXTRAI STRING COM OS DADOS DOS PERSONAGENS
				tmpString = Ixrario.PlayerPrefs.GetStringArrayACT("CharacterFeatures" + tmpIndex, ",");
				// A character never saved has no entry yet: its fields go up empty.
				if(tmpString.Length < 3) tmpString = new string[] { string.Empty, string.Empty, string.Empty };


				//INSERIR OS DADOS DO PERSONAGEM NA PLAYFAB
				characterJson.Add("idChar" + tmpIndex, tmpString[0]);
				characterJson.Add("level" + tmpIndex, tmpString[1]);
				characterJson.Add("lastTrainning" + tmpIndex, tmpString[2]);
			}

			// Clears the buffer between iterations; in the else branch this empties the array just
			// returned by GetStringArrayACT.
			for(int x = 0; x < tmpString.Length; x++) {
				tmpString[x] = string.Empty;
			}
		}


		string characterJsonData = Json.Serialize(characterJson);

		var updateRequest = new UpdateUserDataRequest {
			Data = new Dictionary<string, string>() {
				{"CharacterFeatures", characterJsonData}
			}
		};

		// Public permission lets other players read this entry.
		updateRequest.Permission = UserDataPermission.Public;

		PlayFabClientAPI.UpdateUserData(updateRequest, result => {
			Debug.Log("Successfully saved user data");
			Debug.Log(characterJsonData);
		}, error => {
			Debug.Log("Got error saving user data");
			Debug.Log(error.ErrorDetails);
		});
	}
}
