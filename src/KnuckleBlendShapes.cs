/*
 * Ramps facial blend shape weights on this GameObject's SkinnedMeshRenderer while public flags are
 * set, each with its own shape indices and caps. Update raises each stored float by 2 per frame
 * until it passes its cap, then writes it to a fixed index. The run and sad flags share eyes
 * (index 2) and eyebrows (index 6), so with both on the steps add up.
 */
using UnityEngine;

public class knuckleBlendShapes : MonoBehaviour
{

    #region Variables

    /// <summary>
    /// Hidden from the Inspector, so these flags can only be changed from code.
    /// </summary>
    [HideInInspector]
    public bool initFaceBS, runFaceBS, happyFaceBS, sadFaceBS, tiredFaceBS;

    private int blendShapeCount;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Mesh skinnedMesh;

    private float mouth, sad, eyes, cansado, angry, smile, eyebrows;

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
    /// Turns off every flag and zeroes every weight but keeps the float fields. A flag turned on
    /// again therefore writes its last value on the next frame and continues from there.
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
            // Check-then-add overshoots by one step, so eyes stops at 32 and smile at 62. The run
            // face later carries eyes on to 52.
            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);

            if (smile <= 60)
                smile += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, smile);
        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(6, eyebrows);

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
            skinnedMeshRenderer.SetBlendShapeWeight(5, smile);

            if (eyes <= 30)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);
        }
        if (sadFaceBS)
        {
            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, sad);

            if (eyes <= 100)
                eyes += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyes);

            if (eyebrows <= 100)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(6, eyebrows);
        }
        if (tiredFaceBS)
        {
            // The tired face touches only index 3, reaching 102 after about 51 frames.
            if (cansado <= 100)
                cansado += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, cansado);
        }
    }
    #endregion
}
