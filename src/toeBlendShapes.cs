/*
 * Animates face blend shapes on the same object's skinned mesh from five public flags. Update
 * eases each active expression's weights up by blendSpeed per frame, and cleanFaces clears the
 * flags and zeroes the renderer.
 */
using UnityEngine;

public class toeBlendShapes : MonoBehaviour {

	[HideInInspector]
	public bool initFaceBS;
	[HideInInspector]
	public bool runFaceBS;
	[HideInInspector]
	public bool happyFaceBS;
	[HideInInspector]
	public bool sadFaceBS;
	[HideInInspector]
	public bool tiredFaceBS;

	private int blendShapeCount;

	private SkinnedMeshRenderer skinnedMeshRenderer;
	private Mesh skinnedMesh;

	private float eyebrows;
	private float eyes;
	private float angry;
	private float smile;

	private float blendSpeed = 2f;

	private bool blendOneFinished;

	void Awake () {
		skinnedMeshRenderer = GetComponent< SkinnedMeshRenderer >();
		skinnedMesh = GetComponent< SkinnedMeshRenderer >().sharedMesh;
	}
	
	void Start () {
		// cleanFaces loops over this count, so calling it before Start zeroes nothing.
		blendShapeCount = skinnedMesh.blendShapeCount;

	}

	/// <summary>
	/// The private weight fields are not reset, so the next frame a face runs, it writes its old
	/// stored weight back.
	/// </summary>
	public void cleanFaces() {
		initFaceBS = false;
		runFaceBS = false;
		happyFaceBS = false;
		sadFaceBS = false;
		tiredFaceBS = false;
		for(int i = 0; i < blendShapeCount; i++) {
			skinnedMeshRenderer.SetBlendShapeWeight(i, 0);
		}
	}

	/// <summary>
	/// The eyes weight is shared by every face with different caps (30, 50 or 80) and never
	/// decreases. After tiredFaceBS lifts it to 82, a later happyFaceBS leaves it at 82, not 30.
	/// </summary>
	void Update () {
		if(initFaceBS) {
			if(eyes <= 30) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(1, eyes);
		}
		if(runFaceBS) {
			if(eyes <= 50) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(1, eyes);
		}
		if(happyFaceBS) {
			if(smile <= 100) { smile += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(3, smile);
			if(eyes <= 30) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(1, eyes);
		}
		if(sadFaceBS) {
			if(eyebrows <= 100) { eyebrows += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(0, eyebrows);
			if(eyes <= 30) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(1, eyes);
			// angry is also shared: sadFaceBS takes it to 102, while tiredFaceBS stops adding once
			// it passes 30.
			if(angry <= 100) { angry += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, angry);
		}
		if(tiredFaceBS) {
			if(eyes <= 80) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(1, eyes);
			if(angry <= 30) { angry += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, angry);
		}
	}
}
