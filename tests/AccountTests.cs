/*
 * Drives the menu's account flows by feeding scripted command lines (wait, click, type, show,
 * network) to TestGame.Run. The flows are registering, signing in by nickname or e-mail, the
 * forgotten password, logout, losing the connection, a forced update, old-data migration and news.
 * The asserts check the shown labels, PlayerPrefs, the server's accounts and the backend's
 * recorded posts. Each test builds its own TestGame in a using block. Restart launches the app
 * again in the same test, so a later start can be checked against what the earlier run stored.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AccountTests : GameTests
	{
		/// <summary>
		/// Opens the create form, fills nickname, e-mail and password, creates the account and
		/// waits 8 s for the menu; CharacterTests and ChestTests start from this script too, so
		/// changing it changes their starting account.
		/// </summary>
		public const string Register = "wait 2\nclick BtnLoginFW\nclick BtnToCreate\ntype UserField sprinter7\ntype EmailField sprinter7@example.com\ntype PassField secret77\nclick BtnCreate\nwait 8";


		[Fact]
		public void RegisterChecksTheFormThenCreatesTheAccountAndSignsIn()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnToCreate\nclick BtnCreate");
			Assert.Equal("Nickname can't be empty", Text("ErrorTXT"));
			// "sprint" has 6 characters, inside the 6-24 range, so only the malformed e-mail can
			// raise this error; "short" below has 5 characters, one under the minimum, while the
			// e-mail is valid by then.
			game.Run("type UserField sprint\ntype PassField secret77\ntype EmailField not-an-email\nclick BtnCreate");
			Assert.Equal("Invalid Email Address", Text("ErrorTXT"));
			game.Run("type UserField short\ntype EmailField sprinter7@example.com\nclick BtnCreate");
			Assert.Equal("Nickname is invalid (6-24 characters)", Text("ErrorTXT"));

			string shown = game.Run("type UserField sprinter7\nclick BtnCreate\nwait 8\nshow");
			Assert.Contains("UserName: sprinter7", shown);
			Assert.Contains("UserCoins: 1.000", shown);
			Assert.Contains("TrophiesLevel: 0/25", shown);
			// A new account must hold level 1, an opponent map with the first opponent of event 1
			// not yet defeated, the sign-in flag in PlayerPrefs, and a backend insert_player post
			// carrying its PlayFab id.
			var account = PlayFabServer.FindByUsername("sprinter7");
			Assert.Equal("1", account.Data["Level"].Value);
			Assert.Contains("\"opp1event1\":\"0\"", account.Data["OpponentDefeated"].Value);
			Assert.Equal(1, PlayerPrefs.GetInt("ixrarioLogin"));
			Assert.Contains(Backend.GameBackend.Posts()["insert_player"], p => p["playfab_id"] == account.PlayFabId);
		}

		[Fact]
		public void SignInByNicknameOrEmailShowsAWrongPasswordAndTheNextStartSignsInByItself()
		{
			using var game = new TestGame();
			game.Run(Register);
			game.Restart();
			game.Run("wait 6\nclick BtnSettings\nclick BtnLogout\nwait 3\nclick BtnLoginFW\nclick BtnEmail\ntype EmailFieldLogin sprinter7@example.com\ntype PassFieldLogin wrong777\nclick BtnLogging\nwait 1");
			Assert.Equal("Wrong password for that user", Text("ErrorTXT"));
			game.Run("click BtnNickname\ntype UserFieldLogin sprinter7\ntype PassFieldLogin secret77\nclick BtnLogging\nwait 6");
			Assert.Equal("sprinter7", Text("UserName"));
			Assert.Equal(20, GameVariables.oppDefeated.Count);

			// A second relaunch signs in by itself, and the stored prefs must never contain the
			// typed password.
			game.Restart();
			Assert.Contains("UserName: sprinter7", game.Run("wait 6\nshow"));
			Assert.DoesNotContain("secret77", GuestTests.Prefs(game));
		}

		[Fact]
		public void ForgottenPasswordSendsTheMailOnlyForAKnownAddress()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnToForgot\ntype EmailFieldForgot nobody@example.com\nclick BtnSendForgot\nwait 1");
			Assert.Equal("That account could not be found", Text("ErrorTXT"));
			game.Run("type EmailFieldForgot old.runner@example.com\nclick BtnSendForgot\nwait 1");
			Assert.Equal("Email sent (check your inbox)", Text("ErrorTXT"));
		}

		[Fact]
		public void ThePasswordCanBeShownAndHiddenWhileTyping()
		{
			using var game = new TestGame();
			// The field masks the 8 typed characters as 8 asterisks; each BtnShowPassword click
			// toggles between the plain text and the mask.
			game.Run("wait 2\nclick BtnLoginFW\ntype PassFieldLogin secret77");
			var shown = GameObject.Find("PassFieldLogin").GetComponent<UnityEngine.UI.InputField>().textComponent;
			Assert.Equal("********", shown.text);
			game.Run("click BtnShowPassword");
			Assert.Equal("secret77", shown.text);
			game.Run("click BtnShowPassword");
			Assert.Equal("********", shown.text);
		}

		[Fact]
		public void LogoutEmptiesTheFormThenClearsEveryFlagAndReloadsTheMenuWhereSignInOpensAgain()
		{
			using var game = new TestGame();
			// The form's logout empties the shown name and the stored user name; the BtnLogout
			// click that follows resets the login flag, the player id key, the opponent list and
			// the inGame flag.
			game.Run(Register + "\nclick BtnSettings\nclick BtnLogoutFW");
			Assert.Equal("", Text("UserName"));
			Assert.Equal("", PlayerPrefs.GetString("ixrarioUser"));
			game.Run("click BtnLogout\nwait 2");
			Assert.Equal(0, PlayerPrefs.GetInt("ixrarioLogin"));
			Assert.Equal("playerId", GameVariables.playerIdKey);
			Assert.Equal(20, GameVariables.oppDefeated.Count);
			Assert.False(Ixrario.PlayerPrefs.GetBoolACT("inGame"));
			// Splitting the output on "BtnLogout" and keeping the last piece checks that the main
			// menu scene was loaded after the final logout click, not earlier in the run.
			Assert.Contains("[scene] SceneMainMenu_07", game.Output.ToString().Split("BtnLogout").Last());

			Assert.NotNull(GameObject.Find("LoginPanel"));
			game.Run("wait 2\nclick BtnSettings\nclick BtnLoginIxrarioSettings");
			Assert.NotNull(GameObject.Find("IxrarioPanel"));
		}

		[Fact]
		public void AfterTheFormsLogoutAnotherAccountSignsInOrRegistersWithItsOwnData()
		{
			using var game = new TestGame();
			// Leaves through the form, then opens the sign-in form again, so the next commands can
			// sign in or register a second account in the same run.
			const string FormLogout = "\nclick BtnSettings\nclick BtnLogoutFW\nclick BtnLoginFacebookSettings\nclick BtnLoginFW\n";
			string shown = game.Run(Register + FormLogout + "click BtnNickname\ntype UserFieldLogin tomturbo\ntype PassFieldLogin rival-6-pass\nclick BtnLogging\nwait 12\nshow");
			Assert.Contains("UserTrophies: 4790", shown);
			Assert.Contains("UserLevel: 30", shown);
			Assert.Equal(PlayFabServer.FindByUsername("tomturbo").Data["chests"].Value, GameVariables.playerChestData);

			game.Run(FormLogout);
			// After a second form logout the sign-in button must be usable again, and a fresh
			// registration must get starting values rather than the previous account's.
			Assert.True(Find("BtnLogging").GetComponent<UnityEngine.UI.Button>().interactable);
			game.Run("click BtnToCreate\ntype UserField runner22\ntype EmailField runner22@example.com\ntype PassField secret22\nclick BtnCreate\nwait 8");
			var data = PlayFabServer.FindByUsername("runner22").Data;
			Assert.Equal("1", data["Level"].Value);
			Assert.Equal("0", data["Trophies"].Value);
		}

		[Fact]
		public void ALostConnectionShowsTheReconnectMessageAndRestartsTheApp()
		{
			using var game = new TestGame();
			// The network drops 0.02 s into the sign-in; 49 s later no reconnect message shows
			// yet, and by 51 s it does, so the timeout falls between the two.
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin oldrunner\ntype PassFieldLogin oldrunner-pass\nclick BtnLogging\nwait 0.02\nnetwork off\nwait 49");
			Assert.NotEqual("check your connection and try again...", Text("ErrorTXT"));
			game.Run("wait 2");
			Assert.Equal("check your connection and try again...", Text("ErrorTXT"));
			game.Run("network on\nclick BtnReconnect");
			Assert.Equal("SceneIntro", Engine.ActiveScene);
		}

		[Fact]
		public void AnOlderAppThanTitleDataAsksIsSentToTheStore()
		{
			using var game = new TestGame();
			// 1.3.2 is after 1.2.10: the parts are compared one by one
			PlayFabServer.TitleData["opponentSequence"] = ",thumby,pinky,yubi,toe,1.2.10,2";
			game.Run(Register);
			Assert.Null(GameObject.Find("VersionPanel"));
			Assert.Equal("sprinter7", Text("UserName"));

			game.Restart();
			// A required 9.9.9 is above the app's version, so the next start shows the version
			// panel, and its store button opens the store page and stops the host.
			PlayFabServer.TitleData["opponentSequence"] = ",thumby,pinky,yubi,toe,9.9.9,2";
			game.Run("wait 8");
			Assert.NotNull(GameObject.Find("VersionPanel"));
			string shown = game.Run("click BtnAppStore");
			Assert.Contains("[Application.OpenURL] https://play.google.com/store/apps/details?id=", shown);
			Assert.True(game.Host.Stopped);
		}

		[Fact]
		public void OldFormatUserDataIsMigratedAtLogin()
		{
			using var game = new TestGame();
			// Signing in to an account stored in the old per-key format merges its data into
			// RecordEvent and OpponentDefeated, deletes the old keys and leaves its gem balance
			// (HC) at 0.
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin oldrunner\ntype PassFieldLogin oldrunner-pass\nclick BtnLogging\nwait 12");
			var data = PlayFabServer.FindByUsername("oldrunner").Data;
			Assert.Contains("\"recordEvent1\":\"13.500\"", data["RecordEvent"].Value);
			Assert.Contains("\"opp2event1\":\"1\"", data["OpponentDefeated"].Value);
			Assert.DoesNotContain(data.Keys, k => k.StartsWith("OpponentDefeated1Event") || k == "RecordEvent1" || k.StartsWith("AchievementEvent"));
			Assert.Equal(0, PlayFabServer.FindByUsername("oldrunner").Currency["HC"]);
			Assert.Equal("1", GameVariables.oppDefeated[1]);
		}

		[Fact]
		public void NewsFillTheirPanelsAndCountTheUnread()
		{
			using var game = new TestGame();
			game.Run(Register + "\nwait 1");
			// Three unread news are counted after sign-up; once the news panel has been opened,
			// the next start shows no count.
			Assert.Equal("3", Text("NewsCountText"));
			game.Run("click BtnNews");
			Assert.Equal("New runner: Yubi", Text("NewsTitle1"));
			game.Restart();
			game.Run("wait 8");
			Assert.Null(GameObject.Find("NewsCount"));
		}
	}
}
