/*
 * Lets the bar drop when knocked: releaseBar frees it under gravity, pushes it along its forward
 * axis and freezes it two seconds later wherever it has come to rest.
 */
using UnityEngine;
using System.Collections;

public class HorizontalBar : MonoBehaviour {

	Rigidbody _rb;

	void Start () {
		_rb = GetComponent<Rigidbody> ();
	}

	public void releaseBar() {
		if (_rb != null) {
			_rb.constraints = RigidbodyConstraints.None;
			_rb.useGravity = true;
		}
		StartCoroutine (freezeBar ());
	}

	IEnumerator freezeBar() {
		// A one-off push of 200 along the bar's forward direction, so it falls away from its stand
		// rather than straight down.
		_rb.AddForce (transform.forward * (200));
		yield return new WaitForSeconds (2);
		if (_rb != null) {
			_rb.useGravity = false;
			_rb.constraints = RigidbodyConstraints.FreezeAll;
		}
	}
}
