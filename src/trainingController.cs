/*
 * Runs a jump-rope training round for the player object. Awake creates and links the GUI, and
 * linkRopeScript must later supply the rope before Update or jumpAnim do anything. Update watches
 * the rope's X angle to count clears and detect hits. jumpAnim raises the jump bool, and
 * releaseJump clears it shortly after with a dust effect. A hit goes through doFault and the
 * restartGame coroutine. FixedUpdate drains stamina and switches to the tired face and crying
 * particles below percToTired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class trainingController : MonoBehaviour {
	
	public GameObject _GUI;
	GUIPlayerTraining _guiPlayer;

	public GameObject dustParticle;
	GameObject _dust;

	public GameObject cryParticle;
	GameObject _cry;
	public Transform cryPos;

	public AudioClip jumpSound;
	public AudioClip knockSound;
	public AudioClip ughSound;

	Animator _anim;
	AudioSource _as;

	[HideInInspector]
	public ropeController ra_script;
	GameObject _rope;

	bool fault;
	bool adding;

	int faults;
	int jumps;
	int points;
	int multiplier = 1;

	/// <summary>
	/// Stamina value below which the fatigue face takes over; the fail and jump faces are only set
	/// above it.
	/// </summary>
	float percToTired = 0.2f;

	Vector3 posInit;

	digitBlendShapes digit_BS;

	System.Random rndDelay = new System.Random();

	void Awake () {
		_anim = GetComponent <Animator> ();
		_as = GetComponent <AudioSource> ();
		GameObject guiInstance = Instantiate(_GUI);
		guiInstance.name = "GUI_Player";
		if(guiInstance != null) {
			_guiPlayer = guiInstance.GetComponent <GUIPlayerTraining> ();
			_guiPlayer.linkGUI(this);
		}
	}
	
	void Start () {
		if(dustParticle != null) {
			_dust = Instantiate(dustParticle);
			_dust.name = "dustParticle";
			_dust.transform.position = Vector3.zero;
			_dust.SetActive (false);
		}
		if(cryParticle != null) {
			_cry = Instantiate(cryParticle);
			_cry.name = "cryParticle";
			_cry.transform.position = cryPos.position;
			_cry.SetActive (false);
		}
		posInit = transform.position;
		digit_BS = this.GetComponentInChildren <digitBlendShapes> ();
		if(digit_BS != null) {
			digit_BS.jumpFaceBS = true;
			StartCoroutine (digit_BS.closeEyes ());
		}
	}

	public void linkRopeScript(ropeController rc, GameObject ropeGO) {
		ra_script = rc;
		_rope = ropeGO;
		if(_guiPlayer != null) { _guiPlayer.linkRope(ra_script); }
	}

	void releaseJump() {
		if(_dust != null) { StartCoroutine (smokeEffect()); }
		_anim.SetBool("jump", false);
	}

	/// <summary>
	/// A fault lasts about 3.15 s in total: the fail pose clears after 0.15 s, the countdown starts
	/// 2 s later, and jumps are accepted again 1 s after that.
	/// </summary>
	IEnumerator restartGame() {
		yield return new WaitForSeconds (0.15f);
		_anim.SetBool ("fail", false);
		transform.position = posInit;
		if(_rope != null) { _rope.transform.localRotation = Quaternion.Euler(new Vector3(-140, _rope.transform.localRotation.y, _rope.transform.localRotation.z)); }
		yield return new WaitForSeconds(2f);
		if(_guiPlayer != null) { _guiPlayer.startCountdown(0); }
		if(_guiPlayer != null && _guiPlayer.percStamina > percToTired && digit_BS != null) {
			digit_BS.cleanFaces ();
			digit_BS.jumpFaceBS = true;
		}
		yield return new WaitForSeconds(1f);
		fault = false;
	}

	public void addJumps() {
		jumps++;
		if(_guiPlayer != null) { _guiPlayer.jumpsText.text = jumps.ToString(); }
		if(ra_script != null) { ra_script.increaseSpeed(); }
		// Every fifth jump scores the current multiplier and then raises it, so jumps 5, 10 and 15
		// add 1, 2 and 3 for 6 points.
		float res = jumps % 5;
		if(res == 0) {
			points += multiplier;
			multiplier++;
			if(_guiPlayer != null) { _guiPlayer.pointsText.text = points.ToString(); }
		}
	}
	
	void doFault() {
		faults++;
		multiplier = 1;
		if(_guiPlayer != null) { _guiPlayer.faultsText.text = faults.ToString(); }
		jumps = 0;
		if(_guiPlayer != null) { _guiPlayer.jumpsText.text = jumps.ToString(); }
		// Blocks new jumps and further faults until restartGame clears it.
		fault = true;
		_anim.SetBool("fail", true);
		if(_as != null) { 
			if(_as.isPlaying && _as.clip == knockSound) { _as.Stop (); }
			_as.clip = ughSound;
			_as.Play (); 
		}
		if(_guiPlayer != null && _guiPlayer.percStamina > percToTired && digit_BS != null) {
			digit_BS.cleanFaces ();
			digit_BS.failFaceBS = true;
		}
		if(_guiPlayer != null) { _guiPlayer.lessStamina(0.05f); }
		if(ra_script != null) { ra_script.stopRope(); }
		StartCoroutine (restartGame());
	}

	IEnumerator smokeEffect() {
		if(_dust.activeSelf) { _dust.SetActive (false); }
		yield return new WaitForSeconds(0.15f);
		_dust.SetActive (true);
		if(_as != null && !_as.isPlaying) {
			_as.clip = knockSound;
			_as.Play ();
		}
		yield return new WaitForSeconds(2f);
		_dust.SetActive (false);
	}

	IEnumerator cryLoop() {
		while(true) {
			// Next(2,5) returns 2, 3 or 4, so each on or off phase lasts 2 to 4 whole seconds.
			yield return new WaitForSeconds(rndDelay.Next(2,5));
			_cry.SetActive(true);
			yield return new WaitForSeconds(rndDelay.Next(2,5));
			_cry.SetActive(false);
		}
	}

	public void jumpAnim() {
		if(_anim == null || ra_script == null || _rope == null) { return; }
		if(_anim.GetBool("jump") || fault) { return; }
		_anim.SetBool ("jump", true);
		if(_as != null) {
			_as.clip = jumpSound;
			_as.Play ();
		}
		// Called by name through Invoke, so renaming releaseJump stops the jump from being
		// released.
		Invoke("releaseJump", 0.2f);
	}

	void Update () {
		if(_anim == null || ra_script == null || _rope == null) { return; }

		// Logica para saber si se sumo salto y si se cayo
		if(ra_script.started) {
			// The rope near 0° with the player below 0.1 local height counts as a hit.
			// eulerAngles.x wraps to the 0–360 range, hence the two ranges.
			if((_rope.transform.eulerAngles.x > 0 && _rope.transform.eulerAngles.x < 5) || (_rope.transform.eulerAngles.x > 355 && _rope.transform.eulerAngles.x < 360)) {
				if(ra_script.inFloor) {
					if(this.transform.localPosition.y < .1f && !fault) {
						doFault ();
					}
				}
			}
			else if(_rope.transform.eulerAngles.x > 330 && _rope.transform.eulerAngles.x < 345) {
				// adding makes each pass through 330–345° count once. It is cleared only when the
				// angle leaves both windows.
				if(!adding && ra_script.inFloor) {
					adding = true;
					addJumps ();
				}
			}
			else { adding = false; }
		}
	}

	void FixedUpdate() {
		if(_guiPlayer != null) {
			// At Unity's default 0.02 s fixed step this passes 0.0002 per step, or 0.01 per
			// second, to lessStamina.
			if(ra_script.started) { _guiPlayer.lessStamina(Time.fixedDeltaTime/100); }
			if(_guiPlayer.percStamina < percToTired && digit_BS != null) {
				// The crying loop starts only on the step where fatigueFaceBS is still false.
				if(!digit_BS.fatigueFaceBS) {
					digit_BS.cleanFaces();
					if(_cry != null) { StartCoroutine (cryLoop ()); }
				}
				digit_BS.fatigueFaceBS = true;
			}
		}
	}
}
