/*
 * Returns the player to the login screens and logs them out. Start caches the MyPlayFabManager and
 * AccountPanels components found on accountGO. toRelogin reactivates the root of that object,
 * clears the login status text and input fields, and then either starts a Facebook login or opens
 * the create panel, depending on the button name. toLogout clears the saved login flags and
 * credentials in PlayerPrefs and the Ixrario store, and logs out of Facebook. It then resets
 * GameVariables to its default key strings and record lists, and loads the main menu scene half a
 * second later.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class restartGameLogin : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector. If it is null, both cached scripts stay null, and toRelogin does
    /// nothing except pause the music.
    /// </summary>
    public GameObject accountGO;
    MyPlayFabManager playfab_script;
    AccountPanels acpanels_script;
	// Use this for initialization
	void Start () {
		if(accountGO!=null)
        {
            playfab_script = accountGO.GetComponent<MyPlayFabManager>();
            acpanels_script = accountGO.GetComponent<AccountPanels>();
        }
	}
	
    /// <summary>
    /// buttonName is matched by substring, so a name containing both "facebook" and "ixrario" runs
    /// both branches.
    /// </summary>
    public void toRelogin(string buttonName)
    {
        if (accountGO != null)
        {
            accountGO.transform.root.gameObject.SetActive(true);
        }

        if (playfab_script != null)
        {
            if (playfab_script.connectingTXT != null)
            {
                playfab_script.connectingTXT.gameObject.SetActive(false);
            }
            if (playfab_script.errorTXT != null)
            {
                playfab_script.errorTXT.text = string.Empty;
            }
            if (playfab_script.errorBack != null)
            {
                playfab_script.errorBack.SetActive(false);
            }
            // A chained assignment empties the email, user and password fields in one statement.
            playfab_script.emailField.text = playfab_script.userField.text = playfab_script.passField.text = string.Empty;
        }

        if (acpanels_script != null)
        {
            if (buttonName.Contains("facebook"))
            {
                playfab_script.loginInFacebook();
                // The parent container is hidden only when this component sits on the object named
                // "BtnConnectFB".
                if (transform.name == "BtnConnectFB")
                {
                    Transform pare = transform.parent;
                    if (pare != null)
                    {
                        pare.gameObject.SetActive(false); 
                    }
                }            
            }

            if (buttonName.Contains("ixrario"))
            {
                // Passing true includes inactive children. The "forgot" elements are looked up by
                // a lowercased name match and switched on here, so they may start out inactive.
                RectTransform[] parentsComp = acpanels_script.createPanel.GetComponentsInChildren<RectTransform>(true);
                foreach(RectTransform rTi in parentsComp)
                {
                    if(rTi.name.ToLower().Contains("forgot"))
                    {                       
                        rTi.gameObject.SetActive(true);
                    }
                    if(rTi.name.ToLower().Contains("textnote"))
                    {                    
                        rTi.transform.GetComponent<Text>().text = "* can create a new user or use an existing one";
                    }
                }
                acpanels_script.createPanel.SetActive(true);
            }
        }
        MusicManager.pauseMusic();
    }

    public void toLogout()
    {

        // Zeroing all three login flags means no saved login method remains selected.
        PlayerPrefs.SetInt("guestLogin", 0);
        PlayerPrefs.SetInt("facebookLogin", 0);
        PlayerPrefs.SetInt("ixrarioLogin", 0);
        PlayerPrefs.SetString("ixrarioEmail", string.Empty);
        PlayerPrefs.SetString("ixrarioUser", string.Empty);
        PlayerPrefs.SetString("ixrarioPassword", string.Empty);
        PlayerPrefs.SetString("ixrarioLoginId", string.Empty);
        // The multiplayer character goes back to "A01" in the Ixrario store.
        Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", "A01");

        //reset the flag to rejoin the game
        Ixrario.PlayerPrefs.SetBoolACT("inGame", false);
        Ixrario.PlayerPrefs.saveACT();

        //logout of Facebook
        if(FB.IsLoggedIn)
        {
            FB.LogOut();
            // The refresh runs after LogOut, and its callback logs the token expiry only if FB
            // still reports the user as logged in.
            FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
        }

        // This runs before the coroutine starts, so dlyToOut reads the reset sceneMainMenuKey and
        // loads "SceneMainMenu_07".
        resetGlobalVariables();
        StartCoroutine(dlyToOut());
    }

    IEnumerator dlyToOut()
    {
        // The scene loads 0.5 seconds after toLogout returns.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
    }


    
    static void RefreshCallback(IAccessTokenRefreshResult result)
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("ExpirationTime: " + result.AccessToken.ExpirationTime);
        }
    }



    void resetGlobalVariables()
    {
        GameVariables.playerIdKey = "playerId";
        GameVariables.playerNameKey = "playerName";
        GameVariables.levelKey = "Level";
        GameVariables.trophiesKey = "Trophies";
        GameVariables.softCurrencyKey = "SoftCurrency";
        GameVariables.hardCurrencyKey = "HardCurrency";

        GameVariables.totalEventsKey = 5;
        GameVariables.recordEvent.Clear();
        GameVariables.recordEventChar.Clear();
        // totalEventsKey is set to 5 just above, so each list gets five entries: "9999" in
        // recordEvent and "1" in recordEventChar.
        for(int i=0; i<GameVariables.totalEventsKey; i++)
        {
            GameVariables.recordEvent.Add("9999");
            GameVariables.recordEventChar.Add("1");
        }

        GameVariables.oppDefeated.Clear();
        // oppDefeated always gets 20 "0" entries, regardless of totalEventsKey.
        for(int i=0; i<20; i++)
        {
            GameVariables.oppDefeated.Add("0");
        }

        GameVariables.currentCharacterKey = "CurrentCharacter";
        GameVariables.facebookIdKey = "FacebookId";
        GameVariables.facebookPictureKey = "FacebookPicture";
        GameVariables.facebookEmailKey = "FacebookEmail";
        GameVariables.facebookGenderKey = "FacebookGender";
        GameVariables.facebookAgeKey = "FacebookAge";        
        GameVariables.facebookBirthdayKey = "FacebookBirthday";
        GameVariables.facebookLocaleKey = "FacebookLocale";
        GameVariables.facebookTimezoneKey = "FacebookTimezone";
        GameVariables.sceneMainMenuKey = "SceneMainMenu_07";
    }
}
