/*
 * Moves the local player's object from the horizontal and vertical input axes. Once the
 * CameraController reports start, the main camera follows it from behind. Remote copies skip
 * input, the local player is tinted blue, and the serialization overrides write and read nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerCapsuleCtrl : NetworkBehaviour
{
	GameObject mainCamera;
	CameraController camCtrl_script;

	// Use this for initialization
	void Start ()
	{
		mainCamera = GameObject.FindGameObjectWithTag ("MainCamera");
		
		if (mainCamera != null)
			camCtrl_script = mainCamera.GetComponent<CameraController> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (!isLocalPlayer)
        {
            return;
        }

        // At full axis input the object turns 150 degrees and moves 3 units forward per second.
        var x = Input.GetAxis("Horizontal") * Time.deltaTime * 150.0f;
        var z = Input.GetAxis("Vertical") * Time.deltaTime * 3.0f;

        transform.Rotate(0, x, 0);
        transform.Translate(0, 0, z);


		//camera follow ball controller
		if (mainCamera == null || (camCtrl_script != null && !camCtrl_script.start))
			return;

		// The camera sits 5 units back along world z, whatever the player's rotation.
		mainCamera.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 5f);
		mainCamera.transform.LookAt(transform.position);
	}

    public override void OnStartLocalPlayer()
    {
        GetComponent<MeshRenderer>().material.color = Color.blue;
    }

    void UNetVersion()
    {
     
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool objectDirty= false;

        return  objectDirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        
    }
}
