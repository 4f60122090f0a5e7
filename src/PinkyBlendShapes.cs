/*
 * Drives facial blend shapes on this GameObject's SkinnedMeshRenderer from five flags. Update adds
 * 2 per frame to the stored value for each active flag until it passes its cap, then writes it to
 * a fixed index. Eyes at index 5 is shared by four flags, so whichever active flag has the highest
 * cap sets the final value.
 */
using UnityEngine;

public class pinkyBlendShapes : MonoBehaviour
{

    #region Variables

    /// <summary>
    /// Hidden from the Inspector, so the flags can only be set from code.
    /// </summary>
    [HideInInspector]
    public bool initFaceBS, runFaceBS, happyFaceBS, sadFaceBS, tiredFaceBS;

    private int blendShapeCount;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Mesh skinnedMesh;

    private float tired1, tired2, sad, smile, eyebrows, eyes;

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
    /// Zeroes flags and weights, but the ramp fields keep their values for the next activation.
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
            // Init, happy and sad stop eyes at 32, while run carries it on to 52.
            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, eyes);
        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, eyebrows);

            if (eyes <= 50)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, eyes);
        }
        if (happyFaceBS)
        {
            if (smile <= 100)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, smile);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, eyes);
        }
        if (sadFaceBS)
        {
            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, sad);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, eyes);
        }
        if (tiredFaceBS)
        {
            // The tired face raises tired2 at index 1 toward 102.
            if (tired2 <= 100)
                tired2 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, tired2);
        }
    }
    #endregion
}
