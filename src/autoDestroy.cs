/*
 * Deactivates its object, rather than destroying it, timeToDead seconds after Start (one second by
 * default).
 */
using UnityEngine;
using System.Collections;

public class autoDestroy : MonoBehaviour {

    public float timeToDead = 1f;

	void Start () {
        StartCoroutine(delayToDestroy());
	}

    IEnumerator delayToDestroy() {
        yield return new WaitForSeconds(timeToDead);
        transform.gameObject.SetActive(false);
    }
}
