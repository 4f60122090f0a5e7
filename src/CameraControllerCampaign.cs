/*
 * Runs the race-intro camera: a fly-in along the cameraPos path with two timed rotation phases,
 * then a start state. The start state records offsets from the Player, triggers the countdowns and
 * enables following. In LAN mode, searchRunners first polls until both a Player and an Opponent
 * exist; afterwards the camera follows without the countdown step. Flags set by the coroutines and
 * by public methods (skipCameraIntro, putCameraOnPlayer, cameraEndAnim) steer FixedUpdate's
 * rotations and Update's position. Event scenes are picked by substrings of the lowercased scene
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ixrario;

public class CameraControllerCampaign : MonoBehaviour
{
    //Targets assigned to the script
    private GameObject player;         
    private PlayerControllerCampaign playerCtrl_script;  
    private GameObject opponent;  
    private OpponentController oppCtrl_script;  

    //Game Manager and GUI objects
    private GameManagerCampaign _gm;  
    private GameManagerMultiplayer _gmMultip;
    private GUIManagerCampaign _guiManager;

    //Camera position
    private float diffPosX;
    /// <summary>
    /// Holds the camera's absolute height rather than a difference; Update writes it directly as
    /// the y coordinate.
    /// </summary>
    private float diffPosY;

    //Position to put the camera
    private GameObject playerPos;

    //Runners count for LAN Mode
    [HideInInspector]
    public int runnersCount;

    //Boolean flags
    [HideInInspector]
    public bool start;
    /// <summary>
    /// Set by endAnim; from then on Update only aims at the player and skips all following.
    /// </summary>
    private bool ending;
    private bool firstRotation;
    private bool secondRotation;
    [HideInInspector]
    public bool doRotate;
    private bool endRotate;
    [HideInInspector]
    public bool frontToPlayer;
    [HideInInspector]
    public bool disableFollow;
    [HideInInspector]
    public bool inStartPosition;
    /// <summary>
    /// Set only for event5 by putCameraOnPlayer and cleared by cameraEndAnim. While it holds,
    /// FixedUpdate pins world y to 2.5.
    /// </summary>
    private bool freezePosY;

    //Scene name
    private string sceneName = string.Empty;

    [Space(2)]
    [Header("[ CAMERA PATH ]")]
    public Transform[] cameraPos;
	public float moveDuration = 3f;

    //Initialization
    void Start()
    {     
        //Runners count
        runnersCount = 0;

        //Camera is not in start position
        inStartPosition = false;

        //Scene name
        sceneName = SceneManager.GetActiveScene().name.ToLower();

        //Game Manager and GUI
        GameObject aux = GameObject.Find("GameManager");
        if (aux != null)
        {
            //Campaign
            _gm = aux.GetComponent<GameManagerCampaign>();

            //Multiplayer
            _gmMultip = aux.GetComponent<GameManagerMultiplayer>();
        }

        GameObject targetGUI = GameObject.Find("GUI");
        if (targetGUI != null)
        {
            //Campaign
            _guiManager = targetGUI.GetComponent<GUIManagerCampaign>();
        }        

        //Move in to position
        iTweenPath path = gameObject.AddComponent<iTweenPath>();
		if (path != null)
		{
            // cameraPos must be assigned in the Inspector; node positions are copied now, in array
            // order.
            path.nodeCount = cameraPos.Length;
            for (int i = 0; i < cameraPos.Length; i++)
            {
                path.nodes.Add(cameraPos[i].position);
            }

            gameObject.AddComponent<MoveTo>();
            gameObject.GetComponent<MoveTo>().duration = moveDuration;
            gameObject.GetComponent<MoveTo>().easetype = "easeInOutQuad";
            gameObject.GetComponent<MoveTo>().enabled = false;

            //Campaign
            if (Ixrario.PlayerPrefs.GetBoolACT("isLanMode"))
            {
                // In LAN mode the fly-in waits until both runners appear; otherwise it starts at
                // once.
                StartCoroutine(searchRunners());
            }
            else
            {
                // Started by name so skipCameraIntro can stop it by name, as the LAN path does.
                StartCoroutine("startMoveCamera", "smc");
            }
        }
    }

    #region "START LOGIC"
    IEnumerator searchRunners()
    {
        string tagSearch = "Player";
        GameObject runner = null;
        while (true)
        {
            // Checked before searching, so the fly-in begins on the poll after the second runner
            // is counted, half a second later.
            if (runnersCount >= 2)
            {
                StartCoroutine("startMoveCamera");
                yield break;
            }

            runner = GameObject.FindGameObjectWithTag(tagSearch);
            if (runner != null)
            {
                // The tag switches after the first hit, so the count reaches 2 only once a Player
                // and then an Opponent have each been found.
                tagSearch = "Opponent";
                ++runnersCount;

                runner = null;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator startMoveCamera()
    {
        yield return new WaitForSeconds(1f);

        //Enable fly in
        gameObject.transform.GetComponent<MoveTo>().enabled = true;

        //Rotate the camera in the campaign scenes
        if(!sceneName.Contains("event3") && !sceneName.Contains("event5"))
        {
            // event3 and event5 scenes skip both rotation phases, so FixedUpdate does not rotate
            // the camera during their fly-in.
            firstRotation = true;
        }

        // Splits moveDuration 75/25 between the phases. With the default 3 s, firstRotation runs
        // 2.25 s and secondRotation covers the last 0.75 s.
        yield return new WaitForSeconds(moveDuration*0.75f);

        //Stop rotate
        firstRotation = false;
        if(!sceneName.Contains("event3") && !sceneName.Contains("event5"))
        {
            // secondRotation is not cleared here; FixedUpdate ends it once the rotation reaches
            // its target.
            secondRotation = true;
        }
        
        yield return new WaitForSeconds(moveDuration*0.25f);

        //Enable skip button
        if (_guiManager != null)
        {
            _guiManager.setSkipButton(false);
        }

        // With the default 3 s, MoveTo is disabled 5 s after this coroutine begins, and startState
        // or the LAN start follows at 5.5 s.
        yield return new WaitForSeconds(1f);

		//Disable fly in
		gameObject.transform.GetComponent<MoveTo>().enabled = false;

        //Show GUI
        if (_guiManager != null)
        {
            _guiManager.setGUI();
        }

        yield return new WaitForSeconds(0.5f);

        //Campaign
        if (Ixrario.PlayerPrefs.GetBoolACT("isLanMode"))
        {
            // In LAN mode start is set here directly, so the countdown in startState does not run
            // on this path; the camera follows the runner from where the fly-in left it.
            player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                // Measured after the move, so following starts from the fly-in's end point without
                // a jump.
                diffPosX = transform.position.x - player.transform.position.x;
                diffPosY = transform.position.y;
            }
            inStartPosition = true;
            start = true;
        }
        else
        {
            //Delay is setted by scene to sync
            StartCoroutine(startState(1.5f));
        }
    }
    #endregion

    #region "CAMERA METHODS"
    //Camera when finish animation
    public void cameraEndAnim()
    {
        //Stop freezing the Y axis
        freezePosY = false;

        StartCoroutine(endAnim());
    }

    IEnumerator endAnim()
    {
        yield return new WaitForSeconds(2f);

        //Shadows
        GameObject spotLight = GameObject.FindGameObjectWithTag("CharacterLight");
        if(spotLight != null)
        { 
            spotLight.GetComponent<Light>().shadows = LightShadows.Hard;
        }

        //Camera animation
        start = false;
        // With start false and ending true, Update stops following and only turns the camera
        // toward the player.
        ending = true;

        //Camera position
        float posXcam = 0f;        
        if (player != null && opponent != null)
        {
            // Aims at the leading runner's x plus 4: player at 50 and opponent at 48 give 54. If
            // either runner is missing, posXcam stays 0.
            if (player.transform.position.x > opponent.transform.position.x)
            {
                posXcam = player.transform.position.x + 4f;
            }
            else
            {
                posXcam = opponent.transform.position.x + 4f;
            }
        }

        iTweenPath path = gameObject.AddComponent<iTweenPath>();
		if (path != null)
		{
            path.nodeCount = 3;
            path.nodes.Add(new Vector3(transform.position.x, transform.position.y, transform.position.z));
            // Only x depends on the race; the y and z of the last two nodes are fixed world
            // values.
            path.nodes.Add(new Vector3(posXcam, 2.5f, -3.5f));
            path.nodes.Add(new Vector3(posXcam, 1.5f, -1.4f));

            gameObject.AddComponent<MoveTo>();
            gameObject.GetComponent<MoveTo>().duration = 3f;
            gameObject.GetComponent<MoveTo>().enabled = true;
        }
    }

    //Camera look at player
    IEnumerator seePlayer()
    {
        while(true)
        {
            if (player != null && player.GetComponent<PlayerController>().onFloor) 
            {
                transform.LookAt(new Vector3(player.transform.position.x, player.transform.position.y + 0.75f, player.transform.position.z));
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    //Put the camera on player (only in Event 3 and Event 5)
    public void putCameraOnPlayer()
    {
        //Camera is child of player
        if(sceneName.Contains("event3"))
        {
            // Parenting makes the local values below relative to the player. Update still writes
            // the world position each frame unless ending, !start or disableFollow returns first.
            transform.SetParent(player.transform);
            transform.localPosition = new Vector3(5.66f, 2.44f, 1.6f);
            transform.localRotation = Quaternion.Euler(new Vector3(6.6f, 260f, 2f));
        }

        if(sceneName.Contains("event5"))
        {
            transform.SetParent(player.transform);
            transform.localPosition = new Vector3(5.55f, 2.44f, -0.68f);
            transform.localRotation = Quaternion.Euler(new Vector3(6.6f, -62f, 2f));

            // Only event5 also pins the height, through FixedUpdate.
            freezePosY = true;
        }
    }

    //Skip camera intro (by the skip button)
    public void skipCameraIntro()
    {
        //Stop anim
        StopCoroutine("startMoveCamera");

        //Camera state
        if(sceneName.Contains("event1") || sceneName.Contains("event2"))
        {
            // Jumps straight to a fixed pose for each event group. Scenes matching neither group
            // keep their current transform.
            transform.localPosition = new Vector3(4.33f, 1.65f, -5.4f);
            transform.localRotation = Quaternion.Euler(new Vector3(0f, -28.77f, 0f));
        }

        if(sceneName.Contains("event3") || sceneName.Contains("event5"))
        {
            transform.localPosition = new Vector3(117.7f, 1.65f, -5.7f);
            transform.localRotation = Quaternion.Euler(new Vector3(0f, -28.657f, 0f));
        }

        // Uses a 0.25 s delay instead of the 1.5 s after a full fly-in, so the countdown follows
        // the skip quickly.
        StartCoroutine(startState(0.25f));
    }
    #endregion

    //Camera initial state
    IEnumerator startState(float delay)
    {
        //Stop camera star rotation
        firstRotation = false;
        
        //Destroy components
        iTween it = gameObject.transform.GetComponent<iTween>();
		// Removing these before endAnim adds new ones means its GetComponent<MoveTo>() calls find
		// the fresh component. secondRotation is not reset, so after a skip during that phase
		// FixedUpdate keeps easing until the target is reached.
		if (it != null) {
			Destroy(it);
		}

		iTweenPath ip = gameObject.transform.GetComponent<iTweenPath>();
		if (ip != null) {
			Destroy(ip);
		}
		
		MoveTo mv = gameObject.transform.GetComponent<MoveTo>();
		if (mv != null) {
			Destroy(mv);
		}        

        //Player and opponent
        player = GameObject.FindGameObjectWithTag("Player");
        opponent = GameObject.FindGameObjectWithTag("Opponent");  
        if (player != null)
        {
            playerCtrl_script = player.GetComponent<PlayerControllerCampaign>();

            // Recorded before the delay, from wherever the fly-in or skip left the camera. For
            // example, camera x 12 and player x 2 give diffPosX 10.
            diffPosX = transform.position.x - player.transform.position.x;
            
            //Campaign event 2
            if(sceneName.Contains("event2"))
            {
                diffPosY = transform.position.y;
            }
            else
            {
                diffPosY = transform.position.y;
            }
        }

        if (opponent != null)
        {
            oppCtrl_script = opponent.GetComponent<OpponentController>();
        }  
        
        yield return new WaitForSeconds(delay);

        //Show countdown
        if (playerCtrl_script != null)
        {
            // These scripts are assigned only in this method, so a runner missing at capture time
            // gets no waitCountdown call.
            playerCtrl_script.waitCountdown();
        }

        if (oppCtrl_script != null)
        {
            oppCtrl_script.waitCountdown();
        }

        // isMultiplayerMode picks exactly one game manager's countdown; if the matching one is
        // absent, no countdown starts.
        if (!Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode") && _gm != null)
        {
            _gm.startCountdown();
        }

        if (Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode") && _gmMultip != null)
        {
            _gmMultip.startCountdown();
        }

        //Start camera
        start = true;        
    }

    #region "UPDATE"
    void FixedUpdate()
    {
        //First rotation
        if(firstRotation)
        {
            // With a 0.02 s fixed step t is 0.04, closing 4% of the remaining angle per step
            // toward -90 degrees yaw.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(0f, -90f, 0f)), Time.fixedDeltaTime * 2f);
        }

        //Second rotation
        if(secondRotation)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(0f, -28.657f, 0f)), Time.fixedDeltaTime * 5f);
            // Unity's Quaternion equality is approximate, so this Slerp, which never lands
            // exactly, still ends the phase once close enough.
            if(transform.rotation == Quaternion.Euler(new Vector3(0f, -28.657f, 0f)))
            {
                secondRotation = false;
            }
        }

        //Rotation in Event 4 to finish
        if(doRotate && !endRotate)
        {
            // Turns only once, because endRotate blocks any later doRotate request.
            if(transform.rotation != Quaternion.Euler(new Vector3(0f, 45f, 0f)))
            {
                // While turning, diffPosX is forced to -1.75, so Update keeps the camera 1.75
                // units behind the player in x; the value stays after the turn.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(0f, 45f, 0f)), Time.fixedDeltaTime * 5f);

                //Set new position (depend of rotation)
                diffPosX = -1.75f;
            }
            else
            {
                doRotate = false;
                endRotate = true;
            }
        }

        //Rotate to point front player in Event 5
        if (frontToPlayer)
        {
            // Pairs with Update's frontToPlayer branch, which places the camera 4 units ahead of
            // the player at height 1.55.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(0f, -20f, 0f)), Time.fixedDeltaTime * 5f);
        }

        //Freeze props to move only on X and Z axis
        if(freezePosY)
        {
            // Applies only on physics steps; Update then rewrites y from diffPosY or 1.55 whenever
            // following is active.
            transform.position = new Vector3(transform.position.x, 2.5f, transform.position.z);
        }
    }
    
    void Update()
    {
        //Player not found
        if (player == null) {
            return;
        }

        //Camera ending rotation
        if (ending)
        {
            transform.LookAt(new Vector3(player.transform.position.x, player.transform.position.y + 1f, player.transform.position.z));
            return;
        }

        if (!start)
        {
            return;
        }

        //Camera is disabled
        if (disableFollow)
        {
            // Checked before the frontToPlayer branch, so disableFollow freezes the position even
            // in front mode.
            return;
        }

        //Move along X-axis same player position
        if (frontToPlayer)
        {
            transform.position = new Vector3(player.transform.position.x + 4f, 1.55f, transform.position.z);
        }
        else
        {
            // For example, player x 20 with diffPosX 10 and diffPosY 1.65 puts the camera at x 30,
            // y 1.65, keeping its own z.
            transform.position = new Vector3(player.transform.position.x + diffPosX, diffPosY, transform.position.z);
        }
    }
	#endregion
}
