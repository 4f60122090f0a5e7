/*
 * Keeps the player's two virtual currency balances ("HC" and "SC") and some progress data in step
 * between the PlayFab client API, the cached strings in GameVariables and the on-screen counters.
 * Online calls send a PlayFab request and change the cached balance at once without waiting for
 * the reply; only a failed subtraction changes it again. Guest calls skip the network, and write
 * the new balance to DBmanager.savedData and save it. Gains can be animated by the increaseCoins
 * coroutine, which counts the label up from its current text to the cached balance. Progress,
 * records, trophies and level are written as PlayFab user data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using PlayFab;
using System;
using PlayFab.ClientModels;
using Facebook.MiniJSON;

//this script is in charge of updating the 
//virtual currency as requested
public class MyPlayFabTransac : MonoBehaviour
{
    /// <summary>
    /// Fetched in Start from this GameObject and used by increaseCoins to play the tick sounds, so
    /// a clip only plays if an AudioSource is attached there.
    /// </summary>
    private AudioSource _as;
    /// <summary>
    /// Holds whichever prizeGui the latest updateUserVC call passed in; both server callbacks
    /// report to it, including errors from subtractUserVC.
    /// </summary>
    private prizeGui prizeGui_script = null;

    public UnityEngine.UI.Text txtCoins;
    public UnityEngine.UI.Text txtGems;

    public AudioClip coinSound;
    public AudioClip moreCoinSound;
    public AudioClip moreGemSound;

    void Start()
    {
        _as = GetComponent<AudioSource>();
    }

    /// <summary>
    /// The request goes out first, but the cached balance is raised right away instead of in the
    /// callback. It must be raised before the coroutine starts, because increaseCoins reads its
    /// target from GameVariables before its first yield.
    /// </summary>
    public void updateUserVC(string currency, int amount, IAPmanager iapmngr_script, prizeGui prizeGui_st, bool showOnGUI)
    {
        prizeGui_script = prizeGui_st;

        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest
        {
            VirtualCurrency = currency,
            Amount = amount
        }, addCurrencyCallBack, errorCallBack);

        // Both keys are parsed before the switch, so if either string is not a number neither
        // balance changes and only the message is logged.
        try
        {            
            int currHardCurrency = int.Parse(GameVariables.hardCurrencyKey);            
            int currSoftCurrency = int.Parse(GameVariables.softCurrencyKey);

            switch (currency)
            {
                case "HC":
                    GameVariables.hardCurrencyKey = (currHardCurrency + amount).ToString();                    
                    break;
                case "SC":
                    GameVariables.softCurrencyKey = (currSoftCurrency + amount).ToString();                    
                    break;
            }
        }
        catch (Exception err)
        {
            Debug.Log(err.Message);
        }

        // The animation runs only when both labels are assigned, even though it updates just one
        // of them.
        if (showOnGUI && txtCoins != null && txtGems != null)
        {
            StartCoroutine(increaseCoins(currency, amount));
        }

        if (iapmngr_script != null)
        {
            iapmngr_script.updateUI(currency);
        }
    }

    private void addCurrencyCallBack(ModifyUserVirtualCurrencyResult result)
    {
        Debug.Log("Add Currency Successfully");
        if (prizeGui_script != null)
        {
            prizeGui_script.conectionOk();
        }
    }

    private void errorCallBack(PlayFabError error)
    {
        Debug.LogError("Balance Currency error : " + error.Error + " " + error.ErrorMessage);
        if (prizeGui_script != null)
        {
            prizeGui_script.conectionError();
        }
    }

    /// <summary>
    /// Plays the count-up only and leaves the balances alone; the refund path in subtractUserVC
    /// uses it after restoring the cached value.
    /// </summary>
    public void showAddCurrency(string currency, int amount)
    {
        if (txtCoins != null && txtGems != null)
        {
            StartCoroutine(increaseCoins(currency, amount));
        }
    }

    /// <summary>
    /// Counts from the number on the label up to the cached balance, one step per short wait. The
    /// step size depends on the amount added, not on the gap. For example, with "SC", a label of
    /// 1.000 and an amount of 250, the target is 1250. It moves up by 8 at a time, and after 32
    /// steps it reaches 1256, which is at least 1250, so the label is set to exactly 1.250 and
    /// turns white again.
    /// </summary>
    IEnumerator increaseCoins(string currency, int amount)
    {
        string tempM = string.Empty;
        int gainMoney = 0;

        if (currency == "SC")
        {
            gainMoney = int.Parse(GameVariables.softCurrencyKey);
            // Dots are stripped because formatText writes thousands with dots; AllowThousands also
            // accepts the culture's own group separator.
            tempM = txtCoins.text.Replace(".", string.Empty);
            txtCoins.color = Color.yellow;
        }
        if (currency == "HC")
        {
            gainMoney = int.Parse(GameVariables.hardCurrencyKey);
            tempM = txtGems.text.Replace(".", string.Empty);
            txtGems.color = Color.green;
        }

        int currMoney = int.Parse(tempM, System.Globalization.NumberStyles.AllowThousands);
        yield return new WaitForSeconds(0.5f);
        while (true)
        {            
            // This wait is shorter than a frame, so the loop advances about once per frame.
            yield return new WaitForSeconds(0.0001f);
            // The check comes before the step, so an overshoot is never shown: the final text is
            // always the exact target.
            if (currMoney >= gainMoney)
            {
                if (currency == "SC")
                {
                    txtCoins.color = Color.white;
                    formatText(txtCoins, gainMoney);
                }

                if (currency == "HC")
                {
                    txtGems.color = Color.white;
                    formatText(txtGems, gainMoney);
                }
                yield break;
            }

            if (currency == "SC")
            {
                formatText(txtCoins, currMoney);
                if (moreCoinSound != null)
                {
                    _as.clip = moreCoinSound;
                    _as.Play();
                }

                if (amount > 999)
                {
                    currMoney += 100;
                }
                else if (amount > 99)
                {
                    currMoney += 8;
                }
                else
                {
                    currMoney += 2;
                }
            }

            if (currency == "HC")
            {
                formatText(txtGems, currMoney);
                if (moreGemSound != null)
                {
                    _as.clip = moreGemSound;
                    _as.Play();
                }

                if (amount > 999)
                {
                    currMoney += 100;
                }
                else if (amount > 99)
                {
                    currMoney += 8;
                }
                else
                {
                    // Small gem gains count one at a time with an extra quarter-second pause, so
                    // adding 5 gems takes about a second and a quarter.
                    currMoney += 1;
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
    }

    /// <summary>
    /// The "###,###" format prints nothing for zero, which is why zero is written as "0" by hand.
    /// Group separators come out as commas in cultures that use them and are then turned into dots,
    /// so 12345 becomes "12.345".
    /// </summary>
    private void formatText(UnityEngine.UI.Text txt, int gainMoney)
    {
        txt.text = gainMoney.ToString("###,###");
        txt.text = txt.text.Replace(",", ".");
        if (gainMoney == 0)
        {
            txt.text = "0";
        }
    }

    public void updateNoAdsPurchase(IAPmanager iapmngr_script, string currency)
    {
        if (iapmngr_script != null)
        {
            iapmngr_script.updateUI(currency);
        }
    }

    /// <summary>
    /// The defeated-opponent flags are kept in a flat array with four entries per event. For event
    /// iter and opponent j the index is (iter-1)*4 + (j-1); for example, event 2 and opponent 3
    /// gives 6. The whole table is rebuilt and sent each time.
    /// </summary>
    public void updateUserDATA(string paramAchiev, string valueAchiev, string eventName, int idOpp)
    {

        Debug.Log("OpponentDefeated" + idOpp + eventName);
        var dataDict = new Dictionary<string, string>();

        for (int iter = 1; iter <= GameVariables.totalEventsKey; iter++)
        { 
            for (int j = 1; j <= 4;)
            {
                int currInd = (4 * iter) - (4 - j);
                string currValue = GameVariables.oppDefeated[currInd - 1];

                // An event counts as matching when the last character of eventName equals its
                // number, so "event3" matches iter 3. Only the matching event's entry for opponent
                // idOpp is set to "1".
                if (eventName.Substring(eventName.Length - 1, 1).Equals(iter.ToString()) && idOpp == j)
                {
                    currValue = "1";
                    GameVariables.oppDefeated[currInd - 1] = "1";
                }
                 // Each key is "opp{j}event{iter}", so every event adds four entries. All of them
                 // are serialized into the single public value "OpponentDefeated".
                 dataDict.Add("opp" + j + "event" + iter, currValue); j++;
            }
           
        }

        var serializedData = Json.Serialize(dataDict);

        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>() {
                {"OpponentDefeated", serializedData }
            },

            Permission = UserDataPermission.Public

        }, result => {

            Debug.Log("Successfully saved user data");
        }, error => {
            Debug.Log("Got error saving user data");
            Debug.Log(error.ErrorDetails);
        });
    }

    /// <summary>
    /// Overwrites the cached record and character for the event whose number ends eventName. It
    /// then sends the records of all events as one JSON value, and the same request deletes the two
    /// listed keys.
    /// </summary>
    public void updateUserRecord(string eventName, string record, string charID, string idChar)
    {        
        Debug.Log("Event: " + eventName + " - Record: " + record + " - Char: " + idChar);
        var dataDict = new Dictionary<string, string>();
        for (int iter = 1; iter <= GameVariables.totalEventsKey; iter++)
        {
            int currIndex = iter-1;
            if (eventName.Substring(eventName.Length - 1, 1).Equals(iter.ToString()))
            {
                GameVariables.recordEvent[currIndex] = record;
                GameVariables.recordEventChar[currIndex] = idChar;
            }
            dataDict.Add("recordEvent" + iter, GameVariables.recordEvent[currIndex]);
            dataDict.Add("recordEvent" + iter + "char", GameVariables.recordEventChar[currIndex]);
        }

        var serializedData = Json.Serialize(dataDict);

        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>() {
                {"RecordEvent", serializedData }
            },
            KeysToRemove = new List<string>()
            {
                "RecordEvent1Char",
                "RecordEvent1",
            },

            Permission = UserDataPermission.Public

        }, result => {

            Debug.Log("Successfully saved user data");
        }, error => {
            Debug.Log("Got error saving user data");
            Debug.Log(error.ErrorDetails);
        });
    }

    /// <summary>
    /// Only the trophy count is cached locally, and only after the server confirms the write; the
    /// level is sent but not stored here.
    /// </summary>
    public void updateTrophiesAndLevel(string valueTrophy, string valueLevel)
    {
        Debug.Log("Trohies: " + valueTrophy + " - Level: " + valueLevel);

        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>() {
                {"Trophies", valueTrophy },
                {"Level", valueLevel },
            },

            Permission = UserDataPermission.Public

        }, result => {

            Debug.Log("Successfully saved user data");
            GameVariables.trophiesKey = valueTrophy;
        }, error => {
            Debug.Log("Got error saving user data");
            Debug.Log(error.ErrorDetails);
        });
    }

    /// <summary>
    /// No Permission is set on this request, so the service's default applies, unlike the public
    /// writes above.
    /// </summary>
    public void updateUserOneDATA(string param, string value)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>() {
                {param,value}
            }
        }, result => {

            Debug.Log("Successfully saved user data");
        }, error => {
            Debug.Log("Got error saving user data");
            Debug.Log(error.ErrorDetails);
        });
    }

    /// <summary>
    /// The cached balance drops right away, and the label shows the new value at once with no
    /// animation. If the server call fails, the error handler adds the amount back and animates the
    /// restored total.
    /// </summary>
    public void subtractUserVC(string currency, int amount)
    {
        PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest
        {
            VirtualCurrency = currency,
            Amount = amount
        }, balanceCurrencyCallBack, error =>
        {
            errorCallBack(error);
            // The server kept the amount, so the local balance gets it back.
            if (currency == "HC") GameVariables.hardCurrencyKey = (int.Parse(GameVariables.hardCurrencyKey) + amount).ToString();
            if (currency == "SC") GameVariables.softCurrencyKey = (int.Parse(GameVariables.softCurrencyKey) + amount).ToString();
            showAddCurrency(currency, amount);
        });

        // If either key fails to parse, nothing is subtracted, but the label code below still
        // parses the keys again.
        try
        {            
            int currHardCurrency = int.Parse(GameVariables.hardCurrencyKey);            
            int currSoftCurrency = int.Parse(GameVariables.softCurrencyKey);

            switch (currency)
            {
                case "HC":
                    GameVariables.hardCurrencyKey = (currHardCurrency - amount).ToString();
                    break;
                case "SC":
                    GameVariables.softCurrencyKey = (currSoftCurrency - amount).ToString();
                    break;
            }
        }
        catch (Exception err)
        {
            Debug.Log(err.Message);
        }

        if (currency == "SC" && txtCoins!=null)
        {
            int currMoney = int.Parse(GameVariables.softCurrencyKey);
            txtCoins.text = currMoney.ToString("###,###");
            txtCoins.text = txtCoins.text.Replace(",", ".");
            if (currMoney == 0)
            {
                txtCoins.text = "0";
            }
        }
        if (currency == "HC" && txtGems != null)
        {
            int currMoney = int.Parse(GameVariables.hardCurrencyKey);
            txtGems.text = currMoney.ToString("###,###");
            txtGems.text = txtGems.text.Replace(",", ".");
            if (currMoney == 0)
            {
                txtGems.text = "0";
            }
        }
    }

    private void balanceCurrencyCallBack(ModifyUserVirtualCurrencyResult result)
    {
        Debug.Log("Balance Currency Successfully");
    }

    /// <summary>
    /// This is the offline counterpart of subtractUserVC. Any charID except 9999 also marks that
    /// character as bought in saved data. Any currency other than "SC" is taken from the hard
    /// balance. The new value is saved through DBmanager before the label is refreshed.
    /// </summary>
    public void subtractGuestVC(int charID, string currency, int amount)
    {
        if (charID != 9999)
        {
            DBmanager.savedData.characterPurchased[charID] = "1";
        }

        if (currency == "SC")
        {
            int currSoftCurrency = int.Parse(GameVariables.softCurrencyKey);

            GameVariables.softCurrencyKey = (currSoftCurrency - amount).ToString();
            DBmanager.savedData.softCurrency = int.Parse(GameVariables.softCurrencyKey);
            DBmanager.SaveDB();

            if (txtCoins != null)
            {
                int currMoney = int.Parse(GameVariables.softCurrencyKey);
                txtCoins.text = currMoney.ToString("###,###");
                txtCoins.text = txtCoins.text.Replace(",", ".");
                if (currMoney == 0)
                {
                    txtCoins.text = "0";
                }
            }
        }
        else
        {
            int currHardCurrency = int.Parse(GameVariables.hardCurrencyKey);

            GameVariables.hardCurrencyKey = (currHardCurrency - amount).ToString();
            DBmanager.savedData.hardCurrency = int.Parse(GameVariables.hardCurrencyKey);
            DBmanager.SaveDB();

            if (txtGems != null)
            {
                int currMoney = int.Parse(GameVariables.hardCurrencyKey);
                txtGems.text = currMoney.ToString("###,###");
                txtGems.text = txtGems.text.Replace(",", ".");
                if (currMoney == 0)
                {
                    txtGems.text = "0";
                }
            }
        }
    }

    /// <summary>
    /// This is the offline counterpart of updateUserVC. Each branch checks only its own label
    /// before animating, unlike updateUserVC, which needs both. A currency that is neither "SC" nor
    /// "HC" changes nothing.
    /// </summary>
    public void addGuestVC(string currency, int amount)
    {
        if (currency == "SC")
        {
            int currSoftCurrency = int.Parse(GameVariables.softCurrencyKey);

            GameVariables.softCurrencyKey = (currSoftCurrency + amount).ToString();
            DBmanager.savedData.softCurrency = int.Parse(GameVariables.softCurrencyKey);
            DBmanager.SaveDB();

            if (txtCoins != null)
            {
                StartCoroutine(increaseCoins("SC", amount));
            }
        }

        if (currency == "HC")
        {
            int currHardCurrency = int.Parse(GameVariables.hardCurrencyKey);

            GameVariables.hardCurrencyKey = (currHardCurrency + amount).ToString();
            DBmanager.savedData.hardCurrency = int.Parse(GameVariables.hardCurrencyKey);
            DBmanager.SaveDB();

            if (txtGems != null)
            {
                StartCoroutine(increaseCoins("HC", amount));
            }
        }
    }
}
