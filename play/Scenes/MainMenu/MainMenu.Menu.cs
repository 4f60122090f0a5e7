/*
 * Registers the menu panels by name with their animators, then wires PanelManager to them. It adds
 * a Back button on each, the main and play menus' routes to every mode and event opponent, the
 * settings' sound and sign-in controls, the guest sign-up prompt and the 3D character models.
 * BuildPanels fills panels and eventPanels, and every other builder's lookups depend on them.
 * BuildMenu also reads account and accountCanvas, so BuildAccount comes before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The menu panels PanelManager opens, the buttons that route to every mode, sound, the chosen character and the free-coins ad.</summary>
	public static partial class MainMenu
	{
		public const string TrainingScene = "SceneTraining";
		public const string LanLobbyScene = "LobbyLan";

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a name that is not registered
		/// yet, so a builder can only reach panels built before it.
		/// </summary>
		static Animator Panel(string name) => panels[name];

		static void BuildPanels()
		{
			panels = new Dictionary<string, Animator>();
			// Eight named panels plus five event panels make thirteen entries, each the animator
			// Make.PanelAnimator returns for that panel's object.
			foreach (string name in new[] { "MainMenu", "PlayMenu", "EventsMenu", "SettingsMenu", "IAPMenu", "StatsMenu", "NewsMenu", "FriendsMenu" })
				panels[name] = Make.PanelAnimator(Make.Panel(name, canvas, false).gameObject);
			eventPanels = new RectTransform[5];
			for (int e = 1; e <= 5; e++)
			{
				eventPanels[e - 1] = Make.Panel("Event" + e + "Menu", canvas, false);
				panels["Event" + e + "Menu"] = Make.PanelAnimator(eventPanels[e - 1].gameObject);
			}
		}

		static void BuildMenu()
		{
			var pm = panelManager;
			pm.initiallyOpen = Panel("MainMenu");
			pm.playSubmenuOpen = Panel("PlayMenu");
			pm.accountCanvas = accountCanvas;
			// Every panel registered so far, except MainMenu itself, gets a Back button to
			// MainMenu. Panels added by later builders are not covered by this loop.
			foreach (var p in panels.Values)
				if (p.name != "MainMenu") Make.Button("BtnBack" + p.name, p.transform, pm, "OpenPanel", Panel("MainMenu"), "Back");

			// main menu
			var main = Panel("MainMenu").transform;
			Make.Button("BtnPlay", main, pm, "OpenPanel", Panel("PlayMenu"), "Play");
			Make.Button("BtnSettings", main, pm, "OpenPanel", Panel("SettingsMenu"), "Settings");
			Make.Button("BtnStats", main, pm, "OpenPanel", Panel("StatsMenu"), "Stats");
			Make.Button("BtnNews", main, pm, "OpenPanel", Panel("NewsMenu"), "News");
			Make.Button("BtnShopCoins", Make.Panel("ShopCoins", main), pm, "OpenPanel", Panel("IAPMenu"), "Coins");
			Make.Button("BtnShopGems", Make.Panel("ShopGems", main), pm, "OpenPanel", Panel("IAPMenu"), "Gems");
			Make.Button("BtnCharacters", main, pm, "callScene", "Character_Selection", "Characters");
			pm.freeCoindBtn = Make.Button("BtnFreeCoins", main, label: "Free coins");
			pm.freeCoinsTXT = Make.Text("FreeCoinsTXT", main);
			pm.coinParticles = Make.Object("CoinParticles", main).AddComponent<ParticleSystem>();
			Make.Object("_UnityAds").AddComponent<AdsManager>();

			// play: campaign, online races, LAN, training
			var play = Panel("PlayMenu").transform;
			Make.Button("BtnCampaign", play, pm, "OpenPanel", Panel("EventsMenu"), "Campaign");
			// These are three buttons, passing the scene names LobbyPseudo1 to LobbyPseudo3.
			for (int e = 1; e <= 3; e++) Make.Button("BtnOnline" + e, play, pm, "callScene", "LobbyPseudo" + e, "Online event " + e);
			Make.Button("BtnLan", play, pm, "callScene", LanLobbyScene, "LAN");
			Make.Button("BtnTraining", play, pm, "callScene", TrainingScene, "Training");
			var events = Panel("EventsMenu").transform;
			for (int e = 1; e <= 5; e++)
			{
				Make.Button("BtnEvent" + e, events, pm, "OpenPanel", Panel("Event" + e + "Menu"), "Event " + e);
				var pre = Make.Panel("PreEvent" + e, eventPanels[e - 1]);
				var opponents = Make.Panel("Opponents" + e, eventPanels[e - 1], false);
				var preEvent = pre.gameObject.AddComponent<PreEventManager>();
				preEvent.nextPanel = opponents.gameObject;
				Make.Button("BtnPreEvent" + e, pre, preEvent, "openPanel", label: "Next");
				for (int o = 0; o < 4; o++)
					Make.Button("BtnEvent" + e + "Opp" + (o + 1), opponents, pm, "callScene", "Event" + e + "Campaign," + Opponents[e - 1][o], Opponents[e - 1][o]);
			}
			pm.loadingPanel1 = Make.Panel("LoadingPanel", canvas).gameObject;

			// settings: sound, sign-in and sign-out, data reset
			var settings = Panel("SettingsMenu").transform;
			var musicObject = Make.Object("MusicManager", null, typeof(AudioSource));
			var music = musicObject.AddComponent<MusicManager>();
			musicObject.GetComponent<AudioSource>().clip = Make.Clip("music", 120f);
			musicObject.GetComponent<AudioSource>().loop = true;
			music.iconMusic = Make.Button("BtnMusic", settings, music, "setMusicState", label: "Music").GetComponent<Image>();
			music.iconSfx = Make.Button("BtnSfx", settings, music, "setSfxState", label: "Sound").GetComponent<Image>();
			var manager = account.GetComponent<MyPlayFabManager>();
			// Both login buttons call toAccountPanel. The manager keeps each one as a Button, and
			// PanelManager keeps it as a RectTransform.
			var loginFB = Make.Button("BtnLoginFacebookSettings", settings, pm, "toAccountPanel", label: "Login");
			var loginFW = Make.Button("BtnLoginIxrarioSettings", settings, pm, "toAccountPanel", label: "Login");
			manager.btnLoginFBSettings = loginFB;
			manager.btnLoginFWSettings = loginFW;
			pm.btnFacebook = loginFB.GetComponent<RectTransform>();
			pm.btnFingerway = loginFW.GetComponent<RectTransform>();
			pm.btnGuest = Make.Button("BtnGuestSettings", settings, label: "Login").GetComponent<RectTransform>();
			manager.btnLogoutFW = Make.Button("BtnLogoutFW", settings, manager, "PFLogout", label: "Logout");
			manager.btnLogoutFB = Make.Button("BtnLogoutFB", settings, account.GetComponent<MyFacebook>(), "logoutFacebook", label: "Logout Facebook");
			var logout = Make.Button("BtnLogout", settings, label: "Logout");
			// This button gets its own restartGameLogin pointed at account, and its click calls
			// toLogout on it.
			logout.gameObject.AddComponent<restartGameLogin>().accountGO = account;
			logout.onClick.AddPersistentListener(logout.GetComponent<restartGameLogin>(), "toLogout");
			var reset = Make.Button("BtnResetData", settings, label: "Reset data");
			reset.onClick.AddPersistentListener(reset.gameObject.AddComponent<editorFunctionsScript>(), "resetData");

			// asks a guest to sign up
			var register = Make.Panel("RegisterPanel", canvas);
			pm.registerPanel = register;
			var prompt = register.gameObject.AddComponent<registerPanel>();
			prompt.PanelManagerGO = canvas.gameObject;
			prompt.txtConnect = Make.Text("TxtConnect", register);
			prompt.btnConnectFB = SignInButton("BtnConnectFB", register, "facebook");
			prompt.btnConnect = SignInButton("BtnConnect", register, "ixrario");
			Make.Button("BtnCloseRegister", register, register.gameObject, "SetActive", false, "Close");

			// the chosen character
			var models = Make.Object("characters3D");
			var show = models.AddComponent<characterMain>();
			// Makes twelve models, named after Runners.Characters[0] to [11] and added in that
			// order, so characterList index k holds the model for Characters[k].
			for (int i = 1; i <= 12; i++)
			{
				var model = Make.Object(Runners.Characters[i - 1], models.transform, typeof(Animator));
				show.characterList.Add(model);
			}
			pm.characters3D = models;
			Make.Fill(pm);
		}

		/// <summary>
		/// Each sign-in button carries its own restartGameLogin, and its click calls toRelogin with
		/// the provider string. The returned RectTransform goes into registerPanel's button fields.
		/// </summary>
		static RectTransform SignInButton(string name, Transform parent, string provider)
		{
			var b = Make.Button(name, parent, label: "Connect");
			var relogin = b.gameObject.AddComponent<restartGameLogin>();
			relogin.accountGO = account;
			b.onClick.AddPersistentListener(relogin, "toRelogin", provider);
			return b.GetComponent<RectTransform>();
		}
	}
}
