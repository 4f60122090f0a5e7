using UnityEngine;

namespace Play
{
	/// <summary>SceneEvent1Campaign: the 100 m against a campaign opponent, on a straight track with its replay.</summary>
	static class SceneEvent1Campaign
	{
		[Scene("SceneEvent1Campaign")]
		static void Build()
		{
			CampaignRace.Build(new Vector3(60, 12, -30), new Vector3(25, 6, -15), new Vector3(4.33f, 1.65f, -5.4f));
			CampaignRace.Track(100f);
		}
	}
}
