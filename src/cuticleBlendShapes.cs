/*
 * Ramps facial blend-shape weights on this object's SkinnedMeshRenderer according to five
 * expression flags. The intended order is cleanFaces, which clears the flags and zeroes every
 * weight, followed by raising one flag. Update then grows that expression's counters by blendSpeed
 * each frame and writes them to fixed indices.
 */
using UnityEngine;

public class cuticleBlendShapes : MonoBehaviour {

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
	/// Filled in Start; if cleanFaces runs before Start, the loop runs zero times and the weights
	/// are left untouched.
	/// </summary>
	int blendShapeCount;

	SkinnedMeshRenderer skinnedMeshRenderer;
	Mesh skinnedMesh;

	/// <summary>
	/// A per-frame step, so a 0-to-100 ramp takes about 51 frames whatever the frame time.
	/// </summary>
	float blendSpeed = 2f;

	private float smile = 0;
	private float eyebrows = 0;
	/// <summary>
	/// Shared by several expressions and never reset by cleanFaces, so switching faces resumes from
	/// its old value instead of from 0.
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
			// Because the test is <= 30 and the step is 2, eyes settles at 32, not 30.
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
			if(smile <= 100) {
				smile += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(0, smile);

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
			// Tired writes only index 5, so with only this flag raised the other weights keep the
			// zeros left by cleanFaces.
			if(cansado <= 100) {
				cansado += blendSpeed;
			}
			skinnedMeshRenderer.SetBlendShapeWeight(5, cansado);
		}
	}
}
