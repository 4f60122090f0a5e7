/*
 * Controls one networked runner in a tap-to-run race. Local input arrives through getTouches,
 * which adds speed impulses or starts a jump. FixedUpdate then moves the camera, feeds the
 * animator, and switches the run effect, looping sound and facial blend shapes. OnStartClient runs
 * for each runner instance, and OnStartLocalPlayer prepares only the owning player's camera, GUI,
 * sampling coroutines and speed limit. Jump, landing, hurdle and finish timing run as coroutines.
 * Fault, camera readiness and finish time reach the GameManagerLan singleton on the server through
 * Commands, and the face helpers set one flag on whichever blend-shape component was found for the
 * character's name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class PlayerController : NetworkBehaviour
{
    Animator _anim;
    Rigidbody _rb;
    AudioSource _as;

    StamineManager stamineMngr;
    GUIManager _guiManager;

    public GameObject m_GUI;

    GameObject mainCamera;
    CameraControllerMultiplayer camCtrl_script;
    /// <summary>
    /// Set only by stopping after the finish line. Once true, it freezes the tired/idle face
    /// switching and keeps speedDetection from clearing the running flag.
    /// </summary>
    bool arrived = false;
    /// <summary>
    /// Makes startAnim run only on the first accepted "run" tap.
    /// </summary>
    bool started = false;
    [HideInInspector]
    public bool heWon = false;
    /// <summary>
    /// Ensures CmdSendCameraReady is sent once, on the first physics step after the camera
    /// controller reports start.
    /// </summary>
    bool msgSended = false;

    Vector3 cameraEndPos;
    /// <summary>
    /// Camera offset from the runner: ahead on X and behind on -Z. It is eased per track section in
    /// FixedUpdate.
    /// </summary>
    float cameraNextX = 0f, cameraNextZ = 0f;

    /// <summary>
    /// Holds the last child whose name contains "shadow". It is hidden while a vertical jump is in
    /// the air and shown again on landing or after a hurdle hit.
    /// </summary>
    private Transform shadowTRN = null;

    float speed;
    /// <summary>
    /// Counts run taps within the current half-second window. touchDetect resets it to zero every
    /// 0.5 s, and Update reads zero as no recent tap.
    /// </summary>
    int touches = 0, touchesPrev = 0;
    float touchThreshold = 0.5f;

    [HideInInspector]
    public bool jumping = false;
    int jumps = 3;
    /// <summary>
    /// Holds "V" after a vertical jump and "A" after a high jump.
    /// </summary>
    string kindOfJump = string.Empty;

    [HideInInspector]
    public bool onFloor;
    /// <summary>
    /// A high jump starts only when this is true.
    /// </summary>
    bool inZone;

    float m_playerTime;
    /// <summary>
    /// prevPos is the x position at the start of each FixedUpdate, and jumpAnim requires the
    /// current x to exceed it. floorDistance holds the last downward raycast distance.
    /// </summary>
    float prevPos, floorDistance;
    /// <summary>
    /// True while a speedLock coroutine is braking, which keeps stamineControl from starting a
    /// second one.
    /// </summary>
    bool lockSpeed;

    [Space(2), Header("[ SOUNDS ]")]
    public AudioClip runSound;
    public AudioClip jumpSound, winSound, loseSound;

    [Space(2)]
    float lastSpeed, lastPosition, predicc, direction;
    float charHeight;
    float deltaPower;

    [Range(-45, 45)]
    public float inclination = 0f;
    [Range(0f, 2f)]
    public float deltaSpeed = 0.5f;
    [Range(0, 15)]
    public float speedLimit = 8.0f;

    public GameObject runFX;

    /// <summary>
    /// Holds the first entry of the stored opponent skills, which becomes speedLimit for the local
    /// player.
    /// </summary>
    float skillSpeed;
    /// <summary>
    /// The lowercased object name, filled in setFirstFaceBS. FixedUpdate reads it again to choose
    /// which face rule applies.
    /// </summary>
    string charName = string.Empty;

    public PlayerManager m_Manager;

    #region FACES BLENDSHAPES
    digitBlendShapes _digitBS;
    nailyBlendShapes _nailyBS;
    knuckleBlendShapes _knuckleBS;
    dedinhoBlendShapes _dedinhoBS;
    cuticleBlendShapes _cuticleBS;
    shizhiBlendShapes _shizhiBS;
    lunulaBlendShapes _lunulaBS;
    paletsBlendShapes _paletsBS;

    #endregion

    #region START

    /// <summary>
    /// Caches the physics, animation and audio components, and hides the run effect before any
    /// movement.
    /// </summary>
    void Awake()
    {
        _anim = GetComponent<Animator>();
        _rb = GetComponent<Rigidbody>();
        _as = GetComponent<AudioSource>();
        if (runFX != null) runFX.SetActive(false);
    }

    /// <summary>
    /// Runs for every client-side copy of a runner, local or remote.
    /// </summary>
    public override void OnStartClient()
    {
        base.OnStartClient();

        // A 90 degree yaw makes the runner face +X, the axis that every position threshold and
        // speed impulse in this class uses.
        transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        setFirstFaceBS();

        // Guest players get a suffix cut from the stored guest name: Substring(5, Length - 7)
        // drops the first five and last two characters, so a 12-character name yields its
        // characters at indices 5 to 9.
        if (PlayerPrefs.GetInt("guestLogin") == 1)
        {
            string nuevoNombre = PlayerPrefs.GetString("guestName");
            m_Manager.m_LocalPlayerID = m_Manager.m_LocalPlayerID + "_" + nuevoNombre.Substring(5, nuevoNombre.Length - 7);
        }
        else
        {
            // Non-guest players get the first ten characters of the stored player key as their
            // suffix.
            m_Manager.m_LocalPlayerID = m_Manager.m_LocalPlayerID + "_" + GameVariables.playerIdKey.Substring(0, 10);
        }

        // The server's own instance is not registered here.
        if (!isServer)
            GameManagerLan.AddRunner(gameObject, m_Manager.m_PlayerRenderers, m_Manager.m_PlayerName, m_Manager.m_LocalPlayerID);


        // Every copy starts as "Opponent". OnStartLocalPlayer, which Unity calls after
        // OnStartClient for the owning player, retags the local one as "Player".
        this.gameObject.tag = "Opponent";

        // The touch GUI stays hidden until waitCountdown shows it.
        if (m_GUI != null) m_GUI.SetActive(false);
    }

    /// <summary>
    /// Runs only on the owning client, so the camera, GUI, coroutines and skill-based speed limit
    /// exist only for the local runner.
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        this.gameObject.tag = "Player";

        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        if (mainCamera != null)
        {
            camCtrl_script = mainCamera.GetComponent<CameraControllerMultiplayer>();
        }

        GameObject gui = GameObject.Find("GUI");
        if (gui != null) _guiManager = gui.GetComponent<GUIManager>();


        charHeight = transform.GetComponent<CapsuleCollider>().height;

        StartCoroutine(getPosition());
        StartCoroutine(touchDetect());

        // The loop keeps overwriting, so the last matching child in hierarchy order wins.
        foreach (Transform children in transform.GetComponentsInChildren<Transform>())
        {
            if (children.name.ToLower().Contains("shadow"))
            {
                shadowTRN = children;
            }
        }

        //GET OPPONENTS SKILLS
        string[] opponentSkills = new string[4];
        // Takes the two characters at indices 1 and 2 of the current character key as the key
        // suffix for the stored skills.
        string actualCharacterID = GameVariables.currentCharacterKey.Substring(1, 2);
        opponentSkills = Ixrario.PlayerPrefs.GetStringArrayACT("opponentSkills" + actualCharacterID, ",");
        // The first comma-separated entry must parse as a float. A zero or negative result falls
        // back to a limit of 9.
        skillSpeed = float.Parse(opponentSkills[0]);
        speedLimit = skillSpeed;
        if (speedLimit <= 0) speedLimit = 9.0f;

        Debug.Log(("skillSpeed: " + opponentSkills[0]) + " - speedLimit: " + speedLimit + " - deltaSpeed: " + deltaSpeed);

        // A score of 9999 and a false win flag stay stored until crossing the Finish trigger
        // writes the real time.
        PlayerPrefs.SetFloat("playerScore", 9999);
        Ixrario.PlayerPrefs.SetBool("playerWin", false);
    }

    /// <summary>
    /// Samples x position and speed every 0.5 s. jumpAnim and desaceleration read these samples as
    /// a delayed reference.
    /// </summary>
    IEnumerator getPosition()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            lastPosition = transform.position.x;
            lastSpeed = _rb.velocity.magnitude;
        }
    }

    /// <summary>
    /// Clears the tap counter at the start of each half-second window. A run tap in the window
    /// makes it non-zero again.
    /// </summary>
    IEnumerator touchDetect()
    {
        while (true)
        {
            touches = 0;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Detaches the GUI from the runner's transform so it no longer follows the character. It is
    /// shown only on Android or iPhone, and only for the local "Player".
    /// </summary>
    public void waitCountdown()
    {
        StartCoroutine(stopPrecal());

        if (m_GUI != null)
        {
            m_GUI.transform.SetParent(null);

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (this.gameObject.tag == "Player")
                    m_GUI.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Holds the animator's "wait" flag on for half a second, starting 0.1 s after the call.
    /// </summary>
    IEnumerator stopPrecal()
    {
        yield return new WaitForSeconds(0.1f);
        _anim.SetBool("wait", true);
        yield return new WaitForSeconds(0.5f);
        _anim.SetBool("wait", false);
    }
    #endregion

    void Update()
    {
        // Runs only while the stored game state is "start" and no run tap arrived in the current
        // half-second window.
        if (touches == 0 && PlayerPrefs.GetString("gameState") == "start")
        {
            desaceleration();
        }
    }

    void FixedUpdate()
    {
        // Recorded before the early return below, so jumpAnim's forward check compares against the
        // x of the latest physics step.
        prevPos = transform.position.x;

        // Until the camera controller reports start, the rest of the step is skipped. Remote
        // copies have no controller, so they skip this gate.
        if (camCtrl_script != null)
        {
            if (!camCtrl_script.start) return;
            if (!msgSended) { msgSended = true; CmdSendCameraReady(); }
        }

        #region Camera movement 
        if (isLocalPlayer && mainCamera != null)
        {
            // Three camera sections by x. Up to 10 the offset is fixed at (4, 1.25, -5). From 10
            // to 98, X eases toward 6 and Z toward 3 at 5 units/s. Past 98 they ease toward 7 and
            // 0 at 8 units/s. With a 0.02 s step, X grows 0.1 per step, so 4 reaches 6 in about 20
            // steps. The check comes before the add, so it can overshoot slightly, for example
            // 5.95 becomes 6.05.
            if (transform.position.x <= 10)
            {
                mainCamera.transform.position = new Vector3(transform.position.x + 4, transform.position.y + 1.25f, transform.position.z - 5);
                mainCamera.transform.LookAt(new Vector3(transform.position.x, transform.position.y + 1.25f, transform.position.z));
                cameraNextX = 4.0f;
                cameraNextZ = 5.0f;
            }
            else if (transform.position.x <= 98)
            {
                if (cameraNextX < 6)
                    cameraNextX += Time.deltaTime * 5;
                if (cameraNextZ > 3)
                    cameraNextZ -= Time.deltaTime * 5;
                mainCamera.transform.position = new Vector3(transform.position.x + cameraNextX, transform.position.y + 1.25f, transform.position.z - cameraNextZ);
                mainCamera.transform.LookAt(new Vector3(transform.position.x, transform.position.y + 1.25f, transform.position.z));
            }
            else
            {
                if (cameraNextX < 7)
                    cameraNextX += Time.deltaTime * 8;
                if (cameraNextZ > 0)
                    cameraNextZ -= Time.deltaTime * 8;
                mainCamera.transform.position = new Vector3(transform.position.x + cameraNextX, transform.position.y + 1.25f, transform.position.z - cameraNextZ);
                mainCamera.transform.LookAt(new Vector3(transform.position.x, transform.position.y + 1.25f, transform.position.z));
            }
        }
        #endregion

        #region Speed Control
        if (isLocalPlayer)
        {
            // Scales velocity into animator units with a dead zone. For example, 11 m/s gives 2.0,
            // and anything below 1.1 m/s (0.2 after scaling) becomes 0.
            speed = _rb.velocity.magnitude / 5.5f;
            if (speed <= 0.2f) speed = 0.0f;
            _anim.SetFloat("speed", speed);
        }
        #endregion

        #region FACES Conditions
        // Past x 80, outside scenes whose name contains "event3", faces turn tired. Characters
        // matched as "a01_" or "digit" instead alternate tired and idle by the running flag until
        // arrival. The face setters check their own flags, so calling them every step does not
        // restart the face.
        if (!SceneManager.GetActiveScene().name.ToLower().Contains("event3"))
        {
            if (transform.position.x > 80)
            {
                if (charName.Contains("a01_") || charName.Contains("digit"))
                {
                    if (!arrived)
                    {
                        if (_anim.GetBool("running"))
                            setFaceTiredBS();
                        else
                            setFaceIdleBS();
                    }
                }
                else
                {
                    setFaceTiredBS();
                }
            }
        }
        #endregion

        #region FX when run
        if (!SceneManager.GetActiveScene().name.ToLower().Contains("event3"))
        {
            // The effect turns on only beyond x 5 while running above 2.5 m/s. It turns off when
            // not running or at x 5 or less. While running at 2.5 m/s or below, it keeps its
            // current state.
            if (transform.position.x > 5 && _anim.GetBool("running"))
            {
                if (_rb.velocity.magnitude > 2.5f)
                {
                    if (runFX != null) runFX.SetActive(true);
                }
            }
            else
            {
                if (runFX != null) runFX.SetActive(false);
            }
        }
        #endregion

        #region Sound
        if (_as != null)
        {
            // Whenever the source is idle, the run clip is assigned and played looping at normal
            // pitch.
            if (runSound != null && !_as.isPlaying)
            {
                _as.clip = runSound;
                _as.pitch = 1;
                _as.loop = true;
                _as.Play();
            }
        }
        #endregion
    }

    #region ACTIONS
    /// <summary>
    /// Entry point for input actions. Only the owning client reacts, and action names other than
    /// "run" and "jump" are ignored.
    /// </summary>
    public void getTouches(string action)
    {
        if (!isLocalPlayer)
            return;

        Debug.Log("- action: " + action);

        switch (action)
        {
            case "run":
                // A run tap while the state is still "init" counts as a fault and is not turned
                // into movement. The host reports it directly, and other clients report it through
                // a Command.
                if (PlayerPrefs.GetString("gameState") == "init")
                {
                    if (isLocalPlayer)
                    {
                        if (isServer)
                            GameManagerLan.s_Instance.SetFault();
                        else
                            CmdSendFault();
                    }
                    return;
                }

                // The order is start animation once, count the tap for this window and the GUI,
                // then apply the impulse.
                if (!started) { startAnim(); started = true; }
                touches++;
                if (_guiManager != null) _guiManager.countTouch();
                aceleration();
                break;
            case "jump":
                jumpAnim();
                break;
        }
    }

    public void startAnim()
    {
        _anim.SetBool("start", true);
        setFaceInitBS();
    }

    /// <summary>
    /// Clears the jump and collision animator flags 0.25 s after a hurdle hit, and shows the shadow
    /// again.
    /// </summary>
    IEnumerator restart()
    {
        yield return new WaitForSeconds(0.25f);
        jumping = false;
        _anim.SetBool("jump", false);
        _anim.SetBool("collision", false);
        if (shadowTRN != null)
            shadowTRN.gameObject.SetActive(true);
    }

    public void jumpAnim()
    {
        #region JUMP (VERTICAL)
        // Vertical jumps apply only in scenes whose name contains "110" and when not already
        // jumping. They also need speed above 4.5 m/s and forward x movement since the last
        // physics step.
        if (SceneManager.GetActiveScene().name.Contains("110") && !jumping) //VERTICAL JUMP
        {
            if (_rb.velocity.magnitude > 4.5f)
            {
                if (transform.position.x - prevPos > 0)
                {
                    jumping = true;
                    onFloor = false;

                    // APPLIES FORCE TO JUMP!!
                    _rb.AddForce(this.transform.up * 240f);

                    // Forces the waist to rotate forward
                    direction = transform.position.x - lastPosition;
                    // Compared with the x sampled up to half a second earlier. When the runner has
                    // advanced, the x velocity is cut by 6 immediately (VelocityChange ignores
                    // mass).
                    if (direction > 0.0f)
                    {
                        _rb.AddForce(Vector3.left * 6f, ForceMode.VelocityChange);
                    }

                    _anim.SetBool("jump", true);
                    _anim.SetBool("collision", false);

                    // Started by name so OnCollisionEnter can stop it by name when a hurdle is hit
                    // mid-jump.
                    StartCoroutine("floorDetection", "fd");

                    if (_as != null)
                    {
                        _as.clip = jumpSound;
                        _as.Play();
                    }

                    kindOfJump = "V";
                    if (shadowTRN != null)
                        shadowTRN.gameObject.SetActive(false);
                }
            }
        }
        #endregion
        #region JUMP (HIGH)
        // High jumps need a scene named with "High Jump", forward movement and inZone. They use
        // _guiManager without a null check, so the GUI object must have been found.
        if (SceneManager.GetActiveScene().name.Contains("High Jump") && !jumping) //HIGH JUMP
        {
            if (transform.position.x - prevPos > 0.0f && inZone)
            {
                jumping = true;
                _guiManager.hideControls();

                _anim.SetBool("jumpHigh", true);

                kindOfJump = "A";
                _anim.SetFloat("speed", 1.0f);

                StartCoroutine(makeJump());
            }
        }
        #endregion
    }

    /// <summary>
    /// Waits 0.5 s, switches to the airborne collider, then applies an impulse along (-0.9, 1.25,
    /// 0) scaled by 0.65 times current speed. For example, at 8 m/s the scale is 5.2, giving an
    /// impulse of (-4.68, 6.5, 0).
    /// </summary>
    IEnumerator makeJump()
    {
        yield return new WaitForSeconds(0.5f);
        changeCollider(3.6f, true);
        _rb.AddForce(new Vector3(-0.9f, 1.25f, 0) * (_rb.velocity.magnitude * 0.65f), ForceMode.Impulse);
    }

    /// <summary>
    /// Restores the standing collider shape 0.5 s after being started.
    /// </summary>
    IEnumerator makeFall()
    {
        yield return new WaitForSeconds(0.5f);
        changeCollider(2.0f, false);
    }

    /// <summary>
    /// Each accepted run tap adds a +X impulse of deltaSpeed times (10 - speed), with that factor
    /// floored at 1. For example, at 2 m/s the impulse is 0.5 × 8 = 4, and at 9.5 m/s it is 0.5 × 1
    /// = 0.5. No impulse is added once speed reaches speedLimit.
    /// </summary>
    public void aceleration()
    {
        if (!isLocalPlayer) return;

        deltaPower = 10f - _rb.velocity.magnitude;
        if (deltaPower <= 1)
            deltaPower = 1;


        if (_rb != null)
        {
            if (_rb.velocity.magnitude < speedLimit)
                _rb.AddForce(Vector3.right * deltaSpeed * deltaPower, ForceMode.Impulse);
        }

        // speedDetection starts only on the transition into running, so at most one copy is active
        // from this path.
        if (!_anim.GetBool("running"))
            StartCoroutine("speedDetection", "sd");

        _anim.SetBool("running", true);
    }

    /// <summary>
    /// Recomputes direction from the latest half-second position sample. It does not alter
    /// velocity.
    /// </summary>
    public void desaceleration()
    {
        direction = transform.position.x - lastPosition;
    }
    #endregion

    #region DELTAS
    /// <summary>
    /// Every 0.5 s, once speed has dropped to 2.5 m/s or below before arrival, this clears the
    /// running flag and stops itself. The next run tap then starts it again.
    /// </summary>
    IEnumerator speedDetection()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (arrived) StopCoroutine("speedDetection");
            if (_rb.velocity.magnitude <= 2.5f && !arrived)
            {
                _anim.SetBool("running", false);
                StopCoroutine("speedDetection");
            }
        }
    }

    /// <summary>
    /// Every 0.25 s, this rounds the animator speed and adjusts stamina. Rounded 0 or 1 regains
    /// 0.01, 2 or 3 loses 0.0025, 4 to 7 lose 0.01 to 0.025, and 8 and above lose 0.03. For
    /// example, speed 1.6 rounds to 2 and loses 0.0025. The loop ends once the game manager reports
    /// finished.
    /// </summary>
    IEnumerator stamineControl()
    {
        while (true)
        {
            if (GameManagerLan.s_Instance.finished) yield break;

            yield return new WaitForSeconds(0.25f);

            if (stamineMngr != null)
            {
                int finalspeed = Mathf.RoundToInt(speed);

                Debug.Log("speed: " + finalspeed);

                if (finalspeed > 1 && finalspeed < 4)
                    stamineMngr.lessStamina(0.0025f);
                else
                    switch (finalspeed)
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

            // Braking starts when taps have been counted, stamina is below 0.6, the runner is
            // moving, and no lock is already active.
            if (_guiManager.touches > 0 && stamineMngr.percStamina < 0.6f && speed > 0.0f && !lockSpeed)
            {
                Debug.Log("sin Estamina!!");
                this.StartCoroutine(speedLock());
            }
        }
    }

    /// <summary>
    /// Every 0.1 s, this lowers speed by twice the frame delta and sends a quarter of it to the
    /// animator. It releases the lock once speed falls below 0.5. At 60 fps each tick removes about
    /// 0.033.
    /// </summary>
    IEnumerator speedLock()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (speed < 0.5f)
            {
                lockSpeed = false;
                Debug.Log("Libre!!");
                yield break;
            }
            lockSpeed = true;

            speed -= Time.deltaTime * 2f;
            if (speed <= 0f)
                speed = 0f;
            Debug.Log("Frenado!!");
            _anim.SetFloat("speed", speed * 0.25f);
        }
    }
    #endregion

    #region COLLISIONS
    /// <summary>
    /// Only the owning client handles the finish. It records the manager's event time, stores it as
    /// the score, starts the stop sequence, and sends the time to the server.
    /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        if (!isLocalPlayer) return;
        if (coll.gameObject.tag == "Finish")
        {
            m_Manager.m_PlayerTime = m_playerTime = GameManagerLan.s_Instance.eventTime;
            PlayerPrefs.SetFloat("playerScore", m_playerTime);
            StartCoroutine(stopping());

            CmdSendTimeToServer(m_playerTime);
        }
    }

    /// <summary>
    /// Runs on every copy, local or remote, when the runner touches an object whose name contains
    /// "hurdle". It zeroes motion, cancels any landing check, schedules restart after 0.25 s, and
    /// tips the hurdle if it has a HurdleController.
    /// </summary>
    void OnCollisionEnter(Collision coll)
    {
        if (coll.gameObject.name.Contains("hurdle"))
        {
            _anim.SetFloat("speed", 0.1f); speed = 0f;
            if (_rb) _rb.velocity = Vector3.zero;
            _anim.SetBool("collision", true);
            StopCoroutine("floorDetection");
            StartCoroutine(restart());

            HurdleController hurdleScpt = coll.transform.GetComponent<HurdleController>();
            if (hurdleScpt != null)
            {
                hurdleScpt.tumbleHurdle("Player");
            }
        }
    }

    /// <summary>
    /// The first 0.25 s wait keeps the ray from reading the takeoff ground. After that, every 0.1 s
    /// a 20-unit ray is cast downward. The jump ends when the hit is under 0.6 units on an object
    /// named with "TERRENO", or when the ray hits nothing. onFloor turns true 0.5 s later through
    /// putOnFloor.
    /// </summary>
    IEnumerator floorDetection()
    {
        yield return new WaitForSeconds(0.25f);
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            Debug.DrawRay(transform.position, Vector3.down, Color.magenta);

            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 20))
            {
                floorDistance = hit.distance;
                if (floorDistance < 0.6f && hit.collider.gameObject.name.Contains("TERRENO"))
                {
                    jumping = false;
                    Invoke("putOnFloor", 0.5f);
                    _anim.SetBool("jump", false);
                    _anim.SetFloat("speed", speed * 0.25f);
                    if (shadowTRN != null)
                        shadowTRN.gameObject.SetActive(true);
                    yield break;
                }
            }
            else
            {
                jumping = false;
                Invoke("putOnFloor", 0.5f);
                if (shadowTRN != null)
                    shadowTRN.gameObject.SetActive(true);
                yield break;
            }
        }
    }
    #endregion

    void putOnFloor()
    {
        onFloor = true;
    }

    /// <summary>
    /// Only High Jump scenes change the shape, and sizeY is not read. In the air, the capsule lies
    /// along Z with height 0, which makes it a sphere of radius 0.7 at (0, 1.6, 0.6). On the ground
    /// it stands along Y with height 3, and the radius is left at its last value.
    /// </summary>
    void changeCollider(float sizeY, bool onAir)
    {
        CapsuleCollider capsule = transform.GetComponent<CapsuleCollider>();
        if (capsule != null)
        {
            if (SceneManager.GetActiveScene().name.Contains("High Jump"))
            {
                if (onAir)
                {
                    capsule.direction = 2;
                    capsule.height = 0.0f;
                    capsule.center = new Vector3(0, 1.6f, 0.6f);
                    capsule.radius = 0.7f;
                }
                else
                {
                    capsule.direction = 1;
                    capsule.height = 3f;
                    capsule.center = new Vector3(0, 1.8f, 0f);
                }
            }
        }
    }

    #region NETWORK
    /// <summary>
    /// Removes this runner from the game manager's list when its network object is destroyed.
    /// </summary>
    public override void OnNetworkDestroy()
    {
        GameManagerLan.s_Instance.RemoveRunner(gameObject);
    }

    /// <summary>
    /// Commands run on the server's copy. The runner is identified by its object name.
    /// </summary>
    [Command]
    void CmdSendTimeToServer(float value)
    {
        GameManagerLan.s_Instance.SetRunnerTime(transform.name, value);
    }

    [Command]
    void CmdSendPosToServer(float posXClient)
    {
        transform.position = new Vector3(posXClient, this.transform.position.y, this.transform.position.z);
    }

    [Command]
    void CmdSendCameraReady()
    {
        GameManagerLan.s_Instance.SetCameraReady();
    }

    [Command]
    void CmdSendFault()
    {
        GameManagerLan.s_Instance.SetFault();
    }
    #endregion

    /// <summary>
    /// One second after crossing the finish, this resets the face, hides the GUI, freezes every
    /// rigidbody axis, and marks arrival. The run effect is hidden half a second later.
    /// </summary>
    IEnumerator stopping()
    {
        yield return new WaitForSeconds(1);
        setFaceInitBS();
        if (m_GUI != null) m_GUI.SetActive(false);

        if (_rb != null) _rb.constraints = RigidbodyConstraints.FreezeAll;
        if (_rb != null) _rb.velocity = Vector3.zero;
        arrived = true;

        yield return new WaitForSeconds(0.5f);
        if (runFX != null) runFX.SetActive(false);
    }

    /// <summary>
    /// Only the owning client plays the result, starting one second later.
    /// </summary>
    public void finishing(bool win)
    {
        if (!isLocalPlayer) return;
        StartCoroutine(lastAnim(win));
    }

    IEnumerator lastAnim(bool win)
    {
        yield return new WaitForSeconds(1f);

        if (win)
        {
            Debug.Log("WIN!");
            _anim.SetBool("win", true);

            GameManagerLan.s_Instance.winnerSound();

            if (_as != null && winSound != null)
            {
                _as.clip = winSound;
                _as.pitch = 1;
                _as.loop = false;
                _as.Play();
            }

            setFaceHappyBS();
        }
        else
        {
            Debug.Log("LOSE!");
            _anim.SetBool("lose", true);

            GameManagerLan.s_Instance.loserSound();

            if (_as != null && loseSound != null)
            {
                _as.clip = loseSound;
                _as.pitch = 1;
                _as.loop = false;
                _as.Play();
            }

            setFaceSadBS();
        }

        // The win and lose flags are pulsed for 0.2 s, so the animator sees them only briefly.
        yield return new WaitForSeconds(0.2f);
        _anim.SetBool("win", false);
        _anim.SetBool("lose", false);

        yield return new WaitForSeconds(5f);
    }

    #region CHARACTERS FACES
    /// <summary>
    /// Picks blend-shape components by substrings of the lowercased object name. Several codes map
    /// to the digit set. The checks are independent, so a name matching more than one set fetches
    /// each of those components.
    /// </summary>
    void setFirstFaceBS()
    {
        charName = transform.name.ToLower();

        if (charName.Contains("a01_") || charName.Contains("a09_")
       || charName.Contains("a10_") || charName.Contains("a11_")
       || charName.Contains("a12_") || charName.Contains("a13_")
       || charName.Contains("digit"))
        {
            _digitBS = GetComponentInChildren<digitBlendShapes>();
            if (_digitBS != null)
            {
                _digitBS.cleanFaces();
                _digitBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a02_") || charName.Contains("naily"))
        {
            _nailyBS = GetComponentInChildren<nailyBlendShapes>();
            if (_nailyBS != null)
            {
                _nailyBS.cleanFaces();
                _nailyBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a03_") || charName.Contains("knuckle"))
        {
            _knuckleBS = GetComponentInChildren<knuckleBlendShapes>();
            if (_knuckleBS != null)
            {
                _knuckleBS.cleanFaces();
                _knuckleBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a04_") || charName.Contains("dedinho"))
        {
            _dedinhoBS = GetComponentInChildren<dedinhoBlendShapes>();
            if (_dedinhoBS != null)
            {
                _dedinhoBS.cleanFaces();
                _dedinhoBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a05_") || charName.Contains("cuticle"))
        {
            _cuticleBS = GetComponentInChildren<cuticleBlendShapes>();
            if (_cuticleBS != null)
            {
                _cuticleBS.cleanFaces();
                _cuticleBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a06_") || charName.Contains("shizhi"))
        {
            _shizhiBS = GetComponentInChildren<shizhiBlendShapes>();
            if (_shizhiBS != null)
            {
                _shizhiBS.cleanFaces();
                _shizhiBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a07_") || charName.Contains("lunula"))
        {
            _lunulaBS = GetComponentInChildren<lunulaBlendShapes>();
            if (_lunulaBS != null)
            {
                _lunulaBS.cleanFaces();
                _lunulaBS.initFaceBS = true;
            }
        }

        if (charName.Contains("a08_") || charName.Contains("palets"))
        {
            _paletsBS = GetComponentInChildren<paletsBlendShapes>();
            if (_paletsBS != null)
            {
                _paletsBS.cleanFaces();
                _paletsBS.initFaceBS = true;
            }
        }
    }

    /// <summary>
    /// Each face component that was found is cleared, then set to its running face.
    /// </summary>
    void setFaceInitBS()
    {
        if (_digitBS != null)
        {
            _digitBS.cleanFaces();
            _digitBS.runFaceBS = true;
        }

        if (_nailyBS != null)
        {
            _nailyBS.cleanFaces();
            _nailyBS.runFaceBS = true;
        }

        if (_knuckleBS != null)
        {
            _knuckleBS.cleanFaces();
            _knuckleBS.runFaceBS = true;
        }

        if (_dedinhoBS != null)
        {
            _dedinhoBS.cleanFaces();
            _dedinhoBS.runFaceBS = true;
        }

        if (_cuticleBS != null)
        {
            _cuticleBS.cleanFaces();
            _cuticleBS.runFaceBS = true;
        }

        if (_shizhiBS != null)
        {
            _shizhiBS.cleanFaces();
            _shizhiBS.runFaceBS = true;
        }

        if (_lunulaBS != null)
        {
            _lunulaBS.cleanFaces();
            _lunulaBS.runFaceBS = true;
        }

        if (_paletsBS != null)
        {
            _paletsBS.cleanFaces();
            _paletsBS.runFaceBS = true;
        }
    }

    /// <summary>
    /// Only the digit set has an idle face. The flag check prevents clearing and resetting on every
    /// physics step.
    /// </summary>
    void setFaceIdleBS()
    {
        if (_digitBS != null)
        {
            if (!_digitBS.idleFaceBS)
            {
                _digitBS.cleanFaces();
                _digitBS.idleFaceBS = true;
            }
        }
    }


    /// <summary>
    /// Each face is cleared only when its tired flag is not already set, because FixedUpdate calls
    /// this every step past x 80.
    /// </summary>
    void setFaceTiredBS()
    {
        if (_digitBS != null)
        {
            if (!_digitBS.tiredFaceBS)
            {
                _digitBS.cleanFaces();
                _digitBS.tiredFaceBS = true;
            }
        }

        if (_nailyBS != null)
        {
            if (!_nailyBS.tiredFaceBS)
            {
                _nailyBS.cleanFaces();
                _nailyBS.tiredFaceBS = true;
            }
        }

        if (_knuckleBS != null)
        {
            if (!_knuckleBS.tiredFaceBS)
            {
                _knuckleBS.cleanFaces();
                _knuckleBS.tiredFaceBS = true;
            }
        }

        if (_dedinhoBS != null)
        {
            if (!_dedinhoBS.tiredFaceBS)
            {
                _dedinhoBS.cleanFaces();
                _dedinhoBS.tiredFaceBS = true;
            }
        }

        if (_cuticleBS != null)
        {
            if (!_cuticleBS.tiredFaceBS)
            {
                _cuticleBS.cleanFaces();
                _cuticleBS.tiredFaceBS = true;
            }
        }

        if (_shizhiBS != null)
        {
            if (!_shizhiBS.tiredFaceBS)
            {
                _shizhiBS.cleanFaces();
                _shizhiBS.tiredFaceBS = true;
            }
        }

        if (_lunulaBS != null)
        {
            if (!_lunulaBS.tiredFaceBS)
            {
                _lunulaBS.cleanFaces();
                _lunulaBS.tiredFaceBS = true;
            }
        }

        if (_paletsBS != null)
        {
            if (!_paletsBS.tiredFaceBS)
            {
                _paletsBS.cleanFaces();
                _paletsBS.tiredFaceBS = true;
            }
        }
    }

    /// <summary>
    /// Unlike the tired and idle setters, this clears and sets unconditionally. It is called once
    /// per race result.
    /// </summary>
    void setFaceHappyBS()
    {
        if (_digitBS != null)
        {
            _digitBS.cleanFaces();
            _digitBS.happyFaceBS = true;
        }

        if (_nailyBS != null)
        {
            _nailyBS.cleanFaces();
            _nailyBS.happyFaceBS = true;
        }

        if (_knuckleBS != null)
        {
            _knuckleBS.cleanFaces();
            _knuckleBS.happyFaceBS = true;
        }

        if (_dedinhoBS != null)
        {
            _dedinhoBS.cleanFaces();
            _dedinhoBS.happyFaceBS = true;
        }

        if (_cuticleBS != null)
        {
            _cuticleBS.cleanFaces();
            _cuticleBS.happyFaceBS = true;
        }

        if (_shizhiBS != null)
        {
            _shizhiBS.cleanFaces();
            _shizhiBS.happyFaceBS = true;
        }

        if (_lunulaBS != null)
        {
            _lunulaBS.cleanFaces();
            _lunulaBS.happyFaceBS = true;
        }

        if (_paletsBS != null)
        {
            _paletsBS.cleanFaces();
            _paletsBS.happyFaceBS = true;
        }
    }

    void setFaceSadBS()
    {
        if (_digitBS != null)
        {
            _digitBS.cleanFaces();
            _digitBS.sadFaceBS = true;
        }

        if (_nailyBS != null)
        {
            _nailyBS.cleanFaces();
            _nailyBS.sadFaceBS = true;
        }

        if (_knuckleBS != null)
        {
            _knuckleBS.cleanFaces();
            _knuckleBS.sadFaceBS = true;
        }

        if (_dedinhoBS != null)
        {
            _dedinhoBS.cleanFaces();
            _dedinhoBS.sadFaceBS = true;
        }

        if (_cuticleBS != null)
        {
            _cuticleBS.cleanFaces();
            _cuticleBS.sadFaceBS = true;
        }

        if (_shizhiBS != null)
        {
            _shizhiBS.cleanFaces();
            _shizhiBS.sadFaceBS = true;
        }

        if (_lunulaBS != null)
        {
            _lunulaBS.cleanFaces();
            _lunulaBS.sadFaceBS = true;
        }

        if (_paletsBS != null)
        {
            _paletsBS.cleanFaces();
            _paletsBS.sadFaceBS = true;
        }
    }
    #endregion
}
