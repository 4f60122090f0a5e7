/*
 * Runs one campaign runner: Start reads the character's speed and agility from saved prefs, picks
 * straight-track or path mode from the lowercased scene name, builds the player GUI and starts the
 * looping setPosition and stamina coroutines. The public aceleration, desaceleration and jumpAnim
 * are not called inside this class; they push the Rigidbody, while FixedUpdate turns its velocity
 * into animator speed, steers along curves with raycasts and switches the run effect and face
 * blend shapes. Hurdle collisions stop the body and restart recovery. The Finish trigger stores
 * the time and compares it with the opponent's, then stopping, finishing and lastAnim run in that
 * order. The arrived, jumping, braking and lockSpeed flags are shared across all of these and gate
 * what each step may still do.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerControllerCampaign : MonoBehaviour {

	[Header( "[ SOUNDS ]" )]
	[Space( 2 )]
	public AudioClip runSound;
	public AudioClip jumpSound;
	public AudioClip winSound;
	public AudioClip loseSound;
	[Space( 2 )]
	string sceneName = string.Empty; 

	public GameObject m_GUI;
	Animator _anim;
	Rigidbody _rb;
	AudioSource _as;

	GameManagerCampaign _gm;
	GameManagerMultiplayer _gmMultip;
	StamineManager stamineMngr;
	GameObject m_camera;
	CameraControllerCampaign camctrl_script;

	[HideInInspector]
	public GUIPlayerCampaign _guiPlayer;
	Transform shadowTRN;

	[HideInInspector]
	public float speed;
	int touchesPrev = 0;
	float touchThreshold = 0.5f;
	int jumps = 3;
	[HideInInspector]
	public bool jumping;
	bool inZone = false;
	/// <summary>
	/// Set by stopping and lastAnim; once true, FixedUpdate, aceleration and desaceleration return
	/// early.
	/// </summary>
	bool arrived; //flag de "parar"
	/// <summary>
	/// Set on hurdle contact and cleared only by releaseBrake, which is invoked only in event2 and
	/// event5 scenes.
	/// </summary>
	bool braking = false; //flag para "nao mover" evitar "andar para tras"
	/// <summary>
	/// Sampled every 0.5 s by setPosition, so direction is the x change over the last half second.
	/// </summary>
	float lastPosition;
	float direction;
	float charHeight;
	string kindOfJump = string.Empty;

	bool isPathController;
	ControllerPlayerPath ctrlpath_script;
	[HideInInspector]
	public bool heWon = false;
	/// <summary>
	/// Holds the eventTime pref read at the finish; a value lower than or equal to opponentTime
	/// counts as a win.
	/// </summary>
	float score; //pontuacao total na pista curva
	float prevPos; //posicao anterior do jogador (sem repetir a mesma)
	float floorDistance;

	[HideInInspector]
	public bool lockSpeed;
	float deltaPower;
	float stamineAmount;
	/// <summary>
	/// Multiplier on the forward push in path mode; stamineControl sets it to 1, or to the stamina
	/// fraction when tired, and raises it in event5.
	/// </summary>
	float staminePower = 1;
	[HideInInspector]
	public float lockDelay = 2f;
	[HideInInspector]
	public float lockTime;
	[RangeAttribute( -45f, 45f )]
	float animSpeed;
	/// <summary>
	/// Recomputed every 0.5 s from animSpeed and the GUI's touch count.
	/// </summary>
	float dispTouches;
	public float inclination;
	public GameObject runFX;

	Vector3 origin;
	Vector3 target;
	RaycastHit hit;
	Ray myRay;

	//Maximo da velocidade
	[RangeAttribute( 0, 2.0f )]
	public float deltaSpeed = 0.5f;
	[RangeAttribute( 0, 15 )]
	public float speedLimit = 8;
	float skillSpeed;
	float skillAgility;

	/// <summary>
	/// One reference per character kind; setFirstFaceBS fills only the kinds named in the object's
	/// name, the rest stay null and the face setters skip them.
	/// </summary>
	digitBlendShapes _digitBS;
	nailyBlendShapes _nailyBS;
	knuckleBlendShapes _knuckleBS;
	dedinhoBlendShapes _dedinhoBS;
	cuticleBlendShapes _cuticleBS;
	shizhiBlendShapes _shizhiBS;
	lunulaBlendShapes _lunulaBS;
	paletsBlendShapes _paletsBS;
	string charName = string.Empty;

	// Use this for initialization
	//-------------------------------------------------------------------------
	void Start() {
		_anim = GetComponent<Animator>();
		_rb = GetComponent<Rigidbody>();
		_as = GetComponent<AudioSource>();
		// Lowercased so checks such as "event3" match whatever case the scene name uses.
		sceneName = SceneManager.GetActiveScene().name.ToLower();

		// Both managers come from the same object; either may be null, and later code picks one
		// through the isMultiplayerMode pref.
		GameObject _gmObj = GameObject.Find( "GameManager" );
		if ( _gmObj != null ) {
			_gm = _gmObj.GetComponent<GameManagerCampaign>();
			_gmMultip = _gmObj.GetComponent<GameManagerMultiplayer>();
		}

		m_camera = GameObject.FindGameObjectWithTag( "MainCamera" );
		if ( m_camera != null ) {
			camctrl_script = m_camera.GetComponent<CameraControllerCampaign>();
		}

		if ( runFX != null ) {
			runFX.SetActive( false );
		}

		//Instancia GUI do jogador
		GameObject tempGUI = Instantiate( m_GUI );
		tempGUI.name = "GUI_Player";
		if ( tempGUI != null ) {
			_guiPlayer = tempGUI.GetComponent<GUIPlayerCampaign>();
			// linkGUI receives this controller, and _guiPlayer later supplies touch counts, the
			// jump button and the speed label.
			_guiPlayer.linkGUI( this );
		}

		//agrupando eventos com pista curva
		if ( sceneName.Contains( "event3" ) || sceneName.Contains( "event5" ) ) {
			// Path mode pushes along transform.forward instead of world +x, steers with raycasts
			// and drains stamina by touch rate.
			isPathController = true;

			if ( _rb != null ) {
			}

			if ( _guiPlayer != null ) {
				// The true argument also searches inactive children, so the manager is found even
				// while its GUI is hidden.
				stamineMngr = _guiPlayer.GetComponentInChildren<StamineManager>( true );
			}

			if ( sceneName.Contains( "event3" ) ) {
				// Stamina regained per 0.5 s tick while touches stay at 3 or fewer.
				stamineAmount = 0.03f;
			}
			if ( sceneName.Contains( "event5" ) ) {
				stamineAmount = 0.04f;
			}

			// resumeCoroutine stops this loop by the same name before starting it again, so only
			// one copy runs at a time.
			StartCoroutine( "stamineControl", "sc" );
		}

		//Blend Shapes
		setFirstFaceBS();

		// Original capsule height, kept so makeFall can restore it after an event5 jump.
		charHeight = transform.GetComponent<CapsuleCollider>().height;

		StartCoroutine( "setPosition", "sp" );

		// GetComponentsInChildren includes this object itself, and the last transform whose name
		// contains "shadow" is kept.
		foreach ( Transform child in transform.GetComponentsInChildren<Transform>() ) {
			if ( child.name.ToLower().Contains( "shadow" ) ) {
				shadowTRN = child;
			}
		}


		//CHARACTER'S ATTRIBUTES
		string[] playerSkills = new string[4];
		// Characters 1 and 2 of the key pick the prefs entry; for example "c03x" gives
		// "opponentSkills03". Substring throws if the key is shorter than 3 characters.
		string characterPosition_Skills = GameVariables.currentCharacterKey.Substring( 1, 2 );
		// Entry 0 holds speed and entry 2 agility; float.Parse throws on text that is not a number
		// in the current culture.
		playerSkills = Ixrario.PlayerPrefs.GetStringArrayACT( "opponentSkills" + characterPosition_Skills, "," );
		skillSpeed = float.Parse( playerSkills[0] );

		speedLimit = skillSpeed;
		if ( speedLimit <= 0 ) {
			speedLimit = 9f;
		}

		// Divided by 10, so "12" becomes 1.2 and scales the jump force; zero or negative falls
		// back to 1.
		skillAgility = float.Parse( playerSkills[2] ) / 10f;
		if ( skillAgility <= 0 ) {
			skillAgility = 1f;
		}

		// Uses the raw skill rather than the clamped speedLimit, so a zero skill still gives 0.55.
		animSpeed = ( skillSpeed / 10 ) + .55f;

		// Resets the result prefs for this run; OnTriggerEnter and the high-jump collisions
		// overwrite them.
		PlayerPrefs.SetFloat( "playerScore", 9999 );
		Ixrario.PlayerPrefs.SetBool( "playerWin", false );
	}

	//Path Controller link
	//-------------------------------------------------------------------------
	public void setPathController( ControllerPlayerPath ctrl ) {
		// A null argument is ignored, so an existing link is kept.
		if ( ctrl != null ) {
			ctrlpath_script = ctrl;
		}
	}

	//Resume Coroutine Stamine and SetPosition
	//-------------------------------------------------------------------------
	public void resumeCoroutine() {
		StopCoroutine( "stamineControl" );
		StartCoroutine( "stamineControl", "sc" );

		StopCoroutine( "setPosition" );
		StartCoroutine( "setPosition", "sp" );

		// Clearing the lock lets stamineControl start braking again right after the resume.
		lockSpeed = false;
	}

	//Brake Detection
	//-------------------------------------------------------------------------
	IEnumerator setPosition() {
		// Every 0.5 s: 1 to 3 touches give 95% of animSpeed and 4 or 5 give 45%; anything else
		// gives 0. With animSpeed 1.35, 2 touches give 1.2825.
		while ( true ) {
			direction = transform.position.x - lastPosition;
			lastPosition = transform.position.x;

			if ( _guiPlayer != null ) {
				dispTouches = 0;

				switch ( _guiPlayer.touchesOld ) {
					case 1:
					case 2:
					case 3:
						dispTouches = ( animSpeed * 95 ) / 100f;
						break;

					case 4:
					case 5:
						dispTouches = ( animSpeed * 45 ) / 100f;
						break;
				}   //switch

				// The GUI counter is zeroed after each read, so each tick sees only the value
				// gathered since the previous tick.
				_guiPlayer.touchesOld = 0;
			}

			yield return new WaitForSeconds( 0.5f );
		}
	}   //setPosition

	//-------------------------------------------------------------------------
	public void waitCountdown() {
		// Pulses the animator's "wait" flag: on after 0.1 s, off 0.5 s later.
		StartCoroutine( stopPrecal() );
	}
	//-------------------------------------------------------------------------
	IEnumerator stopPrecal() {
		yield return new WaitForSeconds( 0.1f );
		_anim.SetBool( "wait", true );

		yield return new WaitForSeconds( 0.5f );
		_anim.SetBool( "wait", false );
	}

	//-------------------------------------------------------------------------
	void FixedUpdate() {
		if ( arrived ) {
			_anim.SetBool( "jump", false );
			return;
		}

		// The pref is read twice, and only the manager that matches the mode can halt the update.
		if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == false ) {
			if ( _gm != null ) {
				if ( _gm.finished ) { return; }
			}
		}
		if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == true ) {
			if ( _gmMultip != null ) {
				if ( _gmMultip.finished ) { return; }
			}
		}
		// During "init" or "end" the whole update is skipped, run sound included.
		if ( PlayerPrefs.GetString( "gameState" ) == "init" || PlayerPrefs.GetString( "gameState" ) == "end" ) {
			return;
		}

		if ( !isPathController ) {
			// Speed is velocity / 5.5; 5.5 m/s gives 1, and anything at or below 0.2 (1.1 m/s)
			// snaps to 0 so the idle animation does not creep.
			speed = ( _rb.velocity.magnitude ) / 5.5f;
			if ( speed <= .2f ) {
				speed = 0;
			}
			_anim.SetFloat( "speed", speed );

			//EVENT 2: the character is ready to change the CAMERA POSITION
			if ( sceneName.Contains( "event2" ) ) {
				// Once x reaches 5 the flag is set again on every step that follows.
				if ( transform.position.x >= 5 ) {
					camctrl_script.doRotate = true;
				}
			}

		}   //normal (not is path controller)
		else {
			speed = ( _rb.velocity.magnitude ) / 5.5f;
			// Under 2 m/s the value is tripled, so 1.1 m/s gives 0.2 × 3 = 0.6 and the run
			// animation shows early.
			if ( _rb.velocity.magnitude < 2 ) {
				speed *= 3;
			}
			_anim.SetFloat( "speed", speed );

			// The disableFollow test makes this camera switch happen only once after x passes 127.
			if ( transform.position.x > 127 && camctrl_script != null && camctrl_script.disableFollow == false ) {
				camctrl_script.disableFollow = true;
				camctrl_script.putCameraOnPlayer();
			}

			//curve fit
			origin = new Vector3( transform.position.x, transform.position.y + 0.35f, transform.position.z );

			// A forward ray from 0.35 above the origin; a curveFit or duct object within 10 units
			// turns the body 20 degrees per second to the left, keeping it on the bend.
			myRay = new Ray( origin, transform.forward );
			if ( Physics.Raycast( myRay, out hit ) ) {
				if ( hit.transform.name.Contains( "curveFit" ) || hit.transform.name.Contains( "curveFit" ) ) {
					if ( hit.distance < 10 ) {
						transform.Rotate( 0, -Time.deltaTime * 20, 0 );
					}
				}

				if ( hit.transform.name.Contains( "duct" ) ) {
					if ( hit.distance < 10 ) {
						transform.Rotate( 0, -Time.fixedDeltaTime * 20, 0 );
					}
				}
			}

			//wall
			origin = new Vector3( transform.position.x, transform.position.y + 1f, transform.position.z );
			// A ray to the local right, up to 30 units; within 0.5 of a curve or duct wall, a
			// force of 5 pushes the body the other way.
			target = transform.TransformDirection( Vector3.right );
			myRay = new Ray( origin, target );
			if ( Physics.Raycast( myRay, out hit, 30 ) ) {
				if ( hit.transform.name.Contains( "curveFit" ) || hit.transform.name.Contains( "curveFit" ) || hit.transform.name.Contains( "duct" ) ) {
					if ( hit.distance < 0.5 ) {
						if ( _rb != null ) {
							_rb.AddForce( -myRay.direction * 5 );
						}
					}
				}
			}
		}   //is path controller

		//GUIPLAYER
		//-----------------------------------------
		if ( sceneName.Contains( "event2" ) ) {
			// Past x 100 in event2 the jump button is hidden and the camera is turned to face the
			// player.
			if ( transform.position.x >= 100 ) {
				if ( _guiPlayer != null ) {
					if ( _guiPlayer.btnJump != null ) {
						_guiPlayer.btnJump.gameObject.SetActive( false );
					}
				}

				if ( camctrl_script != null ) {
					camctrl_script.frontToPlayer = true;
				}
			}
		}   //event2

		if ( sceneName.Contains( "event3" ) || sceneName.Contains( "event5" ) ) {
			//DIFERENTES BLEND SHAPES:
			//-------------------------------------------------
			if ( _anim.GetBool( "running" ) == true ) {
				// The run effect appears only while running faster than 0.2 animator speed, and is
				// hidden as soon as running stops.
				if ( _anim.GetFloat( "speed" ) > 0.2f ) {
					if ( runFX != null ) {
						runFX.SetActive( true );
					}
				}
			}
			else {
				if ( runFX != null ) {
					runFX.SetActive( false );
				}
			}

			//Quando stamina diminui a pisca o rosto
			if ( stamineMngr != null ) {
				// Below 30% stamina the tired face is shown. Otherwise digit characters switch
				// between idle and run faces, and other kinds get the run face reapplied on every
				// step.
				if ( stamineMngr.percStamina < 0.3f ) {
					setFaceTiredBS();
				}
				else {
					if ( charName.Contains( "digit" ) ) {
						if ( _anim.GetBool( "running" ) == false ) {
							setFaceIdleBS();
						}
						else {
							// The run face is reapplied only when it is not already set, so the
							// face is not cleared on every physics step.
							if ( _digitBS.runFaceBS == false ) {
								setFaceInitBS();
							}
						}
					}
					else {
						setFaceInitBS();
					}
				}
			}
		}
		else {
			//DIFERENTES BLEND SHAPES:
			//-------------------------------------------------
			if ( transform.position.x > 80 ) {
				// On straight tracks past x 80, digit characters show tired while running and idle
				// while standing; other kinds always get tired.
				if ( charName.Contains( "digit" ) ) {
					if ( _anim.GetBool( "running" ) == true ) {
						setFaceTiredBS();
					}
					else {
						setFaceIdleBS();
					}
				}
				else {
					setFaceTiredBS();
				}
			}
			else {
				if ( charName.Contains( "digit" ) ) {
					if ( _anim.GetBool( "running" ) == false ) {
						setFaceIdleBS();
					}
					else {
						//Verifica se esta rodando com face_run ou face_idle
						if ( _digitBS.runFaceBS == false ) {
							setFaceInitBS();
						}
					}
				}
			}

			//-------------------------------------------------
			if ( transform.position.x > 5 ) {
				// The run effect needs x past 5, the running flag and more than 2.5 m/s; at x 5 or
				// less it stays hidden.
				if ( _anim.GetBool( "running" ) == true ) {
					if ( _rb.velocity.magnitude > 2.5f ) {
						if ( runFX != null ) {
							runFX.SetActive( true );
						}
					}
				}   //animation "running"
				else {
					if ( runFX != null ) {
						runFX.SetActive( false );
					}
				}
			}   //position.x > X
			else {
				if ( runFX != null ) {
					runFX.SetActive( false );
				}
			}
		}   //different events

		//RUN SOUND
		//
		if ( _as != null && runSound != null && !_as.isPlaying ) {
			// Restarts the looping run sound whenever the source is idle. Because this update
			// returns early once arrived or finished, it does not play over the result sound.
			_as.clip = runSound;
			_as.pitch = 1;
			_as.loop = true;
			_as.Play();
		}
	}   //FixedUpdate

	//START ANIM (COUNTDOWN)
	//
	public void startAnim() {
		// On path tracks, rotation and Y position are frozen so the body stays on the track plane
		// until an event5 jump frees Y.
		_anim.SetBool( "start", true );

		setFaceInitBS();

		if ( sceneName.Contains( "event3" ) || sceneName.Contains( "event5" ) ) {
			if ( _rb != null ) {
				_rb.constraints = RigidbodyConstraints.FreezeRotation |
								  RigidbodyConstraints.FreezePositionY;
			}
		}
	}

	//Recupera da COLISAO
	//
	IEnumerator restart() {
		// After 0.25 s the jump and collision flags are cleared; 1 s later stamina is refilled to
		// full.
		yield return new WaitForSeconds( 0.25f );

		jumping = false;

		_anim.SetBool( "jump", false );
		_anim.SetBool( "collision", false );

		yield return new WaitForSeconds( 1 );

		if ( stamineMngr != null ) {
			stamineMngr.percStamina = 1;
		}
	}

	//JUMP ANIMATION & MANEUVER
	//
	public void jumpAnim() {
		//PULO
		//-------------------------------------------------
		if ( sceneName.Contains( "event2" ) || sceneName.Contains( "event5" ) ) {
			if ( jumping == false ) {
				// A jump needs no jump already in progress and more than 1.5 m/s.
				if ( _rb.velocity.magnitude > 1.5f ) {

					//EVENT 5: Jump when is VERY HARD
					if ( sceneName.Contains( "event5" ) ) {
						if ( _rb != null ) {
							// Only rotation stays frozen, so the upward force can lift the body;
							// touching "piso" freezes Y again.
							_rb.constraints = RigidbodyConstraints.FreezeRotation;
						}

						//FALL animation
						if ( charName.ToLower().Contains( "digitfive" ) ) {
							// The capsule is cut to height 1 for the fall animation, and makeFall
							// restores the saved height 0.5 s later.
							changeCollider( 1f, true );
							StartCoroutine( makeFall() );
						}
					}

					jumping = true;
					// Forward push of 15, then an upward push of 230 for "five" names, else 260 ×
					// agility; agility 1.2 gives 312.
					_rb.AddForce( new Vector3( 1, 0, 0 ) * 15 );

					if ( charName.Contains( "five" ) ) {
						_rb.AddForce( new Vector3( 0, 1, 0 ) * 230 );
					}
					else {
						_rb.AddForce( new Vector3( 0, 1, 0 ) * 260 * skillAgility );
					}

					direction = transform.position.x - lastPosition;

					_anim.SetBool( "jump", true );
					_anim.SetBool( "collision", false );

					// floorDetection ends the jump on landing; a hurdle hit stops it by name.
					StartCoroutine( "floorDetection", "fd" );

					if ( _as != null ) {
						_as.clip = jumpSound;
						_as.loop = false;
						_as.Play();
					}

					kindOfJump = "V";

					if ( shadowTRN != null ) {
						// Hidden while airborne; contact with "piso" shows it again.
						shadowTRN.gameObject.SetActive( false );
					}
				}   //MATH VELOCITY
			}   //JUMPING
		}   //LEVEL2
		   //-------------------------------------------------

		//HIGH JUMP
		if ( SceneManager.GetActiveScene().name.Contains( "High Jump" ) ) {
			// Tests the raw scene name, case and space included, and needs the body to be ahead of
			// prevPos and inside the zone set by the inZone and outZone triggers.
			if ( jumping == false ) {
				if ( transform.position.x - prevPos > 0 ) {
					if ( inZone == true ) {
						jumping = true;

						_guiPlayer.hideControls();
						_anim.SetBool( "jumpHigh", true );
						kindOfJump = "A";
						_anim.SetFloat( "speed", 1f );   //default is the player is running

						StartCoroutine( makeJump() );
					}
				}
			}   //JUMPING
		}
	}   //-----------------

	//JUMP CONTROLLER
	//
	IEnumerator makeJump() {
		// Half a second after the jump is pressed the collider is reshaped and the body pushed up
		// (and back), harder the faster the run-up.
		yield return new WaitForSeconds( 0.5f );
		changeCollider( 3.6f, true );
		// The impulse scales with speed: at 8 m/s the factor is 5.2, giving (-4.68, 6.5, 0).
		_rb.AddForce( new Vector3( -0.9f, 1.25f, 0 ) * ( _rb.velocity.magnitude * 0.65f ), ForceMode.Impulse );
	}
	/// <summary>
	/// Fetches the collider before waiting, then restores the height saved in Start.
	/// </summary>
	IEnumerator makeFall() {
		CapsuleCollider coll = transform.GetComponent<CapsuleCollider>();

		yield return new WaitForSeconds( 0.5f );
		coll.height = charHeight;
	}

	//ACELERACAO do personagem
	//
	public void aceleration() {
		// Each call adds one velocity step; nothing is added after arrival or while a hurdle brake
		// holds.
		if ( arrived ) {
			return;
		}

		if ( braking ) {
			return;
		}

		//calcula movimentos bruscos ("se muito rapido, nao acelera tanto")
		deltaPower = 10 - _rb.velocity.magnitude;
		// Slows the step as speed rises: 4 m/s gives 6, and 9.5 m/s gives 0.5, which is raised to
		// 1.
		if ( deltaPower <= 1 ) {
			deltaPower = 1;
		}

		if ( !isPathController ) {
			//NORMAL, WITHOUT PATH CONTROLLER
			if ( _rb != null ) {
				// The step is added only below speedLimit and can overshoot it: at 7 m/s with
				// limit 8, 0.5 × 3 gives 8.5.
				if ( _rb.velocity.magnitude < speedLimit ) {
					_rb.AddForce( Vector3.right * deltaSpeed * deltaPower, ForceMode.VelocityChange );
				}
			}
		}

		else {
			//WITH PATH CONTROLLER
			if ( _rb != null ) {
				if ( _rb.velocity.magnitude < speedLimit ) {
					// Path mode ignores deltaPower and scales by stamina, so at 0.2 stamina the
					// step is 0.5 × 0.2 = 0.1.
					_rb.AddForce( transform.forward * deltaSpeed * staminePower, ForceMode.VelocityChange );
				}
			}
		}   //with path controller

		if ( sceneName.Contains( "event3" ) || sceneName.Contains( "event5" ) ) {
			//PATH CONTROLLER GAMES
			if ( stamineMngr.percStamina > 0.1f ) {
				// speedDetection is restarted only when running turns from false to true.
				if ( _anim.GetBool( "running" ) == false ) {
					StopCoroutine( "speedDetection" );
					StartCoroutine( "speedDetection", "sd" );
				}
				_anim.SetBool( "running", true );
			} //stamine
		}   //(scene == event3 || scene == event5)
		else {
			//ALL GAMES, EXCLUDE PATH CONROLLER GAMES
			if ( _anim.GetBool( "running" ) == false ) {
				StopCoroutine( "speedDetection" );
				StartCoroutine( "speedDetection", "sd" );
			}
			_anim.SetBool( "running", true );
		}   //-------------------

		if ( lockSpeed ) {
			// While locked, speed is velocity / 10, which is never negative, so the zero floor
			// does not trigger.
			speed = _rb.velocity.magnitude / 10;
			if ( speed < 0 ) {
				speed = 0;
			}
		}
	}   //ACELERACAO do personagem

	//Detecta quando o jogador se torna "idle" (BUG correction)
	//
	IEnumerator speedDetection() {
		// Loops every 0.5 s and stops itself by name once arrived.
		while ( true ) {
			yield return new WaitForSeconds( 0.5f );
			if ( arrived ) {
				StopCoroutine( "speedDetection" );
			}
		}
	}   //speedDetection

	//DESACELERACAO do personagem
	//
	public void desaceleration() {
		if ( arrived ) {
			return;
		}

		// FixedUpdate rewrites speed from velocity on each step it does not skip, so the decrement
		// here mostly decides the 0.1 stop test.
		direction = transform.position.x - lastPosition;

		if ( speed > 0.1f ) {
			if ( jumping == false ) {
				// The decay is paused while airborne, so a jump does not trigger the stop branch.
				speed -= Time.deltaTime * 0.5f;
			}
		}   //moving
		else {
			//no jump: STOP
			_anim.SetFloat( "speed", 0 );
			_anim.SetBool( "running", false );
			if ( _rb ) {
				_rb.velocity = Vector3.zero;
			}
		}
	}   //DESACELERACAO do personagem

	//Stamine
	//
	IEnumerator stamineControl() {
		while ( true ) {
			// Reads _gm with no null check, so a campaign manager must exist before this loop
			// starts.
			if ( _gm.finished ) {
				yield break;
			}
			yield return new WaitForSeconds( 0.5f );

			// 0 to 3 touches gain stamineAmount; 4 loses 0.025, and each extra touch up to 8 adds
			// 0.005. Nine or more, or a negative count, loses 0.05.
			int sp = _guiPlayer.touches;
			if ( stamineMngr != null && _rb != null ) {
				if ( sp >= 0 && sp <= 3 ) {
					stamineMngr.moreStamina( stamineAmount );
				}
				else if ( sp == 4 ) {
					stamineMngr.lessStamina( 0.025f );
				}
				else if ( sp == 5 ) {
					stamineMngr.lessStamina( 0.03f );
				}
				else if ( sp == 6 ) {
					stamineMngr.lessStamina( 0.035f );
				}
				else if ( sp == 7 ) {
					stamineMngr.lessStamina( 0.04f );
				}
				else if ( sp == 8 ) {
					stamineMngr.lessStamina( 0.045f );
				}
				else {
					stamineMngr.lessStamina( 0.05f );
				}
			}

			if ( stamineMngr != null ) {
				// Below 30% stamina the forward power equals stamina, floored at 0, and braking
				// starts at most once per lockDelay and not while already locked.
				if ( stamineMngr.percStamina < 0.3f ) {
					staminePower = stamineMngr.percStamina;
					if ( staminePower < 0 ) {
						staminePower = 0;
					}

					if ( Time.time - lockTime > lockDelay ) {
						lockTime = Time.time;
						if ( lockSpeed == false ) {
							StartCoroutine( brakingCharacter() );
						}
					}
				}
				else {
					staminePower = 1;
					// In event5 a rested runner gets ×2 power under 3 m/s, else ×1.12.
					if ( sceneName.Contains( "event5" ) ) {
						if ( _rb.velocity.magnitude < 3 ) {
							staminePower *= 2;
						}
						else {
							staminePower *= 1.12f;
						}
					}
				}
			}

			if ( _guiPlayer != null ) {
				_guiPlayer.textSpeed.text = sp + " touches";
				// Green up to 3 touches and red above, which matches where stamina switches from
				// gain to loss.
				if ( sp <= 3 ) {
					_guiPlayer.textSpeed.color = Color.green;
				}
				else {
					_guiPlayer.textSpeed.color = Color.red;
				}
			}
		}   //while true
	}   //stamineControl

	/// <summary>
	/// Locks speed for 2 s. Above 2 m/s it removes 2 m/s along forward; from 0.5 to 2 it removes
	/// the whole speed; at 0.5 or less it stops the body, clears running and refills stamina.
	/// </summary>
	public IEnumerator brakingCharacter() {
		lockSpeed = true;

		float veloc = _rb.velocity.magnitude;
		if ( _rb != null ) {
			if ( veloc > 0.5f ) {
				if ( veloc > 2f ) {
					_rb.AddForce( -transform.forward * 2, ForceMode.VelocityChange );
				}
				else {
					_rb.AddForce( -transform.forward * veloc, ForceMode.VelocityChange );
				}
			}
			else {
				_anim.SetBool( "running", false );
				if ( stamineMngr != null ) {
					stamineMngr.percStamina = 1;
				}
				_rb.velocity = Vector3.zero;
			}
		}

		yield return new WaitForSeconds( 2f );
		lockSpeed = false;
	}

	/// <summary>
	/// After 0.5 s, deltaSpeed grows by frame delta × 0.25 every 0.1 s; at 60 fps that is about
	/// 0.0042 per tick, so reaching 0.5 takes about 12 s.
	/// </summary>
	IEnumerator slowAcell( float targetVeloc ) {
		yield return new WaitForSeconds( 0.5f );

		while ( true ) {
			yield return new WaitForSeconds( 0.1f );
			deltaSpeed += Time.deltaTime * 0.25f;
			if ( deltaSpeed >= targetVeloc ) {
				deltaSpeed = targetVeloc;
				yield break;
			}
		}
	}   //slowAcell

	//Collider TRIGGER
	//
	void OnTriggerEnter(Collider coll) {
		// The finish is processed only if the manager for the current mode is not already
		// finished.
		if ( coll.gameObject.tag == "Finish" ) {
			Debug.Log( "END!" );
			bool alreadyFinished = false;
			if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == false ) {
				alreadyFinished = _gm.finished;
			}
			if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == true ) {
				alreadyFinished = _gmMultip.finished;
			}

			if ( alreadyFinished == false ) {
				_guiPlayer.hideControls();

				// The eventTime pref becomes the score and is also saved as the last score for
				// event1 or event2.
				score = PlayerPrefs.GetFloat( "eventTime" );
				PlayerPrefs.SetFloat( "playerScore", score );

				if ( sceneName.Contains( "event1" ) ) {
					PlayerPrefs.SetFloat( "lastScoreEvent1", score );
				}
				if ( sceneName.Contains( "event2" ) ) {
					PlayerPrefs.SetFloat( "lastScoreEvent2", score );
				}

				bool win = false;
				// A tie with the opponent's time counts as a win.
				if ( score <= PlayerPrefs.GetFloat( "opponentTime" ) ) {
					win = true;
				}
				Ixrario.PlayerPrefs.SetBool( "playerWin", win );

				// stopping runs up to its first wait at once, and heWon is set right after, well
				// before lastAnim reads it.
				StartCoroutine( stopping() );
				heWon = win;
			}
		}

		//High Jump
		if ( SceneManager.GetActiveScene().name.Contains( "High Jump" ) ) {
			// Names must match exactly; crossing outZone cancels the jump window.
			if ( coll.gameObject.name == "inZone" ) {
				inZone = true;
			}

			if ( coll.gameObject.name == "outZone" ) {
				inZone = false;
			}
		}
	}   //OnTriggerEnter

	//COLLISION
	//
	void OnCollisionEnter(Collision coll) {
		// Matches "hurdle" case-sensitively and "valla" in any case.
		if ( coll.gameObject.name.Contains( "hurdle" ) || coll.gameObject.name.ToLower().Contains( "valla" ) ) {
			//Vibrate on mobiles
			if ( Application.platform == RuntimePlatform.IPhonePlayer ) {
				Handheld.Vibrate();
			}

			// Stops the body dead; braking then blocks aceleration until releaseBrake runs, after
			// 0.5 s in event5 or 1.5 s in event2.
			_anim.SetFloat( "speed", 0.1f );
			speed = 0;
			if ( _rb ) {
				_rb.velocity = Vector3.zero;

				braking = true;

				if ( sceneName.Contains( "event5" ) ) {
					Invoke( "releaseBrake", 0.5f );
				}

				if ( sceneName.Contains( "event2" ) ) {
					Invoke( "releaseBrake", 1.5f );

					//MAKE SLOW ACCELEROMETER
					float currentDelta = deltaSpeed;
					// deltaSpeed is saved, set to zero, and ramped back by slowAcell; a second hit
					// during the ramp makes the partly restored value the new target.
					deltaSpeed = 0;
					StartCoroutine( slowAcell( currentDelta ) );
				}
			}

			_anim.SetBool( "collision", true );

			// Stopping floorDetection keeps a later landing from clearing the jump; restart clears
			// it instead.
			StopCoroutine( "floorDetection" );
			StartCoroutine( restart() );

			Animation hurdleAnim = coll.transform.GetComponent<Animation>();
			if ( hurdleAnim != null ) {
				hurdleAnim.Play();
			}
			AudioSource hurdleSound = coll.transform.GetComponent<AudioSource>();
			if ( hurdleSound != null ) {
				hurdleSound.Play();
			}

			// The hurdle's collider is disabled so the same hurdle cannot be hit twice.
			coll.collider.enabled = false;
		}   //hurdle

		//High Jump: a knocked bar is a fault, the landing on the mat ends the attempt, and one on the track's edge ends it as a loss
		if ( SceneManager.GetActiveScene().name.Contains( "High Jump" ) ) {
			if ( coll.gameObject.name == "horizontalBar" ) {
				// A knocked bar sets the fault pref, which turns the later mat landing into a
				// loss.
				coll.gameObject.GetComponent<HorizontalBar>().releaseBar();
				Ixrario.PlayerPrefs.SetBool( "fault", true );
			}

			// The finished test lets only the first landing set the result.
			if ( coll.gameObject.name == "colchoneta" && !_gm.finished ) {
				_anim.SetBool( "fallHigh", true );
				_gm.finished = true;
				heWon = !Ixrario.PlayerPrefs.GetBool( "fault" );
				Ixrario.PlayerPrefs.SetBool( "playerWin", heWon );
				PlayerPrefs.SetFloat( "playerScore", 1111 );
			}

			// The track edge calls finishing directly, so there is no stopping slide before the
			// loss animation.
			if ( coll.gameObject.name == "TrackEdge" && !_gm.finished ) {
				_guiPlayer.hideControls();
				heWon = false;
				Ixrario.PlayerPrefs.SetBool( "playerWin", false );
				PlayerPrefs.SetFloat( "playerScore", 1111 );
				finishing();
			}
		}

		// Landing on a "piso" object shows the shadow again and, in event5, freezes Y once more.
		if ( coll.gameObject.name.Contains( "piso" ) ) {
			if ( shadowTRN != null ) {
				shadowTRN.gameObject.SetActive( true );
			}
			if ( sceneName.Contains( "event5" ) ) {
				if ( _rb != null ) {
					_rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
				}
			}
		}
	}   //OnCollisionEnter

	//Verifica se o personagem esta no chao
	//
	IEnumerator floorDetection() {
		// The 0.25 s wait keeps takeoff from counting as a landing. After it, every 0.1 s a
		// 20-unit ray down ends the jump within 0.8 of floor, curve or duct, or when it hits
		// nothing.
		yield return new WaitForSeconds( 0.25f );

		while ( true ) {
			yield return new WaitForSeconds( 0.1f );
			RaycastHit hit;
			if ( Physics.Raycast( transform.position, Vector3.down, out hit, 20 ) ) {
				floorDistance = hit.distance;

				if ( floorDistance < 0.8f ) {
					if ( hit.collider.gameObject.name.ToLower().Contains( "piso" ) ||
						 hit.collider.gameObject.name.ToLower().Contains( "curve" ) ||
						 hit.collider.gameObject.name.ToLower().Contains( "duct" ) ) {

						jumping = false;
						_anim.SetBool( "jump", false );
						_anim.SetFloat( "speed", speed * 0.25f );

						yield break;
					}
				}
			}
			else {
				jumping = false;
				yield break;
			}
		}   //while true
	}   //floorDetection

	//JUMP CONTROLLER
	//
	void changeCollider( float sizeY, bool onAir ) {
		// In high jump, onAir lays the capsule along z with height 0 and radius 0.7, and the
		// grounded branch stands it upright at height 3. sizeY is used only in event5.
		CapsuleCollider dedinho_size = transform.GetComponent<CapsuleCollider>();
		if ( dedinho_size != null ) {
			if ( SceneManager.GetActiveScene().name.Contains( "High Jump" ) ) {
				if ( onAir ) {
					dedinho_size.direction = 2;
					dedinho_size.height = 0;
					dedinho_size.center = new Vector3( 0, 1.6f, 0.6f );
					dedinho_size.radius = 0.7f;
				}
				else {
					dedinho_size.direction = 1;
					dedinho_size.height = 3;
					dedinho_size.center = new Vector3( 0, 1.8f, 0f );
				}
			}

			if ( sceneName.Contains( "event5" ) ) {
				dedinho_size.height = sizeY;
			}
		}
	}

	/// <summary>
	/// Invoked by name from the hurdle handler.
	/// </summary>
	void releaseBrake() {
		braking = false;
	}

	//PARANDO - stopping
	//
	IEnumerator stopping() {
		// arrived is set first, so movement input stops before the slide.
		arrived = true;
		if ( !sceneName.Contains( "event3" ) && !sceneName.Contains( "event5" ) ) {
			//NORMAL
			_rb.velocity = Vector3.zero;

			// On straight tracks the body gets a two-node path from its position to 4.5 units
			// ahead in x, and a MoveTo with 1.5 s duration and "easeOutQuint" easing.
			iTweenPath _path = transform.gameObject.AddComponent<iTweenPath>();
			if ( _path != null ) {
				_path.nodeCount = 2;
				_path.nodes.Add( new Vector3( transform.position.x, transform.position.y, transform.position.z ) );
				_path.nodes.Add( new Vector3( transform.position.x + 4.5f, transform.position.y, transform.position.z ) );

				transform.gameObject.AddComponent<MoveTo>();
				transform.GetComponent<MoveTo>().duration = 1.5f;
				transform.GetComponent<MoveTo>().easetype = "easeOutQuint";
				transform.GetComponent<MoveTo>().enabled = true;
			}
		}

		yield return new WaitForSeconds( 1 );

		_anim.SetFloat( "speed", 0.25f );
		setFaceInitBS();

		// Called after the 1 s slide; finishing marks the manager and queues lastAnim.
		finishing();

		yield return new WaitForSeconds( 0.5f );
		if ( runFX != null ) {
			runFX.SetActive( false );
		}
	} //stopping

	//Finishing AFTER THE RACE (for all players in multiplayer or single mode)
	//
	public void finishing() {
		// Marks the manager for the current mode as finished and queues the result animation; the
		// Finish trigger and the high-jump track edge both reach it.
		if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == false ) {
			_gm.finished = true;
		}
		if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == true ) {
			_gmMultip.finished = true;
		}

		StartCoroutine( lastAnim() );
	}   //finishing

	/// <summary>
	/// After 1 s it stops the body, plays the win or lose flag, manager sound, clip and face from
	/// heWon, and clears both flags 0.1 s later.
	/// </summary>
	IEnumerator lastAnim() {
		yield return new WaitForSeconds( 1 );

		//-------------------------------------------------
		arrived = true;
		_anim.SetBool( "running", false );
		if ( shadowTRN != null ) {
			shadowTRN.gameObject.SetActive( false );
		}
		if ( _rb ) {
			_rb.velocity = Vector3.zero;
		}

		if ( heWon ) {
			Debug.Log( "WIN!" );
			_anim.SetBool( "win", true );
			if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == false ) {
				if ( _gm != null ) {
					_gm.winnerSound();
				}
			}
			if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == true ) {
				if ( _gmMultip != null ) {
					_gmMultip.winnerSound();
				}
			}

			if ( _as != null && winSound != null ) {
				_as.clip = winSound;
				_as.pitch = 1;
				_as.loop = false;
				_as.Play();
			}

			setFaceHappyBS();
		}
		else {
			Debug.Log( "LOSE!" );
			_anim.SetBool( "lose", true );
			if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == false ) {
				if ( _gm != null ) {
					_gm.loserSound();
				}
			}
			if ( Ixrario.PlayerPrefs.GetBoolACT( "isMultiplayerMode" ) == true ) {
				if ( _gmMultip != null ) {
					_gmMultip.loserSound();
				}
			}

			if ( _as != null && loseSound != null ) {
				_as.clip = loseSound;
				_as.pitch = 1;
				_as.loop = false;
				_as.Play();
			}

			setFaceSadBS();
		}

		yield return new WaitForSeconds( 0.1f );
		_anim.SetBool( "win", false );
		_anim.SetBool( "lose", false );
	}   //lastAnim

	//Funcoes para seta os BLEND SHAPES DAS UNHAS
	//-------------------------------------------------------------
	void setFirstFaceBS() {
		// A lowercased name containing several kind substrings fills several references.
		charName = transform.name.ToLower();

		//BLEND SHAPES for CHARACTER's FACES
		//digit
		if ( charName.Contains( "digit" ) ) {
			_digitBS = GetComponentInChildren<digitBlendShapes>();
			if ( _digitBS != null ) {
				_digitBS.cleanFaces();
				_digitBS.initFaceBS = true;
			}
		}
		//naily
		if ( charName.Contains( "naily" ) ) {
			_nailyBS = GetComponentInChildren<nailyBlendShapes>();
			if ( _nailyBS != null ) {
				_nailyBS.cleanFaces();
				_nailyBS.initFaceBS = true;
			}
		}
		//knuckle
		if ( charName.Contains( "knuckle" ) ) {
			_knuckleBS = GetComponentInChildren<knuckleBlendShapes>();
			if ( _knuckleBS != null ) {
				_knuckleBS.cleanFaces();
				_knuckleBS.initFaceBS = true;
			}
		}
		//dedinho
		if ( charName.Contains( "dedinho" ) ) {
			_dedinhoBS = GetComponentInChildren<dedinhoBlendShapes>();
			if ( _dedinhoBS != null ) {
				_dedinhoBS.cleanFaces();
				_dedinhoBS.initFaceBS = true;
			}
		}
		//cuticle
		if ( charName.Contains( "cuticle" ) ) {
			_cuticleBS = GetComponentInChildren<cuticleBlendShapes>();
			if ( _cuticleBS != null ) {
				_cuticleBS.cleanFaces();
				_cuticleBS.initFaceBS = true;
			}
		}
		//shizhi
		if ( charName.Contains( "shizhi" ) ) {
			_shizhiBS = GetComponentInChildren<shizhiBlendShapes>();
			if ( _shizhiBS != null ) {
				_shizhiBS.cleanFaces();
				_shizhiBS.initFaceBS = true;
			}
		}
		//lunula
		if ( charName.Contains( "lunula" ) ) {
			_lunulaBS = GetComponentInChildren<lunulaBlendShapes>();
			if ( _lunulaBS != null ) {
				_lunulaBS.cleanFaces();
				_lunulaBS.initFaceBS = true;
			}
		}
		//palets
		if ( charName.Contains( "palets" ) ) {
			_paletsBS = GetComponentInChildren<paletsBlendShapes>();
			if ( _paletsBS != null ) {
				_paletsBS.cleanFaces();
				_paletsBS.initFaceBS = true;
			}
		}
	}   //setFirstFaceBS

	/// <summary>
	/// Unlike the tired and idle setters, this clears and sets the run face on every call, even
	/// when it is already shown.
	/// </summary>
	void setFaceInitBS() {
		if ( _digitBS != null ) {
			_digitBS.cleanFaces();
			_digitBS.runFaceBS = true;
		}
		if ( _nailyBS != null ) {
			_nailyBS.cleanFaces();
			_nailyBS.runFaceBS = true;
		}
		if ( _knuckleBS != null ) {
			_knuckleBS.cleanFaces();
			_knuckleBS.runFaceBS = true;
		}
		if ( _dedinhoBS != null ) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.runFaceBS = true;
		}
		if ( _cuticleBS != null ) {
			_cuticleBS.cleanFaces();
			_cuticleBS.runFaceBS = true;
		}
		if ( _shizhiBS != null ) {
			_shizhiBS.cleanFaces();
			_shizhiBS.runFaceBS = true;
		}
		if ( _lunulaBS != null ) {
			_lunulaBS.cleanFaces();
			_lunulaBS.runFaceBS = true;
		}
		if ( _paletsBS != null ) {
			_paletsBS.cleanFaces();
			_paletsBS.runFaceBS = true;
		}
	}

	/// <summary>
	/// Only the digit kind has an idle face here; other kinds are left as they are.
	/// </summary>
	void setFaceIdleBS() {
		if ( _digitBS != null && _digitBS.idleFaceBS == false ) {
			_digitBS.cleanFaces();
			_digitBS.idleFaceBS = true;
		}
	}

	/// <summary>
	/// Each kind is cleared only when its tired face is not already set, so calling this on every
	/// physics step does not reset the blend shapes.
	/// </summary>
	void setFaceTiredBS() {
		if ( _digitBS != null && _digitBS.tiredFaceBS == false ) {
			_digitBS.cleanFaces();
			_digitBS.tiredFaceBS = true;
		}
		if ( _nailyBS != null && _nailyBS.tiredFaceBS == false ) {
			_nailyBS.cleanFaces();
			_nailyBS.tiredFaceBS = true;
		}
		if ( _knuckleBS != null && _knuckleBS.tiredFaceBS == false ) {
			_knuckleBS.cleanFaces();
			_knuckleBS.tiredFaceBS = true;
		}
		if ( _dedinhoBS != null && _dedinhoBS.tiredFaceBS == false ) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.tiredFaceBS = true;
		}
		if ( _cuticleBS != null && _cuticleBS.tiredFaceBS == false ) {
			_cuticleBS.cleanFaces();
			_cuticleBS.tiredFaceBS = true;
		}
		if ( _shizhiBS != null && _shizhiBS.tiredFaceBS == false ) {
			_shizhiBS.cleanFaces();
			_shizhiBS.tiredFaceBS = true;
		}
		if ( _lunulaBS != null && _lunulaBS.tiredFaceBS == false ) {
			_lunulaBS.cleanFaces();
			_lunulaBS.tiredFaceBS = true;
		}
		if ( _paletsBS != null && _paletsBS.tiredFaceBS == false ) {
			_paletsBS.cleanFaces();
			_paletsBS.tiredFaceBS = true;
		}
	}

	/// <summary>
	/// Shown by lastAnim on a win; every filled kind is cleared first.
	/// </summary>
	void setFaceHappyBS() {
		if ( _digitBS != null ) {
			_digitBS.cleanFaces();
			_digitBS.happyFaceBS = true;
		}
		if ( _nailyBS != null ) {
			_nailyBS.cleanFaces();
			_nailyBS.happyFaceBS = true;
		}
		if ( _knuckleBS != null ) {
			_knuckleBS.cleanFaces();
			_knuckleBS.happyFaceBS = true;
		}
		if ( _dedinhoBS != null ) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.happyFaceBS = true;
		}
		if ( _cuticleBS != null ) {
			_cuticleBS.cleanFaces();
			_cuticleBS.happyFaceBS = true;
		}
		if ( _shizhiBS != null ) {
			_shizhiBS.cleanFaces();
			_shizhiBS.happyFaceBS = true;
		}
		if ( _lunulaBS != null ) {
			_lunulaBS.cleanFaces();
			_lunulaBS.happyFaceBS = true;
		}
		if ( _paletsBS != null ) {
			_paletsBS.cleanFaces();
			_paletsBS.happyFaceBS = true;
		}
	}

	/// <summary>
	/// Shown by lastAnim on a loss; every filled kind is cleared first.
	/// </summary>
	void setFaceSadBS() {
		if ( _digitBS != null ) {
			_digitBS.cleanFaces();
			_digitBS.sadFaceBS = true;
		}
		if ( _nailyBS != null ) {
			_nailyBS.cleanFaces();
			_nailyBS.sadFaceBS = true;
		}
		if ( _knuckleBS != null ) {
			_knuckleBS.cleanFaces();
			_knuckleBS.sadFaceBS = true;
		}
		if ( _dedinhoBS != null ) {
			_dedinhoBS.cleanFaces();
			_dedinhoBS.sadFaceBS = true;
		}
		if ( _cuticleBS != null ) {
			_cuticleBS.cleanFaces();
			_cuticleBS.sadFaceBS = true;
		}
		if ( _shizhiBS != null ) {
			_shizhiBS.cleanFaces();
			_shizhiBS.sadFaceBS = true;
		}
		if ( _lunulaBS != null ) {
			_lunulaBS.cleanFaces();
			_lunulaBS.sadFaceBS = true;
		}
		if ( _paletsBS != null ) {
			_paletsBS.cleanFaces();
			_paletsBS.sadFaceBS = true;
		}
	}
}   //class
