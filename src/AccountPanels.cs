using UnityEngine;

/// <summary>
/// The panels of the account canvas: the sign-in choice, the nickname or email sign-in, the new account form,
/// the forgotten password form and the new version notice.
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
}
