using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// The stats panel (StatsMenu): the player's records and the event top lists in both forms, Leaderboards' text
	/// columns and leaderBoard's playerRecord rows in a ScrollRect. Each event button (btnEvent1..5, the name the
	/// lists read the event from) shows the event in both.
	/// </summary>
	public static partial class MainMenu
	{
		static readonly string[] EventNames = { "100 m", "110 m hurdles", "400 m", "100 m swimming", "400 m hurdles" };

		static void BuildStats()
		{
			var stats = Panel("StatsMenu").transform;
			var title = Make.Text("EventTitle", stats);

			var columns = Make.Panel("Leaderboards", stats);
			var text = columns.gameObject.AddComponent<Leaderboards>();
			text.eventTitle = title;
			for (int e = 1; e <= 5; e++)
				Field(text, "yourRecord" + e, Make.Text("YourRecord" + e, columns));
			foreach (string column in new[] { "LBIndex", "LBPos", "LBName", "LBTime", "LBTrophies", "LBLevel" })
				Field(text, column, Make.Text(column, columns));

			var list = Make.Panel("LeaderBoard", stats);
			var rows = list.gameObject.AddComponent<leaderBoard>();
			rows.eventTitle = title;
			var scroll = Make.Panel("PlayerList", list);
			rows.playerListContent = Make.Panel("Content", scroll);
			scroll.gameObject.AddComponent<ScrollRect>().content = rows.playerListContent;
			rows.playerRecordGO = PlayerRecord();

			for (int e = 1; e <= 5; e++)
			{
				var button = Make.Button("btnEvent" + e, stats, text, "showLeaderboard", EventNames[e - 1], EventNames[e - 1]);
				button.onClick.AddPersistentListener(rows, "showLeaderboard", EventNames[e - 1]);
			}
		}

		/// <summary>The row prefab of leaderBoard: rank, time, name, trophies and level with their icons, on a highlight background.</summary>
		static GameObject PlayerRecord()
		{
			var row = Make.Panel("PlayerRecord", null);
			var record = row.gameObject.AddComponent<playerRecord>();
			record.backImage = row.gameObject.AddComponent<Image>();
			record.rankTXT = Make.Text("Rank", row);
			record.recordTXT = Make.Text("Record", row);
			record.playernameTXT = Make.Text("PlayerName", row);
			record.trophyImage = Make.Image("TrophyIcon", row);
			record.trophiesTXT = Make.Text("Trophies", row);
			record.levelImage = Make.Image("LevelStar", row);
			record.levelTXT = Make.Text("Level", row);
			record.flagImage = Make.Image("Flag", row);
			record.stars = new[] { Make.Sprite("star1"), Make.Sprite("star2"), Make.Sprite("star3") };
			record.flags = Enumerable.Range(1, 9).Select(n => Make.Sprite("flag" + n)).ToArray();
			return Engine.MakeAsset(row.gameObject);
		}
	}
}
