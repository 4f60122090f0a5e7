using IxrarioPrefs = Ixrario.PlayerPrefs;

public partial class MyLobbyManager {

	// "f": a game was found on the LAN, join its host; "e": this device broadcasts its own game, host it.
	void nextStep() {
		// back from a race, this scene's lobby manager gave way to the one kept over scenes, with its players
		lobbyManager = Prototype.NetworkLobby.LobbyManager.s_Singleton;
		bool host = serverList_script.serverState == "e";
		IxrarioPrefs.SetBoolACT("iamServer", host);

		if (host) {
			lobbyManager.StartHost();
		} else {
			lobbyManager.networkAddress = IxrarioPrefs.GetString("broadcastAddress");
			lobbyManager.StartClient();
		}
	}
}
