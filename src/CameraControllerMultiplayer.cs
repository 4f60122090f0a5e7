/*
 * Plays an intro camera fly-through along the cameraPos transforms, then a closing shot near the
 * leading runner. Start builds an iTweenPath from the cameraPos positions and adds a disabled
 * MoveTo. In LAN mode a coroutine polls twice a second for objects tagged "Player" and then
 * "Opponent". Once both are found, startMoveCamera enables MoveTo for moveDuration, calls the GUI
 * manager's setGUI, removes both components and sets start. cameraEndAnim later adds a new
 * two-node path and MoveTo, and sets ending so Update keeps the camera aimed at the player.
 */
using UnityEngine;
using System.Collections;
using PlayerPrefs = Ixrario.PlayerPrefs;

public class CameraControllerMultiplayer : MonoBehaviour {

	private GameObject player;
	private PlayerControllerCampaign playerCtrl_script;
	private GameObject opponent;
	private OpponentController oppCtrl_script;
	private GameManagerCampaign _gm;
	private GameManagerMultiplayer _gmMultip;
	private GUIManagerCampaign _guiManager;
	private float diffPosX;
	private float diffPosY;
	private GameObject playerPos;
	/// <summary>
	/// Counted up by searchRunners; reaching 2 starts the fly-through.
	/// </summary>
	[HideInInspector]
	public int runnersCount;
	/// <summary>
	/// Becomes true only after the intro components are removed, and is cleared again when endAnim
	/// begins.
	/// </summary>
	[HideInInspector]
	public bool start;
	private bool ending = false;

	[Header("[ CAMERA PATH ]")]
	[Space(2)]
	public Transform[] cameraPos;
	/// <summary>
	/// Copied into MoveTo and also waited on in startMoveCamera, so the wait matches the move
	/// length.
	/// </summary>
	public float moveDuration = 3f;

	// Use this for initialization
	void Start () {

		runnersCount = 0;

		GameObject gmInst = GameObject.Find ("GameManager");

		if (gmInst != null) {
			
			_gm = gmInst.GetComponent<GameManagerCampaign> ();
			_gmMultip = gmInst.GetComponent<GameManagerMultiplayer> ();
		
		}
		
		GameObject guiInst = GameObject.Find ("GUI");
		
		if (guiInst != null) {
			
			_guiManager = guiInst.GetComponent<GUIManagerCampaign> ();
			
		}

		iTweenPath ip = gameObject.AddComponent<iTweenPath> ();

		if (ip != null) {

			// Matches the node count to the nodes added below; every cameraPos entry must be
			// assigned or Start stops here.
			ip.nodeCount = cameraPos.Length;

			for (int i = 0; i < cameraPos.Length; i++) {

				ip.nodes.Add (cameraPos [i].position);

			}

			gameObject.AddComponent<MoveTo> ();

			gameObject.GetComponent<MoveTo> ().duration = this.moveDuration;
			// Kept off until both runners are found, so the camera holds still until then.
			gameObject.GetComponent<MoveTo> ().enabled = false;

			// Outside LAN mode the search never starts, so the fly-through is not triggered from
			// here.
			if (PlayerPrefs.GetBoolACT ("isLanMode")) {

				StartCoroutine (searchRunners());

			}

		}

	}

	IEnumerator searchRunners() {

		string tagSearch = "Player";
		GameObject runner = null;

		while (true) {

			// Checked before searching, so the move starts on the pass after the second runner is
			// found, half a second later.
			if (runnersCount >= 2) {

				StartCoroutine (startMoveCamera ());

				yield break;

			}

			// The first hit is stored as player; tagSearch then switches, so every later hit
			// counts as the opponent.
			runner = GameObject.FindGameObjectWithTag (tagSearch);

			if (runner != null) {

				if (tagSearch == "Player") player = runner; else opponent = runner;
				tagSearch = "Opponent";
				runnersCount++;
				runner = null;

			}

			yield return new WaitForSeconds (0.5f);

		}

	}

	IEnumerator startMoveCamera() {

		// Timeline: 1 s pause, MoveTo runs, and after moveDuration plus a 1 s hold it is disabled;
		// with moveDuration 3 that is 5 s after this starts.
		yield return new WaitForSeconds (1f);
		transform.GetComponent<MoveTo> ().enabled = true;

		yield return new WaitForSeconds (this.moveDuration);

		yield return new WaitForSeconds (1f);
		transform.GetComponent<MoveTo> ().enabled = false;

		if (_guiManager != null) {
			_guiManager.setGUI();
		}

		yield return new WaitForSeconds (0.5f);

		iTweenPath ip = transform.GetComponent<iTweenPath> ();
		if (ip != null) {
			Destroy (ip);
		}

		MoveTo mv = transform.GetComponent<MoveTo> ();
		if (mv != null) {
			Destroy (mv);
		}

		// Set last, so anything reading start sees true only once the path components are gone.
		start = true;

	}

	public void cameraEndAnim() {

		StartCoroutine (endAnim ());

	}

	IEnumerator endAnim() {

		yield return new WaitForSeconds (2f);

		start = false;
		ending = true;

		// Stays 0 if either runner was never found.
		float posXcam = 0f;

		// Frames 4 units ahead of the runner who is further along, as searchRunners found them.
		if (player != null && opponent != null) {
			
			if (player.transform.position.x > opponent.transform.position.x) {

				posXcam = player.transform.position.x + 4f;

			} else {

				posXcam = opponent.transform.position.x + 4f;

			}

		}

		iTweenPath ip = gameObject.AddComponent<iTweenPath> ();

		if (ip != null) {

			// Two nodes descend from height 2.5 at z -3.5 to 1.5 at z -1.4; a fresh MoveTo is
			// needed because startMoveCamera destroyed the earlier one.
			ip.nodeCount = 2;
			ip.nodes.Add(new Vector3(posXcam, 2.5f, -3.5f));
			ip.nodes.Add(new Vector3(posXcam, 1.5f, -1.4f));

			gameObject.AddComponent<MoveTo> ();

			transform.GetComponent<MoveTo> ().duration = 3f;
			transform.GetComponent<MoveTo> ().enabled = true;

		}

	}

	IEnumerator seePlayer() {
		
		while (true) {
			
			if (player != null) {
				
				if (player.GetComponent<PlayerController> ().onFloor == true) {
					transform.LookAt (new Vector3 (player.transform.position.x, player.transform.position.y + 0.75f, player.transform.position.z));
				}
				
			}
			
			yield return new WaitForSeconds (0.5f);
			
		}
		
	}

	void Update() {

		if (ending == true && player != null) {

			// Runs every frame while ending, aiming 0.4 above the player's position.
			transform.LookAt (new Vector3(player.transform.position.x, player.transform.position.y + 0.4f, player.transform.position.z));

			return;

		}

	}

}
