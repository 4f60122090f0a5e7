/*
 * Checks the character screen reached by BtnCharacters: browsing and the scroll, buying with coins
 * or gems, selecting the runner, the custom panel, and saving character features to the server.
 * Start runs a sign-in script on a new TestGame, either the shared registration or the guest
 * entry. Open moves on to the character screen and returns what it shows. The asserts read the
 * labels, PlayerPrefs, the guest save reloaded by DBmanager.LoadDB and the server account.
 */
using PlayFab;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CharacterTests
	{
		/// <summary>A new player registered through the account canvas ("sprinter7"), or a guest.</summary>
		static TestGame Start(string signIn)
		{
			var game = new TestGame();
			game.Run(signIn);
			return game;
		}

		/// <summary>Goes from the main menu to the character screen.</summary>
		static string Open(TestGame game) => game.Run("click BtnCharacters\nwait 1\nshow");

		[Fact]
		public void BrowsingShowsEachCharactersNamePricesSkillsAndOwnership()
		{
			using var game = Start(AccountTests.Register);
			string shown = Open(game);
			Assert.Contains("CharName: DIGIT", shown);
			Assert.Contains("BtnSelectedText: Selected", shown);
			Assert.Contains("BtnSelectText: Select", game.Run("click BtnNaily\nshow"));
			shown = game.Run("click BtnKnuckle\nshow");
			Assert.Contains("CharName: KNUCKLE", shown);
			Assert.Contains("PriceCoins: 1500", shown);
			Assert.DoesNotContain("PriceGems", shown);
			Assert.Contains("Skills: Strong and steady.", shown);
			Assert.Contains("BtnBuyText: Buy", shown);
			// a drag of almost three buttons' width, then the scroll settles on SHIZHI
			shown = game.Run("drag CharacterScroll -550\nwait 1\nshow");
			Assert.Contains("CharName: SHIZHI", shown);
			Assert.Contains("PriceGems: 25", shown);
			Assert.Equal(-1000f, GameObject.Find("Content").GetComponent<RectTransform>().anchoredPosition.x, 0);
		}

		[Fact]
		public void AGuestBuysWithTheCurrencyThatPaysAndTooLittleOfBothShowsTheMessage()
		{
			using var game = Start(GuestTests.PlayAsGuest);
			GameObject.Find("Canvas").GetComponent<MyPlayFabTransac>().addGuestVC("HC", 40); // gems won, as a chest gives them
			// KNUCKLE costs 1500 coins or 30 gems
			PlayFabServer.TitleData["character03"] = PlayFabServer.TitleData["character03"].Replace("\"hardcurrency\":\"0\"", "\"hardcurrency\":\"30\"");
			Open(game);
			// Buying PINKY shows the message and sets showGemsPanel.
			Assert.Contains("MessageText", game.Run("click BtnPinky\nclick BtnBuy\nshow"));
			Assert.Equal(1, PlayerPrefs.GetInt("showGemsPanel"));
			// KNUCKLE is paid in gems since 1000 coins fall short of 1500: the 40 gems drop to 10,
			// the coins stay at 1000 and purchase slot 2 is set.
			string shown = game.Run("click BtnOk\nclick BtnKnuckle\nclick BtnBuy\nclick BtnYes\nshow");
			Assert.Contains("BtnSelectText: Select", shown);
			DBmanager.LoadDB();
			Assert.Equal("1", DBmanager.savedData.characterPurchased[2]);
			Assert.Equal(10, DBmanager.savedData.hardCurrency);
			Assert.Equal(1000, DBmanager.savedData.softCurrency);
		}

		[Fact]
		public void SelectingACharacterMakesItTheRunner()
		{
			using var game = Start(GuestTests.PlayAsGuest);
			Open(game);
			Assert.Contains("BtnSelectedText: Selected", game.Run("click BtnNaily\nclick BtnSelect\nshow"));
			// Selecting NAILY stores its key A02, swaps the menu's 3D runner and its name, and is
			// still selected after a restart.
			Assert.Equal("A02", Ixrario.PlayerPrefs.GetStringACT("multiplayerCharacter"));
			Assert.Equal("A02", GameVariables.currentCharacterKey);
			game.Run("click BtnBack\nwait 1");
			Assert.True(GameObject.Find("characters3D/naily").activeSelf);
			Assert.Null(GameObject.Find("characters3D/digit"));
			Assert.Equal("NAILY", PlayerPrefs.GetString("currentRunnerName"));
			game.Restart();
			game.Run("wait 6");
			string shown = Open(game);
			Assert.Contains("CharName: NAILY", shown);
			Assert.Contains("BtnSelectedText: Selected", shown);
		}

		[Fact]
		public void TheCustomPanelChangesTheMaterialAndThePreviewFaceMoves()
		{
			using var game = Start(GuestTests.PlayAsGuest);
			Open(game);
			var face = GameObject.Find("digitMesh").GetComponent<SkinnedMeshRenderer>();
			// The preview face's blend shapes are set as the screen opens, and the colour button
			// swaps the mesh's material.
			Assert.True(face.GetBlendShapeWeight(7) > 90);
			Assert.Equal(15f, face.GetBlendShapeWeight(2));
			game.Run("click BtnDigitBlue");
			Assert.Equal("digitBlue", face.material.name);
		}

		[Fact]
		public void SavedFeaturesGoToPlayFabAndComeBackAtTheNextLoginAfterAPurchase()
		{
			using var game = Start(AccountTests.Register);
			GameObject.Find("Canvas").GetComponent<MyPlayFabTransac>().updateUserVC("SC", 4000, null, null, false); // coins won
			Open(game);
			// Id 03 and level 4 are saved locally as a string starting "03,4," and on the server
			// under level03.
			game.Run("type IdCharacter 03\ntype Level 4\nclick BtnSaveJson\nwait 1");
			Assert.StartsWith("03,4,", Ixrario.PlayerPrefs.GetStringACT("CharacterFeatures03"));
			Assert.Contains("\"level03\":\"4\"", PlayFabServer.FindByUsername("sprinter7").Data["CharacterFeatures"].Value);
			// offline the server never takes the purchase, so it is not kept
			game.Run("network off\nclick BtnKnuckle\nclick BtnBuy\nclick BtnYes\nwait 1\nnetwork on\nclick BtnBack\nwait 1");
			// KNUCKLE is still buyable after the offline attempt; bought online, slot 2 becomes 1
			// and the coins end at 3500 = 1000 + 4000 - 1500.
			Assert.Contains("BtnBuyText: Buy", game.Run("click BtnCharacters\nwait 1\nclick BtnKnuckle\nshow"));
			game.Run("click BtnKnuckle\nclick BtnBuy\nclick BtnYes\nwait 1");
			var account = PlayFabServer.FindByUsername("sprinter7");
			Assert.Equal("1,1,1,0,0,0,0,0,0,0,0,0", account.Data["CharacterPurchased"].Value);
			Assert.Equal(3500, account.Currency["SC"]);

			// After a restart the features and purchases come back from the server into the local
			// prefs.
			game.Restart();
			game.Run("wait 8");
			Assert.StartsWith("03,4,", Ixrario.PlayerPrefs.GetStringACT("CharacterFeatures03"));
			Assert.Equal("1,1,1,0,0,0,0,0,0,0,0,0", Ixrario.PlayerPrefs.GetStringACT("CharacterPurchased"));
		}
	}
}
