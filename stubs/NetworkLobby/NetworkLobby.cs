// Stand-in for the Prototype.NetworkLobby package (Unity's network lobby sample, with the game's additions): the
// lobby manager that hosts or joins a LAN game, takes in the players and starts the race scene once the lobby is
// full and ready, spawning each player's runner (the host calls the lobby hook for it); the lobby player with its
// character id; the main menu and the server list.
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
	public class LobbyHook : MonoBehaviour
	{
		public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer) { }
	}

	public class LobbyPlayer : NetworkLobbyPlayer
	{
		/// <summary>The character (as the prefab sets it), then "_" and the first ten characters of the player's account.</summary>
		public string IdCharacter = "";
		/// <summary>The other device this player plays on, or null for this device's own player.</summary>
		internal LanPeer peer;
	}

	public class LobbyManager : NetworkLobbyManager
	{
		public static LobbyManager s_Singleton;
		/// <summary>The wait between a full lobby and the race scene, as the sample counts it down.</summary>
		public float prematchCountdown = 5f;
		readonly List<LobbyPlayer> players = new List<LobbyPlayer>();

		protected override void Awake()
		{
			base.Awake();
			if (singleton == this) s_Singleton = this;
		}

		/// <summary>Hosts the game: this device's player, signed in to its account, is the lobby's first.</summary>
		public override NetworkClient StartHost()
		{
			var hosting = base.StartHost();
			Debug.Log("[lobby] hosting a game at " + NetworkDiscovery.Address);
			Join(PlayFabServer.Session, null);
			return hosting;
		}

		/// <summary>Joins the game of the device at networkAddress, if one there hosts a game: its host takes this device into its lobby.</summary>
		public override NetworkClient StartClient()
		{
			var joining = base.StartClient();
			joining.isConnected = LanPeer.HostingAt(networkAddress);
			Debug.Log(joining.isConnected ? "[lobby] joined the game at " + networkAddress : "[lobby] no game at " + networkAddress);
			if (joining.isConnected) LanPeer.TakeIn(this);
			return joining;
		}

		public override void StopServer()
		{
			base.StopServer();
			if (players.Count > 0) Debug.Log("[lobby] the lobby is closed");
			Leave();
		}

		public override void StopClient()
		{
			if (client != null && client.isConnected && LanPeer.HostingAt(networkAddress)) Debug.Log("[lobby] left the game at " + networkAddress);
			base.StopClient();
			Leave();
		}

		/// <summary>This device is out of the lobby: its players go.</summary>
		void Leave()
		{
			foreach (var p in players)
			{
				p.peer?.Left();
				if (p) Destroy(p.gameObject);
			}
			players.Clear();
		}

		void OnDestroy()
		{
			if (singleton == this) StopHost();
		}

		/// <summary>Back to the lobby scene with every player, none of them ready until it joins again.</summary>
		public void ServerReturnToLobby()
		{
			if (!NetworkServer.active) { Debug.Log("ServerReturnToLobby called on client"); return; }
			ReturnToLobby();
		}

		/// <summary>The lobby's return, as the host sends it (LanPeer hosting calls it on this device, its client).</summary>
		internal void ReturnToLobby()
		{
			foreach (var p in players) p.readyToBegin = false;
			ServerChangeScene(lobbyScene);
		}

		/// <summary>A player joins the lobby, ready, or readies again back from a race (peer: the device it plays on, null for this one).</summary>
		internal LobbyPlayer Join(string account, LanPeer peer)
		{
			var player = players.Find(p => p.peer == peer);
			if (player == null)
			{
				player = (LobbyPlayer)Instantiate(lobbyPlayerPrefab);
				DontDestroyOnLoad(player.gameObject);
				player.IdCharacter += "_" + account.Substring(0, 10);
				player.slot = (byte)players.Count;
				player.peer = peer;
				players.Add(player);
				Debug.Log("[lobby] " + player.IdCharacter + " joined the lobby");
			}
			else if (player.readyToBegin) return player;
			player.readyToBegin = true;
			if (players.Count == maxPlayers && players.TrueForAll(p => p.readyToBegin)) StartCoroutine(StartRace());
			return player;
		}

		IEnumerator StartRace()
		{
			yield return new WaitForSeconds(prematchCountdown);
			if (players.Count < maxPlayers || !players.TrueForAll(p => p.readyToBegin)) yield break;
			ServerChangeScene(playScene);
			yield return null;
			var starts = FindObjectsOfType<NetworkStartPosition>();
			foreach (var p in players)
			{
				var start = starts[p.slot % starts.Length].transform;
				var gamePlayer = (GameObject)Instantiate(gamePlayerPrefab, start.position, start.rotation);
				if (NetworkServer.active) GetComponent<LobbyHook>()?.OnLobbyServerSceneLoadedForPlayer(this, p.gameObject, gamePlayer);
				gamePlayer.GetComponent<NetworkIdentity>().Spawn(NetworkServer.active, true, p.peer == null);
				p.peer?.Spawned(gamePlayer);
			}
		}
	}

	public class LobbyMainMenu : MonoBehaviour
	{
		public RectTransform serverListPanel;

		public void OnClickOpenServerList()
		{
			if (serverListPanel != null) serverListPanel.gameObject.SetActive(true);
		}
	}

	/// <summary>The games on the LAN, as this device's network discovery finds them.</summary>
	public class LobbyServerList : MonoBehaviour
	{
		/// <summary>"s" searching, "f" a game found, "e" none to join: this device broadcasts a game of its own.</summary>
		public string serverState = "s";

		void Update()
		{
			var discovery = FindObjectOfType<NetworkDiscovery>();
			if (discovery == null) return;
			if (discovery.isServer) serverState = "e";
			else if (discovery.broadcastsReceived.Count > 0) serverState = "f";
		}
	}
}
