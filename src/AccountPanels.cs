using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The panels of the account canvas: the sign-in choice, the nickname or email sign-in, the new account form,
/// the forgotten password form and the new version notice. The guest entry starts guest mode and reloads the
/// menu, whose sign-in then loads the guest file and signs in to the guest account.
/// </summary>
public class AccountPanels : MonoBehaviour {

	public GameObject loginPanel;
	public GameObject ixrarioPanel;
	public GameObject createPanel;
	public GameObject forgotPanel;
	public GameObject versionPanel;

	// "FB" opens the sign-in choice with Facebook; anything else the nickname or email sign-in.
	public void openLoginPanel(string mode) {
		bool facebook = mode == "FB";
		loginPanel.SetActive(facebook);
		ixrarioPanel.SetActive(!facebook);
		createPanel.SetActive(false);
		forgotPanel.SetActive(false);
	}

	// Plays on the shared guest account, with the progress kept in the local guest file.
	public void playAsGuest() {
		PlayerPrefs.SetInt("guestLogin", 1);
		PlayerPrefs.SetString("guestName", "Guest" + Random.Range(1000, 10000));
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
