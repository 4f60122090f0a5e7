/*
 * Flies the camera in along a path built from the cameraPos transforms, then switches to
 * side-scrolling at a fixed x offset from the object tagged Player. Start builds an iTweenPath and
 * a disabled MoveTo, then launches startMoveCamera. That coroutine enables the fly-in, starts the
 * countdown and GUI, records the offset and sets start. Update then tracks the player's x, while
 * FixedUpdate keeps easing the rotation toward one fixed angle. cameraEndAnim adds a second path
 * and sets raceEnd, after which Update only aims at the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrario;

public class CameraController : MonoBehaviour
{
    private GameObject player;
    private GameManagerCampaign _gm;
    private GUIManager1 _guiManager;
    /// <summary>
    /// Horizontal offset from the player, captured once the fly-in ends. For example, camera x 10
    /// and player x 4 give 6, so Update keeps the camera 6 units ahead in x.
    /// </summary>
    private float diffPos;
    
    [HideInInspector]
    public bool start;
    private bool raceEnd;

    private bool doRotate;

    [Space(2)]
    [Header("[ CAMERA PATH ]")]
    public Transform[] cameraPos;
	public float moveDuration = 3f;

    //Initialization
    void Start()
    {                       
        //Game Manager and GUI
        GameObject targetGM = GameObject.Find("GameManager");
        if (targetGM != null)
        {
            //Campaign
            _gm = targetGM.GetComponent<GameManagerCampaign>();
        }
        
        //Player position
        player = GameObject.FindGameObjectWithTag("Player");

        //GUI
        GameObject targetGUI = GameObject.Find("GUI");
        if (targetGUI != null)
        {
            //Campaign
            _guiManager = targetGUI.GetComponent<GUIManager1>();
        }        

        //Move to the Endless start point
        iTweenPath path = gameObject.AddComponent<iTweenPath>();
		if (path != null)
		{
            path.nodeCount = cameraPos.Length;
            for (int i = 0; i < cameraPos.Length; i++)
            {
                // cameraPos must be assigned, and each entry's position becomes a node in array
                // order. Vector3 is copied here, so moving those transforms later does not change
                // this path.
                path.nodes.Add(cameraPos[i].position);
            }

            gameObject.AddComponent<MoveTo>();
            gameObject.GetComponent<MoveTo>().duration = moveDuration;
            gameObject.GetComponent<MoveTo>().easetype = "easeInOutCubic";
            // Left disabled so the camera holds still for the first second; startMoveCamera turns
            // it on.
            gameObject.GetComponent<MoveTo>().enabled = false;
            	
            StartCoroutine(startMoveCamera());
        }
    }

    IEnumerator startMoveCamera()
    {
        yield return new WaitForSeconds(1f);

        //Enable fly in
        gameObject.transform.GetComponent<MoveTo>().enabled = true;

        // Waits for the move plus one more second. With the default 3 s duration the camera stops
        // 5 s after Start, and start is set half a second later.
        yield return new WaitForSeconds(moveDuration+1f);

		//Disable fly in
		gameObject.transform.GetComponent<MoveTo>().enabled = false;

        //Show countdown
        if (_gm != null)
        {
            _gm.startCountdown();
        }

        //Show GUI
        if (_guiManager != null)
        {
            _guiManager.setGUI();
        }
        
        yield return new WaitForSeconds(0.5f);

        //Set diff position
        if (player != null)
        {
            // Measured only after the fly-in, so following begins from the camera's final fly-in
            // spot without a jump.
            diffPos = transform.position.x - player.transform.position.x;
        }

        //Start camera
        start = true;

		//Destroy components
		iTweenPath ip = gameObject.transform.GetComponent<iTweenPath>();
		if (ip != null) {
			// Removing the fly-in components lets cameraEndAnim add a fresh pair that its
			// GetComponent calls will find.
			Destroy(ip);
		}
		
		MoveTo mv = gameObject.transform.GetComponent<MoveTo>();
		if (mv != null) {
			Destroy(mv);
		}
    }

    #region "CAMERA METHODS"
    //Camera end state
    public void putCameraFrontPlayer()
    {
        start = true;
        // Player must exist here. The y, z and rotation are fixed values, and the rotation equals
        // FixedUpdate's target, so no further easing happens.
        transform.position = new Vector3(player.transform.position.x + diffPos, 12f, 16f);
        transform.rotation = Quaternion.Euler(new Vector3(37f, -22f, 0f));
    }

    //Camera when finish animation
    public void cameraEndAnim()
    {
        start = false;
        iTweenPath path = gameObject.AddComponent<iTweenPath>();
		if (path != null)
		{
            path.nodeCount = 3;
            path.nodes.Add(transform.position);
            // Nodes are offsets from the current spot. From (10,12,16) the path runs through
            // (14,10,18) to (18,6,30) over 3 seconds.
            path.nodes.Add(new Vector3(transform.position.x + 4f, transform.position.y-2f, transform.position.z + 2f));
            path.nodes.Add(new Vector3(transform.position.x + 8f, transform.position.y-6f, transform.position.z + 14f));

            gameObject.AddComponent<MoveTo>();
            gameObject.GetComponent<MoveTo>().duration = 3f;
            gameObject.GetComponent<MoveTo>().enabled = true;
        }
        raceEnd = true;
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
    #endregion

    #region "UPDATE"
    void FixedUpdate()
    {
        // Runs on every physics step in every state. With a 0.02 s fixed step t is 0.015, so each
        // step closes 1.5% of the remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(37f, -22f, 0f)), Time.fixedDeltaTime * 0.75f);
    }
    
    void Update()
    {
        //Player not found
        if (player == null) {
            return;
        }

        if (raceEnd)
        {
            transform.LookAt(new Vector3(player.transform.position.x, player.transform.position.y + 2.2f, player.transform.position.z));
            return;
        }

        if (!start)
        {
            return;
        }

        //Move along X-axis
        if (start)
        {
            transform.position = new Vector3(player.transform.position.x + diffPos, transform.position.y, transform.position.z);
        }
    }
	#endregion
}
