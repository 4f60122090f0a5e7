/*
 * Drives the game through TestGame scripts to sign in the seeded account oldrunner, open the stats
 * screen and check the leaderboard views. It checks the personal records for each event, the text
 * columns for event 2, the row list built from playerRecord components, and the names list saved
 * to the prefs. Each test starts a fresh TestGame and reuses the OldRunnerStats script, so
 * renaming any login button breaks all three tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class LeaderboardTests : GameTests
	{
		// oldrunner has records in events 1 and 2 only; in event 2 his 14.500 beats the last of the list.
		const string OldRunnerStats = "wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin oldrunner\ntype PassFieldLogin oldrunner-pass\nclick BtnLogging\nwait 12\nclick BtnStats\nwait 1";


		[Fact]
		public void ThePlayersRecordsShowAndDashesWhereThereIsNone()
		{
			using var game = new TestGame();
			game.Run(OldRunnerStats);
			Assert.Equal("13.500 s", Text("YourRecord1"));
			Assert.Equal("14.500 s", Text("YourRecord2"));
			// Events 3 and 5 hold no record for this account, so the dash placeholder stands in
			// place of a time.
			Assert.Equal("-----", Text("YourRecord3"));
			Assert.Equal("-----", Text("YourRecord5"));
		}

		[Fact]
		public void TheTextListPutsThePlayersRecordInItsPlaceMarkedWithEveryLevelAndSavesIt()
		{
			using var game = new TestGame();
			game.Run(OldRunnerStats + "\nclick btnEvent2\nwait 1");
			Assert.Equal("110 m hurdles", Text("EventTitle"));
			// The player's row keeps its rank of 3 but gains a "# " prefix, and every column ends
			// with a trailing newline.
			Assert.Equal("1\n2\n# 3\n4\n5\n6\n", Text("LBPos"));
			Assert.Equal("Tom Turbo\nBlaze Bo\noldrunner\nRita Rocket\nMax Dash\nSpeedy Sam\n", Text("LBName"));
			Assert.Equal("13.810 s\n14.060 s\n14.500 s\n14.520 s\n14.980 s\n15.410 s\n", Text("LBTime"));
			Assert.Equal("30\n22\n3\n12\n15\n8\n", Text("LBLevel"));
			Assert.Equal("Tom Turbo,Blaze Bo,oldrunner,Rita Rocket,Max Dash,Speedy Sam", Ixrario.PlayerPrefs.GetStringACT("LBEvent2Names"));
		}

		[Fact]
		public void TheRowListRanksEveryRowWithThePlayersOwnInPlaceAndASecondClickScrollsToTheTop()
		{
			using var game = new TestGame();
			game.Run(OldRunnerStats + "\nclick btnEvent2\nwait 1");
			var rows = GameObject.Find("Content").GetComponentsInChildren<playerRecord>();
			// Seven rows come back for six entries, and the seventh row's texts are empty.
			Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "" }, rows.Select(r => r.rankTXT.text));
			Assert.Equal(new[] { "13.810s", "14.060s", "14.500s", "14.520s", "14.980s", "15.410s", "" }, rows.Select(r => r.recordTXT.text));
			Assert.Equal(new[] { "30", "22", "3", "12", "15", "8", "" }, rows.Select(r => r.levelTXT.text));
			Assert.Equal("oldrunner", rows[2].playernameTXT.text);
			Assert.Equal("70", rows[2].trophiesTXT.text);
			// Only the player's own row has a visible background; the row after it has zero alpha.
			Assert.NotEqual(0f, rows[2].backImage.color.a);
			Assert.Equal(0f, rows[3].backImage.color.a);

			var scroll = GameObject.Find("PlayerList").GetComponent<ScrollRect>();
			scroll.verticalNormalizedPosition = 0;
			game.Run("click btnEvent2\nwait 1");
			// A second click on the same event scrolls back to the top (1) and keeps the same row
			// objects.
			Assert.Equal(1, scroll.verticalNormalizedPosition);
			Assert.Equal(rows, GameObject.Find("Content").GetComponentsInChildren<playerRecord>());
		}
	}
}
