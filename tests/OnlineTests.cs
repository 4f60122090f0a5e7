/*
 * Plays online races against a rival's recorded time. Each test registers an account, writes the
 * event's rival list straight into PlayFabServer's title data, opens the lobby and steps the game
 * until a race scene is active. Rival entries are "id,name,time" strings separated by ";". Helpers
 * build command scripts of taps, skips and waits, and read results from the printed output, the
 * prefs and the server's account data.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Online races against a rival's recorded time: the rival search (LobbyPseudo) and the race (GameManagerMultiplayer).</summary>
	public class OnlineTests
	{
		/// <summary>Rivals of the seed, as the title data's lists give them (level 22 running yubi; level 4).</summary>
		const string Blaze = "03ED3511D7EC202A,Blaze Bo,10.960", Lina = "4E0433B7DF28434D,Lina Lap,13.200";

		/// <summary>A player signed up, whose event e list holds those rivals ("me" is the player's own entry).</summary>
		static TestGame SignedIn(string rivals, int e = 1)
		{
			var game = new TestGame();
			game.Run(AccountTests.Register);
			// The key is "mp_event" + e + "_list1"; for e = 2 that is mp_event2_list1. The "me,"
			// prefix becomes the player's own id, so the player's entry can sit among the rivals.
			PlayFabServer.TitleData["mp_event" + e + "_list1"] = rivals.Replace("me,", GameVariables.playerIdKey + ",");
			return game;
		}

		/// <summary>The main menu's online button for the 100 m (or another event), then the lobby until it loads the race (bounded).</summary>
		static void ToRace(TestGame game, string from = "click BtnPlay\nclick BtnOnline1")
		{
			game.Run(from);
			// Steps 0.1 s at a time, at most 150 times (15 s of game time), until the active scene
			// name starts with SceneEvent. It does not fail on timeout; later asserts do.
			for (int i = 0; i < 150 && !Engine.ActiveScene.StartsWith("SceneEvent"); i++) game.Run("wait 0.1");
		}

		/// <summary>Skips the camera's fly-in and waits for Go!.</summary>
		const string ToGo = "wait 1.2\nclick BtnSkip\nwait 3.5\n";
		static string Taps(int count, float gap) => string.Concat(Enumerable.Repeat("click BtnRun\nwait " + gap + "\n", count));
		/// <summary>
		/// Win is 200 taps 0.04 s apart, 8 s of tapping; Lose is 20 taps 0.98 s apart, about 19.6
		/// s. Both then click REPLAY and wait 6.5 s for the result.
		/// </summary>
		static readonly string Win = Taps(200, 0.04f) + "click REPLAY\nwait 6.5\n", Lose = Taps(20, 0.98f) + "click REPLAY\nwait 6.5\n";

		static string Sprite(string name) => GameObject.Find(name).GetComponent<Image>().sprite.name;
		static Transform Runner(string tag) => GameObject.FindGameObjectWithTag(tag).transform;
		/// <summary>
		/// Reads one user data value of the sprinter7 account as the server holds it.
		/// </summary>
		static string Data(string key) => PlayFabServer.FindByUsername("sprinter7").Data[key].Value;

		[Fact]
		public void TheFacesSpinThenARivalOtherThanThePlayerShowsWithItsLevelAndStarAndItsRaceLoadsOrWithoutAnswerTheMenuComesBack()
		{
			using var game = SignedIn("me,sprinter7,9.000;" + Blaze);
			string shown = game.Run("click BtnPlay\nclick BtnOnline1\nwait 0.5\nshow");
			Assert.Contains("scene: LobbyPseudo", shown);
			Assert.Contains("NamePlayer1: sprinter7", shown);
			Assert.Contains("XpPlayer1: 1", shown);
			Assert.Contains("NamePlayer2: connecting...", shown);
			Assert.Equal("star1", Sprite("User1Star"));
			game.Run("wait 0.8");
			string face = Sprite("ImgPlayer2");
			game.Run("wait 0.1");
			Assert.NotEqual(face, Sprite("ImgPlayer2"));
			// Polls in 0.1 s steps for up to 8 s until the rival's level line appears in the shown
			// output.
			for (int i = 0; i < 80 && !shown.Contains("XpPlayer2"); i++) shown = game.Run("wait 0.1\nshow");
			game.Run("wait 0.4");
			Assert.Contains("NamePlayer2: Blaze Bo", shown);
			Assert.Contains("XpPlayer2: 22", shown);
			Assert.Equal("star3", Sprite("User2Star"));
			Assert.Equal("yubiFace", Sprite("ImgPlayer2"));
			Assert.Equal(10.96f, Ixrario.PlayerPrefs.GetFloat("recordTimeOpp"));
			Assert.Contains("[scene] SceneEvent1Campaign", game.Run("wait 2"));

			game.Run("click BtnHome\nwait 0.1");
			// With the network unreachable, the lobby gives up after its wait and shows the WiFi
			// message, then returns to the menu within five more seconds.
			Application.internetReachability = NetworkReachability.NotReachable;
			shown = game.Run("click BtnPlay\nclick BtnOnline1\nwait 10.5\nshow");
			Assert.Contains("MessageTXT: check your WIFI connection and try again...", shown);
			Assert.Contains("[scene] SceneMainMenu_07", game.Run("wait 5"));
		}

		[Fact]
		public void WhenTheRivalsAccountIsGoneTheMenuComesBack()
		{
			// No account has this id, so looking the rival up fails the same way a lost connection
			// does.
			using var game = SignedIn("0123456789ABCDEF,Gone Runner,11.000");
			string shown = game.Run("click BtnPlay\nclick BtnOnline1\nwait 10.5\nshow");
			Assert.Contains("MessageTXT: check your WIFI connection and try again...", shown);
			Assert.Contains("[scene] SceneMainMenu_07", game.Run("wait 5"));
		}

		[Fact]
		public void TheCountdownStartsTheRaceTheRivalRunsAtItsRecordsPaceAndBothFinish()
		{
			using var game = SignedIn(Blaze);
			// a player who runs yubi, as the rival did: the rival is yubi's online model, a shadow under the player
			Ixrario.PlayerPrefs.SetStringACT("multiplayerCharacter", GameVariables.currentCharacterKey = "A12");
			ToRace(game);
			Assert.Equal("yubi_opp", Runner("Opponent").name);
			Assert.Equal("charShadow(Clone)", Runner("Player").Cast<Transform>().Last().name);
			Assert.Contains("CountdownTXT: 3", game.Run("wait 1.2\nclick BtnSkip\nwait 0.5\nshow"));
			Assert.Contains("CountdownTXT: Go!", game.Run("wait 3\nshow"));
			float x = Runner("Opponent").position.x;
			game.Run("wait 2");
			// A 10.96 s record over 100 m is about 9.1 m/s, so two seconds carry the rival roughly
			// 18 m, inside 17.5 to 19.
			Assert.InRange(Runner("Opponent").position.x - x, 17.5f, 19f);

			string shown = game.Run(Win + "show");
			Assert.Contains("PlayerName: sprinter7", shown);
			Assert.Contains("OpponentName: Blaze Bo", shown);
			Assert.Contains("PlayerTime: " + PlayerPrefs.GetFloat("playerScore").ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + PlayerPrefs.GetFloat("opponentTime").ToString("##.000"), shown);
			Assert.True(Runner("Player").position.x > 100 && Runner("Opponent").position.x > 100);
		}

		[Fact]
		public void InTheHurdlesAndThe400mTheRivalFinishesNearItsRecord()
		{
			foreach (var (e, rival, record) in new[] { (2, "C4BB895C608099F6,Rita Rocket", 14.52f), (3, "03ED3511D7EC202A,Blaze Bo", 51.9f) })
			{
				using var game = SignedIn(rival, e);
				ToRace(game, "click BtnPlay\nclick BtnOnline" + e);
				Assert.Equal(record, Ixrario.PlayerPrefs.GetFloat("recordTimeOpp"));
				game.Run("wait 1.2\nclick BtnSkip");
				// Waits for the game to leave the init state and timestamps that moment. It then
				// polls until opponentTime changes from 9999, marking the rival's finish.
				for (int i = 0; i < 50 && PlayerPrefs.GetString("gameState") == "init"; i++) game.Run("wait 0.1");
				float go = Time.time;
				// Up to 70 s of polling, enough for the 51.9 s record over 400 m.
				for (int i = 0; i < 700 && PlayerPrefs.GetFloat("opponentTime") == 9999f; i++) game.Run("wait 0.1");
				Assert.InRange(Time.time - go, record - 1, record + 1);
			}
		}

		[Fact]
		public void ALossCostsTrophiesDownToZeroAWinPaysTrophiesCoinsAndTheLevelTheBestTimeIsKeptAndTheLobbyComesBack()
		{
			using var game = SignedIn("C4BB895C608099F6,Rita Rocket;" + Lina);
			ToRace(game);
			string shown = game.Run(ToGo + Lose + "show");
			Assert.Contains("MsgTrophy: -2 Trophies", shown);
			Assert.Equal("0", Data("Trophies"));
			Assert.Equal(1000, PlayFabServer.FindByUsername("sprinter7").Currency["SC"]);
			float first = PlayerPrefs.GetFloat("playerScore");
			Assert.Contains("\"recordEvent1\":\"" + first + "\"", Data("RecordEvent"));
			// The lobby comes back only after 13 to 13.6 s.
			Assert.DoesNotContain("LobbyPseudo", game.Run("wait 13"));
			Assert.Contains("[scene] LobbyPseudo", game.Run("wait 0.6"));

			// a player at the top level, who wins; with a time of their own, against the rivals listed slower
			GameVariables.trophiesKey = "4800";
			// With trophies at 4800 and the level at 30 in memory, a win adds 2 trophies and 5
			// coins while the level stays at 30.
			GameVariables.levelKey = "30";
			// The script is empty because the game is already heading back to the lobby; ToRace
			// only waits for the race scene.
			ToRace(game, "");
			shown = game.Run(ToGo + Win + "show");
			Assert.Contains("OpponentName: Lina Lap", shown);
			Assert.Contains("MsgTrophy: +2 Trophies", shown);
			Assert.Contains("MsgCoins: +5 Coins", shown);
			Assert.Equal("4802", Data("Trophies"));
			Assert.Equal("30", Data("Level"));
			Assert.Equal(1005, PlayFabServer.FindByUsername("sprinter7").Currency["SC"]);
			// The stored record is the lower of the two race times.
			float best = System.Math.Min(first, PlayerPrefs.GetFloat("playerScore"));
			Assert.Contains("\"recordEvent1\":\"" + best + "\"", Data("RecordEvent"));
			Assert.Contains("[scene] LobbyPseudo", game.Run("click BtnRetry\nwait 0.1"));
			Assert.Equal("4802", Data("Trophies"));
		}

		[Fact]
		public void AGuestIsAskedToSignUpForOnlineRaces()
		{
			using var guest = new TestGame();
			string shown = guest.Run(GuestTests.PlayAsGuest + "\nclick BtnPlay\nclick BtnOnline1\nwait 0.1\nshow");
			Assert.Contains("TxtConnect: to access you have to sign up!", shown);
			Assert.Contains("scene: SceneMainMenu_07", shown);
			Assert.False(Ixrario.PlayerPrefs.GetBoolACT("isMultiplayerMode"));
		}
	}
}
