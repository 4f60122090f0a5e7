/*
 * Swings the renderer's main texture offset diagonally back and forth, following a cosine of
 * elapsed time scaled by scrollSpeed.
 */
using UnityEngine;

public class offsetMovement : MonoBehaviour {

    public Renderer rend;
    private float offset;
    public float scrollSpeed = 0.15f;

	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
	}
	
	void FixedUpdate () {
        // Offset stays within plus or minus scrollSpeed, repeating every 4π (about 12.6) seconds.
        offset = Mathf.Cos(Time.time / 2) * scrollSpeed;
        rend.material.SetTextureOffset("_MainTex", new Vector2(offset, offset));
	}
}
