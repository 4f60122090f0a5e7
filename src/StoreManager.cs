/*
 * Fetches a PlayFab store and catalog, keeps their item IDs and virtual-currency prices in two
 * public lists, and buys one fixed item with soft currency. loadPlayFabItems sends both requests
 * at once, and each result arrives in its own callback, so either list may fill first. Both
 * callbacks append without clearing, so each further call to loadPlayFabItems adds the items
 * again. Errors from all three PlayFab calls go to one logging handler. After a purchase, the
 * soft-currency balance in GameVariables is lowered and shown on a MyPlayFabManager on the same
 * GameObject, if there is one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoreManager : MonoBehaviour {

    public struct fourItems
    {
        public string ID;
        public string NAME;
        public string HARDPRICE;
        public string SOFTPRICE;

        
    }

    public struct threeItems
    {
        public string ID;

        public string HARDPRICE;

        public string SOFTPRICE;
    }

    /// <summary>
    /// Filled by onGetCatalogCallback, keeping only items priced in both "HC" and "SC".
    /// </summary>
    public List<fourItems> itemsCatalog = new List<fourItems>();

    /// <summary>
    /// Filled by onGetStoreCallback, one entry per store item in the order the server returns them.
    /// </summary>
    public List<threeItems> itemsStore = new List<threeItems>();

    public void loadPlayFabItems()
    {
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest
        {
            CatalogVersion = "Clothes",
            StoreId = "STORE01"
        }, onGetStoreCallback, onCallbackError);

        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
        {
            CatalogVersion = "Clothes"
        }, onGetCatalogCallback, onCallbackError);
    }


    void onGetStoreCallback(GetStoreItemsResult result)
    {
        threeItems storeItem;
        int i = 0;
        for (; i < result.Store.Count; i++)
        {
            storeItem.ID = result.Store[i].ItemId;
            // storeItem is a struct that is reused across iterations, and each Add stores a copy.
            // Resetting both prices here stops a price from the previous item carrying over when
            // the current item lacks that currency.
            storeItem.HARDPRICE = string.Empty;
            storeItem.SOFTPRICE = string.Empty;

            if (result.Store[i].VirtualCurrencyPrices.ContainsKey("HC"))
            {
                storeItem.HARDPRICE = result.Store[i].VirtualCurrencyPrices["HC"].ToString();                
            }
            if (result.Store[i].VirtualCurrencyPrices.ContainsKey("SC"))
            {
                storeItem.SOFTPRICE = result.Store[i].VirtualCurrencyPrices["SC"].ToString();              
            }
            itemsStore.Add(storeItem);

        }
    }

    void onGetCatalogCallback(GetCatalogItemsResult result)
    {
        fourItems catalogItem;
        int i = 0;
        for(; i < result.Catalog.Count; i++)
        {
            catalogItem.ID = result.Catalog[i].ItemId;
            catalogItem.NAME = result.Catalog[i].DisplayName;
            catalogItem.HARDPRICE = string.Empty;
            catalogItem.SOFTPRICE = string.Empty;

            // Entries are added with both price fields still empty; the presence of both
            // currencies decides only whether the item is kept.
            if (result.Catalog[i].VirtualCurrencyPrices.ContainsKey("HC") && result.Catalog[i].VirtualCurrencyPrices.ContainsKey("SC"))
            {
                itemsCatalog.Add(catalogItem);
            }
        }
    }


    void onCallbackError(PlayFabError error)
    {
        Debug.Log("Got an error: " + error.Error);
    }

    public void purchaseItem()
    {
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest()
        {
            CatalogVersion = "Clothes",
            StoreId = "STORE01",
            ItemId = "RS",
            VirtualCurrency = "SC",
            Price = 125
        }, onPurchaseCallBack, onCallbackError);
    }

    void onPurchaseCallBack(PurchaseItemResult result)
    {
        
        Debug.Log("$$ compro: " + result.Items[0].DisplayName + " , el: " + result.Items[0].PurchaseDate);

        // The balance is held as a string and parsed here; int.Parse throws if it is not numeric.
        // A stored "300" becomes "175" after the 125 deduction.
        int currSC = int.Parse(GameVariables.softCurrencyKey);
        currSC -= 125;
        GameVariables.softCurrencyKey = (ObscuredString)currSC.ToString();

        // The display is updated only when MyPlayFabManager sits on this same GameObject.
        MyPlayFabManager pfab = GetComponent<MyPlayFabManager>();
        if (pfab != null)
        {
            pfab.userSoftTXT.text = (string)GameVariables.softCurrencyKey;
        }
    }
}
