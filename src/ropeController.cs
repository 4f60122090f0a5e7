/*
 * Drives a rope: Start disables its Animator and registers with the Player-tagged object's
 * trainingController. initRopeAnim restarts the animation, and FixedUpdate passes ropeSpeed to it
 * and raycasts to set inFloor. Update keeps the root on ropePos.
 */
using UnityEngine;

public class ropeController : MonoBehaviour {

	public float ropeSpeed = 0.2f;
	public GameObject ropeGO;
	public Transform ropePos;
	[HideInInspector]public bool started;

	private GameObject _player;
	private Animator _anim;
	private float diffPosY;
	[HideInInspector] public bool inFloor;

	void Start () {
		if (ropeGO != null)
		{
			_anim = ropeGO.transform.GetComponent<Animator>();
		}
		if (_anim != null)
		{
			_anim.enabled = false;
		}
		_player = GameObject.FindGameObjectWithTag("Player");
		
		if (_player != null)
		{
			diffPosY = transform.position.y - _player.transform.position.y;
			_player.GetComponent<trainingController>().linkRopeScript(this, transform.root.gameObject);
		}
	}

	public void initRopeAnim() {
		if (_anim != null)
		{
			_anim.enabled = true;
			_anim.Play("ropeAnim", -1, 0f);
		}
		ropeSpeed = 0.2f;
		started = false;
		// started stays false for half a second, until Invoke calls releaseStart.
		Invoke ("releaseStart", 0.5f);
	}

	void releaseStart()
	{
		started = true;
	}

	public void increaseSpeed()
	{
		// Adds half of Time.deltaTime per call while below 0.5, so the last step can pass 0.5.
		if (ropeSpeed < 0.5f)
			ropeSpeed += Time.deltaTime/2;
	}

	public void stopRope()
	{
		if (_anim != null)
			_anim.enabled = false;
		started = false;
		transform.localRotation = Quaternion.Euler(new Vector3(-140f, transform.localRotation.y, transform.localRotation.z));
	}

	void FixedUpdate () {
		_anim.SetFloat("speed", ropeSpeed);

		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.right, out hit, 10f))
		{
			// Only a hit within 10 units whose name contains "floor" sets inFloor; a miss clears
			// it.
			if (hit.transform.name.Contains("floor"))
			{
				inFloor = true;
			}
			else
			{
				inFloor = false;
			}
		}
		else
		{
			inFloor = false;
		}
	}
	void Update()
	{
		if (ropePos != null)
			transform.root.position = ropePos.position;
	}

	void OnTriggerEnter(Collider coll)
	{
	}
}
