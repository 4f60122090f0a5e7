/*
 * Drives the in-race and end-of-race screens for the campaign and multiplayer track scenes. Start
 * hides the podium and register panel and stores the lowercased scene name, then one second later
 * dlyToStart finds the scene objects and resets the labels and buttons. During a race, button
 * callbacks feed taps through getTouches, while a half-second loop clears the tap counter that
 * Update reads. When the race ends, eventTransition fills either the high-jump panel or the common
 * results panel from stored preferences. The button handlers then move on to the next opponent,
 * the podium, the next event, a retry or the main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Ixrario;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Prototype.NetworkLobby;
using Facebook.Unity;
using PlayerPrefs = Ixrario.PlayerPrefs;

/// <summary>
/// Opponent, attempt, score and mode data move between scenes through preferences rather than
/// fields, because every exit path reloads or changes the scene. Keys read with
/// UnityEngine.PlayerPrefs directly go through Unity's API; all others go through the aliased
/// wrapper.
/// </summary>
public class GUIManagerCampaign : MonoBehaviour 
{
	/// <summary>
	/// Read by getTouches and Update; nothing in this class assigns it, so both depend on it being
	/// set before they use it.
	/// </summary>
	private PlayerController _pc;
	/// <summary>
	/// Set in dlyToStart from the tagged player; FixedUpdate reads its sinking and turning flags to
	/// toggle the pause button.
	/// </summary>
	private PlayerControllerSwimming _pcSW;
	/// <summary>
	/// Campaign and multiplayer managers come from the same "GameManager" object, so either one can
	/// be null depending on which components it carries.
	/// </summary>
	private GameManagerCampaign _gm;
	private GameManagerMultiplayer _gmMultip;
    /// <summary>
    /// Used only by skipButton to cut the camera intro short.
    /// </summary>
    private CameraControllerCampaign camctrl_script;

    /// <summary>
    /// Used by the "skipReplay" action to stop a replay in progress.
    /// </summary>
    [HideInInspector]
    private Recorder _rc;
	/// <summary>
	/// Lowercased active scene name, set in Start. It is matched against "event1" to "event5"
	/// throughout; dlyToStart runs a second later and relies on it already being set.
	/// </summary>
	private string eventName = string.Empty;

	//
	public GameObject help100;
	/// <summary>
	/// Help overlays for the event1 and event2 scenes, shown for four seconds by showHelp.
	/// </summary>
	public GameObject help110;
	public RectTransform instructionGUI;
	public RectTransform transitionGUI;
	public RectTransform transitionHeightGUI;
	public RectTransform btnHome;
	public RectTransform btnSkip;
	public RectTransform btnPause;
	public RectTransform panelPause;

    //--Podium
    [Space(2)]
    [Header("[ PODIUM ]")]
    public GameObject podium;
    /// <summary>
    /// Podium, its camera and its panel stay hidden until buttonNext takes the skip path.
    /// </summary>
    public GameObject podiumCamera;
    public GameObject podiumPanel;

    //
    public Image[] marks;
	/// <summary>
	/// Taps in the current half-second window: getTouches raises it, touchDetect clears it every
	/// 0.5 s, and Update decelerates the runner while it is zero.
	/// </summary>
	[HideInInspector]
	public int touches;
	/// <summary>
	/// Local running total of "run" taps, shown only when no GUIPlayerCampaign exists to supply its
	/// own total.
	/// </summary>
	private int touchesTotal;
	/// <summary>
	/// When set and the "noAds" flag is off, retry, next and home show an ad before loading the
	/// next scene.
	/// </summary>
	[HideInInspector]
	public bool showAd;
	private GameObject adsGO;
	private AdsManager admgr_script;
    public Image iconSfx;

    //--MESSAGES
    [Space(2)]
    [Header("[ MESSAGES ]")]
    public Text msgTrophy;
    public Text msgSoft;
    public Text msgHard;
    public Text msgLevel;
    public Text msgAchiev;
    public GameObject msgMedal;

    //--TRANSITION
    [Space(2)]
    [Header("[ TRANSITION ]")]
    public RectTransform panelBack;
    public RectTransform btnNext;
	public RectTransform btnNextCommon;
	public RectTransform btnNextEvent;
	public RectTransform btnRetryCommon;
	public RectTransform btnHomeCommon;
	public RectTransform topBar;
	public GameObject btnFacebookShare;
	public Text heightTXT;
	public Text timeDigitTXT;
	public Text namePlayerTXT;
	public Text nameOppTXT;
	public Text timeOppTXT;
	public Text touchesTotalTXT;
	public Image oppImage;

    //--REGISTER PANEL
    public RectTransform registerPanel;


    // Use this for initialization
    void Start () 
	{
		//--UI functions
		Invoke ("dlyToStart", 1f);

        //--CHARACTER STORE PODIUM
        if (podium != null) { podium.SetActive (false); }
        if (podiumCamera != null) { podiumCamera.SetActive (false); }
        if (podiumPanel != null) { podiumPanel.SetActive (false); }

        //
        if (registerPanel != null) { registerPanel.gameObject.SetActive(false); }
        // Lowercased once here, so every Contains check on eventName must use lowercase text such
        // as "event4".
        eventName = SceneManager.GetActiveScene ().name.ToLower ();
	}

	/// <summary>
	/// Runs one second after Start through Invoke, so references here are null during that first
	/// second; every later use checks for null first.
	/// </summary>
	private void dlyToStart()
	{
		//--Find GameManager
		GameObject _gmGO = GameObject.Find ("GameManager");
		if(_gmGO != null)
		{
			_gm = _gmGO.GetComponent<GameManagerCampaign>();
			//
			_gmMultip = _gmGO.GetComponent<GameManagerMultiplayer>();
		}

		//--Find Player
		GameObject _pcGO = GameObject.FindGameObjectWithTag ("Player");
		if(_pcGO != null)
		{
			//--Swimming
			_pcSW = _pcGO.GetComponent<PlayerControllerSwimming>();
		}

        //--Find Recorder
        GameObject _tmpGO = GameObject.FindGameObjectWithTag("Recorder");
        if (_tmpGO != null) {
            _rc = _tmpGO.GetComponent<Recorder>();
        }

        //--Camera
        _tmpGO = GameObject.FindGameObjectWithTag("MainCamera");
        if (_tmpGO != null) {
            camctrl_script = _tmpGO.GetComponent<CameraControllerCampaign>();
        }

        //--Ads
        adsGO = GameObject.Find("_UnityAds");
        if (adsGO != null) {
            admgr_script = adsGO.GetComponent<AdsManager>();
        }

        //--UI elements
        if (instructionGUI != null) 
		{
			instructionGUI.gameObject.SetActive (false);
		}
		//
		if (transitionGUI != null) 
		{
			transitionGUI.gameObject.SetActive (false);
		}
		//
		if (transitionHeightGUI != null) 
		{
			transitionHeightGUI.gameObject.SetActive (false);
		}
		//
		if (topBar != null) 
		{
			topBar.gameObject.SetActive (false);
		}
		//
		if (btnSkip != null) 
		{
			//--in event 4 skip button is not available for visualization of the replay
			if(!eventName.Contains("event4"))
			{
				//--is not in lan mode
				if(!PlayerPrefs.GetBoolACT("isLanMode")) 
				{
					setSkipButton (true);
				}
			}
		}
		//
		if (help100 != null) 
		{
			help100.SetActive (false);
		}
		if (help110 != null) 
		{
			help110.SetActive (false);
		}
		//--btnHome
		if (btnHome != null) 
		{
			btnHome.gameObject.SetActive (true);
		}

		// Marks start hidden and red; transitionDelay reveals them one per high-jump attempt.
		foreach (Image mark in marks) 
		{
			mark.color = Color.red;
			mark.enabled = false;
		}
        //
        if (heightTXT != null) {
            heightTXT.text = string.Empty;
        }
        //
        if (touchesTotalTXT != null) 
		{
			touchesTotalTXT.text = "0";
		}

		//--if it is not multiplayer
		if (!PlayerPrefs.GetBoolACT ("isMultiplayerMode")) 
		{
			// The help overlay appears only in single player, and only when the stored opponent
			// name contains "thumby".
			string opp = PlayerPrefs.GetStringACT ("currentOpponent");
			if (opp != null && opp.ToLower ().Contains ("thumby")) 
			{
				StartCoroutine (showHelp ());
			}
		}
	}

	/// <summary>
	/// Activates the overlay matching the current event, then hides both overlays after four
	/// seconds.
	/// </summary>
	private IEnumerator showHelp()
	{
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event1")) 
		{
			if (help100 != null) 
			{
				help100.SetActive (true);
			}
		}
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event2")) 
		{
			if (help110 != null) 
			{
				help110.SetActive (true);
			}
		}

		// Hiding both overlays after the wait also covers an overlay that skipButton has already
		// hidden.
		yield return new WaitForSeconds (4f);

		if (help100 != null) 
		{
			help100.SetActive (false);
		}
		if (help110 != null) 
		{
			help110.SetActive (false);
		}
	}

	/// <summary>
	/// Called once the race GUI is ready; it starts the tap-window loop that Update depends on.
	/// </summary>
	public void setGUI()
	{
		//--high jump deactivate the timerTXT for the run time
		if (SceneManager.GetActiveScene ().name.Contains ("High") &&
		   _gm != null) 
		{
			// The match is case-sensitive against the raw scene name, so only scenes whose names
			// contain "High" lose the run timer label.
			_gm.timerTXT.enabled = false;
		}

		StartCoroutine (touchDetect());
	}

	/// <summary>
	/// Endless loop with no exit condition: it clears touches every half second, so touches holds
	/// the taps made since the last reset.
	/// </summary>
	private IEnumerator touchDetect()
	{
		while (true) 
		{
			touches = 0;

			yield return new WaitForSeconds (0.5f);
		}
	}

	/// <summary>
	/// The results panel appears after the delay, while the tap total is written at once. The total
	/// prefers the GUIPlayerCampaign count and falls back to this class's own count.
	/// </summary>
	public void eventTransition(float delay)
	{
		StartCoroutine (transitionDelay(delay));

		if (touchesTotalTXT != null) 
		{
			GUIPlayerCampaign _gpc = FindObjectOfType<GUIPlayerCampaign> ();
			touchesTotalTXT.text = (_gpc != null ? _gpc.touchesTotal : touchesTotal).ToString ();
		}
	}

	/// <summary>
	/// Splits on the scene name: "High Jump" scenes get the attempt marks and height panel, and
	/// every other scene gets the time comparison panel.
	/// </summary>
	private IEnumerator transitionDelay(float delay)
	{
		yield return new WaitForSeconds (delay);

		//--High Jump
		//==========================================
		if (SceneManager.GetActiveScene ().name.Contains ("High Jump")) 
		{
			//--marks
			//--update marks
			if (marks.Length == 3) 
			{
				// The stored attempt was already incremented for this jump, so it is turned into a
				// zero-based index. With a stored value of 2, marks 0 and 1 are shown, and mark 1
				// turns green only if the player won.
				int attempt = PlayerPrefs.GetInt ("attempt") - 1;

				// The loop indexes marks directly, so the stored attempt must stay between 1 and 3
				// here. buttonRetry resets values above 3 back to 1.
				for (int i = 0; i <= attempt; i++) 
				{
					marks [i].enabled = true;
					if (PlayerPrefs.GetBool ("playerWin") && i == attempt) 
					{
						marks [i].color = Color.green;
					} 
					else 
					{
						marks [i].color = Color.red;
					}
				}
			}

			//--heights
			string[] heights = PlayerPrefs.GetStringArray ("heights", ",");
            if (heightTXT != null) { 
                // currentHeight is one-based: a stored "1" shows heights[0]. The label is filled
                // before nextHeight runs, so it shows the height just attempted.
                heightTXT.text = heights[(int.Parse(PlayerPrefs.GetString("currentHeight")) - 1)];
            }

			//--setup the next button
			if (btnNext != null) 
			{
				Text buttonText = btnNext.GetComponentInChildren<Text> (true);
				if (buttonText != null) 
				{
					//--if the attempt was a success
					if (PlayerPrefs.GetBool ("playerWin")) 
					{
						//--set the attempt to zero for the next height
						PlayerPrefs.SetInt ("attempt", 0);

						// Resetting to 0 here, plus the increment below, leaves the stored attempt
						// at 1 for the first jump at the new height.
						buttonText.text = "Next Height";
					}
					else 
					{
						//--if user still has attempts
						if (PlayerPrefs.GetInt ("attempt") < 3) 
						{
							// On a failed jump the button text follows the attempt count before
							// the increment. Stored values 1 and 2 give "Next Attempt"; 3 gives
							// "Retry Height" and becomes 4.
							buttonText.text = "Next Attempt";
						} 
						else 
						{
							buttonText.text = "Retry Height";
						}

						
					}
				}
			}

			//--attempts
			int attemptx = PlayerPrefs.GetInt("attempt") + 1;
			// Each finished jump increments the stored attempt once, after the button text has
			// been chosen from the old value.
			PlayerPrefs.SetInt ("attempt", attemptx);

			//--show transition GUI
			if (transitionHeightGUI != null) 
			{
				transitionHeightGUI.gameObject.SetActive (true);
			}

			//--a cleared height opens the next one
			if (PlayerPrefs.GetBool ("playerWin") && _gm != null) 
			{
				// Runs only after the attempt counter has been reset, so the next height starts at
				// attempt 1.
				_gm.nextHeight ();
			}
		} 
		else 
		{
			// OTHER EVENTS
			//===========================================
			if (PlayerPrefs.GetBoolACT ("isMultiplayerMode")) 
			{
				// In multiplayer both buttons start hidden. Retry is then shown for internet play,
				// or on LAN only for the server.
				btnNextCommon.gameObject.SetActive (false);
				btnRetryCommon.gameObject.SetActive (false);
                

                //--internet
                if (!PlayerPrefs.GetBoolACT("isLanMode")) {
					btnRetryCommon.gameObject.SetActive (true); 
				} 
				//--lan
				else 
				{
					//--server is able to retry
					if (PlayerPrefs.GetBoolACT("iamServer")) 
					{
						btnRetryCommon.gameObject.SetActive (true);
					}
				}

                //
                btnHomeCommon.gameObject.SetActive (true);
				panelBack.gameObject.SetActive (true);
			} 
			else 
			{
				//--setup the next button
				if (btnNextCommon != null) 
				{
                    //--if the attempt was a success
                    if (PlayerPrefs.GetBool("playerWin")) 
					{
						// A single-player win shows the Next button and also schedules buttonNext.
						// The event3 and event5 scenes wait 25 seconds; the others wait 15.
						btnNextCommon.gameObject.SetActive(true);
						if(eventName.Contains("event3") || eventName.Contains("event5"))
						{
							Invoke("buttonNext",25f);
						}
						else
						{
							Invoke("buttonNext", 15f);
						}
					} 
					else 
					{
						// After a loss only the retry and home controls are left in the panel; no
						// Next button is offered.
						btnNextCommon.gameObject.SetActive(false);
					}
				}
			}

			//--time
			float pscoF = UnityEngine.PlayerPrefs.GetFloat ("playerScore");
			string playerSco =	pscoF.ToString ("##.000");
			float otimeF = UnityEngine.PlayerPrefs.GetFloat ("opponentTime");
			string oppoSco = otimeF.ToString ("##.000");

			//--extract the difference between player and opponent
			float dif = float.Parse (playerSco) - float.Parse (oppoSco);
			// When the two displayed times are equal, the opponent's time is raised by 0.023 so
			// the labels never tie. For example, 10.1234 and 10.1231 both show "10.123", so the
			// opponent's label becomes 10.146.
			if (dif == 0) 
			{
				float inf = float.Parse (oppoSco);
				inf += 0.023f;

				// This plain ToString does not keep the three-decimal format used for the other
				// label.
				oppoSco = inf.ToString ();
			}

            //--
            if (timeDigitTXT != null) {
                timeDigitTXT.text = playerSco;
            }
            //--
            if (timeOppTXT != null) 
			{
				// When the formatted opponent time equals this exact string, the label shows dots
				// instead of a number.
				if (oppoSco != "9999.000") 
				{
					timeOppTXT.text = oppoSco;
				} 
				else 
				{
					timeOppTXT.text = "......";
				}
			}

			//--show transition GUI
			if (transitionGUI != null) 
			{
				//--populate labels
				if (!PlayerPrefs.GetBoolACT ("isMultiplayerMode")) 
				{
					//--player name
					if (PlayerPrefs.HasKey ("currentRunnerName") && namePlayerTXT != null) 
					{
						namePlayerTXT.text = PlayerPrefs.GetString ("currentRunnerName");
					}

					//--opponent img
					string opp = PlayerPrefs.GetStringACT ("currentOpponent");
					if (oppImage != null) 
					{
						// The portrait is loaded by a resource path built from the opponent name,
						// so a name "x" needs a sprite at "characters/xImg".
						string imgResource = "characters/" + opp + "Img";
						oppImage.sprite = Resources.Load<Sprite>(imgResource);
					}
					//--opponent name
					if (nameOppTXT != null) 
					{
						nameOppTXT.text = opp.ToUpper ();
					}					
				}
				if (PlayerPrefs.GetBoolACT ("isMultiplayerMode")) 
				{
					//--get array of characters
					string[] chars = PlayerPrefs.GetStringArrayACT ("multiplayerSequence", ",");
					// chars and currChar are read here but not used in this block.
					int currChar = PlayerPrefs.GetIntACT ("recordCharacter");

					//--opponent name
					if (nameOppTXT != null) 
					{
						nameOppTXT.text = PlayerPrefs.GetStringACT ("oppMultipName");
					}
					//--player name
					if (namePlayerTXT != null) 
					{
						// In multiplayer the local name comes from GameVariables rather than from
						// preferences.
						namePlayerTXT.text = GameVariables.playerNameKey;
					}
				}
				//--LAN MODE
				if (PlayerPrefs.GetBoolACT ("isLanMode")) 
				{
					//--opponent name
					if (nameOppTXT != null) 
					{
						// LAN mode is checked after the multiplayer block, so on LAN these names
						// overwrite the ones set there.
						nameOppTXT.text = PlayerPrefs.GetString ("lanPlayerOne");
					}
					//--player name
					if (namePlayerTXT != null) 
					{
						namePlayerTXT.text = PlayerPrefs.GetString ("lanPlayerTwo");
					}
				}


				//--show FB button
				if (FB.IsLoggedIn && PlayerPrefs.GetBool("playerWin")) 
				{
					// The share button appears only when the Facebook SDK reports a logged-in user
					// and the player won.
					if (btnFacebookShare != null) 
					{
						btnFacebookShare.SetActive (true);
					}
				} 
				else 
				{
					if (btnFacebookShare != null) 
					{
						btnFacebookShare.SetActive (false);
					}
				}


				//--
				transitionGUI.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Rewrites the opponent label with the stored opponent time. It skips the tie offset and the
	/// dots substitution that transitionDelay applies.
	/// </summary>
	public void setOppTime()
	{
		//--time
		float otimeF = UnityEngine.PlayerPrefs.GetFloat ("opponentTime");
		string oppoSco = otimeF.ToString ("##.000");

		if (timeOppTXT != null) 
		{
			timeOppTXT.text = oppoSco;
		}
	}

	/// <summary>
	/// Single entry point for the skip button's visibility, so callers do not need their own null
	/// checks.
	/// </summary>
	public void setSkipButton(bool active)
	{
		if (btnSkip != null) 
		{
			btnSkip.gameObject.SetActive (active);
		}
	}

	/// <summary>
	/// Hides the instructions and the timer label of whichever manager matches the current mode.
	/// </summary>
	public void hideControls()
	{
		if (instructionGUI != null) 
		{
			instructionGUI.gameObject.SetActive (false);
		}
		//
		if (!PlayerPrefs.GetBoolACT ("isMultiplayerMode") &&
		    _gm != null && _gm.timerTXT != null) 
		{
			_gm.timerTXT.gameObject.SetActive (false);
		}
		//
		if (PlayerPrefs.GetBoolACT ("isMultiplayerMode") &&
			_gmMultip != null && _gmMultip.timerTXT != null) 
		{
			_gmMultip.timerTXT.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// A gain shows in green with a "+" prefix. A loss shows in red with amount used exactly as
	/// given, so any minus sign must come from the caller.
	/// </summary>
	public void showTrophyMsg(bool more, string amount)
	{
		if (topBar != null) 
		{
			topBar.gameObject.SetActive (true);
		}
		if (msgTrophy != null) 
		{
			// The text changes only when an Animation component is present, but the sound below
			// plays in either case.
			Animation _anim = msgTrophy.GetComponent<Animation>();
			if (_anim != null) 
			{
				if (more) 
				{
					msgTrophy.color = Color.green;
					msgTrophy.text = "+" + amount + " Trophies";
				} 
				else 
				{
					msgTrophy.color = Color.red;
					msgTrophy.text = amount + " Trophies";
				}

				msgTrophy.gameObject.SetActive (true);
				// The parent is activated as well, since the label cannot show while its container
				// is inactive.
				msgTrophy.transform.parent.gameObject.SetActive (true);
				_anim.enabled = true;
				_anim.Play ("MessageAnim");
			}

			//--play sonido
			playSound(msgTrophy.GetComponent<AudioSource>(), 0.5f);
		}
	}

	/// <summary>
	/// Same pattern as the trophy message, using the coin text and the "MessageAnim2" clip.
	/// </summary>
	public void showSoftCurrMsg(string amount)
	{
		if (msgSoft != null) 
		{
			Animation _anim = msgSoft.GetComponent<Animation>();
			if (_anim != null) 
			{
				msgSoft.text = "+" + amount + " Coins";

				msgSoft.gameObject.SetActive (true);
				msgSoft.transform.parent.gameObject.SetActive (true);
				_anim.enabled = true;
				_anim.Play ("MessageAnim2");
			}

			//--play sonido
			playSound(msgSoft.GetComponent<AudioSource>(), 0.5f);
		}
	}

	public void showHardCurrMsg(string amount)
	{
		if (msgHard != null) 
		{
			Animation _anim = msgHard.GetComponent<Animation>();
			if (_anim != null) 
			{
				msgHard.text = "+" + amount + " Gems";

				msgHard.gameObject.SetActive (true);
				msgHard.transform.parent.gameObject.SetActive (true);
				_anim.enabled = true;
				_anim.Play ("MessageAnim");
			}

			//--play sonido
			playSound(msgHard.GetComponent<AudioSource>(), 0.5f);
		}
	}

	public void showLevelMsg(string amount)
	{
		if (msgLevel != null) 
		{
			Animation _anim = msgLevel.GetComponent<Animation>();
			if (_anim != null) 
			{
				msgLevel.text = "Level " + amount + " reached!";

				msgLevel.gameObject.SetActive (true);
				msgLevel.transform.parent.gameObject.SetActive (true);
				_anim.enabled = true;
				_anim.Play ("MessageAnim3");
			}

			//--play sonido
			playSound(msgLevel.GetComponent<AudioSource>(), 0.5f);
		}
	}

	/// <summary>
	/// Only checks that the label exists; the text shown is fixed inside showAchiev.
	/// </summary>
	public void showAchievMsg(string msg)
	{
		if (msgAchiev != null) 
		{
			StartCoroutine (showAchiev ());
		}
	}

	/// <summary>
	/// The one-second wait lets this message start after any messages triggered at the same moment.
	/// </summary>
	private IEnumerator showAchiev()
	{
		// The label is used without a null check after the wait; showAchievMsg checks it only
		// before the coroutine starts.
		yield return new WaitForSeconds (1f);

		Animation _anim = msgAchiev.GetComponent<Animation>();
		if (_anim != null) 
		{
			msgAchiev.text = "Gold Medal !!";

			msgAchiev.gameObject.SetActive (true);
			msgAchiev.transform.parent.gameObject.SetActive (true);
			_anim.enabled = true;
			_anim.Play ("MessageAnimGold");
		}

		//--play sonido
		playSound(msgAchiev.GetComponent<AudioSource>(), 0.5f);
	}

	/// <summary>
	/// Sound is skipped entirely when the stored "sfxOn" value is 0, which setSfxState writes. Any
	/// positive delay plays the sound through a coroutine instead of at once.
	/// </summary>
	private void playSound(AudioSource _as, float delay)
	{
		//--sound effects are off
		if (UnityEngine.PlayerPrefs.GetInt ("sfxOn") == 0) 
		{
			// Returning here also means no coroutine is started, so a sound muted now does not
			// play later if sfxOn is switched back on during the delay.
			return;
		}

		//--has delay
		if (delay > 0) 
		{
			//--play sonido
			StartCoroutine (playSoundDly(_as, delay));
		} 
		else 
		{
			//--play sonido
			if (_as) 
			{
				_as.enabled = true;
				_as.Play ();
			}
		}
	}

	/// <summary>
	/// The AudioSource is checked only after the wait, so a source destroyed in the meantime is
	/// skipped.
	/// </summary>
	private IEnumerator playSoundDly(AudioSource _as, float delay)
	{
		yield return new WaitForSeconds (delay);

		//--play sonido
		if (_as) 
		{
			_as.enabled = true;
			_as.Play ();
		}
	}

	/// <summary>
	/// Entry point for on-screen buttons, which pass the action name as a string; an unknown action
	/// does nothing.
	/// </summary>
	public void getTouches(string action)
	{
		switch (action) 
		{
		case "run":

			// A "run" tap while gameState is still "init" sets the fault flag instead of speeding
			// the runner up.
			if (UnityEngine.PlayerPrefs.GetString ("gameState") == "init") 
			{
				PlayerPrefs.SetBool ("fault", true);	
			}
			else 
			{
				// The half-second counter and the race total both rise, so Update sees taps in
				// this window while the results screen can show the total.
				touches++;  //--update number of clicks per half second
				touchesTotal++; //--update total touches

				_pc.aceleration ();
			}

			break;

		case "jump":

			// Jump taps do not change the touch counters.
			_pc.jumpAnim ();

			break;

		case "home":
			
			SceneManager.LoadScene (GameVariables.sceneMainMenuKey);

			break;

		case "skipReplay":

			// Stopping the replay also hides the skip button so it cannot be pressed twice.
			if(_rc != null)
			{
				_rc.stopReplay();
			}

			if (btnSkip != null) 
			{
				setSkipButton (false);
			}

			break;
		}
	}

	/// <summary>
	/// Time.timeScale is set back to 1 here only when no ad is shown.
	/// </summary>
	public void buttonRetry()
	{
		//--showAd
		if (showAd && !PlayerPrefs.GetBoolACT ("noAds")) 
		{
			if (admgr_script != null) {
				admgr_script.ShowAd(string.Empty, null);
			}
		}
		//--no showAd
		else 
		{
			//--resume timer
			Time.timeScale = 1;
		}

		//--attempts check
		if (PlayerPrefs.GetInt ("attempt") > 3) 
		{
			// A stored attempt above 3 means the high-jump attempts ran out, so the retried height
			// starts again at attempt 1.
			PlayerPrefs.SetInt ("attempt", 1);
		}

		//--is single player
		if (!PlayerPrefs.GetBoolACT ("isMultiplayerMode")) 
		{
			//--reload scene
			SceneManager.LoadScene (SceneManager.GetActiveScene().name);
		}
		//--is multiplayer
		else 
		{
			//--LAN
			if (PlayerPrefs.GetBoolACT ("isLanMode")) 
			{
				// On LAN the server sends everyone back to the lobby instead of reloading the
				// scene.
				LobbyManager.s_Singleton.ServerReturnToLobby ();
			}
			//--INTERNET
			else 
			{
				//--checj is has trophis to extract
				if (PlayerPrefs.GetBool ("lessTrophies")) 
				{
					// Pending trophy losses are applied before leaving for the internet lobby
					// scene.
					extractTrophies ();
				}

				//--reload scene
				SceneManager.LoadScene ("LobbyPseudo");
			}
		}
	}

	/// <summary>
	/// Can be reached both from the button and from the timed Invoke in transitionDelay. It decides
	/// between the podium, when the current opponent ends the event, and loading the next opponent.
	/// </summary>
	public void buttonNext()
	{
        // Name of the stored opponent for this race; it is compared with exact lowercase strings
        // below.
        Debug.Log("- buttonNext -");

        //--get the current opponent
        string opp = PlayerPrefs.GetStringACT ("currentOpponent");

		//--send skip event
		bool evSkip = false;

		//--common skip
		if (eventName.Contains ("event1") &&
		    opp == "toe") 
		{
			evSkip = true;
		}

		// For events 2 to 5, the opponent that triggers the podium is the last entry of that
		// event's opponent array in the else branch.
		if (eventName.Contains ("event2")) 
		{
            //--guess is logging in... ask to signin
            if (UnityEngine.PlayerPrefs.GetInt("guestLogin") == 1) {

                //--show panel with message for guest to sign in
                if (registerPanel != null) { 
                    // For a guest login, event2 stops here with a sign-up prompt and loads no
                    // further opponent.
                    Text regText = registerPanel.GetComponentInChildren<Text>();
                    if (regText != null) {
                        regText.text = "to continue you have to sign up!";
                    }
                    registerPanel.gameObject.SetActive(true);
                }

                // Returning here skips both the podium and the opponent advance, so currOppID is
                // left unchanged.
                return;
            } else {

                //--first level propio de la escena
                if (opp == "yubi") {
                    evSkip = true;
                }
            }
		}
		//
		if (eventName.Contains ("event3") || eventName.Contains ("event5")) 
		{
			// event3 and event5 share both the skip opponent and the opponent order.
			if (opp == "pinky") 
			{
				evSkip = true;
			}
		}
        //
        if (eventName.Contains("event4")) {

            //--eliminate next button
            if (btnNextEvent != null) { btnNextEvent.gameObject.SetActive(false); }

            // In event4 the next-event button is hidden before the skip check.
            if (opp == "pinky") {
                evSkip = true;
            }
        }


        //-- SKIP
        if (evSkip) 
		{
			// Once the podium is up, further calls return here, so the timed Invoke after a click
			// does not spawn a second model.
			if (podium != null && podium.activeSelf) 
			{
				return;
			}

			//--deactivate main camera;
			GameObject _cam = GameObject.FindGameObjectWithTag ("MainCamera");
			if (_cam != null) 
			{
				// The main camera is turned off so that podiumCamera, enabled below, is the active
				// view.
				_cam.SetActive (false);
			}
			//--deactivate transition GUI
			if (transitionGUI != null) 
			{
				transitionGUI.gameObject.SetActive (false);
			}
            //--panel messages
            //
            if (msgAchiev != null) { msgAchiev.gameObject.SetActive(false); }
            if (msgTrophy != null) { msgTrophy.gameObject.SetActive(false); }
            if (msgSoft != null) { msgSoft.gameObject.SetActive(false); }
            if (msgHard != null) { msgHard.gameObject.SetActive(false); }
            if (msgLevel != null) { msgLevel.gameObject.SetActive(false); }
            //--show Medals window
            if (msgMedal != null) { msgMedal.SetActive(true); }

            // The winner sound comes from whichever manager matches the current mode.
            if (!PlayerPrefs.GetBoolACT("isMultiplayerMode")) {
                if (_gm != null) {
                    _gm.winnerSound();
                }
            } else {
                if (_gmMultip != null) {
                    _gmMultip.winnerSound();
                }
            }
            
			//--store model
			int charIndex = int.Parse (GameVariables.currentCharacterKey.Substring (1, 2));
			string[] chars = PlayerPrefs.GetStringArrayACT ("multiplayerSequence", ",");
			string storeModelName = chars [charIndex] + "-store";
			// The podium model is loaded by name with a "-store" suffix from the characters/store
			// resources.
			GameObject _store = Resources.Load ("characters/store/" + storeModelName) as GameObject;
			// The camera, panel and other podium steps run only when the podium object is
			// assigned.
			if (podium != null) 
			{
				//--charge store model
				podium.SetActive (true);
				if (_store != null && _store != null) 
				{
					GameObject _obj = Instantiate (_store);
					_obj.transform.SetParent (podium.transform);
					// The fixed local position, scale and rotation place the model on the podium.
					_obj.transform.localPosition = new Vector3 (33.86f, 0.85f, 18.86f);
					_obj.transform.localScale = new Vector3 (0.75f, 0.75f, 0.75f);
					_obj.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 0f));
				}

				//--camera podium
				if (podiumCamera != null) 
				{
					podiumCamera.SetActive (true);
				}

                //--panel buttons
                if (podiumPanel != null) {
                    podiumPanel.SetActive (true);
				}
				//--pause button
				if (btnPause != null) 
				{
					btnPause.gameObject.SetActive (false);
				}

                //--ALWAYS THE LIGHT ON THE CHARACTER MODEL
                GameObject _light = GameObject.FindGameObjectWithTag ("CharacterLight");
                // The character light is re-aimed so it falls on the podium model.
                if (_light != null) {
                    _light.transform.rotation = Quaternion.Euler(new Vector3(-55f, 40f, 0f));
                }

                //--podium fireworks
                GameObject _fireworks = GameObject.Find("Fireworks");
				if (_fireworks != null) 
				{
					_fireworks.transform.position = new Vector3(376f, 24f, 225f);
				}
				//--deactivate player
				GameObject _runner = GameObject.FindGameObjectWithTag ("Player");
				// Player and opponent are deactivated so only the podium model remains in view.
				if (_runner != null) 
				{
					_runner.SetActive (false);
				}
				//--deactivate opp
				_runner = GameObject.FindGameObjectWithTag ("Opponent");
				if (_runner != null) 
				{
					_runner.SetActive (false);
				}
			}
		} 
		//=NOT SKIP
		else 
		{
			//--event 2
			string[] oppsEvent2 = new string[]{ 
				string.Empty, 
				"thumby",
				"pinky", 
				"toe", 
				"yubi"
			};

			//--event 3
			string[] oppsEvent3 = new string[]{ 
				string.Empty, 
				"thumby",
				"yubi", 
				"toe", 
				"pinky" 
			};

			//--event 4
			string[] oppsEvent4 = new string[]{ 
				string.Empty, 
				"toe",				
				"thumby",
				"yubi", 
				"pinky" 
			};

			//--get opponent sequence
			string[] opps = PlayerPrefs.GetStringArrayACT ("opponentSequence", ",");

			//--check if it is event 2
			if (eventName.Contains ("event2")) 
			{
				// The fixed arrays replace the stored sequence for events 2 to 5, so only other
				// scenes, such as event1, use "opponentSequence".
				opps = oppsEvent2;
			}
			//--both event 3 and 5 are the same
			if (eventName.Contains ("event3") || eventName.Contains("event5")) 
			{
				opps = oppsEvent3;
			}
			//
			if (eventName.Contains ("event4"))
			{
				opps = oppsEvent4;
			}

			//--get the next
			int newOpp = PlayerPrefs.GetIntACT ("currOppID");
			// IDs are one-based, with index 0 left empty in each array. buttonNextEvent starts an
			// event at 1, so in event3 the first advance goes from 1 to 2 and picks "yubi".
			newOpp += 1;

			//--nextOpp set the new opponent
			PlayerPrefs.SetIntACT ("currOppID", newOpp);
			// The incremented ID is stored before this lookup, so the next scene loads with the
			// new opponent already set.
			string nextOpp = opps[newOpp];

			//--set opponent
			PlayerPrefs.SetStringACT ("currentOpponent", nextOpp);

			//--showAd
			if (showAd && !PlayerPrefs.GetBoolACT ("noAds")) 
			{
				if (admgr_script != null) 
				{
					admgr_script.ShowAd (string.Empty, null);
				}
			}

			//--reload scene
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		}
	}

	/// <summary>
	/// Shows an optional ad, restores time, tears down LAN networking, applies pending trophy
	/// losses in multiplayer, then loads the main menu.
	/// </summary>
	public void buttonHome()
	{
		//--showAd
		if (showAd && !PlayerPrefs.GetBoolACT ("noAds")) 
		{
			if (admgr_script != null) 
			{
				admgr_script.ShowAd (string.Empty, null);
			}
		}

		//--resume timer - it is stoped when player see the video for 2nd chance
		Time.timeScale = 1;

		//--LAN
		if (PlayerPrefs.GetBoolACT ("isLanMode")) 
		{
			// Every lobby role is stopped, because this shared code does not check whether this
			// device is host, client or server.
			LobbyManager.s_Singleton.StopMatchMaker ();
			LobbyManager.s_Singleton.StopClient ();
			LobbyManager.s_Singleton.StopHost ();
			LobbyManager.s_Singleton.StopServer ();
		}

		//--checj is has trophis to extract
		if (PlayerPrefs.GetBoolACT ("isMultiplayerMode"))
		{
			// Trophy extraction runs only in multiplayer and only when the "lessTrophies" flag is
			// set.
			if (PlayerPrefs.GetBool ("lessTrophies")) 
			{
				extractTrophies ();
			}
		}

		SceneManager.LoadScene (GameVariables.sceneMainMenuKey);
	}

	/// <summary>
	/// Moves through the events in the order event1, event2, event3, event5, event4, resetting the
	/// opponent to the first entry for the next event.
	/// </summary>
	public void buttonNextEvent()
	{
		//--set the opponent
		PlayerPrefs.SetStringACT("currentOpponent", "thumby");
		// Index 1 holds "thumby" in both the event2 and event3 arrays, so the ID and the name
		// agree when buttonNext advances later.
		PlayerPrefs.SetIntACT("currOppID", 1);
		// Saved before the scene load so the next event reads the new opponent.
		PlayerPrefs.saveACT ();

		//--load next event
		if (eventName.Contains ("event1")) 
		{
			// Each check uses the current scene name and loads the scene for the next event.
			SceneManager.LoadScene ("SceneEvent2Campaign");
		}

		if (eventName.Contains ("event2")) 
		{
			SceneManager.LoadScene ("SceneEvent3Campaign");
		}

		if (eventName.Contains ("event3")) 
		{
			SceneManager.LoadScene ("SceneEvent5Campaign");
		}


		//--event5 go to event 4
		if (eventName.Contains ("event5")) 
		{
			//--set the opponent for event 4 -- TOE
			PlayerPrefs.SetStringACT ("currentOpponent", "toe");
			// event4 starts with "toe", which is index 1 of that event's array, so this overrides
			// the "thumby" set above.
			PlayerPrefs.SetIntACT ("currOppID", 1);
			PlayerPrefs.saveACT ();

			//--load event 4
			SceneManager.LoadScene ("SceneEvent4Campaign");
		}
	}

	/// <summary>
	/// Toggles the stored "sfxOn" value between 1 and 0, tints the icon to match, then sets the
	/// volume of every loaded AudioSource whose name does not contain "music" or "Music".
	/// </summary>
	public void setSfxState()
	{
		//--turn off
		if (UnityEngine.PlayerPrefs.GetInt ("sfxOn") == 1) 
		{
			// The new value is written before the loop, so the loop reads back the state just
			// chosen.
			UnityEngine.PlayerPrefs.SetInt ("sfxOn", 0);
			if (iconSfx != null) 
			{
				iconSfx.color = Color.black;
			}
		} 
		//--turn on
		else 
		{
			UnityEngine.PlayerPrefs.SetInt ("sfxOn", 1);
			if (iconSfx != null) 
			{
				iconSfx.color = Color.white;
			}
		}
		//
		UnityEngine.PlayerPrefs.Save();

		//--mute all sounds
		Object[] _ass = FindObjectsOfType (typeof(AudioSource));
		// Sources created after this call keep their own volume; only playSound checks the stored
		// flag for them.
		if (_ass.Length > 0) 
		{
			foreach (Object obj in _ass) 
			{
				// Volumes are set to exactly 1 or 0, so any custom volume on a sound-effect source
				// is replaced.
				AudioSource _as = (AudioSource)obj;

				//--exlude the background music player
				if (!obj.name.Contains ("music") &&
					!obj.name.Contains ("Music")) 
				{
					if (UnityEngine.PlayerPrefs.GetInt ("sfxOn") == 1) 
					{
						_as.volume = 1f;
					}
					else 
					{
						_as.volume = 0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the skip button and both help overlays, then cuts the camera intro short.
	/// </summary>
	public void skipButton()
	{
		setSkipButton (false);

		//--help off
		if (help100 != null) 
		{
			help100.SetActive (false);
		}
		if (help110 != null) 
		{
			help110.SetActive (false);
		}

		//--skip camera
		if (camctrl_script != null) {
			camctrl_script.skipCameraIntro ();
		}
	}

    /// <summary>
    /// Sends the player to the main menu from the register prompt that buttonNext opens for guests.
    /// </summary>
    public void registerButton() {
        SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
    }

    /// <summary>
    /// Subtracts the stored multiplayer trophy loss from the current trophies, never going below 0,
    /// then works out the level from the threshold list and sends both values through the
    /// transaction component.
    /// </summary>
    private void extractTrophies()
	{
		//--CONTROL CHANGING COINS BETWEEN LEVELS
		//--get value to extract from the user
		//--get user score
		if (_gmMultip != null) 
		{
			MyPlayFabTransac _ptran = _gmMultip.GetComponent <MyPlayFabTransac>();
			if (_ptran != null) 
			{
				//--get the number of trophies in the multiplayer mode
				int tra = int.Parse (GameVariables.trophiesKey);

				// Example: 120 trophies with a stored loss of 50 leaves 70, and a loss of 150
				// leaves 0.
				int extract = PlayerPrefs.GetIntACT ("trophiesXMultip");

				tra -= extract;
				if (tra < 0) 
				{
					tra = 0;
				}
				GameVariables.trophiesKey = tra.ToString ();

				//--EXTRACT THE CORRESPONDING LEVEL OF TROPHIES ACCORDING TO NO MULTIP NUMBER
				string[] lvs = PlayerPrefs.GetStringArrayACT ("Levels", ",");
				string[] noMulti = PlayerPrefs.GetStringArrayACT ("trophiesXLevel", ",");
				// Starts at the top level, used when no threshold is above the new count.
				string lvExtract = lvs [lvs.Length - 1];

				// The player's level is the one before the first threshold that exceeds the new
				// trophy count. With thresholds "0,50,100", levels "1,2,3" and 70 trophies, the
				// loop stops at i = 2 and the level becomes "2". If no threshold exceeds the
				// count, it is the top level.
				for (int i = 0; i < noMulti.Length; i++) 
				{
					if (int.Parse (noMulti [i]) > tra) 
					{

						lvExtract = lvs [i - 1];

						break;
					}
				}

				// The level is updated in GameVariables before being sent, so local state changes
				// even before the remote update finishes.
				GameVariables.levelKey = lvExtract;


				//--update trophies - level
				_ptran.updateTrophiesAndLevel (GameVariables.trophiesKey, GameVariables.levelKey);
			}
		}

		// The flag is cleared even when no manager or transaction component was found, so the loss
		// is attempted only once.
		PlayerPrefs.SetBool ("lessTrophies", false);
	}

	//--FB SHARE
	public void ShareToFacebook()
	{
		// The share dialog is set to web mode before the feed share is requested.
		FB.Mobile.ShareDialogMode = ShareDialogMode.WEB;

		// The message stays empty in a scene that matches none of the five event names.
		string myText = string.Empty;

		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event1")) 
		{
			myText = "I ran 100 Metres Dash in " + UnityEngine.PlayerPrefs.GetFloat ("playerScore").ToString ("##.000") + " seconds!!";
		}
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event2")) 
		{
			myText = "I ran 110 Metres Hurdles in " + UnityEngine.PlayerPrefs.GetFloat ("playerScore").ToString ("##.000") + " seconds!!";
		}
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event3")) 
		{
			myText = "I ran 400 Metres in " + UnityEngine.PlayerPrefs.GetFloat ("playerScore").ToString ("##.000") + " seconds!!";
		}
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event4")) 
		{
			myText = "I swam 100 Metres FreeStyle in " + UnityEngine.PlayerPrefs.GetFloat ("playerScore").ToString ("##.000") + " seconds!!";
		}
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("event5")) 
		{
			myText = "I ran 400 Metres Hurdles in " + UnityEngine.PlayerPrefs.GetFloat ("playerScore").ToString ("##.000") + " seconds!!";
		}

		FB.FeedShare (
			null, 
			new System.Uri ("http://www.studio.example"),
			"- Finger Toons -", "by Ixrario", 
			myText,
			new System.Uri("http://www.studio.example/datos/uploads/mod_catalogo/53/screenshot-02-3-5-960-x-640-57abc1a2496f3.png"),
			null, FeedCallBack );

		// Time stops and "sharingToFB" is set while the dialog is open. FeedCallBack restores
		// both.
		UnityEngine.PlayerPrefs.SetInt ("sharingToFB", 1);
		Time.timeScale = 0;
	}

	/// <summary>
	/// Runs when the share finishes. Time restarts before the result is checked, so a cancel or an
	/// error also unpauses the game.
	/// </summary>
	private void FeedCallBack(IShareResult result)
	{
		Time.timeScale = 1;

		if (result.Cancelled || !string.IsNullOrEmpty (result.Error)) 
		{
			Debug.Log ("ShareLink Error: " + result.Error);
		} 
		else if (!string.IsNullOrEmpty (result.PostId)) 
		{
			// Print post identifier of the shared content
			Debug.Log (result.PostId);
		} 
		else 
		{
			// Share succeeded without postID
			Debug.Log ("ShareLink success!");
		}

		UnityEngine.PlayerPrefs.SetInt ("sharingToFB", 0);
	}

	/// <summary>
	/// Runs only in event4 with a swimming controller, and resets the pause button's visibility on
	/// every fixed step.
	/// </summary>
	void FixedUpdate()
	{
		//--hide PauseButton when player is around to finish line in swimming
		if (eventName.Contains ("event4")) 
		{
			if (_pcSW != null) 
			{
				// The pause button is hidden while the swimmer is sinking or turning around, and
				// shown again otherwise.
				if (_pcSW.sinking || _pcSW.turningAround) 
				{
					if (btnPause != null) 
					{
						btnPause.gameObject.SetActive (false);
					}
				}
				else 
				{
					if (btnPause != null) 
					{
						btnPause.gameObject.SetActive (true);
					}
				}
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		//--if not player return
		if (_pc == null) 
		{
			// Without a player controller there is nothing to slow down.
			return;
		}

		//--deceleration
		if (touches == 0 &&
			UnityEngine.PlayerPrefs.GetString ("gameState") == "start") 
		{
			// No taps in the current half-second window while racing calls deceleration every
			// frame until the next tap.
			_pc.desaceleration ();
		}
	}
}
