/*
 * Plays a repeating face on a character model, choosing shape indices by matching its parent
 * object's name. Awake caches the renderer and mesh, and OnEnable starts three endless coroutines
 * that zero the eye, mouth and eyebrow values every few seconds. Each frame Update ramps those
 * values back up and writes them, along with some fixed weights, to indices chosen per character.
 * The blocks test the lower-case parent name with Contains, so a name holding more than one key
 * runs every matching block in order.
 */
using System.Collections;
using UnityEngine;

public class storeBlendShapes : MonoBehaviour {

    #region Variables

    private int blendShapeCount;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Mesh skinnedMesh;

    /// <summary>
    /// Ramp values shared by every character block. The coroutines reset them and Update raises
    /// them.
    /// </summary>
    private float eyesOpening;
    private float mouthOpening;
    private float eyeBrowsOpening;

    private float blendSpeed = 2;

    private string charName = string.Empty;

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
        // Needs a parent transform. The name is lower-cased once so it can be compared with the
        // lower-case keys in Update.
        charName = transform.parent.name.ToLower();
        blendShapeCount = skinnedMesh.blendShapeCount;

        // Starts from a neutral face by zeroing every weight once.
        for (int i = 0; i < blendShapeCount; i++)
        {
            skinnedMeshRenderer.SetBlendShapeWeight(i, 0.0f);
        }

    }

    /// <summary>
    /// OnEnable runs before Start, so the coroutines begin before the weights are cleared. Each
    /// enable starts another set of them.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(closeEyes());
        StartCoroutine(closeMouth());
        StartCoroutine(closeEyeBrows());
    }

    #endregion

    #region Coroutines

    IEnumerator closeEyes()
    {
        while (true)
        {
            // Every 3 seconds, eyesOpening drops to 0 so the eye ramp in Update starts over.
            yield return new WaitForSeconds(3);
            eyesOpening = 0;
        }
    }

    IEnumerator closeMouth()
    {
        while (true)
        {
            // Mouth and eyebrows reset on a slower 5-second cycle.
            yield return new WaitForSeconds(5);
            mouthOpening = 0;
        }
    }

    IEnumerator closeEyeBrows()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);
            eyeBrowsOpening = 0;
        }
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        if (charName.Contains("digit"))
        {
            // Steps of 3 with a strict check reach 102. Shape 8 jumps to 100 once the value passes
            // 80, and nothing here lowers it after eyesOpening resets.
            if (eyesOpening < 100)
                eyesOpening += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(7, eyesOpening);

            if (eyesOpening > 80)
                skinnedMeshRenderer.SetBlendShapeWeight(8, 100);

            skinnedMeshRenderer.SetBlendShapeWeight(2, 15);

            if (mouthOpening < 100)
                mouthOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(5, mouthOpening);
        }
        if (charName.Contains("naily"))
        {
            if (eyesOpening < 90)
                eyesOpening += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(0, eyesOpening);

            // Index 1 is zeroed and then overwritten below in the same frame, so only the
            // mouthOpening value takes effect. mouthOpening steps by 1 and stops at 80.
            skinnedMeshRenderer.SetBlendShapeWeight(1, 0);

            if (mouthOpening < 80)
                mouthOpening++;
            skinnedMeshRenderer.SetBlendShapeWeight(1, mouthOpening);

        }
        if (charName.Contains("knuckle"))
        {
            // Eyes step by 2 under a strict cap of 35, so the value stops at 36.
            if (eyesOpening < 35)
                eyesOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyesOpening);

            skinnedMeshRenderer.SetBlendShapeWeight(0, 50);

            // Indices 4 and 6 are zeroed and then overwritten by the mouth and eyebrow ramps.
            // Mouth steps by 5 and eyebrows by 1, and both stop at exactly 100.
            skinnedMeshRenderer.SetBlendShapeWeight(5, 0);

            skinnedMeshRenderer.SetBlendShapeWeight(4, 0);

            if (mouthOpening < 100)
                mouthOpening += 5;
            skinnedMeshRenderer.SetBlendShapeWeight(4, mouthOpening);

            skinnedMeshRenderer.SetBlendShapeWeight(6, 0);

            if (eyeBrowsOpening < 100)
                eyeBrowsOpening++;
            skinnedMeshRenderer.SetBlendShapeWeight(6, eyeBrowsOpening);

        }
        if (charName.Contains("dedinho"))
        {
            // Index 0 is held at 100 while eyes ramp by 2 to 40.
            skinnedMeshRenderer.SetBlendShapeWeight(0, 100);

            if (eyesOpening < 40)
                eyesOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyesOpening);

        }
        if (charName.Contains("cuticle"))
        {
            skinnedMeshRenderer.SetBlendShapeWeight(0, 100);

            // Eyes stop at 26, one step past the cap of 25.
            if (eyesOpening < 25)
                eyesOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyesOpening);

        }
        if (charName.Contains("shizhi"))
        {
            skinnedMeshRenderer.SetBlendShapeWeight(0, 50);
            skinnedMeshRenderer.SetBlendShapeWeight(1, 70);

            // Eyes step by 2 from 0 and stop at exactly 70, with indices 0 and 1 held fixed.
            if (eyesOpening < 70)
                eyesOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyesOpening);

        }
        if (charName.Contains("lunula"))
        {
            if (eyesOpening < 35)
                eyesOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(2, eyesOpening);

            skinnedMeshRenderer.SetBlendShapeWeight(4, 75);

        }
        if (charName.Contains("palets"))
        {
            skinnedMeshRenderer.SetBlendShapeWeight(0, 50);
            skinnedMeshRenderer.SetBlendShapeWeight(1, 50);

            // Eyes reach exactly 50 at index 3, while indices 0, 1 and 5 stay fixed at 50.
            if (eyesOpening < 50)
                eyesOpening += 2;
            skinnedMeshRenderer.SetBlendShapeWeight(3, eyesOpening);

            skinnedMeshRenderer.SetBlendShapeWeight(5, 50);

        }
        if (charName.Contains("pinky"))
        {
            // Steps of 3 under a cap of 60 stop the eyes at exactly 60.
            if (eyesOpening < 60)
                eyesOpening += 3;
            skinnedMeshRenderer.SetBlendShapeWeight(5, eyesOpening);

            skinnedMeshRenderer.SetBlendShapeWeight(3, 10);

        }

    }

}
