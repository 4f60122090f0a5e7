/*
 * Runs a two-runner LAN race. The server waits until two cameras report ready and checks that the
 * two runner IDs differ, then triggers a countdown on every client; when it reaches zero, runner
 * control is enabled and the server's stopwatch feeds the on-screen time each physics step. A
 * server loop polls the shared static runner list until no runner still holds the 9999 placeholder
 * time, picks the lowest time and broadcasts the result, the end animations and, when the
 * "guestLogin" preference is 0, the prize step. Clients then update trophies and level and push
 * them, plus any new event record, through the PlayFab transaction component. The "gameState"
 * preference string gates the per-step timer and the end-of-race handling.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Advertisements;
using Prototype.NetworkLobby;
using UnityEngine.SceneManagement;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;


public class GameManagerLan : NetworkBehaviour {

  /// <summary>
  /// Set in Awake, so the most recently awakened instance is the one reachable here.
  /// </summary>
  public static GameManagerLan s_Instance;
  /// <summary>
  /// Static and shared by every instance; filled by AddRunner. Indices 0 and 1 are read directly by
  /// the countdown, GameLoop and RpcEndRace, so list order matters.
  /// </summary>
  public static List<PlayerManager> m_Runners = new List<PlayerManager>();
  public float m_StartDelay = 3f;
  public float m_EndDelay = 3f;

  [Space(2)]
  [Header("[ SETTINGS ]")]
  public bool replay;

  [Space(2)]
  [Header("[ GUI ]")]
  public GameObject timerPanel;
  public Text timerTXT;
  public Text countdownTXT;
  public Text heightTXT;
  public Text attemptTXT;
  public GameObject _GUI;
  GUIManagerCampaign gmc_script;
  GUIPlayerCampaign gpc_script;
  CameraControllerMultiplayer _cameraCtrl;
  MyPlayFabTransac mpftrsnc_script;
  /// <summary>
  /// Value shown by the countdown; doFault sets it to 4 so that the next decrement restarts the
  /// count at 3.
  /// </summary>
  int cdNumb = 3;
  [HideInInspector]
  public static bool started = false;
  bool showLevelMsg = false;

  [SyncVar, HideInInspector]
  public bool finished = false;
  PlayerManager m_GameWinner;
  bool haveWinner = false;
  WaitForSeconds m_StartWait;
  WaitForSeconds m_EndWait;

  [Header("[ SOUNDS ]")]
  [Space(2)]
  public AudioClip beep;
  public AudioClip shot, crowd, cry, celebration, faultSound;
  AudioSource _as;
  /// <summary>
  /// Incremented by SetCameraReady; showCountdown starts the race only once this reaches 2.
  /// </summary>
  int camerasReady = 0;
  [SyncVar]
  public float eventTime;
  /// <summary>
  /// Created only on the server in Start; every use of it is guarded by isServer.
  /// </summary>
  Stopwatch timer;
  List<float> runnerTimes = new List<float>();
  /// <summary>
  /// Counts AddRunner calls so that a third call starts a fresh pair.
  /// </summary>
  static int runnersTotal = 0;

  void Awake() {

    Network.sendRate = 30;
    s_Instance = this;
    _as = GetComponent<AudioSource>();
    _as.clip = beep;

    if (_GUI != null) gmc_script = _GUI.GetComponent<GUIManagerCampaign>();
    GameObject _guiPlayer = GameObject.FindGameObjectWithTag("GUIPlayer");
    if (_guiPlayer != null) gpc_script = _guiPlayer.GetComponent<GUIPlayerCampaign>();

    mpftrsnc_script = GetComponent<MyPlayFabTransac>();

    // "init" makes FixedUpdate return early until hideCountdown switches the state to "start".
    PlayerPrefs.SetString("gameState", "init");
    // Every AudioSource whose name lacks "music" or "Music" gets volume 1 when "sfxOn" is 1 and
    // volume 0 otherwise.
    if (FindObjectsOfType(typeof(AudioSource)).Length > 0)
      foreach (AudioSource audio in FindObjectsOfType(typeof(AudioSource))) {
        if (!audio.name.Contains("music") && !audio.name.Contains("Music")) {
          if (PlayerPrefs.GetInt("sfxOn") == 1) {
            audio.volume = 1.0f;
          } else {
            audio.volume = 0.0f;
          }
        }

      }

  }

  void Start() {

    GameObject _mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
    if (_mainCamera != null)
      _cameraCtrl = _mainCamera.GetComponent<CameraControllerMultiplayer>();

    // Clients only fetch the camera controller; the race loop and the ready-wait run only on the
    // server, which drives clients through RPCs.
    if (!isServer)
      return;

        timer = new Stopwatch();
        m_StartWait = new WaitForSeconds(m_StartDelay);
        m_EndWait = new WaitForSeconds(m_EndDelay);
        StartCoroutine(GameLoop());
    StartCoroutine(showCountdown());

  }

  /// <summary>
  /// Example: after two runners have been added, the third call resets the counter to 0 and clears
  /// the list, so the list then holds only the new runner.
  /// </summary>
  public static void AddRunner(GameObject runner, GameObject renderers, string name, string localID) {

    if (runnersTotal >= 2) {
      runnersTotal = 0;
      CleanRunnerList();
    }

    runnersTotal++;
    PlayerManager player = new PlayerManager();
    player.m_Instance = runner;
    player.m_PlayerRenderers = renderers;
    player.m_PlayerName = name;
    player.m_LocalPlayerID = localID;
    // 9999 marks a runner that has not finished; GameLoop and GetGameWinner test for this exact
    // value.
    player.m_PlayerTime = 9999;
    player.m_IsWinner = false;
    player.Setup();

    m_Runners.Add(player);

  }

  /// <summary>
  /// Removes only the first entry whose instance matches; runnersTotal is left unchanged.
  /// </summary>
  public void RemoveRunner(GameObject runner) {

    PlayerManager player = null;
    foreach (PlayerManager p in m_Runners) {
      if (p.m_Instance == runner) {
        player = p;
        break;
      }
    }

    if (player != null) {
      m_Runners.Remove(player);
    }

  }

  public static void CleanRunnerList() {
    m_Runners.Clear();
  }

  /// <summary>
  /// Every entry with a matching ID is updated, not just the first.
  /// </summary>
  public void SetRunnerTime(string localID, float time) {
    for (int i = 0; i < m_Runners.Count; i++) {
      if (m_Runners[i].m_LocalPlayerID == localID) {
        m_Runners[i].m_PlayerTime = time;
      }
    }
  }

  public void SetCameraReady() {
    camerasReady++;
  }

  /// <summary>
  /// The flag is set locally and on every client via RPC; doCountdown polls it on each pass.
  /// </summary>
  public void SetFault() {
    Ixrario.PlayerPrefs.SetBool("fault", true);
    RpcDoFault();
  }

  /// <summary>
  /// After one second, checks every half second until both cameras are ready.
  /// </summary>
  IEnumerator showCountdown() {

    yield return new WaitForSeconds(1);

        while (true) {

      if (camerasReady >= 2) {

                // Compares the IDs with their first four characters removed. This indexing needs
                // at least two runners and IDs of at least four characters, or it throws.
                string id_1 = m_Runners[0].m_LocalPlayerID.Substring(4, (m_Runners[0].m_LocalPlayerID.Length) - 4);
                string id_2 = m_Runners[1].m_LocalPlayerID.Substring(4, (m_Runners[1].m_LocalPlayerID.Length) - 4);

                if(id_1 == id_2)
                {
                    print("* MISMO CORREDOR!!!!");

                    // On a duplicate, the host sends everyone back to the lobby; any other peer
                    // loads the main menu.
                    if (Ixrario.PlayerPrefs.GetBoolACT("iamServer")) 
                        LobbyManager.s_Singleton.ServerReturnToLobby();
                    else
                        SceneManager.LoadScene(GameVariables.sceneMainMenuKey);

                    yield break;
                }

                RpcdoCountdown();
        yield break;
      }

      yield return new WaitForSeconds(0.5f);
    }

  }

  [ClientRpc]
  void RpcdoCountdown() {
    StartCoroutine(doCountdown());
  }

  /// <summary>
  /// Runs on every client. Trace: shows 3 in red, waits 1 s, decrements to 2 and beeps; the white
  /// colour set after the decrement is replaced at the top of the next pass, so 2 shows in yellow,
  /// then 1 in green, then 0 shows "Go!" in cyan.
  /// </summary>
  IEnumerator doCountdown() {

    yield return new WaitForSeconds(1);

    for (int i = 0; i < m_Runners.Count; i++) {
      m_Runners[i].waitAnim();
    }

      _as.Play();

      if (countdownTXT != null) {
        countdownTXT.gameObject.SetActive(true);
        countdownTXT.text = cdNumb.ToString();
      }

      while (true) {

      // After a fault, cdNumb is 4, which matches no colour branch, so "Fault!" stays up for one
      // second before the count resumes at 3.
      if (Ixrario.PlayerPrefs.GetBool("fault")) {
        doFault();
      }

      if (cdNumb == 0) {

        _as.clip = shot;
        _as.Play();
        countdownTXT.color = Color.cyan;
        countdownTXT.text = "Go!";

        eventTime = 0;
        StartCoroutine(hideCountdown());

        started = true;

        // Only the server sends the enable RPC, so control is switched on once for all clients.
        if (isServer) {
          RpcEnableAllRunners();
        }

        yield break;
      } else {

        if (cdNumb == 3) {
          countdownTXT.color = Color.red;
        } else if (cdNumb == 2) {
          countdownTXT.color = Color.yellow;
        } else if (cdNumb == 1) {
          countdownTXT.color = Color.green;
        }

        yield return new WaitForSeconds(1);
        cdNumb--;

        _as.clip = beep;
        _as.Play();
        countdownTXT.color = Color.white;

        if (countdownTXT != null) {
          countdownTXT.text = cdNumb.ToString();
        }

      }

    }// End while true

  }

  /// <summary>
  /// Starting the stopwatch here ties race time zero to the moment "Go!" is shown.
  /// </summary>
  IEnumerator hideCountdown() {

    if (isServer) {
      timer.Start();
    }

    PlayerPrefs.SetString("gameState", "start");

    eventTime = 0;

    if (timerPanel != null) {
      timerPanel.SetActive(true);
    }

    timerTXT.gameObject.SetActive(true);

    // "Go!" stays visible for two seconds before the crowd loop replaces the beep clip.
    yield return new WaitForSeconds(2);
    countdownTXT.text = string.Empty;

    _as.clip = crowd;
    _as.loop = true;
    _as.Play();
  }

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

  void doFault() {
    // The flag is cleared first so that the next countdown pass does not trigger the fault again.
    Ixrario.PlayerPrefs.SetBool("fault", false);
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
  /// Polls every 0.25 s; haveWinner stays true only when more than one runner exists and none still
  /// holds 9999.
  /// </summary>
  IEnumerator GameLoop() {

    while (true) {

      yield return new WaitForSeconds(0.25f);

      if (m_Runners.Count > 1) {

        haveWinner = true;

        for (int i = 0; i < m_Runners.Count; i++) {
          if (m_Runners[i].m_PlayerTime == 9999) {
            haveWinner = false;
          }
        }

        if (haveWinner) {
          m_GameWinner = GetWinner();
          RpcRunnersLastAnim(m_GameWinner.m_LocalPlayerID);
          finished = true;
          // Times and winner flags are sent in list order, index 0 then index 1; the break below
          // makes this run once per race.
          RpcEndRace(m_Runners[0].m_PlayerTime, m_Runners[1].m_PlayerTime, m_Runners[0].m_IsWinner, m_Runners[1].m_IsWinner);

          if (PlayerPrefs.GetInt("guestLogin") == 0)
            RpcPrizing(m_GameWinner.m_LocalPlayerID, m_GameWinner.m_PlayerTime);
          break;
        }

      }
    }

  }

  IEnumerator RoundStarting() {

    RpcRoundStarting();

    yield return m_StartWait;

  }

  [ClientRpc]
  void RpcDisableAllRunners() {
    for (int i = 0; i < m_Runners.Count; i++) {
      m_Runners[i].DisableControl();
    }
  }

  [ClientRpc]
  void RpcEnableAllRunners() {
    enabling();
  }

  void enabling() {
    for (int i = 0; i < m_Runners.Count; i++) {
      m_Runners[i].EnableControl();
    }
  }

  [ClientRpc]
  void RpcDisableRunner(string id) {
    for (int i = 0; i < m_Runners.Count; i++) {
      if (m_Runners[i].m_LocalPlayerID == id) {
        m_Runners[i].DisableControl();
      }
    }
  }

  [ClientRpc]
  void RpcRunnersLastAnim(string idWinner) {
    for (int i = 0; i < m_Runners.Count; i++) {
      m_Runners[i].celebrationAnim(idWinner);
    }
  }

  [ClientRpc]
  void RpcSetClientTimer(float currTime) {
    if (timerTXT != null) {
      timerTXT.text = currTime.ToString("##0.000");
    }
  }

  [ClientRpc]
  void RpcEndRace(float timePlayer1, float timePlayer2, bool player1win, bool player2win) {

    // Each client checks whether runner 0 is its local player to decide which time is its own
    // score and which is the opponent's.
    bool firstIsMine = m_Runners[0].m_controller.isLocalPlayer;
    PlayerPrefs.SetFloat("playerScore", firstIsMine ? timePlayer1 : timePlayer2);
    PlayerPrefs.SetFloat("opponentTime", firstIsMine ? timePlayer2 : timePlayer1);

    // The two entries then swap values: index 0 receives the second runner's time and winner flag,
    // and index 1 the first's.
    m_Runners[0].m_PlayerTime = timePlayer2;
    m_Runners[0].m_IsWinner = player2win;

    m_Runners[1].m_PlayerTime = timePlayer1;
    m_Runners[1].m_IsWinner = player1win;

    finished = true;
  }

  [ClientRpc]
  void RpcDoFault() {
    Ixrario.PlayerPrefs.SetBool("fault", true);
  }

  [ClientRpc]
  void RpcRoundStarting() {
    ResetAllRunners();
    StartCoroutine(ClientRoundStartingFade());
  }

  /// <summary>
  /// Example: with m_StartDelay 3 the fade lasts 2.5 s, and runners are reset every frame during
  /// the first 1.25 s.
  /// </summary>
  IEnumerator ClientRoundStartingFade() {

    float elapsedTime = 0f;
    float wait = m_StartDelay - 0.5f;

    yield return null;

    while (elapsedTime < wait) {
      elapsedTime += Time.deltaTime;

      if ((elapsedTime / wait) < 0.5) {
        ResetAllRunners();
      }

      yield return null;
    }

  }

  void ResetAllRunners() {
    for (int i = 0; i < m_Runners.Count; i++) {
      m_Runners[i].Reset();
    }
  }

  IEnumerator RoundPlaying() {

    RpcRoundPlaying();

    while (!OneRunnerLeft()) {

      yield return null;
    }

  }

  [ClientRpc]
  void RpcRoundPlaying() {
    changeRunnerControl(true);
  }

  /// <summary>
  /// Counts runners whose renderer object is active; returns true for one or none, including an
  /// empty list.
  /// </summary>
  bool OneRunnerLeft() {

    int runnersLeft = 0;

    for (int i = 0; i < m_Runners.Count; i++) {

      if (m_Runners[i].m_PlayerRenderers.activeSelf) {
        runnersLeft++;
      }
    }

    return runnersLeft <= 1;
  }

  /// <summary>
  /// Only the true case acts; with false the loop changes nothing.
  /// </summary>
  void changeRunnerControl(bool active) {
    for (int i = 0; i < m_Runners.Count; i++) {
      if (active) {
        m_Runners[i].EnableControl();
      }
    }
  }

  IEnumerator RoundEnding() {

    m_GameWinner = GetGameWinner();

    RpcRoundEnding();

    yield return m_EndWait;

  }

  [ClientRpc]
  void RpcRoundEnding() {

    changeRunnerControl(false);

    StartCoroutine(ClientRoundEndingFade());
  }

  [ClientRpc]
  void RpcUpdateMessage(string msg) {
  }

  IEnumerator ClientRoundEndingFade() {

    float elapsedTime = 0f;
    float wait = m_EndDelay;

    while (elapsedTime < wait) {
      elapsedTime += Time.deltaTime;
      yield return null;
    }

  }

  /// <summary>
  /// Returns null unless every runner has a real time; otherwise returns the first runner holding
  /// the minimum.
  /// </summary>
  PlayerManager GetGameWinner() {

    runnerTimes.Clear();

    for (int i = 0; i < m_Runners.Count; i++) {

      if (m_Runners[i].m_PlayerTime != 9999) {
        runnerTimes.Add(m_Runners[i].m_PlayerTime);
      }
    }

    if (runnerTimes.Count == m_Runners.Count) {

      float winnerTime;
      winnerTime = runnerTimes.Min();

      for (int i = 0; i < m_Runners.Count; i++) {
        if (m_Runners[i].m_PlayerTime == winnerTime) {
          return m_Runners[i];
        }
      }

    }

    return null;


  }

  /// <summary>
  /// Ties go to the lower index. Example: times 12.3 and 11.8 make runner 1 the winner and set its
  /// m_IsWinner.
  /// </summary>
  PlayerManager GetWinner() {

    runnerTimes.Clear();

    for (int i = 0; i < m_Runners.Count; i++) {
      runnerTimes.Add(m_Runners[i].m_PlayerTime);
    }

    float winnerTime;
    winnerTime = runnerTimes.Min();

    for (int i = 0; i < m_Runners.Count; i++) {

      if (m_Runners[i].m_PlayerTime == winnerTime) {
        m_Runners[i].m_IsWinner = true;
        return m_Runners[i];
      }
    }

    return null;

  }

  [ClientRpc]
  void RpcPrizing(string idWinner, float playerTime) {
    giveOrRemovePrize(idWinner, playerTime);
  }

  void giveOrRemovePrize(string idWinner, float playerTime) {

    // "playerScore" is written by RpcEndRace, which the server sends before RpcPrizing.
    float timeR = PlayerPrefs.GetFloat("playerScore");
    bool heWon = false;

    idWinner = idWinner.Substring(4, (idWinner.Length) - 4);

    // The winner ID, with its first four characters removed, is matched as a substring of the
    // local player ID.
    if (GameVariables.playerIdKey.Contains(idWinner)) {
      heWon = true;
    }

    int amountSoft = Ixrario.PlayerPrefs.GetIntACT("coinsInMultip");

    int levelActual = int.Parse(GameVariables.levelKey);

    int valueTrophies = int.Parse(GameVariables.trophiesKey);
    int amountTrophies = 1;

    if (heWon) {
      amountTrophies = Ixrario.PlayerPrefs.GetIntACT("trophiesXMultip");
    }
    else {
      amountTrophies = Ixrario.PlayerPrefs.GetIntACT("trophiesXMultip") * -1;
    }

    // Trophies rise or fall by "trophiesXMultip" and are clamped at zero.
    valueTrophies += amountTrophies;
    if (valueTrophies < 0) {
      valueTrophies = 0;
    }
    GameVariables.trophiesKey = valueTrophies.ToString();

    string[] levelByTrophy = Ixrario.PlayerPrefs.GetStringArrayACT("Levels", ",");
    string[] trophyByLevel = Ixrario.PlayerPrefs.GetStringArrayACT("trophiesXLevel", ",");
    // The level and threshold arrays are aligned by index; if no threshold exceeds the trophies,
    // the last level applies.
    string newLevel = levelByTrophy[levelByTrophy.Length - 1];

    // Example: thresholds "0,10,25", levels "1,2,3" and 12 trophies: index 2 is the first above
    // 12, so the level is "2". A first threshold above the trophy count would index -1 and throw.
    for (int index = 0; index < trophyByLevel.Length; index++) {
      if (int.Parse(trophyByLevel[index]) > valueTrophies) {
        newLevel = levelByTrophy[index - 1];
        break;
      }
    }

    showLevelMsg = false;

    if (levelActual < int.Parse(newLevel)) {
      showLevelMsg = true;
    }

    GameVariables.levelKey = newLevel;


    StartCoroutine(saveInPlayFab(amountSoft, GameVariables.trophiesKey, newLevel, heWon));

    if (gmc_script != null)
      StartCoroutine(showMessages(amountTrophies, amountSoft.ToString(), newLevel, heWon));

    // Save the record time of the event
    int character = int.Parse(GameVariables.currentCharacterKey.Substring(1, 2));

    float recordEvent = 0;

    // The scene name picks which cached record is used; a zero record means none is stored yet, so
    // any time is saved.
    if (SceneManager.GetActiveScene().name.ToLower().Contains("event1")) {
      recordEvent = float.Parse(GameVariables.recordEvent[0]);
    }
    if (SceneManager.GetActiveScene().name.ToLower().Contains("event2")) {
      recordEvent = float.Parse(GameVariables.recordEvent[1]);
    }
    if (SceneManager.GetActiveScene().name.ToLower().Contains("event3")) {
      recordEvent = float.Parse(GameVariables.recordEvent[2]);
    }

    if ((recordEvent == 0) || (recordEvent > timeR)) {
      StartCoroutine(saveRecordInPlayFab(timeR, character, timeR));
    }

  }

  /// <summary>
  /// Messages are staged at 1.5 s, 4 s and 6.5 s; the currency message is shown only to the winner.
  /// </summary>
  IEnumerator showMessages(int amountTroph, string amountSoft, string amountLevel, bool heWon) {

    yield return new WaitForSeconds(1.5f);
    if (amountTroph < 0) {
      gmc_script.showTrophyMsg(false, amountTroph.ToString());
    }
    else {
      gmc_script.showTrophyMsg(true, amountTroph.ToString());
    }

    yield return new WaitForSeconds(2.5f);
    if (heWon)
      gmc_script.showSoftCurrMsg(amountSoft);

    yield return new WaitForSeconds(2.5f);
    if (showLevelMsg)
      gmc_script.showLevelMsg(amountLevel);

  }

  /// <summary>
  /// Trophies and level are saved first; soft currency is granted half a second later, and only to
  /// the winner.
  /// </summary>
  IEnumerator saveInPlayFab(int amountSoft, string valueTrophy,string valueLevel, bool heWon) {
    yield return new WaitForSeconds(1f);
    mpftrsnc_script.updateTrophiesAndLevel(valueTrophy, valueLevel);
    yield return new WaitForSeconds(0.5f);
    if (heWon)
      mpftrsnc_script.updateUserVC("SC", amountSoft, null, null, true);
  }

  /// <summary>
  /// Writes the record remotely and also updates the local cache, so later comparisons use the new
  /// time.
  /// </summary>
  IEnumerator saveRecordInPlayFab(float timeR, int charID, float runnerTime) {

    yield return new WaitForSeconds(2f);

    if (SceneManager.GetActiveScene().name.ToLower().Contains("event1")) {
      mpftrsnc_script.updateUserRecord("RecordEvent1", timeR.ToString(), "RecordEvent1Char", charID.ToString());
      GameVariables.recordEvent[0] = runnerTime.ToString();
    }
    if (SceneManager.GetActiveScene().name.ToLower().Contains("event2")) {
      mpftrsnc_script.updateUserRecord("RecordEvent2", timeR.ToString(), "RecordEvent2Char", charID.ToString());
      GameVariables.recordEvent[1] = runnerTime.ToString();
    }
    if (SceneManager.GetActiveScene().name.ToLower().Contains("event3")) {
      mpftrsnc_script.updateUserRecord("RecordEvent3", timeR.ToString(), "RecordEvent3Char", charID.ToString());
      GameVariables.recordEvent[2] = runnerTime.ToString();
    }

  }

  IEnumerator goHome() {
    yield return new WaitForSeconds(20);
    SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
  }

  //**APP PAUSED
  void OnApplicationPause(bool pauseStatus) {

    // Pausing abandons the race by loading the main menu.
    if (pauseStatus) {
      SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
    }
    else {
      Time.timeScale = 1;
    }

    print("**OnApplicationPause");

  }

  void FixedUpdate() {

    if (PlayerPrefs.GetString("gameState") == "init" || PlayerPrefs.GetString("gameState") == "end")
      return;

    if (isServer) {
      // Example: 12345 ms elapsed becomes 12.345, which is shown locally and sent to clients on
      // every physics step.
      eventTime = (float)timer.ElapsedMilliseconds * 0.001f;
      if (timerTXT != null) {
        timerTXT.text = eventTime.ToString("##0.000");
      }
      RpcSetClientTimer(eventTime);
    }


    if (finished) {

      if (isServer) {
        timer.Stop();
      }

      // Setting "end" makes later steps return early, so this block runs once per race on each
      // peer.
      PlayerPrefs.SetString("gameState", "end");

      if (gmc_script != null) {
        gmc_script.eventTransition(5.0f);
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

      string _eventName = string.Empty;
      // Needs a scene name of at least eleven characters; the six characters from index 5 go into
      // the analytics event name.
      _eventName = "LAN " + SceneManager.GetActiveScene().name.ToUpper().Substring(5, 6) + " - Player finished a competition";
      CustomEvents.AN_CharacterParamEvent(_eventName, GameVariables.playerIdKey, Ixrario.PlayerPrefs.GetString("currentRunnerName"));

      // Counts finished races in persistent preferences and saves them immediately.
      int raceEnded = Ixrario.PlayerPrefs.GetIntACT("raceEnded");
      raceEnded = raceEnded + 1;
      if (gmc_script != null) gmc_script.showAd = false;
      Ixrario.PlayerPrefs.SetIntACT("raceEnded", raceEnded);
      Ixrario.PlayerPrefs.saveACT();

    }
  }
}
