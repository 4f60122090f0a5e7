/*
 * Builds the account canvas: one "account" object carries MyPlayFabManager and its companion
 * components, and the sign-in, new-account, forgotten-password, version, error and linking panels
 * are placed under it, with their buttons wired to those components. It then gives the manager the
 * header's texts, the three news items and every event's padlocks and prize texts, many of them
 * set through reflection by field name. BuildAccount reads panels, eventPanels and chestStrip, so
 * BuildPanels and BuildChests must have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The account canvas: the "account" object with MyPlayFabManager and its companions, the sign-in panels and the header they fill.</summary>
	public static partial class MainMenu
	{
		public const string TitleId = "5A3F";

		/// <summary>
		/// Sets the shared account and accountCanvas fields that BuildFriends and BuildMenu read
		/// later, so it has to run before both of them.
		/// </summary>
		static void BuildAccount()
		{
			accountCanvas = Make.Panel("AccountCanvas", null);
			account = Make.Panel("account", accountCanvas).gameObject;
			var manager = account.AddComponent<MyPlayFabManager>();
			var accountPanels = account.AddComponent<AccountPanels>();
			var guestLink = account.AddComponent<GuestLinkPF>();
			account.AddComponent<MyFacebook>();
			account.AddComponent<wwwtransfer>();
			account.AddComponent<MyPlayFabTransac>();
			account.AddComponent<StoreManager>();
			account.AddComponent<restartGameLogin>().accountGO = account;
			account.AddComponent<AudioSource>();
			manager.PlayFabId = TitleId;
			manager.enterSound = Make.Clip("enter");

			// the sign-in choice
			var login = Make.Panel("LoginPanel", account.transform);
			// AccountPanels keeps a reference to each panel it switches between: the login panel
			// here, then the ixrario, create, forgot and version panels below.
			accountPanels.loginPanel = login.gameObject;
			manager.btnLoginFB = Make.Button("BtnLoginFB", login, manager, "loginInFacebook", label: "Facebook");
			manager.btnGuest = Make.Button("BtnGuest", login, accountPanels, "playAsGuest", label: "Play as guest");
			// the nickname or email sign-in
			var ixrario = Make.Panel("IxrarioPanel", account.transform, false);
			accountPanels.ixrarioPanel = ixrario.gameObject;
			// This button sits on the login panel but opens the ixrario panel. Its call is
			// SetActive(true) on that panel, not a manager method.
			manager.btnLoginFW = Make.Button("BtnLoginFW", login, ixrario.gameObject, "SetActive", true, "Nickname or email");
			manager.userFieldLogin = Make.Input("UserFieldLogin", ixrario);
			manager.emailFieldLogin = Make.Input("EmailFieldLogin", ixrario, InputField.ContentType.EmailAddress);
			manager.passFieldLogin = Make.Input("PassFieldLogin", ixrario, InputField.ContentType.Password);
			manager.imgSelected1 = Make.Panel("ImgSelected1", ixrario);
			manager.imgSelected2 = Make.Panel("ImgSelected2", ixrario, false);
			Make.Button("BtnNickname", ixrario, manager, "clearEmail", label: "Nickname");
			Make.Button("BtnEmail", ixrario, manager, "clearNickname", label: "Email");
			Make.Button("BtnShowPassword", ixrario, manager, "hidePassword", label: "Show");
			manager.btnLoggingFW = Make.Button("BtnLogging", ixrario, manager, "loginInPlayfab", label: "Login");
			// the new account form
			var create = Make.Panel("CreatePanel", account.transform, false);
			accountPanels.createPanel = create.gameObject;
			// The create and forgot panels are opened from buttons on the ixrario panel. Each of
			// those buttons is added only after its target panel exists.
			Make.Button("BtnToCreate", ixrario, create.gameObject, "SetActive", true, "New account");
			manager.userField = Make.Input("UserField", create);
			manager.emailField = Make.Input("EmailField", create, InputField.ContentType.EmailAddress);
			manager.passField = Make.Input("PassField", create, InputField.ContentType.Password);
			Make.Button("BtnShowPasswordCreate", create, manager, "hidePasswordCreate", label: "Show");
			manager.btnCreate = Make.Button("BtnCreate", create, manager, "createFWuser", label: "Create");
			manager.btnCloseCreate = Make.Button("BtnCloseCreate", create, create.gameObject, "SetActive", false, "Close");
			var forgotLink = Make.Panel("forgotLink", create);
			Make.Text("forgotTextNote", forgotLink);
			// the forgotten password form
			var forgot = Make.Panel("ForgotPanel", account.transform, false);
			accountPanels.forgotPanel = forgot.gameObject;
			Make.Button("BtnToForgot", ixrario, forgot.gameObject, "SetActive", true, "Forgot password");
			manager.emailFieldForgot = Make.Input("EmailFieldForgot", forgot, InputField.ContentType.EmailAddress);
			Make.Button("BtnSendForgot", forgot, manager, "toForgotPass", label: "Send");
			Make.Button("BtnCloseForgot", forgot, forgot.gameObject, "SetActive", false, "Close");
			// a newer version is needed
			var version = Make.Panel("VersionPanel", account.transform, false);
			accountPanels.versionPanel = version.gameObject;
			Make.Text("VersionText", version, "A new version is available");
			Make.Button("BtnAppStore", version, manager, "toAppStore", label: "Update");
			// messages
			manager.errorTXT = Make.Text("ErrorTXT", account.transform);
			manager.errorBack = Make.Panel("ErrorBack", account.transform).gameObject;
			manager.btnReconnect = Make.Button("BtnReconnect", account.transform, manager, "restartApp", label: "Reconnect").gameObject;
			manager.connectingTXT = Make.Panel("ConnectingTXT", account.transform);
			manager.connectingTXT.gameObject.AddComponent<Animation>();
			Make.Text("Connecting", manager.connectingTXT, "connecting...");
			var userExist = Make.Panel("panelUserExist", account.transform);
			var link = userExist.gameObject.AddComponent<linkPanelMngr>();
			// linkPanelMngr holds its buttons as RectTransforms, so each Button is converted with
			// GetComponent. Ok and Cancel call GuestLinkPF, while Close only hides the panel.
			link.btnOk = Make.Button("BtnOkGetProgress", userExist, guestLink, "btnOkGetProgress", label: "Ok").GetComponent<RectTransform>();
			link.btnCancel = Make.Button("BtnCancelGetProgress", userExist, guestLink, "btnCancelGetProgress", label: "Cancel").GetComponent<RectTransform>();
			link.btnClose = Make.Button("BtnCloseUserExist", userExist, userExist.gameObject, "SetActive", false, "Close").GetComponent<RectTransform>();
			link.txtMessage = Make.Text("TxtUserExist", userExist);
			manager.panelUserExist = userExist;
			var confirmation = Make.Panel("panelConfirmation", account.transform);
			confirmation.gameObject.AddComponent<registerPanel>().txtConnect = Make.Text("TxtConfirmation", confirmation);
			Make.Button("BtnConfirmRegister", confirmation, guestLink, "btnConfirmRegister", label: "Confirm");
			Make.Button("BtnCancelRegister", confirmation, confirmation.gameObject, "SetActive", false, "Cancel");
			manager.panelConfirmation = confirmation;

			// the header and news the sign-in fills
			manager.userNameTXT = new List<Text> { Make.Text("UserName", header) };
			manager.userTrophiesTXT = Make.Text("UserTrophies", header);
			manager.userHardTXT = Make.Text("UserGems", header);
			manager.userSoftTXT = Make.Text("UserCoins", header);
			manager.userLevelTXT = Make.Text("UserLevel", header);
			manager.trophCurrLevelTXT = Make.Text("TrophiesLevel", header);
			manager.userBarLevel = Make.Slider("LevelBar", header);
			manager.userStar = Make.Image("LevelStar", header);
			manager.userPicture = Make.Image("UserPicture", header);
			manager.appVersion = Make.Text("AppVersion", header);
			manager.stars = new[] { Make.Sprite("star1"), Make.Sprite("star2"), Make.Sprite("star3") };
			// The transaction component writes into the same Text objects the manager holds: coins
			// go to the soft label and gems to the hard one, so both components update the same
			// header figures.
			transac.txtCoins = manager.userSoftTXT;
			transac.txtGems = manager.userHardTXT;
			// Panel throws KeyNotFoundException unless BuildPanels has already registered
			// NewsMenu.
			var news = Panel("NewsMenu").transform;
			manager.newsCount = Make.Panel("NewsCount", header).gameObject;
			Make.Text("NewsCountText", manager.newsCount.transform);
			for (int n = 1; n <= 3; n++)
			{
				var item = Make.Panel("PanelNews" + n, news);
				item.gameObject.AddComponent<Image>();
				var title = Make.Text("NewsTitle" + n, item);
				var body = Make.Text("NewsBody" + n, item);
				// Type.GetField finds only public fields, by exact name. The manager must have
				// panelNews1 to panelNews3, title1 to title3 and news1 to news3. If one is
				// missing, GetField returns null and SetValue throws NullReferenceException.
				typeof(MyPlayFabManager).GetField("panelNews" + n).SetValue(manager, item.gameObject);
				typeof(MyPlayFabManager).GetField("title" + n).SetValue(manager, title);
				typeof(MyPlayFabManager).GetField("news" + n).SetValue(manager, body);
			}

			// each event's padlocks and first-win prizes
			for (int e = 1; e <= 5; e++)
			{
				// The loops cover five events by four opponents. For e = 2 and o = 3 they make the
				// padlock candadoEvent2Opp3 and the texts Opp3Event2Prize1 and Opp3Event2Prize2 on
				// eventPanels[1]. That gives 20 padlocks and 40 prize texts in all, each text
				// assigned to the manager field of the same name.
				var locks = new GameObject[4];
				for (int o = 1; o <= 4; o++)
				{
					locks[o - 1] = Make.Panel("candadoEvent" + e + "Opp" + o, eventPanels[e - 1]).gameObject;
					for (int p = 1; p <= 2; p++)
						typeof(MyPlayFabManager).GetField("Opp" + o + "Event" + e + "Prize" + p).SetValue(manager, Make.Text("Opp" + o + "Event" + e + "Prize" + p, eventPanels[e - 1]));
				}
				// Each candadosEvent field gets a four-element array, with opponent o at index o −
				// 1.
				typeof(MyPlayFabManager).GetField("candadosEvent" + e).SetValue(manager, locks);
			}
			// chestStrip is set by BuildChests and stays null if that has not run.
			manager.chestManagerGO = chestStrip.gameObject;
			Make.Fill(manager);
			Make.Fill(accountPanels);
			Make.Fill(guestLink);
		}
	}
}
