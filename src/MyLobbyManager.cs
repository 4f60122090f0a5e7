/*
 * Moves the lobby along without user input. Awake caches the LobbyServerList and LobbyMainMenu
 * components, and Start opens the server list. A coroutine then polls serverState until it is "f"
 * or "e" and calls nextStep.
 */
using UnityEngine;
using System.Collections;
using Prototype.NetworkLobby;
using UnityEngine.SceneManagement;
using IxrarioPrefs = Ixrario.PlayerPrefs;

public partial class MyLobbyManager : MonoBehaviour
{
	public LobbyManager lobbyManager;
    public GameObject lobbyMainMenu;
	public GameObject lobbyServerList;
	private LobbyMainMenu lobbyMainMenu_script;
	private LobbyServerList serverList_script;

	bool serverFoundIt;

	// Use this for initialization
	void Awake () 
	{
		if (lobbyServerList != null) {
			serverList_script = lobbyServerList.GetComponent<LobbyServerList>();
		}
		if (lobbyMainMenu != null) {
			lobbyMainMenu_script = lobbyMainMenu.GetComponent<LobbyMainMenu>();
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// If any of the three references is missing, the automatic flow never starts.
		if (lobbyManager == null || serverList_script == null || lobbyMainMenu_script == null) {
			return;
		}

		if (lobbyMainMenu_script != null) {
			lobbyMainMenu_script.OnClickOpenServerList();
		}
		if (serverList_script != null) {
			StartCoroutine(waitForServer());
		}
	}
	
	/// <summary>
	/// Polls every 0.5 s for as long as the object lives, until either state appears.
	/// </summary>
	IEnumerator waitForServer() {
		while (true) {
			yield return new WaitForSeconds(0.5f);
			
			if (serverList_script.serverState == "f" || serverList_script.serverState == "e") {
				nextStep();
				break;
			}
		}
	}
	
	public void toMainMenu() 
	{
		SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
	}
}
