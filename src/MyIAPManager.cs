/*
 * Registers one consumable product, with its App Store id, and starts Unity IAP from the
 * constructor, so creating an instance begins initialization.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class MyIAPManager : IStoreListener {
	private IStoreController controller;
	private IExtensionProvider extensions;

	public MyIAPManager() {
			var builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance (UnityEngine.Purchasing.StandardPurchasingModule.Instance());
			
			builder.AddProduct("100_gold_coins", ProductType.Consumable, new IDs {
					{"100_gold_coins_apple", "AppleAppStore"},
			});
			
			UnityPurchasing.Initialize(this, builder);
		
	}
	/// <summary>
	/// The controller and extensions are kept once initialization succeeds.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		this.extensions = extensions;
	}
	
	public void OnInitializeFailed(InitializationFailureReason error) {
		
	}
	
	/// <summary>
	/// Returning Complete tells Unity IAP every purchase is finished at once.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
		
	}
}
