/*
 * Plays the 100 m freestyle campaign race against AI swimmers through scripted taps, drags and
 * waits. A signed-in player from CampaignTests is brought to an opponent. ToGo waits out the
 * fly-in and countdown, Dive enters the water, and strokes drag the two stroke buttons down in
 * turn. SwimUntil and WaitForTheCircle poll the game in small steps with bounded loops, so a
 * broken race ends in a failed assert rather than a hang.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Tests
{
	/// <summary>The 100 m freestyle campaign race (SceneEvent4Campaign) against the AI swimmers.</summary>
	public class SwimmingTests
	{
		/// <summary>From the main menu to the event's first opponent, toe (PanelManager.callScene("Event4Campaign,toe")).</summary>
		const string ToRace = "click BtnPlay\nclick BtnCampaign\nclick BtnEvent4\nclick BtnPreEvent4\nclick BtnEvent4Opp1\nwait 0.6\n";

		/// <summary>A signed-in player against toe.</summary>
		static TestGame Race()
		{
			var game = CampaignTests.SignedIn();
			game.Run(ToRace);
			return game;
		}

		/// <summary>The camera's fly-in and the countdown to Go!, the dive, and the swimmer ready to stroke.</summary>
		const string ToGo = "wait 8.2\n";
		const string Dive = "click BtnDive\nwait 2.6\n";

		/// <summary>Strokes, the two buttons dragged down in turn, a gap apart.</summary>
		static string Strokes(int count, float gap) =>
			string.Concat(Enumerable.Range(0, count).Select(i => "drag BtnStroke" + (1 + i % 2) + " 0 -200\nwait " + gap + "\n"));

		static Transform Swimmer(string tag) => GameObject.FindGameObjectWithTag(tag).transform;

		/// <summary>Swims on, breathing every twelve strokes, until done.</summary>
		static void SwimUntil(TestGame game, System.Func<bool> done, float gap = 0.1f)
		{
			// Each pass swims two strokes, and every sixth pass adds a breath, which makes one
			// breath per twelve strokes. There are at most 119 passes, after which done must hold.
			for (int i = 1; i < 120 && !done(); i++) game.Run(Strokes(2, gap) + (i % 6 == 0 ? "click BtnBreath" : ""));
			Assert.True(done());
		}

		/// <summary>At the wall the push-off panel shows.</summary>
		static void SwimToTheWall(TestGame game) => SwimUntil(game, () => GameObject.Find("PanelSpin") != null);

		/// <summary>Waits, as the player watches the push-off circle empty, until its fill is down to that much.</summary>
		static void WaitForTheCircle(TestGame game, int fill)
		{
			var circle = GameObject.Find("SpinCircle").GetComponent<UICircle>();
			// Waits in 0.02 s steps, at most 200 of them (4 s), while the fill is above the target
			// percent.
			for (int i = 0; i < 200 && circle.fillPercent > fill; i++) game.Run("wait 0.02");
		}

		[Fact]
		public void DivingBeforeGoIsAFalseStartAndAfterGoTheSwimmerDivesIntoTheWater()
		{
			using var game = Race();
			Assert.Contains("CountdownTXT: 3", game.Run("wait 5.5\nshow"));
			// Diving at countdown 3 shows Fault! and leaves the swimmer on the block at (0, 2, 0);
			// a second later the countdown restarts at 3.
			Assert.Contains("CountdownTXT: Fault!", game.Run("click BtnDive\nwait 0.6\nshow"));
			Assert.Equal(new Vector3(0, 2, 0), Swimmer("Player").position);
			Assert.Contains("CountdownTXT: 3", game.Run("wait 1\nshow"));

			Assert.Contains("CountdownTXT: Go!", game.Run("wait 3\nshow"));
			string shown = game.Run(Dive + "show");
			var player = Swimmer("Player");
			Assert.InRange(player.position.x, 10f, 12f);
			// After the dive the swimmer is 10 to 12 m along at height 0.5, and the dive button
			// gives way to the breath and stroke buttons.
			Assert.Equal(0.5f, player.position.y, 1);
			Assert.DoesNotContain("BtnDiveText", shown);
			Assert.Contains("BtnBreathText", shown);
			Assert.NotNull(GameObject.Find("BtnStroke1"));
		}

		[Fact]
		public void WhileThePlayerStrokesTheRaceClockKeepsToTheGame()
		{
			using var game = CampaignTests.SignedIn(paced: true);
			game.Run(ToRace + ToGo + Dive);
			float from = Time.time, raced = PlayerPrefs.GetFloat("eventTime");
			game.Run(Strokes(20, 0.1f));
			// In paced mode the race clock must advance at least as far as real time did, less 0.1
			// s of slack.
			Assert.True(PlayerPrefs.GetFloat("eventTime") - raced > Time.time - from - 0.1f);
		}

		[Fact]
		public void DraggedStrokesSpeedTheSwimmerABreathRefillsTheAirAndIdleOrOutOfAirItFloatsAndOutOfAirCoughs()
		{
			using var game = Race();
			game.Run(ToGo + Dive);
			var body = Swimmer("Player").GetComponent<Rigidbody>();
			float before = body.velocity.x;
			game.Run(Strokes(10, 0.1f));
			Assert.True(body.velocity.x > before + 1f);
			var hud = GameObject.Find("GUI_Player").GetComponent<GUIPlayerSwimming>();
			// Ten strokes set the arrow's fill to 0.9 and use up air, leaving the bar at 4 or
			// below; one breath brings it back to about 5.
			Assert.Equal(0.9f, hud.coloredArrow2.GetComponent<Image>().fillAmount, 3);
			Assert.InRange(hud.airBar.value, 0f, 4f);
			game.Run("click BtnBreath\nwait 0.6");
			Assert.InRange(hud.airBar.value, 4.8f, 5f);

			var animator = body.GetComponent<Animator>();
			var audio = body.GetComponent<AudioSource>();
			game.Run("wait 2.1");
			// After 2.1 s without strokes the swimmer floats and stops, but does not cough because
			// air remains.
			Assert.True(animator.GetBool("flotar"));
			Assert.Equal(Vector3.zero, body.velocity);
			Assert.NotEqual("cough", audio.clip.name);

			game.Run("wait 1.5\n" + Strokes(2, 0.15f));
			// Stroking on without breathing runs the air out; the swimmer then floats and plays
			// the cough clip, somewhere between 15 and 26 m.
			for (int i = 0; i < 40 && !animator.GetBool("flotar"); i++) game.Run(Strokes(2, 0.15f));
			Assert.InRange(Swimmer("Player").position.x, 15f, 26f);
			Assert.Equal("cough", audio.clip.name);
			Assert.True(audio.isPlaying);
		}

		[Fact]
		public void ThePushOffTappedInTheWindowIsPerfectTappedEarlyIsEarlyThenOopsAndTheSwimmerTurnsBack()
		{
			using var game = Race();
			game.Run(ToGo + Dive);
			SwimToTheWall(game);
			// A tap with the circle at 10% or less counts as Perfect; the swimmer then faces 270
			// degrees and swims toward smaller x.
			WaitForTheCircle(game, 10);
			Assert.Contains("MsgText: Perfect!", game.Run("click BtnSpin\nshow"));
			game.Run("wait 1");
			var player = Swimmer("Player");
			Assert.Equal(270f, player.eulerAngles.y, 1);
			Assert.True(player.GetComponent<Rigidbody>().velocity.x < -1f);
			float x = player.position.x;
			game.Run(Strokes(10, 0.1f));
			Assert.True(player.position.x < x - 2f);

			game.Run("click BtnHome\nwait 0.1\n" + ToRace + ToGo + Dive);
			SwimToTheWall(game);
			// A tap at 60% is Early and is followed by oops; the swimmer nearly stops before
			// turning.
			WaitForTheCircle(game, 60);
			Assert.Contains("MsgText: Early!", game.Run("click BtnSpin\nshow"));
			Assert.Contains("MsgText: oops!", game.Run("wait 1.6\nshow"));
			player = Swimmer("Player");
			Assert.InRange(player.GetComponent<Rigidbody>().velocity.x, -0.2f, 0f);
			game.Run("wait 1");
			Assert.Equal(270f, player.eulerAngles.y, 1);
		}

		[Fact]
		public void TheOpponentDivesSwimsTurnsAndFinishesAndAWinShowsBothTimesThePrizeAndTheFaces()
		{
			using var game = Race();
			game.Run(ToGo + "wait 1.6");
			var opponent = Swimmer("Opponent");
			// 1.6 s after Go the opponent has already dived to between 9.5 and 11 m at water
			// level.
			Assert.InRange(opponent.position.x, 9.5f, 11f);
			Assert.Equal(0f, opponent.position.y, 1);

			game.Run(Dive);
			SwimToTheWall(game);
			WaitForTheCircle(game, 10);
			game.Run("click BtnSpin\nwait 2.5");
			Assert.True(opponent.position.x < 26f);
			Assert.Equal(270f, opponent.eulerAngles.y, 1);
			SwimUntil(game, () => PlayerPrefs.GetFloat("playerScore") != 9999f);
			// Waits up to 10 s for the opponent to finish; its face then shows tired.
			for (int i = 0; i < 500 && PlayerPrefs.GetFloat("opponentTime") == 9999f; i++) game.Run("wait 0.02");
			var oppFace = opponent.GetComponentInChildren<toeBlendShapes>();
			Assert.True(oppFace.tiredFaceBS);

			string shown = game.Run("wait 6\nshow");
			float playerTime = PlayerPrefs.GetFloat("playerScore"), opponentTime = PlayerPrefs.GetFloat("opponentTime");
			Assert.True(playerTime < opponentTime);
			Assert.Contains("PlayerTime: " + playerTime.ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + opponentTime.ToString("##.000"), shown);
			Assert.Contains("OpponentName: TOE", shown);
			Assert.Contains("MsgTrophy: +", shown);
			Assert.NotNull(GameObject.Find("Fireworks"));
			Assert.True(Swimmer("Player").GetComponentInChildren<digitBlendShapes>().happyFaceBS);
			Assert.True(oppFace.sadFaceBS);
		}

		[Fact]
		public void ASwimmerWellBeatenByYubiStillReachesTheLineAndTheResultShows()
		{
			using var game = CampaignTests.SignedIn();
			GameVariables.oppDefeated[13] = "1";
			game.Run(ToRace.Replace("Opp1", "Opp3") + ToGo + Dive);
			SwimToTheWall(game);
			WaitForTheCircle(game, 10);
			game.Run("click BtnSpin");
			// Strokes 0.3 s apart are slow enough for the opponent to finish first, and the
			// player's time is still recorded.
			SwimUntil(game, () => PlayerPrefs.GetFloat("playerScore") != 9999f, 0.3f);
			Assert.True(PlayerPrefs.GetFloat("opponentTime") < PlayerPrefs.GetFloat("playerScore"));
			string shown = game.Run("wait 6\nshow");
			Assert.Contains("OpponentName: YUBI", shown);
			Assert.Contains("PlayerTime: ", shown);
		}
	}
}
