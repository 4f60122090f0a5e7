/*
 * Runs a networked race: it registers runners, counts down to the start, times the event and picks
 * the winner. On the server, Start launches GameLoop and, after one second, tells every client to
 * run the countdown. The client countdown beeps from 3 to 0, enables every runner's control and
 * sets the static started flag. Finish times arrive through SetRunnerTime. GameLoop polls until
 * every runner has a time, then sends the fastest runner's ID to all clients and sets finished.
 * FixedUpdate advances eventTime only while the "gameState" preference is neither "init" nor "end"
 * and finished is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

public class GameManager : NetworkBehaviour
{
	public static GameManager s_Instance;
	public float m_StartDelay = 3f;
	public float m_EndDelay = 3f;

	/// <summary>
	/// Static, so every GameManager instance shares the same runners, and so does AddRunner, which
	/// is itself static.
	/// </summary>
	public static List<PlayerManager> m_Runners = new List<PlayerManager> ();

	private List<float> runnerTimes = new List<float>();
	private PlayerManager m_GameWinner;
	private WaitForSeconds m_StartWait;
	private WaitForSeconds m_EndWait;

	[Header("[ SETTINGS ]")]
	[Space(2)]
	public bool replay;

	[Space(2)]
	[Header("[ GUI ]")]
	public Text timerTXT;
	public Text countdownTXT;
	public Text heightTXT;
	public Text attemptTXT;
	GUIManager _guiManager;
	CameraController _cameraCtrl;
	PlayerController player_Ctrl;

	private int cdNumb = 3;

	/// <summary>
	/// Static and not synced, so each process sets its own copy when its countdown reaches "Go!".
	/// </summary>
	[HideInInspector] public static bool started = false;
	/// <summary>
	/// Set by the server in GameLoop and synced to clients, where it stops the timer in
	/// FixedUpdate.
	/// </summary>
	[SyncVar] [HideInInspector] public bool finished = false;
	bool haveWinner;

	[Header("[ SOUNDS ]")]
	[Space(2)]
	public AudioClip beep;
	public AudioClip shot;
	public AudioClip crowd;
	public AudioClip cry;
	public AudioClip celebration;
	public AudioClip faultSound;
	AudioSource _as;

	/// <summary>
	/// Race clock in seconds. Zeroed at "Go!" and advanced in FixedUpdate.
	/// </summary>
	[SyncVar] public float eventTime;

	private void Awake() {
		s_Instance = this;
		_as = GetComponent<AudioSource> ();
		_as.clip = beep;
	}

	[ServerCallback]
	private void Start() {
		if(!NetworkServer.active) return;
		m_StartWait = new WaitForSeconds(m_StartDelay);
		m_EndWait = new WaitForSeconds(m_EndDelay);
		StartCoroutine(GameLoop());
		StartCoroutine(showCountdown());

		// "init" keeps FixedUpdate from advancing the clock until hideCountdown switches the state
		// to "start".
		PlayerPrefs.SetString ("gameState", "init");
	}

	/// <summary>
	/// Wraps the runner's objects, name and ID in a new PlayerManager, runs its Setup and appends
	/// it to the shared list.
	/// </summary>
	public static void AddRunner(GameObject runner, GameObject renderers, string name, string localID) {
		PlayerManager rn = new PlayerManager ();
		rn.m_Instance = runner;
		rn.m_PlayerRenderers = renderers;
		rn.m_PlayerName = name;
		rn.m_LocalPlayerID = localID;
		// 9999 marks a runner with no finish time yet; GameLoop and GetGameWinner test for exactly
		// this value.
		rn.m_PlayerTime = 9999;
		rn.m_IsWinner = false;
		rn.Setup ();
		m_Runners.Add (rn);
	}

	/// <summary>
	/// Every entry with a matching ID gets the time, so duplicate IDs would all be updated.
	/// </summary>
	public void SetRunnerTime(string localID, float time) {
		for (int i = 0; i < m_Runners.Count; i++) {
			if(m_Runners[i].m_LocalPlayerID == localID) {
				m_Runners [i].m_PlayerTime = time;
			}
		}
	}

	private IEnumerator showCountdown() {
		yield return new WaitForSeconds (1);
		RpcdoCountdown ();
	}

	[ClientRpc]
	private void RpcdoCountdown() {
		StartCoroutine (doCountdown ());
	}

	IEnumerator doCountdown()
	{
		// Combined with the server's one-second delay, the first beep comes about six seconds
		// after Start.
		yield return new WaitForSeconds (5);
		_as.Play ();
		if (countdownTXT != null) {
			countdownTXT.gameObject.SetActive(true);
			countdownTXT.text = cdNumb.ToString ();
		}
			
		while (true)
		{
			// Checked once per tick, before the zero test, so a fault on the last tick restarts
			// the count instead of starting the race.
			if (Ixrario.PlayerPrefs.GetBool ("fault")) {
				doFault ();
			}

			// From cdNumb 3 the display reads 3, 2, 1 at one-second steps, then "Go!" on the
			// iteration after it reaches 0.
			if (cdNumb == 0) {
				_as.clip = shot;
				_as.Play ();
				countdownTXT.color = Color.red;
				countdownTXT.text = "Go!";

				eventTime = 0;
				StartCoroutine (hideCountdown());

				started = true;

				RpcEnableAllRunners ();
				break;
			} else {						
				yield return new WaitForSeconds(1);
				cdNumb--;
				_as.clip = beep;
				_as.Play ();
				countdownTXT.color = Color.white;
				if (countdownTXT != null) {
					countdownTXT.text = cdNumb.ToString ();
				}
			}
		}
	}

	IEnumerator hideCountdown() {
		PlayerPrefs.SetString ("gameState", "start");
		eventTime = 0;
		timerTXT.gameObject.SetActive (true);
		yield return new WaitForSeconds (2);
		countdownTXT.text = string.Empty;

		_as.clip = crowd;
		_as.loop = true;
		_as.Play ();
	}
		
	public void winnerSound() {
		_as.clip = celebration;
		_as.loop = false;
		_as.Play ();
	}

	public void loserSound() {
		_as.clip = cry;
		_as.loop = false;
		_as.Play ();
	}

	private void doFault() {
		Ixrario.PlayerPrefs.SetBool ("fault", false);
		// Set to 4 because the next pass waits one second and then decrements, so "Fault!" shows
		// for a second before the count restarts at 3.
		cdNumb = 4;
		countdownTXT.color = Color.red;
		if (countdownTXT != null) {
			countdownTXT.text = "Fault!";
		}
		_as.clip = faultSound;
		_as.loop = false;
		_as.Play ();
	}

	private IEnumerator GameLoop() {
		while (true) {
			// Polled every quarter second rather than every frame.
			yield return new WaitForSeconds (0.25f);
			// With a single runner this condition never holds, so no winner is ever chosen.
			if (m_Runners.Count > 1) {
				haveWinner = true;
				for (int i = 0; i < m_Runners.Count; i++) {
					// Any runner still at the 9999 sentinel means the race is not over. For
					// example, times 12.3 and 9999 keep waiting, while 12.3 and 11.8 end the race.
					if(m_Runners[i].m_PlayerTime == 9999) {
						haveWinner = false;
					}
				}
				if(haveWinner) {
					m_GameWinner = GetWinner();
					RpcRunnersLastAnim(m_GameWinner.m_LocalPlayerID);
					finished = true;
					yield break;
				}
			}
		}

	}

	private IEnumerator RoundStarting() {
		RpcRoundStarting ();
		yield return m_StartWait;
	}

	[ClientRpc]
	private void RpcDisableAllRunners() {
		for (int i = 0; i < m_Runners.Count; i++) {
			m_Runners [i].DisableControl ();
		}
	}

	[ClientRpc]
		private void RpcEnableAllRunners() {
		enabling ();
	}

		void enabling() {
		for (int i = 0; i < m_Runners.Count; i++) {
			m_Runners [i].EnableControl ();
		}
	}

	[ClientRpc]
	private void RpcDisableRunner(string id) {
		for (int i = 0; i < m_Runners.Count; i++) {
			if(m_Runners [i].m_LocalPlayerID == id) {
				m_Runners [i].DisableControl ();
			}
		}
	}

	[ClientRpc]
	private void RpcRunnersLastAnim(string idWinner) {
		for (int i = 0; i < m_Runners.Count; i++) {
			m_Runners [i].celebrationAnim (idWinner);
		}
	}

	[ClientRpc]
	private void RpcRoundStarting() {
		ResetAllRunners ();
		StartCoroutine(ClientRoundStartingFade());
	}

	private IEnumerator ClientRoundStartingFade() {
		float elapsedTime = 0;
		// With the default start delay of 3, this fades over 2.5 seconds.
		float wait = m_StartDelay - 0.5f;

		yield return null;

		while (elapsedTime < wait) {
			elapsedTime += Time.deltaTime;
			// Runners are reset every frame during the first half of the fade, which is 1.25
			// seconds with the defaults.
			if ((elapsedTime / wait) < 0.5f) {
				ResetAllRunners ();
			}
			yield return null;
		}
	}

	void ResetAllRunners() {
		for (int i = 0; i < m_Runners.Count; i++) {
			m_Runners [i].Reset ();
		}
	}

	private IEnumerator RoundPlaying() {
		RpcRoundPlaying ();
		while (!OneRunnerLeft()) {
			yield return null;
		}
	}

	[ClientRpc]
	private void RpcRoundPlaying() {
		changeRunnerControl (true);
	}

	private bool OneRunnerLeft() {
		int numRunnersemaining = 0;
		for (int i = 0; i < m_Runners.Count; i++) {
			if(m_Runners [i].m_PlayerRenderers.activeSelf) {
				numRunnersemaining++;
			}
		}
		// Counts runners whose renderers are active, so the check holds once one runner or none is
		// still shown.
		return numRunnersemaining <= 1;
	}

	private void changeRunnerControl(bool active) {
		for (int i = 0; i < m_Runners.Count; i++)
		{
			if (active) {
				m_Runners[i].EnableControl();
			}
		}
	}
		
	private IEnumerator RoundEnding() {
		m_GameWinner = GetGameWinner();
		RpcRoundEnding ();
		yield return m_EndWait;
	}

	[ClientRpc]
	private void RpcRoundEnding() {
		changeRunnerControl(false);
		StartCoroutine(ClientRoundEndingFade());
	}

	[ClientRpc]
	private void RpcUpdateMessage(string msg) {
	}

	IEnumerator ClientRoundEndingFade() {
		float elapsedTime = 0;
		float wait = m_EndDelay;

		while (elapsedTime < wait) {
			elapsedTime += Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// Leaves out unfinished runners and returns a runner only if all have times. The first runner
	/// with the minimum time wins ties; otherwise it returns null.
	/// </summary>
	private PlayerManager GetGameWinner() {
		Debug.Log ("- get winner");
		runnerTimes.Clear();
		for (int i = 0; i < m_Runners.Count; i++) {
			if(m_Runners[i].m_PlayerTime != 9999) {
				runnerTimes.Add (m_Runners [i].m_PlayerTime);
			}
		}

		if(runnerTimes.Count == m_Runners.Count) {
			float bestTime = runnerTimes.Min ();

			Debug.Log ("- mejor tiempo: " + bestTime);
			for (int i = 0; i < m_Runners.Count; i++) {
				if(m_Runners [i].m_PlayerTime == bestTime) {
					return m_Runners [i];
				}
			}			
		}

		return null;
	}

	/// <summary>
	/// Uses every runner's time, including any 9999 left. GameLoop calls it only after all times
	/// are set and with more than one runner, so Min never sees an empty list. The first runner
	/// matching the best time is marked as winner.
	/// </summary>
	private PlayerManager GetWinner() {
		runnerTimes.Clear();
		for (int i = 0; i < m_Runners.Count; i++) {
			runnerTimes.Add (m_Runners [i].m_PlayerTime);
		}

		float bestTime = runnerTimes.Min ();

		for (int i = 0; i < m_Runners.Count; i++) {
			if(m_Runners [i].m_PlayerTime == bestTime) {
				m_Runners [i].m_IsWinner = true;
				return m_Runners [i];
			}
		}	

		return null;
	}

	/// <summary>
	/// Timer step: it skips while the race has not begun, has been ended through preferences, or
	/// the server has marked it finished.
	/// </summary>
	void FixedUpdate() {
		//status
		if (PlayerPrefs.GetString ("gameState") == "init" || PlayerPrefs.GetString ("gameState") == "end" || finished) {			
			return;
		} else {			
			// Inside FixedUpdate, Time.deltaTime gives the fixed timestep, so the clock advances
			// by that amount on each physics step.
			eventTime = eventTime + Time.deltaTime;
			PlayerPrefs.SetFloat ("eventTime", eventTime);

			if (timerTXT != null) {
				// Three decimals, so 12.3456 shows as "12.346".
				timerTXT.text = eventTime.ToString("0.000");
			}
		}
	}
}
