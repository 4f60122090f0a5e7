/*
 * Sets up and runs one multiplayer race scene. Awake spawns the player character and a prerecorded
 * opponent from Resources, choosing prefabs by indexes into a saved character sequence. Start sets
 * up audio, the GUI texts and the High Jump bar. startCountdown must be called from outside to
 * begin the race: the countdown coroutine hands off to hideCountdown, which starts the Stopwatch.
 * From then on FixedUpdate polls the PlayerPrefs keys "gameState", "playerScore" and
 * "opponentTime" to detect each finish, then awards or removes trophies, saves results through
 * MyPlayFabTransac and returns to the lobby after a delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using IxrarioPrefs = Ixrario.PlayerPrefs;
using System;

public class GameManagerMultiplayer : MonoBehaviour {
	
	/// <summary>
	/// The player instance spawned in Awake; the shadow object is parented under it.
	/// </summary>
	GameObject player;
	public GameObject fireworksGO;
	
	[Header("[ SETTINGS ]")]
	[Space(2)]
	public bool replay = false;

	[Header("[ GUI ]")]
	[Space(2)]
    public GameObject _GUI;
    public GameObject timerPanel;
    public Text timerTXT;
    public Text countdownTXT;
    public Text heightTXT;
    public Text attemptTXT;

	CameraControllerCampaign _cameraCtrl;
	OpponentController opp_Ctrl;
	PlayerControllerCampaign player_Ctrl;
	MyPlayFabTransac mpftrsnc_script;
	GUIManagerCampaign gmc_script;
	GUIPlayerCampaign gpc_script;
	[HideInInspector]
	public bool started, finished;
	/// <summary>
	/// Set by giveOrRemovePrize and read by showMessages several seconds later.
	/// </summary>
	bool showLevelMsg = false;
	/// <summary>
	/// Latches that flip once per race; when both are true FixedUpdate only stops the timer.
	/// </summary>
	bool playerArrived = false, oppArrived = false;

    // SOUNDS
    [Space(2)]
    [Header("[ SOUNDS ]")]
    public AudioClip beep;
    public AudioClip shot, crowd;
    public AudioClip cry, celebration;
    public AudioClip faultSound;
    private AudioSource _as;

    /// <summary>
    /// The countdown value runs 3, 2, 1, 0; doFault sets it to 4 so the next decrement shows 3
    /// again.
    /// </summary>
    int cdNumb = 3;

	/// <summary>
	/// Elapsed race time in seconds, also copied to PlayerPrefs "eventTime" on every step.
	/// </summary>
	float eventTime;
    /// <summary>
    /// Created in Awake only in multiplayer mode, and started by hideCountdown.
    /// </summary>
    System.Diagnostics.Stopwatch timer;

	// Use this for initialization
	void Awake () {
		// Outside multiplayer mode nothing is spawned; Start then disables the component.
		if (!IxrarioPrefs.GetBoolACT("isMultiplayerMode")) {
			return;
		}
        timer = new System.Diagnostics.Stopwatch();
		
		if (fireworksGO != null) {
			fireworksGO.SetActive(false);
		}
		
		// The sequence maps a character index to a prefab name, for both the player and the
		// opponent.
		string[] sequenceChars = IxrarioPrefs.GetStringArrayACT("multiplayerSequence", ",");
		string myChar = IxrarioPrefs.GetStringACT("multiplayerCharacter");
		
		// Characters two and three of the stored key are the index; for example "c05" parses to 5
		// and selects sequenceChars[5].
		int myCharN = int.Parse(myChar.Substring(1, 2));
		string myCharName = sequenceChars[myCharN];
		
		GameObject charObjEnableOnStart;
		// Any scene whose name contains "110" uses the digitHurdles prefab, whatever character is
		// selected.
		if (SceneManager.GetActiveScene().name.Contains("110")) {
			charObjEnableOnStart = (GameObject) Resources.Load("characters/digitHurdles");
		}else{
			charObjEnableOnStart = (GameObject) Resources.Load("characters/Principal/"+myCharName);
		}
		if (charObjEnableOnStart != null) {
			GameObject PlayerPos = GameObject.Find("playerPosition"); 
			// The prefab is spawned at the origin, turned 90° about Y, then moved onto the
			// playerPosition marker if one exists.
			player = Instantiate(charObjEnableOnStart, Vector3.zero, 
			                     Quaternion.Euler(new Vector3(0f, 90f, 0f)));
			player.name = player.name.Replace("(Clone)", string.Empty);
			if (PlayerPos != null) {
				player.transform.position = PlayerPos.transform.position;
			}
		}
		
		GameObject OpponentPos = GameObject.Find("Spawn Position 2"); 
		// The opponent's prefab comes from the recordCharacter index into the same sequence.
		int myRecordChar = IxrarioPrefs.GetIntACT("recordCharacter");
		string recCharName = sequenceChars[myRecordChar];
		
		GameObject oppToInstantiate = null;
		// When both sides use the same digit character, the blue opponent variant is used;
		// otherwise the prefab is "<name>_opp".
		if (myCharName == recCharName && recCharName.ToLower().Contains("digit")) {
			oppToInstantiate = (GameObject) Resources.Load("characters/Opponent/digit_opp_blue");
		}else{
			oppToInstantiate = (GameObject) Resources.Load("characters/Opponent/"+recCharName+"_opp");
		}
		
		if (oppToInstantiate != null) {
			GameObject oppGO = Instantiate(oppToInstantiate, Vector3.zero, 
			                               Quaternion.Euler(new Vector3(0f, 90f, 0f)));
			oppGO.name = oppGO.name.Replace("(Clone)", string.Empty);
			if (OpponentPos != null) {
				oppGO.transform.position = OpponentPos.transform.position;
			}else{
				oppGO.transform.position = Vector3.zero;
			}
		}
		
		// When both sides use the same character, a charShadow instance is attached at the
		// player's local origin.
		if (myCharName == recCharName) { //ghost opponent
			GameObject ghostOpponent = (GameObject) Resources.Load("charShadow");
			if (ghostOpponent != null) {
				GameObject oppShadowGO = Instantiate(ghostOpponent, Vector3.zero, 
				                                     Quaternion.Euler(new Vector3(90f, 0f, 0f)));
				oppShadowGO.transform.SetParent(player.transform);
				oppShadowGO.transform.localPosition = Vector3.zero;
			}
		}
	}

	// Use this for initialization
	void Start () {
	    // Disabling the component here also stops FixedUpdate, so no timing or prize logic runs
	    // outside multiplayer.
	    if ( !IxrarioPrefs.GetBoolACT("isMultiplayerMode")) {
			this.enabled = false;
			return;
		}
		
		// Every AudioSource whose name lacks "music" or "Music" is set to full volume when sfxOn
		// is 1 and muted otherwise.
		UnityEngine.Object[] audiosources = FindObjectsOfType(typeof(AudioSource));
		if (audiosources.Length > 0) {
			foreach (UnityEngine.Object a in audiosources) {
				AudioSource asource = (AudioSource) a;
				
				if (!a.name.Contains("music") && !a.name.Contains("Music")) {
					if (PlayerPrefs.GetInt("sfxOn") == 1) {
						asource.volume = 1f;
					}else{
						asource.volume = 0f;
					}
				}
			}
		}
		// An AudioSource is required on this object; beep is the first clip the countdown plays.
		_as = GetComponent<AudioSource>();
		_as.clip = beep;
		
		GameObject camGO = GameObject.FindGameObjectWithTag("MainCamera");
		if (camGO != null) {
			_cameraCtrl = camGO.GetComponent<CameraControllerCampaign>();
		}
		
		mpftrsnc_script = GetComponent<MyPlayFabTransac>();
		
		if (_GUI != null) {
			gmc_script = _GUI.GetComponent<GUIManagerCampaign>();
		}
		
		// gameState "init" makes FixedUpdate skip timing until hideCountdown sets "start".
		PlayerPrefs.SetString("gameState", "init");
		IxrarioPrefs.SetBool("fault", false);

		if (countdownTXT != null) {
		    countdownTXT.text = string.Empty;
		}
		if (timerPanel != null) {
		    timerPanel.SetActive(false);
		}
		if (timerTXT != null) {
		    timerTXT.text = string.Empty;
		}
		if (heightTXT != null) {
		    heightTXT.text = string.Empty;
		}
		if (attemptTXT != null) {
		    attemptTXT.text = string.Empty;
		}

	    // currentHeight is a 1-based index into the "heights" list; for example currentHeight "2"
	    // with heights "1.50,1.60" shows "1.60".
	    if (SceneManager.GetActiveScene().name.Contains("High Jump")) {
            if (!IxrarioPrefs.HasKey("currentHeight")) {
                IxrarioPrefs.SetString("currentHeight", "1");
            }
            int currHeight = int.Parse(IxrarioPrefs.GetString("currentHeight"));

            string[] heights = IxrarioPrefs.GetStringArray("heights", ",");

            if (heightTXT != null) {
                heightTXT.text = heights[currHeight - 1];
                heightTXT.gameObject.SetActive(true);
            }

            // A missing attempt counter starts at 1, and a value above 3 is reset to 1.
            if (!IxrarioPrefs.HasKey("attempt")) {
                IxrarioPrefs.SetInt("attempt", 1);
            }else {
                if (IxrarioPrefs.GetInt("attempt") > 3) {
                    IxrarioPrefs.SetInt("attempt", 1);
                }
            }
            if (attemptTXT != null) {
                attemptTXT.text = "Attempt: " + IxrarioPrefs.GetInt("attempt");
                attemptTXT.gameObject.SetActive(true);
            }

			// SET THE BAR POSITION
            GameObject barGO = GameObject.Find("horizontalBar");
            if (barGO != null) {
                string[] heights2 = IxrarioPrefs.GetStringArray("heights", ",");
                // The same height entry, parsed as a float, becomes the bar's local Y position.
                float positionBar = float.Parse(heights2[int.Parse(IxrarioPrefs.GetString("currentHeight")) - 1]);
                barGO.transform.localPosition = new Vector3(barGO.transform.localPosition.x, positionBar, barGO.transform.localPosition.z);
            }
		}
		
		GameObject replayButton = GameObject.Find("REPLAY");
		// Without the replay flag, replayState is marked "ended" and the REPLAY button is hidden.
		if (replayButton != null && !replay) {
			IxrarioPrefs.SetStringACT("replayState", "ended");
			replayButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Controllers are looked up by tag here, after Awake has spawned them. High Jump skips the
	/// numbered countdown and starts timing at once.
	/// </summary>
	public void startCountdown() {
		GameObject opponent = GameObject.FindGameObjectWithTag("Opponent");
		if (opponent != null) {
			opp_Ctrl = opponent.GetComponent<OpponentController>();
		}
		
		GameObject user = GameObject.FindGameObjectWithTag("Player");
		if (user != null) {
			player_Ctrl = user.GetComponent<PlayerControllerCampaign>();
		}
		
		user = GameObject.FindGameObjectWithTag("GUIPlayer");
		if (user != null) {
			gpc_script = user.GetComponent<GUIPlayerCampaign>();
		}
		
		if (SceneManager.GetActiveScene().name.Contains("High Jump")) {
			StartCoroutine(hideCountdown());
		}else{
			StartCoroutine(doCountdown());
		}
	}
	
	/// <summary>
	/// Each pass shows the current number in its colour, waits one second, decrements it and beeps.
	/// For example 3 is red, 2 yellow and 1 green; at 0 it plays the shot sound, shows "Go!",
	/// starts the opponent and ends.
	/// </summary>
	IEnumerator doCountdown() {
		if (gpc_script != null) {
			gpc_script.showControls();
		}
		
		_as.Play();

	    if (countdownTXT != null) {
	        countdownTXT.gameObject.SetActive(true);
	        countdownTXT.text = cdNumb.ToString();
	    }

        while (true) {
            // A fault flag raised during the countdown restarts it through doFault.
            if (IxrarioPrefs.GetBool("fault")) {
                doFault();
            }
            if (cdNumb == 0) {
                _as.clip = shot;
                _as.Play();
                countdownTXT.color = Color.cyan;
                countdownTXT.text = "Go!";
                
                StartCoroutine(hideCountdown());

                if (opp_Ctrl != null) {
                    opp_Ctrl.startAnim();
                }

                started = true;

                yield break;
            }else {
                if (cdNumb == 3) {
                    countdownTXT.color = Color.red;
                }else if (cdNumb == 2) {
                    countdownTXT.color = Color.yellow;
                }else if (cdNumb == 1) {
                    countdownTXT.color = Color.green;
                }
            }
			yield return new WaitForSeconds(1f);
            cdNumb--;
            
            _as.clip = beep;
            _as.Play();
            
            countdownTXT.color = Color.white;
            
            if (countdownTXT != null) {
                countdownTXT.text = cdNumb.ToString();
            }
        }
	}
	
	/// <summary>
	/// Sets gameState to "start" and starts the Stopwatch, so FixedUpdate begins timing; after 2 s
	/// it clears the countdown text and loops the crowd clip.
	/// </summary>
	IEnumerator hideCountdown() {
		timer.Start(); //TIMER START
		
		PlayerPrefs.SetString("gameState", "start");
		eventTime = 0f;
		
		if (timerPanel != null) {
		    timerPanel.SetActive(true);
		}
		timerTXT.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(2f);
		
		countdownTXT.text = string.Empty;
		
		_as.clip = crowd;
		_as.loop = true;
		_as.Play();
	}
	
	/// <summary>
	/// Replaces the looping crowd clip with a one-shot clip.
	/// </summary>
	public void winnerSound() {
		_as.clip = celebration;
		_as.loop = false;
		_as.Play();
	}
	
	public void loserSound() {
		_as.clip = cry;
		_as.loop = false;
		_as.Play();
	}
	
	/// <summary>
	/// With cdNumb at 4 the current countdown pass skips the colour change, so "Fault!" stays in
	/// red for one second. The pass then decrements to 3 and the count restarts.
	/// </summary>
	void doFault() {
		IxrarioPrefs.SetBool("fault", false);
		cdNumb = 4;
		countdownTXT.color = Color.red;
		if (countdownTXT != null) {
		    countdownTXT.text = "Fault!";
		}
		
		_as.clip = faultSound;
		_as.loop = false;
		_as.Play();
	}
	
	/// <summary>
	/// Trophies change by ±"trophiesXMultip", floored at 0. The level is the one before the first
	/// threshold above the new count; e.g. thresholds 0,10,20 with 15 trophies give levels[1]. If
	/// no threshold is higher, it is the last level; a first threshold above the count makes i-1
	/// equal -1 and throws.
	/// </summary>
	void giveOrRemovePrize(bool heWon) {
		int softCoinsToReward = IxrarioPrefs.GetIntACT("coinsInMultip");
		int myRecordChar = IxrarioPrefs.GetIntACT("levelCharacter");
		// Level and trophy counts are kept as strings in GameVariables and parsed here.
		int currentLevel = int.Parse(GameVariables.levelKey);
		int currentTrophies = int.Parse(GameVariables.trophiesKey); 
		
		int tropheysToReward = 1;
		if (heWon) {
			tropheysToReward = IxrarioPrefs.GetIntACT("trophiesXMultip");
		}else{
			tropheysToReward = IxrarioPrefs.GetIntACT("trophiesXMultip") * -1;
		}
		currentTrophies += tropheysToReward; 
		if (currentTrophies < 0) {
			currentTrophies = 0;
		}
		GameVariables.trophiesKey = currentTrophies.ToString();
		
		string[] levels = IxrarioPrefs.GetStringArrayACT("Levels", ",");
		string[] trphsXlvls = IxrarioPrefs.GetStringArrayACT("trophiesXLevel", ",");
		
		string levRes = levels[levels.Length - 1];
		for (int i = 0; i < trphsXlvls.Length; i++) {
			if (int.Parse(trphsXlvls[i]) > currentTrophies) {
				print("trof: " + trphsXlvls[i-1] + " - level: " + levels[i-1]);
				levRes = levels[i-1];
				break;
			}
		}
		
		showLevelMsg = false;
		// The level message is shown only on a promotion; a lower level is stored without a
		// message.
		if (currentLevel < int.Parse(levRes)) {
			showLevelMsg = true;
		}
		GameVariables.levelKey = levRes;
		
		// The save and the messages run as separate timed coroutines.
		StartCoroutine(saveInPlayFab(softCoinsToReward, GameVariables.trophiesKey, levRes));
		
		if (gmc_script != null) {
			StartCoroutine(showMessages(tropheysToReward, softCoinsToReward.ToString(), levRes));
		}

        // The character ID is taken from characters two and three of currentCharacterKey, as in
        // Awake.
        int charID = int.Parse(GameVariables.currentCharacterKey.Substring(1, 2));

        // The stored record is picked by a scene name containing event1, event2 or event3; other
        // scenes keep 0.
        float savedRecord = 0f;
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event1")) {
            savedRecord = float.Parse(GameVariables.recordEvent[0]);
        }
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event2")) {
            savedRecord = float.Parse(GameVariables.recordEvent[1]);
        }
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event3")) {
            savedRecord = float.Parse(GameVariables.recordEvent[2]);
        }
        
		// A record is saved when none is stored (0) or the new score is lower; for example stored
		// 12.5 and score 11.9 saves 11.9.
		if (savedRecord == 0f || savedRecord > PlayerPrefs.GetFloat("playerScore")) {
		    StartCoroutine(saveRecordInPlayFab(PlayerPrefs.GetFloat("playerScore"),charID));
        }
		// The lobby scene is loaded 20 s later, whatever the outcome.
		StartCoroutine(goHome());
	}
	
	/// <summary>
	/// Timeline: trophy message at 1.5 s, coins at 4 s (winner only), level message at 6.5 s.
	/// </summary>
	IEnumerator showMessages(int amountTroph, string amountSoft, string amountLevel) {
		yield return new WaitForSeconds(1.5f);
		if (amountTroph < 0) {
			gmc_script.showTrophyMsg(false, amountTroph.ToString());
		}else{
			gmc_script.showTrophyMsg(true, amountTroph.ToString());
		}
		
		yield return new WaitForSeconds(2.5f);
		
		if (player_Ctrl.heWon) {
			gmc_script.showSoftCurrMsg(amountSoft);
		}
		
		yield return new WaitForSeconds(2.5f);
		
		if (showLevelMsg) {
			gmc_script.showLevelMsg(amountLevel);
		}
	}
	
	/// <summary>
	/// Trophies and level are sent after 1 s; soft currency follows 0.5 s later, for the winner
	/// only.
	/// </summary>
	IEnumerator saveInPlayFab(int amountSoft, string valueTrophy, string valueLevel) {
		yield return new WaitForSeconds(1f);
		
		mpftrsnc_script.updateTrophiesAndLevel(valueTrophy, valueLevel);
		yield return new WaitForSeconds(0.5f);
		if (player_Ctrl.heWon) {
			mpftrsnc_script.updateUserVC("SC", amountSoft, null, null, true);
		}
	}

    /// <summary>
    /// After 2 s, sends the record and updates the matching cached record and character in
    /// GameVariables, so later comparisons use the new value.
    /// </summary>
    IEnumerator saveRecordInPlayFab(float timeR, int charID) {
        yield return new WaitForSeconds(2f);
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event1")) {
            mpftrsnc_script.updateUserRecord("RecordEvent1", timeR.ToString(), "RecordEvent1Char", charID.ToString());
            GameVariables.recordEvent[0] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[0] = GameVariables.currentCharacterKey.Substring(1, 2);
        }
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event2")) {
            mpftrsnc_script.updateUserRecord("RecordEvent2", timeR.ToString(), "RecordEvent2Char", charID.ToString());
            GameVariables.recordEvent[1] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[1] = GameVariables.currentCharacterKey.Substring(1, 2);
        }
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event3")) {
            mpftrsnc_script.updateUserRecord("RecordEvent3", timeR.ToString(), "RecordEvent3Char", charID.ToString());
            GameVariables.recordEvent[2] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[2] = GameVariables.currentCharacterKey.Substring(1, 2);
        }
    }
	
	IEnumerator goHome() {
		yield return new WaitForSeconds(20f);
		SceneManager.LoadScene("LobbyPseudo");
	}
	
	/// <summary>
	/// Pausing the app leaves the race for the main menu; resuming restores timeScale to 1.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (!IxrarioPrefs.GetBoolACT("isMultiplayerMode")) {
			return;
		}
		
		if (pauseStatus) {
			SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
		}else{
			Time.timeScale = 1;
		}
	}
	
	void FixedUpdate() {
		if (playerArrived && oppArrived) {
			timer.Stop();
			return;
		}
		
		// Before the start, the Stopwatch has not begun, so nothing is shown or checked.
		if (PlayerPrefs.GetString("gameState") == "init") {
			return;
		}
		// Milliseconds become seconds; for example 12345 ms shows "12.345".
		eventTime = timer.ElapsedMilliseconds*0.001f;
		PlayerPrefs.SetFloat("eventTime", eventTime);
		
		if (timerTXT != null) {
		    timerTXT.text = eventTime.ToString("##0.000");
		}

        // A race running past 99 s is abandoned to the main menu.
        if (eventTime > 99) {
            SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
        }
		
		// In replay mode, finish detection waits until replayState is "ended".
		if (replay && IxrarioPrefs.GetStringACT("replayState") != "ended") {
			return;
		}
		
		// The player counts as finished once playerScore is no longer 9999; the latch makes this
		// block run once per race.
		if (PlayerPrefs.GetFloat("playerScore") != 9999 && !playerArrived) { //Player finish
			playerArrived = true;
			
			PlayerPrefs.SetString("gameState", "end");
			
			if (gmc_script != null) {
				gmc_script.eventTransition(5f);
			}
			if (timerPanel != null) {
				timerPanel.SetActive(false);
			}
			if (timerTXT != null) {
				timerTXT.gameObject.SetActive(false);
			}
			if (gmc_script != null) {
				gmc_script.hideControls();
			}
			if (gpc_script != null) {
				gpc_script.hideControls();
			}
			if (_cameraCtrl != null) {
				_cameraCtrl.cameraEndAnim();
			}
            if (mpftrsnc_script != null) {
				// The prize depends on heWon from the player controller found in startCountdown.
				giveOrRemovePrize(player_Ctrl.heWon);
			}
			if (gmc_script != null && gmc_script.panelPause != null && gmc_script.panelPause.gameObject.activeSelf) {
				gmc_script.panelPause.gameObject.SetActive(false);
			}
			if (player_Ctrl != null && player_Ctrl.heWon && fireworksGO != null) {
				fireworksGO.SetActive(true);
			}
			
			//ADD ANALYTICS EVENTS
			string eventName = string.Empty;
			// The event name uses characters six to eleven of the uppercased scene name, so the
			// name must be at least 11 characters long.
			eventName = "MULTIPLAYER " + SceneManager.GetActiveScene().name.ToUpper().Substring(5, 6) + " - Player finished a competition";
			CustomEvents.AN_CharacterParamEvent(eventName, GameVariables.playerIdKey, IxrarioPrefs.GetString("currentRunnerName"));
			
			//ADS FREQUENCE
			int AdsFreq = 3;
			if (Application.platform == RuntimePlatform.Android) {
				AdsFreq = IxrarioPrefs.GetIntACT("AdsGoogleFreq");
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				AdsFreq = IxrarioPrefs.GetIntACT("AdsAppleFreq");
			}
			if (SystemInfo.deviceModel.Contains("iPad")) {
				AdsFreq = IxrarioPrefs.GetIntACT("AdsAppleFreq");
			}
			// The race counter is saved each time; with a frequency of 3, races one and two show
			// no ad, the third sets showAd and resets the counter to 0.
			int raceEnded = IxrarioPrefs.GetIntACT("raceEnded");
			raceEnded = raceEnded + 1;
			if (raceEnded >= AdsFreq) {
				if (gmc_script != null) gmc_script.showAd = true;
				raceEnded = 0;
			}else{
				if (gmc_script != null) gmc_script.showAd = false;
			}
			IxrarioPrefs.SetIntACT("raceEnded", raceEnded);
			IxrarioPrefs.saveACT();
		}
		
		// The opponent counts as finished when opponentTime leaves 9999; its finishing animation
		// waits for the player.
		if (PlayerPrefs.GetFloat("opponentTime") != 9999 && !oppArrived) { //Opponent finish
			oppArrived = true;

            StartCoroutine(waitForPlayer());
		
			if (gmc_script != null) {
				gmc_script.setOppTime();
			}
		}
	}
	
	/// <summary>
	/// Checks every 0.5 s and triggers the opponent's finishing call once the player has arrived.
	/// </summary>
	IEnumerator waitForPlayer() {
		while (true) {
			if (playerArrived) {
				if (opp_Ctrl != null) {
					opp_Ctrl.finishing();
				}
				
				yield break;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
