/*
 * Runs the same Facebook login and profile fetch as a static helper with no scene objects,
 * reporting progress through the loginState string. A login moves it from "wait" to "connecting",
 * then to "loginOk" once the profile is parsed, or to "loginKo" on error, cancel or an unreadable
 * profile. Profile fields and the picture URL are stored in public static strings.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using UnityEngine.UI;

using Facebook.Unity;
using Facebook.MiniJSON;

using PlayFab;
using PlayFab.ClientModels;


public static class MyFacebookManager {

	/// <summary>
	/// Values used: "wait", "connecting", "loginOk" and "loginKo". When the session already exists,
	/// InitializeFB requests the profile directly and "connecting" is skipped.
	/// </summary>
	public static string loginState = "wait";

	static bool reLoginInPlayFab;
	public static bool loginStarting;

	public static bool loginFromFacebook = false;
	
	public static string playerName;
	public static string playerEmail;
	public static string playerGender;
	public static string playerAge;
	public static string playerBirthday;
	public static string playerLocale;
	public static string playerTimezone;
	public static string playerPictureURL;

	#region FB initialization
	
	public static void InitializeFB () {
		if (!FB.IsLoggedIn) {
			if (!FB.IsInitialized) {
				FB.Init(OnInitCompleted, OnHideUnity, null);
			} else {
				OnInitCompleted();
			}
		} else {
			FB.ActivateApp();
			FB.API("/me?fields=first_name,last_name,email,gender,age_range,birthday,locale,timezone", HttpMethod.GET, OnProfileInfoLoaded);
		}
	}

	/// <summary>
	/// Each init callback resets the state to "wait" before the login dialog.
	/// </summary>
	private static void OnInitCompleted() {
		loginState = "wait";
		if (!FB.IsLoggedIn) {
			loginStarting = false;
			var permissions = new List<string>(){ "public_profile", "email", "user_friends" };
			
			FB.LogInWithReadPermissions(permissions, OnLoginCompleted);
		} else {
			loginSuccessful();
		}
	}
	#endregion 

	private static void OnLoginCompleted(ILoginResult result) {
		if (result.Error != null) {
			Debug.Log("FB error: " + result.Error);
			loginState = "loginKo";
		} else if (!FB.IsLoggedIn) {
			Debug.Log("FB User cancelled login");
			loginState = "loginKo";
		} else {
			loginSuccessful();
		}
	}
	private static void loginSuccessful() {
		//Facebook conectado
		//-------------------------------
		loginState = "connecting";
		AccessToken aToken = AccessToken.CurrentAccessToken;
		Debug.Log("FB user id: " + aToken.UserId);
		
		FB.API ("/me?fields=first_name,last_name,email,gender,age_range,birthday,locale,timezone", HttpMethod.GET, OnProfileInfoLoaded);
	}
	
	private static void OnProfileInfoLoaded (IResult result) {
		var details = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
		// Unlike the component version, the raw JSON is parsed here and an error or unparsable
		// body ends the flow as "loginKo".
		if (!string.IsNullOrEmpty(result.Error) || details == null) {
			loginState = "loginKo";
			return;
		}
		
		if (details.ContainsKey("first_name") && details.ContainsKey("last_name")) {
			playerName = details["first_name"].ToString() + " " + details["last_name"].ToString();
		}
		
		if (details.ContainsKey("email")) {
			string temp = details["email"].ToString();
			temp = temp.Replace("\\u0040", "@");
			playerEmail = temp;
		}
		
		if (details.ContainsKey("gender")) {
			playerGender = details["gender"].ToString();
		}
		
		// Cuts the age from the raw text between the age_range and locale tokens: {"min":21} gives
		// ">21", and a max bound adds "<" and two digits.
		if (details.ContainsKey("age_range")) {
			string line = result.RawResult;
			string line1 = line.Replace("age_range", "&");
			line1 = line1.Replace("locale", "&");
			
			string[] ageSplit = line1.Split("&"[0]);
			
			string ageMax = string.Empty;
			string ageMin = string.Empty;
			
			int c = 0;
			while (ageSplit[1][c].ToString()!="n" && c<ageSplit[1].Length-1) {
				c++;
			}
			if (c<ageSplit[1].Length-1)
				ageMin = ">" + ageSplit[1][c+3]+ageSplit[1][c+4];
			
			c=0;
			while (ageSplit[1][c].ToString()!="x" && c<ageSplit[1].Length-1) {
				c++;
			}
			if (c<ageSplit[1].Length-1)
				ageMax = "<" + ageSplit[1][c+3]+ageSplit[1][c+4];
			
			playerAge = ageMin + ageMax;
		}
		
		if (details.ContainsKey("birthday")) {
			playerBirthday = details["birthday"].ToString();
		}
		
		if (details.ContainsKey("locale")) {
			playerLocale = details["locale"].ToString();
		}
		
		if (details.ContainsKey("timezone")) {
			playerTimezone = details["timezone"].ToString();
		}
		Debug.Log ("FB Profile Info Loaded");
		// Set before the picture request, so playerPictureURL may still be unset when "loginOk" is
		// seen.
		loginState = "loginOk";
		FB.API ("me/picture?width=100&height=100" + "&redirect=false", HttpMethod.GET, OnPictureLoaded);
	}
	
	private static void OnPictureLoaded (IResult result) {
		var details = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
		if (details == null || !details.ContainsKey("data"))
			return;
		var details2 = (Dictionary<string, object>)details["data"];
		
		// Only the URL is stored; no picture is downloaded here.
		playerPictureURL = details2 ["url"].ToString();
	}
	private static void OnFriendsLoaded (IResult result) {
		Debug.Log ("% " + result.RawResult);
	}
	
	private static void OnHideUnity (bool isGameShown) {
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
			
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
			
		}
	}
	
	public static void logoutFacebook () {
		if (FB.IsLoggedIn) {
			FB.LogOut ();
			// The token refresh is requested right after logout; its callback only logs when a
			// session is still active.
			FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
			Debug.Log ("FB User logout");
			PlayerPrefs.SetInt ("facebookLogin", 0);

			if (reLoginInPlayFab) {
				reLoginInPlayFab = false;
				
			}
		}
	}

	static void RefreshCallback (IAccessTokenRefreshResult result) {
		if (FB.IsLoggedIn) {
			Debug.Log ("ExpirationTime: " + result.AccessToken.ExpirationTime);
			
		}
	}
	
}
