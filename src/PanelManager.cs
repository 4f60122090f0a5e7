/*
 * Runs a menu built from Animator-driven panels. OpenPanel shows one panel, sets its "Open" bool
 * and closes the previous panel through CloseCurrent. A coroutine then deactivates the old panel
 * once it reaches its Closed state, and UI selection is restored. Opening a panel also updates the
 * login button labels, shows or hides the 3D characters, records PlayerPrefs flags and sends
 * analytics events, all based on the Animator's name. callScene turns a button string into a scene
 * load: a direct load, a multiplayer lobby, or a campaign match that must first pass an
 * opponent-defeated check.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PanelManager : MonoBehaviour
{
	/// <summary>
	/// Opened on every enable and again by toAccountPanel; when null, OnEnable opens nothing.
	/// </summary>
	public Animator	initiallyOpen;
	public Animator playSubmenuOpen;
	
	/// <summary>
	/// Hash of the "Open" Animator parameter; every SetBool and GetBool call in this class uses it.
	/// </summary>
	private int					m_OpenParameterId;
	/// <summary>
	/// The panel currently open, or null; OpenPanel returns early when asked to open this same
	/// panel again.
	/// </summary>
	private Animator			m_Open;
	/// <summary>
	/// Selection to restore when the current panel closes, captured from the button that opened it.
	/// </summary>
	private GameObject			m_PreviouslySelected;

	const string				k_OpenTransitionName = "Open";
	const string				k_ClosedStateName = "Closed";

	private AdsManager			admgr_script;

	public GameObject			characters3D;

	private AsyncOperation		async;
	/// <summary>
	/// Set once a campaign load starts, so later campaign requests in callScene are ignored; lobby
	/// and direct loads are not affected.
	/// </summary>
	private bool				callingScene;


	[Header("[ UI ]")]
    [Space(2)]
    public RectTransform accountCanvas;

    public RectTransform btnFacebook;
    public RectTransform btnFingerway;
    public RectTransform btnGuest;

	public Button freeCoindBtn;
	public Text freeCoinsTXT;

    public GameObject loadingPanel1;

	public ParticleSystem coinParticles;
	public GameObject[] coinEffects;

	public RectTransform registerPanel;

	void Awake()
	{
		if (loadingPanel1 != null)
			loadingPanel1.SetActive(false);

		if (coinParticles != null)
			coinParticles.gameObject.SetActive(false);

		if(registerPanel != null)
			registerPanel.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start ()
	{
		// The ads manager is found by object name; without it the free-coins button is left as
		// configured.
		GameObject unityAdsGO = GameObject.Find ("_UnityAds");

		if (unityAdsGO != null)
			admgr_script = unityAdsGO.GetComponent<AdsManager> ();

		if (freeCoindBtn != null && admgr_script != null)
		{
			// Clearing first leaves showingAd as the button's only listener.
			freeCoindBtn.onClick.RemoveAllListeners ();
			freeCoindBtn.onClick.AddListener (() => showingAd ());
		}

		callingScene = false;


		if (freeCoinsTXT != null)
			freeCoinsTXT.text = "+" + Ixrario.PlayerPrefs.GetIntACT ("videoReward").ToString();
	}

    public void OnEnable()
    {
        // Computed here, before OpenPanel runs, because OpenPanel and CloseCurrent need the id.
        m_OpenParameterId = Animator.StringToHash( k_OpenTransitionName );

		if (initiallyOpen == null)
			return;
		
		OpenPanel(initiallyOpen);
    }

	void showingAd() 
	{
		// The particles are hidden before the ad so that a later emitCoinParticles call starts
		// from an inactive object.
		if (coinParticles != null)
			coinParticles.gameObject.SetActive(false);

		admgr_script.ShowAd (string.Empty, this);
		CustomEvents.AN_UserParamEvent ("FREE COINS BUTTON - User trying to see an Ad", GameVariables.playerIdKey);
	}

	public void emitCoinParticles()
	{
		if (coinParticles != null) {
			coinParticles.gameObject.SetActive(true);
			// Emits a single particle on each call.
			coinParticles.Emit (1);
		}
	}

	public void OpenPanel (Animator anim)
	{
		if(m_Open == anim)
			return;

		// Guests cannot open panels whose lowercased names contain stats, event3, event4, event5
		// or friend; the register panel appears instead and the current panel stays open.
		if (PlayerPrefs.GetInt ("guestLogin") == 1 && 
		   (anim.name.ToLower ().Contains ("stats") || anim.name.ToLower ().Contains ("event3") ||
		anim.name.ToLower ().Contains ("event4") || anim.name.ToLower ().Contains ("event5") ||
		anim.name.ToLower ().Contains ("friend")))
		{
			if (this.registerPanel != null) {
				this.registerPanel.gameObject.SetActive (true);
				registerPanel rgstrPnl = this.registerPanel.GetComponentInChildren<registerPanel> ();
				if(rgstrPnl != null)
					rgstrPnl.setGUI("ixrario");
			}
			return;
		}

		// Read before anything changes the selection: it is the button that triggered this call,
		// and it becomes the selection to restore later.
		GameObject currentSelected = EventSystem.current.currentSelectedGameObject;

		if(anim.name.ToLower().Contains("iap"))
		{
            // The IAP panel's tab comes from the triggering button's parent: a parent name
            // containing "gem" sets showGemsPanel to 1, and any other name sets it to 0.
            if (currentSelected.transform.parent.name.ToLower().Contains("gem"))
            {
                //show gems
                PlayerPrefs.SetInt("showGemsPanel", 1);
            }
            else
            {
                //show coins
                PlayerPrefs.SetInt("showGemsPanel", 0);
            }
        }

		// Activated and moved to last sibling so it draws on top while the old panel animates out.
		anim.gameObject.SetActive(true);
        anim.transform.SetAsLastSibling();

		// CloseCurrent restores the old selection; the new panel's first selectable replaces it
		// below.
		CloseCurrent();

		// Stored after CloseCurrent, because CloseCurrent still needs the previous value.
		m_PreviouslySelected = currentSelected;
		
		m_Open = anim;
		m_Open.SetBool(m_OpenParameterId, true);

		// Null when the panel has no active, interactable selectable, which clears the selection.
		GameObject goSelected = FindFirstEnabledSelectable (anim.gameObject);
		
		SetSelected(goSelected);

        //for the Register Name on ACCOUNT PANEL
        if (btnFacebook != null)
        {
            // Each login label changes only when its key exists: 0 gives "Login", any other value
            // gives "Logout".
            Text tx = btnFacebook.GetComponentInChildren<Text>();

            if (PlayerPrefs.HasKey("facebookLogin") && tx != null)
            {
                if (PlayerPrefs.GetInt("facebookLogin") == 0)
                {
                    tx.text = "Login";
                }
                else
                {
                    tx.text = "Logout";
                }
            }
        }

        if (btnFingerway != null)
        {
            Text tx = btnFingerway.GetComponentInChildren<Text>();

            if (PlayerPrefs.HasKey("ixrarioLogin") && tx != null)
            {
                if (PlayerPrefs.GetInt("ixrarioLogin") == 0)
                {
                    tx.text = "Login";
                }
                else
                {
                    tx.text = "Logout";
                }
            }
        }

        if (btnGuest != null)
        {
            Text tx = btnGuest.GetComponentInChildren<Text>();

            if (PlayerPrefs.HasKey("guestLogin") && tx != null)
            {
                if (PlayerPrefs.GetInt("guestLogin") == 0)
                {
                    tx.text = "Login";
                }
                else
                {
                    tx.text = "Logout";
                }
            }
        }


        // Characters are hidden for these panels and shown for mainmenu; other panels leave them
        // as they are.
        if (anim.name.ToLower().Contains("eventsmenu") || anim.name.ToLower().Contains("setting") ||
			anim.name.ToLower().Contains("iap") || anim.name.ToLower().Contains("stats"))
		{
			if (characters3D != null)
				characters3D.SetActive(false);
		}

		if (anim.name.ToLower().Contains("mainmenu"))
		{
			if (characters3D != null)
				characters3D.SetActive(true);
		}


		// CUSTOM EVENTS ANALYTICS  -- User select comes into MODE&CHAR SUBMENU
		if (anim.name.ToLower () == "eventsmenu" && currentSelected.name.ToLower() != "buttonback") {
			// Entering the events menu counts as a campaign entry only when it was not reached
			// through a button named buttonback.
			CustomEvents.AN_UserParamEvent ("CAMPAIGN - User enter", GameVariables.playerIdKey);
		} else
		if (anim.name.ToLower ().Contains ("event") && anim.name.ToLower () != "eventsmenu") {			
			// The first six upper-cased letters name the event, so a panel named "Event3Panel"
			// logs "CAMPAIGN EVENT3 - User enter".
			string customEvent = "CAMPAIGN " + anim.name.ToUpper ().Substring(0, 6) + " - User enter";
			CustomEvents.AN_UserParamEvent (customEvent, GameVariables.playerIdKey);
		}


        
        // Any panel whose name contains "play" sets toPlaySubmenu to true, and every other panel
        // clears it.
        if (anim.name.ToLower().Contains("play"))
        {
            Ixrario.PlayerPrefs.SetBoolACT("toPlaySubmenu", true);
        }
        else
        {
            Ixrario.PlayerPrefs.SetBoolACT("toPlaySubmenu", false);
        }



        if (anim.name.ToLower().Contains("news"))
        {
            // Records the UTC time as a string each time a news panel opens.
            PlayerPrefs.SetString("lastNewsReaded", DateTime.UtcNow.ToString());
            PlayerPrefs.Save();
        }
	}

	/// <summary>
	/// Returns the first active, interactable Selectable in hierarchy order, searching inactive
	/// children too, or null if there is none.
	/// </summary>
	static GameObject FindFirstEnabledSelectable (GameObject gameObject)
	{
		GameObject go = null;
		var selectables = gameObject.GetComponentsInChildren<Selectable> (true);

		foreach (var selectable in selectables)
		{
			if (selectable.IsActive () && selectable.IsInteractable ())
			{
				go = selectable.gameObject;
				break;
			}
		}
	
		return go;
	}

	public void CloseCurrent()
	{
		if (m_Open == null)
			return;
		
		m_Open.SetBool(m_OpenParameterId, false);

		SetSelected(m_PreviouslySelected);
		StartCoroutine(DisablePanelDeleyed(m_Open));

		m_Open = null;
	}

	/// <summary>
	/// Polls each frame until layer 0 rests in the Closed state outside a transition. If the Open
	/// bool is set again meanwhile, the panel was reopened, so the loop ends without deactivating
	/// it.
	/// </summary>
	IEnumerator DisablePanelDeleyed(Animator anim)
	{
		bool closedStateReached = false;
		bool wantToClose = true;

		while (!closedStateReached && wantToClose)
		{
			if (!anim.IsInTransition(0))
				closedStateReached = anim.GetCurrentAnimatorStateInfo(0).IsName(k_ClosedStateName);

			wantToClose = !anim.GetBool(m_OpenParameterId);

			yield return new WaitForEndOfFrame();
		}

		if (wantToClose)
			anim.gameObject.SetActive(false);
	}

	private void SetSelected(GameObject go)
	{
		EventSystem.current.SetSelectedGameObject(go);
	}

    public void callScene(string discipAndOpp)
    {
		// Both mode flags are cleared first so that only the lobby branch can turn them on.
		Ixrario.PlayerPrefs.SetBoolACT ("isMultiplayerMode", false);
		Ixrario.PlayerPrefs.SetBoolACT ("isLanMode", false);

        // Strings containing mainmenu, character or training load the scene of exactly that name.
        if (discipAndOpp.ToLower().Contains("mainmenu"))
        {
            SceneManager.LoadScene(discipAndOpp);
            return;
        }

        if (discipAndOpp.ToLower().Contains("character"))
        {
            SceneManager.LoadScene(discipAndOpp);
            return;
        }

        if (discipAndOpp.ToLower().Contains("training"))
        {
            SceneManager.LoadScene(discipAndOpp);
            return;
        }

		if (discipAndOpp.ToLower().Contains("lobby")) {
			// Guests cannot enter pseudo lobbies; the register panel is shown instead.
			if (PlayerPrefs.GetInt ("guestLogin") == 1 && discipAndOpp.ToLower().Contains("pseudo")) {
				if (this.registerPanel != null) {
					this.registerPanel.gameObject.SetActive (true);
					registerPanel rgstrPnl = this.registerPanel.GetComponentInChildren<registerPanel> ();
					if(rgstrPnl != null)
						rgstrPnl.setGUI("ixrario");
				}
				return;
			}

			if (discipAndOpp.ToLower().Contains("pseudo"))
            {
                // The final character is taken as the event id and stripped, so "LobbyPseudo2"
                // stores "2" and loads "LobbyPseudo".
                Ixrario.PlayerPrefs.SetStringACT("multipEventId", discipAndOpp.Substring(discipAndOpp.Length - 1, 1));
                discipAndOpp = discipAndOpp.Substring(0, discipAndOpp.Length - 1);
            }

			Ixrario.PlayerPrefs.SetBoolACT("isMultiplayerMode", true);

			if (discipAndOpp.ToLower().Contains ("lan"))
				Ixrario.PlayerPrefs.SetBoolACT ("isLanMode", true);

			SceneManager.LoadScene(discipAndOpp);

            // The analytics event is still sent because LoadScene finishes on the next frame, not
            // immediately.
            if (discipAndOpp.ToLower().Contains("lan"))
            {
                CustomEvents.AN_UserParamEvent("LAN - User enter", GameVariables.playerIdKey);
            }
            else
            {
                CustomEvents.AN_UserParamEvent("MULTIPLAYER - User enter", GameVariables.playerIdKey);
            }

			return;
		}

		if (callingScene)
			return;

		// Campaign strings are "scene,opponent"; for example, "Event2,pinky" gives scene "Event2"
		// and opponent "pinky".
		string[] sceneOpp = discipAndOpp.Split (","[0]);

		string		scene = sceneOpp[0].ToString();
		string     oppoName = sceneOpp [1].ToString ();


		Ixrario.PlayerPrefs.SetStringACT ("currentOpponent", oppoName);

		// The stored sequence is replaced for events 2 to 5. Index 0 is empty, so opponent
		// positions start at 1.
		string[] sequenceArray = Ixrario.PlayerPrefs.GetStringArrayACT ("opponentSequence", ",");

		if (scene.ToLower ().Contains ("event2")) {
			sequenceArray = new string[] {"","thumby", "pinky", "toe", "yubi"};
		}

		if (scene.ToLower ().Contains ("event3") || scene.ToLower ().Contains ("event5")) {
			sequenceArray = new string[] {"","thumby", "yubi", "toe", "pinky"};
		}

		if (scene.ToLower ().Contains ("event4")) {
			sequenceArray = new string[] {"","toe", "thumby", "yubi", "pinky"};
		}

		// currOppID becomes the matching index; with no match, the previously stored value stays.
		for (int i = 0; i < sequenceArray.Length; i++) {
			if (oppoName == sequenceArray [i]) {
				Ixrario.PlayerPrefs.SetIntACT ("currOppID", i);
				break;
			}
		}

		string oppDefeated = string.Empty;

		// Opponent 1 needs no check. For a non-guest, event 2 with currOppID 3 gives 4*2 - (4-3) -
		// 1 = 6, which reads oppDefeated[5].
		if (Ixrario.PlayerPrefs.GetIntACT ("currOppID") != 1) {
			if (PlayerPrefs.GetInt ("guestLogin") == 0) {
				int oppIndex = 4 * int.Parse (scene.Substring (5, 1)) - 
							(4 - Ixrario.PlayerPrefs.GetIntACT ("currOppID")) - 1;

				oppDefeated = GameVariables.oppDefeated [oppIndex - 1];
			}

			if (PlayerPrefs.GetInt ("guestLogin") == 1) {
				// Guests look up event1 in the saved data at currOppID - 2; every other event
				// gives "0", which stops the load.
				if (scene.ToLower ().Contains ("event1"))
					oppDefeated = DBmanager.savedData.opponentDefeated [Ixrario.PlayerPrefs.GetIntACT ("currOppID") - 2];
				else
					oppDefeated = "0";
			}
		}


		// The load proceeds only when no check applied (empty) or the flag is "1"; any other value
		// does nothing.
		if (oppDefeated == string.Empty || oppDefeated == "1") {
			callingScene = true;

			Ixrario.PlayerPrefs.SetBoolACT("toPlaySubmenu", true);
			// Loads "Scene" plus the scene string, for example "SceneEvent2", and stores its sixth
			// character ("2") as lastEvent.
			StartCoroutine (this.loading ("Scene" + scene));

			PlayerPrefs.SetString ("lastEvent", scene.Substring (5, 1));

			//CUSTOM EVENT ANALYTICS --  Player against opponent X
			string customEvent = "CAMPAIGN " + scene.ToUpper().Substring(0, 6) + " - Player against Opp" + 
									Ixrario.PlayerPrefs.GetIntACT ("currOppID");

			CustomEvents.AN_OppParamEvent (customEvent, GameVariables.playerIdKey, oppoName.ToUpper ());
			CustomEvents.AN_EventALevel (customEvent);
		} 
	}

	IEnumerator loading(string LevelName)
	{
		// Waits half a second before showing the loading panel and starting the asynchronous load.
		yield return new WaitForSeconds(0.5f);

		if (loadingPanel1 != null)
			loadingPanel1.SetActive (true);

		async = Application.LoadLevelAsync (LevelName);
		async.allowSceneActivation = true;
		yield return async;
	}


	public void toAccountPanel()
    {
        if (accountCanvas != null)
        {
			// A selected button whose name contains "facebook" opens the FB login variant; all
			// other buttons open the default one.
			string selectedName = EventSystem.current.currentSelectedGameObject.name;
			AccountPanels pnls = accountCanvas.GetComponentInChildren<AccountPanels>(true);
			if (pnls != null) {
				if (selectedName.ToLower().Contains("facebook"))
					pnls.openLoginPanel ("FB");
				else
					pnls.openLoginPanel (string.Empty);
			}

            accountCanvas.gameObject.SetActive(true);
            // Has no effect when initiallyOpen is already the open panel.
            OpenPanel(initiallyOpen);
        }
    }

	public void newsButton()
	{
		// Only records an analytics event; opening the panel happens elsewhere.
		CustomEvents.AN_UserParamEvent ("NEWS BUTTON - User trying to see the News", GameVariables.playerIdKey);
	}
}
