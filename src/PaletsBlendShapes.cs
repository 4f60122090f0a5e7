/*
 * Animates facial blend shapes on this GameObject's SkinnedMeshRenderer from five flags. Each
 * frame Update adds 2 to the stored weights of every active flag until they pass their caps, then
 * writes them to fixed indices. Eyes at index 3 is shared by four flags, so the effective cap is
 * the highest among those that are on.
 */
using UnityEngine;

public class paletsBlendShapes : MonoBehaviour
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

    private float mouth, eyebrows, sad, eyes, angry, smile, cansado;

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
    /// Zeroes flags and weights but not the ramp fields, so a flag turned on again continues from
    /// its old value.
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
            // Both ramps overshoot by one step: eyes and smile each stop at 32.
            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyes);

            if (smile <= 30)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, smile);
        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, eyebrows);

            if (angry <= 50)
                angry += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, angry);

            // If happy or init had left eyes at 32, run carries it on to 52 because the fields are
            // shared.
            if (eyes <= 50)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyes);
        }
        if (happyFaceBS)
        {
            if (smile <= 100)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, smile);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyes);
        }
        if (sadFaceBS)
        {
            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, sad);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyes);
        }
        if (tiredFaceBS)
        {
            // Tired ramps only index 6, stopping at 102.
            if (cansado <= 100)
                cansado += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(6, cansado);
        }
    }
    #endregion
}
