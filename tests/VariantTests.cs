/*
 * Runs the single-player runner variant in its 110 and 400 scenes and checks false starts,
 * hurdles, stamina, results, replay and the opponent sequence. Run taps forward and times jumps
 * from a list of hurdle numbers; Knocked reads a hurdle's animator flag. Results are read both
 * from the shown text and from PlayerPrefs, and the last test starts from a signed-in game taken
 * from CampaignTests.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The single-player runner variant (PlayerController1 with GUIManager1 and the networked GameManager), in its scenes.</summary>
	public class VariantTests
	{
		/// <summary>Taps Run every frame up to x, pressing Jump 2.5 before each hurdle in the list.</summary>
		static void Run(TestGame game, float to, params int[] jumps)
		{
			var runner = GameObject.FindGameObjectWithTag("Player").transform;
			int next = 0;
			// Iterations are capped at 3000, so a runner that stalls cannot hang the test.
			for (int i = 0; i < 3000 && runner.position.x < to; i++)
			{
				// Hurdle n sits at 13.72 + 9.14·(n−1); for hurdle 3 the jump fires once x passes
				// 13.72 + 18.28 − 2.5 = 29.5, and each listed hurdle is used once.
				bool jump = next < jumps.Length && runner.position.x > 13.72f + 9.14f * (jumps[next] - 1) - 2.5f;
				// A jump click has no wait, so that frame's time passes with the next Run tap.
				game.Run(jump ? "click BtnJump" : "click BtnRun\nwait 0.02");
				if (jump) next++;
			}
		}

		static bool Knocked(int hurdle) => GameObject.Find("hurdle" + hurdle).GetComponent<Animator>().GetBool("doAnim");

		[Fact]
		public void AFalseStartIsAFaultTheRunnerJumpsTheHurdlesFinishesAndSeesTheTimesThenGoesHome()
		{
			using var game = new TestGame(scene: "SceneRunner110");
			var opponent = GameObject.FindGameObjectWithTag("Opponent").transform;
			Assert.Contains("CountdownTXT: 3", game.Run("wait 6.2\nshow"));
			// Tapping Run during the countdown shows Fault! and leaves the opponent at 0.
			Assert.Contains("CountdownTXT: Fault!", game.Run("click BtnRun\nwait 1\nshow"));
			Assert.Equal(0f, opponent.position.x);
			Assert.Contains("CountdownTXT: Go!", game.Run("wait 4.1\nshow"));

			// Hurdle 4 is left out of the list, so only it should be knocked.
			Run(game, 112f, 1, 2, 3, 5, 6, 7, 8, 9, 10);
			Assert.InRange(opponent.position.x, 90f, 110f);
			Assert.True(Knocked(4));
			Assert.False(Knocked(1) || Knocked(5) || Knocked(10));
			Assert.Contains("BtnSkipReplayText", game.Run("wait 4\nshow"));
			string shown = game.Run("click BtnSkipReplay\nwait 2\nshow");
			Assert.DoesNotContain("REPLAY >>", shown);
			// The shown player time must match the stored score formatted with "##.000", and the
			// opponent must be slower.
			float player = PlayerPrefs.GetFloat("playerScore"), opp = PlayerPrefs.GetFloat("opponentTime");
			Assert.InRange(player, 10f, 20f);
			Assert.Contains("PlayerTime: " + player.ToString("##.000"), shown);
			Assert.Contains("OpponentName: THUMBY TIME:", shown);
			Assert.DoesNotContain("TouchesTotal: 0", shown);
			Assert.True(opp > player);
			Assert.Contains("BtnNextText", shown);
			Assert.Contains("scene: SceneMainMenu_07", game.Run("click BtnHomeResult\nwait 0.1\nshow"));
		}

		[Fact]
		public void FastRunningOver400DrainsTheStaminaAndBelowSixTenthsTapsNoLongerSpeedTheRunnerUpTillItHasSlowedDown()
		{
			using var game = new TestGame(scene: "SceneRunner400");
			game.Run("wait 9.6");
			var bar = GameObject.Find("StamineBar").GetComponent<Image>();
			var runner = GameObject.FindGameObjectWithTag("Player");
			// No jumps are listed, so every frame taps Run up to x = 150.
			Run(game, 150f);
			Assert.InRange(bar.fillAmount, 0.3f, 0.8f);
			Assert.False(GameObject.Find("StamineText").GetComponent<Animator>().enabled);
			float slowest = 99f;
			// Keeps tapping up to x = 250 and records the lowest x speed; dropping below 2 shows
			// that taps stopped speeding the runner up.
			for (int i = 0; i < 3000 && runner.transform.position.x < 250f; i++)
			{
				game.Run("click BtnRun\nwait 0.02");
				slowest = Mathf.Min(slowest, runner.GetComponent<Rigidbody>().velocity.x);
			}
			Assert.True(slowest < 2f);
			Assert.False(GameObject.Find("StamineText").GetComponent<Animator>().enabled);
		}

		[Fact]
		public void Over400TheResultWaitsForTheOpponentsTimeAndNextPastTheLastOpponentGoesHome()
		{
			using var game = new TestGame(scene: "SceneRunner400");
			game.Run("wait 9.6");
			var runner = GameObject.FindGameObjectWithTag("Player");
			// Spares the stamina: taps only below 7.5.
			for (int i = 0; i < 6000 && runner.transform.position.x < 401f; i++)
				game.Run(runner.GetComponent<Rigidbody>().velocity.x < 7.5f ? "click BtnRun\nwait 0.02" : "wait 0.02");
			// Six seconds after the finish the opponent's time is not shown yet; eight seconds
			// later it is.
			Assert.DoesNotContain("OpponentTime", game.Run("wait 6\nshow"));
			string shown = game.Run("wait 8\nshow");
			float opp = PlayerPrefs.GetFloat("opponentTime");
			Assert.InRange(opp, PlayerPrefs.GetFloat("playerScore"), 90f);
			Assert.Contains("OpponentTime: " + opp.ToString("##.000"), shown);
			Assert.Contains("scene: SceneMainMenu_07", game.Run("click BtnNext\nwait 0.1\nshow"));
			// Next past the last opponent returns home with currOppID set back to 0.
			Assert.Equal(0, Ixrario.PlayerPrefs.GetIntACT("currOppID"));
		}

		[Fact]
		public void AfterTheWholeReplayTheOpponentStandsWhereItWasAndNextTakesTheNextOpponentOfTheSequence()
		{
			using var game = CampaignTests.SignedIn();
			game.Host.Start("SceneRunner110");
			var opponent = GameObject.FindGameObjectWithTag("Opponent").transform;
			game.Run("wait 9.6");
			Run(game, 112f, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
			// The 20-second wait lets the whole replay run without a skip.
			game.Run("wait 20");
			Assert.DoesNotContain("REPLAY >>", game.Run("wait 0.1"));
			Assert.InRange(opponent.position.x, 110f, 120f);
			Assert.Equal(0f, opponent.position.y, 1);
			// Next loads the same scene for the next opponent, currOppID becomes 1 and no error is
			// logged.
			Assert.Contains("scene: SceneRunner110", game.Run("click BtnNext\nwait 0.1\nshow"));
			Assert.DoesNotContain("[error]", game.Output.ToString());
			Assert.Equal(1, Ixrario.PlayerPrefs.GetIntACT("currOppID"));
		}
	}
}
