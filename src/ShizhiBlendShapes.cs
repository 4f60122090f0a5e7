/*
 * Ramps facial blend shape weights on this GameObject's SkinnedMeshRenderer while flags are set.
 * Update adds 2 per frame to each active flag's stored values until they pass their caps, writing
 * them to fixed indices. Eyes at index 2 is shared by init, run, happy and sad, so their steps add
 * up when combined.
 */
using UnityEngine;

public class shizhiBlendShapes : MonoBehaviour
{

    #region Variables

    /// <summary>
    /// Hidden from the Inspector, so these flags can only be set from code.
    /// </summary>
    [HideInInspector]
    public bool initFaceBS, runFaceBS, happyFaceBS, sadFaceBS, tiredFaceBS;

    private int blendShapeCount;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Mesh skinnedMesh;

    private float eyebrows, smile, eyes, sad, angry, cansado;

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
    /// Clears flags and weights but not the ramp fields, so reactivated flags pick up where they
    /// left off.
    /// </summary>
    public void cleanFaces()
    {
        initFaceBS = false;
        runFaceBS = false;
        happyFaceBS = false;
        sadFaceBS = false;
        tiredFaceBS = false;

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
            // Check-then-add stops eyes at 32 for init, happy and sad, and at 52 for run.
            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);

        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, eyebrows);

            if (angry <= 50)
                angry += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, angry);

            if (eyes <= 50)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
        }
        if (happyFaceBS)
        {
            if (smile <= 100)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, smile);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
        }
        if (sadFaceBS)
        {
            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, sad);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
        }
        if (tiredFaceBS)
        {
            // The tired face drives only index 5 with cansado, stopping at 102.
            if (cansado <= 100)
                cansado += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, cansado);
        }
    }
    #endregion
}
