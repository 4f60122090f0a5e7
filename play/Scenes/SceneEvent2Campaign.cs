using UnityEngine;

namespace Play
{
	/// <summary>
	/// SceneEvent2Campaign: the 110 m hurdles against a campaign opponent, on the straight track with ten hurdles
	/// a lane (the first 13.72 from the start, 9.14 apart, 0.9 high, as the runners jump) and its replay.
	/// </summary>
	static class SceneEvent2Campaign
	{
		[Scene("SceneEvent2Campaign")]
		static void Build()
		{
			CampaignRace.Build(new Vector3(60, 12, -30), new Vector3(25, 6, -15), new Vector3(4.33f, 1.65f, -5.4f));
			CampaignRace.Track(110f);
			for (int i = 0; i < 10; i++)
			{
				CampaignRace.Hurdle(new Vector3(13.72f + 9.14f * i, 0, 0), 0, 0.9f, false);
				CampaignRace.Hurdle(new Vector3(13.72f + 9.14f * i, 0, 1.5f), 0, 0.9f, true);
			}
		}
	}
}
