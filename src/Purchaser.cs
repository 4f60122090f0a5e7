using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's in-app purchases through Unity IAP: the gem packs of title data (pack n is the product
/// "h" + n, as the iapIds of the settings) and the ad removal. The store is initialized when the shop
/// registers itself; a completed purchase is credited through MyPlayFabTransac and shown on the shop.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {

	private IStoreController m_StoreController;
	private IExtensionProvider m_StoreExtensionProvider;

	private const string kProductIDNonConsumable = "noAds";

	private IAPmanager iapmngr_script;
	private MyPlayFabTransac pftrans_script;

	public void setIAPmanager(IAPmanager manager) {
		iapmngr_script = manager;
		pftrans_script = manager.transform.root.GetComponent<MyPlayFabTransac>();

		if(m_StoreController == null) {
			InitializePurchasing();
		}
	}

	void InitializePurchasing() {
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// One consumable a gem pack of title data, as MyPlayFabManager stored them.
		string[] amArrayHC = Ixrario.PlayerPrefs.GetStringArrayACT("amountHC", ",");
		for(int i = 0; i < amArrayHC.Length; i++) {
			builder.AddProduct("h" + (i + 1), ProductType.Consumable);
		}
		builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);

		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyConsumable(int id) {
		BuyProductID("h" + id);
	}

	public void BuyNonConsumable() {
		BuyProductID(kProductIDNonConsumable);
	}

	void BuyProductID(string productId) {
		if(m_StoreController == null) {
			Debug.Log("BuyProductID FAIL. Not initialized.");
			return;
		}

		Product product = m_StoreController.products.WithID(productId);
		if(product != null && product.availableToPurchase) {
			Debug.Log("Purchasing product asynchronously: " + product.definition.id);
			m_StoreController.InitiatePurchase(product);
		} else {
			Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
		}
	}

	// The store gives back the ad removal bought before, through ProcessPurchase.
	public void RestorePurchases() {
		if(m_StoreController == null) {
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
		apple.RestoreTransactions((result) => {
			Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
		});
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		Debug.Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		string id = args.purchasedProduct.definition.id;
		Debug.Log("ProcessPurchase: PASS. Product: " + id);

		// Guests keep their gems in the local file; the guest PlayFab account is shared.
		bool guest = UnityEngine.PlayerPrefs.GetInt("guestLogin") == 1;

		if(id == kProductIDNonConsumable) {
			Ixrario.PlayerPrefs.SetBoolACT("noAds", true);
			Ixrario.PlayerPrefs.saveACT();
			if(!guest) pftrans_script.updateUserOneDATA("iapPurchased", "1");
			pftrans_script.updateNoAdsPurchase(iapmngr_script, "SC");
		} else {
			string[] amArrayHC = Ixrario.PlayerPrefs.GetStringArrayACT("amountHC", ",");
			int amount = int.Parse(amArrayHC[int.Parse(id.Substring(1)) - 1]);
			if(guest) {
				pftrans_script.addGuestVC("HC", amount);
				iapmngr_script.updateUI("HC");
			} else {
				pftrans_script.updateUserVC("HC", amount, iapmngr_script, null, false);
			}
		}

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		Debug.Log("OnPurchaseFailed: FAIL. Product: " + (product != null ? product.definition.id : "none") + ", PurchaseFailureReason: " + failureReason);
	}
}
