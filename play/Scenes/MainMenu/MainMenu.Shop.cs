/*
 * Builds the shop panel "IAPMenu" for the main menu: an IAPmanager with its sounds, a separate
 * "_UnityIAPs" object carrying Purchaser, a coins panel, a gems panel and two hidden dialogs.
 * IAPmanager's coin and gem texts are the header's MyPlayFabTransac texts, so both update the same
 * labels. This relies on transac and account already being set when it runs. Pack buttons and
 * texts are wired by name through Field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// The shop (IAPMenu with IAPmanager): the coins tab (gems for coins, remove ads, restore, the PlayFab store's
	/// item), the gems tab (packs for money), the confirm and message panels, and "_UnityIAPs" with Purchaser.
	/// The shop's balances are the header's.
	/// </summary>
	public static partial class MainMenu
	{
		static void BuildShop()
		{
			var shop = Panel("IAPMenu").gameObject;
			shop.AddComponent<AudioSource>();
			var iap = shop.AddComponent<IAPmanager>();
			Make.Object("_UnityIAPs").AddComponent<Purchaser>();
			iap.txtCoins = transac.txtCoins;
			iap.txtGems = transac.txtGems;
			iap.coinSound = Make.Clip("coins");
			iap.gemSound = Make.Clip("gems");

			iap.coinsPanel = Make.Panel("CoinsPanel", shop.transform);
			for (int n = 1; n <= 3; n++)
			{
				// Object names and field names match here; for n = 2 the fields are btnIAP2,
				// SC_amountIAP2, SC_priceIAP2 and SC_priceOffIAP2.
				Field(iap, "btnIAP" + n, Make.Button("BtnIAP" + n, iap.coinsPanel, label: "Coins pack " + n));
				foreach (string text in new[] { "SC_amountIAP", "SC_priceIAP", "SC_priceOffIAP" })
					Field(iap, text + n, Make.Text(text + n, iap.coinsPanel));
			}
			iap.btnIAP4 = Make.Button("BtnIAP4", iap.coinsPanel, label: "Remove ads");
			iap.btnIAP5 = Make.Button("BtnIAP5", iap.coinsPanel, label: "Restore purchases");
			// The running shoes button calls StoreManager on the account object, not IAPmanager.
			Make.Button("BtnBuyRS", iap.coinsPanel, account.GetComponent<StoreManager>(), "purchaseItem", label: "Running shoes");

			iap.gemsPanel = Make.Panel("GemsPanel", shop.transform);
			for (int n = 1; n <= 6; n++)
			{
				// The field name takes an underscore that the object name lacks: n = 1 sets
				// btnIAP1_Gems to the object "BtnIAP1Gems".
				Field(iap, "btnIAP" + n + "_Gems", Make.Button("BtnIAP" + n + "Gems", iap.gemsPanel, label: "Gems pack " + n));
				foreach (string text in new[] { "HC_amountIAP", "HC_priceIAP", "HC_priceOffIAP" })
					Field(iap, text + n, Make.Text(text + n, iap.gemsPanel));
			}

			iap.confirmPanel = Make.Panel("ConfirmPanel", shop.transform, false);
			Make.Text("ConfirmText", iap.confirmPanel, "Change gems for coins?");
			// confirmOk is registered first, so it runs before the same click hides the panel.
			Make.Button("BtnConfirmOk", iap.confirmPanel, iap, "confirmOk", label: "Yes")
				.onClick.AddPersistentListener(iap.confirmPanel.gameObject, "SetActive", false);
			// No only hides the panel and calls nothing on IAPmanager.
			Make.Button("BtnConfirmCancel", iap.confirmPanel, iap.confirmPanel.gameObject, "SetActive", false, "No");
			iap.messagePanel = Make.Panel("MessagePanel", shop.transform, false);
			Make.Text("MessageText", iap.messagePanel, "You need more gems");
			Make.Button("BtnMessageOk", iap.messagePanel, iap.messagePanel.gameObject, "SetActive", false, "Ok");
		}

		/// <summary>
		/// GetField finds only public fields; a name with no matching field makes GetField return
		/// null, and SetValue then throws.
		/// </summary>
		static void Field(Object script, string name, object value) => script.GetType().GetField(name).SetValue(script, value);
	}
}
