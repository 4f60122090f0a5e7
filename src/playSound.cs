/*
 * Plays its AudioSource on enable when its parent's name contains "chest", or whenever doSound is
 * called, in both cases only if the sfxOn preference is 1.
 */
using UnityEngine;

public class playSound : MonoBehaviour {
	private AudioSource _as;

	void Awake() {
		_as = GetComponent<AudioSource>();
	}

	void OnEnable () {
		if(_as != null) {
			Transform parent = _as.transform.parent;
			if(parent != null && parent.name.ToLower().Contains("chest")) {
				doSound();
			}
		}
	}

	public void doSound() {
		if(_as != null && PlayerPrefs.GetInt("sfxOn") == 1) {
			_as.Play();
		}
	}
}
