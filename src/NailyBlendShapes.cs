/*
 * Sets facial blend shape weights on this GameObject's SkinnedMeshRenderer from five public flags.
 * It raises stored floats by 2 each frame toward per-flag caps and writes them to fixed indices.
 * Several flags share eyes (index 0), smile (1) and eyebrows (4). When more than one is on, their
 * steps add up and the last block in Update sets that frame's weight.
 */
using UnityEngine;

public class nailyBlendShapes : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Public and not hidden, so these flags can be toggled in the Inspector as well as from code.
    /// </summary>
    public bool initFaceBS, runFaceBS, happyFaceBS, sadFaceBS, tiredFaceBS;

    private int blendShapeCount;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Mesh skinnedMesh;

    private float eyes, smile, cansado, angry, eyebrows, sad;

    private bool blendOneFinished;
    private float blendSpeed = 2;

    #endregion

    #region BuiltIn Methods

    void Awake()
    {
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        skinnedMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
    }

    /// <summary>
    /// Clears flags and weights only. The ramp fields keep their values, so turning a flag on again
    /// resumes the ramp rather than restarting it.
    /// </summary>
    public void cleanFaces()
    {
        initFaceBS = false;
        runFaceBS = false;
        happyFaceBS = false;
        sadFaceBS = false;
        tiredFaceBS = false;

        // blendShapeCount stays 0 until Start runs, so a call before then leaves the weights
        // unchanged.
        for (int i = 0; i < blendShapeCount; i++)
        {
            skinnedMeshRenderer.SetBlendShapeWeight(i, 0.0f);
        }
    }

    // Use this for initialization
    void Start()
    {
        blendShapeCount = skinnedMesh.blendShapeCount;
    }


    // Update is called once per frame
    void Update()
    {
        if (initFaceBS)
        {
            // With <= and a step of 2, eyes settles at 32 and smile at 62, one step past each cap.
            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, eyes);

            if (smile <= 60)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, smile);
        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, eyebrows);

            if (angry <= 50)
                angry += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, angry);

            if (eyes <= 50)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, eyes);
        }
        if (happyFaceBS)
        {
            if (smile <= 100)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, smile);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, eyes);
        }
        if (sadFaceBS)
        {
            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, sad);

            if (eyebrows <= 100)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, eyebrows);
        }
        if (tiredFaceBS)
        {
            // The tired face raises cansado to 102 and also moves eyes toward 32, the same value
            // used by init and happy.
            if (cansado <= 100)
                cansado += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, cansado);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, eyes);
        }
    }
    #endregion
}
