using System.Collections.Generic;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The 400 m lap of SceneEvent3Campaign and SceneEvent5Campaign, run counterclockwise: the runners start 15°
	/// into the first bend at x 115 (turned to 75° as the game places them, the player outside, the opponent a lane
	/// inside), round it to the back straight, round the second bend and finish on the home straight.
	/// The bends' floors are "curve", the straights' "piso"; the outer wall of the bends ("curveFit") is what the
	/// player steers by, the straights' outer walls are "duct". The opponent runs its ControllerPlayerPath
	/// ("oppPath"), whose control path has its bends where the controller's bend windows expect them (from 0 to 0.3
	/// and from 0.52 to 0.8 of the path), their points closer together as it runs them faster.
	/// </summary>
	static class CurvedTrack
	{
		/// <summary>Bend radius, the lanes' distance, the outer wall's from the player's lane, the first bend's angle.</summary>
		const float R = 30f, Lane = 1.5f, Wall = 1.6f, FirstBend = 165f;
		/// <summary>
		/// The race, start to line. The opponents' paces are shares of their path a second (the last one's lap takes
		/// about 50 s whatever its length), so this sets how fast they run: fast enough to be beaten by a player who
		/// spares the stamina.
		/// </summary>
		public const float Length = 350f;
		static readonly Vector3 start = new Vector3(115, 0, 0);
		static Vector3 Bend1 => start + R * new Vector3(-Cos(75), 0, Sin(75));
		static Vector3 Bend2 => Bend1 - new Vector3(Straight, 0, 0);
		static float B1 => R * FirstBend * Mathf.Deg2Rad;
		/// <summary>Each straight: the line 10 before the first bend.</summary>
		static float Straight => (Length + 10 - B1 - R * Mathf.PI) / 2;
		static float B2 => B1 + Straight;
		static float Home => B2 + R * Mathf.PI;

		static float Cos(float deg) => Mathf.Cos(deg * Mathf.Deg2Rad);
		static float Sin(float deg) => Mathf.Sin(deg * Mathf.Deg2Rad);

		/// <summary>The runner's heading (yaw) d along the player's lane.</summary>
		static float Heading(float d) => d < B1 ? 75 - d / R * Mathf.Rad2Deg : d < B2 ? -90 : d < Home ? -90 - (d - B2) / R * Mathf.Rad2Deg : 90;

		/// <summary>The point level with d along the player's lane, inside by the given offset (a bend's radius shrinks).</summary>
		public static Vector3 At(float d, float inside)
		{
			float r = R - inside, yaw = Heading(d);
			if (d < B1) return Bend1 + r * new Vector3(Cos(yaw), 0, -Sin(yaw));
			if (d < B2) return new Vector3(Bend1.x - (d - B1), 0, Bend1.z + r);
			if (d < Home) return Bend2 + r * new Vector3(Cos(yaw), 0, -Sin(yaw));
			return new Vector3(Bend2.x + d - Home, 0, Bend1.z - r);
		}

		/// <summary>The lap, its start positions, the Finish and the replay zone before it; hurdles (0.77 high) at the given distances.</summary>
		public static void Build(params float[] hurdles)
		{
			GameObject.Find("playerPosition").transform.position = At(0, 0);
			GameObject.Find("Spawn Position 2").transform.position = At(0, Lane);
			CampaignRace.Box("curve", new Vector3(Bend1.x + 25, -0.5f, Bend1.z), new Vector3(50, 1, 2 * R + 20));
			CampaignRace.Box("piso", new Vector3((Bend1.x + Bend2.x) / 2, -0.5f, Bend1.z), new Vector3(Straight, 1, 2 * R + 20));
			CampaignRace.Box("curve", new Vector3(Bend2.x - 25, -0.5f, Bend1.z), new Vector3(50, 1, 2 * R + 20));
			CampaignRace.Box("duct", new Vector3((Bend1.x + Bend2.x) / 2, 1, Bend1.z + R + Wall + 0.25f), new Vector3(Straight, 2, 0.5f));
			CampaignRace.Box("duct", new Vector3((Bend1.x + Bend2.x) / 2, 1, Bend1.z - R - Wall - 0.25f), new Vector3(Straight, 2, 0.5f));
			// the bends' outer walls, a panel every 5°, all round each bend
			for (int i = 0; i < 36; i++)
				foreach (var (center, from) in new[] { (Bend1, 90f), (Bend2, -90f) })
				{
					float yaw = from - 5 * i - 2.5f;
					var panel = CampaignRace.Box("curveFit", center + (R + Wall + 0.25f) * new Vector3(Cos(yaw), 0, -Sin(yaw)) + Vector3.up, new Vector3(0.5f, 2, 2.9f));
					panel.transform.rotation = Quaternion.Euler(0, yaw, 0);
				}

			var finish = At(Length, 0);
			CampaignRace.Box("Finish", finish + new Vector3(0, 2, 1), new Vector3(0.2f, 4, 6), true).tag = "Finish";
			var zone = CampaignRace.Box("ReplayZone", finish + new Vector3(-6.25f, 2, 1), new Vector3(17.5f, 4, 6), true);
			zone.tag = "Recorder";
			zone.AddComponent<Recorder>();

			// the opponent's path: 15, 11, 14 and 10 sections in the first bend, the back straight, the second
			// bend and the home straight to 5 past the line
			var path = Make.Object("oppPath", null).AddComponent<ControllerPlayerPath>();
			var points = new List<Transform>();
			foreach (var (from, to, sections) in new[] { (0f, B1, 15), (B1, B2, 11), (B2, Home, 14), (Home, Length + 5, 10) })
				for (int i = points.Count == 0 ? 0 : 1; i <= sections; i++)
				{
					var point = Make.Object("oppPath" + points.Count, path.transform).transform;
					point.position = At(from + (to - from) * i / sections, Lane) + Vector3.up * 0.5f;
					points.Add(point);
				}
			path.controlPath = points.ToArray();

			// the player's hurdles across the line it runs, steered by the walls' rays 0.7 to 1.1 outside its lane's centre
			foreach (float d in hurdles)
			{
				CampaignRace.Hurdle(At(d, -0.9f), Heading(d) - 90, 0.77f, false);
				CampaignRace.Hurdle(At(d, Lane), Heading(d) - 90, 0.77f, true);
			}
		}
	}
}
