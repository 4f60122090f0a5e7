/*
 * Builds a scrollable leaderboard for one event from comma-separated lists cached in
 * Ixrario.PlayerPrefs, and splices in a row for the local player at the rank their cached record
 * earns. showLeaderboard reads the event from the clicked button's name, clears the old rows, then
 * walks the entries in order, calling AddPlayer for cached rows and AddThisPlayer for the local
 * player. The loop and AddPlayer share the fields LBTimes, LBNames, LBTrophies, playerLevel and
 * increaseId, so AddPlayer only makes sense while showLeaderboard fills them. A "lastEventShowed"
 * pref, reset in Start, skips rebuilding when the same event is opened twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

public class leaderBoard : MonoBehaviour {

    public GameObject       playerRecordGO;
    public RectTransform    playerListContent;
    ScrollRect              myScrollRect;

    public Text eventTitle;

    /// <summary>
    /// These are parallel arrays indexed by entry, and LBTimes drives the loop, so LBNames and
    /// LBTrophies must be at least as long as LBTimes.
    /// </summary>
    private string[]    LBTimes;
    private string[]    LBNames;
    private string[]    LBTrophies;
    private string      playerLevel;

    private string eventName;

    playerRecord[] pr_scs;

    /// <summary>
    /// AddPlayer adds this rank offset: 1 once the local player's row sits above the current entry,
    /// otherwise 0.
    /// </summary>
    int increaseId;

	void Start () {

        Ixrario.PlayerPrefs.SetString("lastEventShowed", "none");

        if(playerListContent != null) {
            playerListContent.parent.gameObject.SetActive(false);
            myScrollRect = playerListContent.parent.GetComponent<ScrollRect>();
        }
	}

    public void showLeaderboard(string eventNm) {

        // The event id is characters 3 to 8 of the clicked object's name, so "btnEvent1" gives
        // "Event1"; the name needs at least nine characters.
        string tempName = EventSystem.current.currentSelectedGameObject.name;
        eventName = tempName.Substring(3, 6);

        // Opening the event that is already displayed only scrolls back to the top.
        if(Ixrario.PlayerPrefs.GetString("lastEventShowed") == eventName) {
            if(myScrollRect != null) myScrollRect.verticalNormalizedPosition = 1;
            return;
        } 

        pr_scs = playerListContent.GetComponentsInChildren<playerRecord>();
        // Old rows are destroyed after a 0.1 s delay, so they are still children of the content
        // while the new rows are added.
        for(int k = 0; k < pr_scs.Length; k++) Destroy(pr_scs[k].gameObject, 0.1f);

        float tempRecord = 0;
        bool recordOk = true;

        // An event id that is not listed leaves tempRecord at 0. A record of 9999 turns off the
        // mid-list insertion below.
        switch(eventName) {
            case "Event1": tempRecord = float.Parse(GameVariables.recordEvent[0]); break;
            case "Event2": tempRecord = float.Parse(GameVariables.recordEvent[1]); break;
            case "Event3": tempRecord = float.Parse(GameVariables.recordEvent[2]); break;
            case "Event4": tempRecord = float.Parse(GameVariables.recordEvent[3]); break;
            case "Event5": tempRecord = float.Parse(GameVariables.recordEvent[4]); break;
        }
        if(tempRecord==9999) recordOk = false;

        Ixrario.PlayerPrefs.SetString("lastEventShowed", eventName);

        if(eventTitle != null) eventTitle.text = eventNm;
        LBTimes    = Ixrario.PlayerPrefs.GetStringArrayACT("LB" + eventName + "Times", ",");
        LBNames    = Ixrario.PlayerPrefs.GetStringArrayACT("LB" + eventName + "Names", ",");
        LBTrophies = Ixrario.PlayerPrefs.GetStringArrayACT("LB" + eventName + "Trophies", ",");

        string[]    tempTrophy = Ixrario.PlayerPrefs.GetStringArrayACT("trophiesXLevel", ",");

        increaseId = 0;
        bool playerOk = false;
        for(int i = 0; i < LBTimes.Length; i++) {

            // The level shown is the index of the first threshold above the entry's trophies; if
            // none is above, it is the top level.
            playerLevel = tempTrophy.Length.ToString();
            // With thresholds "0,10,30" and 15 trophies, 15 is not below 0 or 10 but is below 30,
            // so the level is "2".
            for(int k = 0; k < tempTrophy.Length; k++) {
                if(int.Parse(LBTrophies[i]) < int.Parse(tempTrophy[k])) {
                    playerLevel = k.ToString();
                    break;
                }
            }

            // Times rank in ascending order: a record at or under the first time puts the player
            // at rank 1, and every cached entry then shows one rank lower.
            if(i==0 && tempRecord <= float.Parse(LBTimes[i]) && !playerOk) {
                AddThisPlayer(0, tempRecord);
                playerOk = true;
                increaseId = 1;
            }

            // Entry index 99 is the 100th row; it is dropped when the player's row was inserted
            // ahead of it, keeping the list at 100.
            if(i == 99) {
                if(increaseId == 1) {Debug.Log(string.Empty);
                } else {AddPlayer(i);
                }
            } else {
                // The player's own cached entry is shown once, and only when no row has been added
                // for them yet; when it is left out, the rows after it keep their own rank.
                if(LBNames[i] == GameVariables.playerNameKey) {
                    if(!playerOk) {
                        AddPlayer(i);
                        playerOk = true;
                    } else increaseId = 0;
                } else {AddPlayer(i);
                }
            }

            // With a record of 12.3 and times 11.0 and 12.5, at i = 0 the record is above 11.0 and
            // not above 12.5. The player becomes rank 2, and entry 1 shows rank 3 (1 + 1 +
            // increaseId).
            if(recordOk && i < LBTimes.Length-1 && tempRecord > float.Parse(LBTimes[i]) && tempRecord <= float.Parse(LBTimes[i+1]) && !playerOk) {
                AddThisPlayer(i+1, tempRecord);
                playerOk = true;
                increaseId = 1;
            } 
        }

        // The -99 sentinel appends a blank row with hidden icons after the last entry.
        AddPlayer(-99);

        if(myScrollRect != null) myScrollRect.verticalNormalizedPosition = 1;
        if(playerListContent != null) playerListContent.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// The rank is idPlayer + 1 + increaseId. Name and trophies come from the cached arrays and the
    /// level from the shared playerLevel, so this must run right after that entry's level is
    /// computed.
    /// </summary>
    public void AddPlayer(int idPlayer) {

        if(playerRecordGO == null || playerListContent == null) return;

        GameObject go_instance = Instantiate(playerRecordGO);
        playerRecord pr_script = go_instance.GetComponent<playerRecord>();

        if(idPlayer == -99) pr_script.setData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, -1);
        else pr_script.setData((idPlayer+1+increaseId).ToString(), LBTimes[idPlayer], LBNames[idPlayer], LBTrophies[idPlayer], playerLevel, 1);

        go_instance.transform.SetParent(playerListContent, false);
    }

    /// <summary>
    /// The local player's row is built from GameVariables rather than the cached arrays, with rank
    /// idPlayer + 1.
    /// </summary>
    void AddThisPlayer(int idPlayer, float rec) {

        if(playerRecordGO == null || playerListContent == null) return;

        GameObject go_instance = Instantiate(playerRecordGO);
        playerRecord pr_script = go_instance.GetComponent<playerRecord>();

        pr_script.setData((idPlayer+1).ToString(), rec.ToString(),GameVariables.playerNameKey,GameVariables.trophiesKey,GameVariables.levelKey,1);

        go_instance.transform.SetParent(playerListContent, false);
    }
}
