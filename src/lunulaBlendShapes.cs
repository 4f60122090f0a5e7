/*
 * Animates facial blend shapes on this GameObject's SkinnedMeshRenderer from five flags. Update
 * adds 2 per frame to the stored value for each active flag until it passes its cap, then writes
 * it to a fixed index. The angry value at index 1 is raised by both the run and sad flags, and
 * eyes and eyebrows are also shared, so the highest active cap wins.
 */
using UnityEngine;

public class lunulaBlendShapes : MonoBehaviour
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

    private float cansado, angry, eyes, eyebrows, smile, sad;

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
    /// Zeroes flags and weights but leaves the ramp fields as they are, so a reactivated flag
    /// resumes from its last value.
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
            // Eyes stop at 32 and smile at 102, since each check allows one step past its cap.
            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);

            if (smile <= 100)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, smile);
        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyebrows);

            if (angry <= 50)
                angry += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, angry);

            if (eyes <= 50)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
        }
        if (happyFaceBS)
        {
            if (smile <= 100)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, smile);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
        }
        if (sadFaceBS)
        {
            // The sad flag pushes the angry value at index 1 toward 102, the same value the run
            // flag stops at 52.
            if (angry <= 100)
                angry += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, angry);

            if (eyes <= 50)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);

            if (eyebrows <= 100)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyebrows);
        }
        if (tiredFaceBS)
        {
            // The tired face ramps cansado at index 0 to 102 and touches no other shape.
            if (cansado <= 100)
                cansado += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, cansado);
        }
    }
    #endregion
}
