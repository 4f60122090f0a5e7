/*
 * Signs the player in to Facebook and hands the resulting access token to PlayFab, either to log
 * in or to link it to a guest account. Control runs from InitializeFB through FB.Init or
 * OnInitCompleted to OnLoginCompleted and then loginSuccessful, which starts a profile request
 * and, without waiting for it, PlayFabConnection. The profile callback fills player fields on the
 * sibling MyPlayFabManager and chains a picture request, whose URL feeds the LoadPicutre
 * coroutine. The PlayerPrefs flags guestLogin, ixrarioLogin and facebookLogin choose between the
 * login, link and panel paths, and results are written onto MyPlayFabManager rather than kept
 * here.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.UI;

using Facebook.Unity;
using Facebook.MiniJSON;

using PlayFab;
using PlayFab.ClientModels;


/// <summary>
/// Expects a MyPlayFabManager on the same GameObject; InitializeFB returns early without one, so no
/// part of the login chain starts.
/// </summary>
public class MyFacebook : MonoBehaviour {
	
	/// <summary>
	/// Optional status label; each write to it is null-guarded.
	/// </summary>
	public Text fbTXT;
	MyPlayFabManager pfmngr_script;
	public Image FbPicture;
	/// <summary>
	/// When assigned, shows the raw profile JSON with the escaped @ restored.
	/// </summary>
	public Text todo;

	bool reLoginInPlayFab;
	
	void Awake () {
		// giveLinkPrize starts false on every Awake; only onLinkSuccess sets it to true.
		pfmngr_script = GetComponent<MyPlayFabManager>();
		if (pfmngr_script != null)
			pfmngr_script.giveLinkPrize = false;
		
		if (PlayerPrefs.GetInt("facebookLogin")==1) {
			showUserPicture(true, false);
		} else {
			showUserPicture(false, true);
		}

		// Runs after the facebookLogin check, so a guest sees the placeholder picture even when
		// facebookLogin is 1.
		if (pfmngr_script != null && pfmngr_script.isGuest) {
			showUserPicture(false, true);
		}
	}

#region FB initialization

	/// <summary>
	/// Takes one of three paths: already logged in goes straight to loginSuccessful, initialized
	/// but logged out asks for login at once, and otherwise the SDK is initialized first with
	/// OnInitCompleted as its callback.
	/// </summary>
	public void InitializeFB () {
		if (pfmngr_script == null)
			return;
		
		if (!FB.IsLoggedIn) {
			if (!FB.IsInitialized) {
				FB.Init(OnInitCompleted, OnHideUnity, null);
			} else {
				OnInitCompleted();
			}
		} else {
			// ActivateApp is only called on this path; a fresh login reaches loginSuccessful
			// without it.
			FB.ActivateApp();
			Debug.Log("# FB ya estaba logeado");
			pfmngr_script.connectingMsg (true);
			loginSuccessful();
		}
	}
	private void OnInitCompleted() {
		if (!FB.IsLoggedIn) {
			pfmngr_script.loginStarting = false;
			Debug.Log ("FB loging...");
			
			// The email and user_friends grants feed OnProfileInfoLoaded and getFacebookFriends.
			var permissions = new List<string>(){ "public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions(permissions, OnLoginCompleted);
			pfmngr_script.connectingMsg(true);
		} else {
			if (fbTXT != null)
				fbTXT.text = "FB loging ok";
			loginSuccessful();
		}
	}
#endregion

#region FB profile, friends & picture info
	private void OnProfileInfoLoaded (IResult result) {
		// Reads the SDK's parsed dictionary directly; unlike OnPictureLoaded, there is no null or
		// error check before the keys are read.
		var details = (Dictionary<string, object>)result.ResultDictionary;
		
		if (todo != null) {
			todo.text = result.RawResult;
			todo.text = todo.text.Replace("\\u0040", "@");
		}
		
		if (details.ContainsKey("first_name") && details.ContainsKey("last_name")) {
			pfmngr_script.playerDisplayName = details["first_name"].ToString() + " " + details["last_name"].ToString();
		}
		
		if (details.ContainsKey("email")) {
			string temp = details["email"].ToString();
			temp = temp.Replace("\\u0040", "@");
			pfmngr_script.FBplayerEmail = temp;
		}
		
		if (details.ContainsKey("gender")) {
			pfmngr_script.FBplayerGender = details["gender"].ToString();
		}
		
		// The age is cut out of the raw JSON text rather than the dictionary: both tokens become
		// '&', so ageSplit[1] is the text after age_range up to the next token. For {"min":21} the
		// scan stops at the n of min, and the characters three and four places on give ">21".
		if (details.ContainsKey("age_range")) {
			string line = result.RawResult;
			string line1 = line.Replace("age_range", "&");
			line1 = line1.Replace("locale", "&");
			
			string[] ageSplit = line1.Split("&"[0]);
			
			string ageMax = string.Empty;
			string ageMin = string.Empty;
			
			int c = 0;
			// If no 'n' is found the scan stops at the last character and ageMin stays empty.
			while (ageSplit[1][c].ToString()!="n" && c<ageSplit[1].Length-1) {
				c++;
			}
			if (c<ageSplit[1].Length-1)
				ageMin = ">" + ageSplit[1][c+3]+ageSplit[1][c+4];
			
			c=0;
			// The same scan keyed on the x of max; for {"max":17,"min":13} the two scans give
			// ">13" and "<17".
			while (ageSplit[1][c].ToString()!="x" && c<ageSplit[1].Length-1) {
				c++;
			}
			if (c<ageSplit[1].Length-1)
				ageMax = "<" + ageSplit[1][c+3]+ageSplit[1][c+4];
			
			// Joined as ">13<17"; only two digits are taken from each bound.
			pfmngr_script.FBplayerAge = ageMin + ageMax;
		}
		
		if (details.ContainsKey("birthday")) {
			pfmngr_script.FBplayerBirthday = details["birthday"].ToString();
		}
		
		if (details.ContainsKey("locale")) {
			pfmngr_script.FBplayerLocale = details["locale"].ToString();
		}
		
		if (details.ContainsKey("timezone")) {
			pfmngr_script.FBplayerTimezone = details["timezone"].ToString();
		}
		
		// The picture request is chained here, so it only starts after a profile response arrives.
		FB.API ("me/picture?width=100&height=100" + "&redirect=false", HttpMethod.GET, OnPictureLoaded);
	}

	private void OnPictureLoaded (IResult result) {
		// Expects a data object holding a url; an error response without it leaves the picture as it is.
		var details = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
		if (details == null || !details.ContainsKey("data"))
			return;
		var details2 = (Dictionary<string, object>)details["data"];
		
		// With redirect=false the response carries the URL instead of the image bytes.
		pfmngr_script.FBplayerPictureURL = details2 ["url"].ToString();
		
		StartCoroutine(LoadPicutre());
	}
#endregion
	
#region FB login
	/// <summary>
	/// Three outcomes: an SDK error, a logged-out state that means the user cancelled, or success.
	/// </summary>
	private void OnLoginCompleted(ILoginResult result) {
		if (result.Error != null) {
			Debug.Log("FB error: " + result.Error);
			if (pfmngr_script.btnLoginFB!=null)
				pfmngr_script.btnLoginFB.interactable = true;

			// A guest or linking player still has a session, so only the enclosing panel is closed
			// and music resumes.
			if (PlayerPrefs.GetInt("guestLogin") == 1 || PlayerPrefs.GetInt("ixrarioLogin") == 1) {
				Transform tr = this.transform.parent;
				if (tr != null)
					tr.gameObject.SetActive(false);
				MusicManager.resumeMusic();

			} else if (pfmngr_script != null) {
				// With no other session to fall back on, the app is restarted.
				pfmngr_script.restartApp ();
			}

		} else if (!FB.IsLoggedIn) {
			if (fbTXT != null)
				fbTXT.text = "FB User cancelled login";
			Debug.Log("FB User cancelled login");
			
			if (pfmngr_script.btnLoginFB!=null)
				pfmngr_script.btnLoginFB.interactable = true;
			pfmngr_script.connectingMsg(false);

			// On cancel there is no restart; a non-guest simply stays on the login screen with the
			// button enabled again.
			if (PlayerPrefs.GetInt("guestLogin") == 1 || PlayerPrefs.GetInt("ixrarioLogin") == 1) {
				Transform tr = this.transform.parent;
				if (tr != null)
					tr.gameObject.SetActive(false);
				MusicManager.resumeMusic();

			}
				
		} else {
			loginSuccessful();
		}
	}

	private void loginSuccessful() {
		//Facebook conectado
		//-------------------------------

		if (pfmngr_script.btnLoginFW!=null)
			pfmngr_script.btnLoginFW.interactable = false;
		// The other login buttons are disabled so a second login cannot start while this one runs.
		if (pfmngr_script.btnGuest!=null)
			pfmngr_script.btnGuest.interactable = false;
		
		AccessToken aToken = AccessToken.CurrentAccessToken;
		Debug.Log("# FB user id: " + aToken.UserId);
		// The Facebook user id is kept in GameVariables for code outside this class.
		GameVariables.facebookIdKey = aToken.UserId;
		if (fbTXT != null)
			fbTXT.text = "FB user id: " + aToken.UserId;
		
		if (pfmngr_script != null && !pfmngr_script.isGuest) {
			pfmngr_script.doCheckConnection ();
		}

		// Profile loading and the PlayFab call below run in parallel, so the profile fields on
		// MyPlayFabManager may still be unset when the PlayFab login starts.
		FB.API ("/me?fields=first_name,last_name,email,gender,age_range,birthday,locale,timezone", HttpMethod.GET, OnProfileInfoLoaded);
		PlayFabConnection ();
	}
#endregion

#region LoadPicture
	/// <summary>
	/// Builds a sprite from the downloaded picture and keeps one hidden copy, in place of an
	/// earlier one, under the name "userPictureBK" that survives scene loads; logoutFacebook finds
	/// and destroys it by that name.
	/// </summary>
	IEnumerator LoadPicutre() {
		WWW request = new WWW(pfmngr_script.FBplayerPictureURL);
		yield return request;
		
		//Create new sprite from texture
		Texture2D texture = request.texture;
		// The rect spans the whole downloaded texture and the pivot is centred.
		Rect imageRect = new Rect(0.0f, 0.0f, texture.width, texture.height);
		if (FbPicture != null) {
			FbPicture.sprite = Sprite.Create(texture, imageRect, new Vector2(0.5f, 0.5f));
			showUserPicture (true, false);
			//Crear Background con la imagen
			GameObject oldImageGO = GameObject.Find("userPictureBK");
			if (oldImageGO != null)
				Destroy(oldImageGO);
			GameObject fbImageGO = new GameObject();
			fbImageGO.AddComponent<SpriteRenderer>();
			fbImageGO.GetComponent<SpriteRenderer>().sprite = FbPicture.sprite;
			// The renderer is disabled so the copy is not drawn; only its sprite is kept.
			fbImageGO.GetComponent<SpriteRenderer>().enabled = false;
			fbImageGO.name = "userPictureBK";
			
			DontDestroyOnLoad(fbImageGO);
		}
		// The request is disposed whether or not a picture was shown.
		request.Dispose();
	}
#endregion
	
	/// <summary>
	/// Sets Time.timeScale to 0 while the SDK covers the game and back to 1 when it returns.
	/// </summary>
	private void OnHideUnity (bool isGameShown) {
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;

		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;

		}
	}
	
	/// <summary>
	/// The identity fields and stored picture are cleared only when a session existed, but the
	/// login button and the facebookLogin pref are reset in every case.
	/// </summary>
	public void logoutFacebook () {
		if (FB.IsLoggedIn) {
			FB.LogOut ();
			pfmngr_script.playerID = string.Empty;
			pfmngr_script.playerDisplayName = string.Empty;
			pfmngr_script.FBplayerPictureURL = string.Empty;
			GameObject go = GameObject.Find("userPictureBK");
			if (go != null)
				Destroy(go, 0.1f);

			Debug.Log ("+ FB User logout");
		} 

		if (pfmngr_script.btnLoginFB!=null)
			pfmngr_script.btnLoginFB.interactable = true;

		PlayerPrefs.SetInt("facebookLogin", 0);
	}
	
	void RefreshCallback (IAccessTokenRefreshResult result) {
		if (FB.IsLoggedIn) {
			Debug.Log ("ExpirationTime: " + result.AccessToken.ExpirationTime);
		}
	}

	/// <summary>
	/// Toggles the image together with its parent; empty swaps in the icon_user sprite from
	/// Resources.
	/// </summary>
	public void showUserPicture (bool show, bool empty) {
		if (FbPicture != null) {
			FbPicture.gameObject.SetActive(show);
			Transform toSearch = FbPicture.transform.parent;
			if (toSearch != null) {
				toSearch.gameObject.SetActive(show);
			}
		}

		if (empty && FbPicture != null) {
			FbPicture.sprite = Resources.Load<Sprite>("icon_user");
		}
	}

	#region FB_PlayFab
	/// <summary>
	/// Once linked, the player logs in with the social account without creating a new one, and the
	/// ixrarioLogin pref is cleared so later logins take the plain login path.
	/// </summary>
	void onLinkSuccess(LinkFacebookAccountResult result) {
		Debug.Log ("* Facebook Linked to PlayFab *");
		
		if (pfmngr_script != null)
			pfmngr_script.giveLinkPrize = true;

		// Passing false asks PlayFab not to create an account.
		FacebookLogin(false);

		FB.API ("me/picture?width=100&height=100" + "&redirect=false", HttpMethod.GET, OnPictureLoaded);
		
		PlayerPrefs.SetInt ("ixrarioLogin", 0);

		pfmngr_script.loginFromFacebook = true;

		AccessToken aToken = AccessToken.CurrentAccessToken;
		string FBid = aToken.UserId;
		
		// Records the link with both the PlayFab and Facebook ids.
		CustomEvents.AN_FBLinkEvent ("FACEBOOK USER LINK - User was linked", GameVariables.playerIdKey, FBid);
		
	}
	
	void onLinkError(PlayFabError error) {
		Debug.Log ("Link error: " + error.Error + " " + error.ErrorMessage);
		// Only an account already claimed by another PlayFab user opens the existing-user panel;
		// other errors are only logged.
		if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed) {
			askToOldUser();
		}
	}

	public void getFacebookFriends () {
		if (FB.IsLoggedIn) {
			
			// Only the "data" array of the first response is read.
			FB.API("me/friends", HttpMethod.GET, delegate (IGraphResult result) {
				if (string.IsNullOrEmpty (result.Error) && !result.Cancelled) {
					List<System.Object> friends = result.ResultDictionary["data"] as List<object>;
					
					// Both lists are cleared and refilled together, so index i names the same
					// friend in each; on failure they keep their old contents.
					GameVariables.friendListFB.Clear ();
					GameVariables.friendNameListFB.Clear ();
					
					for (int i = 0; i < friends.Count; i++) {
						string tempName = Convert.ToString( ((Dictionary<string,object>) friends[i] )["name"] );
						string tempID = Convert.ToString(((Dictionary<string,object>) friends[i] )["id"]);
						
						GameVariables.friendListFB.Add(tempID);
						GameVariables.friendNameListFB.Add(tempName);
					}
					
					IDictionary summary = result.ResultDictionary["summary"] as IDictionary;
					
				} else {
					Debug.LogError("Failed to Get Facebook Friends! You can try again!");
				}
			});
		} else {
			Debug.LogError("- First connect to Facebook -");
		}
		
	}

	/// <summary>
	/// ixrarioLogin == 1 marks a guest signing in with the social account, so the account is
	/// linked instead of logged in; a missing pref is handled as a plain login.
	/// </summary>
	private void PlayFabConnection() {
		// The title id is set globally before any PlayFab call made by this class.
		PlayFabSettings.TitleId = pfmngr_script.PlayFabId;
		if (PlayerPrefs.HasKey("ixrarioLogin")) {
			if (PlayerPrefs.GetInt ("ixrarioLogin") == 1) {
				//Detectado GUEST que quiere conectar con Facebook
				//realizar link
				LinkFacebookAccountRequest request = new LinkFacebookAccountRequest ();
				AccessToken aToken = AccessToken.CurrentAccessToken;
				request.AccessToken = aToken.TokenString;
				PlayFabClientAPI.LinkFacebookAccount (request, onLinkSuccess, onLinkError);
			} else {
				//Detectado usuario FB
				//Hacer Login via Facebook a PlayFab
				FacebookLogin (true);
			}
		} else {
			//Detectado usuario FB
			//Hacer Login via Facebook a PlayFab
			FacebookLogin (true);
		}
	}
	//TRAS LEER ID DE FB -> hacer PlayFab login
	public void FacebookLogin(bool createUser) {
		LoginWithFacebookRequest request = new LoginWithFacebookRequest();
		request.TitleId = pfmngr_script.PlayFabId;
		AccessToken aToken = AccessToken.CurrentAccessToken;
		request.AccessToken = aToken.TokenString;
		pfmngr_script.loginFromFacebook = true;

		// For a guest, CreateAccount is false, so success means this Facebook account already has
		// a PlayFab user and failure means it has none.
		if (PlayerPrefs.GetInt("guestLogin") == 1) {
			request.CreateAccount = false;
			PlayFabClientAPI.LoginWithFacebook(request, OnExistingUser, OnNonExistentUser);
		} else {
			request.CreateAccount = createUser;
			// Non-guest results go straight to MyPlayFabManager's own handlers.
			PlayFabClientAPI.LoginWithFacebook(request, pfmngr_script.OnLoginCompleted, pfmngr_script.OnLoginError);
		}
	}
	/// <summary>
	/// Reached only on the guest path, when the Facebook account already belongs to a PlayFab user.
	/// </summary>
	private void OnExistingUser(LoginResult result) {
		Debug.Log ("¡¡User Existing!! no se puede linkear a Guest!!" + result.PlayFabId);

		askToOldUser();
	}

	private void askToOldUser() {
		pfmngr_script.loginFromFacebook = true;
		pfmngr_script.connectingMsg (false);
		if (pfmngr_script.panelUserExist != null) {
			pfmngr_script.panelUserExist.GetComponent<linkPanelMngr>().setGUI(1, true, true, false);
			pfmngr_script.panelUserExist.gameObject.SetActive(true);
		}
	}
	
	private void OnNonExistentUser(PlayFabError error) {
		Debug.Log ("- Result: " + error.Error);
		pfmngr_script.connectingMsg (false);
		// Matched on the error name, case-insensitively; any other error only hides the connecting
		// message.
		if (error.Error.ToString().ToLower().Contains("notfound")) {
			Debug.Log ("- user no existe -> linkear a este Guest");
			pfmngr_script.loginFromFacebook = true;
			if (pfmngr_script != null && pfmngr_script.panelUserExist != null) {
				pfmngr_script.connectingMsg (true);
				pfmngr_script.panelUserExist.GetComponent<linkPanelMngr>().setGUI(3, false, false, false);
				pfmngr_script.panelUserExist.gameObject.SetActive(true);
			}
			
			//- user no existe -> linkear a este Guest
			LoginWithFacebookRequest request = new LoginWithFacebookRequest();
			request.TitleId = pfmngr_script.PlayFabId;

			AccessToken aToken = AccessToken.CurrentAccessToken;
			request.AccessToken = aToken.TokenString;
			// This second request creates the account that the first, guest request would not.
			request.CreateAccount=true;
			pfmngr_script.loginFromFacebook = true;

			// The token is also stored on MyPlayFabManager.
			pfmngr_script.FBaToken = aToken.TokenString;

			PlayFabClientAPI.LoginWithFacebook(request, pfmngr_script.OnLoginCompleted, pfmngr_script.OnLoginError);
			

		}
	}
	#endregion
}
