/*
 * Flashes the camera when a texture is assigned: iTween adds an overlay from whiteTexture and
 * fades it from full cover to clear over 0.2 seconds.
 */
using UnityEngine;

public class fading : MonoBehaviour
{
	public Texture2D whiteTexture;

	public void doFade () 
	{
		if(whiteTexture != null)
		{
			iTween.CameraFadeAdd(whiteTexture);
			iTween.CameraFadeFrom(iTween.Hash("amount", 1f, "time", 0.2f, "easeType", iTween.EaseType.easeOutExpo));  
		}
	}
}
