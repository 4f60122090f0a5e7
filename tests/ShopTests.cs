/*
 * Exercises the in-game shop: packs read from title data, gem purchases, the remove-ads item and
 * its restore, trading gems for coins, buying a store item with coins, and the top bar. Account
 * players are checked against PlayFabServer's records and guests against DBmanager's saved data.
 * StoreStandIn.ApproveNextPurchase is called before each click that should succeed; clicks without
 * it leave balances and buttons unchanged.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
	public class ShopTests : GameTests
	{
		/// <summary>
		/// Signs in the seeded oldrunner account and waits 12 s for its data to load.
		/// </summary>
		const string SignInOldRunner = "click BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin oldrunner\ntype PassFieldLogin oldrunner-pass\nclick BtnLogging\nwait 12";

		static bool Interactable(string name) => Find(name).GetComponent<UnityEngine.UI.Button>().interactable;

		[Fact]
		public void TheShopShowsThePacksOfTitleDataAndOpensOnTheTabAskedFor()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnShopGems\nwait 1");
			Assert.NotNull(Find("GemsPanel"));
			Assert.Null(Find("CoinsPanel"));
			Assert.Equal("3000", Text("HC_amountIAP6"));
			Assert.Equal("99.99", Text("HC_priceIAP6"));
			Assert.Equal("50%\nOFF", Text("HC_priceOffIAP6"));
			game.Run("click BtnBackIAPMenu\nwait 1\nclick BtnShopCoins\nwait 1");
			Assert.Null(Find("GemsPanel"));
			Assert.Equal("3500", Text("SC_amountIAP3"));
			Assert.Equal("50", Text("SC_priceIAP3"));
			Assert.Equal("40%\nOFF", Text("SC_priceOffIAP3"));
		}

		[Fact]
		public void AGemPackIsCreditedOnlyWhenTheStoreApprovesThePayment()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnShopGems\nwait 1\nclick BtnIAP2Gems\nwait 1");
			var account = PlayFabServer.FindByUsername("sprinter7");
			// Without approval the first click leaves the gem balance at zero, both on the server
			// and on screen.
			Assert.Equal(0, account.Currency["HC"]);
			Assert.Equal("0", Text("UserGems"));
			StoreStandIn.ApproveNextPurchase();
			game.Run("click BtnIAP2Gems\nwait 1");
			Assert.Equal(110, account.Currency["HC"]);
			Assert.Equal("110", Text("UserGems"));

			using var guest = new TestGame();
			guest.Run(GuestTests.PlayAsGuest + "\nclick BtnShopGems\nwait 1\nclick BtnIAP1Gems\nwait 1");
			Assert.Equal(0, DBmanager.savedData.hardCurrency);
			StoreStandIn.ApproveNextPurchase();
			guest.Run("click BtnIAP1Gems\nwait 8");
			Assert.Equal(20, DBmanager.savedData.hardCurrency);
			Assert.Equal("20", Text("UserGems"));
			// For a guest the gems land in the local saved data, and the guest's server account
			// stays at zero.
			Assert.Equal(0, PlayFabServer.FindByUsername("GuestUserFW").Currency["HC"]);
		}

		[Fact]
		public void RemoveAdsGoesOffOnlyAfterAnApprovedPurchaseAndARestoreGivesItToTheNextAccount()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnShopCoins\nwait 1\nclick BtnIAP5\nwait 1\nclick BtnIAP4\nwait 1");
			// Clicking BtnIAP5 before any purchase, then BtnIAP4 without approval, both leave the
			// remove-ads button enabled.
			Assert.True(Interactable("BtnIAP4"));
			StoreStandIn.ApproveNextPurchase();
			game.Run("click BtnIAP4\nwait 1");
			Assert.False(Interactable("BtnIAP4"));
			Assert.True(PlayFabServer.FindByUsername("sprinter7").Data.ContainsKey("iapPurchased"));

			game.Run("click BtnBackIAPMenu\nclick BtnSettings\nclick BtnLogout\nwait 3\n" + SignInOldRunner + "\nclick BtnShopCoins\nwait 1");
			Assert.True(Interactable("BtnIAP4"));
			// Clicking BtnIAP5 on the oldrunner account disables the button and marks that account
			// as purchased too.
			game.Run("click BtnIAP5\nwait 1");
			Assert.False(Interactable("BtnIAP4"));
			Assert.True(PlayFabServer.FindByUsername("oldrunner").Data.ContainsKey("iapPurchased"));
		}

		[Fact]
		public void GemsChangeForCoinsOnPlayFabForAnAccountAndInTheFileForAGuest()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register + "\nclick BtnShopCoins\nwait 1\nclick BtnIAP1");
			// With zero gems, the trade shows a message panel instead of the confirm panel.
			Assert.NotNull(Find("MessagePanel"));
			Assert.Null(Find("ConfirmPanel"));
			var account = PlayFabServer.FindByUsername("sprinter7");
			account.Currency["HC"] = 45;
			// The server balance and the in-memory key are both set to 45. The trade then takes 10
			// gems and adds 500 coins, so 45 becomes 35 and 1000 becomes 1500.
			GameVariables.hardCurrencyKey = "45";
			game.Run("click BtnMessageOk\nclick BtnIAP1\nclick BtnConfirmOk\nwait 3");
			Assert.Equal(35, account.Currency["HC"]);
			Assert.Equal(1500, account.Currency["SC"]);
			Assert.Equal("35", Text("UserGems"));
			// Coin counts use a dot as the thousands separator.
			Assert.Equal("1.500", Text("UserCoins"));

			using var guest = new TestGame();
			guest.Run(GuestTests.PlayAsGuest);
			DBmanager.savedData.hardCurrency = 10;
			GameVariables.hardCurrencyKey = "10";
			guest.Run("click BtnShopCoins\nwait 1\nclick BtnIAP1\nclick BtnConfirmOk\nwait 3");
			// Reloading from disk proves the guest trade reached the file and not only memory: 10
			// gems become 0 and coins reach 1500.
			DBmanager.LoadDB();
			Assert.Equal(0, DBmanager.savedData.hardCurrency);
			Assert.Equal(1500, DBmanager.savedData.softCurrency);
			Assert.Equal("0", Text("UserGems"));
		}

		[Fact]
		public void TheStoreItemIsPaidFromTheAccountsCoinsAndRefusedWithoutThem()
		{
			using var game = new TestGame();
			game.Run(AccountTests.Register);
			var store = Engine.SceneObjects().First(g => g.name == "account").GetComponent<StoreManager>();
			Assert.Contains(store.itemsStore, i => i.ID == "RS" && i.SOFTPRICE == "125");
			game.Run("click BtnShopCoins\nwait 1\nclick BtnBuyRS\nwait 1");
			var account = PlayFabServer.FindByUsername("sprinter7");
			// The RS item costs 125 coins, so 1000 becomes 875 and one RS lands in the inventory.
			Assert.Equal(875, account.Currency["SC"]);
			Assert.Contains(account.Inventory, i => i.ItemId == "RS");
			Assert.Equal("875", Text("UserCoins"));
			account.Currency["SC"] = 100;
			// At 100 coins, below the 125 price, the purchase is refused and nothing changes on
			// the server or on screen.
			game.Run("click BtnBuyRS\nwait 1");
			Assert.Equal(100, account.Currency["SC"]);
			Assert.Single(account.Inventory);
			Assert.Equal("875", Text("UserCoins"));
		}

		[Fact]
		public void TheTopBarShowsThePlayerAndBackGoesToTheMainMenu()
		{
			using var game = new TestGame();
			game.Run("wait 2\nclick BtnLoginFW\nclick BtnNickname\ntype UserFieldLogin ritarocket\ntype PassFieldLogin rival-1-pass\nclick BtnLogging\nwait 8");
			string shown = game.Run("click BtnCharacters\nwait 1\nshow");
			Assert.Contains("TopName: ritarocket", shown);
			Assert.Contains("TopLevel: 12", shown);
			Assert.Contains("TopTrophies: 5/135", shown);
			Assert.Contains("TopGems: 0", shown);
			Assert.Contains("TopCoins: 1.000", shown);
			// The top bar shows trophies as 5/135, and the level slider holds the same 5.
			Assert.Equal(5, GameObject.Find("TopLevelBar").GetComponent<UnityEngine.UI.Slider>().value);
			Assert.Contains("[scene] SceneMainMenu_07", game.Run("click BtnBack\nwait 0.1"));
		}
	}
}
