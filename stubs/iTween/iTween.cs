// Stand-in for the iTween animation package: MoveTo along a path (a component that moves its object over time
// with the chosen easing), PointOnPath as a Catmull-Rom curve, Hash, and the camera fades (no picture here, so
// they do nothing).
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInOutQuad, easeInOutCubic, easeOutQuint, easeInExpo, easeOutExpo, linear }

	Vector3[] path;
	float time = 1f, elapsed;
	EaseType ease = EaseType.easeOutExpo;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLower()] = args[i + 1];
		return h;
	}

	/// <summary>Moves the target along "path" (Vector3[]) over "time" seconds with "easetype".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		foreach (var old in target.GetComponents<iTween>()) Destroy(old);
		var t = target.AddComponent<iTween>();
		t.path = (Vector3[])args["path"];
		if (args.ContainsKey("time")) t.time = Convert.ToSingle(args["time"]);
		if (args["easetype"] is string s && Enum.TryParse(s, out EaseType parsed)) t.ease = parsed;
	}

	void Update()
	{
		if (path == null) return;
		elapsed += Time.deltaTime;
		float u = time <= 0 ? 1f : Mathf.Clamp01(elapsed / time);
		transform.position = path.Length == 1 ? path[0] : PointOnPath(path, Ease(ease, u));
		if (u < 1f) return;
		path = null;
		Destroy(this);
	}

	/// <summary>The point a fraction of the way along a Catmull-Rom curve through the nodes.</summary>
	public static Vector3 PointOnPath(Transform[] path, float percent) => PointOnPath(path.Select(t => t.position).ToArray(), percent);
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		var pts = new Vector3[path.Length + 2];
		Array.Copy(path, 0, pts, 1, path.Length);
		pts[0] = pts[1] + (pts[1] - pts[2]);
		pts[pts.Length - 1] = pts[pts.Length - 2] + (pts[pts.Length - 2] - pts[pts.Length - 3]);
		int sections = pts.Length - 3;
		int current = Math.Min((int)Math.Floor(percent * sections), sections - 1);
		current = Math.Max(current, 0);
		float u = percent * sections - current;
		Vector3 a = pts[current], b = pts[current + 1], c = pts[current + 2], d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	public static void DrawPath(Transform[] path, Color color) { }
	public static GameObject CameraFadeAdd(Texture2D texture) => null;
	public static void CameraFadeFrom(Hashtable args) { }
	public static void CameraFadeDestroy() { }

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
			case EaseType.easeOutQuint: return 1 - Mathf.Pow(1 - t, 5);
			case EaseType.easeOutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			default: return t;
		}
	}
}

/// <summary>Stand-in for iTween's path component: the nodes of a named path.</summary>
public class iTweenPath : MonoBehaviour
{
	public System.Collections.Generic.List<Vector3> nodes = new System.Collections.Generic.List<Vector3>();
	public int nodeCount;
}
