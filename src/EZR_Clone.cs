/*
 * Stores two integer instance IDs; Start and Update do nothing.
 */
using UnityEngine;

public class EZR_Clone : MonoBehaviour {

    public int origInstanceID;
    public int cloneInstanceID;
    
	void Start () {
        
    }
	
	void Update () {
		
	}
}
