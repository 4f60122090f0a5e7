/*
 * Plays the 100 m campaign race through scripted command lines. SignedIn and Guest prepare a
 * player, and Race walks the main menu's campaign buttons to one opponent. ToGo skips the camera
 * fly-in and waits out the countdown, while Win taps past the line and skips the replay. The
 * asserts read runner positions and velocities, the race's GameManagerCampaign stopwatch,
 * PlayerPrefs, the server account and the reloaded guest save. Together they cover countdown,
 * faults, speed, results, prizes, progression, sound, pause, sharing and the 99 s limit.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The 100 m campaign race (SceneEvent1Campaign) against the AI opponents.</summary>
	public class CampaignTests
	{
		/// <summary>A player signed up through the main menu's account canvas.</summary>
		internal static TestGame SignedIn(bool paced = false)
		{
			var game = new TestGame(paced: paced);
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnToCreate\ntype UserField runner1\ntype EmailField runner1@example.com\ntype PassField secret123\nclick BtnCreate\nwait 5");
			return game;
		}

		/// <summary>A guest, through the menu's guest entry.</summary>
		static TestGame Guest()
		{
			var game = new TestGame();
			game.Run(GuestTests.PlayAsGuest);
			return game;
		}

		/// <summary>The main menu's event 1 button for that opponent (PanelManager.callScene("Event1Campaign,opp")), from the main menu.</summary>
		static void Race(TestGame game, string opp)
		{
			// The button number is the opponent's 1-based place in the first event's opponent
			// list: index 0 gives BtnEvent1Opp1, while a name not in the list gives index -1 and
			// so BtnEvent1Opp0.
			int button = System.Array.IndexOf(Play.MainMenu.Opponents[0], opp) + 1;
			game.Run("click BtnPlay\nclick BtnCampaign\nclick BtnEvent1\nclick BtnPreEvent1\nclick BtnEvent1Opp" + button + "\nwait 0.6");
		}

		/// <summary>Skips the camera's fly-in and waits for Go!.</summary>
		const string ToGo = "wait 1.2\nclick BtnSkip\nwait 3.5\n";
		/// <summary>Fast taps until past the line, the replay skipped, then the result panel and the prize messages.</summary>
		static readonly string Win = Taps(200, 0.04f) + "click REPLAY\nwait 6.5\n";

		/// <summary>
		/// Each tap is a BtnRun click followed by a wait of gap seconds, so Taps(200, 0.04f) is 8 s
		/// of tapping at 25 taps a second and Taps(60, 0.02f) is 1.2 s at 50.
		/// </summary>
		static string Taps(int count, float gap) => string.Concat(Enumerable.Repeat("click BtnRun\nwait " + gap + "\n", count));

		static Transform Runner(string tag) => GameObject.FindGameObjectWithTag(tag).transform;

		[Fact]
		public void CameraFliesInThenCountsDownThreeTwoOneGoAndSkipCutsTheFlyIn()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			var camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
			game.Run("wait 0.6");
			// 1.2 s after the race button the camera is still at its starting x of 60; 1.8 s later
			// it is partway in, between 10 and 50, and no countdown shows yet.
			Assert.Equal(60f, camera.position.x, 2);
			game.Run("wait 1.8");
			Assert.InRange(camera.position.x, 10f, 50f);
			Assert.DoesNotContain("CountdownTXT", game.Run("show"));
			Assert.Contains("CountdownTXT: 3", game.Run("wait 5\nshow"));
			Assert.Contains("CountdownTXT: 2", game.Run("wait 1\nshow"));
			Assert.Contains("CountdownTXT: 1", game.Run("wait 1\nshow"));
			Assert.Contains("CountdownTXT: Go!", game.Run("wait 0.8\nshow"));

			game.Run("click BtnHome\nwait 0.1");
			Race(game, "thumby");
			camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
			// Skipping 1.2 s in puts the camera straight at its end x of 4.33, and the countdown
			// reads 3 within 0.5 s.
			game.Run("wait 1.2\nclick BtnSkip");
			Assert.Equal(4.33f, camera.position.x, 2);
			Assert.Contains("CountdownTXT: 3", game.Run("wait 0.5\nshow"));
		}

		[Fact]
		public void ATapBeforeGoIsAFaultAndTheCountdownStartsAgain()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			// 1.5 s after the skip the countdown reads 2; a tap then shows Fault!, the game state
			// goes back to init and the count restarts from 3 until Go!.
			game.Run("wait 1.2\nclick BtnSkip\nwait 1.5");
			Assert.Contains("CountdownTXT: 2", game.Run("show"));
			Assert.Contains("CountdownTXT: Fault!", game.Run("click BtnRun\nwait 1\nshow"));
			Assert.Contains("CountdownTXT: 3", game.Run("wait 1\nshow"));
			Assert.Equal("init", PlayerPrefs.GetString("gameState"));
			Assert.Contains("CountdownTXT: Go!", game.Run("wait 3\nshow"));
		}

		[Fact]
		public void TapsSpeedTheRunnerUpToItsCapItSlowsWithoutThemAndBothRunnersCrossTheLine()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			// 60 taps 0.02 s apart push the runner to its cap of about 9 m/s, and 3 s without taps
			// bring it under 4 m/s; the opponent meanwhile covers 7 to 8 m per second.
			game.Run(ToGo + Taps(60, 0.02f));
			var player = Runner("Player").GetComponent<Rigidbody>();
			Assert.InRange(player.velocity.x, 8.5f, 9.5f);
			game.Run("wait 3");
			Assert.InRange(player.velocity.x, 0f, 4f);
			var opponent = Runner("Opponent");
			float x = opponent.position.x;
			game.Run("wait 1");
			Assert.InRange(opponent.position.x - x, 7f, 8f);

			string shown = game.Run(Win + "show");
			float playerTime = PlayerPrefs.GetFloat("playerScore"), opponentTime = PlayerPrefs.GetFloat("opponentTime");
			// Both finish times must lie between 0 and 99 s and show with three decimals (##.000),
			// and both runners must end past x = 100.
			Assert.True(playerTime > 0 && playerTime < 99 && opponentTime > 0 && opponentTime < 99);
			Assert.Contains("PlayerTime: " + playerTime.ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + opponentTime.ToString("##.000"), shown);
			Assert.True(Runner("Player").position.x > 100 && opponent.position.x > 100);
		}

		[Fact]
		public void TheResultShowsAfterTheReplayWithTimesNamesPictureTapsAndNoNextOnALoss()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			string shown = game.Run(ToGo + Taps(20, 0.98f) + "wait 0.5\nshow");
			// Split yields one more piece than there are "no active button BtnRun" lines, so this
			// counts only the clicks made while the button was active: 3 such lines give 4 pieces
			// and 20 - 4 + 1 = 17 taps.
			int taps = 20 - shown.Split("no active button BtnRun").Length + 1;
			Assert.Contains("label: REPLAY >>", shown);
			Assert.DoesNotContain("PlayerTime", shown);
			// Twenty slow taps lose the race; after the replay the result lists names, times, the
			// tap count and the opponent's picture, with Retry but no Next and no fireworks.
			shown = game.Run("wait 20\nshow");
			Assert.DoesNotContain("REPLAY >>", shown);
			Assert.Contains("PlayerName: DIGIT", shown);
			Assert.Contains("OpponentName: THUMBY", shown);
			Assert.Contains("PlayerTime: ", shown);
			Assert.Contains("TouchesTotal: " + taps, shown);
			Assert.Equal("thumbyImg", GameObject.Find("OpponentPicture").GetComponent<Image>().sprite.name);
			Assert.True(PlayerPrefs.GetFloat("playerScore") > PlayerPrefs.GetFloat("opponentTime"));
			Assert.DoesNotContain("BtnNextText", shown);
			Assert.Null(GameObject.Find("Fireworks"));
			Assert.Contains("BtnRetryText", shown);
		}
	

		[Fact]
		public void AFirstWinSavesTrophiesCoinsAndRecordOnTheServerAndASecondWinGivesNoPrize()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			string shown = game.Run(ToGo + Win + "show");
			// A first win over an opponent adds 10 trophies and 100 coins to a new account's 1000,
			// and marks that opponent defeated on the server.
			Assert.Contains("MsgTrophy: +10 Trophies", shown);
			Assert.Contains("MsgCoins: +100 Coins", shown);
			Assert.NotNull(GameObject.Find("Fireworks"));
			var account = PlayFabServer.FindByUsername("runner1");
			Assert.Equal("10", account.Data["Trophies"].Value);
			Assert.Equal(1100, account.Currency["SC"]);
			Assert.Contains("\"opp1event1\":\"1\"", account.Data["OpponentDefeated"].Value);
			float first = PlayerPrefs.GetFloat("playerScore");

			// A second win over the same opponent shows Next but no prize, leaves trophies and
			// coins unchanged, and stores the lower of the two finish times as the record.
			shown = game.Run("click BtnRetry\nwait 0.1\n" + ToGo + Win + "show");
			Assert.Contains("BtnNextText", shown);
			Assert.DoesNotContain("Trophies", shown);
			Assert.Equal("10", account.Data["Trophies"].Value);
			Assert.Equal(1100, account.Currency["SC"]);
			float best = System.Math.Min(first, PlayerPrefs.GetFloat("playerScore"));
			Assert.Contains("\"recordEvent1\":\"" + best + "\"", account.Data["RecordEvent"].Value);
		}

		[Fact]
		public void APlayerPastTheLastTrophyThresholdHasTheTopLevelInTheHeaderAndTopBarAndKeepsItAfterAWin()
		{
			using var game = new TestGame();
			string shown = game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin tomturbo\ntype PassFieldLogin rival-6-pass\nclick BtnLogging\nwait 12\nshow");
			Assert.Contains("UserLevel: 30", shown);
			// An account past the last trophy threshold shows level 30 and a full bar; a win takes
			// its trophies from 4790 to 4800 while the level stays 30.
			Assert.Contains("TrophiesLevel: 5/5", shown);
			shown = game.Run("click BtnCharacters\nwait 1\nshow");
			Assert.Contains("TopLevel: 30", shown);
			Assert.Contains("TopTrophies: 5/5", shown);
			var bar = GameObject.Find("TopLevelBar").GetComponent<Slider>();
			Assert.Equal(bar.maxValue, bar.value);
			game.Run("click BtnBack\nwait 1");
			Race(game, "thumby");
			game.Run(ToGo + Win);
			var account = PlayFabServer.FindByUsername("tomturbo");
			Assert.Equal("4800", account.Data["Trophies"].Value);
			Assert.Equal("30", account.Data["Level"].Value);
		}

		[Fact]
		public void AGuestsFirstWinIsSavedInTheGuestFile()
		{
			using var game = Guest();
			Race(game, "thumby");
			string shown = game.Run(ToGo + Win + "show");
			Assert.Contains("MsgTrophy: +10 Trophies", shown);
			Assert.Contains("MsgCoins: +100 Coins", shown);
			// LoadDB reads the guest file again, so the asserts see what the win saved: 10
			// trophies, 1100 coins, the first opponent defeated and the race time as the record.
			DBmanager.LoadDB();
			Assert.Equal(10, DBmanager.savedData.trophies);
			Assert.Equal(1100, DBmanager.savedData.softCurrency);
			Assert.Equal("1", DBmanager.savedData.opponentDefeated[0]);
			Assert.Equal(PlayerPrefs.GetFloat("playerScore").ToString(), DBmanager.savedData.recordEvent1);
		}

		[Fact]
		public void NextBringsTheNextOpponentAndAfterTheLastThePodiumWhoseNextEventIsTheHurdles()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			game.Run(ToGo + Win + "click BtnNext\nwait 0.1");
			Assert.Equal(2, Ixrario.PlayerPrefs.GetIntACT("currOppID"));
			Assert.Equal("pinky", Runner("Opponent").name);

			// the last opponent, once yubi is beaten
			GameVariables.oppDefeated[2] = "1";
			game.Run("click BtnHome\nwait 0.1");
			Race(game, "toe");
			// Beating the last opponent gives the gold medal; Next shows the podium without the
			// race camera, and its next-event button opens event 2 with the opponent reset to the
			// first one (id 1).
			string shown = game.Run(ToGo + Win + "wait 4\nshow");
			Assert.Contains("MsgMedal: Gold Medal !!", shown);
			shown = game.Run("click BtnNext\nshow");
			Assert.Contains("MedalsText: Gold medal!", shown);
			Assert.DoesNotContain("PlayerTime", shown);
			Assert.Null(GameObject.FindGameObjectWithTag("MainCamera"));
			Assert.Equal("digit-store(Clone)", GameObject.Find("Podium").transform.GetChild(0).name);
			Assert.Contains("scene: SceneEvent2Campaign", game.Run("click BtnNextEvent\nwait 0.1\nshow"));
			Assert.Equal("thumby", Ixrario.PlayerPrefs.GetStringACT("currentOpponent"));
			Assert.Equal(1, Ixrario.PlayerPrefs.GetIntACT("currOppID"));
		}

		[Fact]
		public void SoundTurnsOffAndOnThePauseStopsTheClockRetryRunsAgainAndHomeLeaves()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			game.Run(ToGo + "click BtnSfx");
			var sound = GameObject.Find("GameManager").GetComponent<AudioSource>();
			Assert.Equal(0, PlayerPrefs.GetInt("sfxOn"));
			Assert.Equal(0f, sound.volume);
			game.Run("click BtnSfx");
			Assert.Equal(1, PlayerPrefs.GetInt("sfxOn"));
			Assert.Equal(1f, sound.volume);

			var timer = GameObject.Find("GameManager").GetComponent<GameManagerCampaign>().timer;
			long before = timer.ElapsedMilliseconds;
			// During pause 1 the race stopwatch must move on by less than 0.5 s, and the time
			// scale must be back at 1 afterwards.
			game.Run("pause 1\nwait 0.1");
			Assert.InRange(timer.ElapsedMilliseconds - before, 0, 500);
			Assert.Equal(1f, Time.timeScale);

			game.Run(Win + "click BtnRetry\nwait 0.1");
			Assert.Contains("CountdownTXT: 3", game.Run(ToGo.Replace("3.5", "0.5") + "show"));
			string menu = game.Run("click BtnHome\nwait 2\nshow");
			Assert.Contains("scene: SceneMainMenu_07", menu);
			Assert.Contains("UserName: runner1", menu);
			// Home returns to the menu still signed in, with the first chest timer at 03 hours.
			Assert.Contains("timerhour0: 03", menu);
		}

		[Fact]
		public void AWinIsSharedOnFacebookAndTimeRunsAgainAfterTheAnswer()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnLoginFB\nwait 5");
			Race(game, "thumby");
			game.Run(ToGo + Win);
			string shown = game.Run("click BtnShareFB");
			// The shared text carries the finish time with three decimals; once the share is
			// answered, the time scale is 1 and the sharing flag 0.
			Assert.Contains("[FB.FeedShare] I ran 100 Metres Dash in " + PlayerPrefs.GetFloat("playerScore").ToString("##.000") + " seconds!!", shown);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, PlayerPrefs.GetInt("sharingToFB"));
		}

		[Fact]
		public void ARaceLeftRunningPast99SecondsGoesBackToTheMainMenu()
		{
			using var game = SignedIn();
			Race(game, "thumby");
			game.Run(ToGo);
			// 99 s of wall clock pass: the race's stopwatch is moved on by that much
			var timer = GameObject.Find("GameManager").GetComponent<GameManagerCampaign>().timer;
			var elapsed = typeof(Stopwatch).GetField("_elapsed", BindingFlags.NonPublic | BindingFlags.Instance);
			// Stopwatch keeps its elapsed time in the private _elapsed field in
			// Stopwatch.Frequency ticks per second, so adding 99 × Frequency moves the race clock
			// on by 99 s without waiting; the scene changes within the next 0.1 s.
			elapsed.SetValue(timer, (long)elapsed.GetValue(timer) + 99 * Stopwatch.Frequency);
			Assert.Contains("scene: SceneEvent1Campaign", game.Run("show"));
			Assert.Contains("scene: SceneMainMenu_07", game.Run("wait 0.1\nshow"));
		}
	}
}
