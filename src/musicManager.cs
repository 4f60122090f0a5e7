/*
 * Controls background music and sound-effect volume from two saved on/off flags, musicOn and
 * sfxOn. Awake copies the audio source and icons into static fields so the public static methods
 * work without an instance; startMusic applies both flags on scene start, except in scenes whose
 * name contains "mainmenu", and the two toggle methods flip a flag, recolor its icon (white on,
 * black off) and apply it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MusicManager : MonoBehaviour {

	/// <summary>
	/// Each Awake overwrites this, so with several managers the last one wins.
	/// </summary>
	static AudioSource AS;

    bool stoppableMusic = true;
    float timeSnd;
    float timeDly;
    int sceneTime;

    bool fadeOut;

    public Image iconMusic;
    static Image _iconMusic;

    public Image iconSfx;
    public static Image _iconSfx;

    void Awake () {
        AS = transform.GetComponent<AudioSource>();
        _iconMusic = iconMusic;
        _iconSfx = iconSfx;
    }

    void Start () {


		if(!SceneManager.GetActiveScene().name.ToLower().Contains("mainmenu"))
		{
			startMusic ();
		}
    }

	public static void startMusic()
	{
		if(AS != null)
		{
			AS.volume = 1;

			// A missing key reads as 0, so music and sound effects stay off until a flag is set to
			// 1.
			int musicOn = PlayerPrefs.GetInt ("musicOn");
			if(musicOn == 1)
			{
				AS.Play();

				if(_iconMusic != null)
				_iconMusic.color = Color.white;

			}else{
				AS.Stop();

				if(_iconMusic != null)
				_iconMusic.color = Color.black;
			}
		}

		int sfxOn = PlayerPrefs.GetInt ("sfxOn");
		if(sfxOn == 1)
		{
			if(_iconSfx != null)
				_iconSfx.color = Color.white;

		}else{
			if(_iconSfx != null)
				_iconSfx.color = Color.black;
		}

		configSfx ();

	}

	/// <summary>
	/// Zero volume plus Stop; resumeMusic restarts only when musicOn is 1.
	/// </summary>
	public static void pauseMusic()
	{
		if(AS != null)
		{
			AS.volume = 0;
			AS.Stop();
		}
	}

	public static void resumeMusic()
	{
		if(AS != null)
		{
			if (PlayerPrefs.GetInt ("musicOn") == 1) {
				AS.volume = 1;
				AS.Play ();
			}
		}
	}

    public static void configSfx()
    {

        // Sets every active AudioSource whose name lacks "music" or "Music" to volume 1 or 0; none
        // is stopped.
        Object[] sourcesFound = GameObject.FindObjectsOfType(typeof(AudioSource));

        if (sourcesFound.Length > 0)
        {
            foreach (var a in sourcesFound)
            {
                AudioSource AS = (AudioSource)a;

                if (!a.name.Contains("music") && !a.name.Contains("Music"))
                {
                    if (PlayerPrefs.GetInt("sfxOn") == 1)
                    {
                        AS.volume = 1;
                    }
                    else
                    {
                        AS.volume = 0;
                    }
                }
            }       
        } 
    }

    /// <summary>
    /// Flips the saved flag and starts or stops the music at once to match.
    /// </summary>
    public void setMusicState()
    {
        if (PlayerPrefs.GetInt("musicOn") == 1) {

            PlayerPrefs.SetInt("musicOn", 0);            

			if(AS != null)
            	AS.Stop();
			if(_iconMusic != null)
            	_iconMusic.color = Color.black;

		}else{
            PlayerPrefs.SetInt("musicOn", 1);

			if(AS != null)
   				AS.Play();

			if(_iconMusic != null)
				_iconMusic.color = Color.white;

		}
    }

    public void setSfxState()
    {
        if (PlayerPrefs.GetInt("sfxOn") == 1) {

            PlayerPrefs.SetInt("sfxOn", 0);
            if(_iconSfx != null)
                _iconSfx.color = Color.black;
        }
        else
        {
            PlayerPrefs.SetInt("sfxOn", 1);
            if(_iconSfx != null)
                _iconSfx.color = Color.white;
        }
        configSfx();
    }
}
