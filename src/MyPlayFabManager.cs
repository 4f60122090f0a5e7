/*
 * Signs the player in to PlayFab through a stored login id, nickname or email with password,
 * Facebook, or a fixed guest account, then loads the player's data and the title's global data
 * into static and stored settings and shows them on the menu. A login passes through
 * OnLoginCompleted, then GetAccountInfo or a display-name update, then GetPlayerCombinedInfo and
 * OnGetPlayerCombinedInfoResult, then GetTitleData and titleDataResult. titleDataResult fills the
 * GUI and either calls startGame or first migrates old per-event user-data keys. State is shared
 * through the static GameVariables, Unity PlayerPrefs, the ACT preference store (the ...ACT calls)
 * and DBmanager, while the flags isGuest, loginFromFacebook, loginByEmail and isNewUser choose
 * each callback's branch. checkConnection runs beside a non-Facebook login and shows the reconnect
 * message unless titleDataResult sets connectionOk in time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using Facebook.MiniJSON;

using PlayFab;
using PlayFab.ClientModels;
using System;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Expects AccountPanels, GuestLinkPF, MyFacebook and wwwtransfer on its own GameObject, fetched
/// once in Awake, while StoreManager, MyPlayFabTransac, restartGameLogin and AudioSource are
/// fetched from it when needed. Closing the account screen deactivates transform.parent, so the
/// account screen is this object's parent.
/// </summary>
public class MyPlayFabManager : MonoBehaviour {

    [HideInInspector]
    public bool loginStarting = true;

    [Header ("[ LOGIN FORM ]")]
    [Space(2)]
    public Button btnLoginFW;
    public Button btnCreate;
    public Button btnCloseCreate;
    public Button btnLoginFB;
    public Button btnLoginFBSettings;
    public Button btnLoginFWSettings;
    public Button btnLoggingFW;
    public Button btnLogoutFB;
    public Button btnLogoutFW;
    public Button btnGuest;

    /// <summary>
    /// userField, passField and emailField belong to the create form and are read again by
    /// autoLoginPF and by a guest's OnLoginCompleted. The three *Login fields belong to the sign-in
    /// form and are refilled from PlayerPrefs during a stored login. emailFieldForgot feeds
    /// toForgotPass.
    /// </summary>
    public InputField userField;
    public InputField passField;
    public InputField emailField;
    public InputField birthdayField;
    public InputField userFieldLogin;
    public InputField emailFieldLogin;
    public InputField passFieldLogin;
    public InputField emailFieldForgot;

    /// <summary>
    /// Selection markers: clearEmail shows imgSelected1 and hides imgSelected2 when the nickname
    /// field is the one left in use, and clearNickname does the opposite.
    /// </summary>
    public RectTransform imgSelected1;
    public RectTransform imgSelected2;

    [Space(2)]
    [Header ("[ USER DATA ]")]
    [Space(2)]
    public List<Text> userNameTXT = new List<Text>();
    public Text userTrophiesTXT;
    public Text userHardTXT;
    public Text userSoftTXT;
    public Text userLevelTXT;
    /// <summary>
    /// Set by putUserDataOnGUI to stars[0], stars[1] or stars[2] by the level thresholds 10 and 20.
    /// </summary>
    public Image userStar;
    /// <summary>
    /// Its maxValue is the trophy span of the current level and its value the trophies earned
    /// inside that level, both computed in putUserDataOnGUI.
    /// </summary>
    public Slider userBarLevel;
    /// <summary>
    /// Shows "earned/span" for the current level, or "trophies/25" for a guest.
    /// </summary>
    public Text trophCurrLevelTXT;
    public Image userPicture;
    [Header ("[ UI ]")]
    [Space(2)]
    public RectTransform connectingTXT;
    /// <summary>
    /// errorTXT and errorBack form the error area: validators and OnLoginError write the text and
    /// show the back, and successful steps clear and hide them.
    /// </summary>
    public Text errorTXT;
    public GameObject errorBack;
    /// <summary>
    /// Activated only by reconnectMessage, after a timeout or a failed PlayFab call.
    /// </summary>
    public GameObject btnReconnect;
    /// <summary>
    /// Shows "+" and the stored videoReward value, which titleDataResult sets to 0.
    /// </summary>
    public Text freeCoinsTXT;
    /// <summary>
    /// Per-event object arrays indexed by opponent 0 to 2: setGUI deactivates element k when
    /// opponent k+1 of that event is recorded as defeated, and tests element 2 again before greying
    /// opponent 4's prizes, so each array needs at least three elements.
    /// </summary>
    public GameObject[] candadosEvent1;
    public GameObject[] candadosEvent2;
    public GameObject[] candadosEvent3;
    public GameObject[] candadosEvent4;
    public GameObject[] candadosEvent5;
    /// <summary>
    /// Needs at least three sprites: index 0 below level 10, 1 from level 10, 2 from level 20.
    /// </summary>
    public Sprite[] stars;
    /// <summary>
    /// Hidden once a Facebook login is stored in PlayerPrefs or completes.
    /// </summary>
    public GameObject FB_loginPrize;
    public GameObject FB_buttonFriends;
    /// <summary>
    /// Both panels start hidden in Awake; OnLoginError makes every button under panelConfirmation
    /// interactable again when a guest's chosen nickname is taken.
    /// </summary>
    public RectTransform panelUserExist;
    public RectTransform panelConfirmation;
    /// <summary>
    /// Set to "v" plus Application.version in putUserDataOnGUI.
    /// </summary>
    public Text appVersion;

    [Space(2)]
    [Header ("[ NEWS ]")]
    public GameObject newsCount;
    /// <summary>
    /// Three news slots. Awake disables every Image and Text under each, and newsCallBack fills
    /// slot n with the n-th item and enables them again; items past the third are counted but not
    /// shown.
    /// </summary>
    public GameObject panelNews1;
    public Text title1;
    public Text news1;
    public GameObject panelNews2;
    public Text title2;
    public Text news2;
    public GameObject panelNews3;
    public Text title3;
    public Text news3;
    public ScrollRect myScrollRect;
    /// <summary>
    /// Scratch array reused for each panel's RectTransforms in Awake and newsCallBack.
    /// </summary>
    private RectTransform[] rcts;

    [Space (2)]
    [Header ("[ UI PRIZES ]")]
    public Text Opp1Event1Prize1;
    public Text Opp1Event1Prize2;
    public Text Opp2Event1Prize1;
    public Text Opp2Event1Prize2;
    public Text Opp3Event1Prize1;
    public Text Opp3Event1Prize2;
    public Text Opp4Event1Prize1;
    public Text Opp4Event1Prize2;

    public Text Opp1Event2Prize1;
    public Text Opp1Event2Prize2;
    public Text Opp2Event2Prize1;
    public Text Opp2Event2Prize2;
    public Text Opp3Event2Prize1;
    public Text Opp3Event2Prize2;
    public Text Opp4Event2Prize1;
    public Text Opp4Event2Prize2;

    public Text Opp1Event3Prize1;
    public Text Opp1Event3Prize2;
    public Text Opp2Event3Prize1;
    public Text Opp2Event3Prize2;
    public Text Opp3Event3Prize1;
    public Text Opp3Event3Prize2;
    public Text Opp4Event3Prize1;
    public Text Opp4Event3Prize2;

    public Text Opp1Event4Prize1;
    public Text Opp1Event4Prize2;
    public Text Opp2Event4Prize1;
    public Text Opp2Event4Prize2;
    public Text Opp3Event4Prize1;
    public Text Opp3Event4Prize2;
    public Text Opp4Event4Prize1;
    public Text Opp4Event4Prize2;

    public Text Opp1Event5Prize1;
    public Text Opp1Event5Prize2;
    public Text Opp2Event5Prize1;
    public Text Opp2Event5Prize2;
    public Text Opp3Event5Prize1;
    public Text Opp3Event5Prize2;
    public Text Opp4Event5Prize1;
    public Text Opp4Event5Prize2;

    /// <summary>
    /// Sibling components fetched in Awake; a missing component leaves its field null.
    /// </summary>
    private AccountPanels acpanels_script;
    private GuestLinkPF guestlPF_script;
    private wwwtransfer www_script;
    private bool loginOk;
    /// <summary>
    /// Set by OnRegistrationCompleted so that the automatic login after registration sets the
    /// display name instead of querying account info and linking a new login id; cleared by
    /// PFLogout.
    /// </summary>
    private bool isNewUser;

    //---------------------------------------
    [Space (2)]
    [Header ("[ MESSAGES ]")]
    public string accountNotFound = "That account could not be found";
    public string accountBanned = "That account has been banned";
    public string invalidPassword = "Password is invalid (6-24 characters)";
    public string invalidUsername = "Nickname is invalid (6-24 characters)";
    public string invalidEmail = "Invalid Email Address"; 
    public string wrongPassword = "Wrong password for that user";
    public string usernameDuplicated = "This Nickname already exist";
    public string emailDuplicated = "Email Address Not Available";
    public string nickInvalid = "Nickname is invalid (6-24 characters)";
    public string nickEmpty = "Nickname can't be empty";
    public string emailEmpty = "Email can't be empty";
    public string passEmpty = "Password can't be empty";
    /// <summary>
    /// Last message chosen by OnLoginError or reconnectMessage; OnLoginError puts it on screen only
    /// when no stored account is flagged.
    /// </summary>
    private string errorLabel = string.Empty;
    /// <summary>
    /// Results of the last validateUser, validatePassword and validateEmail calls; they persist
    /// until those run again, and clearEmail and clearNickname reset userOk and emailOk.
    /// </summary>
    private bool userOk;
    private bool passOk;
    private bool emailOk;
    private string pattern = "^([0-9a-zA-Z]([\\+\\-_\\.][0-9a-zA-Z]+)*)+" +
        "@(([0-9a-zA-Z][-\\w]*[0-9a-zA-Z]*\\.)+[a-zA-Z0-9]{2,17})$";

    /// <summary>
    /// The PlayFab title id, copied into PlayFabSettings.TitleId in Awake and sent as TitleId on
    /// login, registration and recovery requests; playerID instead holds the signed-in player's
    /// PlayFab id from login results.
    /// </summary>
    public string PlayFabId;
    [HideInInspector]
    public string playerID;
    /// <summary>
    /// Name sent by UpdateUserDisplayName and shown on the GUI; it comes from the create form, from
    /// the account's username, or from the display-name result.
    /// </summary>
    public string playerDisplayName;
    public AudioClip enterSound;

    [Space(2)]
    [Header ("[ DB MANAGER ]")]
    public GameObject chestManagerGO;
    private chestManager chestMnr_script;
    //---------------------------------------

    [HideInInspector]
    public string FBaToken;
    [HideInInspector]
    public string FBplayerPictureURL;
    [HideInInspector]
    public string FBplayerEmail;
    [HideInInspector]
    public string FBplayerGender;
    [HideInInspector]
    public string FBplayerAge;
    [HideInInspector]
    public string FBplayerBirthday;
    [HideInInspector]
    public string FBplayerLocale;
    [HideInInspector]
    public string FBplayerTimezone;

    //---------------------------------------
    private MyFacebook fbmngr_script;
    [HideInInspector]
    public bool connectionOk;
    /// <summary>
    /// connectionDelay is the number of one-second checks checkConnection makes before it reports a
    /// timeout; connectionTime counts them and is reset to 0 by doCheckConnection.
    /// </summary>
    private float connectionDelay = 50f;
    private float connectionTime = 10f;
    [HideInInspector]
    public bool loginByEmail;

    /// <summary>
    /// Names of old per-event user-data keys found by OnGetPlayerCombinedInfoResult; keyDeleteLoop
    /// removes them after playfabMigration writes their values into the combined keys. Opponent
    /// keys are split over two lists so they go out in two requests.
    /// </summary>
    private List<string> keyRecordsToDel = new List<string>();
    private List<string> keyAchievToDel = new List<string>();
    private List<string> keyOppDef1ToDel = new List<string>();
    private List<string> keyOppDef2ToDel = new List<string>();
    /// <summary>
    /// Old-layout values gathered for migration, ordered by event and, for oppDefeatToMig, by
    /// opponent within an event. recordToMig and recordCharToMig are null when no old
    /// RecordEvent&lt;n&gt; key exists, oppDefeatToMig when no old opponent key exists, and
    /// titleDataResult migrates only when one is non-null.
    /// </summary>
    private string[] recordToMig;
    private string[] recordCharToMig;
    private string[] oppDefeatToMig;
    /// <summary>
    /// True while a deleteOldKeys request is in flight; keyDeleteLoop sends the next list only when
    /// it is false.
    /// </summary>
    private bool deletingKeys = false;
    [HideInInspector]
    public bool isGuest = false;
    [HideInInspector]
    public bool giveLinkPrize;
    [HideInInspector]
    public bool loginFromFacebook = false;
    //---------------------------------------


    void Awake () {
        // Missing components leave these fields null; acpanels_script, guestlPF_script and
        // www_script are null-checked where used.
        acpanels_script = GetComponent<AccountPanels>();
        guestlPF_script = GetComponent<GuestLinkPF>();
        fbmngr_script = GetComponent<MyFacebook>();
        www_script = GetComponent<wwwtransfer>();

        // Runs before any PlayFabClientAPI call, since Awake precedes Start, where the stored
        // logins begin.
        PlayFabSettings.TitleId = PlayFabId;

        if (chestManagerGO != null) {
            chestMnr_script = chestManagerGO.GetComponent<chestManager>();
        }

        if (btnLogoutFB != null) {
            btnLogoutFB.gameObject.SetActive(false);
        }

        if (btnLogoutFW != null) {
            btnLogoutFW.gameObject.SetActive(false);
        }

        // Hidden until a login begins; Start shows it again for each stored login it resumes.
        connectingMsg(false);

        if (errorBack != null) {
            errorBack.SetActive(false);
        }

        if (newsCount != null) {
            newsCount.SetActive(false);
        }

        if (btnReconnect != null) {
            btnReconnect.SetActive(false);
        }

        if (panelUserExist != null) {
            panelUserExist.gameObject.SetActive(false);
        }

        if (panelConfirmation != null) {
            panelConfirmation.gameObject.SetActive(false);
        }

        // The news panels stay active and only their Images and Texts are disabled, so
        // GetComponentsInChildren in newsCallBack, which skips inactive GameObjects by default,
        // still finds every child to enable.
        rcts = null;
        if (panelNews1 != null) {
            rcts = panelNews1.GetComponentsInChildren<RectTransform>();
            foreach (RectTransform r in rcts) {
                Image img = r.GetComponent<Image>();
                if (img != null) {
                    img.enabled = false;
                }
                Text txt = r.GetComponent<Text>();
                if (txt != null) {
                    txt.enabled = false;
                }
            }
        }

        if (panelNews2 != null) {
            rcts = panelNews2.GetComponentsInChildren<RectTransform>();
            foreach (RectTransform r in rcts) {
                Image img = r.GetComponent<Image>();
                if (img != null) {
                    img.enabled = false;
                }
                Text txt = r.GetComponent<Text>();
                if (txt != null) {
                    txt.enabled = false;
                }
            }
        }

        if (panelNews3 != null) {
            rcts = panelNews3.GetComponentsInChildren<RectTransform>();
            foreach (RectTransform r in rcts) {
                Image img = r.GetComponent<Image>();
                if (img != null) {
                    img.enabled = false;
                }
                Text txt = r.GetComponent<Text>();
                if (txt != null) {
                    txt.enabled = false;
                }
            }
        }

        if (userPicture != null) {
            // Default user icon from Resources; showUserPicture with empty set loads the same
            // sprite.
            userPicture.sprite = Resources.Load<Sprite>("icon_user");
        }
    }

    /// <summary>
    /// Resumes whichever login the PlayerPrefs flags record, or, when a loaded session is marked,
    /// rebuilds the menu from memory without any login.
    /// </summary>
    void Start() {
        Debug.Log("GT Login:" + PlayerPrefs.GetInt("guestLogin") + " - FB Login:" + PlayerPrefs.GetInt("facebookLogin") + " - FW Login:" + PlayerPrefs.GetInt("ixrarioLogin"));

        QualitySettings.shadowDistance = 130;

        // A stored Facebook login disables both settings login buttons and copies the Facebook
        // picture from the SpriteRenderer of the "userPictureBK" object when that object exists.
        if (PlayerPrefs.GetInt("facebookLogin") == 1) {
            if (FB_loginPrize != null) {
                FB_loginPrize.SetActive(false);
            }
            if (btnLoginFBSettings != null) {
                btnLoginFBSettings.interactable = false;
            }
            if (btnLoginFWSettings != null) {
                btnLoginFWSettings.interactable = false;
            }
            GameObject ppBk = GameObject.Find("userPictureBK");
            if (ppBk != null && userPicture != null) {
                Sprite fbpic = ppBk.GetComponent<SpriteRenderer>().sprite;
                userPicture.sprite = fbpic;
            }
        }

        if (PlayerPrefs.GetInt("ixrarioLogin") == 1) {
            if (btnLoginFWSettings != null) {
                btnLoginFWSettings.interactable = false;
            }
        }

        if (PlayerPrefs.GetInt("guestLogin") == 1) {
            isGuest = true;
        }

        // The ACT store's "inGame" is set by titleDataResult after a full login, so this branch
        // rebuilds the menu from values already held in GameVariables and the stores, without
        // signing in, and hides the account screen at once.
        if (Ixrario.PlayerPrefs.GetBoolACT("inGame")) {
            Debug.Log("* inGame *");
            // int.Parse needs the currency strings in GameVariables to still hold whole numbers
            // from the earlier login.
            putUserDataOnGUI(GameVariables.playerNameKey, int.Parse(GameVariables.hardCurrencyKey),  
                int.Parse(GameVariables.softCurrencyKey), GameVariables.trophiesKey);

            transform.parent.gameObject.SetActive(false);

            GetTitleNewsRequest request = new GetTitleNewsRequest();
            PlayFabClientAPI.GetTitleNews(request, newsCallBack, titleDataError, null, null);

            if (PlayerPrefs.GetInt("facebookLogin") == 1 && fbmngr_script != null) {
                fbmngr_script.getFacebookFriends();
            }

            // Stops a running UNet server and closes the first legacy Network connection, when
            // there is one.
            if (UnityEngine.Networking.NetworkServer.active) {
                UnityEngine.Networking.NetworkServer.Shutdown();
            }

            if (Network.connections.Length > 0) {
                Network.CloseConnection(Network.connections[0], true);
            }

            // Destroy with a 0.1 s delay removes LobbyManager in a later frame instead of
            // immediately.
            GameObject lobbyM_GO = GameObject.Find("LobbyManager");
            if (lobbyM_GO != null) {
                Destroy(lobbyM_GO, 0.1f);
			}

            MusicManager.startMusic();

            // Chest slots are cleared, then refilled from the cached GameVariables.playerChestData
            // with getPlayerChests(…, true, 0f), where titleDataResult passes false and 1.5f after
            // a fresh login; a guest only gets the block panel hidden.
            if (chestMnr_script != null) {
                for (int i = 0; i < DBmanager.savedData.chests.Count; i++) {
                    chestMnr_script.cleanGUI(i);
                }

                if (!isGuest) {
                    if (GameVariables.playerChestData != string.Empty) {
                        chestMnr_script.getPlayerChests(GameVariables.playerChestData, true, 0f);
                    }
                } else {
                    if (chestMnr_script.blockPanel != null) {
                        chestMnr_script.blockPanel.gameObject.SetActive(false);
                    }
                }
            }
        } else {
            // A stored guest login loads the local DB first, so GameVariables holds its
            // currencies, trophies and the records of events 1 and 2 before guestLogin's
            // title-data callback reads them in putUserDataOnGUI.
            if (PlayerPrefs.HasKey("guestLogin")) {
                if (PlayerPrefs.GetInt("guestLogin") == 1) {
                    isGuest = true;
                    DBmanager.LoadDB();
                    GameVariables.hardCurrencyKey = DBmanager.savedData.hardCurrency.ToString();
                    GameVariables.softCurrencyKey = DBmanager.savedData.softCurrency.ToString();
                    GameVariables.trophiesKey = DBmanager.savedData.trophies.ToString();
                    GameVariables.recordEvent.Clear();
                    GameVariables.recordEventChar.Clear();

                    GameVariables.recordEvent.Add(DBmanager.savedData.recordEvent1);
                    GameVariables.recordEventChar.Add(DBmanager.savedData.recordEvent1Char);
                    GameVariables.recordEvent.Add(DBmanager.savedData.recordEvent2);
                    GameVariables.recordEventChar.Add(DBmanager.savedData.recordEvent2Char);

                    connectingMsg(true);
                    guestLogin();
                }
            }

            if (PlayerPrefs.HasKey("facebookLogin")) {
                if (PlayerPrefs.GetInt("facebookLogin") == 1) {
                    connectingMsg(true);
                    // Facebook sign-in starts two seconds later through Invoke by name, so the
                    // string must keep matching loginInFacebook.
                    Invoke("loginInFacebook", 2f);
                    if (FB_loginPrize != null) {
                        FB_loginPrize.SetActive(false);
                    }
                    if (btnLoginFBSettings != null) {
                        btnLoginFBSettings.interactable = false;
                    }
                    if (btnLoginFWSettings != null) {
                        btnLoginFWSettings.interactable = false;
                    }
                }
            }

            // A stored account signs in only when a login id was kept together with an email or
            // nickname. With an email stored the call passes true, so loginByEmail and the email
            // field are set, though both cases sign in by the login id. Without a login id the
            // stored login is reset through restartGameLogin and this component is disabled.
            if (PlayerPrefs.HasKey("ixrarioLogin")) {
                if (PlayerPrefs.GetInt("ixrarioLogin") == 1) {
                    if (btnLoginFWSettings != null) {
                        btnLoginFWSettings.interactable = false;
                    }
                    connectingMsg(true);
                    if (PlayerPrefs.GetString("ixrarioEmail") != string.Empty && PlayerPrefs.GetString("ixrarioLoginId") != string.Empty) {
                        PFLogin(PlayFabId, true);
                    } else {
                        if (PlayerPrefs.GetString("ixrarioUser") != string.Empty && PlayerPrefs.GetString("ixrarioLoginId") != string.Empty) {
                            PFLogin(PlayFabId, false);
                        } else {
                            restartGameLogin recPP = GetComponent<restartGameLogin>();
                            if (recPP != null) {
                                recPP.toLogout(); //reset
                            }
                            this.enabled = false;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// When a stored account is flagged, signs in with the kept login id and fills the nickname or
    /// email field from PlayerPrefs only for display. Otherwise it signs in by nickname with
    /// LoginWithPlayFab or by email, as emailLogin says. Every path ends in OnLoginCompleted or
    /// OnLoginError.
    /// </summary>
    public void PFLogin(string titleId, bool emailLogin) {
        loginFromFacebook = false;

        loginByEmail = emailLogin;
        if (PlayerPrefs.GetInt("ixrarioLogin") == 1) {
            //The device keeps no password: the id that the last sign-in linked to the account (rememberLogin) signs in again
            if (!loginByEmail) {
                userFieldLogin.text = PlayerPrefs.GetString("ixrarioUser");
            } else {
                emailFieldLogin.text = PlayerPrefs.GetString("ixrarioEmail");
            }
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest() {
                CustomId = PlayerPrefs.GetString("ixrarioLoginId"),
                TitleId = PlayFabId
            }, OnLoginCompleted, OnLoginError, null, null);
            return;
        }
        if (!loginByEmail) {
            Debug.Log("- BY NICK -");
			LoginWithPlayFabRequest request = new LoginWithPlayFabRequest();

			// With isGuest set, the stored nickname is sent without a password; otherwise the
			// typed nickname and password are sent. The email branch below follows the same rule.
			if (PlayerPrefs.GetInt("ixrarioLogin") == 1 || isGuest) {
				request.Username = PlayerPrefs.GetString("ixrarioUser");
				userFieldLogin.text = PlayerPrefs.GetString("ixrarioUser");
			} else {
				request.Username = userFieldLogin.text;
				request.Password = passFieldLogin.text;
			} 
			request.TitleId = PlayFabId;

			PlayFabClientAPI.LoginWithPlayFab(request, OnLoginCompleted, OnLoginError, null, null);

		} else {
            Debug.Log("- BY EMAIL -");
			LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest();

            if (PlayerPrefs.GetInt ("ixrarioLogin") == 1 || isGuest) {
                request.Email = PlayerPrefs.GetString("ixrarioEmail");
				emailFieldLogin.text = PlayerPrefs.GetString("ixrarioEmail");
			} else {
				request.Email = emailFieldLogin.text;
				request.Password = passFieldLogin.text;
			}
			request.TitleId = PlayFabId;

			PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginCompleted, OnLoginError, null, null);
		}
	}

    /// <summary>
    /// Returns to a signed-out state: clears the player ids, GameVariables, the name, currency,
    /// trophy and level texts and the stored account values, so the next Start resumes no stored
    /// account login, then shows the login panel with the default icon. The guest and Facebook
    /// flags are left as they are.
    /// </summary>
    public void PFLogout() {
        playerID = string.Empty;
        playerDisplayName = string.Empty;
        isNewUser = false;
        GameVariables.resetGlobalVariables();

        for (int i = 0; i < userNameTXT.Count; i++) {
            userNameTXT[i].text = string.Empty;
        }

        if (userTrophiesTXT != null) {
            userTrophiesTXT.text = string.Empty;
        }

        if (userHardTXT != null) {
            userHardTXT.text = string.Empty;
        }

        if (userSoftTXT != null) {
            userSoftTXT.text = string.Empty;
        }

        if (userLevelTXT != null) {
            userLevelTXT.text = string.Empty;
        }

        if (btnLogoutFW != null) {
            btnLogoutFW.gameObject.SetActive(false);
        }

        if (btnLoginFW != null) {
            btnLoginFW.gameObject.SetActive(true);
        }

        if (btnLoggingFW != null) {
            btnLoggingFW.interactable = true;
        }

        if (btnCreate != null) {
            btnCreate.interactable = true;
        }

        PlayerPrefs.SetInt("ixrarioLogin", 0);
        PlayerPrefs.SetString("ixrarioEmail", string.Empty);
        PlayerPrefs.SetString("ixrarioUser", string.Empty);
        PlayerPrefs.SetString("ixrarioPassword", string.Empty);
        PlayerPrefs.SetString("ixrarioLoginId", string.Empty);

        showUserPicture(true, true);

        if (acpanels_script != null) {
            acpanels_script.loginPanel.SetActive(true);
        }
    }

    /// <summary>
    /// For a guest, tries an email login with the given credentials and lets GuestLinkPF handle the
    /// outcome, OnExistingUser on success and OnNonExistentEmail on failure, instead of registering
    /// here. Otherwise registers a new PlayFab user, whose result reaches OnRegistrationCompleted
    /// or OnLoginError.
    /// </summary>
    public void CreateNewUser(string username, string password, string email) {
        Debug.Log(username + " " + email + " " + PlayFabId);
        
        if (isGuest) {
            if (guestlPF_script != null) {
                LoginWithEmailAddressRequest getRequest = new LoginWithEmailAddressRequest();
                getRequest.Email = email;
                getRequest.Password = password;
                getRequest.TitleId = PlayFabId;
                PlayFabClientAPI.LoginWithEmailAddress(getRequest, guestlPF_script.OnExistingUser, guestlPF_script.OnNonExistentEmail, null, null);
            }
        } else {
            RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest();

            request.Username = username;
            request.Password = password;
            if (email != string.Empty) {    
                request.Email = email;
            } else { 
                request.Email = username + "@empty.emp"; 
            }
            request.TitleId = PlayFabId;

            PlayFabClientAPI.RegisterPlayFabUser(request, OnRegistrationCompleted, OnLoginError, null, null);
        }
    }


    /// <summary>
    /// Passes at six or more characters. errorBack is shown whether or not the check passes, so the
    /// callers hide it on success; the text is set only on failure, so earlier text stays
    /// otherwise.
    /// </summary>
    private void validateUser(string userTxt) {
        userOk = (userTxt.Length >= 6);
        if (!userOk) {
            if (errorTXT != null) {
                errorTXT.text = nickInvalid;
            }
        }
        if (errorBack != null) {
            errorBack.SetActive(true);
        }
    }

    /// <summary>
    /// Sets emailOk from pattern, with the same display behaviour as validateUser.
    /// </summary>
    private void validateEmail(string mailToCheck) {
        emailOk = Regex.IsMatch(mailToCheck, pattern);
        if (!emailOk) {
            if (errorTXT != null) {
                errorTXT.text = invalidEmail;
            }
        }
        if (errorBack != null) {
            errorBack.SetActive(true);
        }
    }

    /// <summary>
    /// Reads passField of the create form directly rather than an argument, so it checks only the
    /// account-creation password.
    /// </summary>
    private void validatePassword() {
        passOk = passField.text.Length >= 6;
        if (!passOk) {
            if (errorTXT != null) {
                errorTXT.text = invalidPassword;
            }
        }
        if (errorBack != null) {
            errorBack.SetActive(true);
        }
    }


    /// <summary>
    /// Runs after every login except guestLogin's. It makes sure the local data file exists, starts
    /// the connection timeout for a non-Facebook login or fetches Facebook friends, and stores the
    /// login flags. Then it either seeds a new account's user data or, for an existing account,
    /// continues toward GetPlayerCombinedInfo through GetAccountInfo or UpdateUserDisplayName.
    /// </summary>
    public void OnLoginCompleted(LoginResult result) {
        // MyStructs.DataFileCreator builds the local data file in persistentDataPath when it is
        // missing.
        if (!File.Exists(Application.persistentDataPath + "/ftr16Data.gd")) {
            MyStructs.DataFileCreator.createDataFile();
        }

        // Only a non-Facebook login starts checkConnection here, so a Facebook login gets no
        // timeout from this class.
        if (!loginFromFacebook) {
            doCheckConnection();
        } else {
            fbmngr_script.getFacebookFriends();
        }

        playerID = result.PlayFabId;
        if (errorTXT != null) {
            errorTXT.text = string.Empty;
        }
        if (errorBack != null) {
            errorBack.SetActive(false);
        }
        // The stored flags decide which login Start resumes next time: facebookLogin for Facebook,
        // the stored-account flag for nickname or email logins; a non-Facebook guest login sets
        // neither here.
        if (loginFromFacebook) {
            PlayerPrefs.SetInt("facebookLogin", 1);
            if (btnLogoutFB != null) {
                btnLogoutFB.gameObject.SetActive(true);
            }
        } else {
            if (!isGuest) {
                PlayerPrefs.SetInt("ixrarioLogin", 1);
                if (btnLogoutFW != null) {
                    btnLogoutFW.gameObject.SetActive(true);
                }
                if (btnLoginFB != null) {
                    btnLoginFB.gameObject.SetActive(true);
                }
                if (btnLoginFWSettings != null) {
                    btnLoginFWSettings.interactable = false;
                }
            }
        }

        // NewlyCreated is true when this login created the account. A guest hands over to
        // GuestLinkPF.continueRegFB and stops being a guest when GuestLinkPF is present; any other
        // new account gets seeded user data, and a new Facebook account also closes the login
        // panel and receives 100 SC through MyPlayFabTransac.
        if (result.NewlyCreated) {
            if (isGuest) {
                if (guestlPF_script != null) {
                    guestlPF_script.continueRegFB();
                    isGuest = false;
                }
            } else {
                 // Seeds level "1", trophies "0" and the combined JSON keys OpponentDefeated and
                 // RecordEvent, the same set OnRegistrationCompleted writes; OnAddDataSuccess then
                 // sets the display name.
                 Dictionary<string, string> playerData = new Dictionary<string, string>();
                playerData.Add(GameVariables.levelKey, "1");
                playerData.Add(GameVariables.trophiesKey, "0");

                Dictionary<string, string> oppDefd = new Dictionary<string, string>();
                // One "0" per opponent and event: with totalEventsKey 5 this yields 20 keys,
                // "opp1event1" to "opp4event5".
                for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                    for (int j = 1; j <= 4; j++) {
                        oppDefd.Add("opp" + j + "event" + i, "0");
                    }
                }
                string oppdJSON = Facebook.MiniJSON.Json.Serialize(oppDefd);

                Dictionary<string, string> recordEvent = new Dictionary<string, string>();
                // Each event gets record "9999" and record character "1"; with totalEventsKey 2
                // the JSON holds recordEvent1, recordEvent1char, recordEvent2 and
                // recordEvent2char.
                for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                    recordEvent.Add("recordEvent" + i, "9999");
                    recordEvent.Add("recordEvent" + i + "char", "1");
                }
                string recordJSON = Facebook.MiniJSON.Json.Serialize(recordEvent);

                playerData.Add("OpponentDefeated", oppdJSON);
                playerData.Add("RecordEvent", recordJSON);

                // Public permission lets other players read these keys.
                var request = new UpdateUserDataRequest {
                    Data = playerData,
                    Permission = UserDataPermission.Public
                };
                PlayFabClientAPI.UpdateUserData(request, OnAddDataSuccess, OnAddDataError);
            }
            if (loginFromFacebook) {
                connectingMsg(true);
                if (FB_loginPrize != null) {
                    FB_loginPrize.SetActive(false);
                }
                if (btnLoginFBSettings != null) {
                    btnLoginFBSettings.interactable = false;
                }
                if (btnLoginFWSettings != null) {
                    btnLoginFWSettings.interactable = false;
                }

                if (acpanels_script != null) {
                    acpanels_script.loginPanel.SetActive(false);
                }
                MyPlayFabTransac mpft_script = GetComponent<MyPlayFabTransac>();
                if (mpft_script != null) {
                    mpft_script.updateUserVC("SC", 100, null, null, true);
                }

                // The Facebook user id from the current access token goes into the registration
                // analytics event together with the PlayFab id and display name.
                AccessToken fbToken = AccessToken.CurrentAccessToken;
                string uFBId = fbToken.UserId;
                CustomEvents.AN_UserFBRegistrationEvent("USER FACEBOOK REGISTRATION - New user registered by Facebook", playerID, uFBId, playerDisplayName);
            }
        } else {
            // Returning account: the name texts show "login Ok!" until OnGetAccountInfoSuccess or
            // putUserDataOnGUI writes the real name, the spinner shows, and both login panels
            // close.
            loginOk = true;
            for (int i = 0; i < userNameTXT.Count; i++) {
                userNameTXT[i].text = "login Ok!";
            }
            connectingMsg(true);
            if (acpanels_script != null) {
                acpanels_script.loginPanel.SetActive(false);
            }
            if (acpanels_script != null) {
                acpanels_script.ixrarioPanel.SetActive(false);
            }
            if (loginFromFacebook) {
                if (giveLinkPrize) {
                    MyPlayFabTransac mpft_script = GetComponent<MyPlayFabTransac>();
                    if (mpft_script != null) {
                        mpft_script.updateUserVC("SC", 100, null, null, true);
                    }
                    if (fbmngr_script != null) {
                        fbmngr_script.getFacebookFriends();
                    }
                }
                if (FB_loginPrize != null) {
                    FB_loginPrize.SetActive(false);
                }
                if (btnLoginFBSettings != null) {
                    btnLoginFBSettings.interactable = false;
                }
                if (btnLoginFWSettings != null) {
                    btnLoginFWSettings.interactable = false;
                }
            }
            // A flagged stored account or a guest continues with GetAccountInfo, except right
            // after registration, where isNewUser sends it to UpdateUserDisplayName; a non-guest
            // nickname or email login was flagged above, so other logins reaching the outer else
            // are Facebook logins without that flag.
            if (PlayerPrefs.GetInt("ixrarioLogin") == 1 || isGuest) {
                if (!isNewUser) {
                    // The typed nickname and email are stored and a fresh login id is linked,
                    // which the next start signs in with; a guest's stored values are then
                    // replaced by the create-form fields.
                    PlayerPrefs.SetString("ixrarioUser", userFieldLogin.text);
                    PlayerPrefs.SetString("ixrarioEmail", emailFieldLogin.text);
                    rememberLogin();
                    if (isGuest) {
                        PlayerPrefs.SetString("ixrarioUser", userField.text);
                        PlayerPrefs.SetString("ixrarioEmail", emailField.text);
                        // The guest flag is cleared only when a stored account is flagged as well.
                        if (PlayerPrefs.GetInt("ixrarioLogin") == 1) {
                            isGuest = false;
                        }
                    } else {
                        if (btnLoginFWSettings != null) {
                            btnLoginFWSettings.interactable = false;
                        }
                    }
                    // Only non-empty fields go into the request; after a stored login PFLogin has
                    // refilled one of them from PlayerPrefs, so the lookup still has a key. The
                    // result reaches OnGetAccountInfoSuccess.
                    GetAccountInfoRequest getCountInfoReq = new GetAccountInfoRequest();
                    if (userFieldLogin.text != string.Empty) {
                        getCountInfoReq.Username = userFieldLogin.text;
                    }
                    if (emailFieldLogin.text != string.Empty) {
                        getCountInfoReq.Email = emailFieldLogin.text;
                    }
                    PlayFabClientAPI.GetAccountInfo(getCountInfoReq, OnGetAccountInfoSuccess, OnGetAccountInfoError);
                } else {
                    UpdateUserDisplayName();
                }
            } else {
                UpdateUserDisplayName();
            }
        }
    }

    /// <summary>
    /// Maps the PlayFab error to a message. Account-not-found and wrong-password errors during a
    /// stored login reset that login through restartGameLogin and disable this component. An
    /// unmapped error is handled as a lost connection: checkConnection is stopped and the reconnect
    /// message shown. Last, the login buttons are made interactable and the close button shown
    /// again.
    /// </summary>
    public void OnLoginError(PlayFabError error) {
        Debug.Log("Got an error: " + error.Error);
        // InvalidParams is told apart by the field ErrorDetails names, with Password tested before
        // Username.
        if (error.Error == PlayFabErrorCode.InvalidParams && error.ErrorDetails.ContainsKey("Password")) {
            errorLabel = invalidPassword;
        } else if (error.Error == PlayFabErrorCode.InvalidParams && error.ErrorDetails.ContainsKey("Username")) {
            errorLabel = invalidUsername;
        } else if (error.Error == PlayFabErrorCode.AccountNotFound) {
            errorLabel = accountNotFound;
            if (PlayerPrefs.GetInt("ixrarioLogin") == 1) {
                //the kept id no longer signs in (the account linked another one signing in elsewhere): sign in again
                restartGameLogin recPP = GetComponent<restartGameLogin>();
                if (recPP != null) {
                    recPP.toLogout(); //reset
                }
                this.enabled = false;
            }
        } else if (error.Error == PlayFabErrorCode.AccountBanned) {
            errorLabel = accountBanned;
        } else if (error.Error == PlayFabErrorCode.InvalidUsernameOrPassword || error.Error == PlayFabErrorCode.InvalidEmailOrPassword) {
            errorLabel = wrongPassword;
            if (PlayerPrefs.GetInt("ixrarioLogin") == 1) {
                restartGameLogin recPP = GetComponent<restartGameLogin>();
                if (recPP != null) {
                    recPP.toLogout(); //reset
                }
                this.enabled = false;
            }
        } else if (error.Error == PlayFabErrorCode.UsernameNotAvailable) {
            errorLabel = usernameDuplicated;
            // A taken nickname while a guest links an account re-enables every button under
            // panelConfirmation.
            if (isGuest) {
                if (panelConfirmation != null) {
                    Button[] btns = panelConfirmation.GetComponentsInChildren<Button>();
                    foreach (Button btn in btns) {
                        btn.interactable = true;
                    }
                }
            }
        } else if (error.Error == PlayFabErrorCode.EmailAddressNotAvailable) {
            errorLabel = emailDuplicated;
        } else {
            // Stopping by name works because doCheckConnection starts the coroutine with its name
            // string.
            StopCoroutine("checkConnection");
            reconnectMessage();
        }
        Debug.Log("* error: " + errorLabel);

        // The message is shown only when no stored account is flagged, so a failed automatic login
        // shows no field error; a Facebook login clears and hides it again.
        if (PlayerPrefs.GetInt("ixrarioLogin") == 0) {
            if (errorTXT != null) {
                errorTXT.text = errorLabel;
            }
            if (errorBack != null) {
                errorBack.SetActive(true);
            }
        }
        if (loginFromFacebook) {
            if (errorTXT != null) {
                errorTXT.text = string.Empty;
            }
            if (errorBack != null) {
                errorBack.SetActive(false);
            }
        }

        if (btnLoginFW != null) {
            btnLoginFW.interactable = true;
        }
        if (btnLoggingFW != null) {
            btnLoggingFW.interactable = true;
        }
        if (btnCreate != null) {
            btnCreate.interactable = true;
        }
        if (btnCloseCreate != null) {
            btnCloseCreate.gameObject.SetActive(true);
        }
        if (btnLoginFB != null) {
            btnLoginFB.interactable = true;
        }
    }

    /// <summary>
    /// Runs after RegisterPlayFabUser succeeds: writes the same initial user data as a new login,
    /// closes the create panel, shows the default icon, sends the registration analytics event,
    /// stores the nickname, email and stored-account flag, and links a login id. The data write's
    /// success leads to autoLoginPF, which signs the new account in again by email.
    /// </summary>
    private void OnRegistrationCompleted(RegisterPlayFabUserResult result) {
        connectingMsg(true);
        playerID = result.PlayFabId;

        Dictionary<string, string> userData1 = new Dictionary<string, string>();
        userData1.Add(GameVariables.levelKey, "1");
        userData1.Add(GameVariables.trophiesKey, "0");

        Dictionary<string, string> oppDefd = new Dictionary<string, string>();
        for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
            for (int j = 1; j <= 4; j++) {
                oppDefd.Add("opp" + j + "event" + i, "0");
            }
        }
        string oppdJSON = Facebook.MiniJSON.Json.Serialize(oppDefd);

        Dictionary<string, string> recordEvent = new Dictionary<string, string>();
        for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
            recordEvent.Add("recordEvent" + i, "9999");
            recordEvent.Add("recordEvent" + i + "char", "1");
        }
        string recordJSON = Facebook.MiniJSON.Json.Serialize(recordEvent);

        userData1.Add("OpponentDefeated", oppdJSON);
        userData1.Add("RecordEvent", recordJSON);

        var request = new UpdateUserDataRequest {
            Data = userData1,
            Permission = UserDataPermission.Public
        };

        PlayFabClientAPI.UpdateUserData(request, OnAddMoreDataRegistSuccess, OnAddDataError);

        if (acpanels_script != null) {
            acpanels_script.createPanel.SetActive(false);
        }

        // The create-form nickname becomes the display name that the following login's
        // UpdateUserDisplayName sends.
        playerDisplayName = userField.text;

        if (btnLogoutFW != null) {
            btnLogoutFW.gameObject.SetActive(true);
        }

        showUserPicture(true, true);

        // Makes OnLoginCompleted, after autoLoginPF, skip GetAccountInfo and rememberLogin and
        // call UpdateUserDisplayName.
        isNewUser = true;

        CustomEvents.AN_UserRegistrationEvent("USER REGISTRATION - New user registered", playerID, userField.text, 
            emailField.text, string.Empty);

        PlayerPrefs.SetString("ixrarioUser", userField.text);
        PlayerPrefs.SetString("ixrarioEmail", emailField.text);
        rememberLogin();
        // With this flag set, the login completed by autoLoginPF takes OnLoginCompleted's
        // stored-account branch.
        PlayerPrefs.SetInt("ixrarioLogin", 1);
    }

    //Links a new random id to the signed-in account and keeps it in place of the password, for the next start (PFLogin)
    private void rememberLogin() {
        // Format "N" gives 32 hexadecimal digits without hyphens. The id reaches PlayerPrefs only
        // in the success callback, so a failed link leaves the earlier stored id in place and is
        // just logged by OnAddDataError.
        string loginId = Guid.NewGuid().ToString("N");
        PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest() {
            CustomId = loginId
        }, result => {
            PlayerPrefs.SetString("ixrarioLoginId", loginId);
        }, OnAddDataError);
    }

    /// <summary>
    /// Reached only from OnRegistrationCompleted's data write.
    /// </summary>
    void OnAddMoreDataRegistSuccess(UpdateUserDataResult result) {
        StartCoroutine(autoLoginPF());
    }

    /// <summary>
    /// Waits one second, then signs in with the create-form email and password; OnLoginCompleted
    /// then follows the isNewUser branch.
    /// </summary>
    IEnumerator autoLoginPF() {
        yield return new WaitForSeconds(1f);
        loginFromFacebook = false;
        PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest() { 
            Email = emailField.text, 
            Password = passField.text,
            TitleId = PlayFabId
        }, OnLoginCompleted, this.OnLoginError, null, null);
        loginByEmail = true;
    }

    /// <summary>
    /// Shared error callback for user-data writes and LinkCustomID; it only logs.
    /// </summary>
    void OnAddDataError(PlayFabError error) {
        Debug.Log("Add data error: " + error.Error + " " + error.ErrorMessage);
    }

    /// <summary>
    /// Continues a new account's login once its seed data is written.
    /// </summary>
    void OnAddDataSuccess(UpdateUserDataResult result) {
        UpdateUserDisplayName();
    }


    /// <summary>
    /// Sends playerDisplayName; success goes to OnUpdatedDisplayName, which requests the combined
    /// player info.
    /// </summary>
    public void UpdateUserDisplayName() {
        var request = new UpdateUserTitleDisplayNameRequest {
            DisplayName = playerDisplayName
        };

        PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnUpdatedDisplayName, OnUpdateNameError);
    }

    void OnUpdateNameError(PlayFabError error) {
        Debug.LogError("Update display name error : " + error.Error + " " + error.ErrorMessage);
    }

    /// <summary>
    /// The name PlayFab returns is kept as the display name; the request asks for virtual currency
    /// and user data for playerID.
    /// </summary>
    void OnUpdatedDisplayName(UpdateUserTitleDisplayNameResult result) {
        playerDisplayName = result.DisplayName;
        GameVariables.playerNameKey = playerDisplayName;

        GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
        request.PlayFabId = playerID;
        request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
        request.InfoRequestParameters.GetUserVirtualCurrency = true;
        request.InfoRequestParameters.GetUserData = true;

        PlayFabClientAPI.GetPlayerCombinedInfo(request, OnGetPlayerCombinedInfoResult, OnGetPlayerCombinedInfoError);
    }

    /// <summary>
    /// A failed info request is handled like a lost connection: the timeout coroutine stops and the
    /// reconnect message shows.
    /// </summary>
    void OnGetPlayerCombinedInfoError(PlayFabError error) {
        Debug.Log("Get Player combined info error: " + error.Error + " " + error.ErrorMessage);
        StopCoroutine("checkConnection");
        reconnectMessage();
    }

    /// <summary>
    /// Loads the player's currencies and user data into GameVariables and the ACT store. Old
    /// per-event keys are queued for deletion and their values kept in the migration arrays, while
    /// the combined RecordEvent and OpponentDefeated keys take precedence when present. It ends by
    /// loading store items and fetching title data, writing the Facebook profile first for a
    /// Facebook login.
    /// </summary>
    void OnGetPlayerCombinedInfoResult(GetPlayerCombinedInfoResult result) {
        playerID = result.PlayFabId;
        GameVariables.playerIdKey = playerID;

        GameVariables.softCurrencyKey = result.InfoResultPayload.UserVirtualCurrency["SC"].ToString();
        GameVariables.hardCurrencyKey = result.InfoResultPayload.UserVirtualCurrency["HC"].ToString();
        keyAchievToDel.Clear();
        keyRecordsToDel.Clear();
        keyOppDef1ToDel.Clear();
        keyOppDef2ToDel.Clear();

        bool haveRecordData = false;
        recordToMig = new string[GameVariables.totalEventsKey];
        recordCharToMig = new string[GameVariables.totalEventsKey];
        // Every event starts at "9999" and "1"; an old RecordEvent<i> or RecordEvent<i>Char key
        // replaces that event's value and is queued for deletion. With two events and only
        // RecordEvent2 = "40" stored, recordToMig becomes {"9999", "40"}.
        for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
            recordToMig[i - 1] = "9999";
            recordCharToMig[i - 1] = "1";
            if (result.InfoResultPayload.UserData.ContainsKey("RecordEvent" + i.ToString())) {
                haveRecordData = true;
                keyRecordsToDel.Add("RecordEvent" + i.ToString());
                recordToMig[i - 1] = result.InfoResultPayload.UserData["RecordEvent" + i.ToString()].Value;
            }
            if (result.InfoResultPayload.UserData.ContainsKey("RecordEvent" + i.ToString() + "Char")) {
                keyRecordsToDel.Add("RecordEvent" + i.ToString() + "Char");
                recordCharToMig[i - 1] = result.InfoResultPayload.UserData["RecordEvent" + i.ToString() + "Char"].Value;
            }
        }
        // Only RecordEvent<i> keys count as record data; when none exists both arrays are nulled
        // and no record migration happens.
        if (!haveRecordData) {
            recordToMig = null;
            recordCharToMig = null;
        }

        // Old AchievementEvent<i> keys are queued for deletion without any value being carried
        // over.
        for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
            if (result.InfoResultPayload.UserData.ContainsKey("AchievementEvent" + i.ToString())) {
                keyAchievToDel.Add("AchievementEvent" + i.ToString());
            }
        }


        int totalKeys = GameVariables.totalEventsKey * 4;
        int inc = 0;
        haveRecordData = false;
        oppDefeatToMig = new string[totalKeys];
        for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
            for (int j = 1; j <= 4; j++) {
                // inc equals 4*(i-1)+(j-1): event 1 opponent 1 gives 0 and event 2 opponent 3
                // gives 6, so each event owns four consecutive slots.
                inc = (4 * i) - (4 - j) - 1;
                oppDefeatToMig[inc] = "0";

                if (result.InfoResultPayload.UserData.ContainsKey("OpponentDefeated" + j + "Event" + i)) {
                    haveRecordData = true;
                    // The first ten old opponent keys found go to keyOppDef1ToDel and the rest to
                    // keyOppDef2ToDel, which keyDeleteLoop removes in separate requests.
                    if (keyOppDef1ToDel.Count < 10) {
                        keyOppDef1ToDel.Add("OpponentDefeated" + j + "Event" + i);
                    } else {
                        keyOppDef2ToDel.Add("OpponentDefeated" + j + "Event" + i);
                    }
                    oppDefeatToMig[inc] = result.InfoResultPayload.UserData["OpponentDefeated" + j + "Event" + i].Value;
                }
            }
        }
        if (!haveRecordData) {
            oppDefeatToMig = null;
        }

        Debug.Log("-RecordEventJSON: " + result.InfoResultPayload.UserData.ContainsKey("RecordEvent"));
        GameVariables.recordEvent.Clear();
        GameVariables.recordEventChar.Clear();
        // Sources in order: the combined RecordEvent JSON, else the migrated old values, else
        // "9999" and "1" per event. Entries missing from the JSON are skipped rather than
        // defaulted, so the lists can hold fewer than totalEventsKey items.
        if (result.InfoResultPayload.UserData.ContainsKey("RecordEvent")) {
            var recEvent = (Dictionary<string, object>)Json.Deserialize(result.InfoResultPayload.UserData["RecordEvent"].Value);
            if (recEvent != null) {
                for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                    if (recEvent.ContainsKey("recordEvent" + i)) {
                        GameVariables.recordEvent.Add(recEvent["recordEvent" + i].ToString());
                    }
                    if (recEvent.ContainsKey("recordEvent" + i + "char")) {
                        GameVariables.recordEventChar.Add(recEvent["recordEvent" + i + "char"].ToString());
                    }
                }
            }
        } else {
            if (recordToMig != null) {
                for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                    GameVariables.recordEvent.Add(recordToMig[i-1]);
                    GameVariables.recordEventChar.Add(recordCharToMig[i-1]);
                }
            } else {
                for (int i = 0; i < GameVariables.totalEventsKey; i++) {
                    GameVariables.recordEvent.Add("9999");
                    GameVariables.recordEventChar.Add("1");
                }
            }
        }

        Debug.Log("-OpponentDefeatedJSON: " + result.InfoResultPayload.UserData.ContainsKey("OpponentDefeated"));
        GameVariables.oppDefeated.Clear();
        // Opponents use the same order: combined OpponentDefeated JSON, then migrated values, then
        // defaults.
        if (result.InfoResultPayload.UserData.ContainsKey("OpponentDefeated")) {
            var oppDef = (Dictionary<string, object>)Json.Deserialize(result.InfoResultPayload.UserData["OpponentDefeated"].Value);
            if (oppDef != null) {
                for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                    for (int j = 1; j <= 4; j++) {
                        if (oppDef.ContainsKey("opp" + j + "event" + i)) {
                            GameVariables.oppDefeated.Add(oppDef["opp" + j + "event" + i].ToString());
                        }
                    }
                }
            }
        } else {
            if (oppDefeatToMig != null) {
                int inc2 = 0;
                for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                    for (int j = 1; j <= 4; j++) {
                        GameVariables.oppDefeated.Add(oppDefeatToMig[inc2]);
                        inc2++;
                    }
                }
            } else {
                // The default fills exactly 20 "0" entries, indices 0 to 19, the range setGUI
                // reads.
                for (int i = 0; i < 20; i++) {
                    GameVariables.oppDefeated.Add("0");
                }
            }
        }

        if (result.InfoResultPayload.UserData.ContainsKey(GameVariables.trophiesKey)) {
            GameVariables.trophiesKey = result.InfoResultPayload.UserData[GameVariables.trophiesKey].Value;
        }

        // The comma-separated CharacterPurchased value is copied into an array of
        // totalCharactersKey slots; slots past the stored values stay null.
        if (result.InfoResultPayload.UserData.ContainsKey("CharacterPurchased")) {
            string charsPurchase = result.InfoResultPayload.UserData["CharacterPurchased"].Value;

            string[] resultKeys = charsPurchase.Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
            string[] charsKeys = new string[GameVariables.totalCharactersKey];   //Create a new string array that is the length of the original array	

            for (int i = 0; i < resultKeys.Length; i++) {    //for each substring load it into the keys array
                charsKeys[i] = resultKeys[i];
            }
            Ixrario.PlayerPrefs.SetStringArrayACT("CharacterPurchased", charsKeys, ",");
        } else {
            // Without the key the first two characters are marked "1" and the rest "0": for 4
            // characters, "1,1,0,0".
            string[] charsKeys = new string[GameVariables.totalCharactersKey];
            for (int i = 0; i < charsKeys.Length; i++) {
                if (i == 0 || i == 1) {
                    charsKeys[i] = "1";
                } else {
                    charsKeys[i] = "0";
                }
            }
            Ixrario.PlayerPrefs.SetStringArrayACT("CharacterPurchased", charsKeys, ",");
        }
        

        // Presence of the iapPurchased key alone sets noAds; its value is not read.
        if (result.InfoResultPayload.UserData.ContainsKey("iapPurchased")) {
            Ixrario.PlayerPrefs.SetBoolACT("noAds", true); 
        } else {
            Ixrario.PlayerPrefs.SetBoolACT("noAds", false); //default
        }

        // For each character, numbered as two digits ("01", "02", …), the idChar, level and
        // lastTrainning values are saved as a three-item array under "CharacterFeatures" plus that
        // number; a character without idChar gets three empty strings.
        if (result.InfoResultPayload.UserData.ContainsKey("CharacterFeatures")) {
            var charFeatures = (Dictionary<string, object>)Json.Deserialize(result.InfoResultPayload.UserData["CharacterFeatures"].Value);
            if (charFeatures != null) {
                string[] featureKeys = new string[] { string.Empty, string.Empty, string.Empty };
                for (int i = 0; i < GameVariables.totalCharactersKey; i++) {
                    string c = (i + 1).ToString("00");
                    if (charFeatures.ContainsKey("idChar" + c)) {
                        featureKeys[0] = charFeatures["idChar" + c].ToString();
                    }
                    if (charFeatures.ContainsKey("level" + c)) {
                        featureKeys[1] = charFeatures["level" + c].ToString();
                    }
                    if(charFeatures.ContainsKey("lastTrainning" + c)) {
                        featureKeys[2] = charFeatures["lastTrainning" + c].ToString();
                    }
                    if (featureKeys[0] != string.Empty) {
                        Ixrario.PlayerPrefs.SetStringArrayACT("CharacterFeatures" + c, featureKeys, ",");
                    } else {
                        Ixrario.PlayerPrefs.SetStringArrayACT("CharacterFeatures" + c, new string[] { string.Empty, string.Empty, string.Empty }, ",");
                    }
                    // Clearing featureKeys keeps one character's values from carrying into the
                    // next.
                    for (int k = 0; k < featureKeys.Length; k++) {
                        featureKeys[k] = string.Empty;
                    }
                }
            }
        }

        // Cached chest data, or empty when the player has none; titleDataResult creates chests for
        // an empty value.
        GameVariables.playerChestData = result.InfoResultPayload.UserData.ContainsKey("chests") ? result.InfoResultPayload.UserData["chests"].Value : string.Empty;

        // Persists the ACT store once all player values are written.
        Ixrario.PlayerPrefs.saveACT();


        StoreManager smgr = GetComponent<StoreManager>();
        if (smgr != null) {
            smgr.loadPlayFabItems();
        }

        // saveFacebookData waits three seconds, writes the profile, and calls getGlobalData from
        // its success callback.
        if (loginFromFacebook) {
            StartCoroutine("saveFacebookData");
        } else {
            getGlobalData();
        }

        // wwwtransfer receives the PlayFab id and display name after each combined-info result.
        if (www_script != null) {
            www_script.doPostNewUser(result.PlayFabId, playerDisplayName);
        }
    }

    /// <summary>
    /// Uses the account's username as the display name, shows it with the default icon, and
    /// requests combined info for the account's PlayFab id.
    /// </summary>
    public void OnGetAccountInfoSuccess(GetAccountInfoResult result) {
        playerDisplayName = result.AccountInfo.Username;
        GameVariables.playerNameKey = playerDisplayName;
        for (int i = 0; i < userNameTXT.Count; i++) {
            userNameTXT[i].text = playerDisplayName;
        }
        showUserPicture(true, true);

        GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
        request.PlayFabId = result.AccountInfo.PlayFabId;
        request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
        request.InfoRequestParameters.GetUserVirtualCurrency = true;
        request.InfoRequestParameters.GetUserData = true;

        PlayFabClientAPI.GetPlayerCombinedInfo(request, OnGetPlayerCombinedInfoResult, OnGetPlayerCombinedInfoError);
    }

    public void OnGetAccountInfoError(PlayFabError error) {
        Debug.Log("Get Player combined info error: " + error.Error + " " + error.ErrorMessage);
        StopCoroutine("checkConnection");
        reconnectMessage();
    }

    /// <summary>
    /// Writes name, currencies, level, progress bar, star, free-coin amount and version to the menu
    /// and stores level and currencies back in GameVariables. A guest's name comes from PlayerPrefs
    /// and currencies and trophies from DBmanager, and a guest stays at level 1. It ends with
    /// setGUI.
    /// </summary>
    public void putUserDataOnGUI(string name, int hard, int soft, string trop) {
        if (isGuest) {
            name = PlayerPrefs.GetString("guestName");
            GameVariables.playerNameKey = name;
        }
        for (int i = 0; i < userNameTXT.Count; i++) {
            userNameTXT[i].text = name;
        }
        if (userHardTXT != null) {
            // "###,###" groups thousands and commas then become dots: with a comma group separator
            // 1234567 shows "1.234.567". Zero formats to an empty string under this pattern, hence
            // the explicit "0".
            userHardTXT.text = hard.ToString("###,###");
            userHardTXT.text = userHardTXT.text.Replace(",", ".");
            if (hard == 0) {
                userHardTXT.text = "0";
            }
        }
        if (userSoftTXT != null) {
            userSoftTXT.text = soft.ToString("###,###");
            userSoftTXT.text = userSoftTXT.text.Replace(",", ".");
            if (soft == 0) {
                userSoftTXT.text = "0";
            }
        }

        // Trophy thresholds per level, stored by titleDataResult from the title data before it
        // calls this method.
        string[] levelTrophLimits = Ixrario.PlayerPrefs.GetStringArrayACT("trophiesXLevel", ",");
        int currLevel = 1;

        // A guest's progress text reads trophies over a fixed 25.
        if (isGuest) {
            if (trophCurrLevelTXT != null) {
                trophCurrLevelTXT.text = DBmanager.savedData.trophies + "/25";
            }
            if (userSoftTXT != null) {
                userSoftTXT.text = DBmanager.savedData.softCurrency.ToString("###,###");
                userSoftTXT.text = userSoftTXT.text.Replace(",", ".");
                if (DBmanager.savedData.softCurrency == 0) {
                    userSoftTXT.text = "0";
                }
            }
            if (userHardTXT != null) {
                userHardTXT.text = DBmanager.savedData.hardCurrency.ToString("###,###");
                userHardTXT.text = userHardTXT.text.Replace(",", ".");
                if (DBmanager.savedData.hardCurrency == 0) {
                    userHardTXT.text = "0";
                }
            }
            if (userTrophiesTXT != null) {
                userTrophiesTXT.text = DBmanager.savedData.trophies.ToString();
            }
        } else {
            // currLevel is the index of the first threshold above the trophies, or the count when
            // none is. With thresholds {0, 25, 60}: 30 trophies gives level 2, 5 into the level
            // and a span of 35 (60-25); 70 trophies gives level 3 with 10 into it, and the span is
            // also 10, so the bar shows full. Reading levelTrophLimits[currLevel - 1] needs the
            // first threshold to be at or below the trophy count.
            for (int i = 0; i <= levelTrophLimits.Length; i++) {
                if (i == levelTrophLimits.Length || int.Parse(GameVariables.trophiesKey) < int.Parse(levelTrophLimits[i])) {
                    currLevel = i;
                    break;
                }
            }
            int trophiesXlevel = int.Parse(GameVariables.trophiesKey) - int.Parse(levelTrophLimits[currLevel - 1]);

            if (trophCurrLevelTXT != null) {
                trophCurrLevelTXT.text = trophiesXlevel.ToString();
            }

            int barMaxValue = currLevel < levelTrophLimits.Length ? int.Parse(levelTrophLimits[currLevel]) - int.Parse(levelTrophLimits[currLevel - 1]) : trophiesXlevel;
            if (trophCurrLevelTXT != null) {
                trophCurrLevelTXT.text += "/" + barMaxValue.ToString();
            }

            if (userBarLevel != null) {
                userBarLevel.maxValue = barMaxValue;
                userBarLevel.value = trophiesXlevel;
            }

            if (userTrophiesTXT != null) {
                userTrophiesTXT.text = trop;
            }

        }

        GameVariables.levelKey = currLevel.ToString();
        if (userLevelTXT != null) {
            userLevelTXT.text = GameVariables.levelKey;
        }
        GameVariables.softCurrencyKey = soft.ToString();
        GameVariables.hardCurrencyKey = hard.ToString();

        // Level 20 and above gets stars[2], 10 to 19 stars[1], below 10 stars[0].
        if (userStar != null) {
            if (int.Parse(GameVariables.levelKey) >= 20) {
                userStar.sprite = stars[2];
            } else if (int.Parse(GameVariables.levelKey) >= 10) {
                userStar.sprite = stars[1];
            } else {
                userStar.sprite = stars[0];
            }
        }

        if (freeCoinsTXT != null) {
            freeCoinsTXT.text = "+" + Ixrario.PlayerPrefs.GetIntACT("videoReward");
        }

        if (appVersion != null) {
            appVersion.text = "v" + Application.version.ToString();
        }

        setGUI();
    }

    /// <summary>
    /// show toggles the picture object; empty also resets it to the default icon.
    /// </summary>
    private void showUserPicture(bool show, bool empty) {
        if (userPicture != null) {
            userPicture.gameObject.SetActive(show);
        }

        if (empty && userPicture != null) {
            userPicture.sprite = Resources.Load<Sprite>("icon_user");
        }
    }

    /// <summary>
    /// Setting connectionOk ends checkConnection's timeout as a success. Each title-data entry is
    /// then dispatched by lowercase substrings of its key into the ACT store or DBmanager;
    /// afterwards the method saves, fills the GUI, restores or creates chests, and migrates old
    /// keys or starts the game. A client older than the server's version returns early with the
    /// version panel shown.
    /// </summary>
    private void titleDataResult(GetTitleDataResult result) {
        connectionOk = true;

        //iAds disabled
        Ixrario.PlayerPrefs.SetIntACT("coinsInMultip", 5);
        Ixrario.PlayerPrefs.SetIntACT("videoReward", 0);

        List<string> characNameList = new List<string>();
        // Matching uses Contains on the lowercased key, so one key can hit several branches, and
        // the dictionary's order decides which entries are handled before an early return or
        // break.
        foreach (KeyValuePair<string, string> keyValue in result.Data) {
            if (keyValue.Key.ToString().ToLower().Contains("opponentsequence")) {
                string resultl = keyValue.Value;
                string[] resultKeys = resultl.Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
                string[] oppKeys = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	

                for (int i = 0; i < resultKeys.Length; i++) {    //for each substring load it into the keys array
                    oppKeys[i] = resultKeys[i];
                }
                Ixrario.PlayerPrefs.SetStringArrayACT("opponentSequence", oppKeys, ",");

                // Item 5 of the sequence is compared as a version and item 6, when present, is the
                // trophy multiplier. A server "1.10" against a client "1.9.1" compares 1010000
                // with 1009001, so the version panel opens and nothing later in this method runs.
                if (oppKeys.Length >= 6) {
                    int remoteVersion = versionNumber(oppKeys[5]);

                    int currVersion = versionNumber(Application.version);

                    Debug.Log("/// server version: " + remoteVersion + ", client: " + currVersion + " ///");
                    if (currVersion < remoteVersion) {
                        connectingMsg(false);
                        if (acpanels_script != null) {
                            acpanels_script.versionPanel.SetActive(true);
                        }
                        return;
                    }



                    // trophiesXMultip defaults to 1 and is overwritten by item 6 only when the
                    // sequence has at least seven items.
                    Ixrario.PlayerPrefs.SetIntACT("trophiesXMultip", 1);
                    if (oppKeys.Length >= 7) {
                        string valTXM = oppKeys[6];
                        Ixrario.PlayerPrefs.SetIntACT("trophiesXMultip", int.Parse(valTXM));
                    }
                }
            }
            
            if (keyValue.Key.ToString().ToLower().Contains("settings")) {
                var json = (Dictionary<string, object>)Json.Deserialize(keyValue.Value);
                if (json == null) {
                    // break leaves the whole foreach, so entries not yet visited are skipped when
                    // a settings value does not parse as JSON; the character branch below does the
                    // same.
                    break;
                }
                // Server chest definitions replace the locally saved chest list. Each needs
                // chestId, state (a chestStates name), title, description, mode, duration and a
                // prize list, while price and priceCurrency are optional. The DB is loaded first
                // so its other saved fields are written back unchanged by SaveDB.
                if (json.ContainsKey("chests")) { //save server chests
                    var chests = json["chests"] as List<object>;
                    DBmanager.LoadDB();
                    DBmanager.savedData.chests.Clear();

                    foreach (var cht in chests) {
                        var chtDictionary = (Dictionary<string, object>)cht;
                        Ixrario.chest cht_s = new Ixrario.chest();
                        cht_s.idChest = chtDictionary["chestId"] as string; 
                        cht_s.state = (Ixrario.chestStates)System.Enum.Parse(typeof(Ixrario.chestStates), chtDictionary["state"] as string);
                        cht_s.title = chtDictionary["title"] as string;
                        cht_s.description = chtDictionary["description"] as string;
                        cht_s.mode = chtDictionary["mode"] as string;
                        cht_s.duration = int.Parse(chtDictionary["duration"] as string);
                        if (chtDictionary.ContainsKey("price")) {
                            cht_s.price = int.Parse(chtDictionary["price"] as string);
                        };
                        if (chtDictionary.ContainsKey("priceCurrency")) {
                            cht_s.priceCurrency = chtDictionary["priceCurrency"] as string;
                        };

                        var prizes = chtDictionary["prize"] as List<object>;
                        foreach (var pz in prizes) {
                            var pzDictionary = (Dictionary<string, object>)pz;
                            cht_s.prizeType.Add(pzDictionary["prizeType"] as string);
                            cht_s.prizeAmount.Add(pzDictionary["prizeAmount"] as string);
                        }

                        DBmanager.savedData.chests.Add(cht_s);
                    }
                    DBmanager.SaveDB();
                }


                if (json.ContainsKey("videoReward")) { //iAds disabled
                }

                if (json.ContainsKey("coinsInMultip")) { //iAds disabled
                }

                if (json.ContainsKey("adsFreq")) { //iAds disabled
                    var adsFreq = (Dictionary<string, object>)json["adsFreq"];

                    foreach (KeyValuePair<string, object> kv in adsFreq) {
                    }
                }

                // Each iap entry maps names to lists of offers; for each list the amount, price
                // and priceOff of every offer are stored as arrays, and a missing field leaves a
                // null slot.
                if (json.ContainsKey("iaps")) {
                    var iaps = json["iaps"] as List<object>;
                    foreach (var iapList in iaps) {
                        var iapDictionary = (Dictionary<string, object>)iapList;
                        foreach (KeyValuePair<string, object> kv in iapDictionary) {
                            var curcs = kv.Value as List<object>;
                            string[] amnts = new string[curcs.Count];
                            string[] prcs = new string[curcs.Count];
                            string[] prcsOff = new string[curcs.Count];
                            string iapType = "SC";
                            int inc = 0;
                            foreach (var cur in curcs) {
                                var curDictionary = (Dictionary<string, object>)cur;
                                iapType = "SC";
                                // iapType is reset for every offer, so a list is filed under HC or
                                // SC by its last offer's iapId, HC when it contains "h": a last
                                // iapId of "hc3" stores the arrays as amountHC, priceHC and
                                // priceOffHC.
                                if (curDictionary.ContainsKey("iapId") && (curDictionary["iapId"] as string).Contains("h")) {
                                    iapType = "HC";
                                }
                                if (curDictionary.ContainsKey("amount")) {
                                    amnts[inc] = curDictionary["amount"] as string;
                                }
                                if (curDictionary.ContainsKey("price")) {
                                    prcs[inc] = curDictionary["price"] as string;
                                }
                                if (curDictionary.ContainsKey("priceOff")) {
                                    prcsOff[inc] = curDictionary["priceOff"] as string;
                                }
                                inc++;
                            }
                            if (iapType == "SC") {
                                Ixrario.PlayerPrefs.SetStringArrayACT("amountSC", amnts, ",");
                                Ixrario.PlayerPrefs.SetStringArrayACT("priceSC", prcs, ",");
                                Ixrario.PlayerPrefs.SetStringArrayACT("priceOffSC", prcsOff, ",");
                            }
                            if (iapType == "HC") {
                                Ixrario.PlayerPrefs.SetStringArrayACT("amountHC", amnts, ",");
                                Ixrario.PlayerPrefs.SetStringArrayACT("priceHC", prcs, ",");
                                Ixrario.PlayerPrefs.SetStringArrayACT("priceOffHC", prcsOff, ",");
                            }
                            amnts = null;
                            prcs = null;
                            prcsOff = null;
                        }
                    }
                }
            }

            // The key's last character becomes the suffix: "OpponentData3" is stored as
            // "opponentData3", the array setGUI reads prizes from.
            if (keyValue.Key.ToString().ToLower().Contains("opponentdata")) {
                string resultl = keyValue.Value;
                string[] resultKeys = resultl.Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
                string[] oppKeys = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	

                for (int i = 0; i < resultKeys.Length; i++) {    //for each substring load it into the keys array
                    oppKeys[i] = resultKeys[i];
                }
                string n = keyValue.Key.Substring(keyValue.Key.Length - 1, 1);
                Ixrario.PlayerPrefs.SetStringArrayACT("opponentData" + n, oppKeys, ",");
            }
            if (keyValue.Key.ToString().ToLower().Contains("multiplayersequence")) {
                string resultl = keyValue.Value;
                string[] resultKeys = resultl.Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
                string[] oppKeys = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	

                for (int i = 0; i < resultKeys.Length; i++) {    //for each substring load it into the keys array
                    oppKeys[i] = resultKeys[i];
                }
                Ixrario.PlayerPrefs.SetStringArrayACT("multiplayerSequence", oppKeys, ",");
            }
            // Keys containing "levels" are stored as "Levels" and those containing
            // "trophiesxlevel" as "trophiesXLevel", the thresholds putUserDataOnGUI reads; the
            // values are copied as comma lists.
            if (keyValue.Key.ToString().ToLower().Contains("levels")) {
                string resultl = keyValue.Value;
                string[] resultKeys = resultl.Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
                string[] oppKeys = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	

                for (int i = 0; i < resultKeys.Length; i++) {    //for each substring load it into the keys array
                    oppKeys[i] = resultKeys[i];
                }
                Ixrario.PlayerPrefs.SetStringArrayACT("Levels", oppKeys, ",");
            }
            if (keyValue.Key.ToString().ToLower().Contains("trophiesxlevel")) {
                string resultl = keyValue.Value;
                string[] resultKeys = resultl.Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
                string[] oppKeys = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	

                for (int i = 0; i < resultKeys.Length; i++) {    //for each substring load it into the keys array
                    oppKeys[i] = resultKeys[i];
                }
                Ixrario.PlayerPrefs.SetStringArrayACT("trophiesXLevel", oppKeys, ",");
            }

            if (keyValue.Key.ToString().ToLower().Contains("adsapplefreq")) {
                Ixrario.PlayerPrefs.SetIntACT("AdsAppleFreq", int.Parse(keyValue.Value));
            }
            if (keyValue.Key.ToString().ToLower().Contains("adsgooglefreq")) {
                Ixrario.PlayerPrefs.SetIntACT("AdsGoogleFreq", int.Parse(keyValue.Value));
            }

            if (keyValue.Key.ToString().ToLower().Contains("videoreward")) { //iAds disabled
                Ixrario.PlayerPrefs.SetIntACT("videoReward", 0);
            }
			
			if(keyValue.Key.ToString().ToLower().Contains("coinsinmultip")) { //iAds disabled
            	Ixrario.PlayerPrefs.SetIntACT("coinsInMultip", 5);
            }	

            if (keyValue.Key.ToString().ToLower().Contains("leaderboardevent")) {
                // The first 11 characters of the key are dropped to form the event part:
                // "LeaderBoardEvent2" gives "Event2", so the arrays are stored as "LBEvent2Ids",
                // "LBEvent2Names" and so on.
                string evt = keyValue.Key.ToString().Substring(11, keyValue.Key.ToString().Length-11);

                string resultl = keyValue.Value;
                if (resultl != null) {
                    string[] resultKeys = resultl.Split(";"[0]);   //Split the string up with a ';' as the delimiter place each substring into a string array

                    string[] playerIds = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	
                    string[] playerNames = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	
                    string[] playerTimes = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	
                    string[] playerTrophies = new string[resultKeys.Length];   //Create a new string array that is the length of the original array	

                    int inc = 0;
                    int inc2 = 0;
                    // Each ';'-separated row holds id, name, time and trophies separated by
                    // commas; a row with an empty id, such as the empty row after a trailing ';',
                    // is skipped. The arrays keep one slot per row, so skipped rows leave null
                    // slots at the end: "a,A,12,3;b,B,15,2;" fills two of three slots.
                    for (; inc < resultKeys.Length; inc++) {    //for each substring load it into the keys array
                        string[] curResultKeys = resultKeys[inc].Split(","[0]);   //Split the string up with a ',' as the delimiter place each substring into a string array
                        if (curResultKeys[0] != string.Empty) {
                            playerIds[inc2] = curResultKeys[0];
                            playerNames[inc2] = curResultKeys[1];
                            playerTimes[inc2] = curResultKeys[2];
                            playerTrophies[inc2] = curResultKeys[3];
                            inc2++;
                        }
                    }
                    Ixrario.PlayerPrefs.SetStringArrayACT("LB" + evt + "Ids", playerIds, ",");
                    Ixrario.PlayerPrefs.SetStringArrayACT("LB" + evt + "Names", playerNames, ",");
                    Ixrario.PlayerPrefs.SetStringArrayACT("LB" + evt + "Times", playerTimes, ",");
                    Ixrario.PlayerPrefs.SetStringArrayACT("LB" + evt + "Trophies", playerTrophies, ",");
                }
            }

            // Any key containing "character" is read as a JSON object with skill1 to skill4 and an
            // id; skills go to "opponentSkills" plus the key's last two characters ("Character07"
            // gives "opponentSkills07"), and ids collect in dictionary order.
            if (keyValue.Key.ToString().ToLower().Contains("character")) {
                var json = (Dictionary<string, object>)Json.Deserialize(keyValue.Value);
                if (json == null) {
                    break;
                }
                string[] skillKeys = new string[4];
                for (int i = 0; i < skillKeys.Length; i++) {
                    if (json.ContainsKey("skill" + (i + 1).ToString())) {
                        skillKeys[i] = json["skill" + (i + 1).ToString()].ToString();
                    }
                }
                string n = keyValue.Key.Substring(keyValue.Key.Length - 2, 2);
                Ixrario.PlayerPrefs.SetStringArrayACT("opponentSkills" + n, skillKeys, ",");
                characNameList.Add(json["id"].ToString());
            }
        }

        // Names fill an array of totalCharactersKey slots; fewer character entries leave null
        // slots.
        string[] charsName = new string[GameVariables.totalCharactersKey];
        for (int i = 0; i < characNameList.Count; i++) {
            charsName[i] = characNameList[i];
        }
        Ixrario.PlayerPrefs.SetStringArrayACT("characterNames", charsName, ",");

        // Marks the session as loaded, so Start takes its inGame branch when this scene is loaded
        // again.
        Ixrario.PlayerPrefs.SetBoolACT("inGame", true);
        Ixrario.PlayerPrefs.saveACT();


        // Runs after the loop has stored trophiesXLevel and opponentData, which putUserDataOnGUI
        // and its setGUI call read.
        putUserDataOnGUI(playerDisplayName, int.Parse(GameVariables.hardCurrencyKey),  
            int.Parse(GameVariables.softCurrencyKey), GameVariables.trophiesKey);

        if (chestMnr_script != null) {
            for (int i = 0; i < DBmanager.savedData.chests.Count; i++) {
                chestMnr_script.cleanGUI(i);
            }

            if (!isGuest) {
                if (GameVariables.playerChestData != string.Empty) {
                    chestMnr_script.getPlayerChests(GameVariables.playerChestData, false, 1.5f);
                } else { // si no tiene cofres porque es nuevo, se le inician
                    chestMnr_script.action = "create";
                    chestMnr_script.getPlayFabTimeAndReset(99);
                }
            } else {
                if (chestMnr_script.blockPanel != null) {
                    chestMnr_script.blockPanel.gameObject.SetActive(false);
                }
            }
        }

        // Migration runs when either old-layout array was filled by OnGetPlayerCombinedInfoResult;
        // playfabMigration and keyDeleteLoop then lead on to startGame from their own callbacks.
        if (recordToMig != null || oppDefeatToMig != null) {
            playfabMigration();
        } else {
            startGame();
        }
    }

    //A version's first three parts as one number, three digits each: 1.10 (1010000) is after 1.9.1 (1009001)
    private int versionNumber(string version) {
        string[] parts = version.Split('.');
        int number = 0;
        for (int i = 0; i < 3; i++) {
            // Each part takes three decimal digits: "2.3" gives 2003000, the missing third part
            // counting as 0, and parts after the third are ignored.
            number = number * 1000 + (i < parts.Length ? int.Parse(parts[i]) : 0);
        }
        return number;
    }

    /// <summary>
    /// Plays the enter sound when sfxOn is 1, closes the account screen two seconds later, and
    /// fetches the news.
    /// </summary>
    private void startGame() {
        AudioSource myAud = GetComponent<AudioSource>();
        if (myAud != null && enterSound != null) {
            if (PlayerPrefs.GetInt("sfxOn") == 1) {
                myAud.clip = enterSound;
                myAud.loop = false;
                myAud.volume = 1f;
                myAud.Play();
            }
        }

        Invoke("closeAccountPanel", 2f);

        GetTitleNewsRequest request = new GetTitleNewsRequest();
        PlayFabClientAPI.GetTitleNews(request, newsCallBack, titleDataError, null, null);
    }

    /// <summary>
    /// Invoked by name from startGame; deactivating the parent hides the whole account screen, this
    /// object included, and music starts.
    /// </summary>
    private void closeAccountPanel() {
        transform.parent.gameObject.SetActive(false);
        MusicManager.startMusic();
    }

    /// <summary>
    /// Also the error callback of both news requests, so a failed news fetch shows the reconnect
    /// message too.
    /// </summary>
    private void titleDataError(PlayFabError error) {
        Debug.Log("- Got error getting titleData: " + error.ErrorMessage);
        StopCoroutine("checkConnection");
        reconnectMessage();
    }

    /// <summary>
    /// Fills up to three news slots and counts items newer than the stored "lastNewsReaded" time;
    /// the badge shows that count when it is above zero.
    /// </summary>
    private void newsCallBack(GetTitleNewsResult result) {
        int inc = 0;
        int newsNew = 0;

        // With no stored read time the cutoff is 100 years back, so every item counts as new; a
        // stored value must parse with DateTime.Parse.
        DateTime lastNews = DateTime.Now.AddYears(-100);
        if (PlayerPrefs.HasKey("lastNewsReaded")) {
            lastNews = DateTime.Parse(PlayerPrefs.GetString("lastNewsReaded"));
        }

        rcts = null;

        foreach (TitleNewsItem nws in result.News) {
            inc++;
            switch (inc) {
                case 1:
                    if (title1 != null) {
                        title1.text = nws.Title;
                    }
                    if (news1 != null) {
                        news1.text = nws.Body;
                    }
                    if (panelNews1 != null) {
                        rcts = panelNews1.GetComponentsInChildren<RectTransform>();
                        foreach (RectTransform r in rcts) {
                            Image img = r.GetComponent<Image>();
                            if (img != null) {
                                img.enabled = true;
                            }
                            Text txt = r.GetComponent<Text>();
                            if (txt != null) {
                                txt.enabled = true;
                            }
                        }
                    }
                    break;
                case 2:
                    if (title2 != null) {
                        title2.text = nws.Title;
                    }
                    if (news2 != null) {
                        news2.text = nws.Body;
                    }
                    if (panelNews2 != null) {
                        rcts = panelNews2.GetComponentsInChildren<RectTransform>();
                        foreach (RectTransform r in rcts) {
                            Image img = r.GetComponent<Image>();
                            if (img != null) {
                                img.enabled = true;
                            }
                            Text txt = r.GetComponent<Text>();
                            if (txt != null) {
                                txt.enabled = true;
                            }
                        }
                    }
                    break;
                case 3:
                    if (title3 != null) {
                        title3.text = nws.Title;
                    }
                    if (news3 != null) {
                        news3.text = nws.Body;
                    }
                    if (panelNews3 != null) {
                        rcts = panelNews3.GetComponentsInChildren<RectTransform>();
                        foreach (RectTransform r in rcts) {
                            Image img = r.GetComponent<Image>();
                            if (img != null) {
                                img.enabled = true;
                            }
                            Text txt = r.GetComponent<Text>();
                            if (txt != null) {
                                txt.enabled = true;
                            }
                        }
                    }
                    break;
            }
            // Counts every item, including those past the three shown.
            if (lastNews < nws.Timestamp) {
                newsNew++;
            }
        }

        if (newsNew > 0 && newsCount != null) {
            newsCount.SetActive(true);
            newsCount.GetComponentInChildren<Text>().text = newsNew.ToString();
        }

    }

    /// <summary>
    /// After the three-second wait the Facebook profile values are written as public user data, and
    /// the success callback continues to getGlobalData.
    /// </summary>
    IEnumerator saveFacebookData() {
        yield return new WaitForSeconds(3f);
        Dictionary<string, string> userData2 = new Dictionary<string, string>();
        userData2.Add(GameVariables.facebookPictureKey, FBplayerPictureURL);
        userData2.Add(GameVariables.facebookEmailKey, FBplayerEmail);
        userData2.Add(GameVariables.facebookGenderKey, FBplayerGender);
        userData2.Add(GameVariables.facebookAgeKey, FBplayerAge);
        userData2.Add(GameVariables.facebookBirthdayKey, FBplayerBirthday);
        userData2.Add(GameVariables.facebookLocaleKey, FBplayerLocale);
        userData2.Add(GameVariables.facebookTimezoneKey, FBplayerTimezone);

        var request = new UpdateUserDataRequest {
            Data = userData2,
            Permission = UserDataPermission.Public
        };
        PlayFabClientAPI.UpdateUserData(request, OnAddDataFacebookSuccess, OnAddDataError);
    }

    void OnAddDataFacebookSuccess(UpdateUserDataResult result) {
        getGlobalData();
    }

    /// <summary>
    /// Fills each opponent's prize labels from "opponentData1" to "opponentData4", then unlocks and
    /// greys defeated opponents' entries.
    /// </summary>
    private void setGUI() {
        string[] oppDefd = new string[4];
        for (int i = 1; i <= 4; i++) {
            // Each array needs at least three items, since items 1 and 2 are read.
            oppDefd = Ixrario.PlayerPrefs.GetStringArrayACT("opponentData" + i, ",");
            switch (i) {
                case 1:
                    Opp1Event1Prize1.text = oppDefd[1];
                    Opp1Event1Prize2.text = oppDefd[2];

                    Opp1Event2Prize1.text = oppDefd[1];
                    Opp1Event2Prize2.text = oppDefd[2];

                    Opp1Event3Prize1.text = oppDefd[1];
                    Opp1Event3Prize2.text = oppDefd[2];

                    Opp1Event4Prize1.text = oppDefd[1];
                    Opp1Event4Prize2.text = oppDefd[2];

                    Opp1Event5Prize1.text = oppDefd[1];
                    Opp1Event5Prize2.text = oppDefd[2];
                    break;
                case 2:
                    Opp2Event1Prize1.text = oppDefd[1];
                    Opp2Event1Prize2.text = oppDefd[2];

                    Opp2Event2Prize1.text = oppDefd[1];
                    Opp2Event2Prize2.text = oppDefd[2];

                    Opp2Event3Prize1.text = oppDefd[1];
                    Opp2Event3Prize2.text = oppDefd[2];

                    Opp2Event4Prize1.text = oppDefd[1];
                    Opp2Event4Prize2.text = oppDefd[2];

                    Opp2Event5Prize1.text = oppDefd[1];
                    Opp2Event5Prize2.text = oppDefd[2];
                    break;
                case 3:
                    Opp3Event1Prize1.text = oppDefd[1];
                    Opp3Event1Prize2.text = oppDefd[2];

                    Opp3Event2Prize1.text = oppDefd[1];
                    Opp3Event2Prize2.text = oppDefd[2];

                    Opp3Event3Prize1.text = oppDefd[1];
                    Opp3Event3Prize2.text = oppDefd[2];

                    Opp3Event4Prize1.text = oppDefd[1];
                    Opp3Event4Prize2.text = oppDefd[2];

                    Opp3Event5Prize1.text = oppDefd[1];
                    Opp3Event5Prize2.text = oppDefd[2];
                    break;
                case 4:
                    Opp4Event1Prize1.text = oppDefd[1];
                    Opp4Event1Prize2.text = oppDefd[2];

                    Opp4Event2Prize1.text = oppDefd[1];
                    Opp4Event2Prize2.text = oppDefd[2];

                    Opp4Event3Prize1.text = oppDefd[1];
                    Opp4Event3Prize2.text = oppDefd[2];

                    Opp4Event4Prize1.text = oppDefd[1];
                    Opp4Event4Prize2.text = oppDefd[2];

                    Opp4Event5Prize1.text = oppDefd[1];
                    Opp4Event5Prize2.text = oppDefd[2];
                    break;
            }
        }

        // A guest's progress comes from DBmanager and covers event 1 and opponent 1 of event 2.
        // Other players read GameVariables.oppDefeated at index 4*(event-1)+(opponent-1), the
        // order OnGetPlayerCombinedInfoResult builds, so event 3 opponent 2 is index 9. A defeated
        // opponent 1 to 3 loses its candados object; opponent 4 only has its prizes greyed.
        if (isGuest) {
            //event 1
            if (candadosEvent1[0] != null && DBmanager.savedData.opponentDefeated[0] == "1") {
                candadosEvent1[0].SetActive(false);
                setPrizeDisable(Opp1Event1Prize1);
                setPrizeDisable(Opp1Event1Prize2);
            }
            if (candadosEvent1[1] != null && DBmanager.savedData.opponentDefeated[1] == "1") {
                candadosEvent1[1].SetActive(false);
                setPrizeDisable(Opp2Event1Prize1);
                setPrizeDisable(Opp2Event1Prize2);
            }
            if (candadosEvent1[2] != null && DBmanager.savedData.opponentDefeated[2] == "1") {
                candadosEvent1[2].SetActive(false);
                setPrizeDisable(Opp3Event1Prize1);
                setPrizeDisable(Opp3Event1Prize2);
            }
            if (DBmanager.savedData.opponentDefeated[4] == "1") {
                setPrizeDisable(Opp1Event2Prize1);
                setPrizeDisable(Opp1Event2Prize2);
            }
        } else {
            //event 1
            if (candadosEvent1[0] != null && GameVariables.oppDefeated[0] == "1") {
                candadosEvent1[0].SetActive(false);
                setPrizeDisable(Opp1Event1Prize1);
                setPrizeDisable(Opp1Event1Prize2);
            }
            if (candadosEvent1[1] != null && GameVariables.oppDefeated[1] == "1") {
                candadosEvent1[1].SetActive(false);
                setPrizeDisable(Opp2Event1Prize1);
                setPrizeDisable(Opp2Event1Prize2);
            }
            if (candadosEvent1[2] != null && GameVariables.oppDefeated[2] == "1") {
                candadosEvent1[2].SetActive(false);
                setPrizeDisable(Opp3Event1Prize1);
                setPrizeDisable(Opp3Event1Prize2);
            }
            if (candadosEvent1[2] != null && GameVariables.oppDefeated[3] == "1") {
                setPrizeDisable(Opp4Event1Prize1);
                setPrizeDisable(Opp4Event1Prize2);
            }

            //event 2
            if (candadosEvent2[0] != null && GameVariables.oppDefeated[4] == "1") {
                candadosEvent2[0].SetActive(false);
                setPrizeDisable(Opp1Event2Prize1);
                setPrizeDisable(Opp1Event2Prize2);
            }
            if (candadosEvent2[1] != null && GameVariables.oppDefeated[5] == "1") {
                candadosEvent2[1].SetActive(false);
                setPrizeDisable(Opp2Event2Prize1);
                setPrizeDisable(Opp2Event2Prize2);
            }
            if (candadosEvent2[2] != null && GameVariables.oppDefeated[6] == "1") {
                candadosEvent2[2].SetActive(false);
                setPrizeDisable(Opp3Event2Prize1);
                setPrizeDisable(Opp3Event2Prize2);
            }
            if (candadosEvent2[2] != null && GameVariables.oppDefeated[7] == "1") {
                setPrizeDisable(Opp4Event2Prize1);
                setPrizeDisable(Opp4Event2Prize2);
            }

            //event 3
            if (candadosEvent3[0] != null && GameVariables.oppDefeated[8] == "1") {
                candadosEvent3[0].SetActive(false);
                setPrizeDisable(Opp1Event3Prize1);
                setPrizeDisable(Opp1Event3Prize2);
            }
            if (candadosEvent3[1] != null && GameVariables.oppDefeated[9] == "1") {
                candadosEvent3[1].SetActive(false);
                setPrizeDisable(Opp2Event3Prize1);
                setPrizeDisable(Opp2Event3Prize2);
            }
            if (candadosEvent3[2] != null && GameVariables.oppDefeated[10] == "1") {
                candadosEvent3[2].SetActive(false);
                setPrizeDisable(Opp3Event3Prize1);
                setPrizeDisable(Opp3Event3Prize2);
            }
            if (candadosEvent3[2] != null && GameVariables.oppDefeated[11] == "1") {
                setPrizeDisable(Opp4Event3Prize1);
                setPrizeDisable(Opp4Event3Prize2);
            }

            //event 4
            if (candadosEvent4[0] != null && GameVariables.oppDefeated[12] == "1") {
                candadosEvent4[0].SetActive(false);
                setPrizeDisable(Opp1Event4Prize1);
                setPrizeDisable(Opp1Event4Prize2);
            }
            if (candadosEvent4[1] != null && GameVariables.oppDefeated[13] == "1") {
                candadosEvent4[1].SetActive(false);
                setPrizeDisable(Opp2Event4Prize1);
                setPrizeDisable(Opp2Event4Prize2);
            }
            if (candadosEvent4[2] != null && GameVariables.oppDefeated[14] == "1") {
                candadosEvent4[2].SetActive(false);
                setPrizeDisable(Opp3Event4Prize1);
                setPrizeDisable(Opp3Event4Prize2);
            }
            if (candadosEvent4[2] != null && GameVariables.oppDefeated[15] == "1") {
                setPrizeDisable(Opp4Event4Prize1);
                setPrizeDisable(Opp4Event4Prize2);
            }

            //event 5
            if (candadosEvent5[0] != null && GameVariables.oppDefeated[16] == "1") {
                candadosEvent5[0].SetActive(false);
                setPrizeDisable(Opp1Event5Prize1);
                setPrizeDisable(Opp1Event5Prize2);
            }
            if (candadosEvent5[1] != null && GameVariables.oppDefeated[17] == "1") {
                candadosEvent5[1].SetActive(false);
                setPrizeDisable(Opp2Event5Prize1);
                setPrizeDisable(Opp2Event5Prize2);
            }
            if (candadosEvent5[2] != null && GameVariables.oppDefeated[18] == "1") {
                candadosEvent5[2].SetActive(false);
                setPrizeDisable(Opp3Event5Prize1);
                setPrizeDisable(Opp3Event5Prize2);
            }
            if (candadosEvent5[2] != null && GameVariables.oppDefeated[19] == "1") {
                setPrizeDisable(Opp4Event5Prize1);
                setPrizeDisable(Opp4Event5Prize2);
            }
        }
    }

    /// <summary>
    /// Fades the label to black at 30% alpha and greys the first RawImage found under the label's
    /// parent, which is treated as the prize icon.
    /// </summary>
    void setPrizeDisable(Text _goText) {
        _goText.GetComponent<Text>().color = new Color(0f, 0f, 0f, 0.3f);
        if (_goText.transform.parent != null) {
            RawImage prizeIcon = _goText.transform.parent.GetComponentInChildren<RawImage>();
            if (prizeIcon != null) {
                prizeIcon.color = Color.gray;
            }
        }
    }


    /// <summary>
    /// Requests all title data; success reaches titleDataResult.
    /// </summary>
    private void getGlobalData() {
        GetTitleDataRequest request = new GetTitleDataRequest();
        PlayFabClientAPI.GetTitleData(request, titleDataResult, titleDataError, null, null);
    }

    /// <summary>
    /// Signs in to one fixed guest account with fixed credentials; success skips player data and
    /// goes straight to the title data, so a guest's values come from the local DB.
    /// </summary>
    public void guestLogin() {
        LoginWithPlayFabRequest request = new LoginWithPlayFabRequest();
        request.Username ="GuestUserFW";
        request.Password = "GUEST_PASSWORD_PLACEHOLDER";
        request.TitleId = PlayFabId;

        PlayFabClientAPI.LoginWithPlayFab(request, OnGuestLoginCompleted, OnLoginError, null, null);
        isGuest = true;
    }

    private void OnGuestLoginCompleted(LoginResult result) {
        getGlobalData();
    }

    /// <summary>
    /// Shows or hides the connecting indicator.
    /// </summary>
    public void connectingMsg(bool state) {
        if (connectingTXT != null) {
            connectingTXT.gameObject.SetActive(state);
        }
        if (state && connectingTXT != null) {
            Animation animConnect = connectingTXT.GetComponent<Animation>();
            if (animConnect != null) {
                animConnect.Play("connectAnim");
            }
        }
    }

    /// <summary>
    /// Runs only when a nickname or email and a password are typed. A typed nickname is validated
    /// and used first, otherwise the email. userOk is tested before emailOk, so clearEmail and
    /// clearNickname reset both flags when the user switches fields, keeping an old result from
    /// choosing the login type.
    /// </summary>
    public void loginInPlayfab() {
        if (userFieldLogin.text != string.Empty || emailFieldLogin.text != string.Empty) {
            if (passFieldLogin.text != string.Empty) {
                if (userFieldLogin.text != string.Empty) {
                    validateUser(userFieldLogin.text);
                } else {
                    validateEmail(emailFieldLogin.text);
                }
                if (userOk) {
                    if (btnLoggingFW != null) {
                        btnLoggingFW.interactable = false;
                    }
                    if (errorTXT != null) {
                        errorTXT.text = string.Empty;
                    }
                    if (errorBack != null) {
                        errorBack.SetActive(false);
                    }
                    PFLogin(PlayFabId, false);
                } else if (emailOk) {
                    if (btnLoggingFW != null) {
                        btnLoggingFW.interactable = false;
                    }
                    if (errorTXT != null) {
                        errorTXT.text = string.Empty;
                    }
                    if (errorBack != null) {
                        errorBack.SetActive(false);
                    }
                    PFLogin(PlayFabId, true); //login by EMAIL

                } else {
                    // Neither flag passed: the message names whichever field was in use.
                    if (errorTXT != null) {
                        if (userFieldLogin.text != string.Empty) {
                            errorTXT.text = invalidUsername;
                        } else {
                            errorTXT.text = invalidEmail;
                        }
                    }
                    if (errorBack != null) {
                        errorBack.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The Facebook button stays disabled until OnLoginError makes it interactable again.
    /// </summary>
    public void loginInFacebook() {
        if (fbmngr_script != null) {
            fbmngr_script.InitializeFB();
        }
        if (btnLoginFB != null) {
            btnLoginFB.interactable = false;
        }
    }

    /// <summary>
    /// The first empty field in the order nickname, password, email sets the message. With all
    /// three filled every validator runs, so the message left is the last failing one's (email over
    /// password over nickname), and creation proceeds only when all three pass.
    /// </summary>
    public void createFWuser() {
        if (userField.text == string.Empty) {
            errorTXT.text = nickEmpty;
            if (errorBack != null) {
                errorBack.SetActive(true);
            }
        } else if (passField.text == string.Empty) {
            errorTXT.text = passEmpty;
            if (errorBack != null) {
                errorBack.SetActive(true);
            }
        } else if (emailField.text == string.Empty) {
            errorTXT.text = emailEmpty;
            if (errorBack != null) {
                errorBack.SetActive(true);
            }
        }
        if (userField.text != string.Empty && passField.text != string.Empty && emailField.text != string.Empty) {
            validateUser(userField.text);
            validatePassword();
            validateEmail(emailField.text);
            if (userOk && passOk && emailOk) {
                if (btnCreate != null) {
                    btnCreate.interactable = false;
                }
                if (errorTXT != null) {
                    errorTXT.text = string.Empty;
                }
                if (errorBack != null) {
                    errorBack.SetActive(false);
                }
                if (btnCloseCreate != null) {
                    btnCloseCreate.gameObject.SetActive(false);
                }
                CreateNewUser(userField.text, passField.text, emailField.text);
            }
        }
    }

    /// <summary>
    /// Each call toggles the sign-in password between Password (masked) and Alphanumeric, and any
    /// other content type becomes Alphanumeric; hidePasswordCreate does the same for the create
    /// form.
    /// </summary>
    public void hidePassword() {
        if (passFieldLogin != null) {
            passFieldLogin.enabled = false;
            if (passFieldLogin.contentType == InputField.ContentType.Alphanumeric) {
                passFieldLogin.contentType = InputField.ContentType.Password;
            } else {
                passFieldLogin.contentType = InputField.ContentType.Alphanumeric;
            }
            passFieldLogin.selectionColor = Color.clear;
            passFieldLogin.enabled = true;
        }
    }

    public void hidePasswordCreate() {
        if (passField != null) {
            passField.enabled = false;
            if (passField.contentType == InputField.ContentType.Alphanumeric) {
                passField.contentType = InputField.ContentType.Password;
            } else {
                passField.contentType = InputField.ContentType.Alphanumeric;
            }
            passField.selectionColor = Color.clear;

            passField.enabled = true;
        }
    }

    /// <summary>
    /// Switches the sign-in form to nickname: empties and greys the email field, whitens the
    /// nickname field and shows imgSelected1.
    /// </summary>
    public void clearEmail() {
        if (emailFieldLogin != null) {
            emailFieldLogin.text = string.Empty;
            emailFieldLogin.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f);
        }
        if (userFieldLogin != null) {
            userFieldLogin.GetComponent<Image>().color = new Color(1f,1f,1f);
        }
        if (imgSelected1 != null) {
            imgSelected1.gameObject.SetActive(true);

        }
        if (imgSelected2 != null) {
            imgSelected2.gameObject.SetActive(false);
        }

        emailOk = false; userOk = false;
    }

    public void clearNickname() {
        if (userFieldLogin != null) {
            userFieldLogin.text = string.Empty;
            userFieldLogin.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f);
        }
        if (emailFieldLogin != null) {
            emailFieldLogin.GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }
        if (imgSelected1 != null) {
            imgSelected1.gameObject.SetActive(false);
            
        }
        if (imgSelected2 != null) {
            imgSelected2.gameObject.SetActive(true);
        }

        emailOk = false; userOk = false;
    }

    /// <summary>
    /// A valid email sends PlayFab's recovery email, and onEmailSent or onEmailWrong then sets the
    /// message; an invalid one leaves the validator's message shown.
    /// </summary>
    public void toForgotPass() {
        validateEmail(emailFieldForgot.text);
        if (emailOk) {
            var request = new SendAccountRecoveryEmailRequest {
                Email = emailFieldForgot.text,
                TitleId = PlayFabId
            };
            PlayFabClientAPI.SendAccountRecoveryEmail(request, onEmailSent, onEmailWrong);
            if (errorTXT != null) {
                errorTXT.text = string.Empty;
            }
        }
    }

    void onEmailSent(SendAccountRecoveryEmailResult result) {
        Debug.Log(result.ToString());
        if (errorTXT != null) {
            errorTXT.text = "Email sent (check your inbox)";
        }
    }

    /// <summary>
    /// Any failure is shown as account not found.
    /// </summary>
    void onEmailWrong(PlayFabError error) {
        Debug.Log("Got an error: " + error.Error);
        if (errorTXT != null) {
            errorTXT.text = accountNotFound;
        }
    }

    /// <summary>
    /// Starts the timeout watcher by name so StopCoroutine("checkConnection") can end it; the
    /// counter and flag reset first, so a success left from an earlier login is not reported.
    /// </summary>
    public void doCheckConnection() {
        connectionTime = 0f;
        connectionOk = false;
        StartCoroutine("checkConnection", "cc");
    }

    /// <summary>
    /// Checks once a second: when connectionOk turns true it sends the login analytics event naming
    /// Facebook, nickname or email; after connectionDelay checks without success (50, about 50
    /// seconds) it shows the reconnect message.
    /// </summary>
    IEnumerator checkConnection() {
        for(;;) {
            if (connectionOk) {
                Debug.Log("** Login Ok **");
                string uId = playerID;
                string typeMethod = String.Empty;
                if (loginFromFacebook) {
                    typeMethod = "LOGIN - by Facebook completed";
                } else if (!loginByEmail) {
                    typeMethod = "LOGIN - by Nickname completed";
                } else {
                    typeMethod = "LOGIN - by Email completed";
                }
                CustomEvents.AN_UserParamEvent(typeMethod, uId);
                yield break;
            }
            if (connectionTime >= connectionDelay) {
                Debug.Log("* Login Error (time out)");
                reconnectMessage();
                yield break;
            }
            yield return new WaitForSeconds(1f);
            connectionTime++;
        }
    }

    /// <summary>
    /// Resets GameVariables and reloads the "SceneIntro" scene.
    /// </summary>
    public void restartApp() {
        GameVariables.resetGlobalVariables();
        SceneManager.LoadScene("SceneIntro");
    }

    /// <summary>
    /// Shows a connection message, hides the spinner, shows the reconnect button and closes the
    /// login, account, create and forgot panels.
    /// </summary>
    private void reconnectMessage() {
        errorLabel = "check your connection and try again...";
        if (errorTXT != null) {
            errorTXT.text = errorLabel;
        }
        connectingMsg(false);
        if (btnReconnect != null) {
            btnReconnect.SetActive(true);
        }
        if (acpanels_script != null) {
            acpanels_script.loginPanel.SetActive(false);
        }
        if (acpanels_script != null) {
            acpanels_script.ixrarioPanel.SetActive(false);
        }
        if (acpanels_script != null) {
            acpanels_script.createPanel.SetActive(false);
        }
        if (acpanels_script != null) {
            acpanels_script.forgotPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the platform's store page on Android or iOS, then calls Application.Quit on every
    /// platform.
    /// </summary>
    public void toAppStore() {
        if (Application.platform == RuntimePlatform.Android) {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID");
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            Application.OpenURL("https://itunes.apple.com/us/app/finger-toons/idYOUR_IOS_APP_ID?l=es&ls=1&mt=8");
        }
        Application.Quit();
    }

    /// <summary>
    /// Writes the old-layout values as the combined RecordEvent and OpponentDefeated JSON keys, in
    /// the same key format a new account is seeded with. On success keyDeleteLoop removes the old
    /// keys when any were queued; on failure the game starts without deleting them.
    /// </summary>
    private void playfabMigration() {
        Dictionary<string, string> userData1 = new Dictionary<string, string>();
        if (recordToMig != null) {
            Dictionary<string, string> recordEvent = new Dictionary<string, string>();
            for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                recordEvent.Add("recordEvent" + i, recordToMig[i - 1]);
                recordEvent.Add("recordEvent" + i + "char", recordCharToMig[i - 1]);
            }
            string recordJSON = Facebook.MiniJSON.Json.Serialize(recordEvent);
            userData1.Add("RecordEvent", recordJSON);
        }

        if (oppDefeatToMig != null) {
            // inc2 walks oppDefeatToMig in the same event-then-opponent order
            // OnGetPlayerCombinedInfoResult filled it.
            int inc2 = 0;
            Dictionary<string, string> oppDefd = new Dictionary<string, string>();
            for (int i = 1; i <= GameVariables.totalEventsKey; i++) {
                for (int j = 1; j <= 4; j++) {
                    oppDefd.Add("opp" + j + "event" + i, oppDefeatToMig[inc2]);
                    inc2++;
                }
            }
            string oppdJSON = Facebook.MiniJSON.Json.Serialize(oppDefd);
            userData1.Add("OpponentDefeated", oppdJSON);
        }

        if (userData1.Count > 0) {
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest() {
                Data = userData1,
                Permission = UserDataPermission.Public
            },
            result => {
                Debug.Log("|> ***  MIGRACION de datos de PlayFab OK  *** <|");
                if (keyAchievToDel.Count > 0 || keyOppDef1ToDel.Count > 0 || keyOppDef2ToDel.Count > 0 || keyRecordsToDel.Count > 0) {
                    StartCoroutine("keyDeleteLoop");
                } 
            },
            error => {
                Debug.Log("Got error Migrating user data");
                Debug.Log(error.ErrorDetails);
                startGame();
            });
        } else {
            startGame();
        }
    }

    /// <summary>
    /// Once a second, when no delete is in flight, sends the next non-empty list in the order
    /// achievements, first ten opponent keys, remaining opponent keys, records, and clears it. When
    /// all lists are empty it removes the hard currency through cleanHardCurrency if the balance is
    /// positive, or else starts the game.
    /// </summary>
    IEnumerator keyDeleteLoop() {
        deletingKeys = false;
        while (true) {
            yield return new WaitForSeconds(1f);
            if (!deletingKeys) {
                if (keyAchievToDel.Count > 0) {
                    Debug.Log("- Borrando " + keyAchievToDel.Count + " Keys viejas en PlayFab (Achiev) -");
                    deletingKeys = true;
                    deleteOldKeys(keyAchievToDel);
                    keyAchievToDel.Clear();
                } else if (keyOppDef1ToDel.Count > 0) {
                    Debug.Log("- Borrando " + keyOppDef1ToDel.Count + " Keys viejas en PlayFab (OppDefeated) -");
                    deletingKeys = true;
                    deleteOldKeys(keyOppDef1ToDel);
                    keyOppDef1ToDel.Clear();
                } else if (keyOppDef2ToDel.Count > 0) {
                    Debug.Log("- Borrando " + keyOppDef2ToDel.Count + " Keys viejas en PlayFab (OppDefeated) -");
                    deletingKeys = true;
                    deleteOldKeys(keyOppDef2ToDel);
                    keyOppDef2ToDel.Clear();
                } else if (keyRecordsToDel.Count > 0) {
                    Debug.Log("- Borrando " + keyRecordsToDel.Count + " Keys viejas en PlayFab (Records) -");
                    deletingKeys = true;
                    deleteOldKeys(keyRecordsToDel);
                    keyRecordsToDel.Clear();
                }
            }
            if (keyAchievToDel.Count == 0 && keyOppDef1ToDel.Count == 0 && 
                keyOppDef2ToDel.Count == 0 && keyRecordsToDel.Count == 0) {
                if (int.Parse(GameVariables.hardCurrencyKey) > 0) {
                    cleanHardCurrency();
                } else {
                    startGame();
                }
                yield break;
            }
        }
    }

    /// <summary>
    /// The count is read at call time for the success log; either outcome clears deletingKeys so
    /// keyDeleteLoop can send the next list.
    /// </summary>
    private void deleteOldKeys(List<string> currList) {
        int totalKey = currList.Count;
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest() {
            KeysToRemove = currList
        },
        result => {
            Debug.Log("** " + totalKey + " KEYS viejas BORRADAS en PlayFab **");
            deletingKeys = false;
        },
        error => {
            Debug.Log("Got error deleting user data");
            Debug.Log(error.ErrorDetails);
            deletingKeys = false;
        });
    }

    /// <summary>
    /// Subtracts the whole hard-currency balance held in GameVariables; on success the stored value
    /// and the text become "0". The game starts whether or not the subtraction succeeds.
    /// </summary>
    private void cleanHardCurrency() {
        PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { 
            VirtualCurrency = "HC", 
            Amount = int.Parse(GameVariables.hardCurrencyKey)
        }, result => {
            Debug.Log("- Hard Currency Cleaned Successfully");
            GameVariables.hardCurrencyKey = "0";
            if (userHardTXT != null) {
                userHardTXT.text = "0";
            }
            startGame();
        },
        error => {
            Debug.Log("- Got error Subtracting HC");
            Debug.Log(error.ErrorDetails);
            startGame();
        });
    }
}
