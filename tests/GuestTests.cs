/*
 * Tests of guest play. A guest plays from a local save file, can turn that progress into a new
 * account, and can download an existing account whose email it enters. GuestWithProgress writes
 * progress into the guest save and restarts. FacebookTests reuses it too. Prefs reads the device's
 * PlayerPrefs.json from the game's data path, so a test can search what the device stored.
 */
using System.IO;
using PlayFab;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GuestTests : GameTests
	{
		/// <summary>
		/// Public so other test classes can put it at the start of their scripts.
		/// </summary>
		public const string PlayAsGuest = "wait 2\nclick BtnGuest\nwait 6";
		/// <summary>
		/// The trailing newline lets callers append more commands. Replace calls swap the nickname
		/// or the password.
		/// </summary>
		const string SignUp = "click BtnStats\nclick BtnConnect\ntype UserField guestrunner\ntype PassField secret77\n";
		/// <summary>
		/// File.ReadAllText throws if the game has not written the file yet.
		/// </summary>
		internal static string Prefs(TestGame game) => File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.json"));


		// A guest who has played before: the guest file holds some progress.
		internal static void GuestWithProgress(TestGame game)
		{
			game.Run(PlayAsGuest);
			// These fields are set directly and saved with SaveDB. The restart then makes the next
			// start load them back from the guest file.
			DBmanager.savedData.softCurrency = 2500;
			DBmanager.savedData.hardCurrency = 12;
			DBmanager.savedData.trophies = 30;
			// Index 3 is the fourth character: it shows up as the fourth 1 in "1,1,0,1,…" below.
			DBmanager.savedData.characterPurchased[3] = "1";
			// Slot 0 appears on the server as "opp1event1":"1".
			DBmanager.savedData.opponentDefeated[0] = "1";
			DBmanager.savedData.recordEvent1 = "11.5";
			DBmanager.SaveDB();
			game.Restart();
		}

		[Fact]
		public void AGuestPlaysFromTheLocalFileAndTheNextStartSignsInAsTheGuestAgain()
		{
			using var game = new TestGame();
			GuestWithProgress(game);
			string shown = game.Run("wait 6\nshow");
			string name = PlayerPrefs.GetString("guestName");
			Assert.StartsWith("Guest", name);
			Assert.Contains("UserName: " + name, shown);
			// 2500 coins are displayed as "2.500".
			Assert.Contains("UserCoins: 2.500", shown);
			Assert.Contains("UserGems: 12", shown);
			Assert.Contains("TrophiesLevel: 30/25", shown);
		}

		[Fact]
		public void AGuestIsAskedToSignUpAndTheSignUpOpens()
		{
			using var game = new TestGame();
			game.Run(PlayAsGuest + "\nclick BtnStats");
			Assert.Equal("to access you have to sign up!", Text("TxtConnect"));
			Assert.Null(GameObject.Find("StatsMenu"));
			game.Run("click BtnConnect");
			Assert.NotNull(GameObject.Find("CreatePanel"));
			Assert.Equal("* can create a new user or use an existing one", Text("forgotTextNote"));
			Assert.NotNull(GameObject.Find("forgotLink"));
		}

		[Fact]
		public void AGuestsProgressMovesToANewAccount()
		{
			using var game = new TestGame();
			GuestWithProgress(game);
			// a nickname the server refuses shows its error, and the corrected one goes on
			game.Run("wait 6\n" + SignUp.Replace("guestrunner", "guest_runner") + "type EmailField guest.runner@example.com\nclick BtnCreate\nwait 2\nclick BtnConfirmRegister\nwait 2");
			Assert.Equal("Nickname is invalid (6-24 characters)", Text("ErrorTXT"));
			// Cancelling keeps the password and email fields, so only the nickname is typed again.
			game.Run("click BtnCancelRegister\ntype UserField guestrunner\nclick BtnCreate\nwait 2");
			Assert.Equal("Confirm registration with guest.runner@example.com ?", Text("TxtConfirmation"));
			string shown = game.Run("click BtnConfirmRegister\nwait 10\nshow");

			var account = PlayFabServer.FindByUsername("guestrunner");
			Assert.Equal(2500, account.Currency["SC"]);
			Assert.Equal(12, account.Currency["HC"]);
			Assert.Equal("30", account.Data["Trophies"].Value);
			// TrimEnd drops a trailing comma, so the list compares with or without one.
			Assert.Equal("1,1,0,1,0,0,0,0,0,0,0,0", account.Data["CharacterPurchased"].Value.TrimEnd(','));
			Assert.Contains("\"opp1event1\":\"1\"", account.Data["OpponentDefeated"].Value);
			Assert.Contains("\"recordEvent1\":\"11.5\"", account.Data["RecordEvent"].Value);
			// The guest flag is cleared and the account flag set, so the restart signs in to the
			// account.
			Assert.Equal(0, PlayerPrefs.GetInt("guestLogin"));
			Assert.Equal(1, PlayerPrefs.GetInt("ixrarioLogin"));
			Assert.Contains("UserName: guestrunner", shown);

			// the next start signs in by itself, and neither the device nor the analytics keep the password
			game.Restart();
			Assert.Contains("UserName: guestrunner", game.Run("wait 8\nshow"));
			// The password is searched for in both the stored prefs and everything the game wrote
			// to its output.
			Assert.DoesNotContain("secret77", Prefs(game) + game.Output);
		}

		[Fact]
		public void AGuestWithTheEmailOfAnAccountMayDownloadItOrGoBack()
		{
			using var game = new TestGame();
			// Using an existing account's email and password makes the sign-up offer that
			// account's progress.
			game.Run(PlayAsGuest + "\n" + SignUp.Replace("secret77", "oldrunner-pass") + "type EmailField old.runner@example.com\nclick BtnCreate\nwait 1");
			Assert.StartsWith("A progress already exists", Text("TxtUserExist"));
			game.Run("click BtnCancelGetProgress");
			Assert.Null(GameObject.Find("panelUserExist"));
			// Going back leaves the player a guest.
			Assert.Equal(1, PlayerPrefs.GetInt("guestLogin"));

			game.Run("click BtnCreate\nwait 1\nclick BtnOkGetProgress\nwait 10");
			Assert.Equal("oldrunner", Text("UserName"));
			Assert.Equal(0, PlayerPrefs.GetInt("guestLogin"));
			Assert.Equal(1, PlayerPrefs.GetInt("ixrarioLogin"));
			game.Restart();
			Assert.Contains("UserName: oldrunner", game.Run("wait 8\nshow"));
			// Even after downloading the account, its password is not written to the device.
			Assert.DoesNotContain("oldrunner-pass", Prefs(game));
		}
	}
}
