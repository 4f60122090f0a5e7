/*
 * Runs one swimmer through a race. Start gathers components, spawns the particle effects and the
 * GUI, and takes speedLimit from stored skill data. jumpAnim moves the root along a five-node dive
 * path, then startSwimming hands the root to the Rigidbody and sets starting, which gates most
 * other logic. The public methods push the body with impulses and switch Animator booleans, while
 * trigger colliders drive the flag turn, a scripted sink and rise, and the finish, where eventTime
 * is compared with opponentTime. FixedUpdate swaps particles, runs the scripted sink and rise, and
 * maps body speed to animation speed and swim-sound pitch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerControllerSwimming : MonoBehaviour {

	[Header("[ GAMEOBJECTS ]")] 
	[Space(2)]
	
	public GameObject character;

	public GameObject m_GUI;
	private Animator _anim;
	private Rigidbody _rb;
	private AudioSource _as;

	private GameManagerCampaign _gm;

	private BlendshapesManager _blends_script;
	private GUIPlayerSwimming _guiPlayer;

	public GameObject splashParticle;
	public GameObject skimParticle;
	public GameObject idleParticle;
	private GameObject _skimP;
	private GameObject _idleP;
	private GameObject _floor;
	private GameObject _camera;
	private CameraController camctrl_script;

	[Space(2)]
	[Header("[ SOUNDS ]")] 
	public AudioClip splashSound;
	public AudioClip swimmSound;
	public AudioClip coughSound;

	/// <summary>
	/// Becomes true only at the end of startSwimming; FixedUpdate, aceleration, desaceleration,
	/// setIdle and setBreathe all return early until then.
	/// </summary>
	[HideInInspector] public bool starting;
	private bool jumping;
	[HideInInspector] public bool swimming;
	private bool arrived;
	private bool splashing;
	[HideInInspector] public bool sinking;
	/// <summary>
	/// Root height recorded when swimming starts; the scripted rise in FixedUpdate stops once the
	/// root gets back up to it.
	/// </summary>
	private float justWater;
	/// <summary>
	/// Set 0.7 below justWater; the scripted sink lowers the root until it reaches this height.
	/// </summary>
	private float sinkWater;
	private bool moveCharRight;
	private bool moveCharLeft;
	[HideInInspector] public bool breathing;
	[HideInInspector] public bool braking;
	private float timeSwimming;
	[HideInInspector] public bool idle;
	private float idleTime;
	[HideInInspector] public bool heWon;
	/// <summary>
	/// Change in x between the half-second samples taken by setPosition; desaceleration overwrites
	/// it with a value whose sign follows moveDirec.
	/// </summary>
	private float direction;
	private float lastPosition;
	[HideInInspector] public bool turningAround;
	[HideInInspector] public bool impulsing;
	private bool seeCamera;
	private string charName = string.Empty;

	[Space(2)]
	[Header("[ SETTINGS ]")]
	[Range(0.0f, 2.0f)] public float deltaSpeed = 0.5f;
	[Range(0.0f, 15.0f)] public float speedLimit = 5f;
	private float idleDelay = 1.5f;
	/// <summary>
	/// +1 pushes toward +x and -1 toward -x; feetImpulse sets -1, which flips the impulses in
	/// aceleration and desaceleration.
	/// </summary>
	private int moveDirec = 1;

	void Start () {

		_anim = GetComponent<Animator>();
		_rb = transform.root.GetComponent<Rigidbody>();
		_as = GetComponent<AudioSource>();
		_blends_script = GetComponent<BlendshapesManager>();

		GameObject gm = GameObject.Find("GameManager");
		if(gm != null) {
			_gm = gm.GetComponent<GameManagerCampaign>();
		}

		_floor = GameObject.Find("floorCollider");

		_camera = GameObject.FindGameObjectWithTag("MainCamera");
		if(_camera != null) {
			camctrl_script = _camera.GetComponent<CameraController>();
		}

		// Lowercased so the name checks in setIdle, which pick the cough pitch, match whatever the
		// case of the object name.
		charName = transform.name.ToLower();

		if(_rb != null) {
			// Gravity stays off while waiting and during the dive path; startSwimming turns it
			// back on.
			_rb.useGravity = false;
		}

		if(skimParticle != null) {
			_skimP = Instantiate(skimParticle);
			if(_skimP != null) {
				_skimP.transform.SetParent(transform);
				_skimP.transform.localPosition = new Vector3(0, 0.8f, -1.73f);
				_skimP.transform.localRotation = Quaternion.Euler(new Vector3(0, -180f, 0));
				_skimP.SetActive(false);
			}
		}

		if(idleParticle != null) {
			_idleP = Instantiate(idleParticle);
			if(_idleP != null) {
				_idleP.transform.SetParent(transform);
				_idleP.transform.localPosition = new Vector3(0, 0.8f, -1.34f);
				_idleP.transform.localRotation = Quaternion.Euler(new Vector3(0, -180f, 0));
				_idleP.SetActive(false);
			}
		}

		// The spawned GUI gets a reference back to this controller through linkGUI.
		GameObject GUI = Instantiate(m_GUI);
		GUI.name = "GUI_Player";
		if(GUI != null) {
			_guiPlayer = GUI.GetComponent<GUIPlayerSwimming>();
			_guiPlayer.linkGUI(this);
		}

		if(_blends_script != null) {
			_blends_script.setFirstFaceBS();
		}

		if(_as != null) {
			if(PlayerPrefs.GetInt("sfxOn") == 1) {
				_as.enabled = true;
			} else {
				_as.enabled = false;
			}
		}

		/* Skills */
		string[] opponentSkills = new string[4];
		string charID = GameVariables.currentCharacterKey.Substring(1, 2);
		opponentSkills = Ixrario.PlayerPrefs.GetStringArrayACT("opponentSkills" + charID, ",");
		// Entry 1 of the stored array is the skill power, so a power of 45 gives speedLimit 4.5
		// and replaces the Inspector value; float.Parse throws if that entry is not a number.
		float skillPower = float.Parse(opponentSkills[1]);
		speedLimit = skillPower / 10;

		// A power of zero or less falls back to a limit of 2.
		if(speedLimit <= 0) {
			speedLimit = 2.0f;
		}

		Debug.Log("skillPower: " + skillPower + " - speedLimit: " + speedLimit + " - deltaSpeed: " + deltaSpeed);

		StartCoroutine(setPosition());

		// A score of 9999 stays in place until the Finish trigger stores the real time.
		PlayerPrefs.SetFloat("playerScore", 9999);
		Ixrario.PlayerPrefs.SetBool("playerWin", false);
	}

	/// <summary>
	/// Samples x every 0.5 s for as long as the component runs; if x goes from 10 to 11.2 between
	/// samples, direction becomes 1.2.
	/// </summary>
	IEnumerator setPosition() {
		while(true) {
			direction = (transform.position.x - lastPosition);
			lastPosition = transform.position.x;
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void initAnim() {
		_anim.SetBool("preparado", true);
	}

	public void jumpAnim() {
		// jumping is never cleared, so only the first call starts the dive.
		if(jumping) {
			return;
		}

		jumping = true;
		float delay = 1.5f;
		// Path nodes are relative to the root's current position: a rise of 0.2, a dip 3 below,
		// then level at 1.5 below, ending 10 units ahead.
		iTweenPath itp = transform.root.gameObject.AddComponent<iTweenPath>();
		if(itp != null) {
			itp.nodeCount = 5;
			itp.nodes.Add(new Vector3(transform.root.position.x, 
				                      transform.root.position.y, 
				                      transform.root.position.z));
			itp.nodes.Add(new Vector3(transform.root.position.x + 2, 
				                      transform.root.position.y + 0.2f, 
				                      transform.root.position.z));
			itp.nodes.Add(new Vector3(transform.root.position.x + 4, 
				                      transform.root.position.y - 3.0f, 
				                      transform.root.position.z));
			itp.nodes.Add(new Vector3(transform.root.position.x + 8, 
				                      transform.root.position.y - 1.5f, 
				                      transform.root.position.z));
			itp.nodes.Add(new Vector3(transform.root.position.x + 10, 
				                      transform.root.position.y - 1.5f, 
				                      transform.root.position.z));

			// MoveTo gets the same 1.5 s as delay, which startSwimming waits out in full before
			// removing MoveTo and the path.
			transform.root.gameObject.AddComponent<MoveTo>();
			transform.root.GetComponent<MoveTo>().duration = delay;
			transform.root.GetComponent<MoveTo>().easetype = "linear";
			transform.root.GetComponent<MoveTo>().enabled = true;
		}

		_anim.SetBool("zambullir", true);
		if(_blends_script != null) {
			_blends_script.setFaceRunBS();
		}

		if(_guiPlayer != null) {
			_guiPlayer.airPanel.gameObject.SetActive(true);
		}

		StartCoroutine(startSwimming(delay));
	}

	/// <summary>
	/// At half the delay it switches from diving to swimming and shows the swim controls. At the
	/// full delay it removes the path components and lets gravity and an impulse of 2 × deltaSpeed
	/// take over. One second after that it sets starting and swimming.
	/// </summary>
	IEnumerator startSwimming(float delay) {
		yield return new WaitForSeconds(delay/2);
		_anim.SetBool("zambullir", false);
		_anim.SetBool("nadar", true);
		_anim.SetFloat("velocidad", 2.0f);
		timeSwimming = PlayerPrefs.GetFloat("eventTime");

		if(_skimP != null) {
			_skimP.SetActive(true);
		}
		if(_guiPlayer.btnJump != null) {
			_guiPlayer.btnJump.gameObject.SetActive(false);
		}
		if(_guiPlayer.touchGUI.gameObject != null) {
			_guiPlayer.touchGUI.gameObject.SetActive(true);
		}
		if(_guiPlayer.btnBreath.gameObject != null) {
			_guiPlayer.btnBreath.gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(delay/2);
		
		iTweenPath ip = transform.root.GetComponent<iTweenPath>();
		if(ip != null) {
			Destroy(ip);
		}

		MoveTo mv = transform.root.GetComponent<MoveTo>();
		if(mv != null) {
			Destroy(mv);
		}

		if(_rb != null) {
			_rb.useGravity = true;
		}

		if(_rb != null) {
			_rb.AddForce(Vector3.right * deltaSpeed * 2f, ForceMode.Impulse);
		}

		yield return new WaitForSeconds(1);
		// Only set here, 2.5 s after jumpAnim with the default delay.
		starting = swimming = true;

		// Heights are taken once the body has settled after the dive; justWater and sinkWater
		// bound the scripted sink and rise in FixedUpdate.
		justWater = transform.root.position.y;
		sinkWater = transform.root.position.y - 0.7f;

		if(_guiPlayer != null) {
			_guiPlayer.idleTimer = Time.time;
		}
	}

	/// <summary>
	/// Each call adds an impulse of deltaSpeed / 3 in moveDirec, but only while speed is under
	/// speedLimit; with deltaSpeed 0.5 that is about 0.167 per call.
	/// </summary>
	public void aceleration(float dragImpulse) {

		if(_anim.GetBool("flotar")) {
			timeSwimming = PlayerPrefs.GetFloat("eventTime");
		}

		if(arrived || !starting || idle || turningAround || sinking) {
			return;
		}

		_anim.SetBool("flotar", false);
		_anim.SetBool("nadar", true);

		swimming = true;

		if(_rb != null) {
			// Restores movement after setIdle or FlagTurn froze every axis.
			_rb.constraints = RigidbodyConstraints.FreezePositionZ | 
				              RigidbodyConstraints.FreezeRotation;
			if(_rb.velocity.magnitude < speedLimit) {
				_rb.AddForce(Vector3.right * moveDirec * deltaSpeed / 3f, ForceMode.Impulse);
			}
		}

		// The swim loop only starts when nothing else is playing, so a cough or splash finishes
		// first.
		if(_as != null && swimmSound != null && PlayerPrefs.GetInt("sfxOn") == 1 && !_as.isPlaying) {
			_as.clip = swimmSound;
			_as.loop = true;
			_as.volume = 0.1f;
			_as.Play();
		}
			
		if(_blends_script != null) {
			_blends_script.setFaceRunBS();
		}
	}

	/// <summary>
	/// Applies one braking impulse of deltaSpeed against moveDirec. braking then blocks further
	/// calls until releaseBreathe clears it.
	/// </summary>
	public void desaceleration() {

		if(arrived || !starting || idle || _anim.GetBool("flotar") || turningAround || braking) {
			return;
		}

		braking = true;

		// With moveDirec -1 the difference is negated, so forward progress is positive either way;
		// x going from 20 to 19.5 gives 0.5.
		if(moveDirec == 1) {
			direction = (transform.position.x - lastPosition);
		} else {
			direction = (lastPosition - transform.position.x);
		}

		if(_rb != null) {
			_rb.constraints = RigidbodyConstraints.FreezePositionZ | 
				              RigidbodyConstraints.FreezeRotation;
			// The brake only fires if the swimmer moved more than 0.1 forward since the last
			// sample, so it cannot push a nearly stopped body backward.
			if(direction > 0.1f) {
				_rb.AddForce(Vector3.right * -moveDirec * deltaSpeed * 1.0f, ForceMode.Impulse);
			}
		}
	}

	/// <summary>
	/// Freezes the body and switches to floating. FixedUpdate clears idle once idleDelay (1.5 s)
	/// has passed, and releaseImpulse also clears it.
	/// </summary>
	public void setIdle(bool doCough) {
		if(!starting || idle) {
			return;
		}
		
		idle = true;
		idleTime = Time.time;
		swimming = false;

		if(_rb != null) {
			_anim.SetFloat("velocidad", 0.0f);
			_rb.constraints = RigidbodyConstraints.FreezeAll;
			_anim.SetBool("nadar", false);
			_anim.SetBool("flotar", true);
		}

		// The loop is matched by clip name; pitch is lowered after stopping it.
		if(_as != null && _as.isPlaying && _as.clip.name == "swimming-loop") {
			_as.Stop();
			_as.pitch = 0.5f;
		}

		if((doCough == true) && _as != null && coughSound != null && PlayerPrefs.GetInt("sfxOn") == 1) {
			_as.clip = coughSound;
			_as.loop = false;
			_as.pitch = 1.0f;

			// The checks run in order, so a later match overrides an earlier one; a name
			// containing both "naily" and "digit" coughs at pitch 1.5.
			if(charName.Contains("naily") || 
			   charName.Contains("lunula") || 
			   charName.Contains("cuticle")) {
				_as.pitch = 1.3f;
			}

			if(charName.Contains("knuckle") || 
			   charName.Contains("palets")) {
				_as.pitch = 0.7f;
			}

			if(charName.Contains("dedinho") || 
			   charName.Contains("shizhi")) {
				_as.pitch = 0.8f;
			}

			if(charName.Contains("digit")) {
				_as.pitch = 1.5f;
			}

			_as.volume = 1.0f;
			_as.Play();
		}
	}

	/// <summary>
	/// breathing blocks repeat calls until releaseBreathe clears it.
	/// </summary>
	public void setBreathe() {
		if(arrived || !starting || breathing || turningAround || sinking) {
			return;
		}

		breathing = true;

		_anim.SetBool("respirar", true);

		StartCoroutine(releaseBreathe());
	}

	/// <summary>
	/// After 0.5 s it refills the air bar to its maximum, restores the bar colours and stops the
	/// warning animation. It then clears breathing and braking, which re-enables desaceleration.
	/// </summary>
	IEnumerator releaseBreathe() {
		yield return new WaitForSeconds(0.5f);
		_anim.SetBool("respirar", false);

		if(_guiPlayer != null) {
			float value = _guiPlayer.airBar.maxValue;
			_guiPlayer.airBar.value = value;
			_guiPlayer.airTotal = value;
			_guiPlayer.airFill.color = new Color(0.447f, 0.772f, 1f);
			_guiPlayer.airText.color = Color.white;

			if(_guiPlayer.airPanelAnim != null && _guiPlayer.airPanelAnim.isPlaying) {
				_guiPlayer.airPanelAnim.Stop();
			}

			_guiPlayer.heartPlaying = false;
		}

		breathing = braking = false;
	}

	/// <summary>
	/// Pushes the swimmer toward -x with an impulse of deltaSpeed × forceImpulse and starts the
	/// scripted rise through moveCharLeft. Unlike the other inputs it does not check starting.
	/// impulsing blocks repeat calls until releaseImpulse clears it.
	/// </summary>
	public void feetImpulse(float forceImpulse) {
		
		Debug.Log("-feetImpulse: " + forceImpulse);

		if(impulsing) {
			return;
		}

		moveDirec = -1;

		if(_rb != null) {
			_anim.SetFloat("velocidad", 0.5f);
			_rb.AddForce(Vector3.right * moveDirec * deltaSpeed * forceImpulse, ForceMode.Impulse);
			_rb.constraints = RigidbodyConstraints.FreezePositionZ | 
				              RigidbodyConstraints.FreezeRotation;
		}

		impulsing = true;
		moveCharLeft = true;
	}

	/// <summary>
	/// Ends the turn started by the FlagTurn trigger: it faces the root, steps it 1 unit toward -x,
	/// clears turningAround and schedules releaseImpulse.
	/// </summary>
	public void turnAround(int nada) {

		Debug.Log("-fin-vuelta-americana");

		_anim.SetBool("girar", false);

		// Only the y angle is set to -90; x and z keep the root's angles.
		transform.root.localRotation = Quaternion.Euler(new Vector3(transform.root.localEulerAngles.x, 
			                                                        -90, 
			                                                        transform.root.localEulerAngles.z));
		transform.root.localPosition = new Vector3(transform.root.localPosition.x - 1, 
			                                       transform.root.localPosition.y, 
			                                       transform.root.localPosition.z);

		turningAround = false;

		StartCoroutine(releaseImpulse());
	}

	/// <summary>
	/// 1.5 s after the turn it resets the idle timers and clears impulsing and idle, so FixedUpdate
	/// resumes its speed updates.
	/// </summary>
	IEnumerator releaseImpulse() {

		yield return new WaitForSeconds(1.5f);

		timeSwimming = PlayerPrefs.GetFloat("eventTime");

		if(_guiPlayer != null) {
			_guiPlayer.idleTimer = Time.time;
		}

		idleTime = Time.time;
		impulsing = idle = false;
	}

	/// <summary>
	/// One second after the finish it plays the win or lose sound and face, then sets seeCamera so
	/// FixedUpdate turns the character toward the camera.
	/// </summary>
	IEnumerator lastAnim() {
		yield return new WaitForSeconds(1);

		if(heWon) {
			Debug.Log("WIN!");
			if(_gm != null) {
				_gm.winnerSound();
			}
			if(_blends_script != null) {
				_blends_script.setFaceHappyBS();
			}
		} else {
			Debug.Log("LOSE!");
			if(_gm != null) {
				_gm.loserSound();
			}
			if(_blends_script != null) {
				_blends_script.setFaceSadBS();
			}
		}

		seeCamera = true;
	}


	private void OnTriggerEnter(Collider coll) {
		// splashing is never reset, so only the first splash collider spawns the effect and sound.
		if(coll.gameObject.name.Contains("splashColl") && !splashing) {
			splashing = true;
			if(splashParticle != null) {
				GameObject splash = Instantiate(splashParticle);
				if(splash != null) {
					splash.transform.position = coll.transform.position;
				}
			}

			if (_as != null && splashSound != null && PlayerPrefs.GetInt("sfxOn") == 1) {
				_as.clip = splashSound;
				_as.loop = false;
				_as.pitch = 1.0f;
				_as.volume = 1.0f;
				_as.Play();
			}
		}

		// Freezes the body and starts the turn animation; turningAround blocks the inputs until
		// turnAround runs.
		if(coll.gameObject.name.Contains("FlagTurn")) {
			moveCharRight = false;
			_anim.SetBool("respirar", false);
			_anim.SetBool("nadar", false);
			_anim.SetBool("flotar", false);
			_anim.SetBool("girar", true);
			if(_rb != null) {
				_anim.SetFloat("velocidad", 0.0f);
				_rb.constraints = RigidbodyConstraints.FreezeAll;
			}
			turningAround = true;
		}

		// Deactivates the trigger so it fires once. Turning off gravity and the floor collider
		// lets FixedUpdate move the root down and forward by script. It also hides the swim
		// controls, shows the spin panel and refills air.
		if(coll.gameObject.name.Contains("toSink")) {
			coll.gameObject.SetActive(false);
			moveCharRight = true;
			if(_rb != null) {
				_rb.useGravity = false;
			}
			if(_floor != null) {
				_floor.SetActive(false);
			}
			if(_guiPlayer.btnBreath.gameObject != null) {
				_guiPlayer.btnBreath.gameObject.SetActive(false);
			}
			if(_guiPlayer.touchGUI.gameObject != null) {
				_guiPlayer.touchGUI.gameObject.SetActive(false);
			}
			if(_guiPlayer.btnSpin != null) {
				_guiPlayer.panelSpin.SetActive(true);
				_guiPlayer.startSpin();
			}
			if(_guiPlayer != null) {
				float value = _guiPlayer.airBar.maxValue;
				_guiPlayer.airBar.value = value;
				_guiPlayer.airTotal = value;
				_guiPlayer.airFill.color = new Color(0.447f, 0.772f, 1f);
				_guiPlayer.airText.color = Color.white;

				if(_guiPlayer.airPanelAnim != null && _guiPlayer.airPanelAnim.isPlaying) {
					_guiPlayer.airPanelAnim.Stop();
				}

				if(_guiPlayer.airPanel != null) {
					_guiPlayer.airPanel.gameObject.SetActive(false);
				}

				_guiPlayer.heartPlaying = false;
			}

			if(_as != null && _as.isPlaying && _as.clip == swimmSound) {
				_as.Stop();
			}
		}



		// A lower or equal time wins, so ties go to the player; a player time of 31.2 against 31.5
		// is a win.
		if(coll.gameObject.tag == "Finish") {
			Debug.Log("END PLAYER!");

			if(_guiPlayer != null) {
				_guiPlayer.airPanel.gameObject.SetActive(false);
			}

			arrived = true;

			// setIdle is called with no cough; if idle is already set, it returns without freezing
			// the body.
			setIdle(false);

			float playerscore = PlayerPrefs.GetFloat("eventTime");
			PlayerPrefs.SetFloat("playerScore", playerscore);

			float opScore = PlayerPrefs.GetFloat("opponentTime");
			bool pwin = playerscore <= opScore ? true : false;
			Ixrario.PlayerPrefs.SetBool("playerWin", pwin);

			heWon = pwin;

			_guiPlayer.hideControls();

			StartCoroutine(lastAnim());
		}
	}

	void FixedUpdate () {
		
		if(!starting) {
			return;
		}

		// Skim particles show only when animation speed is above 0.2 and the swimmer is not
		// breathing; idle particles show otherwise, including during turns and sinks.
		if(!turningAround && !sinking) {
			if(_anim.GetFloat("velocidad") > 0.2f) {
				if(!breathing) {
					if(_skimP != null) {
						_skimP.SetActive(true);
					}
					if(_idleP != null) {
						_idleP.SetActive(false);
					}
				} else {
					if(_skimP != null) {
						_skimP.SetActive(false);
					}
					if(_idleP != null) {
						_idleP.SetActive(true);
					}		
				}
			} else {
				if(_skimP != null) {
					_skimP.SetActive(false);
				}
				if(_idleP != null) {
					_idleP.SetActive(true);
				}
			}
		} else {
			if(_skimP != null) {
				_skimP.SetActive(false);
			}
			if(_idleP != null) {
				_idleP.SetActive(true);
			}
		}

		// Moves forward at 1.8 units/s and down at 1 unit/s until the root reaches sinkWater, then
		// only forward; a 0.7 drop takes about 0.7 s.
		if(moveCharRight) {
			if(transform.root.position.y > sinkWater) {
				transform.root.position = new Vector3(transform.root.position.x + Time.fixedDeltaTime * 1.8f, 
					transform.root.position.y - Time.fixedDeltaTime, 
					transform.root.position.z);
				sinking = true;
			} else {
				transform.root.position = new Vector3(transform.root.position.x + Time.fixedDeltaTime * 1.8f, 
					transform.root.position.y, 
					transform.root.position.z);
			}
		}

		// Rises at 1 unit/s while moving back at 1.8 units/s until the root reaches justWater,
		// then clears sinking and restores the floor and gravity.
		if(moveCharLeft) {
			if(transform.root.position.y < justWater) {
				transform.root.position = new Vector3(transform.root.position.x - Time.fixedDeltaTime * 1.8f, 
					transform.root.position.y + Time.fixedDeltaTime, 
					transform.root.position.z);
			} else {
				sinking = moveCharLeft = false;
				if(_floor != null) {
					_floor.SetActive(true);
				}
				if(_rb != null) {
					_rb.useGravity = true;
				}
			}
		}

		// Slerps the character toward a point 4 below the camera; inside FixedUpdate,
		// Time.deltaTime returns the fixed step.
		if(seeCamera && _camera != null && character != null) {
			Vector3 pos = new Vector3(_camera.transform.position.x, 
				                      _camera.transform.position.y - 4f, 
				                      _camera.transform.position.z);
			Quaternion newRotation = Quaternion.LookRotation(pos - character.transform.position);
			character.transform.rotation = Quaternion.Slerp(character.transform.rotation, 
			                                                newRotation, 
			                                                Time.deltaTime * 1.0f);
		}

		// Idle release, animation speed and pitch are left untouched while finished, impulsing or
		// sinking.
		if (arrived || impulsing || sinking) {
			return;
		}

		if(Time.time - idleTime > idleDelay && !turningAround) {
			idle = false;
		}

		if(_rb != null) {
			// A speed of 1.5 with deltaSpeed 0.5 gives 1.5; anything above 2 is capped at 2.
			float velo = _rb.velocity.magnitude * 2.0f * deltaSpeed;
			if(velo > 2.0f) {
				velo = 2.0f;
			}
			_anim.SetFloat("velocidad", velo);
		}

		// Swim-sound pitch follows animation speed but stops at 1.4.
		if(_as != null && _as.isPlaying && _as.clip.name == "swimming-loop") {
			_as.pitch = _anim.GetFloat("velocidad");
			if(_as.pitch > 1.4f) {
				_as.pitch = 1.4f;
			}
		}
	}
}
