/*
 * Tests of Facebook sign-in. Each test drives a TestGame with scripted commands and then checks
 * three things: the server accounts in PlayFabServer.Data, the PlayerPrefs flags, and the live
 * scene objects. The script constants and the FacebookAccount lookup are shared by all tests, and
 * the scripts from AccountTests and GuestTests are reused to reach a signed-in or guest state
 * first. Restart stands for the next start of the game. The checks after it rely on server data
 * and PlayerPrefs surviving it.
 */
using System.Linq;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class FacebookTests : GameTests
	{
		/// <summary>
		/// The waits give each step of the sign-in time to finish before the next command or
		/// assertion runs.
		/// </summary>
		const string SignIn = "wait 2\nclick BtnLoginFB\nwait 8";
		// A signed-in player opens the Facebook sign-in from the settings.
		const string SignInFromSettings = "click BtnSettings\nclick BtnLoginFacebookSettings\nclick BtnLoginFB\nwait 10";

		/// <summary>
		/// Returns null when no account carries the Facebook id, which the first test asserts
		/// before sign-in. SingleOrDefault throws if two accounts share the id, so every lookup
		/// also checks that the id was never duplicated.
		/// </summary>
		static PlayFabServer.Account FacebookAccount() => PlayFabServer.Data.Accounts.SingleOrDefault(a => a.FacebookId == Graph.UserId);

		[Fact]
		public void SigningInWithFacebookMakesTheAccountWithItsProfileAndTheNextStartSignsInByItself()
		{
			using var game = new TestGame();
			// The facebook command comes before the click so that the cancel answers this sign-in.
			game.Run("wait 2\nfacebook cancel\nclick BtnLoginFB\nwait 2");
			Assert.Equal("FB User cancelled login", Text("FbTXT"));
			// The button stays usable after a cancel, so the same button can be clicked again in
			// the next run.
			Assert.True(GameObject.Find("BtnLoginFB").GetComponent<Button>().interactable);
			Assert.Null(FacebookAccount());

			string shown = game.Run("facebook accept\nclick BtnLoginFB\nwait 8\nshow");
			Assert.Contains("UserName: Alex Sprinter", shown);
			// The server's 1100 is shown as "1.100". The account's 1000 coins (see sprinter8
			// below) plus 100 for the Facebook link give 1100.
			Assert.Contains("UserCoins: 1.100", shown);
			var account = FacebookAccount();
			Assert.Equal("Alex Sprinter", account.DisplayName);
			Assert.Equal(1100, account.Currency["SC"]);
			Assert.Equal("alex.sprinter@example.com", account.Data["FacebookEmail"].Value);
			Assert.EndsWith("10154000000000001/picture.png", account.Data["FacebookPicture"].Value);
			// This flag is what makes the restart below sign in without a click.
			Assert.Equal(1, PlayerPrefs.GetInt("facebookLogin"));
			Assert.Equal("10154000000000001/picture.png", GameObject.Find("FbPicture").GetComponent<Image>().sprite.name);

			game.Restart();
			Assert.Contains("UserName: Alex Sprinter", game.Run("wait 8\nshow"));
			// Single proves the automatic sign-in reused the account instead of creating a second
			// one.
			Assert.Single(PlayFabServer.Data.Accounts, a => a.FacebookId == Graph.UserId);
		}

		[Fact]
		public void AnEmailAccountLinksFacebookWithThePrizeUnlessAnotherAccountHasIt()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\n" + SignInFromSettings);
			var account = PlayFabServer.FindByUsername("sprinter7");
			Assert.Equal(Graph.UserId, account.FacebookId);
			Assert.Equal(1100, account.Currency["SC"]);
			Assert.Equal("1.100", Text("UserCoins"));
			Assert.Equal(0, PlayerPrefs.GetInt("ixrarioLogin"));
			Assert.Equal(1, PlayerPrefs.GetInt("facebookLogin"));

			// The second account comes from the same register script with only the nickname
			// swapped. It then tries to link the same Facebook id.
			game.Run("click BtnSettings\nclick BtnLogout\nwait 3\n" + AccountTests.Register.Replace("sprinter7", "sprinter8") + "\n" + SignInFromSettings);
			Assert.StartsWith("A progress already exists", Text("TxtUserExist"));
			// Refused: the id stays on sprinter7, so sprinter8 gets no link and no 100-coin prize.
			Assert.Null(PlayFabServer.FindByUsername("sprinter8").FacebookId);
			Assert.Equal(1000, PlayFabServer.FindByUsername("sprinter8").Currency["SC"]);
		}

		[Fact]
		public void AGuestsProgressMovesToANewFacebookAccountAndAnotherGuestIsToldItExists()
		{
			using var game = new TestGame();
			GuestTests.GuestWithProgress(game);
			// The wait lets the guest sign-in after the restart finish before the settings are
			// opened.
			string run = game.Run("wait 6\n" + SignInFromSettings);
			var account = FacebookAccount();
			Assert.Contains("Guest linked to Facebook {playerId: " + account.PlayFabId, run);
			// The guest's 2500 coins plus the 100-coin prize give 2600.
			Assert.Equal(2600, account.Currency["SC"]);
			Assert.Equal(12, account.Currency["HC"]);
			Assert.Equal("30", account.Data["Trophies"].Value);
			Assert.Contains("\"recordEvent1\":\"11.5\"", account.Data["RecordEvent"].Value);
			Assert.Equal(0, PlayerPrefs.GetInt("guestLogin"));
			Assert.Equal(1, PlayerPrefs.GetInt("facebookLogin"));
			Assert.Equal("Alex Sprinter", Text("UserName"));

			game.Run("click BtnSettings\nclick BtnLogout\nwait 3\n" + GuestTests.PlayAsGuest + "\n" + SignInFromSettings);
			Assert.StartsWith("A progress already exists", Text("TxtUserExist"));
			// A refused guest keeps its guest flag.
			Assert.Equal(1, PlayerPrefs.GetInt("guestLogin"));
		}

		[Fact]
		public void LoggingOutOfFacebookClearsTheFlagSoTheNextStartDoesNotSignIn()
		{
			using var game = new TestGame();
			game.Run(SignIn + "\nclick BtnSettings\nclick BtnLogoutFB\nwait 1");
			Assert.Equal(0, PlayerPrefs.GetInt("facebookLogin"));
			Assert.False(FB.IsLoggedIn);
			Assert.Null(GameObject.Find("userPictureBK"));

			game.Restart();
			string run = game.Run("wait 8");
			// The absence of this log line shows that no Facebook sign-in ran at start.
			Assert.DoesNotContain("FB user id", run);
			Assert.NotNull(GameObject.Find("LoginPanel"));
		}

		[Fact]
		public void FriendsWithAnAccountAreRankedWithThePlayerAfterSigningInAndTheSearchStops()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin oldrunner\ntype PassFieldLogin oldrunner-pass\nclick BtnLogging\nwait 12\nclick BtnFriends");
			Assert.Equal("to access you have to connect with Facebook!", Text("TxtConnect"));
			Assert.Null(GameObject.Find("BtnConnect"));

			// The half-second wait catches the friends search while it is still running.
			string started = game.Run("click BtnConnectFB\nwait 8\nclick BtnFriends\nwait 0.5");
			Assert.Contains("FRIENDS BUTTON", started);
			var content = GameObject.Find("FriendsContent").transform;
			// After a stop and a long wait, no rows or error panel appear.
			game.Run("click BtnStopFriends\nwait 25");
			Assert.Empty(content.GetComponentsInChildren<friendFacebook>(true));
			Assert.Null(GameObject.Find("FriendsError"));

			game.Run("click BtnBackFriendsMenu\nclick BtnFriends\nwait 2");
			// Dana Jumper, the last friend, has no account: she is left out and the list still shows.
			var rows = content.GetComponentsInChildren<friendFacebook>();
			// Rows are ranked by trophies, highest first: 140, 70, 65.
			Assert.Equal(new[] { "1 Bea Hurdler 140 4", "2 Alex Sprinter 70 3", "3 Carl Swimmer 65 3" },
				rows.Select(r => r.rankTXT.text + " " + r.playernameTXT.text + " " + r.trophiesTXT.text + " " + r.levelTXT.text));
			Assert.All(rows, r => Assert.Equal("star1", r.levelImage.sprite.name));
			Assert.Equal("10154000000000002/picture.png", rows[0].userPicture.sprite.name);
			// The player's own row reuses the picture already loaded for userPictureBK.
			Assert.Same(GameObject.Find("userPictureBK").GetComponent<SpriteRenderer>().sprite, rows[1].userPicture.sprite);
		}
	}
}
