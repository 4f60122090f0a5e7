/*
 * Drives the race screen UI for PlayerController1. One second after start it finds the game
 * manager, the tagged player and the recorder and hides every control; setGUI later shows the
 * touch pad, instructions, stamina bar and jump button by platform and scene name. Button events
 * arrive as strings in getTouches. Each "run" tap raises touches, which touchDetect zeroes every
 * half second, and during the "start" state Update slows the player every frame while no tap falls
 * in the current window. eventTransition fills the height-attempt or time panel after a delay, and
 * the retry, next and home buttons reload or leave the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixrario;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GUIManager1 : MonoBehaviour {
    PlayerController1 _pc;
    GameManager _gm;
    [HideInInspector]
    public GameObject player;
    Recorder _rc;
    public RectTransform touchGUI;
    public RectTransform instructionGUI;
    public RectTransform stamineGUI;
    public RectTransform transitionGUI;
    public RectTransform transitionHeightGUI;
    public RectTransform btnHome;
    public RectTransform btnSkip;
    public Button btnJump;
    public Image[] marks; 

    /// <summary>
    /// Taps in the current half-second window, raised by each "run" event and zeroed by
    /// touchDetect; Update reads it to decide on slowing down.
    /// </summary>
    [HideInInspector]
    public int touches;
    /// <summary>
    /// Taps over the whole run, shown on the transition panel.
    /// </summary>
    int touchesTotal;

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
        Invoke("dlyToStart", 1);
    }

    public void setPlayer() {
        if(player != null) {
            _pc = (PlayerController1) player.GetComponent("PlayerController1");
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
            _pc = (PlayerController1) player.GetComponent("PlayerController1");
        }
        gm = GameObject.FindGameObjectWithTag("Recorder");
        if(gm != null) {
            _rc = (Recorder) gm.GetComponent("Recorder");
        }
        // Every play control starts hidden, and setGUI decides which ones to show.
        if(touchGUI != null) {
            touchGUI.gameObject.SetActive(false);
        }
        if(btnJump != null) {
            btnJump.gameObject.SetActive(false);       
        }
        if(instructionGUI != null) {
            instructionGUI.gameObject.SetActive(false);       
        }
        if(stamineGUI != null) {
            stamineGUI.gameObject.SetActive(false);       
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
        foreach(Image mark in marks) {
            mark.color = Color.red;
            mark.enabled = false;
        }
        if(heightTXT != null) heightTXT.text = string.Empty;
        if(touchesTotalTXT != null) touchesTotalTXT.text = "0";
    }

    public void setGUI() {
        // Instructions appear only in the editor, and the touch pad only on Android and iOS.
        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            if(instructionGUI != null) {
                instructionGUI.gameObject.SetActive(true);       
            }
        }
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            if(touchGUI != null) {
                touchGUI.gameObject.SetActive(true);   
            }
        }
        // Scene name substrings choose the extras: "400" shows stamina; "110", "High" or "Long"
        // show the jump button; "High" also hides the game manager's timer text and makes the jump
        // button unclickable.
        if(SceneManager.GetActiveScene().name.Contains("400")) {
            if(stamineGUI != null) stamineGUI.gameObject.SetActive(true);
        }
        if(SceneManager.GetActiveScene().name.Contains("110") || SceneManager.GetActiveScene().name.Contains("High") || SceneManager.GetActiveScene().name.Contains("Long")) {
            if(btnJump != null) btnJump.gameObject.SetActive(true);   
        }
        if(SceneManager.GetActiveScene().name.Contains("High")) {  
            if(_gm != null)
                _gm.timerTXT.enabled = false;
            if(btnJump != null) btnJump.interactable = false;
        }
        // Each call starts another touchDetect loop.
        StartCoroutine(touchDetect());
    }

    void OnDisable() {
        player = null;
    }

    /// <summary>
    /// Zeroes touches at the start of each half second, so Update slows the player whenever a
    /// window passes without a tap.
    /// </summary>
    IEnumerator touchDetect() {
        while(true) {
            touches = 0;
            yield return new WaitForSeconds(0.5f);
        }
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
            if (marks.Length == 3) {    
                // With three marks, the stored attempt count decides how many are lit; only the
                // last lit mark turns green, and only on a win.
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
            // The height label comes from the 1-based currentHeight index into the stored heights
            // list; a value of "2" shows the second entry.
            if(heightTXT != null) heightTXT.text = heights[int.Parse(Ixrario.PlayerPrefs.GetString("currentHeight")) - 1];
            if(btnNext != null) {
                Text txt = btnNext.GetComponentInChildren<Text>();
                if(txt != null) {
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
            // The attempt count is raised for the next jump only after the button label is chosen,
            // so a won height restarts at 1.
            int aux = Ixrario.PlayerPrefs.GetInt("attempt") + 1;
            Ixrario.PlayerPrefs.SetInt("attempt", aux);

            if(transitionHeightGUI != null) {
                transitionHeightGUI.gameObject.SetActive(true);
            }
        }
        else { // SCENE "Long Jump" and "Pole Vault"
            // The times are shown once the opponent has one too.
            while(UnityEngine.PlayerPrefs.GetFloat("opponentTime") == 9999) yield return null;
            if(btnNextCommon != null) {
                if(Ixrario.PlayerPrefs.GetBool("playerWin"))
                    btnNextCommon.gameObject.SetActive(true);
                else
                    btnNextCommon.gameObject.SetActive(false);
            }
            // Times are cut to three decimals through "##.000". If they parse equal, the
            // opponent's shown time is lowered by 0.023, so one of them shows ahead.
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
                    if(oppImage != null) oppImage.sprite = Resources.Load<Sprite>("characters/"+currOpp+"Img");
                    if(nameOppTXT != null) nameOppTXT.text = currOpp.ToUpper()+" TIME:";
                }
                transitionGUI.gameObject.SetActive(true);
            }
        }
    }

    public void setSkipButton(bool active) {
        if(btnSkip != null) btnSkip.gameObject.SetActive(active);
    }

    public void hideControls() {
        if(touchGUI != null) {
            touchGUI.gameObject.SetActive(false);       
        }
        if(instructionGUI != null) {
            instructionGUI.gameObject.SetActive(false);       
        }
        if(btnJump != null) {
            btnJump.gameObject.SetActive(false);       
        }
        if(stamineGUI != null) {
            stamineGUI.gameObject.SetActive(false);       
        }
        if(_gm != null && _gm.timerTXT != null) _gm.timerTXT.gameObject.SetActive(false);

    }

    #region BUTTONS EVENTS
    /// <summary>
    /// "run" during the "init" state sets the fault flag and counts nothing; otherwise the tap
    /// feeds both counters and makes one acceleration call. "jump", "home" and "skipReplay" go to
    /// the player's jump, the main menu and the recorder, and any other string does nothing.
    /// </summary>
    public void getTouches(string action) {
        switch(action) {
            case "run":
                if(UnityEngine.PlayerPrefs.GetString("gameState") == "init") {
                    Ixrario.PlayerPrefs.SetBool("fault", true);
                    return;
                }
                touches++;
                touchesTotal++;
                _pc.aceleration();
            break;
            case "jump":
                _pc.jumpAnim();
            break;
            case "home":
                SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
            break;
            case "skipReplay":
                if(_rc != null) {
                    _rc.stopReplay();
                }
                if(btnSkip != null) setSkipButton(false);
            break;
        }
    }

    public void buttonRetry() {
        // After a third failed attempt, transitionDelay leaves attempt at 4; retrying resets it to
        // 1, so the marks start over in the reloaded scene.
        if(Ixrario.PlayerPrefs.GetInt("attempt") > 3) {
            Ixrario.PlayerPrefs.SetInt("attempt", 1);
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void buttonNext() {
        // Advances to the next opponent in the stored "opponentSequence" list and reloads the scene.
        // Past the last opponent of the list there is no next one, and Next goes home.
        int id = Ixrario.PlayerPrefs.GetIntACT("currOppID");
        id += 1;
        string[] opps;
        opps = Ixrario.PlayerPrefs.GetStringArrayACT("opponentSequence", ",");
        if(id >= opps.Length) {
            buttonHome();
            return;
        }
        // The new index and opponent name are stored before the reload; transitionDelay reads
        // currentOpponent for the portrait and label.
        Ixrario.PlayerPrefs.SetIntACT("currOppID", id);
        string currOpp = opps[id];
        Ixrario.PlayerPrefs.SetString("currentOpponent", currOpp);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Also used by the Next button when there is no opponent left in the list.
    /// </summary>
    public void buttonHome() {
        SceneManager.LoadScene(GameVariables.sceneMainMenuKey);
    }
    #endregion

    /// <summary>
    /// Nothing happens before dlyToStart binds _pc. While the game state is "start" and no tap has
    /// come in the current half-second window, the player is slowed once per frame.
    /// </summary>
    void Update() {
        if(_pc == null) return;
        if(touches == 0 && UnityEngine.PlayerPrefs.GetString("gameState") == "start") {
            _pc.desaceleration();
        }
    }
}
