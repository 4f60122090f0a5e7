// Stand-in for Unity Ads (UnityEngine.Advertisements): shows nothing, prints what it is asked, and reports the
// ad watched on a later frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("[Advertisement.Show] " + (string.IsNullOrEmpty(placementId) ? "default" : placementId));
			Engine.Later(() => options?.resultCallback?.Invoke(ShowResult.Finished));
		}
	}
}
