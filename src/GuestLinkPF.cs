/*
 * Turns a guest player into a registered PlayFab account, by email and username or by Facebook,
 * and copies the guest's local progress to it. Email registration probes the email and then the
 * username with login calls whose errors tell whether each is free, asks for confirmation,
 * registers, then runs continueRegistration; the Facebook path enters continueRegistration through
 * continueRegFB. From there a chain of callbacks uploads user data, resets soft currency by
 * subtracting 1000 and adding the saved amount, adds hard currency when some is held, and finally
 * logs in. All UI, fields and login handlers live on the sibling MyPlayFabManager, and failures in
 * the chain end in its OnLoginError.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;
using Facebook.MiniJSON;

public class GuestLinkPF : MonoBehaviour
{
    /// <summary>
    /// Sibling component cached in Start; every method dereferences it without a null check, so it
    /// must exist on the same GameObject.
    /// </summary>
    MyPlayFabManager mpfm_script;
    AccountPanels acpanels_script;
    /// <summary>
    /// Optional; when unset, chars_script stays null and the character refresh after a progress
    /// reset is skipped.
    /// </summary>
    public GameObject charactersGO;
    characterMain chars_script;
    /// <summary>
    /// Read only by btnCancelGetProgress, to show the user picture when the panel closes.
    /// </summary>
    MyFacebook fbmngr_script;

    void Start()
    {
        mpfm_script = GetComponent<MyPlayFabManager>();
        acpanels_script = GetComponent<AccountPanels>();
        fbmngr_script = GetComponent<MyFacebook>();

        if (charactersGO != null)
        {
            chars_script = charactersGO.GetComponent<characterMain>();
        }
    }

    //Continuar registro despues de verficar que Facebook no esta en uso
    public void continueRegFB()
    {
        // Locks the Facebook settings button before the upload chain starts; nothing in this class
        // turns it back on.
        if (mpfm_script.btnLoginFBSettings != null) mpfm_script.btnLoginFBSettings.interactable = false;

        continueRegistration();
    }

    //Manejar evento - Usuario GUEST - Registrado con exito
    public void OnRegistrationCompleted(RegisterPlayFabUserResult result)
    {
        Debug.Log("* Registrando Usuario GUEST en PF *");

        mpfm_script.connectingMsg(true);

        // Stored before continueRegistration, which sends this id with the analytics event.
        mpfm_script.playerID = result.PlayFabId;

        if (mpfm_script.panelUserExist != null)
        {
            // Shows the user-exists panel with variant 3; OnExistingUser uses 1 and
            // OnNonExistentEmail uses 2, each with its own three flags.
            mpfm_script.panelUserExist.GetComponent<linkPanelMngr>().setGUI(3, false,false,false);
            mpfm_script.panelUserExist.gameObject.SetActive(true);
        }


        continueRegistration();
    }

    //Manejar evento - Usuario ya existe
    public void OnExistingUser(LoginResult result)
    {
        Debug.Log("¡User Existing! no se puede linkear a Guest!!: " + result.PlayFabId);

        if (mpfm_script.panelUserExist != null)
        {
            mpfm_script.panelUserExist.GetComponent<linkPanelMngr>().setGUI(1, true, true, false);
            mpfm_script.panelUserExist.gameObject.SetActive(true);
        }

        // Re-enables the create controls so the form can be edited and sent again.
        if (mpfm_script.btnCreate != null) mpfm_script.btnCreate.interactable = true;
        if (mpfm_script.btnCloseCreate != null) mpfm_script.btnCloseCreate.gameObject.SetActive(true);
    }

    //Manejar evento - Usuario no existe
    public void OnNonExistentEmail(PlayFabError error)
    {
        Debug.Log("- Result: " + error.Error);


        // The error enum name is matched as lowercase text: 'emailorpassword' opens the
        // user-exists panel, 'notfound' goes on to check the username, and anything else is shown
        // as an invalid email.
        if (error.Error.ToString().ToLower().Contains("emailorpassword"))
        {
            if (mpfm_script.panelUserExist != null)
            {
                mpfm_script.panelUserExist.GetComponent<linkPanelMngr>().setGUI(2, false, false, true);
                mpfm_script.panelUserExist.gameObject.SetActive(true);
            }

            if (mpfm_script.btnCreate != null) mpfm_script.btnCreate.interactable = true;
            if (mpfm_script.btnCloseCreate != null) mpfm_script.btnCloseCreate.gameObject.SetActive(true);
        }
        else if (error.Error.ToString().ToLower().Contains("notfound"))
        {
            // Probes the username with a fixed password: success lands in OnPFExistingUser,
            // failure in OnNonExistentNick, which reads the error to tell a free name from a taken
            // one. The create controls stay disabled until one of those answers.
            PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest()
            {
                Username = mpfm_script.userField.text,
                Password = "noimporta",
                TitleId = mpfm_script.PlayFabId,
            },
            OnPFExistingUser, OnNonExistentNick);
        }
        else
        {
            if (mpfm_script.errorTXT != null) mpfm_script.errorTXT.text = mpfm_script.invalidEmail;

            if (mpfm_script.btnCreate != null) mpfm_script.btnCreate.interactable = true;
            if (mpfm_script.btnCloseCreate != null) mpfm_script.btnCloseCreate.gameObject.SetActive(true);
        }

    }

    //Manejar evento - Usuario ya existe
    private void OnPFExistingUser(LoginResult result)
    {
        Debug.Log("-ya existe nick: " + result.PlayFabId);

        if (mpfm_script.errorTXT != null) mpfm_script.errorTXT.text = mpfm_script.usernameDuplicated;
        if (mpfm_script.errorBack != null) mpfm_script.errorBack.SetActive(true);
    }

    //Manejar evento - Usuario no existe
    private void OnNonExistentNick(PlayFabError error)
    {
        Debug.Log("- Result: " + error.Error);

        // 'notfound' means no account has this username, so the confirmation panel opens;
        // 'usernameorpassword' means the name exists with another password and is reported as a
        // duplicate. Any other error only re-enables the create controls.
        if (error.Error.ToString().ToLower().Contains("notfound"))
        {
            if (mpfm_script.panelConfirmation != null)
            {
                mpfm_script.panelConfirmation.GetComponent<registerPanel>().txtConnect.text = "Confirm registration with " + mpfm_script.emailField.text + " ?";
                mpfm_script.panelConfirmation.gameObject.SetActive(true);
            }

        }
        else if (error.Error.ToString().ToLower().Contains("usernameorpassword"))
        {
            if (mpfm_script.errorTXT != null) mpfm_script.errorTXT.text = mpfm_script.usernameDuplicated;
            if (mpfm_script.errorBack != null) mpfm_script.errorBack.SetActive(true);
        }

        if (mpfm_script.btnCreate != null) mpfm_script.btnCreate.interactable = true;
        if (mpfm_script.btnCloseCreate != null) mpfm_script.btnCloseCreate.gameObject.SetActive(true);
    }

    //Traer progreso del user seleccionado
    public void btnOkGetProgress()
    {
        Debug.Log("¡Getting user progress!");

        // loginFromFacebook picks which existing account to load. Both branches set the three
        // login flags so only one is 1, and reset the global game variables and the current
        // character to A01 before logging in.
        if (mpfm_script.loginFromFacebook)
        {
            PlayerPrefs.SetInt("guestLogin", 0);
            PlayerPrefs.SetInt("facebookLogin", 1);
            PlayerPrefs.SetInt("ixrarioLogin", 0);

            mpfm_script.isGuest = false;
            GameVariables.resetGlobalVariables();
            GameVariables.currentCharacterKey = "A01";
            Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", "A01");
            Ixrario.PlayerPrefs.SetString("currentRunnerName", "DIGIT");
            if (chars_script != null)
            {
                chars_script.setCharacter();
            }

            if (mpfm_script.panelUserExist != null) mpfm_script.panelUserExist.gameObject.SetActive(false);

            LoginWithFacebookRequest request = new LoginWithFacebookRequest();
            request.TitleId = mpfm_script.PlayFabId;
            Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
            request.AccessToken = token.TokenString;
            // CreateAccount true lets PlayFab create an account when none is linked to this
            // Facebook token.
            request.CreateAccount = true;
            PlayFabClientAPI.LoginWithFacebook(request, mpfm_script.OnLoginCompleted, mpfm_script.OnLoginError);
        }
        else
        {
            if (mpfm_script.panelConfirmation != null) mpfm_script.panelConfirmation.gameObject.SetActive(false);
            if (mpfm_script.panelUserExist != null) mpfm_script.panelUserExist.gameObject.SetActive(false);
            if (acpanels_script != null) acpanels_script.createPanel.SetActive(false);
            mpfm_script.connectingMsg(true);
            if (mpfm_script.btnLoginFWSettings != null) mpfm_script.btnLoginFWSettings.interactable = false;

            PlayerPrefs.SetInt("guestLogin", 0);
            PlayerPrefs.SetInt("facebookLogin", 0);
            PlayerPrefs.SetInt("ixrarioLogin", 1);

            GameVariables.resetGlobalVariables();
            GameVariables.currentCharacterKey = "A01";
            Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", "A01");
            Ixrario.PlayerPrefs.SetString("currentRunnerName", "DIGIT");
            if (chars_script != null)
            {
                chars_script.setCharacter();
            }
          
            PlayerPrefs.SetString("ixrarioUser", mpfm_script.userField.text);
            PlayerPrefs.SetString("ixrarioEmail", mpfm_script.emailField.text);

            PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest()
            {
                Email = mpfm_script.emailField.text,
                Password = mpfm_script.passField.text,
                TitleId = mpfm_script.PlayFabId
            }, mpfm_script.OnLoginCompleted, mpfm_script.OnLoginError);
        }
    }

    //Cancelar traer progreso desde el panel de login
    public void btnCancelGetProgress()
    {
        if (mpfm_script.panelUserExist != null) mpfm_script.panelUserExist.gameObject.SetActive(false);

        // The parent object is closed and music resumed only when a Facebook or email login is
        // active; otherwise only the user-exists panel closes.
        if (mpfm_script.loginFromFacebook || PlayerPrefs.GetInt("ixrarioLogin") == 1)
        {
            MusicManager.resumeMusic();

            fbmngr_script.showUserPicture(false,true);
            transform.parent.gameObject.SetActive(false);
        }
    }

    //Confirmar registro luego de verificaciones
    public void btnConfirmRegister()
    {
        Debug.Log("¡Regitering user progress!");

        // Success continues in OnRegistrationCompleted; failure goes through errorCallBack to the
        // manager's login error handler.
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest()
        {
            Username = mpfm_script.userField.text,
            Password = mpfm_script.passField.text,
            Email = mpfm_script.emailField.text,
            TitleId = mpfm_script.PlayFabId
        }, OnRegistrationCompleted, errorCallBack);
    }

    /// <summary>
    /// Builds the public user data from the guest's saved DBmanager data and starts the callback
    /// chain; the panel, stored names and analytics event below run right after the request is
    /// sent, without waiting for its answer.
    /// </summary>
    private void continueRegistration()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("Level", GameVariables.levelKey); //Nivel
        data.Add("Trophies", DBmanager.savedData.trophies.ToString()); //Trofeos
        GameVariables.trophiesKey = DBmanager.savedData.trophies.ToString();
        // Lowers the local soft currency text by 1000 to match the SubtractUserVirtualCurrency
        // call later in the chain, so 1500 becomes 500; int.Parse throws if the value is not a
        // whole number.
        GameVariables.softCurrencyKey = (int.Parse(GameVariables.softCurrencyKey) - 1000).ToString();
       
        //Personajes comprados
        string charsBought = string.Empty;
        // Joins purchased characters with commas: {A01, B02} gives 'A01,B02,' and the Substring
        // trims it to 'A01,B02'. At least one entry is required; with none, the length passed is
        // -1 and Substring throws.
        for (int chr = 0; chr < DBmanager.savedData.characterPurchased.Length; chr++)
        {
            charsBought += DBmanager.savedData.characterPurchased[chr] + ",";
        }
        charsBought = charsBought.Substring(0, charsBought.Length - 1);
        data.Add("CharacterPurchased", charsBought);
        Ixrario.PlayerPrefs.SetStringArrayACT("CharacterPurchased", DBmanager.savedData.characterPurchased, ",");
        Ixrario.PlayerPrefs.saveACT();

        //--Registrar oponentes
        Dictionary<string, string> oppVictory = new Dictionary<string, string>();

        // The first five opponentDefeated entries fill event 1 and opponent 1 of event 2, so
        // indices 0 to 4 must exist.
        oppVictory.Add("opp1event1", DBmanager.savedData.opponentDefeated[0]);
        oppVictory.Add("opp2event1", DBmanager.savedData.opponentDefeated[1]);
        oppVictory.Add("opp3event1", DBmanager.savedData.opponentDefeated[2]);
        oppVictory.Add("opp4event1", DBmanager.savedData.opponentDefeated[3]);

        // With totalEventsKey 3, the loop adds opp1event2 from index 4, then '0' for opp2-4 of
        // event 2 and opp1-4 of event 3, giving 12 keys in all; values below 2 skip the loop.
        for (int ev = 2; ev <= GameVariables.totalEventsKey; ev++)
        {
            for (int opp = 1; opp <= 4; opp++)
            {
                if (opp == 1 && ev == 2)
                {
                    oppVictory.Add("opp" + opp + "event" + ev, DBmanager.savedData.opponentDefeated[4]);
                }
                else
                {
                    oppVictory.Add("opp" + opp + "event" + ev, "0");
                }
            }
        }

        // Nested dictionaries are stored as JSON strings because each PlayFab user data value is a
        // string.
        string opponentDefeated = Json.Serialize(oppVictory);

        //--Registrar record personal
        Dictionary<string, string> recordPerEvent = new Dictionary<string, string>();

        recordPerEvent.Add("recordEvent1", DBmanager.savedData.recordEvent1);
        recordPerEvent.Add("recordEvent2", DBmanager.savedData.recordEvent2);
        // Only events 1 and 2 carry saved records; events 3 to 5 start at 9999 with character '1'.
        recordPerEvent.Add("recordEvent3", "9999");
        recordPerEvent.Add("recordEvent4", "9999");
        recordPerEvent.Add("recordEvent5", "9999");

        recordPerEvent.Add("recordEvent1char", DBmanager.savedData.recordEvent1Char);
        recordPerEvent.Add("recordEvent2char", DBmanager.savedData.recordEvent2Char);
        recordPerEvent.Add("recordEvent3char", "1");
        recordPerEvent.Add("recordEvent4char", "1");
        recordPerEvent.Add("recordEvent5char", "1");

        string recordPersonalEvents = Json.Serialize(recordPerEvent);

        data.Add("OpponentDefeated", opponentDefeated);
        data.Add("RecordEvent", recordPersonalEvents);

        //Info adicional
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = data,
            Permission = UserDataPermission.Public
        }, OnAddMoreDataRegistSuccess, errorCallBack);

        if (acpanels_script != null)
        {
            acpanels_script.createPanel.SetActive(false);
        }

       

        // The username becomes the display name only for email registration; the Facebook path
        // updates the display name in doLogin.
        if (!mpfm_script.loginFromFacebook)
        {
            mpfm_script.playerDisplayName = mpfm_script.userField.text;

        }

        // Stored for both paths, so on Facebook these hold whatever the form fields contain.
        PlayerPrefs.SetString("ixrarioUser", mpfm_script.userField.text);
        PlayerPrefs.SetString("ixrarioEmail", mpfm_script.emailField.text);


        if (!mpfm_script.loginFromFacebook)
        {
            CustomEvents.AN_UserRegistrationEvent("USER LINK REGISTRATION - Guest linked to Ixrario", mpfm_script.playerID, mpfm_script.userField.text, mpfm_script.emailField.text, string.Empty);
        }
        else
        {
            CustomEvents.AN_FBLinkEvent("USER LINK REGISTRATION - Guest linked to Facebook", mpfm_script.playerID, mpfm_script.FBaToken);
        }
       
    }

    //Manejar evento - Informacion Adicional - exito
    private void OnAddMoreDataRegistSuccess(UpdateUserDataResult result)
    {
        // Runs once the user data is saved: clears the guest flag and sets the Facebook or email
        // flag, then starts the currency steps, each started from the previous step's success
        // callback.
        PlayerPrefs.SetInt("guestLogin", 0);
        if (mpfm_script.loginFromFacebook)
        {
            PlayerPrefs.SetInt("facebookLogin", 1);
            PlayerPrefs.SetInt("ixrarioLogin", 0);
        }
        else
        {
            PlayerPrefs.SetInt("facebookLogin", 0);
            PlayerPrefs.SetInt("ixrarioLogin", 1);
        }

        if (mpfm_script.btnLoginFWSettings != null)
        {
            mpfm_script.btnLoginFWSettings.interactable = false;
        }


        // Subtracts 1000 SC, then subtCurrencyCallBack adds the saved amount, so the server
        // balance ends at its prior value minus 1000 plus the guest's coins; 1000 on the server
        // with 250 saved ends at 250.
        PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest()
        {
            VirtualCurrency = "SC",
            Amount = 1000
        }, subtCurrencyCallBack, errorCallBack);
    }

    private void subtCurrencyCallBack(ModifyUserVirtualCurrencyResult result)
    {
        Debug.Log("-Subtract Currency Successfully");
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest()
        {
            VirtualCurrency = "SC",
            Amount =DBmanager.savedData.softCurrency
        }, addSCcallBack, errorCallBack);
    }

    private void addSCcallBack(ModifyUserVirtualCurrencyResult result)
    {
        Debug.Log("+Add Soft Currency Successfully");
        // The check reads GameVariables.hardCurrencyKey while the amount comes from
        // DBmanager.savedData.hardCurrency; at zero or below, the login step runs at once.
        if (int.Parse(GameVariables.hardCurrencyKey) > 0)
        {
            PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest()
            {
                VirtualCurrency = "HC",
                Amount = DBmanager.savedData.hardCurrency
            }, addHCcallBack, errorCallBack);
        }
        else
        {
            doLogin();
        }
    }

    private void addHCcallBack(ModifyUserVirtualCurrencyResult result)
    {
        Debug.Log("+Add Hard Currency Successfully");
        doLogin();
    }

    /// <summary>
    /// Last step of the chain: email accounts log in again with the form fields and set
    /// loginByEmail, while Facebook accounts skip the login and only update the display name.
    /// </summary>
    private void doLogin()
    {
        if (!mpfm_script.loginFromFacebook)
        {
            PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest()
            {
                Email =  mpfm_script.emailField.text,
                Password = mpfm_script.passField.text,
                TitleId = mpfm_script.PlayFabId
            }, mpfm_script.OnLoginCompleted, errorCallBack);

            // Set right after the request is sent, before its callback can run.
            mpfm_script.loginByEmail = true;
        }
        else
        {
            mpfm_script.UpdateUserDisplayName();
        }
    }

    //Manejar eventos - Error CallBack: shown as a sign-in's error (the message, or the reconnect)
    private void errorCallBack(PlayFabError error)
    {
        // Every failing request in the registration chain ends here, so all of them share the
        // manager's login error handling.
        Debug.LogError("PF error CallBack: " + error.Error + " - " + error.ErrorMessage);
        mpfm_script.OnLoginError(error);
    }

}
