/*
 * Runs a computer-controlled swimmer through a race. After initAnim and startAnim are called, it
 * dives along a temporary five-node path, then FixedUpdate moves its root along +x. A "FlagTurn"
 * trigger turns it around, and it swims back along -x until a "Finish"-tagged trigger. The
 * PlayerPrefs key "eventTime" is the clock: it spaces the breaths, is stored as "opponentTime" at
 * the finish and is compared with "playerScore" to set heWon. Coroutines, trigger callbacks and
 * FixedUpdate share state through boolean flags, and the skim and idle particles are toggled to
 * match what the swimmer is doing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OppControllerSwimming : MonoBehaviour {
  
  [Space(2)]
  [Header("[ SETTINGS ]")]
  public float speed = 3f;
  public float raceTime = 60f;
  /// <summary>
  /// How far below the starting height the last two dive path nodes sit.
  /// </summary>
  public float underWater = 2f;

  [Space(2)]
  [Header("[ GAMEOBJECTS ]")]
  Animator _anim;
  Rigidbody _rb;
  AudioSource _as;
  BlendshapesManager _blends_script;

  public GameObject splashParticle;
  public GameObject skimParticle;
  public GameObject idleParticle;
  
  GameObject _skimP;
  GameObject _idleP;
  GameObject _camera;
  
  [Space(2)]
  [Header("[ SOUNDS ]")]
  public AudioClip splashSound;
  public AudioClip swimmSound;

  /// <summary>
  /// Set when swimming starts: justWater is the root's y at that moment and sinkWater is 0.7 below
  /// it. The outbound leg sinks toward sinkWater and the return leg rises back to justWater.
  /// </summary>
  float justWater;
  float sinkWater;
  bool starting;
  bool jumping;
  bool splashing;
  bool arrived;
  bool breathing;
  bool isUnder;
  float timeSwimming;
  bool turningAround;
  bool moveCharRight;
  bool moveCharLeft;
  bool seeCamera;
  /// <summary>
  /// Set at the finish; it is true only when the opponent's time is strictly below "playerScore".
  /// </summary>
  [HideInInspector]
  public bool heWon;

  // Use this for initialization
  void Start () {
    _anim = GetComponent<Animator>();
    _rb = GetComponent<Rigidbody>();
    _as = GetComponent<AudioSource>();
    _blends_script = GetComponent<BlendshapesManager>();

    // Kept so FixedUpdate can turn the swimmer toward the camera once lastAnim sets seeCamera.
    _camera = GameObject.FindGameObjectWithTag ("MainCamera");

    if (_rb != null) {
      // Gravity is off because the root's position is written directly every physics step.
      _rb.useGravity = false;
    }

    // The particle is spawned once, parented so it follows the swimmer, and starts inactive. Its
    // local offset is picked by a substring of the object's lowercased name. If no substring
    // matches, the prefab's own position stays; if several match, the last one wins.
    if (skimParticle != null) {
      _skimP = Instantiate (skimParticle);
      if (_skimP != null) {
        _skimP.transform.SetParent(transform);
        if (transform.name.ToLower().Contains("thumby")) {
          _skimP.transform.localPosition = new Vector3(0f, 0.8f, 0.15f);
        }
        if (transform.name.ToLower().Contains("pinky")) {
          _skimP.transform.localPosition = new Vector3(0f, 0.35f, 0.7f);
        }
        if (transform.name.ToLower().Contains("yubi")) {
          _skimP.transform.localPosition = new Vector3(0f, 0.16f, -0.2f);
        }
        if (transform.name.ToLower().Contains("toe")) {
          _skimP.transform.localPosition = new Vector3(0f, 0.16f, 0.7f);
        }
        _skimP.transform.localRotation = Quaternion.Euler (new Vector3 (0f, -180f, 0f));
        _skimP.SetActive (false);
      }
    }

    if (idleParticle != null) {
      _idleP = Instantiate (idleParticle);
      if (_idleP != null) {
        _idleP.transform.SetParent(transform);
        if (transform.name.ToLower().Contains("thumby")) {
          _idleP.transform.localPosition = new Vector3(0f, 1f, 0.7f);
        }
        if (transform.name.ToLower().Contains("pinky")) {
          _idleP.transform.localPosition = new Vector3(0f, 0.4f, 0.7f);
        }
        if (transform.name.ToLower().Contains("yubi")) {
          _idleP.transform.localPosition = new Vector3(0f, 0.2f, 0.7f);
        }
        if (transform.name.ToLower().Contains("toe")) {
          _idleP.transform.localPosition = new Vector3(0f, 0.3f, 0.7f);
        }
        _idleP.transform.localRotation = Quaternion.Euler (new Vector3 (0f, -180f, 0f));
        _idleP.SetActive (false);
      }
    }

    if (_blends_script != null) {
			_blends_script.setFirstFaceBS ();
		}

    if (_as != null) {
			// Sound is enabled only when "sfxOn" is exactly 1, so a missing key (read as 0) leaves
			// it off.
			if (PlayerPrefs.GetInt ("sfxOn") == 1) {
				_as.enabled = true;
			} else {
				_as.enabled = false;
			}
		}
    // Until the Finish trigger overwrites it, the stored opponent time stays 9999.
    PlayerPrefs.SetFloat("opponentTime", 9999f);
  }
  public void initAnim () {
    _anim.SetBool("preparado", true);
  }
  /// <summary>
  /// The jumping flag is never cleared, so the dive runs at most once per instance.
  /// </summary>
  public void startAnim () {
    if (jumping)
      return;

    jumping = true;
    float beginDelay = 1.5f;

    // The path nodes are offsets from the root's current position. For a root at (0,1,0) with
    // underWater 2, the nodes are x/y (0,1), (2,1.2), (4,-2), (8,-1), (10,-1). MoveTo gets the
    // same 1.5 s as the coroutine below.
    iTweenPath path = transform.root.gameObject.AddComponent<iTweenPath>();
    if (path != null) {
      path.nodeCount = 5;
      path.nodes.Add(new Vector3(transform.root.position.x, transform.root.position.y, transform.root.position.z));
      path.nodes.Add(new Vector3(transform.root.position.x + 2f, transform.root.position.y + 0.2f, transform.root.position.z));
      path.nodes.Add(new Vector3(transform.root.position.x + 4f, transform.root.position.y - 3f, transform.root.position.z));
      path.nodes.Add(new Vector3(transform.root.position.x + 8f, transform.root.position.y - underWater, transform.root.position.z));
      path.nodes.Add(new Vector3(transform.root.position.x + 10f, transform.root.position.y - underWater, transform.root.position.z));
      transform.root.gameObject.AddComponent<MoveTo>();
      transform.root.GetComponent<MoveTo>().duration = beginDelay;
      transform.root.GetComponent<MoveTo>().easetype = "linear";
      transform.root.GetComponent<MoveTo>().enabled = true;
    }

    _anim.SetBool("zambullir", true);
    if (_blends_script != null) {
			_blends_script.setFaceRunBS();
		}
    StartCoroutine(startSwimming(beginDelay));
  }
  /// <summary>
  /// Halfway through the dive it switches the animator to swimming and shows the skim particle. At
  /// the end it removes the path components, waits 0.02 s and then hands movement to FixedUpdate.
  /// starting is set last because it is FixedUpdate's gate.
  /// </summary>
  IEnumerator startSwimming (float delay) {
    yield return new WaitForSeconds(delay/2f);

    _anim.SetBool("zambullir", false);
    _anim.SetBool("nadar", true);
    _anim.SetFloat("velocidad", 2.5f);
    if (_skimP != null) {
      _skimP.SetActive (true);
    }

    yield return new WaitForSeconds(delay/2f);

    iTweenPath ip = transform.root.GetComponent<iTweenPath> ();
    if (ip != null) {
      Destroy (ip);
    }
    MoveTo mv = transform.root.GetComponent<MoveTo> ();
    if (mv != null) {
      Destroy (mv);
    }

    yield return new WaitForSeconds(0.02f);
    moveCharRight = true;
    // Using the current event time as the last breath makes the first breath come more than 3 s
    // later.
    timeSwimming = PlayerPrefs.GetFloat("eventTime");
    justWater = transform.root.position.y;
    sinkWater = transform.root.position.y - 0.7f;
    starting = true;
  }
  /// <summary>
  /// Called on arrival. The animator changes happen only when a Rigidbody exists. Audio stops only
  /// if the playing clip is named "swimming-loop", so a splash sound still playing is left alone.
  /// </summary>
  public void setIdle () {
    if (_rb != null) {
      _anim.SetFloat("velocidad", 0f);
      _rb.constraints = RigidbodyConstraints.FreezeAll;
      _anim.SetBool("nadar", false);
      _anim.SetBool("flotar", true);
    }
    if (_as != null) {
      if (_as.isPlaying && _as.clip.name == "swimming-loop") {
        _as.Stop();
				_as.pitch = 0f;
      }
    }
    if (_skimP != null) {
      _skimP.SetActive (false);
    }
    if (_idleP != null) {
      if (transform.name.ToLower().Contains("thumby")) {
        _idleP.transform.localPosition = new Vector3(0f, 1f, 0.7f);
      }
      if (transform.name.ToLower().Contains("pinky")) {
        _idleP.transform.localPosition = new Vector3(0f, 1.1f, 0.7f);
      }
      if (transform.name.ToLower().Contains("yubi")) {
        _idleP.transform.localPosition = new Vector3(0f, 0.2f, 0.7f);
      }
      if (transform.name.ToLower().Contains("toe")) {
        _idleP.transform.localPosition = new Vector3(0f, 0.7f, 0.7f);
      }
      _idleP.SetActive (true);
    }
    if (_blends_script != null) {
			_blends_script.setFaceTiredBS ();
		}
    iTweenPath path = transform.root.GetComponent<iTweenPath>();
    if (path != null) {
      Destroy(path);
    }
    MoveTo mv = transform.root.GetComponent<MoveTo>();
    if (mv != null) {
      Destroy(mv);
    }
    // These are absolute world heights, not offsets from the current height.
    if (transform.name.ToLower().Contains("pinky")) {
      transform.position = new Vector3(transform.position.x, -0.25f, transform.position.z);
    }
    if (transform.name.ToLower().Contains("toe")) {
      transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
    }
  }
  /// <summary>
  /// The breathing guard ignores repeated calls until releaseBreathe clears it 0.5 s later. That
  /// coroutine restores "nadar" only if the swimmer has not arrived.
  /// </summary>
  public void setBreathe () {
    if (breathing)
      return;

    breathing = true;
    _anim.SetBool("respirar", true);
    StartCoroutine(releaseBreathe());
  }
  IEnumerator releaseBreathe () {
    yield return new WaitForSeconds(0.5f);
    _anim.SetBool("respirar", false);
    if (!arrived) _anim.SetBool("nadar", true);
    breathing = false;
  }
  /// <summary>
  /// One second after the finish, it picks a face from heWon and sets seeCamera, which starts the
  /// turn toward the camera in FixedUpdate.
  /// </summary>
  IEnumerator lastAnim () {
    yield return new WaitForSeconds(1f);
    if (heWon) {
      Debug.Log("OPP WIN!");
      if (_blends_script != null) {
				_blends_script.setFaceHappyBS ();
			}
    } else {
      Debug.Log("OPP LOSE!");
      if (_blends_script != null) {
				_blends_script.setFaceSadBS ();
			}
    }
    seeCamera = true;
  }
  /// <summary>
  /// Ends the turn: it clears "girar", sets the root's yaw to -90 and clears turningAround. It also
  /// resets the breath timer so no breath fires right after the turn. The return leg itself is
  /// started by pathToBack.
  /// </summary>
  public void turnAround (int nada) {
    Debug.Log("-fin-vuelta-americana");
    _anim.SetBool("girar", false);
    // Keeps the root's x and z angles and turns it to -90 on Y.
    transform.root.localRotation = Quaternion.Euler (new Vector3(transform.root.localEulerAngles.x, -90f, transform.root.localEulerAngles.z));
    turningAround = false;
    timeSwimming = PlayerPrefs.GetFloat("eventTime");
  }
  void OnTriggerEnter (Collider coll) {
    // splashing is never reset, so only the first splash collider plays the effect and sound.
    if (coll.gameObject.name.Contains("splashColl") && !splashing) {
      splashing = true;
      if (splashParticle != null) {
        GameObject sp = Instantiate (splashParticle);
        if (sp != null) {
          sp.transform.position = coll.transform.position;
        }
      }
      if (_as != null && splashSound != null) {
        _as.clip = splashSound;
        _as.loop = false;
        _as.pitch = 1f;
				_as.volume = 1f;
        _as.Play();
      }
    }
    // Requiring moveCharRight means the turn happens only once, because the flag is cleared here
    // and never set again.
    if (coll.gameObject.name.Contains("FlagTurn") && moveCharRight) {
      _anim.SetBool("respirar", false);
      _anim.SetBool("nadar", false);
      _anim.SetBool("flotar", false);
      _anim.SetBool("girar", true);
      moveCharRight = false;
      turningAround = true;
      StartCoroutine(pathToBack());
    }
    if (coll.gameObject.tag == "Finish") {
      Debug.Log("END OPP!");
      arrived = true;
      setIdle();
      float opponentTime = PlayerPrefs.GetFloat("eventTime");
      PlayerPrefs.SetFloat("opponentTime", opponentTime);
      // A tie counts as a loss. For example, an event time of 41.2 against a player score of 42
      // sets heWon to true.
      bool winning = opponentTime < PlayerPrefs.GetFloat("playerScore") ? true : false;
      heWon = winning;
      Debug.Log("-opp time: " + PlayerPrefs.GetFloat("eventTime"));
      StartCoroutine(lastAnim());
    }
  }
  /// <summary>
  /// Two seconds after starting, it clears "girar" and sets the root's yaw to -90.
  /// </summary>
  IEnumerator releaseVuelta () {
    yield return new WaitForSeconds(2f);
    _anim.SetBool("girar", false);
    transform.root.localRotation = Quaternion.Euler (new Vector3(transform.root.localRotation.x, -90f, transform.root.localRotation.z));
  }
  /// <summary>
  /// The swimmer waits 2 s after the turn flag before the return leg starts. During that time it
  /// neither moves nor breathes, because turningAround is set.
  /// </summary>
  IEnumerator pathToBack () {
    yield return new WaitForSeconds(2f);
    moveCharLeft = true;
  }
	
	void FixedUpdate () {
    // This runs before the early return so it keeps working after arrival. The look target is 4
    // units below the camera, and the Slerp closes part of the gap each step.
    if (seeCamera && _camera != null) {
      Vector3 target = new Vector3(_camera.transform.position.x, _camera.transform.position.y - 4f, _camera.transform.position.z);
      Quaternion rotation = Quaternion.LookRotation(target - transform.position);
      transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 1f);
    }
    if (!starting || arrived) {
      return;
    }
    // A breath fires when more than 3 s of event time have passed, but not while turning or under
    // water.
    if (PlayerPrefs.GetFloat("eventTime") - timeSwimming > 3f && !turningAround && !isUnder) {
      timeSwimming = PlayerPrefs.GetFloat("eventTime");
      setBreathe();
    }
    // The skim particle shows only while at the surface, not turning, not breathing and with
    // "velocidad" above 0.2. In every other case the idle particle shows instead.
    if (!turningAround && !isUnder) {
      if (_anim.GetFloat("velocidad") > 0.2f) {
        if (!breathing) {
          if (_skimP != null) {
            _skimP.SetActive (true);
          }
          if (_idleP != null) {
            _idleP.SetActive (false);
          }
        } else {
          if (_skimP != null) {
            _skimP.SetActive (false);
          }
          if (_idleP != null) {
            _idleP.SetActive (true);
          }
        }
      } else {
        if (_skimP != null) {
          _skimP.SetActive (false);
        }
        if (_idleP != null) {
          _idleP.SetActive (true);
        }
      }
    } else {
      if (_skimP != null) {
        _skimP.SetActive (false);
      }
      if (_idleP != null) {
        _idleP.SetActive (true);
      }
    }
    // Beyond x 26.5 the root sinks 1 unit per second until it passes sinkWater, and isUnder stays
    // true from then on. With speed 3 and a 0.02 s fixed step, each step adds 0.06 to x and
    // removes 0.02 from y, so the 0.7 drop takes about 35 steps.
    if (moveCharRight) {
      if (transform.root.position.x >= 26.5f) {
        if (transform.root.position.y > sinkWater) {
          transform.root.position = new Vector3 (transform.root.position.x + Time.fixedDeltaTime * speed, transform.root.position.y - Time.fixedDeltaTime, transform.root.position.z);
          isUnder = true;
        } else {
          transform.root.position = new Vector3 (transform.root.position.x + Time.fixedDeltaTime * speed, transform.root.position.y, transform.root.position.z);
        }
      } else {
        transform.root.position = new Vector3 (transform.root.position.x + Time.fixedDeltaTime * speed, transform.root.position.y, transform.root.position.z);
      }
    }
    // On the way back the root rises 1 unit per second until it reaches justWater, and only then
    // is isUnder cleared, which lets breathing resume.
    if (moveCharLeft) {
      if (transform.root.position.y < justWater) {
        transform.root.position = new Vector3 (transform.root.position.x - Time.fixedDeltaTime * speed, transform.root.position.y + Time.fixedDeltaTime, transform.root.position.z);
      } else {
        transform.root.position = new Vector3 (transform.root.position.x - Time.fixedDeltaTime * speed, transform.root.position.y, transform.root.position.z);
        isUnder = false;
      }
    }
	}
}
