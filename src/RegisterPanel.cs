/*
 * Shows the sign-up prompt for one of two connection modes: it turns on either a Facebook button
 * or a regular connect button and sets the matching text.
 */
using UnityEngine;
using UnityEngine.UI;

public class registerPanel : MonoBehaviour {

    public GameObject       PanelManagerGO;
    PanelManager            pmgr_script;

    [Space(2)]
    [Header("[ UI ]")]
    public RectTransform    btnConnectFB;
    public RectTransform    btnConnect;

    public Text txtConnect;

	void Start () {

        // Cached once from PanelManagerGO when that object is assigned.
        if(PanelManagerGO != null)
            pmgr_script = PanelManagerGO.GetComponent<PanelManager>();
	}

    void hideAll() {

        if(btnConnect != null) btnConnect.gameObject.SetActive(false);
        if(btnConnectFB != null) btnConnectFB.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only "facebook" and "ixrario" show a button; any other value leaves both hidden.
    /// </summary>
    public void setGUI(string param) {

        // Both buttons are hidden first so switching mode never leaves the other one visible; when
        // param matches neither case, the text stays as it was.
        hideAll();

        switch(param) {
            case "facebook":
                if(btnConnectFB != null) btnConnectFB.gameObject.SetActive(true);
                if(txtConnect != null) txtConnect.text = "to access you have to connect with Facebook!";
            break;
            case "ixrario":
                if(btnConnect != null) btnConnect.gameObject.SetActive(true);
                if(txtConnect != null) txtConnect.text = "to access you have to sign up!";
            break;
        }

    }
}
