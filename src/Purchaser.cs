using System;
using UnityEngine;

/// <summary>
/// The game's in-app purchases through Unity IAP.
/// </summary>
public class Purchaser : MonoBehaviour {

	public void setIAPmanager(IAPmanager manager) {
		throw new NotImplementedException();
	}

	public void BuyConsumable(int id) {
		throw new NotImplementedException();
	}

	public void BuyNonConsumable() {
		throw new NotImplementedException();
	}

	public void RestorePurchases() {
		throw new NotImplementedException();
	}
}
