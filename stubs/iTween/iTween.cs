// Stand-in for the iTween animation package: MoveTo along a path (a component that moves its object over time
// with the chosen easing), PointOnPath as a Catmull-Rom curve, Hash, and the camera fades (no picture here, so
// they do nothing).
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	Vector3[] path;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	string onComplete;
	GameObject onCompleteTarget;
	object onCompleteParams;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLower()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));

	/// <summary>Moves the target to "position", or along "path" (Vector3[] or Transform[]), over "time" seconds with "easetype".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		args = Hash(args.Cast<DictionaryEntry>().SelectMany(e => new[] { e.Key, e.Value }).ToArray());
		foreach (var old in target.GetComponents<iTween>()) Destroy(old);
		var t = target.AddComponent<iTween>();
		t.path = args["path"] is Transform[] tp ? tp.Select(x => x.position).ToArray()
			: args["path"] as Vector3[] ?? new[] { target.transform.position, (Vector3)args["position"] };
		if (args.ContainsKey("time")) t.time = Convert.ToSingle(args["time"]);
		else if (args.ContainsKey("speed")) t.time = PathLength(t.path) / Convert.ToSingle(args["speed"]);
		if (args.ContainsKey("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args["easetype"] is EaseType e) t.ease = e;
		else if (args["easetype"] is string s && Enum.TryParse(s, out EaseType parsed)) t.ease = parsed;
		t.onComplete = args["oncomplete"] as string;
		t.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
		t.onCompleteParams = args["oncompleteparams"];
	}

	static float PathLength(Vector3[] p)
	{
		float l = 0;
		for (int i = 1; i < p.Length; i++) l += Vector3.Distance(p[i - 1], p[i]);
		return l;
	}

	void Update()
	{
		if (path == null) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float u = time <= 0 ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		transform.position = path.Length == 1 ? path[0] : PointOnPath(path, Ease(ease, u));
		if (u < 1f) return;
		path = null;
		if (onComplete != null) onCompleteTarget.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}

	public static void Stop(GameObject target) { foreach (var t in target.GetComponents<iTween>()) Destroy(t); }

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
	public static void DrawPath(Vector3[] path, Color color) { }
	public static GameObject CameraFadeAdd() => CameraFadeAdd(null);
	public static GameObject CameraFadeAdd(Texture2D texture) => null;
	public static void CameraFadeFrom(Hashtable args) { }
	public static void CameraFadeTo(Hashtable args) { }
	public static void CameraFadeDestroy() { }

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1 - (1 - t) * (1 - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1 - Mathf.Pow(1 - t, 3);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
			case EaseType.easeInQuart: return Mathf.Pow(t, 4);
			case EaseType.easeOutQuart: return 1 - Mathf.Pow(1 - t, 4);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8 * Mathf.Pow(t, 4) : 1 - Mathf.Pow(-2 * t + 2, 4) / 2;
			case EaseType.easeInQuint: return Mathf.Pow(t, 5);
			case EaseType.easeOutQuint: return 1 - Mathf.Pow(1 - t, 5);
			case EaseType.easeInOutQuint: return t < 0.5f ? 16 * Mathf.Pow(t, 5) : 1 - Mathf.Pow(-2 * t + 2, 5) / 2;
			case EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
			case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
			case EaseType.easeInExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
			case EaseType.easeOutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case EaseType.easeInOutExpo: return t == 0 || t == 1 ? t : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2;
			case EaseType.easeInCirc: return 1 - Mathf.Sqrt(1 - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
			case EaseType.easeInOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
			default: return t;
		}
	}
}

/// <summary>Stand-in for iTween's path component: the nodes of a named path.</summary>
public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public Color pathColor = Color.cyan;
	public System.Collections.Generic.List<Vector3> nodes = new System.Collections.Generic.List<Vector3>();
	public int nodeCount;
	public bool initialized;
	public bool pathVisible = true;
}
