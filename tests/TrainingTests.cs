/*
 * Plays the training scene through its menus and checks the countdown, the rope, jump counting,
 * faults, stamina and the back button. Training enters the scene, WaitFor polls the shown text,
 * and JumpOverRope times a jump against the rope's rotation. Tests chain these: wait out the
 * countdown, jump a number of times, then read the shown counters.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class TrainingTests
	{
		/// <summary>Starts the game and goes from the main menu to training.</summary>
		static TestGame Training()
		{
			var game = new TestGame();
			// The 2-second wait comes before the first click; the scene check makes every test
			// start in training, and the caller disposes the returned game.
			game.Run("wait 2\nclick BtnPlay\nclick BtnTraining");
			Assert.Equal("SceneTraining", Engine.ActiveScene);
			return game;
		}

		/// <summary>Plays on until the screen shows the text, for at most a number of seconds; gives what it shows.</summary>
		static string WaitFor(TestGame game, string text, float seconds = 10f)
		{
			string shown = "";
			// Polls in 0.1 s steps and stops as soon as the text appears, so 10 seconds allows at
			// most 100 steps.
			for (float t = 0; t < seconds && !shown.Contains(text); t += 0.1f) shown = game.Run("wait 0.1\nshow");
			// If time runs out, the assert fails and reports the last text shown.
			Assert.Contains(text, shown);
			return shown;
		}

		/// <summary>Taps Jump as the rope comes down to the feet, then lets it pass.</summary>
		static void JumpOverRope(TestGame game)
		{
			var rope = GameObject.Find("rope").transform;
			// Waits in 0.02 s steps, at most 500 of them (10 s), until the rope points down with
			// its x angle strictly between 5 and 18; if that never happens, Jump is clicked
			// anyway.
			for (int i = 0; i < 500 && !(rope.right.y < 0 && rope.eulerAngles.x > 5 && rope.eulerAngles.x < 18); i++) game.Run("wait 0.02");
			// The 0.3 s wait lets the rope leave that window, so the next call cannot fire on the
			// same pass.
			game.Run("click btnJump\nwait 0.3");
		}

		[Fact]
		public void TheCountdownStartsTheRope()
		{
			using var game = Training();
			var rope = GameObject.Find("rope").transform;
			float rest = rope.eulerAngles.x;
			Assert.Contains("countDownText: 3", game.Run("wait 3.1\nshow"));
			Assert.Contains("countDownText: 2", game.Run("wait 1\nshow"));
			Assert.Contains("countDownText: 1", game.Run("wait 1\nshow"));
			// The rope has not turned during the countdown.
			Assert.Equal(rest, rope.eulerAngles.x);
			Assert.Contains("countDownText: Go!", game.Run("wait 1\nshow"));
			game.Run("wait 0.5");
			Assert.NotEqual(rest, rope.eulerAngles.x);
			Assert.True(rope.GetComponent<ropeController>().started);
		}

		[Fact]
		public void JumpsOverTheRopeCountSpeedItUpAndScoreEveryFifth()
		{
			using var game = Training();
			// 6.1 s covers the first 3.1 s plus the three 1-second countdown steps, so the rope is
			// already running.
			game.Run("wait 6.1");
			for (int i = 0; i < 10; i++) JumpOverRope(game);
			string shown = game.Run("show");
			Assert.Contains("jumpsText: 10", shown);
			// Ten jumps show 3 points and no faults.
			Assert.Contains("pointsText: 3", shown);
			Assert.Contains("faultsText: 0", shown);
			Assert.Equal(0.3, GameObject.Find("rope").GetComponent<Animator>().GetFloat("speed"), 3);
		}

		[Fact]
		public void AMissIsAFaultThatResetsTheRunCostsStaminaAndRestartsTheCountdown()
		{
			using var game = Training();
			game.Run("wait 6.1");
			for (int i = 0; i < 5; i++) JumpOverRope(game);
			var rope = GameObject.Find("rope").transform;
			var stamina = GameObject.Find("stamine").GetComponent<Image>();
			float before = stamina.fillAmount;

			// Because no more jumps are made, the rope catches the runner; the fault resets the
			// jump count to 0.
			Assert.Contains("jumpsText: 0", WaitFor(game, "faultsText: 1"));
			Assert.True(stamina.fillAmount < before - 0.05f);
			float stopped = rope.eulerAngles.x;
			game.Run("wait 1");
			// The rope stays still for a second after the fault, before the countdown shows 3
			// again.
			Assert.Equal(stopped, rope.eulerAngles.x);
			Assert.Contains("countDownText: 3", game.Run("wait 1.5\nshow"));

			WaitFor(game, "countDownText: Go!");
			for (int i = 0; i < 5; i++) JumpOverRope(game);
			string shown = game.Run("show");
			Assert.Contains("jumpsText: 5", shown);
			// After the restart, five jumps show 5 jumps and 2 points.
			Assert.Contains("pointsText: 2", shown);
		}

		[Fact]
		public void WhenStaminaRunsOutTheFaceTiresAndTheRopeStops()
		{
			using var game = Training();
			var face = GameObject.Find("Digit").GetComponent<SkinnedMeshRenderer>();
			var rope = GameObject.Find("rope").transform;
			// No jump is made at all; stamina runs out within 150 s, and the text then shows
			// Perfect!
			WaitFor(game, "countDownText: Perfect!", 150f);
			Assert.True(face.GetComponent<digitBlendShapes>().fatigueFaceBS);
			Assert.Equal(24, face.GetBlendShapeWeight(3));
			float stopped = rope.eulerAngles.x;
			Assert.Contains("countDownText: Perfect!", game.Run("wait 10\nshow"));
			// Ten seconds later the text and the rope angle are both unchanged.
			Assert.Equal(stopped, rope.eulerAngles.x);
		}

		[Fact]
		public void BackLoadsTheCharacterScreen()
		{
			using var game = Training();
			game.Run("wait 1\nclick btnBack\nwait 0.1");
			Assert.Equal("Character_Selection", Engine.ActiveScene);
		}
	}
}
