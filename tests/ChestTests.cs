/*
 * Checks the menu's three chests: their creation for a new account, countdowns and prices against
 * the server's clock, opening a ready chest, paying to open early, the timeout when a save gets no
 * answer, and the guest case. Later registers, moves the server clock with
 * PlayFabServer.MoveClock, restarts and waits for sign-in, so the next launch sees that time has
 * passed. SavedChests reads the chest data stored on the server account.
 */
using System;
using System.Text.RegularExpressions;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ChestTests : GameTests
	{
		static string SavedChests() => PlayFabServer.FindByUsername("sprinter7").Data["chests"].Value;

		// A player whose chests were made, signing in again once the server's clock has moved on.
		static TestGame Later(TimeSpan by)
		{
			var game = new TestGame();
			game.Run(AccountTests.Register);
			PlayFabServer.MoveClock(by);
			game.Restart();
			game.Run("wait 8");
			return game;
		}

		[Fact]
		public void ANewPlayersChestsAreCreatedSavedAndCountDown()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register);
			// A new account's three chests all start counting, at 3 h 59 min, 7 h and 23 h left.
			Assert.Equal(3, Regex.Matches(SavedChests(), "\"state\":\"counting\"").Count);
			Assert.Equal("03", Text("timerhour0"));
			Assert.Equal("59", Text("timerminute0"));
			Assert.Equal("07", Text("timerhour1"));
			Assert.Equal("23", Text("timerhour2"));
		}

		[Fact]
		public void WithTheLastChestEmptyTheOthersCountDownAtTheNextSignIn()
		{
			using var game = new TestGame();
			// the golden chest is opened by hand, so it stays empty
			PlayFabServer.TitleData["settings"] = PlayFabServer.TitleData["settings"].Replace("\"mode\":\"automatic\",\"duration\":\"24\"", "\"mode\":\"manual\",\"duration\":\"24\"");
			game.Run(AccountTests.Register);
			game.Restart();
			game.Run("wait 8");
			// Without the golden chest, the first two still count down after a restart.
			Assert.Null(Find("BtnChest2"));
			Assert.Equal("03", Text("timerhour0"));
			Assert.Equal("07", Text("timerhour1"));
		}

		[Fact]
		public void AfterALogoutTheNextAccountGetsChestsOfItsOwn()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnSettings\nclick BtnLogout\nwait 3\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin tomturbo\ntype PassFieldLogin rival-6-pass\nclick BtnLogging\nwait 12");
			Assert.Equal(PlayFabServer.FindByUsername("tomturbo").Data["chests"].Value, GameVariables.playerChestData);
		}

		[Fact]
		public void TheCountdownsAndPricesFollowTheServersClock()
		{
			using var game = Later(TimeSpan.FromHours(2.5));
			// 2.5 h later the first chest reads 01:29, that is 3:59 - 2:30, and the second shows
			// 05 hours.
			Assert.Equal("01", Text("timerhour0"));
			Assert.Equal("29", Text("timerminute0"));
			Assert.Equal("7", Text("price0"));
			Assert.Equal("05", Text("timerhour1"));
			Assert.Equal("1020", Text("price1"));
		}

		[Fact]
		public void AReadyChestShowsEachPrizeCreditsItAndStartsAgainFromTheServersTime()
		{
			using var game = Later(TimeSpan.FromHours(4));
			Assert.Equal("Open!!", Text("state0"));
			// The ready chest gives 50 coins, then 1 gem, one per tap, taking the account to 1050
			// coins; it then restarts at 03 hours with timeStarted within a minute of the server's
			// time.
			game.Run("click BtnChest0\nwait 4");
			Assert.Equal("Coins", Text("PrizeType"));
			Assert.Equal("+50", Text("PrizeAmount"));
			game.Run("click BtnTapPrize\nwait 2");
			Assert.Equal("Gems", Text("PrizeType"));
			Assert.Equal("+1", Text("PrizeAmount"));
			game.Run("click BtnTapPrize\nwait 2");
			Assert.Null(Find("PrizePanel"));
			var account = PlayFabServer.FindByUsername("sprinter7");
			Assert.Equal(1050, account.Currency["SC"]);
			Assert.Equal(1, account.Currency["HC"]);
			Assert.Equal("03", Text("timerhour0"));
			string started = Regex.Match(SavedChests(), "\"timeStarted\":\"([^\"]*)\"").Groups[1].Value;
			Assert.InRange((PlayFabServer.Now - DateTime.Parse(started)).TotalMinutes, 0, 1);
		}

		[Fact]
		public void PayingOpensACountingChestASecondLaterAndTooLittleShowsTheMessage()
		{
			using var game = new TestGame();
			// Clicking the first chest straight after sign-up shows the message panel and no pay
			// panel.
			game.Run(AccountTests.Register + "\nclick BtnChest0");
			Assert.NotNull(Find("MessagePanel"));
			Assert.Null(Find("PayPanel"));
			game.Run("click BtnCloseMessage");
			PlayFabServer.MoveClock(TimeSpan.FromHours(4));
			game.Restart();
			game.Run("wait 8");
			// Four hours on, the second chest costs 735; paying leaves 265 of the 1000 coins, and
			// the chest turns ready one second later.
			Assert.Equal("735", Text("price1"));
			game.Run("click BtnChest1\nclick BtnPay\nwait 0.5");
			Assert.Null(Find("PayPanel"));
			Assert.Equal(265, PlayFabServer.FindByUsername("sprinter7").Currency["SC"]);
			Assert.Null(Find("textready1"));
			game.Run("wait 1");
			Assert.Equal("Open!!", Text("state1"));
			Assert.Contains("\"state\":\"ready\"", SavedChests());
		}

		[Fact]
		public void WithNoAnswerTheAgainLabelsShowAfterTenSecondsAndTheChestsAreDisabled()
		{
			using var game = Later(TimeSpan.FromHours(4));
			game.Run("click BtnChest0\nwait 4\nclick BtnTapPrize\nwait 2\nclick BtnTapPrize");
			// Polls in 0.02 s steps, at most 100 times, until the prize panel has closed.
			for (int f = 0; f < 100 && Find("PrizePanel") != null; f++) game.Run("wait 0.02");
			// the server gives the time, then no answer to the save
			Application.internetReachability = NetworkReachability.NotReachable;
			// There are no again labels after 9 s; after 11 s all three show and their buttons are
			// disabled.
			game.Run("wait 9");
			Assert.Null(Find("textagain0"));
			game.Run("wait 2");
			for (int i = 0; i < 3; i++)
			{
				Assert.NotNull(Find("textagain" + i));
				Assert.False(Find("BtnChest" + i).GetComponent<Button>().interactable);
			}
		}

		[Fact]
		public void AGuestPressingAChestIsAskedToSignUp()
		{
			using var game = new TestGame();
			game.Run(GuestTests.PlayAsGuest + "\nclick BtnChest0\nwait 4");
			Assert.Equal("to access you have to sign up!", Text("TxtConnect"));
			Assert.NotNull(Find("BtnConnect"));
			Assert.Null(Find("PrizePanel"));
		}
	}
}
