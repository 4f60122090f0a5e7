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
			// The runner is named after its lobby player's id, the id its Commands send back (its
			// name); the game object is passed as both of the first two arguments.
			gamePlayer.name = lobby.IdCharacter;
			GameManagerLan.AddRunner(gamePlayer, gamePlayer, gamePlayer.name, lobby.IdCharacter);

		}

	}
}
