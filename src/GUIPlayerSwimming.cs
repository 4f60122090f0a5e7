/*
 * Runs the swimming race HUD: turns drags on two swim buttons into acceleration calls, runs a
 * timed spin tap, and tracks an air meter that drains while swimming. endDrag measures drag length
 * and time into a speed from 0 to 1 and passes it through getTouches to PlayerControllerSwimming.
 * startSpin counts a ring down and awards a strong or weak push, and the result message then
 * reveals the touch, breath and air controls one after another. FixedUpdate drains air, and Update
 * resets the swimmer to idle after 2 s without a stroke or once air runs out. The controller must
 * be linked with linkGUI first; until then, the update methods and getTouches do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections;
using System.Diagnostics;

public class GUIPlayerSwimming : MonoBehaviour
{

    private PlayerControllerSwimming _pc;
    private AudioSource _as;

    public RectTransform touchGUI;
    public RectTransform stamineGUI;
    public Button btnJump;
    public GameObject btnSwim1;
    public Image btnImage1;
    public GameObject btnSwim2;
    public Image btnImage2;

    public GameObject grayArrow1;
    public GameObject coloredArrow1;

    public GameObject grayArrow2;
    public GameObject coloredArrow2;
    
    private bool touching;
    private bool touchingRightBtn;
    private bool touchingLeftBtn;

    [Header("[ SOUNDS ]"), Space(2)]
    public AudioClip dragSound;
    public AudioClip okSound;
    public AudioClip koSound;
    public AudioClip countdownSound;
    public AudioClip heartSound;
    public AudioClip breathSound;

    [Header("[ SPIN ]"), Space(2)]
    public GameObject panelSpin;
    public Button btnSpin;
    public UICircle spinCircle;
    public UICircle spinCircleOk;
    public Text spinText;
    public Text msgText;

    private bool perfect;
    private bool early;

    [Header("[ AIR ]"), Space(2)]
    public Button btnBreath;
    public RectTransform airPanel;
    public Slider airBar;
    public Image airFill;
    public Text airText;
    public Text airBtnText;
    [HideInInspector]
    public float airTotal = 5f;
    /// <summary>
    /// Air lost per second while swimming. Each breath taken while swimming adds 0.05, up to about
    /// 2.
    /// </summary>
    private float deltaAirTime = 1f;
    [HideInInspector]
    public Animation airPanelAnim;
    /// <summary>
    /// Time of the last stroke or breath. Update sends the swimmer idle once more than 2 s have
    /// passed since then.
    /// </summary>
    [HideInInspector]
    public float idleTimer;
    [HideInInspector]
    public bool heartPlaying;

    private float touchInitY;
    private float touchDragSize;
    private float dragSpeed;
    
    Stopwatch timer;

    public InputField impulseTxt;

    /// <summary>
    /// impulseTxt is used without a null check, so it must be assigned in the scene.
    /// </summary>
    private void Awake()
    {
        _as = GetComponent<AudioSource>();

        if (_as != null)
        {
            if (PlayerPrefs.GetInt("sfxOn") == 1)
            {
                _as.volume = 0.25f;
            }
            else
            {
                _as.volume = 0f;
            }
        }

        hideControls();

        if (airText != null)
            airText.color = Color.white;

        // The slider's maximum replaces the default airTotal of 5.
        if (airBar != null)
            airTotal = airBar.value = airBar.maxValue;

        if (airPanel != null)
            airPanelAnim = airPanel.GetComponent<Animation>();

        timer = new Stopwatch();

        impulseTxt.text = "1.0";
    }

    public void linkGUI(PlayerControllerSwimming pcc_script)
    {
        _pc = pcc_script;
        // The flag-clearing loop starts here, not in Awake, so each call to linkGUI adds another
        // loop.
        StartCoroutine(touchingCheck());
    }

    public void startAirCount()
    {

    }

    IEnumerator touchingCheck()
    {
        while (true)
        {
            touching = false;
            touchingRightBtn = touchingLeftBtn = false;

            yield return new WaitForSeconds(1f);
        }
    }

    public void hideControls()
    {
        if (touchGUI != null)
            touchGUI.gameObject.SetActive(false);

        if (btnJump != null)
            btnJump.gameObject.SetActive(false);

        if (btnBreath != null)
            btnBreath.gameObject.SetActive(false);

        if (btnSwim1 != null)
            btnSwim1.SetActive(false);

        if (btnSwim2 != null)
            btnSwim2.SetActive(false);

        if (panelSpin != null)
            panelSpin.SetActive(false);

        if (btnSpin != null)
            btnSpin.interactable = false;

        if (spinText != null)
            spinText.GetComponent<Animator>().enabled = false;

        if (msgText != null)
            msgText.GetComponent<Animator>().enabled = false;

        if (coloredArrow1 != null)
            coloredArrow1.SetActive(false);

        if (coloredArrow2 != null)
            coloredArrow2.SetActive(false);

        if (stamineGUI != null)
            stamineGUI.gameObject.SetActive(false);

        if (airPanel != null)
            airPanel.gameObject.SetActive(false);
    }

    public void showControls()
    {
        if (btnJump != null)
            btnJump.gameObject.SetActive(true);
    }

    private void showText()
    {
        if (airBtnText != null)
            airBtnText.gameObject.SetActive(true);
    }

    public void startSpin()
    {
        
        // A perfect tap ends the countdown loop, but an early tap does not. In that case the ring
        // keeps running down until timeIsOver gives the weak push.
        StartCoroutine(spinTimer());        
    }

    public void tapSpin()
    {
        // Only one result per spin is accepted, and taps are ignored once the ring is empty.
        if (perfect || early || spinCircle.fillPercent <= 0)
            return;        

        if (btnSpin != null)
            btnSpin.interactable = false;

        spinText.GetComponent<Animator>().enabled = false;

        if (spinCircle != null)
        {
            // The perfect window is a ring fill from 1 to 10. The ring loses 50 units per second,
            // so the window lasts about a fifth of a second.
            if (spinCircle.fillPercent >= 1 && spinCircle.fillPercent <= 10)
            {
                // perfect or early is only recorded when msgText is assigned. Without it, a tap
                // does nothing except disable the button.
                if (msgText != null)
                {
                    showMessage("Perfect!", Color.white);

                    if (_as != null && PlayerPrefs.GetInt("sfxOn") == 1)
                    {
                        _as.volume = 1f;
                        _as.clip = okSound;
                        _as.pitch = 1f;
                        _as.Play();
                    }
                    perfect = true;

                    if(!_pc.impulsing) _pc.feetImpulse(3.5f);
                }
            }
            else
            {
                
                if (msgText != null)
                {
                    showMessage("Early!", Color.red);

                    if (_as != null && PlayerPrefs.GetInt("sfxOn") == 1)
                    {
                        _as.volume = 1f;
                        _as.clip = koSound;
                        _as.pitch = 1f;
                        _as.Play();
                    }
                    early = true;
                }

            }

        }


    }

    IEnumerator spinTimer()
    {

        if (_as != null && PlayerPrefs.GetInt("sfxOn") == 1)
        {
            _as.volume = 1f;
            _as.clip = countdownSound;
            _as.pitch = 1f;
            _as.Play();
        }

        while (true)
        {
            if (perfect) yield break;

            // Each 0.04 s step removes 2 units, which is 25 steps and 50 units per second.
            yield return new WaitForSeconds(0.04f);   

            if (perfect) yield break;     

            if(spinCircle != null)
            {
                if(spinCircle.fillPercent > 0)
                {
                    // Turning a UI graphic off and back on marks it dirty, so the ring redraws
                    // with its new fill.
                    spinCircle.enabled = false;
                    spinCircle.fillPercent -= 2;
                    spinCircle.enabled = true;
                }
                else
                {
                    timeIsOver();
                    yield break;
                }

                // Below 11 the main ring becomes fully transparent, and the second ring shrinks at
                // the same rate, clamped at 0, inside the perfect window.
                if (spinCircle.fillPercent < 11)
                {
                    if (spinText != null) spinText.GetComponent<Animator>().enabled = true;

                    spinCircle.color = new Color(0, 0, 0, 0);

                    if (spinCircleOk != null)
                    {
                        spinCircleOk.enabled = false;
                        spinCircleOk.fillPercent -= 2;

                        if (spinCircleOk.fillPercent < 0)
                            spinCircleOk.fillPercent = 0;

                        spinCircleOk.enabled = true;
                    }
                }

                // The button unlocks only once the fill is below 75, so very early taps cannot
                // register.
                if (spinCircle.fillPercent < 75)
                {
                    if (btnSpin != null) btnSpin.interactable = true;
                }
            }
        }
    }

    private void timeIsOver()
    {
        if (spinText != null)
        {
            spinText.color = Color.white;
            spinText.GetComponent<Animator>().enabled = false;
        }

        if (msgText != null)
            showMessage("oops!", Color.red);

        //Hacer kick
        if (!early)
        {
            _pc.setIdle(false);

            if(!_pc.impulsing) _pc.feetImpulse(0.15f);

            if (_as != null && PlayerPrefs.GetInt("sfxOn") == 1)
            {
                _as.volume = 1f;
                _as.clip = koSound;
                _as.pitch = 1f;
                _as.Play();
            }
        }
        else
        {
            if(!_pc.impulsing)_pc.feetImpulse(0.15f);
        }
    }

    private void showMessage(string m_txt, Color m_color)
    {
        if (msgText != null)
        {
            msgText.color = m_color;
            msgText.fontSize = 42;
            msgText.text = m_txt;
            msgText.gameObject.SetActive(true);
            msgText.GetComponent<Animator>().enabled = true;

            StartCoroutine(hideMessage());
        }
    }

    /// <summary>
    /// Reveals the controls in stages over 2 s: touch area at 0.5 s, message and spin panel hidden
    /// at 1 s, breath button and air panel at 2 s. idleTimer is reset last so the 2 s idle check
    /// starts only then.
    /// </summary>
    IEnumerator hideMessage()
    {
        yield return new WaitForSeconds(0.5f);

        if (touchGUI != null)
            touchGUI.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        msgText.gameObject.SetActive(false);

        msgText.GetComponent<Animator>().enabled = false;

        if (panelSpin != null)
            panelSpin.SetActive(false);
        

        yield return new WaitForSeconds(1f);

        if (btnBreath != null)
            btnBreath.gameObject.SetActive(true);

        if (airPanel != null)
            airPanel.gameObject.SetActive(true);            

        idleTimer = Time.time;
    }

    private void doBreathSound()
    {
        if (_as != null && PlayerPrefs.GetInt("sfxOn") == 1 && breathSound != null)
        {
            _as.volume = 1f;
            _as.clip = breathSound;
            _as.pitch = 1f;
            _as.loop = false;
            _as.Play();
        }
    }

    private void FixedUpdate()
    {
        if (_pc == null || airBar == null) return;

        // Air drains only during an active stroke phase, meaning started and swimming, and not
        // breathing, turning, sinking or being pushed. Example: a bar maximum of 5 at the base
        // rate of 1 lasts 5 s.
        if (_pc.starting && _pc.swimming && !_pc.breathing && !_pc.turningAround && !_pc.sinking && !_pc.impulsing)
        {
            // The check comes before the subtraction, so airTotal can fall slightly below 0.
            // Update treats any value up to 0 as empty.
            if (airTotal > 0f)
                airTotal -= Time.fixedDeltaTime * deltaAirTime;

            airBar.value = airTotal;

            if(airTotal < 1.5f)
            {
                airFill.color = Color.red;
                airText.color = Color.red;

                // The warning animation restarts whenever it stops, and Android devices vibrate on
                // each restart.
                if(airPanelAnim != null)
                    if (!airPanelAnim.isPlaying)
                    {
                        airPanelAnim.Play();

                        if (Application.platform == RuntimePlatform.Android)
                            Handheld.Vibrate();
                    }
            }
            else if(airTotal < 2.25f)
            {
                airFill.color = new Color(0.992f, 0.62f, 0.591f, 1);
            }
        }
        
    }

    private void Update()
    {        
        if (_pc == null) return;

        if (!_pc.starting) return;

        if (!_pc.breathing && !_pc.turningAround && !_pc.sinking && !_pc.impulsing)
        {            

            // Refills the air and sends the swimmer to idle after 2 s without a stroke or breath,
            // or when the air runs out. setIdle gets true only in the out-of-air case. Colours,
            // panel scale and the heart sound are restored for the next run.
            if (Time.time - idleTimer > 2f || airTotal <= 0f)
            {                

                _pc.setIdle(airTotal <= 0f ? true : false);
                idleTimer = Time.time;
                airTotal = airBar.value = airBar.maxValue;

                airFill.color = new Color(0.447f, 0.772f, 1, 1);
                airText.color = Color.white;

                if (airPanelAnim != null)
                {
                    if (airPanelAnim.isPlaying) airPanelAnim.Stop();

                    airPanel.localScale = Vector3.one;
                }

                heartPlaying = false;
                if (_as != null)
                    if (_as.isPlaying && _as.clip == heartSound)
                        _as.Stop();
            }
        }

        // Each frame spent breathing keeps the idle timer fresh and slows the swimmer unless the
        // controller is already braking.
        if (_pc.breathing)
        {
            idleTimer = Time.time;

            if (!_pc.braking) _pc.desaceleration();
        }
    }

    public void getTouches(string action)
    {
        if (_pc == null) return;

        switch (action)
        {
            case "run":
                if (PlayerPrefs.GetString("gameState") == "init")
                {
                    Ixrario.PlayerPrefs.SetBool("fault", true);
                    return;
                }

                touching = true;
                idleTimer = Time.time;
                // Uses the dragSpeed computed by the most recent endDrag.
                _pc.aceleration(dragSpeed);
            break;
            case "jump":
                if (PlayerPrefs.GetString("gameState") == "init")
                {
                    Ixrario.PlayerPrefs.SetBool("fault", true);
                    return;
                }

                // The jump is only allowed before the swim has started.
                if (!_pc.starting)
                {
                    _pc.jumpAnim();
                }
            break;            
        }
    }

    public void beginBreath()
    {
        if (_pc.breathing) return;

        // Each breath taken while swimming makes air drain faster. At a rate of 2, a 5-unit bar
        // empties in 2.5 s.
        if(_pc.swimming && deltaAirTime < 2f) deltaAirTime += 0.05f;

        _pc.setBreathe();        

        if (_as != null)
            if (_as.isPlaying && _as.clip == heartSound)
                _as.Stop();

        doBreathSound();
    }

    public void endBreath()
    {

    }

    public void beginDrag(string buttonNro)
    {
        timer.Start();
        touchInitY = Input.mousePosition.y;

        if (buttonNro == "1")
        {
            touchingRightBtn = true;
            if (coloredArrow1 != null) coloredArrow1.SetActive(true);
            if (btnImage1 != null) btnImage1.color = new Color(1f, 1f, 1f, 0.5f);
        }

        if (buttonNro == "2")
        {
            touchingLeftBtn = true;
            if (coloredArrow2 != null) coloredArrow2.SetActive(true);
            if (btnImage2 != null) btnImage2.color = new Color(1f, 1f, 1f, 0.5f);
        }

    }

    public void dragging(string buttonNro)
    {
        // Only downward movement gives a positive fill, which is then reduced to 45%. Example: a
        // 200-pixel drag gives 2 × 0.45 = 0.9. Image.fillAmount is clamped to the range 0 to 1.
        float fillAmount = (touchInitY - Input.mousePosition.y) / 100f;
        fillAmount -= (fillAmount * 55f) / 100f;

        if (buttonNro == "1")
        {
            
            if (grayArrow1 != null) grayArrow1.SetActive(false);

            if (coloredArrow1 != null)
                coloredArrow1.GetComponent<Image>().fillAmount = fillAmount;
        }

        if (buttonNro == "2")
        {            
            if (grayArrow2 != null) grayArrow2.SetActive(false);
            if (coloredArrow2 != null)
                coloredArrow2.GetComponent<Image>().fillAmount = fillAmount;
        }
    }

    public void endDrag(string buttonNro)
    {
        if (buttonNro == "1")
        {
            touchingRightBtn = false;
            if (coloredArrow1 != null) coloredArrow1.SetActive(false);
            if (grayArrow1 != null) grayArrow1.SetActive(true);
            if (btnImage1 != null) btnImage1.color = new Color(1f, 1f, 1f, 1f);
        }

        if (buttonNro == "2")
        {
            touchingLeftBtn = false;
            if (coloredArrow2 != null) coloredArrow2.SetActive(false);
            if (grayArrow2 != null) grayArrow2.SetActive(true);
            if (btnImage2 != null) btnImage2.color = new Color(1f, 1f, 1f, 1f);
        }            


        timer.Stop();

        touchDragSize = touchInitY - Input.mousePosition.y;

        if (_as != null && PlayerPrefs.GetInt("sfxOn") == 1)
        {
            _as.volume = 0.25f;
            _as.clip = dragSound;
            _as.pitch = 1f;
            _as.Play();
        }

        // Downward pixels divided by seconds, then by 1000, which is roughly pixels per
        // millisecond. Example: 300 px in 250 ms gives 1200 / 1000 = 1.2, capped to 1. 150 px in
        // 500 ms gives 0.3. An upward drag, or one under 1 ms, gives 0.
        if (touchDragSize > 0 && timer.ElapsedMilliseconds > 0.001f)
        {            
            dragSpeed = Mathf.RoundToInt(touchDragSize) / (timer.ElapsedMilliseconds * 0.001f);
            dragSpeed /= 1000f;
        }
        else
        {
            dragSpeed = 0f;
        }

        dragSpeed = (float)System.Math.Round(dragSpeed, 4);
        if (dragSpeed > 1f) dragSpeed = 1f;

        // Every finished drag counts as one stroke. The stopwatch is reset afterwards so the next
        // drag is timed from zero.
        getTouches("run");
        timer.Reset();
    }

    public void pushBtn()
    {
        if (_pc != null)
        {
            // The invariant culture makes "1.0" parse the same on every device locale. Text that
            // is not a number makes float.Parse throw.
            _pc.aceleration(float.Parse(impulseTxt.text, System.Globalization.CultureInfo.InvariantCulture));
        }            
    }
}
