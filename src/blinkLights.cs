/*
 * Blinks the first MeshRenderer found in its children: visible for 0.25 s, then hidden for a
 * random 1 to 6 s picked once in Start, repeating; with no renderer, nothing runs.
 */
using UnityEngine;
using System.Collections;

public class blinkLights : MonoBehaviour {

    MeshRenderer _mesh;
    float delay;

	void Start () {
        delay = Random.Range(1f, 6f);
        _mesh = GetComponentInChildren<MeshRenderer>();  
        if(_mesh != null)
            StartCoroutine(doBlink());
	}

    IEnumerator doBlink() {
        
        while(true) {
            yield return new WaitForSeconds(0.25f);
            _mesh.enabled = false;
            yield return new WaitForSeconds(delay);
            _mesh.enabled = true;
        }
    }
}
