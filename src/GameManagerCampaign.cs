/*
 * Runs a single-player campaign event scene from spawn to results. Awake spawns the chosen player
 * character and, outside High Jump scenes, the current opponent. Start resets the HUD, the sound
 * volumes and the "gameState" pref to "init". The public startCountdown finds the controllers and
 * runs a 3-2-1-Go countdown, which High Jump skips, then starts the Stopwatch and sets "gameState"
 * to "start". FixedUpdate turns the stopwatch into seconds and watches the "playerScore" and
 * "opponentTime" prefs for arrivals; on the player's arrival it ends the event, awards prizes and
 * records, logs an analytics event and decides on an ad.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Needs an AudioSource on the same GameObject, because Start fetches it with GetComponent and
/// every sound method plays through it without a null check; a MyPlayFabTransac on the same object
/// is optional, since prizes are skipped without it.
/// </summary>
public class GameManagerCampaign : MonoBehaviour
{
    public GameObject player1Banner;
    public GameObject player2Banner;
    public GameObject fireworksGO;

    /// <summary>
    /// Set in Awake from the Unity "guestLogin" pref; in givePrize it chooses between saving to the
    /// local DBmanager data (guest) and calling the PlayFab script.
    /// </summary>
    private bool isGUEST = false;

    /// <summary>
    /// When replay is true, FixedUpdate ignores arrivals until the "replayState" pref reads
    /// "ended"; when false, Start writes "ended" itself and hides the REPLAY object.
    /// </summary>
    [Space(2)]
    [Header("[ SETTINGS ]")]
    public bool replay = false;

    [Space(2)]
    [Header("[ GUI ]")]
    public GameObject _GUI;
    public GameObject timerPanel = null;
    public Text timerTXT;
    public Text countdownTXT;
    public Text heightTXT;
    public Text attemptTXT;

    /// <summary>
    /// Only one of each campaign/swimming pair is filled: the campaign component is tried first and
    /// the swimming one only when it is absent, so later code null-checks both to serve either
    /// scene type.
    /// </summary>
    private CameraControllerCampaign _cameraCtrl = null;
    private CameraController _cameraCtrlSW = null;
    private OpponentController opp_Ctrl = null;
    private OppControllerSwimming oppSW_Ctrl = null;
    private PlayerControllerCampaign player_Ctrl = null;
    private PlayerControllerSwimming player_CtrlSW = null;
    private MyPlayFabTransac mpftrsnc_script;
    private GUIManagerCampaign gmc_script;
    private GUIPlayerCampaign gpc_script;
    private GUIPlayerSwimming gps_script;

    //HideInInspector
    [HideInInspector] public bool started = false;
    [HideInInspector] public bool finished = false;
    bool showLevelMsg = false;
    /// <summary>
    /// Arrival flags raised once each by FixedUpdate; when both are true, FixedUpdate stops the
    /// stopwatch and returns before any other work.
    /// </summary>
    bool playerArrived = false;
    bool oppArrived = false;

    /// <summary>
    /// Current countdown number shown on screen; doCountdown decrements it once per second, and
    /// doFault sets it to 4 so the next decrement brings it back to 3.
    /// </summary>
    private int cdNumb = 3;

    [Header("[ SOUNDS ]")]
    [Space(2)]
    public AudioClip beep;
    public AudioClip shot;
    public AudioClip crowd;
    public AudioClip cry;
    public AudioClip celebration;
    public AudioClip faultSound;
    private AudioSource _as;

    /// <summary>
    /// Elapsed event time in seconds, derived from the stopwatch in FixedUpdate and reset to 0 when
    /// hideCountdown starts the clock.
    /// </summary>
    private float eventTime = 0;

    /// <summary>
    /// Only looked up in event4 scenes: hidden in Start and shown again by hideCountdown once the
    /// race has started.
    /// </summary>
    private GameObject trailGO = null;

    /*
    CONTROLS TIMER OBJ COUNT
    */
    [HideInInspector]
    public Stopwatch timer = null;

    #region Awake & Start

    /// <summary>
    /// In multiplayer mode Awake returns before anything is created, so the stopwatch stays null
    /// and no characters are spawned; Start then disables the component.
    /// </summary>
    private void Awake()
    {
        //Se está em Online interrompe
        if (Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode")) return;

        // Stopwatch measures real time, not Unity scaled time, so OnApplicationPause has to stop
        // and restart it explicitly rather than relying on Time.timeScale.
        timer = new Stopwatch();

        if (fireworksGO != null) fireworksGO.SetActive(false);

        /*
        INSTANCIA O PERSONAGEM DO PLAYER
        */
        string[] sequence = Ixrario.PlayerPrefs.GetStringArrayACT("multiplayerSequence", ",");
        string charID = Ixrario.PlayerPrefs.GetStringACT("multiplayerCharacter");
        // The two characters at positions 1 and 2 of the character ID are parsed as the index into
        // the sequence list; for an ID whose characters 1 and 2 are "03", sequence[3] is the
        // prefab name loaded.
        int charIndex = int.Parse(charID.Substring(1, 2));
        string objName = sequence[charIndex];
        GameObject player_prefab = null;

        // Event4 scenes load the "Swim" variant of the same character from the swimming folder;
        // every other scene uses the plain prefab.
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event4")) {
            player_prefab = (GameObject)Resources.Load("characters/Principal/swimming/" + objName + "Swim");
        } else {
            player_prefab = (GameObject)Resources.Load("characters/Principal/" + objName);
        }

        if (player_prefab != null)
        {
            GameObject posPlayer = GameObject.Find("playerPosition");

            // Spawned at the origin facing 90 degrees on Y, then moved to "playerPosition" when
            // that object exists; Instantiate appends "(Clone)" to the name and the next line
            // strips it so the name equals the prefab name.
            GameObject playerOBJ = Instantiate(player_prefab, Vector3.zero, Quaternion.Euler(new Vector3(0, 90, 0)));
            playerOBJ.name = playerOBJ.name.Replace("(Clone)", string.Empty);

            if (posPlayer != null) playerOBJ.transform.position = posPlayer.transform.position;

            //Rotaciona Persona
            if (SceneManager.GetActiveScene().name.ToLower().Contains("event3") || SceneManager.GetActiveScene().name.ToLower().Contains("event5")) playerOBJ.transform.rotation = Quaternion.Euler(new Vector3(playerOBJ.transform.rotation.x, 75, playerOBJ.transform.rotation.z));
        }

        /*
        INSTANCIA O PERSONAGEM DO OPP
        */
        if (!SceneManager.GetActiveScene().name.Contains("High Jump")) {
            // High Jump scenes get no opponent; elsewhere the opponent named by the
            // "currentOpponent" pref is spawned at "Spawn Position 2".
            GameObject posOPP2 = GameObject.Find("Spawn Position 2");
            string startOpp = Ixrario.PlayerPrefs.GetStringACT("currentOpponent");
            GameObject opponent_prefab = null;

            if (SceneManager.GetActiveScene().name.ToLower().Contains("event4")) {
                opponent_prefab = (GameObject)Resources.Load("characters/campaign/swimming/" + startOpp + "Swim");
                // In event4, an opponent whose name contains "yubi" uses "Spawn Position 3"
                // instead.
                if (startOpp.Contains("yubi")) posOPP2 = GameObject.Find("Spawn Position 3");

            } else {
                opponent_prefab = (GameObject)Resources.Load("characters/campaign/" + startOpp);
            }

            if (opponent_prefab != null) {
                GameObject oppOBJ = Instantiate(opponent_prefab, Vector3.zero, Quaternion.Euler(new Vector3(0, 90, 0)));
                oppOBJ.name = oppOBJ.name.Replace("(Clone)", string.Empty);

                // Without a spawn object the opponent stays at the origin it was instantiated at.
                if (posOPP2 != null) {
                    oppOBJ.transform.position = posOPP2.transform.position;
                } else {
                    oppOBJ.transform.position = Vector3.zero;
                }
                
                if (SceneManager.GetActiveScene().name.ToLower().Contains("event3") || SceneManager.GetActiveScene().name.ToLower().Contains("event5")) oppOBJ.transform.rotation = Quaternion.Euler(new Vector3(oppOBJ.transform.rotation.x, 75, oppOBJ.transform.rotation.z));
            }
        }

        // Uses Unity's own PlayerPrefs rather than the Ixrario prefs used elsewhere in this class.
        isGUEST = PlayerPrefs.GetInt("guestLogin") == 1;
    }

    private void Start()
    {
        // Applied before the multiplayer check, so the shadow distance is set in both modes.
        QualitySettings.shadowDistance = 20;

        //Se está em Online interrompe
        if (Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode"))
        {
            this.enabled = false;
            return;
        }

        //Turn the sound on/off
        UnityEngine.Object[] sounds = FindObjectsOfType(typeof(AudioSource));

        // Every AudioSource found whose object name lacks "music" or "Music" gets volume 1 or 0
        // from the "sfxOn" pref; music sources keep their volume.
        if (sounds.Length > 0)
        {
            foreach (UnityEngine.Object obj in sounds) {
                AudioSource scr = (AudioSource)obj;
                if (!obj.name.Contains("music") && !obj.name.Contains("Music")) {
                    if (PlayerPrefs.GetInt("sfxOn") == 1) {
                        scr.volume = 1;
                    } else {
                        scr.volume = 0;
                    }
                }
            }
        }

        // This single AudioSource plays beep, shot, crowd, fault and result sounds in turn by
        // swapping its clip; it starts on beep for the first countdown tick.
        _as = GetComponent<AudioSource>();
        _as.clip = beep;

        /*
        CAMERA
        */
        GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
        if (camera != null)
        {
            _cameraCtrl = camera.GetComponent<CameraControllerCampaign>();
            if (_cameraCtrl == null) _cameraCtrlSW = camera.GetComponent<CameraController>();
        }

        /*
        PLAYFAB TRANSACTION - update each attempt
        */
        mpftrsnc_script = GetComponent<MyPlayFabTransac>();

        /*
        PLAYER GUI
        */
        if (_GUI != null) gmc_script = _GUI.GetComponent<GUIManagerCampaign>();

        /*
        STARTS GAMESTATE
        */
        PlayerPrefs.SetString("gameState", "init");
        // "init" makes FixedUpdate return before touching the timer until hideCountdown sets
        // "start"; the fault flag is cleared so a value left from an earlier run does not fire
        // doFault in the first countdown tick.
        Ixrario.PlayerPrefs.SetBool("fault", false);

        /*
        RESETS COUNTDOWN
        */
        if (countdownTXT != null) countdownTXT.text = string.Empty;

        /*
        RESETS TIMER TXT
        */
        if (timerPanel != null) timerPanel.SetActive(false);
        if (timerTXT != null) timerTXT.text = string.Empty;

        /*
        RESETS HEIGHT TXT
        */
        if (heightTXT != null) heightTXT.text = string.Empty;

        /*
        RESETS ATTEMPT TXT
        */
        if (attemptTXT != null) attemptTXT.text = string.Empty;

        /*
        HIGH JUMP EVENT HANDLE:
        1) ADDs HIGH JUMP bar based on HEIGHT
        */
        if (SceneManager.GetActiveScene().name.Contains("High Jump")) {

            // "currentHeight" is a 1-based index into the comma-separated "heights" list and
            // defaults to "1"; with "currentHeight" 2 the label shows the second entry.
            if (!Ixrario.PlayerPrefs.HasKey("currentHeight")) Ixrario.PlayerPrefs.SetString("currentHeight", "1");
            int cur_height = int.Parse(Ixrario.PlayerPrefs.GetString("currentHeight"));

            //adds height: TXT
            string[] heights = Ixrario.PlayerPrefs.GetStringArray("heights", ",");
            if (heightTXT != null) {
                heightTXT.text = heights[cur_height - 1];
                heightTXT.gameObject.SetActive(true);
            }

            //adds attempt: TXT
            if (!Ixrario.PlayerPrefs.HasKey("attempt"))
            {
                // The attempt counter starts at 1 and is reset to 1 whenever it is above 3; here
                // it is only read and reset, never incremented.
                Ixrario.PlayerPrefs.SetInt("attempt", 1);
            }
            else
            {
                if (Ixrario.PlayerPrefs.GetInt("attempt") > 3)
                    Ixrario.PlayerPrefs.SetInt("attempt", 1);
            }

            if (attemptTXT != null) {
                attemptTXT.text = "Attempt: " + Ixrario.PlayerPrefs.GetInt("attempt").ToString();
                attemptTXT.gameObject.SetActive(true);
            }

            //adds bar
            GameObject hBar = GameObject.Find("horizontalBar");

            if (hBar != null)
            {
                string[] heightsList = Ixrario.PlayerPrefs.GetStringArray("heights", ",");
                // The same height entry is parsed as a float and used as the bar's local Y, so
                // every entry must parse both as label text and as a number.
                float y = float.Parse(heightsList[int.Parse(Ixrario.PlayerPrefs.GetString("currentHeight")) - 1]);

                hBar.transform.localPosition = new Vector3(hBar.transform.localPosition.x, y, hBar.transform.localPosition.z);
            }
        }

        /*
        HIDE REPLAY BTN
        */
        GameObject replayObj = GameObject.Find("REPLAY");
        // REPLAY stays visible only when replay is set; otherwise "replayState" is marked "ended"
        // so FixedUpdate does not wait for a replay.
        if (replayObj != null && !replay) {
            Ixrario.PlayerPrefs.SetStringACT("replayState", "ended");
            replayObj.SetActive(false);
        }

        //Trail (do not show at initial - EVENT4)
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event4")) {
            // Hidden until hideCountdown shows it again after the start.
            trailGO = GameObject.Find("TouchTrail");
            if (trailGO != null) trailGO.SetActive(false);
        }
    }
    #endregion

    #region COUNTDOWN: CONTROLS COUNTDOWN

    /// <summary>
    /// Must be called from outside after Start; it looks up the player, opponent and player GUI by
    /// tag, trying the campaign component of each before the swimming one.
    /// </summary>
    public void startCountdown() {

        /*
        Gets Opponent and Player Controller
        */
        GameObject objOPP = GameObject.FindGameObjectWithTag("Opponent");
        if (objOPP != null) {
            opp_Ctrl = objOPP.GetComponent<OpponentController>();
            if (opp_Ctrl == null) oppSW_Ctrl = objOPP.GetComponent<OppControllerSwimming>();
        }

        GameObject objPLAYER = GameObject.FindGameObjectWithTag("Player");
        if (objPLAYER != null) {
            player_Ctrl = objPLAYER.GetComponent<PlayerControllerCampaign>();
            if (player_Ctrl == null) player_CtrlSW = objPLAYER.GetComponent<PlayerControllerSwimming>();
        }

        /*
        Gets Player UI Controller
        */
        objPLAYER = GameObject.FindGameObjectWithTag("GUIPlayer");
        if (objPLAYER != null) {
            gpc_script = objPLAYER.GetComponent<GUIPlayerCampaign>();
            if (gpc_script == null) gps_script = objPLAYER.GetComponent<GUIPlayerSwimming>();
        }

        //init animation characters
        if (player_CtrlSW != null) player_CtrlSW.initAnim();
        if (oppSW_Ctrl != null) oppSW_Ctrl.initAnim();

        //Dos countdown
        if (SceneManager.GetActiveScene().name.Contains("High Jump")) {
            // The high jump has no countdown, so its controls are shown here.
            if (gpc_script != null) gpc_script.showControls();
            StartCoroutine(hideCountdown());
        } else {
            StartCoroutine(doCountdown());
        }
    }

    /// <summary>
    /// From the first beep, the number is shown and coloured (3 red, 2 yellow, 1 green), then after
    /// 1 s it is decremented with another beep; reaching 0 plays the shot, shows "Go!", starts the
    /// clock through hideCountdown and starts the opponent, so "Go!" comes about 3 s after "3".
    /// </summary>
    IEnumerator doCountdown()
    {
        if (gpc_script != null) gpc_script.showControls();
        if (gps_script != null) gps_script.showControls();

        _as.Play();

        if (countdownTXT != null) {
            countdownTXT.gameObject.SetActive(true);
            countdownTXT.text = cdNumb.ToString();
        }

        for (; ; )
        {
            // The fault flag is read once per tick; doFault sets cdNumb to 4, so after the next 1
            // s wait the count shows 3 again and restarts from red.
            if (Ixrario.PlayerPrefs.GetBool("fault")) doFault();

            if (cdNumb == 0) {
                _as.clip = shot;
                _as.Play();

                countdownTXT.color = Color.cyan;
                countdownTXT.text = "Go!";

                StartCoroutine(hideCountdown());
                
                if (opp_Ctrl != null) opp_Ctrl.startAnim();
                if (oppSW_Ctrl != null) oppSW_Ctrl.startAnim();

                // Set only here, so it marks the moment "Go!" was shown.
                started = true;
                yield break;
            }

            if (cdNumb == 3)
            {
                countdownTXT.color = Color.red;
            }
            else if (cdNumb == 2)
            {
                countdownTXT.color = Color.yellow;
            }
            else if (cdNumb == 1)
            {
                countdownTXT.color = Color.green;
            }

            yield return new WaitForSeconds(1);
            cdNumb--;
            _as.clip = beep;
            _as.Play();

            countdownTXT.color = Color.white;
            if (countdownTXT != null) countdownTXT.text = cdNumb.ToString();
        }
    }

    /// <summary>
    /// Starts the stopwatch and sets "gameState" to "start", which is what lets FixedUpdate begin
    /// counting; after 0.5 s it clears the "Go!" text, loops the crowd sound and schedules
    /// hideSigns.
    /// </summary>
    IEnumerator hideCountdown() {

        timer.Start();
        PlayerPrefs.SetString("gameState", "start");
        eventTime = 0;

        // In event5 the timer panel is anchored to the top-right corner and offset by (-100, -50).
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event5")) {
            timerPanel.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
            timerPanel.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
            timerPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, -50);
        }

        if (timerPanel != null) timerPanel.SetActive(true);
        timerTXT.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        countdownTXT.text = string.Empty;

        _as.clip = crowd;
        _as.loop = true;
        _as.Play();

        StartCoroutine(hideSigns());

        //Show Trail (Event4)
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event4") && trailGO != null)
        {
            trailGO.SetActive(true);
        }
    }

    IEnumerator hideSigns()
    {
        // The player banners are hidden 6 seconds after the start.
        yield return new WaitForSeconds(6f);

        if (player1Banner != null) player1Banner.SetActive(false);
        if (player2Banner != null) player2Banner.SetActive(false);
    }

    /// <summary>
    /// Replacing the clip and clearing loop ends the crowd loop; volume is raised to 1 only when
    /// "sfxOn" is 1, otherwise the volume set in Start is kept.
    /// </summary>
    public void winnerSound()
    {
        _as.clip = celebration;
        _as.loop = false;
        if (PlayerPrefs.GetInt("sfxOn") == 1) _as.volume = 1;
        _as.Play();
    }

    /// <summary>
    /// Same as winnerSound but with the cry clip.
    /// </summary>
    public void loserSound()
    {
        _as.clip = cry;
        _as.loop = false;
        if (PlayerPrefs.GetInt("sfxOn") == 1) _as.volume = 1;
        _as.Play();
    }

    #endregion

    #region FAULT: START JUMP IF FAULT

    /// <summary>
    /// Clears the fault flag so it fires once per fault, and sets cdNumb to 4 so doCountdown's next
    /// decrement restarts the count at 3.
    /// </summary>
    private void doFault() {
        Ixrario.PlayerPrefs.SetBool("fault", false);
        cdNumb = 4;

        countdownTXT.color = Color.red;
        if (countdownTXT != null) countdownTXT.text = "Fault!";

        _as.clip = faultSound;
        _as.loop = false;
        _as.Play();
    }
    #endregion

    #region HIGH JUMP: nextHeight

    /// <summary>
    /// Does nothing outside High Jump scenes; at the last height "currentHeight" stays unchanged.
    /// With states g,r,b and "currentHeight" 2, the states become g,g,r and "currentHeight" becomes
    /// 3.
    /// </summary>
    public void nextHeight() {

        if (SceneManager.GetActiveScene().name.Contains("High Jump")) {
            int cur_height = int.Parse(Ixrario.PlayerPrefs.GetString("currentHeight"));

            string[] heights = Ixrario.PlayerPrefs.GetStringArray("heightsState", ",");
            // Every height up to the current one that is marked "r" becomes "g", and the next
            // height, if there is one, turns from "b" to "r" and becomes the current one.
            for (int j = 0; j <= (cur_height - 1); j++) {
                if (heights[j] == "r") heights[j] = "g";
            }
            if (cur_height < heights.Length) {
                if (heights[cur_height] == "b") heights[cur_height] = "r";
                Ixrario.PlayerPrefs.SetString("currentHeight", (cur_height + 1).ToString());
            }
            Ixrario.PlayerPrefs.SetStringArray("heightsState", heights, ",");
        }
    }
    #endregion

    #region PRIZE: GIVE PRIZE BASED ON HPOP DEFEATED

    /// <summary>
    /// Called only from FixedUpdate when the player has won; it grants rewards the first time an
    /// opponent is beaten, shows medal messages, and saves a new best time for the event.
    /// </summary>
    private void givePrize()
    {
        string opp = Ixrario.PlayerPrefs.GetStringACT("currentOpponent");
        string[] stringOpponent = Ixrario.PlayerPrefs.GetStringArrayACT("opponentSequence", ",");

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event2")) {
            // Per-event opponent orders replace the stored sequence; entry 0 is empty, so real
            // opponents have indices 1 to 4.
            stringOpponent = new string[] { string.Empty, "thumby", "pinky", "toe", "yubi" };
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event3") || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event5")) {
            stringOpponent = new string[] { string.Empty, "thumby", "yubi", "toe", "pinky" };
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event4")) {
            stringOpponent = new string[] { string.Empty, "toe", "thumby", "yubi", "pinky" };
        }

        //Gets Opponent index
        int i = 0;
        // i is the opponent's position in that order and stays 0 when the name is not found.
        for (int s = 0; s < stringOpponent.Length; s++) {
            if (stringOpponent[s] == opp) {
                i = s;
                break;
            }
        }

        string isDefeated = string.Empty;
        string eventIndex = string.Empty;
        // Six characters of the scene name starting at position 5; the same slice is uppercased
        // for the analytics name in FixedUpdate.
        eventIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(5, 6);

        if (!isGUEST) {
            // Maps event number n (the digit at position 5 of eventIndex) and opponent i to a flat
            // slot 4(n-1)+i-1; for n 2 and i 3 that is 8-1-1 = 6, so event 1 uses slots 0 to 3 and
            // event 2 slots 4 to 7.
            int gameObjIndex = 4 * int.Parse(eventIndex.Substring(5, 1)) - (4 - i) - 1;
            isDefeated = GameVariables.oppDefeated[gameObjIndex];
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event1") && isGUEST) {
            // Guests use slot i-1 in event1 and always slot 4 in event2.
            isDefeated = DBmanager.savedData.opponentDefeated[i - 1];
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event2") && isGUEST) {
            isDefeated = DBmanager.savedData.opponentDefeated[4];
        }

        // Rewards are granted only when the stored flag is "0"; the guest path writes "1" below,
        // so the same opponent pays out once.
        if (isDefeated == "0")
        {
            /*
            1° String -> Achievement
            2° String -> Trophies Amount
            3° String -> Soft Coin Amount
            4° String -> Hard Coin Amount
            5° String -> Medal: G: GOLD, empty: no medal
            */
            int array_size = Ixrario.PlayerPrefs.GetStringArrayACT("opponentData" + i.ToString(), ",").Length;
            string[] data = new string[array_size];
            for (int j = 0; j < array_size; j++)
                data[j] = Ixrario.PlayerPrefs.GetStringArrayACT("opponentData" + i.ToString(), ",")[j];

            if (isGUEST) {
                if (eventIndex.Contains("Event2")) {
                    DBmanager.savedData.opponentDefeated[4] = "1";
                } else {
                    DBmanager.savedData.opponentDefeated[i - 1] = "1";
                }
                DBmanager.SaveDB();

            } else {
                mpftrsnc_script.updateUserDATA(("Achievement" + eventIndex), data[4], eventIndex, i);
            }

            //trophies and character level
            int trophies = int.Parse(GameVariables.trophiesKey) + int.Parse(data[1]);

            //Levels
            string[] allLevels = Ixrario.PlayerPrefs.GetStringArrayACT("Levels", ",");
            string[] allTrophLev = Ixrario.PlayerPrefs.GetStringArrayACT("trophiesXLevel", ",");
            string isLevel = allLevels[allLevels.Length - 1];

            // Finds the first threshold above the new trophy total and takes the level before it;
            // with thresholds 0,10,30 and 15 trophies this gives allLevels[1]. If the first
            // threshold is already above the total, h - 1 is -1 and this throws; if none is above
            // it, the level is the top one.
            for (int h = 0; h < allTrophLev.Length; h++) {
                if (int.Parse(allTrophLev[h]) > trophies) {
                    isLevel = allLevels[h - 1];
                    break;
                }
            }

            //info to next scene
            if (GameVariables.levelKey != isLevel) {
                GameVariables.levelKey = isLevel;
                showLevelMsg = true;
            } else
            {
                showLevelMsg = false;
            }

            // Guests add soft currency and trophies to the local data, save it and mirror the
            // totals into GameVariables; signed-in players send trophies, level and soft currency
            // to PlayFab through saveInPlayFab.
            if (isGUEST) {

                DBmanager.savedData.softCurrency += int.Parse(data[2]);
                DBmanager.savedData.trophies += int.Parse(data[1]);

                DBmanager.SaveDB();
                GameVariables.softCurrencyKey = DBmanager.savedData.softCurrency.ToString();
                GameVariables.trophiesKey = DBmanager.savedData.trophies.ToString();

            } else {
                StartCoroutine(saveInPlayFab(int.Parse(data[2]), int.Parse(data[3]), trophies.ToString(), isLevel));
            }

            if (gmc_script != null) StartCoroutine(showMessages(data[1], data[2], data[3], data[4], isLevel));
        }
        else
        {
            // An already-beaten opponent gives no rewards, but the gold medal message is still
            // shown for the listed opponent; for event2 to event5 these are the last names in the
            // orders set above.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event1") && Ixrario.PlayerPrefs.GetStringACT("currentOpponent") == "toe") showMedalMsg("G");
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event2") && Ixrario.PlayerPrefs.GetStringACT("currentOpponent") == "yubi") showMedalMsg("G");
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event3") || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event5")) if (Ixrario.PlayerPrefs.GetStringACT("currentOpponent") == "pinky") showMedalMsg("G");
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event4") && Ixrario.PlayerPrefs.GetStringACT("currentOpponent") == "pinky") showMedalMsg("G");
        }

        /*
        HANDLE EVENT RECORDS
        */
        int charID_s = int.Parse(GameVariables.currentCharacterKey.Substring(1, 2));
        float saved_time = 0;
        if (!isGUEST) {

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event1")) saved_time = float.Parse(GameVariables.recordEvent[0]);
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event2")) saved_time = float.Parse(GameVariables.recordEvent[1]);
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event3")) saved_time = float.Parse(GameVariables.recordEvent[2]);
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event4")) saved_time = float.Parse(GameVariables.recordEvent[3]);
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event5")) saved_time = float.Parse(GameVariables.recordEvent[4]);

            // A lower score counts as better: the record is sent when none is saved (0) or the new
            // score beats it.
            if (saved_time == 0 || saved_time > PlayerPrefs.GetFloat("playerScore")) {
                StartCoroutine(saveRecordInPlayFab(PlayerPrefs.GetFloat("playerScore"), charID_s));
            }
        } else {
            // Guests keep local records only for event1 and event2, and only a strictly lower
            // score replaces the saved one.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event1")) {
                saved_time = float.Parse(DBmanager.savedData.recordEvent1);
                if (saved_time > PlayerPrefs.GetFloat("playerScore")) {
                    DBmanager.savedData.recordEvent1 = PlayerPrefs.GetFloat("playerScore").ToString();
                    DBmanager.savedData.recordEvent1Char = charID_s.ToString();
                    DBmanager.SaveDB();
                    GameVariables.recordEvent[0] = DBmanager.savedData.recordEvent1;
                    GameVariables.recordEventChar[0] = DBmanager.savedData.recordEvent1Char;
                }
            }

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event2")) {
                saved_time = float.Parse(DBmanager.savedData.recordEvent2);
                if (saved_time > PlayerPrefs.GetFloat("playerScore")) {
                    DBmanager.savedData.recordEvent2 = PlayerPrefs.GetFloat("playerScore").ToString();
                    DBmanager.savedData.recordEvent2Char = charID_s.ToString();
                    DBmanager.SaveDB();
                    GameVariables.recordEvent[1] = DBmanager.savedData.recordEvent2;
                    GameVariables.recordEventChar[1] = DBmanager.savedData.recordEvent2Char;
                }
            }
        }
    }

    IEnumerator saveInPlayFab(int amountSoft, int amountHard, string valueTrophy, string valueLevel)
    {
        // The 1 s and 0.5 s delays space out the two PlayFab calls; only the soft currency amount
        // is sent from here.
        yield return new WaitForSeconds(1f);
        mpftrsnc_script.updateTrophiesAndLevel(valueTrophy, valueLevel);
        
        yield return new WaitForSeconds(.5f);
        mpftrsnc_script.updateUserVC("SC", amountSoft, null, null, true);
    }

    /// <summary>
    /// With showLevelMsg the trophy, soft currency, level and medal messages appear at 1.5, 4, 6.5
    /// and 9 s; without it the medal message moves to 6.5 s.
    /// </summary>
    IEnumerator showMessages(string amountTroph, string amountSoft, string amountHard, string achievment, string amountLevel) {
        yield return new WaitForSeconds(1.5f);
        gmc_script.showTrophyMsg(true, amountTroph);

        yield return new WaitForSeconds(2.5f);
        gmc_script.showSoftCurrMsg(amountSoft);

        if (showLevelMsg) {
            yield return new WaitForSeconds(2.5f);
            gmc_script.showLevelMsg(amountLevel);
        }

        yield return new WaitForSeconds(2.5f);
        showMedalMsg(achievment);
    }

    void showMedalMsg(string achiev)
    {
        // Only "G" shows a message; an empty medal field shows nothing.
        if (achiev == "G") gmc_script.showAchievMsg(achiev);
    }

    //shows level message when is new game
    IEnumerator showLevelMessage(string amountLevel)
    {
        yield return new WaitForSeconds(5.5f);
        gmc_script.showLevelMsg(amountLevel);
    }

    IEnumerator saveRecordInPlayFab(float timeR, int charID) {
        // After 2 s, the current event's record and character are sent under that event's keys,
        // and GameVariables slots 0 to 4 (event1 to event5) are updated to match.
        yield return new WaitForSeconds(2f);

        /*
        Saves data in PlayFab
        */
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event1"))
        {
            mpftrsnc_script.updateUserRecord("RecordEvent1", timeR.ToString(), "RecordEvent1Char", charID.ToString());
            GameVariables.recordEvent[0] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[0] = GameVariables.currentCharacterKey.Substring(1, 2);
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event2"))
        {
            mpftrsnc_script.updateUserRecord("RecordEvent2", timeR.ToString(), "RecordEvent2Char", charID.ToString());
            GameVariables.recordEvent[1] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[1] = GameVariables.currentCharacterKey.Substring(1, 2);
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event3"))
        {
            mpftrsnc_script.updateUserRecord("RecordEvent3", timeR.ToString(), "RecordEvent3Char", charID.ToString());
            GameVariables.recordEvent[2] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[2] = GameVariables.currentCharacterKey.Substring(1, 2);
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event4"))
        {
            mpftrsnc_script.updateUserRecord("RecordEvent4", timeR.ToString(), "RecordEvent4Char", charID.ToString());
            GameVariables.recordEvent[3] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[3] = GameVariables.currentCharacterKey.Substring(1, 2);
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Contains("event5"))
        {
            mpftrsnc_script.updateUserRecord("RecordEvent5", timeR.ToString(), "RecordEvent5Char", charID.ToString());
            GameVariables.recordEvent[4] = PlayerPrefs.GetFloat("playerScore").ToString();
            GameVariables.recordEventChar[4] = GameVariables.currentCharacterKey.Substring(1, 2);
        }
    }
    #endregion

    //controla o pause do jogo
    private void OnApplicationPause(bool pauseStatus) {
        if (Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode")) return;

        if (pauseStatus) {
            // Pausing the app sets the time scale to 0, which stops WaitForSeconds-based
            // coroutines, and stops the race clock.
            Time.timeScale = 0;
            timer.Stop();
        } else {
            // The clock restarts only while "gameState" is "start", so resuming before "Go!" or
            // after the finish leaves it stopped.
            Time.timeScale = 1;
            if (PlayerPrefs.GetString("gameState") == "start") timer.Start();
        }
    }

    /// <summary>
    /// Runs every physics step; until "gameState" leaves "init" it does nothing, and after both
    /// arrivals it only keeps the stopwatch stopped.
    /// </summary>
    private void FixedUpdate()
    {
        if (playerArrived && oppArrived)
        {
            timer.Stop();
            return;
        }

        if (PlayerPrefs.GetString("gameState") == "init") return;

        // Milliseconds become seconds: 12345 ms gives 12.345, shown as "12.345", and the value is
        // also published in the "eventTime" pref.
        eventTime = timer.ElapsedMilliseconds * 0.001f;
        PlayerPrefs.SetFloat("eventTime", eventTime);
        if (timerTXT != null) timerTXT.text = eventTime.ToString("##0.000");

        // Events 3, 4 and 5 time out after 180 s and the others after 99 s; the timeout loads the
        // main menu scene.
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event3") || SceneManager.GetActiveScene().name.ToLower().Contains("event5") || SceneManager.GetActiveScene().name.ToLower().Contains("event4"))
        {
            if (eventTime > 180) SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
        } else {
            if (eventTime > 99) SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
        }

        /*
        HANDLE HIGH JUMP
        */
        if (SceneManager.GetActiveScene().name.Contains("High Jump")) {
            // During an unfinished replay no arrivals are detected.
            if (replay && Ixrario.PlayerPrefs.GetStringACT("replayState") != "ended") {
                return;
            }

            // 9999 means no score yet, so any other value means the player has landed; the
            // attempt's result shows once.
            if (PlayerPrefs.GetFloat("playerScore") != 9999 && playerArrived == false)
            {
                playerArrived = true;
                PlayerPrefs.SetString("gameState", "end");
                if (gmc_script != null) gmc_script.eventTransition(5);
            }

        } else {
            if (replay && Ixrario.PlayerPrefs.GetStringACT("replayState") != "ended")
            {
                return;
            }

            // The player's first score ends the event once: it sets "gameState" to "end", hides
            // the timer and controls, ends the camera animation, then handles prizes, analytics
            // and ads.
            if (PlayerPrefs.GetFloat("playerScore") != 9999 && playerArrived == false) {
                playerArrived = true;

                PlayerPrefs.SetString("gameState", "end");

                if (gmc_script != null) gmc_script.eventTransition(5);

                if (timerPanel != null) timerPanel.SetActive(false);
                if (timerTXT != null) timerTXT.gameObject.SetActive(false);

                /*
                HIDE PLAYER CONTROLS
                */
                if (gmc_script != null) gmc_script.hideControls();
                if (gpc_script != null) gpc_script.hideControls();
                if (gps_script != null) gps_script.hideControls();

                /*
                STOP CAMERA
                */
                if (_cameraCtrl != null) _cameraCtrl.cameraEndAnim();
                if (_cameraCtrlSW != null) _cameraCtrlSW.cameraEndAnim();

                /*
                GIVES PRIZES
                */
                bool playerWon = false;
                // Prizes need the PlayFab script on this object; only one player controller is
                // set, so playerWon comes from whichever one exists.
                if (mpftrsnc_script != null)
                {
                    if (player_Ctrl != null) {
                        if (player_Ctrl.heWon) givePrize();
                        playerWon = player_Ctrl.heWon;
                    }
                    if (player_CtrlSW != null) {
                        if (player_CtrlSW.heWon) givePrize();
                        playerWon = player_CtrlSW.heWon;
                    }
                }

                if ((player_Ctrl != null && player_Ctrl.heWon || player_CtrlSW != null && player_CtrlSW.heWon) && fireworksGO != null) fireworksGO.SetActive(true);

                string eventResult = string.Empty;
                if (playerWon) {
                    // The analytics name is built from the uppercased scene name slice, WINNER or
                    // LOSER, and the "currOppID" pref.
                    eventResult = "CAMPAIGN " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToUpper().Substring(5, 6) + " WINNER - Player against Opp" + Ixrario.PlayerPrefs.GetIntACT("currOppID");
                } else {
                    eventResult = "CAMPAIGN " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToUpper().Substring(5, 6) + " LOSER - Player against Opp" + Ixrario.PlayerPrefs.GetIntACT("currOppID");
                }
                CustomEvents.AN_ResultParamEvent(eventResult, GameVariables.playerIdKey, Ixrario.PlayerPrefs.GetString("currentRunnerName"), PlayerPrefs.GetFloat("playerScore"), Ixrario.PlayerPrefs.GetStringACT("currentOpponent"));

                /*
                SHOW/(DONT SHOW) AD
                */
                int freq = 3;
                // The ad frequency defaults to 3 and is replaced by the store-specific pref on
                // Android, iOS or any device model containing "iPad".
                if (Application.platform == RuntimePlatform.Android) freq = Ixrario.PlayerPrefs.GetIntACT("AdsGoogleFreq");
                if (Application.platform == RuntimePlatform.IPhonePlayer) freq = Ixrario.PlayerPrefs.GetIntACT("AdsAppleFreq");
                if (UnityEngine.SystemInfo.deviceModel.Contains("iPad")) freq = Ixrario.PlayerPrefs.GetIntACT("AdsAppleFreq");

                // Counts finished races: with frequency 3, races one and two show no ad and the
                // third sets showAd and resets the count to 0; a frequency of 0 or less shows an
                // ad every race. The count is saved right away.
                int raceEnded = Ixrario.PlayerPrefs.GetIntACT("raceEnded");
                raceEnded += 1;
                if (raceEnded >= freq) {
                    gmc_script.showAd = true;
                    raceEnded = 0;
                } else {
                    gmc_script.showAd = false;
                }
                Ixrario.PlayerPrefs.SetIntACT("raceEnded", raceEnded);
                Ixrario.PlayerPrefs.saveACT();

            }

            // The opponent's first time triggers waitForPlayer and the opponent time display,
            // once.
            if (PlayerPrefs.GetFloat("opponentTime") != 9999 && oppArrived == false) {
                oppArrived = true;

                StartCoroutine(waitForPlayer());

                if (gmc_script != null) gmc_script.setOppTime();
            }
        }
    }
    
    /// <summary>
    /// Polls every 0.5 s until the player has arrived, then calls finishing on the campaign
    /// opponent; a swimming opponent gets no call.
    /// </summary>
    IEnumerator waitForPlayer()
    {
        for (; ; )
        {
            if (playerArrived) {
                if (opp_Ctrl != null) opp_Ctrl.finishing();
                yield break;
            } else {
                yield return new WaitForSeconds(.5f);
            }
        }
    }
}
