using IxrarioPrefs = Ixrario.PlayerPrefs;

public partial class MyLobbyManager {

	// "f": a game was found on the LAN, join its host; "e": this device broadcasts its own game, host it.
	void nextStep() {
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
