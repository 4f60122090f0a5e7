using UnityEngine;

/// <summary>
/// Moves its object along the nodes of its iTweenPath, over duration seconds with the easing named by easetype,
/// from the first frame it is enabled (Start), so its caller sets them after adding it.
/// </summary>
public class MoveTo : MonoBehaviour {

	public float duration = 1f;
	public string easetype = "linear";

	void Start() {
		iTweenPath path = GetComponent<iTweenPath>();
		if (path == null || path.nodes.Count == 0) return;
		iTween.MoveTo(gameObject, iTween.Hash("path", path.nodes.ToArray(), "time", duration, "easetype", easetype));
	}
}
