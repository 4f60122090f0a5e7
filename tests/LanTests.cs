/*
 * Tests of LAN races. The peer command sets up the other device, which hosts or joins as a named
 * account for a given number of seconds. Each test builds one script from ToLobby, the register
 * script and Taps. It then checks network state, PlayerPrefs, the race manager's runners and the
 * server account. The account checks depend on AccountTests.Register signing up sprinter7.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
	/// <summary>LAN races from the main menu's LAN entry, against the stand-in peer (the LAN's other device).</summary>
	public class LanTests : GameTests
	{
		/// <summary>
		/// The trailing newline lets the lobby commands be appended directly.
		/// </summary>
		const string ToLobby = "click BtnPlay\nclick BtnLan\nwait 1\n";


		/// <summary>
		/// For example, Taps(2, 0.04f) gives "click BtnRun\nwait 0.04\n" twice. A count of 0 gives
		/// an empty string.
		/// </summary>
		static string Taps(int count, float gap) => string.Concat(Enumerable.Repeat("click BtnRun\nwait " + gap + "\n", count));

		/// <summary>Signed up, with the peer (signed in as peer) listening for a game to race it in seconds.</summary>
		static TestGame SignedIn(string peer, float seconds)
		{
			// Not disposed here: the callers hold it in a using.
			var game = new TestGame();
			// The peer waits for a game and races it in that many seconds.
			game.Run(AccountTests.Register + "\npeer join " + peer + " " + seconds);
			return game;
		}

		/// <summary>
		/// Looked up again on each read, because the scene changes between runs.
		/// </summary>
		static AudioSource RaceSound => GameObject.Find("GameManager").GetComponent<AudioSource>();

		[Fact]
		public void TheLobbyHostsAGameOrJoinsTheOneItFindsStopsEitherAndGoesBack()
		{
			using var game = new TestGame();
			string shown = game.Run(AccountTests.Register + "\n" + ToLobby + "click BtnHost\nwait 1");
			Assert.Contains("[lobby] hosting a game at 192.168.1.10", shown);
			// iamServer is true when hosting and false after joining.
			Assert.True(Ixrario.PlayerPrefs.GetBoolACT("iamServer"));
			Assert.True(NetworkServer.active);
			game.Run("click BtnStopHost");
			Assert.False(NetworkServer.active);

			// The peer hosts before the lobby opens, so Find has a game to join.
			shown = game.Run("click BtnBack\nwait 1\npeer host ritarocket\n" + ToLobby + "click BtnFind\nwait 2");
			Assert.Contains("[lobby] joined the game at 192.168.1.20", shown);
			Assert.Equal("192.168.1.20", PlayerPrefs.GetString("broadcastAddress"));
			Assert.False(Ixrario.PlayerPrefs.GetBoolACT("iamServer"));
			Assert.Contains("[lobby] left the game at 192.168.1.20", game.Run("click BtnStopClient"));
			Assert.Null(NetworkManager.singleton.client);
			Assert.Contains("scene: SceneMainMenu_07", game.Run("click BtnBack\nwait 0.5\nshow"));
		}

		[Fact]
		public void TheSameAccountIsRefusedElseTheCountdownWaitsForBothCamerasAFalseStartRestartsItAndEachFinishSendsItsTime()
		{
			using var game = SignedIn("sprinter7", 20);
			string shown = game.Run(ToLobby + "click BtnHost\nwait 20\nshow");
			// Only the text after the last entry into the race scene is checked: it must show the
			// lobby again. When the peer uses the same account, no race takes place.
			Assert.Contains("scene: LobbyLan", shown.Split("[scene] SceneEvent1Lan").Last());
			Assert.DoesNotContain("CountdownTXT", shown);

			game.Run("click BtnBack\nwait 1\npeer join ritarocket 20\n" + ToLobby + "click BtnHost\nwait 12");
			Assert.Equal("SceneEvent1Lan", Engine.ActiveScene);
			Assert.DoesNotContain("CountdownTXT", game.Run("show"));
			// Tapping during the countdown shows Fault! and starts it again from 3, and gameState
			// stays init.
			Assert.Contains("CountdownTXT: 2", game.Run("wait 3.8\nshow"));
			Assert.Contains("CountdownTXT: Fault!", game.Run("click BtnRun\nwait 1\nshow"));
			Assert.Contains("CountdownTXT: 3", game.Run("wait 1\nshow"));
			Assert.Equal("init", PlayerPrefs.GetString("gameState"));

			// 200 taps 0.04 s apart take about 8 s.
			game.Run("wait 3.5\n" + Taps(200, 0.04f) + "wait 1");
			var mine = GameManagerLan.m_Runners.Single(r => r.m_Instance.CompareTag("Player"));
			Assert.True(mine.m_PlayerTime > 0 && mine.m_PlayerTime < 99);
			Assert.Equal(PlayerPrefs.GetFloat("playerScore"), mine.m_PlayerTime);
			// 9999 means that runner has no time yet. The tests treat any time under 9999 as
			// finished.
			Assert.Equal(9999f, GameManagerLan.m_Runners.Single(r => r != mine).m_PlayerTime);
			Assert.False(GameManagerLan.s_Instance.finished);
			game.Run("wait 10");
			// The race counts as finished only after the extra wait.
			Assert.True(GameManagerLan.s_Instance.finished);
		}

		[Fact]
		public void TheWinnerAndLoserCelebrateOrCryEachSeesItsOwnTimeAndTheHostGetsOrLosesTrophiesCoinsAndKeepsItsBestRecord()
		{
			using var game = SignedIn("ritarocket", 20);
			string shown = game.Run(ToLobby + "click BtnHost\nwait 21\n" + Taps(200, 0.04f));
			// Polls for up to 200 × 0.1 s = 20 s until the celebration clip is loaded.
			for (int i = 0; i < 200 && RaceSound.clip.name != "celebration"; i++) shown += game.Run("wait 0.1");
			shown += game.Run("wait 0.1");
			Assert.Equal("winSound", GameObject.FindGameObjectWithTag("Player").GetComponent<AudioSource>().clip.name);
			shown += game.Run("wait 16\nshow");
			float won = PlayerPrefs.GetFloat("playerScore"), peer = PlayerPrefs.GetFloat("opponentTime");
			Assert.True(won < peer);
			Assert.Contains("WIN!", shown);
			Assert.Equal("celebration", RaceSound.clip.name);
			Assert.Contains("PlayerTime: " + won.ToString("##.000"), shown);
			Assert.Contains("OpponentTime: " + peer.ToString("##.000"), shown);
			Assert.Contains("MsgTrophy: +2 Trophies", shown);
			Assert.Contains("MsgCoins: +5 Coins", shown);
			var account = PlayFabServer.FindByUsername("sprinter7");
			Assert.Equal("2", account.Data["Trophies"].Value);
			// The account's 1000 coins plus 5 for the win give 1005. Trophies go from 0 to 2.
			Assert.Equal(1005, account.Currency["SC"]);
			Assert.Contains("\"recordEvent1\":\"" + won + "\"", account.Data["RecordEvent"].Value);

			// 100 taps 0.2 s apart are slow enough to lose.
			shown = game.Run("click BtnHomeResult\nwait 1\npeer join ritarocket 10\n" + ToLobby + "click BtnHost\nwait 21\n" + Taps(100, 0.2f) + "wait 10\nshow");
			float lost = PlayerPrefs.GetFloat("playerScore");
			Assert.True(lost > PlayerPrefs.GetFloat("opponentTime"));
			Assert.Contains("LOSE!", shown);
			Assert.Equal("cry", RaceSound.clip.name);
			Assert.Contains("PlayerTime: " + lost.ToString("##.000"), shown);
			Assert.Contains("MsgTrophy: -2 Trophies", shown);
			Assert.DoesNotContain("MsgCoins", shown);
			// Losing takes 2 trophies off the 2 won, leaving 0, and gives no coins.
			Assert.Equal("0", account.Data["Trophies"].Value);
			// The saved record keeps the faster of the two times.
			Assert.Contains("\"recordEvent1\":\"" + System.Math.Min(won, lost) + "\"", account.Data["RecordEvent"].Value);
		}

		[Fact]
		public void TwoSeedAccountsAreToldApart()
		{
			using var game = new TestGame();
			string shown = game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin ritarocket\ntype PassFieldLogin rival-1-pass\nclick BtnLogging\nwait 8\npeer join speedysam 20\n" + ToLobby + "click BtnHost\nwait 16\nshow");
			// No MISMO CORREDOR text appears and the countdown starts, so the two accounts can
			// race.
			Assert.DoesNotContain("MISMO CORREDOR", shown);
			Assert.Contains("CountdownTXT: ", shown);
		}

		[Fact]
		public void JoiningTheOtherDevicesGameRacesAsItsClientAndSavesForThisAccount()
		{
			using var game = new TestGame();
			string shown = game.Run(AccountTests.Register + "\npeer host ritarocket 20\n" + ToLobby + "click BtnFind\nwait 21\n" + Taps(200, 0.04f) + "wait 16\nshow");
			var mine = GameManagerLan.m_Runners.Single(r => r.m_Instance.CompareTag("Player")).m_controller;
			// After joining, the player's runner is local and is not the server.
			Assert.True(mine.isLocalPlayer && !mine.isServer);
			Assert.Contains("WIN!", shown);
			Assert.Contains("PlayerTime: " + PlayerPrefs.GetFloat("playerScore").ToString("##.000"), shown);
			var account = PlayFabServer.FindByUsername("sprinter7");
			Assert.Equal("2", account.Data["Trophies"].Value);
			// The win is saved to this device's account even though the other device hosted.
			Assert.Equal(1005, account.Currency["SC"]);
		}

		[Fact]
		public void RetryReadiesBothLobbyPlayersAgainOnANewHost()
		{
			using var game = SignedIn("ritarocket", 10);
			game.Run(ToLobby + "click BtnHost\nwait 21\n" + Taps(200, 0.04f) + "wait 16\nclick BtnRetry\nwait 2");
			// Retry goes back to the lobby, and a new host starts the race again.
			Assert.Equal("LobbyLan", Engine.ActiveScene);
			string shown = game.Run("click BtnHost\nwait 16\nshow");
			Assert.Contains("[scene] SceneEvent1Lan", shown);
			Assert.Contains("CountdownTXT: ", shown);
		}
	}
}
