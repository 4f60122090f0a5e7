/*
 * Fills one leaderboard row with the rank, name, trophies and level, plus a star sprite chosen by
 * level. The picture is downloaded from a URL or, when there is no URL, copied from the sprite of
 * a scene object named userPictureBK. Only the local player's row, and only when there are
 * Facebook friends, shows the current trophies and level from GameVariables and keeps its
 * background; every other row's background is made transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class friendFacebook : MonoBehaviour
{
	public Text 	rankTXT;
	public Text 	playernameTXT;
	public Image 	trophyImage;
	public Text 	trophiesTXT;
	public Image 	levelImage;
	public Text 	levelTXT;
	public Image 	userPicture;
	public Sprite[] stars;
	public Sprite[] flags;
	public Image 	backImage;
	private float 	recTmp;

	private string 	FBplayerPictureURL;

	public void setData (string rank, string name, string trophies, string level, int idFlag, string pictureURL)
	{
		rankTXT.text = rank;
		playernameTXT.text = name;
		trophiesTXT.text = trophies;
		levelTXT.text = level;
		
		if (pictureURL != null)
		{
			FBplayerPictureURL = pictureURL;
			StartCoroutine("LoadPicture", "lp");
		}
		else
		{
			GameObject sr = GameObject.Find("userPictureBK");
			if (sr != null)
			{
				userPicture.sprite = sr.GetComponent<SpriteRenderer>().sprite;
			}
		}
		
		if (name == GameVariables.playerNameKey && GameVariables.friendListFB.Count > 0)
		{
			trophiesTXT.text = GameVariables.trophiesKey;
			levelTXT.text = GameVariables.levelKey;
		}
		else
		{
			backImage.color = new Color(0,0,0,0);
		}

		if (levelImage != null && !string.IsNullOrEmpty(level))
		{
            // Level 20 and above gets stars[2], 10 to 19 gets stars[1], and anything lower gets
            // stars[0]; a level of "12" gives stars[1].
            if (int.Parse(level) >= 20)
            {
				levelImage.sprite = stars[2];
			}
            else if (int.Parse(level) >= 10)
            {
				levelImage.sprite = stars[1];
			}
			else
			{
				levelImage.sprite = stars[0];
			}
		}
	}


	public void reLoadPicture()
	{
		StartCoroutine("LoadPicture", "lp");
	}


	/// <summary>
	/// Downloads the stored URL; on error the previous sprite stays. reLoadPicture repeats the
	/// download with the same URL.
	/// </summary>
	IEnumerator LoadPicture ()
	{
		WWW request = new WWW (FBplayerPictureURL);
		yield return request;
		if (request.error == null)
		{
			Texture2D texture = request.texture;
			Rect rec = new Rect(0, 0, texture.width, texture.height);
			userPicture.sprite = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f));
		}
		request.Dispose();
	}

}
