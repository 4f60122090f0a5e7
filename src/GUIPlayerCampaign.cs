/*
 * Turns the player's taps in campaign races into movement calls on the linked
 * PlayerControllerCampaign and drives the speed slider, stamina panel and jump button. Start hides
 * the controls and starts a loop that clears the touching flag every 1.5 s; Update slows the
 * player each frame while that flag is false during play. In event3 and event5 scenes a second
 * loop records taps per half second into a four-slot buffer, and FixedUpdate moves the slider
 * toward the buffer's average or starts braking when the buffer holds only zeros. linkGUI must be
 * called before any tap, because getTouches uses the controller without a null check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Diagnostics;

public class GUIPlayerCampaign : MonoBehaviour
{

    private PlayerControllerCampaign _pc;
    private GameManagerCampaign _gm;

    /// <summary>
    /// Set only in event3 and event5 scenes; it gates the slider and auto-braking logic in
    /// FixedUpdate.
    /// </summary>
    private bool moveImpulseArrow;
    /// <summary>
    /// Taps counted in each of the last four half-second windows, filled by touchInterval through
    /// bufferID.
    /// </summary>
    private int[] touchesBuffer = new int[4];
    private float bufferingDelay = 2f;
    private float bufferingTime;

    private float touchAverage;
    private bool bufferEmpty;
    private int bufferID;
    private bool bufferUsed;

    public RectTransform touchGUI;
    public RectTransform stamineGUI;
    public Text textSpeed;
    public Slider speedSlider;
    public Button btnJump;
    [HideInInspector]
    public int touches;
    [HideInInspector]
    public int touchesOld;
    [HideInInspector]
    public int touchesTotal;
    [HideInInspector]
    public bool touching;
    private bool started;
    public GameObject kidPanel;
    [HideInInspector]
    public bool kidMode;
    private bool firstTouch = true;
    private Stopwatch touchTimer;

    private void Start()
    {
        GameObject gm_object = GameObject.Find("GameManager");
        if (gm_object != null) _gm = gm_object.GetComponent<GameManagerCampaign>();

        if (touchGUI != null)
            touchGUI.gameObject.SetActive(false);

        if (btnJump != null)
            btnJump.gameObject.SetActive(false);

        if (stamineGUI != null)
            stamineGUI.gameObject.SetActive(false);

        if (kidPanel != null)
            kidPanel.gameObject.SetActive(false);

        if (SceneManager.GetActiveScene().name.ToLower().Contains("event3") || SceneManager.GetActiveScene().name.ToLower().Contains("event5"))
        {
            StartCoroutine("touchInterval", "ti");
            moveImpulseArrow = true;
        }

        touchTimer = new Stopwatch();

        StartCoroutine("touchingCheck", "tc");
    }

    public void linkGUI(PlayerControllerCampaign pcc_script)
    {
        _pc = pcc_script;
    }

    /// <summary>
    /// Stopping by name only ends coroutines that were started by name, which is why both loops are
    /// started with strings. This restarts touchInterval even in scenes where Start did not run it.
    /// </summary>
    public void resumeCoroutine()
    {
        StopCoroutine("touchInterval");
        StartCoroutine("touchInterval", "ti");

        StopCoroutine("touchingCheck");
        StartCoroutine("touchingCheck", "tc");
    }

    /// <summary>
    /// A tap sets touching back to true, so the player decelerates only if no tap arrives within a
    /// 1.5 s window.
    /// </summary>
    IEnumerator touchingCheck()
    {
        while (true)
        {
            touching = false;
            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Counts taps in half-second windows: touches is zeroed, getTouches adds to it for 0.5 s, and
    /// the total goes into the next free slot. After four windows bufferID equals 4, so FixedUpdate
    /// pauses until more than 2 s have passed and bufferID returns to 0.
    /// </summary>
    IEnumerator touchInterval()
    {
        while (true)
        {
            touches = 0;
            yield return new WaitForSeconds(0.5f);

            if (bufferID < touchesBuffer.Length)
            {
                touchesBuffer[bufferID] = touches;
                bufferID++;
            }

            if (Time.time - bufferingTime > bufferingDelay)
            {
                bufferingTime = Time.time;
                bufferID = 0;
            }
        }
    }

    public void hideControls()
    {
        if (touchGUI != null)
            touchGUI.gameObject.SetActive(false);

        if (btnJump != null)
            btnJump.gameObject.SetActive(false);

        if (stamineGUI != null)
            stamineGUI.gameObject.SetActive(false);
    }

    public void showControls()
    {
        if (SceneManager.GetActiveScene().name.ToLower().Contains("event3") && stamineGUI != null)
            stamineGUI.gameObject.SetActive(true);

        if (SceneManager.GetActiveScene().name.ToLower().Contains("event5") && stamineGUI != null)
        {
            // Anchors the stamina panel at the top centre, 40 units down, in event5 only.
            stamineGUI.anchorMin = new Vector2(0.5f, 1f);
            stamineGUI.anchorMax = new Vector2(0.5f, 1f);
            stamineGUI.anchoredPosition = new Vector2(0, -40);
            stamineGUI.gameObject.SetActive(true);
        }

        if (touchGUI != null)
            touchGUI.gameObject.SetActive(true);

        // Unlike the lower-case checks above, these name checks are case-sensitive.
        if (SceneManager.GetActiveScene().name.Contains("110") || SceneManager.GetActiveScene().name.Contains("Event2") || SceneManager.GetActiveScene().name.Contains("Event5") || SceneManager.GetActiveScene().name.Contains("High") || SceneManager.GetActiveScene().name.Contains("Long"))
        {
            if (btnJump != null)
                btnJump.gameObject.SetActive(true);
        }
    }

    private void FixedUpdate()
    {

        if (moveImpulseArrow)
        {
            // Runs only while bufferID is below 4, so nothing changes in the gap between a full
            // buffer and its reset.
            if (touchesBuffer.Length > 0 && bufferID < touchesBuffer.Length)
            {
                bufferEmpty = true;
                touchAverage = 0;

                for (int b = 0; b < touchesBuffer.Length; b++)
                {
                    if (touchesBuffer[b] != 0) bufferEmpty = false;

                    //Calcular el promedio de touches
                    touchAverage += touchesBuffer[b];
                }
                // Divides by a fixed 4 rather than by the number of filled slots, so older counts
                // still in the buffer are included. Example: {2, 3, 0, 3} gives 8 / 4 = 2.
                touchAverage /= 4;

                if (bufferEmpty)
                {
                    if (speedSlider.value > 0)
                    {
                        // With no taps the slider falls 10 units per second, compared with 1 unit
                        // per second when it tracks the average.
                        speedSlider.value -= Time.fixedDeltaTime * 10f;
                    }

                    //Auto frenado del personaje
                    if (_pc.speed > 0.1f)
                    {
                        // lockTime is updated before the braking coroutine starts, so at most one
                        // braking request is made per lockDelay.
                        if (Time.time - _pc.lockTime > _pc.lockDelay)
                        {
                            _pc.lockTime = Time.time;

                            if (!_pc.lockSpeed)
                            {
                                StartCoroutine(_pc.brakingCharacter());
                            }
                        }
                    }
                }
                else
                {
                    if (touchAverage > speedSlider.value)
                        speedSlider.value += Time.fixedDeltaTime * 1f;
                    else if (touchAverage < speedSlider.value)
                        speedSlider.value -= Time.fixedDeltaTime * 1f;
                }
            }
        }
    }

    private void Update()
    {
        if (_pc == null) return;

        if (!touching)
        {
            if (PlayerPrefs.GetString("gameState") == "start")
            {
                _pc.desaceleration();
            }
        }
    }

    /// <summary>
    /// "run" is one tap. "jump" forwards to the controller's jump animation.
    /// </summary>
    public void getTouches(string action)
    {
        switch (action)
        {
            case "run":
                // A tap while gameState is still "init" is recorded as a fault and ignored.
                if (PlayerPrefs.GetString("gameState") == "init")
                {
                    Ixrario.PlayerPrefs.SetBool("fault", true);
                    return;
                }
                else
                {
                    if (!started)
                    {
                        _pc.startAnim();
                        started = true;
                    }
                }

                // Only the first three taps go through this block. The first tap starts the
                // stopwatch and the second stops it; the third reads the same stopped time.
                // Example: a 1.2 s gap between the first two taps sets kidMode, while a 0.4 s gap
                // leaves it false.
                if (touchesTotal <= 2)
                {
                    if(firstTouch)
                    {
                        firstTouch = false;
                        touchTimer.Start();
                    }
                    else
                    {
                        touchTimer.Stop();

                        float s = touchTimer.ElapsedMilliseconds * 0.001f;

                        if(s >= 1f)
                        {
                            kidMode = true;
                        }

                        print("kid: "+kidMode+" _ touchTimer: "+s);
                    }
                }

                // touches feeds the half-second buffer, touchesOld and touchesTotal only grow, and
                // touching keeps Update from decelerating.
                touches++;
                touching = true;
                touchesOld++;
                touchesTotal++;

                _pc.aceleration();

            break;
            case "jump":
                _pc.jumpAnim();
            break;            
        }
    }

}
