/*
 * Shows the player's best time per event and a locally stored leaderboard per event. Start formats
 * five record strings from GameVariables.recordEvent, shows "-----" for the listed sentinel
 * values, and loads the trophy thresholds. showLeaderboard takes an event key from the selected
 * button's name. topHundred loads four parallel comma-separated arrays stored under "LB"+key and
 * writes the player's record in if it beats the last entry. sortArrays orders the arrays by time,
 * fills the text columns and saves them back.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Ixrario;
using PlayerPrefs = Ixrario.PlayerPrefs;

public class Leaderboards : MonoBehaviour {

	public Text eventTitle;
	public Text yourRecord1;
	public Text yourRecord2;
	public Text yourRecord3;
	public Text yourRecord4;
	public Text yourRecord5;
	public Text LBIndex;
	public Text LBPos;
	public Text LBName;
	public Text LBTime;
	public Text LBTrophies;
	public Text LBLevel;

	/// <summary>
	/// Set only when Start found a real time; topHundred uses these to decide whether to merge the
	/// player's record.
	/// </summary>
	private bool haveRecord1 = false;
	private bool haveRecord2 = false;
	private bool haveRecord3 = false;
	private bool haveRecord4 = false;
	private bool haveRecord5 = false;

	/// <summary>
	/// Trophy thresholds loaded in Start; sortArrays turns each row's trophy count into a level
	/// with them.
	/// </summary>
	private string[] txlArray;

	// Use this for initialization
	void Start () {

		float auxTime = 0f;

		if (yourRecord1 != null) {

			auxTime = float.Parse (GameVariables.recordEvent [0]);
			if (auxTime == 9999f || auxTime == 20f) {
				yourRecord1.text = "-----";
			} else {
				yourRecord1.text = auxTime.ToString ("00.000") + " s";
				haveRecord1 = true;
			}

		}

		if (yourRecord2 != null) {

			auxTime = float.Parse (GameVariables.recordEvent [1]);
			if (auxTime == 9999f || auxTime == 20f) {
				yourRecord2.text = "-----";
			} else {
				yourRecord2.text = auxTime.ToString ("00.000") + " s";
				haveRecord2 = true;
			}

		}

		if (yourRecord3 != null) {

			auxTime = float.Parse (GameVariables.recordEvent [2]);
			if (auxTime == 9999f || auxTime == 80f) {
				yourRecord3.text = "-----";
			} else {
				yourRecord3.text = auxTime.ToString ("00.000") + " s";
				haveRecord3 = true;
			}

		}

		if (yourRecord4 != null) {
			
			auxTime = float.Parse (GameVariables.recordEvent [3]);
			if (auxTime == 9999f) {
				yourRecord4.text = "-----";
			} else {
				yourRecord4.text = auxTime.ToString ("00.000") + " s";
				haveRecord4 = true;
			}

		}

		if (yourRecord5 != null) {
			
			auxTime = float.Parse (GameVariables.recordEvent [4]);
			if (auxTime == 9999f) {
				yourRecord5.text = "-----";
			} else {
				yourRecord5.text = auxTime.ToString ("00.000") + " s";
				haveRecord5 = true;
			}

		}

		txlArray = PlayerPrefs.GetStringArrayACT ("trophiesXLevel", ",");

	}

	public void showLeaderboard(string eventNm) {

		if (eventTitle != null) {
			eventTitle.text = eventNm;
		}

		// The key comes from the clicked object's name, not from eventNm: six characters starting
		// at index 3, so a name like "BtnEvent3" gives "Event3". Names shorter than nine
		// characters throw.
		string eventName = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;

        topHundred(eventName.Substring(3, 6));

	}

	private void topHundred(string eventName) {

        string[] timesArray = PlayerPrefs.GetStringArrayACT("LB" + eventName + "Times", ",");
        string[] idsArray = PlayerPrefs.GetStringArrayACT("LB" + eventName + "Ids", ",");
        string[] namesArray = PlayerPrefs.GetStringArrayACT("LB" + eventName + "Names", ",");

		// Trophies
		string[] trophiesArray = PlayerPrefs.GetStringArrayACT ("LB" + eventName + "Trophies", ",");

		// Each of the four arrays needs more than one entry; otherwise nothing is shown or saved.
		if (namesArray.Length > 1 && idsArray.Length > 1 && timesArray.Length > 1 && trophiesArray.Length > 1) {

            float recordPlayer = 0f;
            bool playerHaveRecord = false;

            // Keys other than Event1 to Event5 leave playerHaveRecord false, so the list is only
            // sorted and shown.
            switch (eventName) {
            case "Event1":
                recordPlayer = float.Parse(GameVariables.recordEvent[0]);
                playerHaveRecord = haveRecord1;
                break;
            case "Event2":
                recordPlayer = float.Parse(GameVariables.recordEvent[1]);
                playerHaveRecord = haveRecord2;
                break;
            case "Event3":
                recordPlayer = float.Parse(GameVariables.recordEvent[2]);
                playerHaveRecord = haveRecord3;
                break;
            case "Event4":
                recordPlayer = float.Parse(GameVariables.recordEvent[3]);
                playerHaveRecord = haveRecord4;
                break;
            case "Event5":
                recordPlayer = float.Parse(GameVariables.recordEvent[4]);
                playerHaveRecord = haveRecord5;
                break;
            }

            if (playerHaveRecord == false) {

                sortArrays (eventName, timesArray, namesArray, idsArray, trophiesArray);

                return;

            }
				
			// The stored list is saved sorted, so its last entry is the slowest; for example, with
			// a last entry of 12.500, a record of 11.900 gets in.
			if (recordPlayer < float.Parse (timesArray [timesArray.Length - 1])) {

				// beats the last entry of the list

                bool isPlayerRecord = false;
				int playerRecordPosition = 0;

                // Looks the player up by id, so they keep a single row.
                for (int i = 0; i < timesArray.Length; i++) {

					if (GameVariables.playerIdKey == idsArray [i]) {

                        isPlayerRecord = true;
						playerRecordPosition = i;

						break;

					}

				}

				if (isPlayerRecord == false) {

                    // Not yet listed: the slowest row is replaced with the player's time,
                    // formatted with the invariant culture.
                    timesArray [timesArray.Length - 1] = recordPlayer.ToString ("00.000", CultureInfo.InvariantCulture);
                    namesArray [namesArray.Length - 1] = GameVariables.playerNameKey;
                    idsArray [idsArray.Length - 1] = GameVariables.playerIdKey;
					trophiesArray [trophiesArray.Length - 1] = GameVariables.trophiesKey;

				} else {

                    // Already listed: only the time in the player's own row changes, and no other
                    // row is dropped.
                    timesArray [playerRecordPosition] = recordPlayer.ToString ("00.000", CultureInfo.InvariantCulture);

				}

			}

	        sortArrays(eventName, timesArray, namesArray, idsArray, trophiesArray);

		}

	}

    /// <summary>
    /// Exchange-sorts ascending by time, swapping all four arrays together so each row stays
    /// aligned. For example, times 12,10,11 become 10,12,11 after i=0 and 10,11,12 after i=1.
    /// </summary>
    private void sortArrays(string eventName, string[] timesArray, string[] namesArray, string[] idsArray, string[] trophiesArray) {

        string stringAux = string.Empty;

        // sort

        for (int i = 0; i < timesArray.Length; i++) {

            for (int j = i + 1; j < timesArray.Length; j++) {

                if (float.Parse(timesArray[i]) > float.Parse(timesArray[j])) {

                    stringAux = timesArray[j];

                    timesArray[j] = timesArray[i];
                    timesArray[i] = stringAux;

                    stringAux = namesArray[j];

                    namesArray[j] = namesArray[i];
                    namesArray[i] = stringAux;

                    stringAux = idsArray[j];

                    idsArray[j] = idsArray[i];
                    idsArray[i] = stringAux;

                    // Trophies

                    stringAux = trophiesArray[j];

                    trophiesArray[j] = trophiesArray[i];
                    trophiesArray[i] = stringAux;

                }

            }

        }

        // The text is rebuilt only when all six columns are assigned; saving below happens either
        // way.
        if (LBName != null && LBTime != null && LBPos != null && LBIndex != null && LBTrophies != null && LBLevel != null) {

            LBName.text = string.Empty;
            LBTime.text = string.Empty;
            LBPos.text = string.Empty;
            LBIndex.text = string.Empty;
            LBTrophies.text = string.Empty;
            LBLevel.text = string.Empty;

            for (int i = 0; i < timesArray.Length; i++) {

                LBIndex.text = LBIndex.text + ".\n";

                // The player's own row gets a "# " prefix on its position.
                if (idsArray[i] == GameVariables.playerIdKey) {
                    LBPos.text = LBPos.text + "# " + (i + 1).ToString() + "\n";
                } else {
                    LBPos.text = LBPos.text + (i + 1).ToString() + "\n";
                }

                LBName.text = LBName.text + namesArray[i] + "\n";
                LBTime.text = LBTime.text + timesArray[i] + " s\n";

                // Trophies

                LBTrophies.text = LBTrophies.text + trophiesArray[i] + "\n";

                // The level is the index of the first threshold above the trophy count. Thresholds
                // 0,10,25 with 12 trophies give level 2; a count at or above every threshold is
                // the top level, 3.
                for (int j = 0; j <= txlArray.Length; j++) {

                    // The length check is tested first, so txlArray is never indexed past its end.
                    if (j == txlArray.Length || int.Parse(trophiesArray[i]) < int.Parse(txlArray[j])) {
                        LBLevel.text = LBLevel.text + j.ToString() + "\n";
                        break;
                    }

                }

            }

            // putInPos runs 0.15 s later to reposition the index column.
            Invoke("putInPos", 0.15f);

        }

        // Stored back in sorted order, which the last-entry comparison in topHundred depends on
        // next time.
        PlayerPrefs.SetStringArrayACT("LB" + eventName + "Ids", idsArray, ",");
        PlayerPrefs.SetStringArrayACT("LB" + eventName + "Names", namesArray, ",");
        PlayerPrefs.SetStringArrayACT("LB" + eventName + "Times", timesArray, ",");

		// Trophies

		PlayerPrefs.SetStringArrayACT ("LB" + eventName + "Trophies", trophiesArray, ",");

        PlayerPrefs.saveACT();

    }

    private void putInPos() {

        // Half the text height, negated; a height of 400 gives y -200, with x fixed at -3.
        float textY = LBIndex.rectTransform.sizeDelta.y / 2.0f * -1.0f;

        LBIndex.rectTransform.anchoredPosition = new Vector2(-3f, textY);
        
    }

}
