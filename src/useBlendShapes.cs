/*
 * Each FixedUpdate raises blend shape 0 on the attached SkinnedMeshRenderer by blendSpeed up to
 * 100, then shape 1 up to 50. The moverCara coroutine resets both values on a one-second cycle.
 */
using UnityEngine;
using System.Collections;

public class useBlendShapes : MonoBehaviour {

	[HideInInspector]public bool startAnimBS;

	private int blendShapeCount;
	private SkinnedMeshRenderer skinnedMeshRenderer;
	private Mesh skinnedMesh;
	private float happy, mouth, eyes, sad, eyebrows;
	private bool blendOneFinished;
	private float blendSpeed = 10f;

	void Awake () {
		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		skinnedMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
	}

	void Start (){
		blendShapeCount = skinnedMesh.blendShapeCount;
	}

	IEnumerator moverCara() {
		while (true) {
			yield return new WaitForSeconds (1);
			happy = 100;
			eyebrows = 50;
			yield return new WaitForSeconds (1);
			happy = 0;
			eyebrows = 0;
		}
	}

	void FixedUpdate (){
		// With blendSpeed 10, happy writes 0, 10, … 100 over eleven steps, then reaches 110 and
		// latches blendOneFinished, which is never reset.
		if (happy <= 100)
		{
			skinnedMeshRenderer.SetBlendShapeWeight (0, happy);
			happy+=blendSpeed;
		}
		else
		{
			blendOneFinished = true;
		}
		if (blendOneFinished && eyebrows <= 50)
		{
			skinnedMeshRenderer.SetBlendShapeWeight (1, eyebrows);
			eyebrows+=blendSpeed;
		}
	}
}
