using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The campaign's 110 m hurdles (SceneEvent2Campaign), 400 m (SceneEvent3Campaign) and 400 m hurdles (SceneEvent5Campaign).</summary>
	public class HurdlesTests
	{
		/// <summary>From the main menu, event e against that opponent (the ones before it beaten), the fly-in skipped, to Go!.</summary>
		static void Race(TestGame game, int e, string opp)
		{
			int k = Array.IndexOf(global::Play.MainMenu.Opponents[e - 1], opp) + 1;
			if (k > 1) GameVariables.oppDefeated[4 * e - (4 - k) - 2] = "1";
			game.Run($"click BtnPlay\nclick BtnCampaign\nclick BtnEvent{e}\nclick BtnPreEvent{e}\nclick BtnEvent{e}Opp{k}\nwait 1.8\nclick BtnSkip\nwait 3.5");
		}

		static Transform Runner(string tag) => GameObject.FindGameObjectWithTag(tag).transform;

		/// <summary>The player's hurdles (solid) or the opponent's (triggers), in the order they are run.</summary>
		static Transform[] Hurdles(bool opponent) => UnityEngine.Object.FindObjectsOfType<HurdleController>()
			.Where(h => h.GetComponent<Collider>().isTrigger == opponent).Select(h => h.transform).ToArray();

		/// <summary>Plays frame by frame until done: a Run tap when gap frames have passed since the last, a Jump tap when jump says.</summary>
		static void Play(TestGame game, Func<int> gap, Func<bool> jump, Func<bool> done, int frames = 5000)
		{
			for (int f = 0, last = -99; f < frames && !done(); f++)
			{
				bool tap = f - last >= gap();
				if (tap) last = f;
				game.Run(jump() ? "click BtnJump" : tap ? "click BtnRun" : "wait 0.02");
			}
		}

		/// <summary>Jump when the next hurdle ahead is half a second's run away, except those whose number is skipped.</summary>
		static Func<bool> JumpAt(Transform player, Transform[] hurdles, params int[] skipped)
		{
			int next = 0;
			var body = player.GetComponent<Rigidbody>();
			return () =>
			{
				while (next < hurdles.Length && Vector3.Dot(player.forward, hurdles[next].position - player.position) < 0) next++;
				if (next == hurdles.Length || skipped.Contains(next)) return false;
				Vector3 d = hurdles[next].position - player.position;
				if (new Vector2(d.x, d.z).magnitude > 0.5f * body.velocity.magnitude + 0.6f) return false;
				next++;
				return true;
			};
		}

		static readonly Func<bool> Never = () => false;
		static readonly Func<int> NoTaps = () => int.MaxValue;

		/// <summary>The taps of a player who watches the stamina bar: fast down to 0.4, then resting up to 0.8.</summary>
		static Func<int> Paced(Image bar)
		{
			bool resting = false;
			return () =>
			{
				resting = bar.fillAmount < 0.4f || resting && bar.fillAmount < 0.8f;
				return resting ? 9 : 5;
			};
		}

		static bool Finished => PlayerPrefs.GetFloat("playerScore") < 9999;

		[Fact]
		public void AJumpAtSpeedClearsAHurdleAHitKnocksItOverStopsAndSlowsTheRunnerAndTheOpponentJumpsAndStumbles()
		{
			using var game = CampaignTests.SignedIn();
			Race(game, 2, "thumby");
			Transform player = Runner("Player"), opponent = Runner("Opponent");
			var body = player.GetComponent<Rigidbody>();
			Transform[] hurdles = Hurdles(false), oppHurdles = Hurdles(true);
			// its stumbles come every hurdle while it has some left (3 in this event)
			opponent.GetComponent<OpponentController>().failureRate = 100;
			var knocked = new bool[10];
			float top = 0, oppTop = 0;
			// each runner's jump clip plays out (frames heard), then its run loop again
			var sounds = new[] { player, opponent }.Select(r => r.GetComponent<AudioSource>()).ToArray();
			int[] jumpHeard = new int[2];
			bool[] runAfterJump = new bool[2];
			Action watch = () =>
			{
				for (int i = 0; i < 10; i++) knocked[i] |= oppHurdles[i].GetComponent<Animation>().isPlaying;
				for (int i = 0; i < 2; i++)
				{
					if (sounds[i].clip?.name == "jumpSound") jumpHeard[i]++;
					runAfterJump[i] |= jumpHeard[i] > 0 && sounds[i].clip?.name == "runSound" && sounds[i].isPlaying;
				}
				top = Math.Max(top, player.position.y);
				oppTop = Math.Max(oppTop, opponent.position.y);
			};

			// standing, Jump does nothing
			game.Run("click BtnJump\nwait 0.5");
			Assert.Equal(0f, player.position.y, 2);
			float start = body.velocity.x;
			game.Run("click BtnRun");
			float firstTap = body.velocity.x - start;

			// running, a jump half a second before the first hurdle clears it; the second, not jumped, is hit
			Play(game, () => 4, JumpAt(player, hurdles, 1), () => { watch(); return !hurdles[1].GetComponent<Collider>().enabled; });
			Assert.True(hurdles[0].GetComponent<Collider>().enabled);
			Assert.InRange(top, 0.9f, 1.5f);
			Assert.True(hurdles[1].GetComponent<Animation>().isPlaying);
			Assert.InRange(player.position.x, hurdles[1].position.x - 0.6f, hurdles[1].position.x);
			Assert.Equal(0f, body.velocity.magnitude, 2);
			// braked for 1.5 s, then taps speed it up slower than at the start
			game.Run("wait 0.1\nclick BtnRun\nwait 0.1");
			Assert.Equal(0f, body.velocity.magnitude, 2);
			game.Run("wait 1.4");
			start = body.velocity.x;
			game.Run("click BtnRun");
			Assert.InRange(body.velocity.x - start, 0.01f, firstTap / 3);

			// the opponent jumps all its hurdles and stumbles at the first three
			Play(game, () => 4, JumpAt(player, hurdles), () => { watch(); return Finished; });
			Play(game, NoTaps, Never, () => { watch(); return PlayerPrefs.GetFloat("opponentTime") < 9999; });
			Assert.True(oppHurdles.All(h => !h.GetComponent<Collider>().enabled));
			Assert.InRange(oppTop, 0.9f, 2f);
			Assert.Equal(new[] { true, true, true, false, false, false, false, false, false, false }, knocked);
			Assert.All(jumpHeard, n => Assert.InRange(n, 40, 5000));
			Assert.Equal(new[] { true, true }, runAfterJump);

			// the result, as in the 100 m
			string shown = game.Run("click REPLAY\nwait 6.5\nshow");
			Assert.Contains("PlayerTime: " + PlayerPrefs.GetFloat("playerScore").ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + PlayerPrefs.GetFloat("opponentTime").ToString("##.000"), shown);
		}

		[Fact]
		public void TheRunnerFollowsTheCurveTapsSpendOrRestoreStaminaLowStaminaBrakesAndTheOpponentRunsItsPathToTheLine()
		{
			using var game = CampaignTests.SignedIn();
			Race(game, 3, "thumby");
			Transform player = Runner("Player"), opponent = Runner("Opponent");
			var body = player.GetComponent<Rigidbody>();
			var bar = GameObject.Find("StamineBar").GetComponent<Image>();
			var touches = GameObject.Find("TextSpeed").GetComponent<Text>();

			// the opponent sets off from rest at Go!
			Vector3 from = opponent.position;
			Play(game, () => 4, Never, () => false, 50);
			Assert.InRange((opponent.position - from).magnitude, 0f, 0.5f);

			// six taps a half second: counted in red, the bar empties, and below 0.3 the runner brakes though it taps on
			float fastest = 0, low = 1;
			Play(game, () => 4, Never, () => { fastest = Math.Max(fastest, body.velocity.magnitude); return bar.fillAmount < 0.3f; });
			Assert.Equal("6 touches", touches.text);
			Assert.Equal(Color.red, touches.color);
			Play(game, () => 4, Never, () => { low = Math.Min(low, bar.fillAmount); return false; }, 150);
			Assert.InRange(body.velocity.magnitude, 0f, fastest - 3);

			// two a half second: green, and the bar fills again
			Play(game, () => 12, Never, () => false, 150);
			Assert.Equal("2 touches", touches.text);
			Assert.Equal(Color.green, touches.color);
			Assert.True(bar.fillAmount > low + 0.1f);

			// round the first bend, down the back straight, round the second bend within the outer wall, to the line
			float north = 0, west = 999;
			Play(game, () => 7, Never, () =>
			{
				north = Math.Max(north, player.position.z);
				west = Math.Min(west, player.position.x);
				return Finished;
			});
			Assert.InRange(north, 58f, 62f);
			Assert.InRange(west, -14f, -10f);
			Assert.InRange(player.position.z, -3f, 0f);

			// the opponent runs its path over the line
			Play(game, NoTaps, Never, () => PlayerPrefs.GetFloat("opponentTime") < 9999);
			string shown = game.Run("wait 1\nclick REPLAY\nwait 6.5\nshow");
			Assert.InRange(opponent.position.x, 97f, 104f);
			Assert.Contains("PlayerTime: " + PlayerPrefs.GetFloat("playerScore").ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + PlayerPrefs.GetFloat("opponentTime").ToString("##.000"), shown);
		}

		[Fact]
		public void OnTheHurdlesLapJumpsClearTheBendsHurdlesAHitStopsTheRunnerAndRefillsItsStaminaTheOpponentJumpsOnItsPathAndWithoutAJumpEachHurdleIsMet()
		{
			using var game = CampaignTests.SignedIn();
			Race(game, 5, "thumby");
			Transform player = Runner("Player"), opponent = Runner("Opponent");
			var body = player.GetComponent<Rigidbody>();
			var bar = GameObject.Find("StamineBar").GetComponent<Image>();
			Transform[] hurdles = Hurdles(false), oppHurdles = Hurdles(true);
			Assert.Contains("BtnJumpText: Jump", game.Run("show"));
			Assert.Equal(new Vector2(0, -40), GameObject.Find("StamineGUI").GetComponent<RectTransform>().anchoredPosition);

			// the two hurdles of the first bend cleared, the third hit
			float top = 0, oppTop = 0;
			Action watch = () =>
			{
				top = Math.Max(top, player.position.y);
				oppTop = Math.Max(oppTop, opponent.position.y);
			};
			Play(game, Paced(bar), JumpAt(player, hurdles, 2), () => { watch(); return !hurdles[2].GetComponent<Collider>().enabled; });
			Assert.True(hurdles[0].GetComponent<Collider>().enabled && hurdles[1].GetComponent<Collider>().enabled);
			Assert.InRange(top, 0.77f, 1.5f);
			Assert.True(hurdles[2].GetComponent<Animation>().isPlaying);
			Assert.Equal(0f, body.velocity.magnitude, 2);
			Assert.False(opponent.GetComponentInChildren<thumbyBlendShapes>().tiredFaceBS);
			// after the fall the stamina is full again
			Play(game, () => 12, Never, () => { watch(); return false; }, 100);
			Assert.Equal(1f, bar.fillAmount, 2);

			// the opponent jumps its path's hurdles; both run to the line
			Play(game, Paced(bar), JumpAt(player, hurdles), () => { watch(); return Finished && PlayerPrefs.GetFloat("opponentTime") < 9999; });
			Assert.True(oppHurdles.All(h => !h.GetComponent<Collider>().enabled));
			Assert.InRange(oppTop, 1f, 3f);
			string shown = game.Run("wait 1\nclick REPLAY\nwait 6.5\nshow");
			Assert.Contains("PlayerTime: " + PlayerPrefs.GetFloat("playerScore").ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + PlayerPrefs.GetFloat("opponentTime").ToString("##.000"), shown);

			// the race again without a jump: each of the ten hurdles stands on the runner's line and is met
			game.Run("click BtnHome\nwait 0.1");
			Race(game, 5, "thumby");
			hurdles = Hurdles(false);
			Play(game, Paced(GameObject.Find("StamineBar").GetComponent<Image>()), Never, () => Finished);
			Assert.True(hurdles.All(h => !h.GetComponent<Collider>().enabled));
		}

		[Fact]
		public void TheLineIsReplayedAndEachEventsPodiumLeadsToTheNextOneUpToTheSwimming()
		{
			using var game = CampaignTests.SignedIn();
			// the 110 m hurdles against yubi, the last: the runners' finish is replayed before the result
			Race(game, 2, "yubi");
			Play(game, () => 4, JumpAt(Runner("Player"), Hurdles(false)), () => PlayerPrefs.GetFloat("opponentTime") < 9999);
			Assert.True(PlayerPrefs.GetFloat("playerScore") < PlayerPrefs.GetFloat("opponentTime"));
			string shown = game.Run("wait 1\nshow");
			Assert.Contains("label: REPLAY >>", shown);
			Assert.DoesNotContain("PlayerTime", shown);
			shown = game.Run("wait 25\nshow");
			Assert.DoesNotContain("REPLAY >>", shown);
			Assert.Contains("PlayerTime: ", shown);
			Assert.Contains("MedalsText: Gold medal!", game.Run("click BtnNext\nshow"));
			Assert.Contains("scene: SceneEvent3Campaign", game.Run("click BtnNextEvent\nwait 0.1\nshow"));
			Assert.Equal("thumby", Runner("Opponent").name);

			// the 400 m and the 400 m hurdles against pinky, the last
			foreach (int e in new[] { 3, 5 })
			{
				game.Run("click BtnHome\nwait 0.1");
				Race(game, e, "pinky");
				var bar = GameObject.Find("StamineBar").GetComponent<Image>();
				Play(game, Paced(bar), JumpAt(Runner("Player"), Hurdles(false)), () => Finished);
				Assert.Contains("BtnNextText", game.Run("click REPLAY\nwait 6.5\nshow"));
				Assert.Contains("MedalsText: Gold medal!", game.Run("click BtnNext\nshow"));
				shown = game.Run("click BtnNextEvent\nwait 0.1\nshow");
				if (e == 3) Assert.Contains("scene: SceneEvent5Campaign", shown);
			}
			// then the swimming, against toe
			Assert.Contains("scene: SceneEvent4Campaign", shown);
			Assert.Equal("toe", Ixrario.PlayerPrefs.GetStringACT("currentOpponent"));
			Assert.Equal(1, Ixrario.PlayerPrefs.GetIntACT("currOppID"));
		}
	}
}
