/*
 * Networked HUD for one runner's touch controls. Start hides the touch area, jump button and
 * stamina bar; showControls shows them again after 5 seconds, depending on scene name and
 * platform. Input arrives as strings through getTouches, on the local player only. touchInterval
 * clears the touch count every half second, and Update decelerates the linked PlayerController
 * when no run touch came in the current window. linkGUI must run after player is set.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class GUIPlayer : NetworkBehaviour {

	[HideInInspector]
	public GameObject player;
	private PlayerController _pc;
	public RectTransform touchGUI;
	public RectTransform stamineGUI;
	public Button btnJump;

	/// <summary>
	/// Touches in the current half-second window; any nonzero value stops Update from decelerating
	/// until the next reset.
	/// </summary>
	private int touches;
	private int touchesTotal;
	private bool started = false;

	// Use this for initialization
	void Start () {

		NetworkIdentity ni = GetComponent<NetworkIdentity> ();
		if (ni != null) {

			ni.ForceSceneId (0);

		}
		
		StartCoroutine (touchInterval());

		if (touchGUI != null) {
			touchGUI.gameObject.SetActive (false);
		}

		if (btnJump != null) {
			btnJump.gameObject.SetActive (false);
		}

		if (stamineGUI != null) {
			stamineGUI.gameObject.SetActive (false);
		}

		StartCoroutine (showControls());

	}
	
	public void linkGUI() {

		_pc = player.GetComponent<PlayerController> ();

	}

	IEnumerator touchInterval() {

		while (true) {

			touches = 0;

			yield return new WaitForSeconds (0.5f);

		}

	}

	public void hideControls() {

		if (touchGUI != null) {
			touchGUI.gameObject.SetActive (false);
		}

		if (btnJump != null) {
			btnJump.gameObject.SetActive (false);
		}

		if (stamineGUI != null) {
			stamineGUI.gameObject.SetActive (false);
		}

	}

	IEnumerator showControls() {

		yield return new WaitForSeconds (5f);

		// Scenes whose name contains "400" get the stamina bar on every platform.
		if (SceneManager.GetActiveScene().name.Contains("400")) {

			if (stamineGUI != null) {
				stamineGUI.gameObject.SetActive (true);
			}

		}

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {

			if (touchGUI != null) {
				touchGUI.gameObject.SetActive (true);
			}

			if (SceneManager.GetActiveScene().name.Contains("110") || SceneManager.GetActiveScene().name.Contains("Event2") || SceneManager.GetActiveScene().name.Contains("High") || SceneManager.GetActiveScene().name.Contains("Long")) {

				if (btnJump != null) {
					btnJump.gameObject.SetActive (true);
				}

			}

		}

	}

	void Update () {

		if (GameManagerLan.started == false) {
			return;
		}
		
		if (_pc == null) {
			return;
		}
		
		if (touches == 0) {
			
			// Only runs once GameManagerLan.started is true and linkGUI has set _pc.
			_pc.desaceleration ();
			
		}
		
	}

	public void getTouches(string action) {

		if (!isLocalPlayer) {
			return;
		}
		
		Debug.Log ("- action: " + action);

		switch (action) {

		case "run":

			// startAnim fires on the first run touch only.
			if (started == false) {

				_pc.startAnim ();
				started = true;

			}

			touches++;
			touchesTotal++;

			_pc.aceleration ();

			break;

		case "jump":

			_pc.jumpAnim();

			break;

		}

	}

	void UNetVersion() {}

	public override bool OnSerialize (NetworkWriter writer, bool forceAll)
	{
		bool isChanged = false;

		return isChanged;
	}

	public override void OnDeserialize (NetworkReader reader, bool initialState)
	{

	}

}
