/*
 * Drives a computer-run race opponent in a Unity scene. Start tunes speed, acceleration and
 * stumble counts from the object's name, the lowercased scene name and a multiplayer flag.
 * FixedUpdate then moves the opponent along x on each physics step; in event3 and event5 it only
 * feeds the speed of the ControllerPlayerPath given through setPathController to the animator.
 * Hurdle triggers start jumps and random stumbles, and the Finish trigger compares the shared
 * event time with the stored player score to set heWon. startAnim sets the multiplayer target
 * speed, and finishing plays the win or lose ending; both exchange results through PlayerPrefs
 * keys.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using PlayerPrefsM = Ixrario.PlayerPrefs;

public class OpponentController : MonoBehaviour
{
	private Animator _anim;
	private AudioSource _as;
	private GameObject player;
	private Transform shadowTRN;

	/// <summary>
	/// Running speed. FixedUpdate moves it toward speedLimit by charAcell on every step, so it
	/// swings around the limit rather than settling on it.
	/// </summary>
	private float speed;
	/// <summary>
	/// Factor applied to speed when moving. It ramps up to 0.15 in single player and to 1.0 in
	/// multiplayer, and is held at deltaSpeedJump while jumping.
	/// </summary>
	private float deltaSpeed;
	private float charAcell;
	private float initialAcell;
	private float score;
	private bool heWon = false;
	private bool arrived = false;
	private bool jumping = false;
	private bool failuring = false;
	private Rigidbody _rb;
	/// <summary>
	/// speedMax is the catch-up limit used while the opponent is behind the player; speedBuffer
	/// holds the normal limit to return to. Start fixes both after all name and scene tuning.
	/// </summary>
	private float speedMax, speedBuffer;

	[Space(2)]
	[Header("[ SOUNDS ]")]
	public AudioClip runSound;
	public AudioClip jumpSound;
	public AudioClip winSound;
	public AudioClip loseSound;
	public AudioClip trumpetSound;

	private float deltaSpeedJump = 0.06f;
	public float speedLimit = 2.0f;
	private float speedMultiplier = 1.0f;
	[Range(0.0f, 2.0f)]
	public float overSpeed = 0.5f;
	/// <summary>
	/// Stumble odds per hurdle, as 1 in (100 / failureRate) with integer division. For example, 50
	/// gives Next(1, 3), so a 1 in 2 chance, and 30 gives Next(1, 4), so 1 in 3.
	/// </summary>
	public int failureRate = 50;
	/// <summary>
	/// Stumbles still allowed. doFailure decrements it, and no stumble starts once it reaches 0.
	/// </summary>
	public int failures = 3;

	private System.Random rndFail = new System.Random ();
	
	/// <summary>
	/// Set in path scenes (event3, event5). There FixedUpdate leaves movement to ctrlpath_script.
	/// </summary>
	private bool isPathController = false;
	private ControllerPlayerPath ctrlpath_script;
	private string sceneName;

	public GameObject runFX;
	public GameObject loseFX;

	/// <summary>
	/// Peak speed of the multiplayer run, computed in startAnim from the opponent's stored record
	/// time.
	/// </summary>
	private float velocFinal;
	/// <summary>
	/// Seconds run in multiplayer. It stops counting while failuring is set, which freezes the
	/// position during a stumble.
	/// </summary>
	private float raceTime;
	private float distX;
	private float acell;
	private bool changeEcu;
	private bool runRect = false;
	private float recordTime;

	[Space(2)]
	private string charName = string.Empty;
	private digitBlendShapes _digitBS;
	private nailyBlendShapes _nailyBS;
	private knuckleBlendShapes _knuckleBS;
	private dedinhoBlendShapes _dedinhoBS;
	private cuticleBlendShapes _cuticleBS;
	private shizhiBlendShapes _shizhiBS;
	private lunulaBlendShapes _lunulaBS;
	private paletsBlendShapes _paletsBS;
	private thumbyBlendShapes _thumbyBS;
	private pinkyBlendShapes _pinkyBS;
	private yubiBlendShapes _yubiBS;
	private toeBlendShapes _toeBS;

	private void Start()
	{
		// Can be null if no Player exists yet; FixedUpdate searches again each step until it finds
		// one.
		player = GameObject.FindGameObjectWithTag ("Player");
		sceneName = SceneManager.GetActiveScene ().name.ToLower ();

		_as = GetComponent<AudioSource> ();
		_rb = GetComponent<Rigidbody> ();

		// Placeholder opponent time, kept until the Finish trigger writes the real time.
		PlayerPrefs.SetFloat ("opponentTime", 9999.0f);

		PlayerPrefsM.SetString ("currentOpponent", transform.name.ToUpper ());

		_anim = GetComponent<Animator> ();

		if (runFX != null)
		{
			runFX.SetActive (false);
		}

		// GetComponentsInChildren includes this object itself. If several names contain "shadow",
		// the last one found is kept.
		foreach (Transform child in transform.GetComponentsInChildren<Transform> ())
		{
			if (child.name.ToLower ().Contains ("shadow"))
			{
				shadowTRN = child;
			}
		}

		// Also sets charName, which OnTriggerEnter later uses to choose the jump strength.
		setBlendShapeComponent ();

		deltaSpeedJump = 0.06f;

		// Default ramp of half a fixed step. With a fixed step of 0.02 this adds 0.01 per step.
		initialAcell = Time.fixedDeltaTime / 2f;
		charAcell = Time.fixedDeltaTime / 2f;

		// Per-character tuning by name substring. A name matching several blocks ends up with the
		// values of the last matching one.
		if (transform.name.ToLower ().Contains ("yubi"))
		{
			if (sceneName.Contains ("event2"))
			{
				speedLimit = 1.3f;
				deltaSpeedJump = 0.1f;
				initialAcell = Time.fixedDeltaTime * 7.5f;
				charAcell = Time.fixedDeltaTime * 0.9f;
			} 
			else
			{
				initialAcell = Time.fixedDeltaTime * 3.0f;
				charAcell = Time.fixedDeltaTime * 0.7f;
			}

			if (sceneName.Contains ("event5"))
			{
				failures = 1;
			}
		}

		if (transform.name.ToLower ().Contains ("toe"))
		{
			if (sceneName.Contains ("event2"))
			{
				speedLimit = 1.1f;
				deltaSpeedJump = 0.1f;
				initialAcell = Time.fixedDeltaTime * 3.0f;
				charAcell = Time.fixedDeltaTime * 0.7f;
			} 
			else
			{
				initialAcell = Time.fixedDeltaTime * 7.5f;
				charAcell = Time.fixedDeltaTime * 0.9f;
			}

			if (sceneName.Contains ("event5"))
			{
				failures = 0;
			}
		}

		if (transform.name.ToLower ().Contains ("thumby"))
		{
			if (sceneName.Contains ("event2"))
			{
				speedLimit = 0.8f;
			}

			initialAcell = Time.fixedDeltaTime / 2f;
			charAcell = Time.fixedDeltaTime / 2f;

			initialAcell = Time.fixedDeltaTime / 2f;
			charAcell = Time.fixedDeltaTime / 2f;

			if (sceneName.Contains ("event5"))
			{
				failures = 2;
			}
		}

		if (transform.name.ToLower ().Contains ("pinky"))
		{
			if (sceneName.Contains ("event2"))
			{
				speedLimit = 1.0f;
			}

			initialAcell = Time.fixedDeltaTime / 2f;
			charAcell = Time.fixedDeltaTime / 2f;

			initialAcell = Time.fixedDeltaTime / 2f;
			charAcell = Time.fixedDeltaTime / 2f;

			if (sceneName.Contains ("event5"))
			{
				failures = 0;
			}
		}

		// In path scenes the body must turn to follow the path, so only Y rotation is left free.
		if (sceneName.Contains ("event3") || sceneName.Contains ("event5"))
		{
			isPathController = true;

			if (_rb != null)
			{
				_rb.constraints = RigidbodyConstraints.None;
				_rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			}
		}

		// Multiplayer overrides the earlier tuning. A stored record under 15 seconds removes all
		// stumbles, and otherwise two are allowed.
		if (PlayerPrefsM.GetBoolACT ("isMultiplayerMode"))
		{
			charAcell = Time.fixedDeltaTime * 2.0f;

			if(PlayerPrefsM.GetFloat ("recordTimeOpp") < 15.0f)
			{
				failures = 0;
			}
			else
			{
				failures = 2;
			}
		}

		speed = 0;
		speedMultiplier = 1.0f;
		// Worked example: yubi in event2 has speedLimit 1.3, and with the default overSpeed of 0.5
		// this gives speedMax 1.8.
		speedMax = speedLimit + overSpeed;
		speedBuffer = speedLimit;

		raceTime = 0.0f;
		distX = transform.position.x;
		deltaSpeed = 0;
	}

	public void setPathController (ControllerPlayerPath ctrl)
	{
		if (ctrl != null)
		{
			ctrlpath_script = ctrl;
		}
	}

	public void waitCountdown ()
	{
		StartCoroutine (stopPrecal ());
	}

	private IEnumerator stopPrecal ()
	{
		yield return new WaitForSeconds (0.1f);

		_anim.SetBool ("wait", true);

		yield return new WaitForSeconds (0.5f);

		_anim.SetBool ("wait", false);
	}

	private void FixedUpdate()
	{
		// Nothing moves before the race leaves the "init" state or after stopping sets arrived.
		if (arrived || PlayerPrefs.GetString ("gameState") == "init")
		{
			return;
		}

		if (!isPathController)
		{
			if (speed < speedLimit)
			{
				speed += charAcell;
			} 
			else
			{
				speed -= charAcell;
			}

			_anim.SetFloat ("speed", speed * speedMultiplier);

			if (!PlayerPrefsM.GetBoolACT ("isMultiplayerMode"))
			{
				// With initialAcell at 0.01, deltaSpeed reaches the 0.15 cap after 15 steps.
				if (!jumping)
				{
					if (deltaSpeed < 0.15f)
					{
						deltaSpeed += initialAcell;
					}
					else 
					{
						deltaSpeed = 0.15f;
					}
				}
				else
				{
					deltaSpeed = deltaSpeedJump;
				}

				// Step length is deltaSpeed × speed. At 0.15 and speed 2 the opponent moves 0.3
				// units per physics step.
				float _DistX = transform.position.x + deltaSpeed * speed;
				transform.position = new Vector3 (_DistX, transform.position.y, transform.position.z);

				if (player != null)
				{
					float diffX = transform.position.x - player.transform.position.x;

					// Trailing the player raises the limit to speedMax, so the opponent speeds up
					// to catch up; drawing level or ahead restores the normal limit.
					if (diffX < 0)
					{
						speedLimit = speedMax;
					} 
					else
					{
						speedLimit = speedBuffer;
					}
				} 
				else
				{
					player = GameObject.FindGameObjectWithTag ("Player");
				}
			} 
			else
			{
				if (!failuring)
				{
					raceTime += Time.fixedDeltaTime;
				}

				// Reaches 1.0 after ten steps, which softens the start of the run.
				if (deltaSpeed < 1.0f)
				{
					deltaSpeed += 0.1f;
				}
				else 
				{
					deltaSpeed = 1.0f;
				}

				// After the ramp, x = velocFinal / 2 × raceTime. With a record of 12 s on 100
				// units, velocFinal is about 16.67 and x grows at about 8.33 per second, reaching
				// 100 at 12 s. x is set absolutely, starting from 0 and not from the start
				// position.
				distX = velocFinal * deltaSpeed / 2.0f * raceTime;

				transform.position = new Vector3 (distX, transform.position.y, transform.position.z);
			}
		}
		else
		{
			if (ctrlpath_script != null)
			{
				// The path controller's speed, divided by its deltaSpeed and scaled by 55, becomes
				// the animator speed.
				_anim.SetFloat ("speed", ctrlpath_script.speed / ctrlpath_script.deltaSpeed * 55.0f);
			}
		}


		// Straight-track scenes show the tired face past x 80 and start runFX past x 5; path
		// scenes start runFX only past x 115.
		if (!sceneName.Contains ("event3") && !sceneName.Contains ("event5"))
		{
			if (transform.position.x > 80f)
			{
				setFaceTiredBS ();
			}

			if (transform.position.x > 5f && runFX != null)
			{
				runFX.SetActive (true);
			}
		} 
		else
		{
			if (transform.position.x > 115f && runFX != null)
			{
				runFX.SetActive (true);
			}
		}

		// Restarts the looping run sound whenever nothing is playing, so it resumes after the jump
		// clip ends.
		if (_as != null && runSound != null && !_as.isPlaying)
		{
			_as.clip = runSound;
			_as.pitch = 1.0f;
			_as.loop = true;
			_as.Play ();
		}
	}

	public void startAnim()
	{
		_anim.SetBool ("start", true);

		if (PlayerPrefsM.GetBoolACT ("isMultiplayerMode"))
		{
			// Doubles only the animator speed parameter; the multiplayer position formula does not
			// use it.
			speedMultiplier = 2.0f;
		}

		_anim.SetBool ("running", true);

		recordTime = PlayerPrefsM.GetFloat ("recordTimeOpp");
		// Final speed for a run from rest that covers the race (100 units, the hurdles' 110) in
		// recordTime seconds. A stored record of zero gives infinity, and the position becomes NaN
		// as soon as raceTime starts counting.
		velocFinal = (sceneName.Contains ("event2") ? 110.0f : 100.0f) / recordTime * 2.0f;

		setFaceInitBS ();
	}

	private void OnTriggerEnter (Collider coll)
	{
		if (coll.gameObject.name.Contains ("hurdle") || 
			coll.gameObject.name.ToLower ().Contains ("valla"))
		{
			if (!jumping)
			{
				// Disabling the hurdle collider means each hurdle triggers at most one jump.
				coll.enabled = false;

				if (sceneName.Contains ("event2"))
				{
					// The yubi character gets a stronger upward push in event2, 310 against 250.
					if (charName.Contains ("yubi"))
					{
						_rb.AddForce (transform.up * 310);
					} 
					else
					{
						_rb.AddForce (transform.up * 250);
					}

					StartCoroutine (releaseJump (1.0f));
				}

				if (sceneName.Contains ("event5"))
				{
					if (ctrlpath_script != null)
					{
						if (charName.Contains ("yubi"))
						{
							ctrlpath_script.doJump (0.35f);
						} 
						else
						{
							ctrlpath_script.doJump (0.0f);
						}
					}

					StartCoroutine (releaseJump (0.5f));
				}

				jumping = true;

				_anim.SetBool ("jump", true);

				if (_as != null)
				{
					_as.clip = jumpSound;
					_as.loop = false;
					_as.Play ();
				}

				if (shadowTRN != null)
				{
					shadowTRN.gameObject.SetActive (false);
				}

				// Any failureRate above 100 makes 100 / failureRate zero, and Next(1, 1) returns
				// 1, so every hurdle stumbles while failures remain.
				int failInd = rndFail.Next (1, (100 / failureRate) + 1);

				if (failInd == 1 && failures > 0)
				{
					Animation anim = coll.transform.GetComponent<Animation> ();

					if (anim != null)
					{
						anim.Play ();
					}

					coll.enabled = false;
					// Passing null means doFailure skips tumbleHurdle; only the hurdle's own
					// Animation plays.
					StartCoroutine (doFailure (null));
				}
			}
		}

		if (coll.gameObject.tag == "Finish")
		{
			if (!arrived)
			{
				// The shared event clock at the moment of crossing becomes the opponent's time.
				score = PlayerPrefs.GetFloat ("eventTime");
				PlayerPrefs.SetFloat ("opponentTime", score);

				// Both times are rounded to three decimals through the "##.000" format, so the tie
				// test compares what would be displayed.
				string playerScore = PlayerPrefs.GetFloat ("playerScore").ToString ("##.000");
				string opponentScore = PlayerPrefs.GetFloat ("opponentTime").ToString ("##.000");

				float tiebreaker = float.Parse(playerScore) - float.Parse(opponentScore);

				// On a displayed tie the local score is pushed 0.023 higher, so the opponent loses
				// the tie. The stored opponentTime keeps the unadjusted value.
				if (tiebreaker == 0)
				{
					Debug.Log ("EMPATE! " + playerScore + " " + opponentScore);

					float tempScore = float.Parse (opponentScore);
					tempScore += 0.023f;

					score = tempScore;
				}
					
				// A strictly lower time wins.
				bool _heWon = score < PlayerPrefs.GetFloat ("playerScore") ? true : false;

				// stopping waits 0.5 s before reading heWon, so setting heWon on the next line
				// still comes in time.
				StartCoroutine (stopping ());
				heWon = _heWon;
			}
		}
	}

	private IEnumerator doFailure(HurdleController hc)
	{
		yield return new WaitForSeconds (0.25f);

		if (hc != null)
		{
			hc.tumbleHurdle ("Opponent");
		}

		failures--;
		failuring = true;

		// In event5 the path speed is zeroed and failuring is never cleared here; other scenes
		// recover after one second.
		if (sceneName.Contains ("event5"))
		{
			if (ctrlpath_script != null)
			{
				ctrlpath_script.speed = 0;
			}
		} 
		else
		{
			speed = 0;
			yield return new WaitForSeconds (1.0f);

			failuring = false;
			// Restarts from 1, and FixedUpdate ramps it back toward speedLimit.
			speed = 1;
		}
	}

	private IEnumerator releaseJump(float delay)
	{
		yield return new WaitForSeconds (delay);
		jumping = false;

		_anim.SetBool ("jump", false);

		if (shadowTRN != null)
		{
			shadowTRN.gameObject.SetActive (true);
		}
	}

	private IEnumerator stopping()
	{
		yield return new WaitForSeconds (0.5f);

		if (_rb != null)
		{
			// Freezing every rotation axis, Y included, keeps the finished runner from turning.
			_rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		}

		float timePlayer = PlayerPrefs.GetFloat ("playerScore");

		// A player score still at 9999 is taken as no finish yet, so the opponent drops to idle.
		if (timePlayer == 9999.0f)
		{
			_anim.SetBool ("running", false);
			_anim.SetBool ("idle", true);
		}

		if (heWon)
		{
			if (sceneName.Contains ("event3") || sceneName.Contains ("event5"))
			{
				_as.pitch = 1.0f;
				_as.loop = false;
				_as.clip = trumpetSound;
				_as.Play ();
			}
		}

		yield return new WaitForSeconds (0.2f);

		_anim.SetBool ("idle", false);
		// Setting arrived stops all movement in FixedUpdate.
		arrived = true;

		yield return new WaitForSeconds (0.5f);

		if (runFX != null)
		{
			runFX.SetActive (false);
		}
	}

	public void finishing()
	{
		if (heWon && _as != null && winSound != null)
		{
			// Invoke looks the method up by name, so renaming playWinSnd breaks the win sound
			// without a compile error.
			Invoke ("playWinSnd", 1.0f);
		}

		StartCoroutine (lastAnim());
	}

	private IEnumerator lastAnim()
	{
		yield return new WaitForSeconds (1.0f);
		// Set again here so the ending also freezes movement if it starts before stopping has
		// finished.
		arrived = true;

		if (shadowTRN != null)
		{
			shadowTRN.gameObject.SetActive (false);
		}

		if (PlayerPrefsM.GetBoolACT ("isMultiplayerMode"))
		{
			// In multiplayer, an object with an iTweenPath has its MoveTo disabled so it stays put
			// for the result animation.
			iTweenPath pathcomp = this.transform.gameObject.GetComponent<iTweenPath>();

			if (pathcomp != null)
			{
				MoveTo movecomp = this.transform.GetComponent<MoveTo>();

				if (movecomp != null)
				{
					movecomp.enabled = false;
				}
			}
		}

		if (heWon)
		{
			Debug.Log ("OPP WIN! " + PlayerPrefs.GetFloat ("opponentTime").ToString ("##.000"));
			_anim.SetBool ("win", true);

			setFaceHappyBS ();
		}
		else
		{
			Debug.Log ("OPP LOSE!");
			_anim.SetBool ("lose", true);

			if (loseFX != null)
			{
				GameObject loseResult;
				// The lose effect is made a child of the opponent and sits at a fixed local
				// offset.
				loseResult = Instantiate (loseFX, Vector3.zero, Quaternion.Euler (new Vector3 (0f, 0f, 0f)));
				loseResult.transform.parent = this.transform;
				loseResult.transform.localPosition = new Vector3 (0f, 1.3f, -0.138f);
			}

			if (_as != null && loseSound != null)
			{
				_as.clip = loseSound;
				_as.pitch = 1.0f;
				_as.loop = false;
				_as.Play ();
			}

			setFaceSadBS ();
		}

		// win and lose are cleared after 0.25 s, so the animator sees them only as brief triggers.
		yield return new WaitForSeconds (0.25f);
		_anim.SetBool ("win", false);
		_anim.SetBool ("lose", false);
	}

	private void playWinSnd()
	{
		_as.clip = winSound;
		_as.pitch = 1.0f;
		_as.loop = false;
		_as.Play ();
	}

	private void setBlendShapeComponent ()
	{
		// Each substring check below caches the blend-shape component of the matching character. A
		// name matching none leaves every reference null, and the face methods then do nothing.
		charName = transform.name.ToLower ();

		if (charName.Contains ("digit"))
		{
			_digitBS = GetComponentInChildren<digitBlendShapes> ();

			if (_digitBS != null)
			{
				_digitBS.cleanFaces ();
				_digitBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("naily"))
		{
			_nailyBS = GetComponentInChildren<nailyBlendShapes> ();

			if (_nailyBS != null)
			{
				_nailyBS.cleanFaces ();
				_nailyBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("knuckle"))
		{
			_knuckleBS = GetComponentInChildren<knuckleBlendShapes> ();

			if (_knuckleBS != null)
			{
				_knuckleBS.cleanFaces ();
				_knuckleBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("dedinho"))
		{
			_dedinhoBS = GetComponentInChildren<dedinhoBlendShapes> ();

			if (_dedinhoBS != null)
			{
				_dedinhoBS.cleanFaces ();
				_dedinhoBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("cuticle"))
		{
			_cuticleBS = GetComponentInChildren<cuticleBlendShapes> ();

			if (_cuticleBS != null)
			{
				_cuticleBS.cleanFaces ();
				_cuticleBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("shizhi"))
		{
			_shizhiBS = GetComponentInChildren<shizhiBlendShapes> ();

			if (_shizhiBS != null)
			{
				_shizhiBS.cleanFaces ();
				_shizhiBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("lunula"))
		{
			_lunulaBS = GetComponentInChildren<lunulaBlendShapes> ();

			if (_lunulaBS != null)
			{
				_lunulaBS.cleanFaces ();
				_lunulaBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("palets"))
		{
			_paletsBS = GetComponentInChildren<paletsBlendShapes> ();

			if (_paletsBS != null)
			{
				_paletsBS.cleanFaces ();
				_paletsBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("thumby"))
		{
			_thumbyBS = GetComponentInChildren<thumbyBlendShapes> ();

			if (_thumbyBS != null)
			{
				_thumbyBS.cleanFaces ();
				_thumbyBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("pinky"))
		{
			_pinkyBS = GetComponentInChildren<pinkyBlendShapes> ();

			if (_pinkyBS != null)
			{
				_pinkyBS.cleanFaces ();
				_pinkyBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("yubi"))
		{
			_yubiBS = GetComponentInChildren<yubiBlendShapes> ();

			if (_yubiBS != null)
			{
				_yubiBS.cleanFaces ();
				_yubiBS.initFaceBS = true;
			}
		}

		if (charName.Contains ("toe"))
		{
			_toeBS = GetComponentInChildren<toeBlendShapes> ();

			if (_toeBS != null)
			{
				_toeBS.cleanFaces ();
				_toeBS.initFaceBS = true;
			}
		}
	}

	/// <summary>
	/// Every face method clears the current faces on each cached component before setting one
	/// expression flag.
	/// </summary>
	private void setFaceInitBS ()
	{
		if (_digitBS != null)
		{
			_digitBS.cleanFaces ();
			_digitBS.runFaceBS = true;
		}

		if (_nailyBS != null)
		{
			_nailyBS.cleanFaces ();
			_nailyBS.runFaceBS = true;
		}

		if (_knuckleBS != null)
		{
			_knuckleBS.cleanFaces ();
			_knuckleBS.runFaceBS = true;
		}

		if (_dedinhoBS != null)
		{
			_dedinhoBS.cleanFaces ();
			_dedinhoBS.runFaceBS = true;
		}

		if (_cuticleBS != null)
		{
			_cuticleBS.cleanFaces ();
			_cuticleBS.runFaceBS = true;
		}

		if (_shizhiBS != null)
		{
			_shizhiBS.cleanFaces ();
			_shizhiBS.runFaceBS = true;
		}

		if (_lunulaBS != null)
		{
			_lunulaBS.cleanFaces ();
			_lunulaBS.runFaceBS = true;
		}

		if (_paletsBS != null)
		{
			_paletsBS.cleanFaces ();
			_paletsBS.runFaceBS = true;
		}

		if (_thumbyBS != null)
		{
			_thumbyBS.cleanFaces ();
			_thumbyBS.runFaceBS = true;
		}

		if (_pinkyBS != null)
		{
			_pinkyBS.cleanFaces ();
			_pinkyBS.runFaceBS = true;
		}

		if (_yubiBS != null)
		{
			_yubiBS.cleanFaces ();
			_yubiBS.runFaceBS = true;
		}

		if (_toeBS != null)
		{
			_toeBS.cleanFaces ();
			_toeBS.runFaceBS = true;
		}
	}

	/// <summary>
	/// Called on every step past x 80. The tiredFaceBS check applies the face once instead of
	/// clearing faces on every step.
	/// </summary>
	private void setFaceTiredBS ()
	{
		if (_digitBS != null && !_digitBS.tiredFaceBS)
		{
			_digitBS.cleanFaces ();
			_digitBS.tiredFaceBS = true;
		}

		if (_nailyBS != null && !_nailyBS.tiredFaceBS)
		{
			_nailyBS.cleanFaces ();
			_nailyBS.tiredFaceBS = true;
		}

		if (_knuckleBS != null && !_knuckleBS.tiredFaceBS)
		{
			_knuckleBS.cleanFaces ();
			_knuckleBS.tiredFaceBS = true;
		}

		if (_dedinhoBS != null && !_dedinhoBS.tiredFaceBS)
		{
			_dedinhoBS.cleanFaces ();
			_dedinhoBS.tiredFaceBS = true;
		}

		if (_cuticleBS != null && !_cuticleBS.tiredFaceBS)
		{
			_cuticleBS.cleanFaces ();
			_cuticleBS.tiredFaceBS = true;
		}

		if (_shizhiBS != null && !_shizhiBS.tiredFaceBS)
		{
			_shizhiBS.cleanFaces ();
			_shizhiBS.tiredFaceBS = true;
		}

		if (_lunulaBS != null && !_lunulaBS.tiredFaceBS)
		{
			_lunulaBS.cleanFaces ();
			_lunulaBS.tiredFaceBS = true;
		}

		if (_paletsBS != null && !_paletsBS.tiredFaceBS)
		{
			_paletsBS.cleanFaces ();
			_paletsBS.tiredFaceBS = true;
		}

		if (_thumbyBS != null && !_thumbyBS.tiredFaceBS)
		{
			_thumbyBS.cleanFaces ();
			_thumbyBS.tiredFaceBS = true;
		}

		if (_pinkyBS != null && !_pinkyBS.tiredFaceBS)
		{
			_pinkyBS.cleanFaces ();
			_pinkyBS.tiredFaceBS = true;
		}

		if (_yubiBS != null && !_yubiBS.tiredFaceBS)
		{
			_yubiBS.cleanFaces ();
			_yubiBS.tiredFaceBS = true;
		}

		if (_toeBS != null && !_toeBS.tiredFaceBS)
		{
			_toeBS.cleanFaces ();
			_toeBS.tiredFaceBS = true;
		}
	}

	/// <summary>
	/// Used by lastAnim when heWon is set.
	/// </summary>
	private void setFaceHappyBS()
	{
		if (_digitBS != null)
		{
			_digitBS.cleanFaces ();
			_digitBS.happyFaceBS = true;
		}

		if (_nailyBS != null)
		{
			_nailyBS.cleanFaces ();
			_nailyBS.happyFaceBS = true;
		}

		if (_knuckleBS != null)
		{
			_knuckleBS.cleanFaces ();
			_knuckleBS.happyFaceBS = true;
		}

		if (_dedinhoBS != null)
		{
			_dedinhoBS.cleanFaces ();
			_dedinhoBS.happyFaceBS = true;
		}

		if (_cuticleBS != null)
		{
			_cuticleBS.cleanFaces ();
			_cuticleBS.happyFaceBS = true;
		}

		if (_shizhiBS != null)
		{
			_shizhiBS.cleanFaces ();
			_shizhiBS.happyFaceBS = true;
		}

		if (_lunulaBS != null)
		{
			_lunulaBS.cleanFaces ();
			_lunulaBS.happyFaceBS = true;
		}

		if (_paletsBS != null)
		{
			_paletsBS.cleanFaces ();
			_paletsBS.happyFaceBS = true;
		}

		if (_thumbyBS != null)
		{
			_thumbyBS.cleanFaces ();
			_thumbyBS.happyFaceBS = true;
		}

		if (_pinkyBS != null)
		{
			_pinkyBS.cleanFaces ();
			_pinkyBS.happyFaceBS = true;
		}

		if (_yubiBS != null)
		{
			_yubiBS.cleanFaces ();
			_yubiBS.happyFaceBS = true;
		}

		if (_toeBS != null)
		{
			_toeBS.cleanFaces ();
			_toeBS.happyFaceBS = true;
		}
	}

	/// <summary>
	/// Used by lastAnim when the opponent has lost.
	/// </summary>
	private void setFaceSadBS()
	{
		if (_digitBS != null)
		{
			_digitBS.cleanFaces ();
			_digitBS.sadFaceBS = true;
		}

		if (_nailyBS != null)
		{
			_nailyBS.cleanFaces ();
			_nailyBS.sadFaceBS = true;
		}

		if (_knuckleBS != null)
		{
			_knuckleBS.cleanFaces ();
			_knuckleBS.sadFaceBS = true;
		}

		if (_dedinhoBS != null)
		{
			_dedinhoBS.cleanFaces ();
			_dedinhoBS.sadFaceBS = true;
		}

		if (_cuticleBS != null)
		{
			_cuticleBS.cleanFaces ();
			_cuticleBS.sadFaceBS = true;
		}

		if (_shizhiBS != null)
		{
			_shizhiBS.cleanFaces ();
			_shizhiBS.sadFaceBS = true;
		}

		if (_lunulaBS != null)
		{
			_lunulaBS.cleanFaces ();
			_lunulaBS.sadFaceBS = true;
		}

		if (_paletsBS != null)
		{
			_paletsBS.cleanFaces ();
			_paletsBS.sadFaceBS = true;
		}

		if (_thumbyBS != null)
		{
			_thumbyBS.cleanFaces ();
			_thumbyBS.sadFaceBS = true;
		}

		if (_pinkyBS != null)
		{
			_pinkyBS.cleanFaces ();
			_pinkyBS.sadFaceBS = true;
		}

		if (_yubiBS != null)
		{
			_yubiBS.cleanFaces ();
			_yubiBS.sadFaceBS = true;
		}

		if (_toeBS != null)
		{
			_toeBS.cleanFaces ();
			_toeBS.sadFaceBS = true;
		}
	}
}
