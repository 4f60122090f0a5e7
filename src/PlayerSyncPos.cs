/*
 * Keeps a networked player's position and rotation in step across peers: the owning client sends
 * its transform to the server through a Command, the server stores it in SyncVars, and every other
 * copy eases toward those values each frame.
 */
using UnityEngine;   
using UnityEngine.Networking;

public class PlayerSyncPos : NetworkBehaviour {

	float lastSend;
	[HeaderAttribute("Options")]
	public float sendDelay = 0.001f;
	public float smoothSpeed = 10;

	//in order to network, you must have syncvar (on the target property)
	[SyncVarAttribute] Vector3 realPosition = Vector3.zero;
	[SyncVarAttribute] Quaternion realRotation;


	void Update () {
		if(isLocalPlayer)
		{
			if(Time.time - lastSend > sendDelay)
			{
				lastSend = Time.time;
				realPosition = transform.position;
				realRotation = transform.rotation;

				CmdSync(transform.position, transform.rotation);
			}
		}
		else 
		{
			// Each frame closes smoothSpeed times deltaTime of the remaining gap: at 10 and 0.02
			// s, 20 percent.
			transform.position = Vector3.Lerp(transform.position, realPosition, smoothSpeed * Time.deltaTime);
			transform.rotation =  Quaternion.Lerp(transform.rotation, realRotation, smoothSpeed * Time.deltaTime);
		}
	}

	[Command]
	void CmdSync(Vector3 position, Quaternion rotation)
	{
		realPosition = position;
		realRotation = rotation;
	}

}
