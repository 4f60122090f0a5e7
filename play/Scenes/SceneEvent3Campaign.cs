using UnityEngine;

namespace Play
{
	/// <summary>SceneEvent3Campaign: the 400 m against a campaign opponent, a lap of the curved track with its replay.</summary>
	static class SceneEvent3Campaign
	{
		[Scene("SceneEvent3Campaign")]
		static void Build()
		{
			CampaignRace.Build(new Vector3(60, 30, -60), new Vector3(100, 10, -30), new Vector3(117.7f, 1.65f, -5.7f));
			CurvedTrack.Build();
		}
	}
}
