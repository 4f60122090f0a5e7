/*
 * Records a replay when a collider tagged Player or Opponent enters this trigger, and plays it
 * back after such a collider leaves. Progress is kept in Ixrario.PlayerPrefs keys: "recording"
 * blocks a second start, and "replayState" moves from init to recording, then playing, then ended.
 * Entry calls record(). A qualifying exit calls stop(), waits half a second, hides the main camera
 * and calls play(). FixedUpdate calls stopReplay once the manager reports STOPPED, and stopReplay
 * restores the camera and disables this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrario;
using UnityEngine.SceneManagement;
using PlayerPrefs = Ixrario.PlayerPrefs;

public class Recorder : MonoBehaviour
{

	private EZReplayManager replay_manager;
	private bool playingReplay;
	
	GameObject mainCamera;
	GUIManager _guiManager;
	
	void Start()
	{
		GameObject o = GameObject.Find("EZReplayManager");
		if (o != null) {
			this.replay_manager = o.GetComponent<EZReplayManager>();
		}
		
		GameObject oGUI = GameObject.Find("GUI");
		if (oGUI != null) {
			this._guiManager = oGUI.GetComponent<GUIManager>();
		}
		
		//reset
		PlayerPrefs.SetBoolACT("recording", false);
		PlayerPrefs.SetStringACT("replayState", "init");
		PlayerPrefs.SetBoolACT("theOtherArrived", false);
	}

	void OnTriggerEnter(Collider coll)
	{		
		// "recording" is only cleared in Start, so only the first qualifying entry starts a
		// recording.
		if (PlayerPrefs.GetBoolACT("recording")) return;

		if (coll.gameObject.tag == "Player" || coll.gameObject.tag == "Opponent") {
			if (this.replay_manager != null) {
				this.replay_manager.record();
				
				PlayerPrefs.SetBoolACT("recording", true);
				PlayerPrefs.SetStringACT("replayState", "recording");
				
				Debug.Log("replay: " + this.replay_manager.getCurrentAction());
			}			
		}
	}
	void OnTriggerExit(Collider coll)
	{
		// Outside scenes whose name contains "High Jump", the first exit only sets theOtherArrived
		// and returns, whatever its tag. With two runners, the first exit sets the flag and the
		// second stops the recording.
		if (!SceneManager.GetActiveScene().name.Contains("High Jump") && !PlayerPrefs.GetBoolACT("theOtherArrived"))
		{
			PlayerPrefs.SetBoolACT("theOtherArrived", true);
			return;
		}

		if (coll.gameObject.tag == "Player" || coll.gameObject.tag == "Opponent") {
			
			// Only a recording in progress is stopped, so exits after playback has been scheduled
			// do nothing.
			if (PlayerPrefs.GetStringACT("replayState") == "recording") {
				if (this.replay_manager != null) this.replay_manager.stop();

				StartCoroutine(delayToReplay());

				// This runs in the same frame, so the state is already "playing" before the
				// coroutine's delay ends.
				PlayerPrefs.SetStringACT("replayState", "playing");

				Debug.Log("replay: " + this.replay_manager.getCurrentAction());
			}			
		}
	}

	IEnumerator delayToReplay()
	{
		yield return new WaitForSeconds(0.5f);
		
		// The camera is kept so stopReplay can reactivate it. The tag search finds only active
		// objects, so it has to happen before the camera is deactivated.
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		if (mainCamera != null) mainCamera.SetActive(false);
		
		if (this.replay_manager != null) this.replay_manager.play (-2, true, false, true);
		
		// The flag is raised only after play() has been requested, so FixedUpdate does not see the
		// stopped state left by stop() and end the replay too early.
		playingReplay = true;
		if (this._guiManager != null) this._guiManager.setSkipButton(true);
	}
	
	public void stopReplay()
	{
		// The switch back to live view happens only if the manager is still in replay mode.
		if (this.replay_manager.getCurrentMode() == ViewMode.REPLAY) this.replay_manager.switchModeTo(ViewMode.LIVE);
		if (this._guiManager != null) this._guiManager.setSkipButton(false);
		
		if (this.mainCamera != null)	this.mainCamera.SetActive(true);
		
		this.playingReplay = false;
		
		PlayerPrefs.SetStringACT("replayState", "ended");
		
		// Disabling the component stops FixedUpdate and OnGUI from running again.
		this.enabled = false;
	}
	
	void FixedUpdate()
	{		
		if (this.replay_manager != null && this.playingReplay && this.replay_manager.getCurrentAction() == ActionMode.STOPPED) {
			this.stopReplay();
		}
	}
	
	void OnGUI()
	{
		if (this.playingReplay) {
		
			GUI.skin.label.fontSize = Mathf.RoundToInt(40);
			GUI.skin.label.fontStyle = FontStyle.Bold;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			
			// PingPong makes alpha rise from 0 to 1 and fall back each second. At Time.time 0.75,
			// the value 1.5 folds back to 0.5.
			float alpha = Mathf.PingPong(Time.time * 2, 1);
			// A black copy 2 px left of and 2 px below the white text acts as its drop shadow.
			GUI.color = Color.black;
			GUI.Label(new Rect(18, Screen.height - 68, 300, 60), "REPLAY >>");
			GUI.color = new Color(1, 1, 1, alpha);
	        GUI.Label(new Rect(20, Screen.height - 70, 300, 60), "REPLAY >>");

		}
	}
}
