/*
 * Animates one character's face by ramping blend-shape weights on the SkinnedMeshRenderer attached
 * to this object. Another component drives it through five public flags, calling cleanFaces before
 * raising one. Each frame, Update raises the counters of every active expression by blendSpeed
 * until they pass their cap, then writes them to fixed blend-shape indices.
 */
using UnityEngine;

public class dedinhoBlendShapes : MonoBehaviour {
	[HideInInspector]
	public bool initFaceBS = false;
	[HideInInspector]
	public bool runFaceBS = false;
	[HideInInspector]
	public bool happyFaceBS = false;
	[HideInInspector]
	public bool sadFaceBS = false;
	[HideInInspector]
	public bool tiredFaceBS = false;

	/// <summary>
	/// Cached in Start and 0 before then, so a cleanFaces call made earlier zeroes nothing.
	/// </summary>
	int blendShapeCount;

	SkinnedMeshRenderer skinnedMeshRenderer;
	Mesh skinnedMesh;

	/// <summary>
	/// Added once per frame and not scaled by time, so how fast a ramp runs depends on the frame
	/// rate.
	/// </summary>
	float blendSpeed = 2f;

	private float happy = 0;
	private float eyebrows = 0;
	/// <summary>
	/// eyes is shared by the init, run, happy and sad expressions, and cleanFaces never resets it.
	/// After run has pushed it to 52, happy's cap of 30 stops any increase, but index 2 is still
	/// written as 52.
	/// </summary>
	private float eyes = 0;
	private float sad = 0;
	private float angry = 0;
	private float cansado = 0;

	private bool blendOneFinished = false;

	void Awake() {
		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		skinnedMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
	}

	// Use this for initialization
	void Start () {
		blendShapeCount = skinnedMesh.blendShapeCount;
	}

	public void cleanFaces() {
		initFaceBS = false;
		runFaceBS = false;
		happyFaceBS = false;
		sadFaceBS = false;
		tiredFaceBS = false;

		for(int a = 0; a < blendShapeCount; a++) {
			skinnedMeshRenderer.SetBlendShapeWeight(a, 0);
		}

	}
	
	
	/// Update is called once per frame
	void Update () {
		if(initFaceBS) {
			// The cap is tested before adding, so the counter overshoots: 0, 2, …, 30, then 32,
			// where it stays.
			if(eyes <= 30) {
				eyes += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}

		if(runFaceBS) {
			if(eyebrows <= 70) {
				eyebrows += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(1, eyebrows);

			if(angry <= 50) {
				angry += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(4, angry);

			if(eyes <= 50) {
				eyes += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}

		if(happyFaceBS) {
			if(happy <= 100) {
				happy += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(0, happy);

			if(eyes <= 30) {
				eyes += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}

		if(sadFaceBS) {
			if(sad <= 100) {
				sad += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(3, sad);

			if(eyes <= 30) {
				eyes += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}

		if(tiredFaceBS) {
			// Tired drives only index 5; when it is the sole raised flag, the other weights keep
			// the zeros that cleanFaces wrote.
			if(cansado <= 100) {
				cansado += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(5, cansado);
		}
	}
}
