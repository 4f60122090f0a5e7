/*
 * Knocks a hurdle over when tumbleHurdle is called. The collider is turned off so the runner is
 * not blocked, the rigidbody constraints are released, the fall animation plays at double speed
 * and the knock sound plays, if those components exist.
 */
using UnityEngine;

public class HurdleController : MonoBehaviour {

	Rigidbody _rb;
	Animator _amim;
	AudioSource _as;
	Collider _cll;

	public AudioClip kcnockSound;

	void Start () {
		_rb = GetComponent<Rigidbody> ();
		_amim = GetComponent<Animator> ();
		_as = GetComponent<AudioSource> ();
		_cll = GetComponent<Collider> ();
	}

	public void tumbleHurdle(string character) {
		// The collider and rigidbody are used without null checks, so the hurdle needs both for
		// this call to work.
		_cll.enabled = false;
		_rb.constraints = RigidbodyConstraints.None;
		if (_amim != null) {
			_amim.speed = 2;
			_amim.SetBool ("doAnim", true);
		}
		if (_as != null) {
			_as.clip = kcnockSound;
			_as.Play ();
		}
	}

	void OnCollisionEnter(Collision coll) {
	}

}
