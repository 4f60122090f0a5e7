/*
 * Each time the object is enabled, plays or silences every AudioSource on it depending on whether
 * the sfxOn PlayerPrefs value is 1.
 */
using UnityEngine;

public class soundActivator : MonoBehaviour {

	private AudioSource[] _as;

	void Awake()
	{
		_as = GetComponents<AudioSource>();
	}

	void OnEnable()
	{
		for (int i = 0; i < _as.Length; i++)
		{
			if (PlayerPrefs.GetInt("sfxOn") == 1)
			{
				if (_as[i] != null)
				{
					_as[i].volume = 1;
					// Fireworks clips loop at pitch 1.5; frrrr clips play at quarter volume.
					if (_as[i].clip.name.Contains("fireworks"))
					{
						_as[i].pitch = 1.5f;
						_as[i].loop = true;
					}
					if (_as[i].clip.name.Contains("frrrr"))
					{
						_as[i].volume = 0.25f;
					}
					_as[i].Play();
				}
			}
			else
			{
				if (_as[i] != null)
				{
					_as[i].volume = 0;
					_as[i].Stop();
				}
			}
		}
	}
}
