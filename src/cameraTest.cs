/*
 * Follows the Player-tagged object along x with a 0.5 offset every frame, keeping its own y and z.
 * Every half second it re-aims at a point 0.75 above the player.
 */
using UnityEngine;
using System.Collections;

public class cameraTest : MonoBehaviour {

	GameObject player;
	
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
		StartCoroutine(seePlayer());
	}
	
	IEnumerator seePlayer()
	{
        while (true){
            transform.LookAt (new Vector3 (player.transform.position.x, player.transform.position.y + 0.75f, player.transform.position.z));
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void Update()
	{
		if (this.player == null) return;
		
		transform.position = new Vector3(player.transform.position.x + 0.5f, transform.position.y, transform.position.z);
	}
}
