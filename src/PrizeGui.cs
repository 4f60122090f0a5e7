/*
 * Plays the chest-opening sequence that reveals a chest's prizes one at a time from
 * DBmanager.savedData.chests. showPrize fades in, and after 2 s startOpen starts showLooping,
 * which animates the chest, shows the current prize, reports it through MyPlayFabTransac and
 * advances prizeIndex. Each further prize comes from onTouchScreen, called by a tap or by the
 * checkWaiting timer after about 10 s. When the index passes the last prize, hiding tells the
 * chestManager and deactivates the panel. The showing flag blocks taps while a prize animates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;

public class prizeGui : MonoBehaviour {

    MyPlayFabTransac mpftrsnc_script;

    [Header("[ UI ]")]
    public RectTransform prizePanel;
    public Text textType;
    public Text textAmount;
    public Image prizeImage;
    public Image backImage;
    public Sprite[] prizeIcon;

    int prizeIndex;
    int chestIndex;

    /// <summary>
    /// Set from showPrize until each reveal finishes; onTouchScreen ignores input while it is true.
    /// </summary>
    bool    showing;

    chestManager    chest_script;

    AudioSource _as;
    Animator _anim;
    public GameObject   chestGO;
    Light               chestLight;
    public GameObject   fxparticleGO;

    public Texture2D blackTexture;

    Animator            _animChest;
    public AudioClip[]  prizeSounds;

    /// <summary>
    /// checkWaiting counts these seconds and stops on this flag; doCheckWaiting resets both for
    /// each prize.
    /// </summary>
    int waitingTime;
    bool stopCheckWaiting;

    void Awake() {

        if(chestGO != null) {
            _animChest = chestGO.transform.GetComponent<Animator>();
            chestLight = chestGO.transform.GetComponentInChildren<Light>();
        }

        if(fxparticleGO != null) fxparticleGO.SetActive(false);
        mpftrsnc_script = transform.root.GetComponent<MyPlayFabTransac>();
    }

    public void showPrize(int chestId, chestManager chest_sc) {

        chest_script = chest_sc;

        chestIndex = chestId;

        if(chestGO != null) chestGO.SetActive(true);
        if(fxparticleGO != null) fxparticleGO.SetActive(true);
        if(chestLight != null) chestLight.gameObject.SetActive(true);

        resetGUI();

        showing = true;

        StartCoroutine(startOpen());

        if(blackTexture != null) {
            iTween.CameraFadeAdd(blackTexture);
            iTween.CameraFadeFrom(iTween.Hash("amount", 1f, "time", 0.5f, "easeType", iTween.EaseType.easeInExpo));
        }
    }

    void resetGUI() {

        if(prizePanel != null) prizePanel.gameObject.SetActive(false);
        // _anim is first assigned in startOpen, so this rebind is skipped on the first showPrize.
        if(_anim != null) _anim.Rebind();
        if(_animChest != null) _animChest.Rebind();

        textType.text = string.Empty;
        textAmount.text = string.Empty;
    }

    IEnumerator startOpen() {

        yield return new WaitForSeconds(2);

        iTween.CameraFadeDestroy();

        _as = GetComponent<AudioSource>();
        _anim = prizePanel.transform.GetComponent<Animator>();
        
        prizeIndex=0;

        StartCoroutine(showLooping());
    }

    public void onTouchScreen() {

        if(showing) return;

        if(!stopCheckWaiting) {
            stopCheckWaiting = true;
            // Stopping by name works because doCheckWaiting starts the coroutine by name.
            StopCoroutine("checkWaiting");
        }

        // showLooping has already advanced prizeIndex. With three prizes it is 3 after the last
        // one, which exceeds 2 and closes the panel.
        if(prizeIndex > DBmanager.savedData.chests[chestIndex].prizeType.Count-1) {

            hidePanel(false);
            return;
        }

        prizePanel.gameObject.SetActive(false);

        StartCoroutine(showLooping());
    }

    IEnumerator showLooping() {

        showing = true;
        
        doCheckWaiting();

        if(_animChest != null) _animChest.SetBool("openChest", true);

        AudioSource asc = chestGO.transform.GetComponent<AudioSource>();

        if(asc != null) {
            asc.pitch = 2f;
            asc.Play();
        }

        yield return new WaitForSeconds(0.15f);

        if(_animChest != null) _animChest.SetBool("openChest", false);

        yield return new WaitForSeconds(0.2f);

        if(fxparticleGO != null) fxparticleGO.SetActive(false);

        string ptype = string.Empty;

        // Each prize type must be "SC" or "HC". Otherwise ptype stays empty and the capitalisation
        // below has no first character to take.
        if(DBmanager.savedData.chests[chestIndex].prizeType[prizeIndex] == "SC") {
            
            ptype = GameVariables.SCname;
            prizeImage.sprite = prizeIcon[0];
            backImage.color = new Color(0.89f, 0.89f, 0.039f, 1f); //yellow
            textType.color = Color.yellow;
            _as.clip = prizeSounds[0];
        }

        if( DBmanager.savedData.chests[chestIndex].prizeType[prizeIndex] == "HC") {

            ptype = GameVariables.HCname;
            prizeImage.sprite = prizeIcon[1];
            backImage.color = new Color(0.113f, 0.85f, 0.019f, 1f); //green
            textType.color = Color.green;
            _as.clip = prizeSounds[1];
        }

        // Capitalises the first letter, so "gems" becomes "Gems".
        if(textType != null)
            textType.text = ptype.Substring(0, 1).ToUpper() + ptype.Substring(1, ptype.Length - 1);

        if(textAmount != null)
            textAmount.text = "+" + DBmanager.savedData.chests[chestIndex].prizeAmount[prizeIndex];

        prizePanel.gameObject.SetActive(true);

        if(_anim != null) _anim.SetBool("doAnim", true);

        yield return new WaitForSeconds(0.15f);

        if(_anim != null) _anim.SetBool("doAnim", false);

        // The prize is then reported to MyPlayFabTransac with its amount parsed as an int, so
        // prizeAmount entries must be integers.
        if(chest_script != null) chest_script.doCheckConnection(10f);

        //update value on database
        if(mpftrsnc_script != null)
            mpftrsnc_script.updateUserVC(DBmanager.savedData.chests[chestIndex].prizeType[prizeIndex], int.Parse(DBmanager.savedData.chests[chestIndex].prizeAmount[prizeIndex]), null, this, false);

        yield return new WaitForSeconds(0.3f);

        if(_as != null) {
            _as.pitch = 1f;
            _as.Play();
        }

        yield return new WaitForSeconds(1);

        // Particles come back only while prizes remain; after the last prize the chest light is
        // switched off.
        if(prizeIndex < DBmanager.savedData.chests[chestIndex].prizeType.Count-1) {
            if(fxparticleGO != null) fxparticleGO.SetActive(true);
        } else {
            if(chestLight != null) chestLight.gameObject.SetActive(false);
        }

        // The waits above add up to 1.8 s, and taps are ignored for that time.
        showing = false;
        
        prizeIndex++;
    }

    void hidePanel(bool conexError) {
        StartCoroutine(hiding(conexError));
    }

    /// <summary>
    /// Any current fade is removed before a new one starts. updateCofreState runs before this
    /// object is deactivated.
    /// </summary>
    IEnumerator hiding(bool conexError) {

        iTween.CameraFadeDestroy();

        yield return new WaitForSeconds(0.5f);

        if(blackTexture != null) {
            iTween.CameraFadeAdd(blackTexture);
            iTween.CameraFadeFrom(iTween.Hash("amount", 1f, "time", 0.25f, "easeType", iTween.EaseType.linear));
        }

        if(chest_script != null) chest_script.updateCofreState(chestIndex, conexError);

        transform.gameObject.SetActive(false);
    }

    void doCheckWaiting() {
        waitingTime    = 0;
        stopCheckWaiting = false;
        // The string overload lets onTouchScreen stop this coroutine by name.
        StartCoroutine("checkWaiting", "cw");
    }

    IEnumerator checkWaiting() {

        while(true) {

            if(stopCheckWaiting) break;

            // The flag is set before calling onTouchScreen so that call does not try to stop this
            // coroutine. The timer starts with each reveal, so the next prize comes about 10 s
            // after the previous one began.
            if(waitingTime >= 10) {
                stopCheckWaiting = true;
                onTouchScreen();
                yield break;
            }

            yield return new WaitForSeconds(1f);

            waitingTime++;
        }
    }

    /// <summary>
    /// Ends the sequence early and tells the chestManager to stop its connection check;
    /// updateCofreState then gets true as the error flag.
    /// </summary>
    public void conectionError() {
        if(chest_script != null) chest_script.stopCheckConnection = true;
        hidePanel(true);
    }

    public void conectionOk() {
        if(chest_script != null) chest_script.connectionOk = true;
    }
}
