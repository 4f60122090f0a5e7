// Stand-in for the Prototype.NetworkLobby package (Unity's network lobby sample): the lobby manager, the lobby
// hook called for each player when the race scene loads, the lobby player with its character id, the main menu
// and the server list.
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
		public string playerName = "";
		public string IdCharacter = "";
	}

	public class LobbyManager : NetworkLobbyManager
	{
		public static LobbyManager s_Singleton;
		public LobbyHook _lobbyHooks;

		protected override void Awake()
		{
			base.Awake();
			s_Singleton = this;
		}

		public void ServerReturnToLobby()
		{
			if (!NetworkServer.active) { Debug.Log("ServerReturnToLobby called on client"); return; }
			ServerChangeScene(lobbyScene);
		}
	}

	public class LobbyMainMenu : MonoBehaviour
	{
		public LobbyManager lobbyManager;
		public RectTransform serverListPanel;

		public void OnClickOpenServerList()
		{
			if (serverListPanel != null) serverListPanel.gameObject.SetActive(true);
		}
	}

	public class LobbyServerList : MonoBehaviour
	{
		/// <summary>"s" searching, "f" a game found, "e" none found.</summary>
		public string serverState = "s";
	}
}
