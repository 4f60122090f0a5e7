/*
 * Drives facial blend shapes on the SkinnedMeshRenderer of the same GameObject, chosen by a set of
 * public boolean flags. Each frame Update checks every flag and, for each one that is true, raises
 * related float fields by a fixed step until they pass a cap, then writes them as weights to fixed
 * shape indices. The float fields are shared between flags, so when several flags are on their
 * steps add up and later blocks overwrite indices written earlier in the same frame. cleanFaces
 * turns all flags off and zeroes weights and fields.
 */
using System.Collections;
using UnityEngine;

public class digitBlendShapes : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Expression flags read by Update. Any number can be true at once, and only cleanFaces clears
    /// them here.
    /// </summary>
    public bool initFaceBS, runFaceBS, happyFaceBS, sadFaceBS, tiredFaceBS, idleFaceBS, jumpFaceBS, failFaceBS, fatigueFaceBS;

    /// <summary>
    /// Filled in Start from the mesh. It is 0 before then, so a cleanFaces call made earlier zeroes
    /// no weights.
    /// </summary>
    private int blendShapeCount;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Mesh skinnedMesh;

    /// <summary>
    /// Current weight of each ramp, kept between frames so a flag keeps raising it from its last
    /// value.
    /// </summary>
    private float mouth, eyebrows, happy, tongue, angry, smile, sad, eyes01, eyes02;

    private bool blendOneFinished;
    /// <summary>
    /// Step added on each Update call. It is not scaled by frame time, so a 0 to 100 ramp takes
    /// about 51 frames at any frame rate.
    /// </summary>
    private float blendSpeed = 2;

    #endregion

    #region BuiltIn Methods

    void Awake()
    {
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        skinnedMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
    }

    // Use this for initialization
    void Start()
    {
        blendShapeCount = skinnedMesh.blendShapeCount;
    }

    #endregion

    #region User Defined Methods

    public void cleanFaces()
    {
        initFaceBS = false;
        runFaceBS = false;
        happyFaceBS = false;
        tiredFaceBS = false;
        idleFaceBS = false;
        sadFaceBS = false;
        jumpFaceBS = false;
        failFaceBS = false;
        fatigueFaceBS = false;

        for (int i = 0; i < blendShapeCount; i++)
        {
            skinnedMeshRenderer.SetBlendShapeWeight(i, 0.0f);
        }
        // Resets the stored ramps so the next flag starts from zero rather than writing its old
        // weight again.
        mouth = eyebrows = happy = tongue = angry = smile = sad = eyes01 = eyes02 = 0;
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Every 3 seconds, zeroes both eye values so any active flag ramps the eyes again from zero.
    /// It loops forever and runs only if a caller passes it to StartCoroutine.
    /// </summary>
    public IEnumerator closeEyes()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);
            eyes01 = eyes02 = 0;
        }
    }

    #endregion

    #region Update

    // Update is called once per frame
    void Update()
    {
        if (initFaceBS)
        {
            // The check comes before the add, so the value overshoots the cap by one step. eyes01
            // goes 0, 2, ... 50, 52 and stops, and mouth stops at 102.
            if (eyes01 <= 50)
                eyes01 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes02 <= 50)
                eyes02 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(8, eyes02);

            if (mouth <= 100)
                mouth += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouth);
        }
        if (runFaceBS)
        {
            if (eyebrows <= 70)
                eyebrows += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(1, eyebrows);

            if (angry <= 50)
                angry += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(4, angry);

            // Eyes step by 3 with a strict check: 0, 3, ... 99, 102. Once eyes01 passes 80, after
            // 27 frames, shape 8 jumps straight to 100 instead of ramping.
            if (eyes01 < 100)
                eyes01 += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes01 > 80)
                skinnedMeshRenderer.SetBlendShapeWeight(8, 100);
        }
        if (happyFaceBS)
        {
            if (happy <= 100)
                happy += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(5, happy);

            if (eyes01 <= 100)
                eyes01 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes02 <= 100)
                eyes02 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(8, eyes02);
        }
        if (sadFaceBS)
        {
            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(6, sad);

            if (eyes01 <= 100)
                eyes01 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes02 <= 100)
                eyes02 += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(8, eyes02);
        }
        if (tiredFaceBS)
        {
            if (tongue <= 100)
                tongue += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(3, tongue);

            if (sad <= 100)
                sad += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(6, sad);

            if (eyes01 < 100)
                eyes01 += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes01 > 80)
                skinnedMeshRenderer.SetBlendShapeWeight(8, 100);
        }
        if (idleFaceBS)
        {
            if (mouth <= 10)
                mouth += blendSpeed;
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouth);
            
            if (eyes01 < 100)
                eyes01 += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes01 > 80)
                skinnedMeshRenderer.SetBlendShapeWeight(8, 100);
        }
        if (jumpFaceBS)
        {
            // The jump face steps by 4 per frame, so mouth stops at 64 and eyebrows at 52.
            if (mouth <= 60)
                mouth += blendSpeed * 2;
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouth);

            if (eyebrows <= 50)
                eyebrows += blendSpeed * 2;
            skinnedMeshRenderer.SetBlendShapeWeight(1, eyebrows);

            if (eyes01 < 100)
                eyes01 += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes01 > 80)
                skinnedMeshRenderer.SetBlendShapeWeight(8, 100);
        }
        if (failFaceBS)
        {
            if (mouth <= 60)
                mouth += blendSpeed * 2;
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouth);

            if (eyebrows <= 100)
                eyebrows += blendSpeed * 2;
            skinnedMeshRenderer.SetBlendShapeWeight(1, eyebrows);
        }
        if(fatigueFaceBS)
        {
            // Tongue and mouth also step by 4. Tongue stops at 24 and mouth at 72.
            if (tongue <= 20)
                tongue += blendSpeed * 2;
            skinnedMeshRenderer.SetBlendShapeWeight(3, tongue);

            if (mouth <= 70)
                mouth += blendSpeed * 2;
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouth);

            if (eyes01 < 100)
                eyes01 += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyes01);

            if (eyes01 > 80)
                skinnedMeshRenderer.SetBlendShapeWeight(8, 100);
        }
    }
    #endregion
}
