// Stand-in for the EZ Replay Manager package: records the positions and rotations of the objects given to it
// while recording, plays them back on those objects (at a slower pace for a negative speed), and puts them back
// when the replay ends, reporting its mode (LIVE, REPLAY) and action (RECORD, PLAY, STOPPED). The package replays
// clones of the objects, so while replaying their colliders are off and their bodies held: a replayed runner touches
// nothing and comes back to live where and as it was.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum ViewMode { LIVE, REPLAY }
public enum ActionMode { RECORD, PLAY, PAUSE, STOPPED }

public class EZReplayManager : MonoBehaviour
{
	public static EZReplayManager get;
	/// <summary>The objects recorded; when empty, the ones tagged Player and Opponent.</summary>
	public List<GameObject> gameObjectsToRecord = new List<GameObject>();

	ViewMode mode = ViewMode.LIVE;
	ActionMode action = ActionMode.STOPPED;
	List<Dictionary<GameObject, Pose>> frames = new List<Dictionary<GameObject, Pose>>();
	Dictionary<GameObject, Pose> live;
	List<Collider> colliders;
	Dictionary<Rigidbody, Vector3> bodies;
	float position, pace = 1f;
	bool exitOnFinish;

	struct Pose { public Vector3 p; public Quaternion r; }

	void Awake() { get = this; }

	IEnumerable<GameObject> Recorded() => (gameObjectsToRecord.Count > 0 ? gameObjectsToRecord
		: GameObject.FindGameObjectsWithTag("Player").Concat(GameObject.FindGameObjectsWithTag("Opponent"))).Where(g => g != null);

	public ViewMode getCurrentMode() => mode;
	public ActionMode getCurrentAction() => action;

	public void record()
	{
		frames.Clear();
		action = ActionMode.RECORD;
	}

	public void stop()
	{
		if (action == ActionMode.PLAY && exitOnFinish) switchModeTo(ViewMode.LIVE);
		action = ActionMode.STOPPED;
	}

	public void play(int speed, bool playImmediately, bool backwards, bool exitOnFinished)
	{
		if (frames.Count == 0) return;
		exitOnFinish = exitOnFinished;
		pace = speed < 0 ? 1f / -speed : speed == 0 ? 1f : speed;
		position = backwards ? frames.Count - 1 : 0;
		if (mode == ViewMode.LIVE)
		{
			live = frames[0].Keys.Where(g => g != null).ToDictionary(g => g, g => new Pose { p = g.transform.position, r = g.transform.rotation });
			colliders = live.Keys.SelectMany(g => g.GetComponentsInChildren<Collider>()).Where(c => c.enabled).ToList();
			colliders.ForEach(c => c.enabled = false);
			bodies = live.Keys.SelectMany(g => g.GetComponentsInChildren<Rigidbody>()).Where(r => !r.isKinematic).ToDictionary(r => r, r => r.velocity);
			foreach (var r in bodies.Keys) r.isKinematic = true;
		}
		mode = ViewMode.REPLAY;
		action = playImmediately ? ActionMode.PLAY : ActionMode.PAUSE;
	}

	public void switchModeTo(ViewMode to)
	{
		if (to == mode) return;
		if (to == ViewMode.LIVE && live != null)
		{
			foreach (var p in live) if (p.Key != null) { p.Key.transform.position = p.Value.p; p.Key.transform.rotation = p.Value.r; }
			colliders.ForEach(c => c.enabled = true);
			foreach (var r in bodies) { r.Key.isKinematic = false; r.Key.velocity = r.Value; }
		}
		mode = to;
		if (to == ViewMode.LIVE) action = ActionMode.STOPPED;
	}

	void FixedUpdate()
	{
		if (action == ActionMode.RECORD)
			frames.Add(Recorded().ToDictionary(g => g, g => new Pose { p = g.transform.position, r = g.transform.rotation }));
		else if (action == ActionMode.PLAY && mode == ViewMode.REPLAY)
		{
			foreach (var p in frames[Mathf.Clamp((int)position, 0, frames.Count - 1)])
				if (p.Key != null) { p.Key.transform.position = p.Value.p; p.Key.transform.rotation = p.Value.r; }
			position += pace;
			if (position >= frames.Count)
			{
				action = ActionMode.STOPPED;
				if (exitOnFinish) switchModeTo(ViewMode.LIVE);
			}
		}
	}
}
