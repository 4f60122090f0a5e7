/*
 * Tests of the high jump. Jump runs the approach and take-off and returns the result panel. Mark
 * and Shown read the colour and visibility of one attempt mark. The take-off point decides the
 * outcome: 21.75 clears the bar, 24 knocks it, and 20.3 lands short. Heights rise by 0.10 from
 * 1.00, so the fifth and top height is 1.40.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The high jump: a height chosen in the main menu's heights, then jumped in SceneEvent-05-(High Jump).</summary>
	public class HighJumpTests
	{
		/// <summary>Skips the fly-in, runs up tapping and presses Jump once past x; gives what the result panel shows.</summary>
		internal static string Jump(TestGame game, float x)
		{
			// The first wait lets the skip button appear. The second lets the run-up start.
			game.Run("wait 1.2\nclick BtnSkip\nwait 1");
			var runner = GameObject.FindGameObjectWithTag("Player").transform;
			// The cap of 300 taps ends the loop if the runner never reaches x, instead of looping
			// forever.
			for (int i = 0; i < 300 && runner.position.x < x; i++) game.Run("click BtnRun\nwait 0.04");
			// Nine seconds is enough for the jump to end and the result panel to show.
			return game.Run("click BtnJump\nwait 9\nshow");
		}

		static Color Mark(int i) => GameObject.Find("Mark" + i).GetComponent<Image>().color;
		static bool Shown(int i) => GameObject.Find("Mark" + i).GetComponent<Image>().enabled;

		[Fact]
		public void AClearedHeightOpensTheNextAKnockedBarIsAFaultAndTheThirdFaultRetriesTheHeight()
		{
			using var game = CampaignTests.SignedIn();
			// The last height clicked wins, so 1.00 is chosen and not the second height.
			game.Run("click BtnPlay\nclick BtnHighJump\nclick BtnHeight2\nclick BtnHeight1\nwait 0.1");
			Assert.Contains("HeightTXT: 1.00", game.Run("show"));
			Assert.Equal(1f, GameObject.Find("horizontalBar").transform.position.y);

			string shown = Jump(game, 21.75f);
			Assert.Contains("HeightResult: 1.00", shown);
			Assert.Contains("BtnNextHeightText: Next Height", shown);
			Assert.True(Shown(1) && !Shown(2) && Mark(1) == Color.green);
			// heightsState holds one entry per height, five in all.
			Assert.Equal("g,r,b,b,b", PlayerPrefs.GetString("heightsState"));

			shown = game.Run("click BtnNextHeight\nwait 0.1\nshow");
			Assert.Contains("HeightTXT: 1.10", shown);
			Assert.Contains("AttemptTXT: Attempt: 1", shown);
			for (int attempt = 1; attempt <= 3; attempt++)
			{
				shown = Jump(game, 24f);
				Assert.Contains(attempt < 3 ? "BtnNextHeightText: Next Attempt" : "BtnNextHeightText: Retry Height", shown);
				Assert.True(Shown(attempt) && Mark(attempt) == Color.red);
				// The attempt counter goes 1→2, 2→3 and, after the third fault, 3→1, because the
				// height is retried.
				Assert.Contains("AttemptTXT: Attempt: " + (attempt % 3 + 1), game.Run("click BtnNextHeight\nwait 0.1\nshow"));
			}
			Assert.Contains("HeightTXT: 1.10", game.Run("show"));
			// Three faults leave the saved heights unchanged.
			Assert.Equal("g,r,b,b,b", PlayerPrefs.GetString("heightsState"));
		}

		[Fact]
		public void ClearingTheTopHeightSavesTheClearAndStaysAtTheTop()
		{
			using var game = CampaignTests.SignedIn();
			game.Run("click BtnPlay\nclick BtnHighJump\nclick BtnHeight1");
			for (int h = 0; h < 5; h++)
			{
				Assert.Contains("BtnNextHeightText: Next Height", Jump(game, 21.75f));
				game.Run("click BtnNextHeight");
			}
			// Pressing next at the top height logs no error.
			Assert.DoesNotContain("[error]", game.Output.ToString());
			Assert.Equal("g,g,g,g,g", PlayerPrefs.GetString("heightsState"));
			Assert.Contains("HeightTXT: 1.40", game.Run("wait 0.1\nshow"));
		}

		[Fact]
		public void ATakeOffAtTheStartOfTheZoneLandsShortOnTheRunwayAndEndsTheAttemptAsALoss()
		{
			using var game = CampaignTests.SignedIn();
			game.Run("click BtnPlay\nclick BtnHighJump\nclick BtnHeight1");
			Assert.Contains("BtnNextHeightText: Next Attempt", Jump(game, 20.3f));
			// A take-off too early lands before x 28 and counts as a failed attempt.
			Assert.True(GameObject.FindGameObjectWithTag("Player").transform.position.x < 28f);
			Assert.True(Shown(1) && Mark(1) == Color.red);
		}
	}
}
