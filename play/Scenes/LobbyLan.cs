using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

namespace Play
{
	/// <summary>
	/// LobbyLan, the LAN lobby: the lobby manager (kept across scenes) with PlayerLobbyHook, its lobby player and
	/// runner prefabs; the network discovery; the lobby's main menu with the host and find buttons and the way back;
	/// the server list with the stop buttons; MyLobbyManager, which opens the list and hosts or joins.
	/// </summary>
	static class LobbyLan
	{
		public const string RaceScene = "SceneEvent1Lan";

		[Scene(MainMenu.LanLobbyScene)]
		static void Build()
		{
			Make.Object("EventSystem", null, typeof(EventSystem));
			var lobby = Make.Object("LobbyManager").AddComponent<LobbyManager>();
			lobby.gameObject.AddComponent<PlayerLobbyHook>();
			lobby.lobbyScene = MainMenu.LanLobbyScene;
			lobby.playScene = RaceScene;
			lobby.lobbyPlayerPrefab = LobbyPlayer();
			lobby.gamePlayerPrefab = Runner();
			var discovery = Make.Object("NetworkDiscovery").AddComponent<MyNetworkDiscovery>();

			var canvas = Make.Panel("LobbyCanvas", null);
			var main = Make.Panel("MainPanel", canvas);
			var list = Make.Panel("ServerListPanel", canvas, false);
			main.gameObject.AddComponent<LobbyMainMenu>().serverListPanel = list;
			list.gameObject.AddComponent<LobbyServerList>();
			var manager = Make.Object("MyLobbyManager").AddComponent<MyLobbyManager>();
			manager.lobbyManager = lobby;
			manager.lobbyMainMenu = main.gameObject;
			manager.lobbyServerList = list.gameObject;
			Make.Button("BtnHost", main, discovery, "initBroadcast", label: "Host a game");
			Make.Button("BtnFind", main, discovery, "searchBroadcast", label: "Find a game");
			Make.Button("BtnBack", main, manager, "toMainMenu", label: "Back");
			Make.Button("BtnStopHost", list, discovery, "stopServerNetworking", label: "Stop hosting");
			Make.Button("BtnStopClient", list, discovery, "stopClientNetworking", label: "Leave the game");
		}

		/// <summary>The lobby player: its id starts with the character of the lobby's runner.</summary>
		static LobbyPlayer LobbyPlayer()
		{
			var player = new GameObject("LobbyPlayer", typeof(NetworkIdentity)).AddComponent<LobbyPlayer>();
			player.IdCharacter = "A01";
			return Engine.MakeAsset(player);
		}

		/// <summary>
		/// The LAN runner: digit's body with its NetworkIdentity, PlayerController and GUIPlayer, and its touch HUD
		/// (m_GUI) whose run and jump buttons send PlayerController the taps.
		/// </summary>
		static GameObject Runner()
		{
			var runner = Runners.Body("digit", "Untagged");
			runner.GetComponent<Rigidbody>().drag = 0.5f;
			runner.AddComponent<NetworkIdentity>();
			var controller = runner.AddComponent<PlayerController>();
			controller.m_Manager = new PlayerManager { m_PlayerName = "digit", m_LocalPlayerID = "A01" };
			var hud = Make.Panel("GUI_Player", runner.transform);
			controller.m_GUI = hud.gameObject;
			var gui = runner.AddComponent<GUIPlayer>();
			gui.touchGUI = Make.Panel("TouchGUI", hud);
			Make.Button("BtnRun", gui.touchGUI, controller, "getTouches", "run", "Run");
			gui.btnJump = Make.Button("BtnJump", hud, controller, "getTouches", "jump", "Jump");
			gui.stamineGUI = Make.Panel("StamineGUI", hud);
			Make.Fill(controller);
			return Engine.MakeAsset(runner);
		}
	}
}
