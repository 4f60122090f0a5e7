/*
 * A test rig for a running character. Start pushes the inspector values for speed step, speed
 * limit, tilt and auto-run into UI sliders and a toggle, and Update reads them back each frame.
 * Coroutines sample position and velocity every 0.5 s, and while auto-run is on they apply an
 * impulse every second. Update tilts the body, resizes the collider, logs whether speed is
 * holding, rising or falling, and feeds the animator.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class playerTest : MonoBehaviour {

    private Animator _anim;
    private Rigidbody _rb;

    private int touches;
    private float lastPosition;
    private float lastVelocity;

    private float direction;
    private float charHeight;
		
	[Header("[ Params ]")]
	[Range (0, 2)]
    [Space (2)]
    public float deltaSpeed = 0.5f;
	[Range (0, 15)]
    public float speedLimit = 8.0f;
	[Range (-45, 45)]
    public float inclination;
    [Header("[ Automatic Run ]")]
    [Space (2)]
    public bool autoRun;
    [Header("[ GUI ]")]
    [Space (2)]
    public Slider slideDelta;
    public Text deltaValue;
    public Slider slideLimit;
    public Text limitValue;
    public Slider slideInclin;
    public Text inclinValue;
    public Toggle toggleAuto;
	
	void Start () {
        if (this.slideDelta != null) this.slideDelta.value = this.deltaSpeed;
        if (this.deltaValue != null) this.deltaValue.text = this.deltaSpeed.ToString("0.0");
        if (this.slideLimit != null) this.slideLimit.value = this.speedLimit;
        if (this.limitValue != null) this.limitValue.text = this.speedLimit.ToString("##.#");
        if (this.slideInclin != null) this.slideInclin.value = this.inclination;
        if (this.inclinValue != null) this.inclinValue.text = this.inclination.ToString("##.#");
        if (this.toggleAuto != null) this.toggleAuto.isOn = this.autoRun;

        // The starting collider height is the base that each frame's tilt adjustment is added to.
        this.charHeight = this.transform.GetComponent<CapsuleCollider>().height;
        this._anim = GetComponent<Animator>();
        this._rb = GetComponent<Rigidbody>();

        StartCoroutine(touchDetect());
        StartCoroutine(autoMove());
        StartCoroutine(accelCheck());
    }
    
    IEnumerator touchDetect()
    {
        while (true)
        {
            this.touches = 0;
            // lastPosition is refreshed every half second, so the x difference taken in Update
            // covers at most that span.
            this.lastPosition = this.transform.position.x;
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator autoMove()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            if (this.autoRun)
            {
                // Friction is zeroed while auto-running so the impulses are not bled away by
                // contact.
                this.transform.GetComponent<CapsuleCollider>().material.dynamicFriction = 0;
                // A unit impulse pushes along +x below the limit and along -x at or above it, so
                // speed hovers around speedLimit. With a limit of 8, a speed of 8.3 gets pushed
                // back left.
                if(this._rb.velocity.magnitude < this.speedLimit)
                {
                    this._rb.AddForce(Vector3.right, ForceMode.Impulse);
                }
                else
                {
                    this._rb.AddForce(Vector3.left, ForceMode.Impulse);
                }
            }
        }
    }

    IEnumerator accelCheck()
    {
        while (true)
        {
            // This is the reference for Update's comparison. A change under 1 unit from this
            // half-second-old sample counts as holding speed.
            this.lastVelocity = this._rb.velocity.magnitude;
            yield return new WaitForSeconds(0.5f);
        }
    }

    void Update () {
        if (this.slideDelta != null) this.deltaSpeed = this.slideDelta.value;
        if (this.deltaValue) this.deltaValue.text = this.deltaSpeed.ToString("0.0");
        if (this.slideLimit != null) this.speedLimit = this.slideLimit.value;
        if (this.limitValue != null) this.limitValue.text = this.speedLimit.ToString("##.#");
        if (this.slideInclin != null) this.inclination = this.slideInclin.value;
        if (this.inclinValue != null) this.inclinValue.text = this.inclination.ToString("##.#");
        if (this.toggleAuto != null) this.autoRun = this.toggleAuto.isOn;

        // Yaw is fixed at 90 and only pitch follows the slider. The quaternion x component is
        // 0.707·sin(pitch/2), so a pitch of 45 adds about 0.27 × 2.5 ≈ 0.68 to the collider
        // height, and -45 takes the same amount off.
        this.transform.rotation = Quaternion.Euler(new Vector3(this.inclination, 90, 0));
        //ahead it's just a dirty way to create the illusion that player is jumping...
        this.transform.GetComponent<CapsuleCollider>().height = this.charHeight + (this.transform.rotation.x * 2.5f);

        //just a lil' test
        if (Mathf.Abs(this._rb.velocity.magnitude - this.lastVelocity) < 1) print("MANTIENE");
        else if (this._rb.velocity.magnitude - this.lastVelocity > 0) print("ACCELL");
        else print("DESACCELL");

        // While auto-running, the position delta and the animator speed are not updated.
        if (this.autoRun) return;

        this.direction = this.transform.position.x - this.lastPosition;
        // The animator speed is the speed divided by 5 and scaled by deltaSpeed. For example, 8 /
        // 5 × 0.5 gives 0.8.
        if (this._rb != null) this._anim.SetFloat("speed", this._rb.velocity.magnitude/5 * this.deltaSpeed);
           
	}
}
