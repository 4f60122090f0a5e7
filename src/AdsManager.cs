using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the video ads (on the "_UnityAds" object). A watched ad runs the reward of the menu that asked for it.
/// </summary>
public class AdsManager : MonoBehaviour {

	public void ShowAd(string placement, PanelManager caller) {
		ShowOptions options = new ShowOptions();
		options.resultCallback = (ShowResult result) => {
			if (result == ShowResult.Finished && caller != null) {
				caller.emitCoinParticles();
			}
		};
		Advertisement.Show(placement, options);
	}
}
