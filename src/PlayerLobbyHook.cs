using UnityEngine;
using UnityEngine.Networking;
using Prototype.NetworkLobby;

public class PlayerLobbyHook : LobbyHook 
{
	public PlayerLobbyHook() {}

	public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
	{
		if(lobbyPlayer == null)
			return;

		LobbyPlayer lobby = lobbyPlayer.GetComponent<LobbyPlayer>();

		if(lobby != null)
		{
			// The game object is passed as both of the first two arguments; the character id comes
			// from the lobby player.
			GameManagerLan.AddRunner(gamePlayer, gamePlayer, gamePlayer.name, lobby.IdCharacter);

		}

	}
}
