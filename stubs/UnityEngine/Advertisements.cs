// Stand-in for Unity Ads (UnityEngine.Advertisements): shows nothing, prints what it is asked, and reports the
// ad watched on a later frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }
		public static bool isShowing { get; private set; }
		public static bool isSupported => true;
		public static void Initialize(string gameId, bool testMode = false)
		{
			Debug.Log("[Advertisement.Initialize] " + gameId);
			isInitialized = true;
		}
		public static bool IsReady() => IsReady(null);
		public static bool IsReady(string placementId) => true;
		public static void Show() => Show(null, null);
		public static void Show(ShowOptions options) => Show(null, options);
		public static void Show(string placementId) => Show(placementId, null);
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("[Advertisement.Show] " + (string.IsNullOrEmpty(placementId) ? "default" : placementId));
			isShowing = true;
			Engine.Later(() =>
			{
				isShowing = false;
				options?.resultCallback?.Invoke(ShowResult.Finished);
			});
		}
	}
}
