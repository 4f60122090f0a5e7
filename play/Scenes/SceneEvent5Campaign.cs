using System.Linq;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// SceneEvent5Campaign: the 400 m hurdles against a campaign opponent, a lap of the curved track with ten
	/// hurdles a lane, 0.77 high, spaced as on the 400 m (45 from the start, 35 apart, 40 to the line) over the shorter lap.
	/// </summary>
	static class SceneEvent5Campaign
	{
		[Scene("SceneEvent5Campaign")]
		static void Build()
		{
			CampaignRace.Build(new Vector3(60, 30, -60), new Vector3(100, 10, -30), new Vector3(117.7f, 1.65f, -5.7f));
			CurvedTrack.Build(Enumerable.Range(0, 10).Select(i => (45 + 35 * i) * CurvedTrack.Length / 400).ToArray());
		}
	}
}
