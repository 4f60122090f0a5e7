/*
 * Networked variant of the race screen UI. One second after start it finds the game manager, the
 * tagged player and the recorder, hides the instruction and transition panels, and resets the
 * attempt marks. eventTransition shows the total tap count at once and, after a delay, fills from
 * stored preferences either the height-attempt panel (scenes named "High Jump") or the
 * time-comparison panel. countTouch feeds the total, and the UNet overrides send and read no
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixrario;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GUIManager : NetworkBehaviour {
    PlayerController _pc;
    GameManager _gm;
    [HideInInspector]
    public GameObject player;
    Recorder _rc;
    public RectTransform instructionGUI;
    public RectTransform transitionGUI;
    public RectTransform transitionHeightGUI;
    public RectTransform btnHome;
    public RectTransform btnSkip;
    public Image[] marks; 

    [HideInInspector]
    public int touches;
    /// <summary>
    /// Taps over the whole run, raised by countTouch and shown by eventTransition.
    /// </summary>
    int touchesTotal;
    bool started;

    //********* TRANSITION *********
    [Header("[ TRANSITION ]")][Space(2)]
    public RectTransform btnNext;
    public RectTransform btnNextCommon;
    public Text heightTXT;
    public Text timeDigitTXT;
    public Text nameOppTXT;
    public Text timeOppTXT;
    public Text touchesTotalTXT;
    public Image oppImage;

    void Start() {
        // Lookups and the panel reset wait one second; until then _gm is null and hideControls
        // leaves the timer alone.
        Invoke("dlyToStart", 1);
    }

    /// <summary>
    /// Rebinds _pc after player is assigned from outside, since dlyToStart binds it only once.
    /// </summary>
    public void setPlayer() {
        if(player != null) {
            _pc = (PlayerController) player.GetComponent("PlayerController");
        }
    }

    void dlyToStart() {
        GameObject gm = GameObject.Find("GameManager");
        if(gm != null) {
            _gm = (GameManager) gm.GetComponent("GameManager");
        }
        if(player == null) {
            player = GameObject.FindGameObjectWithTag("Player");
        }
        if(player != null) {
            _pc = (PlayerController) player.GetComponent("PlayerController");
        }
        gm = GameObject.FindGameObjectWithTag("Recorder");
        if(gm != null) {
            _rc = (Recorder) gm.GetComponent("Recorder");
        }
        if(instructionGUI != null) {
            instructionGUI.gameObject.SetActive(false);       
        }
        if(transitionGUI != null) {
            transitionGUI.gameObject.SetActive(false);
        }
        if(transitionHeightGUI != null) {
            transitionHeightGUI.gameObject.SetActive(false);   
        }
        if(btnSkip != null) {
            setSkipButton(false);
        }
        if(btnHome != null) {
            btnHome.gameObject.SetActive(true);
        }
        // The marks start red and hidden; transitionDelay reveals one per attempt made.
        foreach(Image mark in marks) {
            mark.color = Color.red;
            mark.enabled = false;
        }
        if(heightTXT != null) heightTXT.text = string.Empty;
        if(touchesTotalTXT != null) touchesTotalTXT.text = "0";
    }

    /// <summary>
    /// The instruction panel is shown only when running in the editor.
    /// </summary>
    public void setGUI() {
        if((Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.WindowsEditor)) {
            if(instructionGUI != null) {
                instructionGUI.gameObject.SetActive(true);       
            }
        }
    }

    /// <summary>
    /// Once player is cleared here, setPlayer does nothing until player is assigned again.
    /// </summary>
    void OnDisable() {
        player = null;
    }

    //##########################################################################
    //################################ EVENTS ##################################
    //##########################################################################
    public void eventTransition(float delay) {
        StartCoroutine(transitionDelay(delay));
        if(touchesTotalTXT != null) touchesTotalTXT.text = touchesTotal.ToString();
    }

    IEnumerator transitionDelay(float delay) {
        yield return new WaitForSeconds(delay);
        if(SceneManager.GetActiveScene().name.Contains("High Jump")) { 
            // "attempt" holds the 1-based number of the attempt just made. For attempt 2, marks 0
            // and 1 are shown, and mark 1 is green if the player won while the others are red.
            if (marks.Length == 3) {    
                int attempt = Ixrario.PlayerPrefs.GetInt("attempt");
                attempt = attempt - 1;
                for (int i = 0; i <= attempt; i++) {
                    marks[i].enabled = true;
                    if (Ixrario.PlayerPrefs.GetBool("playerWin") && i == attempt) {
                        marks[i].color = Color.green;
                    }
                    else {
                        marks[i].color = Color.red;
                    }
                }
            }
            string[] heights = Ixrario.PlayerPrefs.GetStringArray("heights", ",");
            // currentHeight is a 1-based index, stored as a string, into the comma-separated
            // "heights" list.
            if(heightTXT != null) heightTXT.text = heights[int.Parse(Ixrario.PlayerPrefs.GetString("currentHeight")) - 1];
            if(btnNext != null) {
                Text txt = btnNext.GetComponentInChildren<Text>();
                if(txt != null) {
                    // A win resets attempt to 0, so the increment below starts the next height at
                    // 1. A loss with attempt 3 shows "Retry Height" and leaves attempt at 4.
                    if (Ixrario.PlayerPrefs.GetBool("playerWin")) {
                        Ixrario.PlayerPrefs.SetInt("attempt", 0);
                        txt.text = "Next Height";
                    }
                    else if(Ixrario.PlayerPrefs.GetInt("attempt") < 3)
                        txt.text = "Next Attempt";
                    else
                        txt.text = "Retry Height";
                }
            }
            int aux = Ixrario.PlayerPrefs.GetInt("attempt") + 1;
            Ixrario.PlayerPrefs.SetInt("attempt", aux);

            if(transitionHeightGUI != null) {
                transitionHeightGUI.gameObject.SetActive(true);
            }
        }
        else { // SCENE "Long Jump" and "Pole Vault"
            if(btnNextCommon != null) {
                if(Ixrario.PlayerPrefs.GetBool("playerWin"))
                    btnNextCommon.gameObject.SetActive(true);
                else
                    btnNextCommon.gameObject.SetActive(false);
            }
            // Both times are rounded to three decimals and parsed back. When the shown times are
            // equal, the opponent's is displayed 0.023 lower, for example 12.346 against 12.323,
            // so the two shown times differ.
            string timePlayer = UnityEngine.PlayerPrefs.GetFloat("playerScore").ToString("##.000");
            string timeOppnt = UnityEngine.PlayerPrefs.GetFloat("opponentTime").ToString("##.000");
            float delta = float.Parse(timePlayer) - float.Parse(timeOppnt);
            if(delta == 0) {
                float timeOpp = float.Parse(timeOppnt);
                timeOpp -= 0.023f;
                timeOppnt = timeOpp.ToString();
            }
            if(timeDigitTXT != null) timeDigitTXT.text = timePlayer;
            if(timeOppTXT != null) timeOppTXT.text = timeOppnt;
            if(transitionGUI != null) {
                if(Ixrario.PlayerPrefs.HasKey("currentOpponent")) {
                    string currOpp = Ixrario.PlayerPrefs.GetString("currentOpponent");
                    // The portrait is loaded from Resources at characters/<name>Img, using the
                    // name exactly as stored.
                    if(oppImage != null) oppImage.sprite = Resources.Load<Sprite>("characters/"+currOpp+"Img");
                    if(nameOppTXT != null) nameOppTXT.text = currOpp.ToUpper()+" TIME:";
                }
                transitionGUI.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Called once per tap from outside; nothing in this class resets the total.
    /// </summary>
    public void countTouch() {
        touchesTotal++;
    }

    public void setSkipButton(bool active) {
        if(btnSkip != null) btnSkip.gameObject.SetActive(active);
    }

    /// <summary>
    /// Hides only the instruction panel and the game manager's timer text.
    /// </summary>
    public void hideControls() {
        if(instructionGUI != null) {
            instructionGUI.gameObject.SetActive(false);       
        }
        if(_gm != null && _gm.timerTXT != null) _gm.timerTXT.gameObject.SetActive(false);
    }

    #region UNET
    void UNetVersion () {
    }
 
    /// <summary>
    /// Returning false reports that nothing was written, so this behaviour sends no network state;
    /// OnDeserialize reads nothing to match.
    /// </summary>
    public override bool OnSerialize (NetworkWriter writer, bool forceAll)
    {
        return false;
    }
 
    public override void OnDeserialize (NetworkReader reader, bool initialState)
    {
    }
    #endregion
}
