/*
 * Blends facial expressions on the attached skinned mesh. Flags select faces, Update adds
 * blendSpeed each frame to each selected face's weights until a cap, and cleanFaces disables the
 * flags and sets every shape weight to zero.
 */
using UnityEngine;

public class yubiBlendShapes : MonoBehaviour {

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

	private float happy;
	private float mouth;
	private float eyes;
	private float sad;
	private float eyebrows;

	private float blendSpeed = 2f;

	private bool blendOneFinished;

	void Awake () {
		skinnedMeshRenderer = GetComponent< SkinnedMeshRenderer >();
		skinnedMesh = GetComponent< SkinnedMeshRenderer >().sharedMesh;
	}
	
	void Start () {
		blendShapeCount = skinnedMesh.blendShapeCount;
	}

	/// <summary>
	/// The stored weight fields are left as they are, so a zeroed shape gets its old weight back on
	/// the next frame a face writes it.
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

	void Update () {
		if(initFaceBS) {
			// The check comes before the add, so eyes stops at 32, not 30, and the other caps
			// overshoot by 2 the same way.
			if(eyes <= 30) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}
		if(runFaceBS) {
			// eyebrows is capped at 70 here and in sadFaceBS but at 100 in tiredFaceBS. Since it
			// never decreases, a tired face followed by a run face keeps it at 102.
			if(eyebrows <= 70) { eyebrows += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(4, eyebrows);
			if(eyes <= 50) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}
		if(happyFaceBS) {
			if(happy <= 100) { happy += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(0, happy);
			if(eyes <= 30) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}
		if(sadFaceBS) {
			if(sad <= 100) { sad += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(3, sad);
			if(eyes <= 30) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
			if(eyebrows <= 70) { eyebrows += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(4, eyebrows);
		}
		if(tiredFaceBS) { 
			if(eyebrows <= 100) { eyebrows += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(4, eyebrows);
			if(eyes <= 80) { eyes += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
		}
	}
}
