// Stand-in for the PlayFab client SDK's PlayFabClientAPI: each call goes to the stand-in game server in this
// process (PlayFabServer) and its callback comes on a later frame, never inside the call. With the device off the
// network (Application.internetReachability NotReachable) a request gets no answer.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		static void Call<TRequest, TResult>(TRequest request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback,
			object customData, Func<TRequest, TResult> serve) where TRequest : PlayFabRequestCommon where TResult : PlayFabResultCommon
		{
			// Unlike the real SDK, which reports a failed connection through errorCallback,
			// neither callback is ever invoked here, so code waiting on either one is never
			// resumed.
			if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) return;
			TResult result = null;
			PlayFabError error = null;
			try { result = serve(request); }
			catch (PlayFabServer.Failure f) { error = f.Error; }
			// CustomData is attached only to a result; this stub's PlayFabError has no CustomData
			// field, while the SDK's error carries it too.
			if (result != null) result.CustomData = customData;
			UnityEngine.Engine.Later(() =>
			{
				if (error != null) errorCallback?.Invoke(error);
				else resultCallback?.Invoke(result);
			});
		}

		/// <summary>
		/// extraHeaders is accepted but never used by any call here; the real SDK adds them to the
		/// HTTP request.
		/// </summary>
		public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.LoginWithPlayFab);
		public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.LoginWithEmailAddress);
		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.LoginWithFacebook);
		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.LinkFacebookAccount);
		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.LoginWithCustomID);
		public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.LinkCustomID);
		public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.RegisterPlayFabUser);
		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.UpdateUserTitleDisplayName);
		public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetAccountInfo);
		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetPlayerCombinedInfo);
		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.UpdateUserData);
		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetUserData);
		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetTitleData);
		public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetTitleNews);
		public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.SendAccountRecoveryEmail);
		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.AddUserVirtualCurrency);
		public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.SubtractUserVirtualCurrency);
		public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetTime);
		public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetStoreItems);
		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetCatalogItems);
		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.PurchaseItem);
		public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
			Call(request, resultCallback, errorCallback, customData, PlayFabServer.GetPlayFabIDsFromFacebookIDs);
	}
}
