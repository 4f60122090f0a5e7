/*
 * Drives a message panel: setGUI shows or hides each of the three buttons on its own and picks one
 * of three fixed texts.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

public class linkPanelMngr : MonoBehaviour {

    [Header("[ UI ]")]
    public RectTransform    btnOk;
    public RectTransform    btnCancel;
    public RectTransform    btnClose;
    public Text             txtMessage;
    
    string progressAlreadyExists = "A progress already exists for this account!\nwant to download it and continue playing as that user?";
    string accountAlreadyExists = "\nIt appears that an account exists for this email address,\ncheck the password and try again";
    string registerInProgress = "\nRegister in progress,\nwait a moment please...";

	void Start () {
	
	}

    /// <summary>
    /// idMsg 1, 2 or 3 selects progressAlreadyExists, accountAlreadyExists or registerInProgress;
    /// any other value leaves the previous text in place. All four UI references must be assigned.
    /// </summary>
    public void setGUI(int idMsg, bool btnOkAct, bool btnCancelAct, bool btnCloseAct) {

        btnOk.gameObject.SetActive(btnOkAct);
        btnCancel.gameObject.SetActive(btnCancelAct);
        btnClose.gameObject.SetActive(btnCloseAct);

        switch(idMsg) {
            case 1: txtMessage.text = progressAlreadyExists; break;
            case 2: txtMessage.text = accountAlreadyExists; break;
            case 3: txtMessage.text = registerInProgress; break;
        }
    }
}
