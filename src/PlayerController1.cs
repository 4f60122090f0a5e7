/*
 * Drives the player's runner in Unity track events, with behaviour chosen by scene name: scenes
 * containing "400" add a stamina drain that can lock acceleration, "110" scenes allow hurdle
 * jumps, and "High Jump" scenes allow a zone-gated jump with a reshaped collider. The public
 * aceleration, desaceleration and jumpAnim methods push the Rigidbody and set Animator parameters.
 * FixedUpdate reads the body's velocity back into the Animator "speed" float and copies that value
 * into the speed field, which the stamina and braking coroutines use. Triggers and collisions end
 * the event by writing playerScore and playerWin to PlayerPrefs and setting GameManager.finished.
 * Once arrived is set, or direction turns negative, FixedUpdate holds the body still on every
 * physics step.
 */
using UnityEngine;
using Ixrario;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PlayerController1 : MonoBehaviour {
	private Animator _anim;
	private Rigidbody _rb;
	private AudioSource _as;
    private GameManager _gm;
    private StamineManager stamineMngr;
    private GUIManager1 _guiManager;
    private Transform shadowTRN;

	/// <summary>
	/// Copy of the Animator "speed" float, refreshed in each FixedUpdate and lowered by speedLock;
	/// it is an animation value, not metres per second.
	/// </summary>
	private float speed;
	[HideInInspector]
	public bool jumping;
	[HideInInspector]
	public bool onFloor;
	private bool inZone;
    private bool arrived;
    private bool heWon;
    private int touchesPrev;
    private float score;
    /// <summary>
    /// X position at the start of the latest physics step; jumpAnim compares the current position
    /// with it to require forward motion.
    /// </summary>
    private float prevPos;
    private float floorDistance;
    /// <summary>
    /// True while speedLock is braking; aceleration adds no impulse while it is set.
    /// </summary>
    private bool lockSpeed;
    public AudioClip jumpSound;
    /// <summary>
    /// X position sampled every 0.5 s by setPosition; direction is measured from it.
    /// </summary>
    private float lastPosition;
    /// <summary>
    /// Movement since the last 0.5 s sample. It is computed only when desaceleration or a hurdle
    /// jump runs, and a negative value stops the runner in FixedUpdate until it is computed again.
    /// </summary>
    private float direction;
    [Range(-45,45)]
    public float inclination;

    [Range(0,2)]
    public float deltaSpeed = 0.5f;
    [Range(0,15)]
    public float speedLimit = 8f;
    /// <summary>
    /// Capsule height read once in Start; FixedUpdate rebuilds the height from it on every step, so
    /// the adjustments never accumulate.
    /// </summary>
    private float charHeight;
    private float touchThreshold = 0.5f;
    private int jumps = 3;
    private string kindOfJump = string.Empty;

	// Use this for initialization
	void Start () {
        GameObject manager = GameObject.Find("GameManager");
        if(manager != null)
        {
            _gm = manager.GetComponent<GameManager>();
        }

        GameObject gui = GameObject.Find("GUI");
        if(gui != null)
        {
            _guiManager = gui.GetComponent<GUIManager1>();
        }

        // Stamina is tracked only in scenes whose name contains "400", and the manager is searched
        // for among inactive children too.
        if (SceneManager.GetActiveScene().name.Contains("400"))
        {
            if (gui != null)
            {
                stamineMngr = gui.GetComponentInChildren<StamineManager>(true);
            }
            
            StartCoroutine(stamineControl());
        }
        

        charHeight = transform.GetComponent<CapsuleCollider>().height;
		_anim = GetComponent<Animator>();
		_rb = GetComponent<Rigidbody>();
        _as = GetComponent<AudioSource>();
        StartCoroutine(setPosition());

        // If several children match, the last one whose name contains "shadow" is kept. It is
        // hidden during jumps and shown again on landing.
        foreach(Transform T in transform.GetComponentsInChildren<Transform>())
        {
            if (T.name.ToLower().Contains("shadow"))
            {
                shadowTRN = T;
            }
        }
        
        // Defaults for a run that never ends: a score of 9999 and a loss, overwritten by the
        // finish trigger or a High Jump result.
        UnityEngine.PlayerPrefs.SetFloat("playerScore", 9999);
        Ixrario.PlayerPrefs.SetBool("playerWin", false);
        
    }

    /// <summary>
    /// Samples x every 0.5 s for as long as the object lives, giving direction a half-second
    /// baseline.
    /// </summary>
    IEnumerator setPosition()
    {
        while (true)
        {
            lastPosition = transform.position.x;
            yield return new WaitForSeconds(0.5f);
        }
    }

    void FixedUpdate()
	{
        // Recorded before any early return, so prevPos stays current even while the runner is
        // frozen or waiting.
        prevPos = transform.position.x;

        if (arrived || direction < 0)
        {
            _rb.velocity = Vector3.zero;
            _anim.SetBool("running", false);
            _anim.SetBool("jump", false);
            return;
        }

        if (_gm.finished || UnityEngine.PlayerPrefs.GetString("gameState") == "init")
            return;

        if (_rb != null)
        {
            // Example: a velocity of 8 with deltaSpeed 0.5 gives 8 / 5 * 0.5 = 0.8. At the default
            // deltaSpeed, running is therefore cleared below a velocity of 2.5.
            _anim.SetFloat("speed", (_rb.velocity.magnitude / 5) * deltaSpeed);
        }

        if (direction > 0)
        {
            _anim.SetBool("running", true);
        }

        speed = _anim.GetFloat("speed");

        if (speed < 0.25f)
        {
            _anim.SetBool("running", false);
        }

        transform.rotation = Quaternion.Euler(new Vector3(inclination, 90, 0));
        // Height is charHeight plus 2.5 times the quaternion's x component, not the angle itself:
        // an inclination of 30 with a yaw of 90 gives x of about 0.18, adding about 0.46.
        transform.GetComponent<CapsuleCollider>().height = charHeight + (transform.rotation.x * 2.5f);


    }

	public void startAnim()
	{
		_anim.SetBool("start",true);
	}

    /// <summary>
    /// Runs after a hurdle collision; 0.25 s later it clears the jump and collision states and
    /// shows the shadow again.
    /// </summary>
    IEnumerator restart()
    {
        yield return new WaitForSeconds(0.25f);
        jumping = false;
        _anim.SetBool("jump", false);
        _anim.SetBool("collision", false);
        if (shadowTRN != null) shadowTRN.gameObject.SetActive(true);
    }

	public void jumpAnim()
	{
        // Hurdle jumps need the 110 scene, a body speed above 4.5 and forward movement since
        // prevPos, the position before the last physics step.
        if (SceneManager.GetActiveScene().name.Contains("110") && jumping == false)
        {
            if(_rb.velocity.magnitude > 4.5f)
            {
                if(transform.position.x - prevPos > 0)
                {
                    jumping = true;
                    onFloor = false;
                    _rb.AddForce(transform.up * 240);

                    // Direction is recomputed here. When it is positive, a velocity change of 6
                    // toward -x is applied at once, regardless of mass.
                    direction = transform.position.x - lastPosition;

                    if (direction > 0)
                    {
                        _rb.AddForce(Vector3.left * 6, ForceMode.VelocityChange);
                    }

                    _anim.SetBool("jump", true);
                    _anim.SetBool("collision", false);

                    // Started by name so the hurdle collision handler can cancel it with
                    // StopCoroutine("floorDetection").
                    StartCoroutine("floorDetection", "fd");

                    if (_as != null)
                    {
                        _as.clip = jumpSound;
                        _as.Play();
                    }
                    kindOfJump = "V";

                    if (shadowTRN != null) shadowTRN.gameObject.SetActive(false);
                }
                
            }
            
        }

        if (SceneManager.GetActiveScene().name.Contains("High Jump") && jumping == false)
        {
            
            // The High Jump path needs forward motion since the last physics step and the inZone
            // flag set by triggers; the GUI controls are hidden once it starts.
            if(transform.position.x - prevPos > 0)
            {
                if (inZone)
                {
                    jumping = true;
                    _guiManager.hideControls();

                    _anim.SetBool("jumpHigh", true);
                    kindOfJump = "A";
                    _anim.SetFloat("speed", 1);
                    StartCoroutine(makeJump());
                }

            }
        }
	}

    /// <summary>
    /// Waits 0.5 s, switches to the airborne collider, then applies an impulse scaled by 0.65 of
    /// the current velocity: at a velocity of 8 the impulse is (-4.68, 6.5, 0).
    /// </summary>
    IEnumerator makeJump()
    {
        yield return new WaitForSeconds(0.5f);
        changeCollider(3.6f, true);
        _rb.AddForce(new Vector3(-0.9f, 1.25f, 0) * (_rb.velocity.magnitude * 0.65f), ForceMode.Impulse);
    }

    /// <summary>
    /// Restores the upright collider 0.5 s after the landing on "colchoneta".
    /// </summary>
    IEnumerator makeFall()
    {
        yield return new WaitForSeconds(0.5f);
        changeCollider(2, false);
    }

    public void aceleration()
    {
        if(_rb != null)
        {
            // Impulses are only added below speedLimit and while the stamina lock is off, so one
            // tap can still push the speed slightly over the limit.
            if (_rb.velocity.magnitude < speedLimit && !lockSpeed)
            {
                _rb.AddForce(Vector3.right * deltaSpeed, ForceMode.Impulse);
            }
        }

        _anim.SetBool("running", true);
	}

    /// <summary>
    /// Only refreshes direction; if the runner has moved back since the last sample, FixedUpdate
    /// then stops it.
    /// </summary>
    public void desaceleration()
    {
        direction = transform.position.x - lastPosition;
    }

    IEnumerator stamineControl()
    {

        while (true)
        {
            if (_gm.finished) yield break;

            yield return new WaitForSeconds(0.25f);

            if (stamineMngr != null)
            {
                // Applied every 0.25 s: a rounded speed of 0 or 1 refills 0.01, 2 or 3 drains
                // 0.0025, 4 to 7 drain 0.01 to 0.025 in steps of 0.005, and any other value drains
                // 0.03.
                int sp = Mathf.RoundToInt(speed);
                Debug.Log("speed: " + sp);
                if (sp > 1 && sp < 4)
                {
                    stamineMngr.lessStamina(0.0025f);
                }
                else
                {
                    switch (sp)
                    {
                        case 0:
                        case 1:
                            stamineMngr.moreStamina(0.01f);
                            break;
                        case 4:
                            stamineMngr.lessStamina(0.01f);
                            break;
                        case 5:
                            stamineMngr.lessStamina(0.015f);
                            break;
                        case 6:
                            stamineMngr.lessStamina(0.02f);
                            break;
                        case 7:
                            stamineMngr.lessStamina(0.025f);
                            break;
                        default:
                            stamineMngr.lessStamina(0.03f);
                            break;
                    }
                }
            }

            // Braking starts when stamina is below 60%, touches are registered and the runner is
            // moving. The !lockSpeed test stops a second braking run once the lock is set.
            if (_guiManager.touches > 0 && stamineMngr.percStamina < 0.6f && speed > 0 && !lockSpeed)
            {
                Debug.Log("sin Estamina!!");
                StartCoroutine(speedLock());
            }

        }
    }

    /// <summary>
    /// Every 0.1 s it holds lockSpeed true, lowers speed by twice the frame time and writes a
    /// quarter of it to the Animator. Once speed drops below 0.5, the lock is released and the
    /// coroutine ends.
    /// </summary>
    IEnumerator speedLock()
    {

        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (speed < 0.5)
            {
                lockSpeed = false;
                Debug.Log("Libre!!");
                yield break;
            }
            else
            {
                lockSpeed = true;
                speed -= (Time.deltaTime * 2f);
                if (speed <= 0)
                    speed = 0;


                Debug.Log("Frenado!!");
                _anim.SetFloat("speed", speed * 0.25f);

            }
            
        }
    }
    void OnTriggerEnter(Collider coll)
	{
        if (coll.gameObject.tag == "Finish")
        {
            Debug.Log("END!");
            if (!_gm.finished)
            {
                _guiManager.hideControls();
                _guiManager.eventTransition(5);
                // The event time becomes the score, and the player wins only with a strictly lower
                // time than opponentTime. stopping sets arrived one second later, which freezes
                // the body.
                score = UnityEngine.PlayerPrefs.GetFloat("eventTime");
                UnityEngine.PlayerPrefs.SetFloat("playerScore", score);
                bool itWon = (score < UnityEngine.PlayerPrefs.GetFloat("opponentTime")) ? true : false;
                Ixrario.PlayerPrefs.SetBool("playerWin", itWon);
                StartCoroutine(stopping());
                heWon = itWon;
            }
        }
        
		if(SceneManager.GetActiveScene().name.Contains("High Jump"))
		{
            
            // inZone follows whichever of the "inZone" and "outZone" triggers was entered last.
            if (coll.gameObject.name == "inZone")
            {
                inZone = true;
            }
            if (coll.gameObject.name == "outZone")
            {
                inZone = false;
            }
		}
	}

	void OnCollisionEnter(Collision coll)
	{
        
		// On a hurdle hit, motion and speed are zeroed, any pending landing check is cancelled,
		// and restart clears the jump after 0.25 s. The hurdle is knocked over if it has a
		// HurdleController.
		if(coll.gameObject.name.Contains("hurdle"))
		{
            _anim.SetFloat("speed", 0.1f);
            speed = 0f;
            if (_rb)
            {
                _rb.velocity = Vector3.zero;
            }
			
			
			_anim.SetBool("collision", true);
                        
            StopCoroutine("floorDetection");
            StartCoroutine(restart());

            HurdleController _HC = coll.transform.GetComponent<HurdleController>();
            
            if (_HC != null)
            {
                _HC.tumbleHurdle("Player");
            }
		}


		if(SceneManager.GetActiveScene().name.Contains("High Jump"))
		{
			// Hitting TrackEdge is an immediate loss with a score of 1111 and goes straight to
			// finishing; the finished test stops a second contact from repeating it.
			if(coll.gameObject.name == "TrackEdge"  && !_gm.finished)
			{
				Debug.Log("FAIL!");
				_guiManager.hideControls();
				_anim.SetBool("running",false);
				_anim.SetFloat("speed",0.25f);
                _gm.finished = true;

                Ixrario.PlayerPrefs.SetBool("playerWin", false);
                UnityEngine.PlayerPrefs.SetFloat("playerScore", 1111f);
				finishing();	

                Ixrario.PlayerPrefs.SetStringACT("replayState", "ended");
                heWon = false;	
			}
            
            // Landing on "colchoneta" ends the event without calling finishing. The result is a
            // win unless the "fault" flag was set by touching horizontalBar.
            if(coll.gameObject.name == "colchoneta" && !_gm.finished)
            {
                _anim.SetBool("fallHigh",true);
                StartCoroutine(makeFall());
                _gm.finished = true;
                bool failure = Ixrario.PlayerPrefs.GetBool("fault");
                bool itWon = (failure)? false : true;
                heWon = itWon;
                Ixrario.PlayerPrefs.SetBool("playerWin", itWon);
                UnityEngine.PlayerPrefs.SetFloat("playerScore", 1111);
            }

            // Touching the bar releases it and records a fault; unlike the other High Jump checks,
            // this one does not test finished.
            if (coll.gameObject.name == "horizontalBar")
            {
                HorizontalBar hb = coll.gameObject.GetComponent<HorizontalBar>();
                if (hb != null)
                {
                    hb.releaseBar();
                }
                Ixrario.PlayerPrefs.SetBool("fault", true);
            }
		}
	}

	/// <summary>
	/// Starts checking 0.25 s after take-off, then casts a 20-unit ray downward every 0.1 s. A
	/// landing is detected within 0.6 of an object whose name contains "TERRENO", or when the ray
	/// hits nothing.
	/// </summary>
	IEnumerator floorDetection()
	{
		yield return new WaitForSeconds(0.25f);
		while(true)
		{
			yield return new WaitForSeconds(0.1f);

			Debug.DrawRay(transform.position, Vector3.down , Color.magenta);
			RaycastHit hit;
			if (Physics.Raycast (transform.position,Vector3.down, out hit,20))
			{
				floorDistance = hit.distance;

				if (floorDistance < 0.6f && hit.collider.gameObject.name.Contains("TERRENO")) 
				{
					jumping = false;
                    // onFloor turns true 0.5 s after landing, through putOnFloor.
                    Invoke("putOnFloor", 0.5f);
                    _anim.SetBool("jump", false);
                    _anim.SetFloat("speed", speed * 0.25f);
                    if (shadowTRN != null) shadowTRN.gameObject.SetActive(true);
                    yield break;

				}
			}
			else
            {
                jumping = false;
                Invoke("putOnFloor", 0.5f);
                if (shadowTRN != null) shadowTRN.gameObject.SetActive(true);
                yield break;
            }
		}
	}

    void putOnFloor()
    {
        onFloor = true;
    }

	void changeCollider(float sizeY, bool onAir)
	{
		CapsuleCollider capsule = transform.GetComponent<CapsuleCollider>();

		if(capsule != null)
		{
			// Only High Jump scenes are changed. In the air the capsule lies along z with height
			// 0, so Unity treats it as a sphere of radius 0.7 placed forward; on the ground it
			// stands upright with height 3.
			if(SceneManager.GetActiveScene().name.Contains("High Jump"))
			{
				if(onAir)
				{
					capsule.direction = 2;
					capsule.height = 0;
					capsule.center = new Vector3(0f,1.6f,0.6f);
					capsule.radius = 0.7f;

				}
				else
				{
					capsule.direction = 1;
					capsule.height = 3f;
					capsule.center = new Vector3(0f,1.8f,0);
				}
			}
		}
	}

    IEnumerator stopping()
    {
        yield return new WaitForSeconds(1);
        arrived = true;
    }

	/// <summary>
	/// Stops the body, marks the event finished, and plays the win or lose animation and sound
	/// according to heWon.
	/// </summary>
	public void finishing()
	{

        arrived = true;
		
		_gm.finished = true;

        if (_rb)
        {
            _rb.velocity = Vector3.zero;
        }

		if(heWon)
		{
			Debug.Log("WIN!");
			_anim.SetBool("win",true);
			if(_gm != null)
			{
				_gm.winnerSound();
			}
						
		}
		else
		{
			Debug.Log("LOSE!");
			_anim.SetBool("lose",true);
            if (_gm != null)
            {
                _gm.loserSound();
            }
			
		}
        // lastAnim clears the win and lose flags 0.1 s later and disables the Animator 2 s after
        // that, freezing the last pose.
        StartCoroutine(lastAnim());
	}

    IEnumerator lastAnim()
    {
        yield return new WaitForSeconds(0.1f);
        _anim.SetBool("win", false);
        _anim.SetBool("lose", false);
        yield return new WaitForSeconds(2f);
        _anim.enabled = false;
    }

}
