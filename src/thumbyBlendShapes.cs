/*
 * Drives facial blend shapes on this object's skinned mesh from public flags. Each frame, Update
 * raises the weights of every active expression by blendSpeed until they pass a cap. cleanFaces
 * turns every flag off and zeroes each shape on the renderer. Several flags can be on at once and
 * share weight fields.
 */
using UnityEngine;

public class thumbyBlendShapes : MonoBehaviour {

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

	private float soplo;
	private float llanto;
	private float cansado;
	private float sad;
	private float smile;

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
	/// Only the renderer weights are zeroed, while the private weight fields keep their values, so
	/// a face switched on again resumes from where it stopped.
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
			// The step is per frame, not per second: smile goes 0, 2, … 100, 102 and then stops
			// rising. With initFaceBS and happyFaceBS both on it gains 4 per frame.
			if(smile <= 100) { smile += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(4, smile);
		}
		if(runFaceBS) {
			if(sad <= 50) { sad += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(3, sad);
		}
		if(happyFaceBS) {
			if(smile <= 100) { smile += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(4, smile);
		}
		if(sadFaceBS) {
			if(llanto <= 100) { llanto += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(1, llanto);
			if(sad <= 100) { sad += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(3, sad);
		}
		if(tiredFaceBS) {
			// Loops: soplo rises by 4 up to 104, drops to 0 on the next frame and climbs again.
			if(soplo <= 100) { soplo += blendSpeed*2; } else { soplo = 0; }
			skinnedMeshRenderer.SetBlendShapeWeight(0, soplo);
			if(sad <= 100) { sad += blendSpeed; }
			skinnedMeshRenderer.SetBlendShapeWeight(3, sad);
		}
	}
}
