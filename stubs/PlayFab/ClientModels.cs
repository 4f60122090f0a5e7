// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels, PlayFab.SharedModels),
// with the members the game uses.
using System;
using System.Collections.Generic;

namespace PlayFab.SharedModels
{
	public class PlayFabRequestCommon { }
	public class PlayFabResultCommon
	{
		public object CustomData;
	}
}

namespace PlayFab.ClientModels
{
	using PlayFab.SharedModels;

	/// <summary>
	/// Only Public here; the SDK's UserDataPermission also has Private.
	/// </summary>
	public enum UserDataPermission { Public }

	/// <summary>
	/// Only Value here; the SDK's record also has LastUpdated and Permission.
	/// </summary>
	public class UserDataRecord
	{
		public string Value;
	}

	public class LoginResult : PlayFabResultCommon
	{
		public string PlayFabId;
		public bool NewlyCreated;
	}

	public class LoginWithPlayFabRequest : PlayFabRequestCommon { public string TitleId, Username, Password; }
	public class LoginWithEmailAddressRequest : PlayFabRequestCommon { public string TitleId, Email, Password; }
	public class LoginWithFacebookRequest : PlayFabRequestCommon { public string TitleId, AccessToken; public bool? CreateAccount; }
	public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; public bool? ForceLink; }
	public class LinkFacebookAccountResult : PlayFabResultCommon { }
	public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string TitleId, CustomId; }
	public class LinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; }
	public class LinkCustomIDResult : PlayFabResultCommon { }

	public class RegisterPlayFabUserRequest : PlayFabRequestCommon
	{
		public string TitleId, Username, Email, Password, DisplayName;
	}
	public class RegisterPlayFabUserResult : PlayFabResultCommon { public string PlayFabId; }

	public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

	public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId, Username, Email, TitleDisplayName; }
	public class UserAccountInfo
	{
		public string PlayFabId, Username;
	}
	public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserData, GetUserVirtualCurrency;
	}
	public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
	{
		public string PlayFabId;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}
	public class GetPlayerCombinedInfoResultPayload
	{
		public Dictionary<string, UserDataRecord> UserData;
		public Dictionary<string, int> UserVirtualCurrency;
	}
	public class GetPlayerCombinedInfoResult : PlayFabResultCommon
	{
		public string PlayFabId;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class UpdateUserDataRequest : PlayFabRequestCommon
	{
		public Dictionary<string, string> Data;
		public List<string> KeysToRemove;
		public UserDataPermission? Permission;
	}
	public class UpdateUserDataResult : PlayFabResultCommon { }

	public class GetUserDataRequest : PlayFabRequestCommon
	{
		public string PlayFabId;
		public List<string> Keys;
	}
	public class GetUserDataResult : PlayFabResultCommon
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
	public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

	public class GetTitleNewsRequest : PlayFabRequestCommon { public int? Count; }
	public class TitleNewsItem { public string Title, Body; public DateTime Timestamp; }
	public class GetTitleNewsResult : PlayFabResultCommon { public List<TitleNewsItem> News; }

	public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon { public string Email, TitleId; }
	public class SendAccountRecoveryEmailResult : PlayFabResultCommon { }

	public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
	public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
	/// <summary>
	/// Empty here, whereas the SDK's result carries the new Balance, the BalanceChange, the
	/// PlayFabId and the VirtualCurrency.
	/// </summary>
	public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon
	{
	}

	public class GetTimeRequest : PlayFabRequestCommon { }
	public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }

	public class GetStoreItemsRequest : PlayFabRequestCommon { public string CatalogVersion, StoreId; }
	public class StoreItem
	{
		public string ItemId;
		public Dictionary<string, uint> VirtualCurrencyPrices;
	}
	public class GetStoreItemsResult : PlayFabResultCommon
	{
		public List<StoreItem> Store;
	}

	public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
	public class CatalogItem
	{
		public string ItemId, DisplayName;
		public Dictionary<string, uint> VirtualCurrencyPrices;
	}
	public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

	public class PurchaseItemRequest : PlayFabRequestCommon
	{
		public string CatalogVersion, StoreId, ItemId, VirtualCurrency;
		public int Price;
	}
	public class ItemInstance
	{
		public string DisplayName;
		public DateTime? PurchaseDate;
	}
	public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }

	public class GetPlayFabIDsFromFacebookIDsRequest : PlayFabRequestCommon { public List<string> FacebookIDs; }
	public class FacebookPlayFabIdPair { public string FacebookId, PlayFabId; }
	public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon { public List<FacebookPlayFabIdPair> Data; }
}
