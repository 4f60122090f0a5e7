// Stand-in for Unity's physics: rigidbodies integrated each fixed step, colliders as boxes (turned with their object),
// push-out from solid colliders, OnTrigger/OnCollision Enter/Stay/Exit for touching pairs, and raycasts against the boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		[NonSerialized] internal Vector3 pendingAcceleration, pendingVelocity;
		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				// There is no mass in this stub, so Force acts like Acceleration and Impulse like
				// VelocityChange, as if every body had mass 1. Unity divides Force and Impulse by
				// the rigidbody's mass.
				case ForceMode.Force: case ForceMode.Acceleration: pendingAcceleration += force; break;
				default: pendingVelocity += force; break;
			}
		}
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Contains(Vector3 p) =>
			Math.Abs(p.x - center.x) <= extents.x && Math.Abs(p.y - center.y) <= extents.y && Math.Abs(p.z - center.z) <= extents.z;
		public bool Intersects(Bounds b) =>
			Math.Abs(b.center.x - center.x) <= b.extents.x + extents.x && Math.Abs(b.center.y - center.y) <= b.extents.y + extents.y
			&& Math.Abs(b.center.z - center.z) <= b.extents.z + extents.z;
	}

	public class Collider : Component
	{
		bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		public PhysicMaterial material
		{
			// Once a material is set, this stub hands back the shared material itself, so edits
			// through material change every collider using it. Unity's material getter returns a
			// per-collider instance copied from sharedMaterial on first use.
			get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial { name = name + " (Instance)" }); }
			set { sharedMaterial = value; }
		}
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.one;
		public Bounds bounds
		{
			get
			{
				Vector3 half = Vector3.Scale(LocalSize, transform.lossyScale) / 2;
				half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
				Quaternion q = transform.rotation;
				Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
				var e = new Vector3(
					Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
					Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
					Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
				return new Bounds(transform.TransformPoint(LocalCenter), e * 2);
			}
		}
		internal bool Live => !destroyed && enabledField && go != null && !go.isAsset && go.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter => center;
		/// <summary>
		/// The capsule is treated as a box of side radius*2, stretched to height along the
		/// direction axis, for both contacts and raycasts. Unity's capsule has rounded ends, so
		/// hits near its corners differ.
		/// </summary>
		internal override Vector3 LocalSize
		{
			get
			{
				var s = Vector3.one * radius * 2;
				s[direction] = Math.Max(height, radius * 2);
				return s;
			}
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float Touch = 0.005f;
		static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

		static Collider[] Colliders() => Engine.SceneObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToArray();

		internal static void Step(float dt)
		{
			var all = Colliders();
			// each collider's body (null for none or a destroyed one) and box, found once a step: the boxes of the
			// colliders without a body do not move in it
			var bodies = all.Select(c => c.attachedRigidbody).Select(r => r == null ? null : r).ToArray();
			var fixedBoxes = all.Select(c => c.bounds).ToArray();
			foreach (var rb in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).Where(r => !r.destroyed).ToArray())
			{
				Vector3 v = rb.velocity + rb.pendingVelocity + rb.pendingAcceleration * dt;
				rb.pendingVelocity = rb.pendingAcceleration = Vector3.zero;
				if (rb.isKinematic) continue;
				if (rb.useGravity) v += gravity * dt;
				if (rb.drag > 0) v *= Math.Max(0, 1 - rb.drag * dt);
				v = Frozen(rb, v);
				rb.velocity = v;
				rb.transform.position += v * dt;
				PushOut(rb, all, bodies, fixedBoxes);
			}
			RaiseContacts(all, bodies);
		}

		static Vector3 Frozen(Rigidbody rb, Vector3 v)
		{
			if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			return v;
		}

		static void PushOut(Rigidbody rb, Collider[] all, Rigidbody[] bodies, Bounds[] fixedBoxes)
		{
			for (int m = 0; m < all.Length; m++)
			{
				// Resolution only moves this body out of the other box and removes the velocity
				// heading into the face. Friction, bounciness, mass and rotation play no part
				// here, unlike Unity's solver, and the other body is never moved by this one.
				if (!ReferenceEquals(bodies[m], rb) || all[m].isTrigger) continue;
				Bounds a = all[m].bounds;
				for (int o = 0; o < all.Length; o++)
				{
					if (all[o].isTrigger || ReferenceEquals(bodies[o], rb)) continue;
					if (!a.Intersects(bodies[o] is null ? fixedBoxes[o] : all[o].bounds) || !Overlap(a, all[o], 0, out Vector3 move)) continue;
					// not along a frozen axis
					move = Frozen(rb, move);
					if (move.sqrMagnitude < 1e-12f) continue;
					rb.transform.position += move;
					a = all[m].bounds;
					Vector3 n = move.normalized, v = rb.velocity;
					float into = Vector3.Dot(v, n);
					if (into < 0) rb.velocity = v - n * into;
				}
			}
		}

		/// <summary>
		/// Whether box a (world-aligned) overlaps collider c by more than -slack along each of c's own axes, so that a
		/// turned box collides as the box it is; push is the shortest way out, along the normal of c's nearest face.
		/// </summary>
		static bool Overlap(Bounds a, Collider c, float slack, out Vector3 push)
		{
			push = Vector3.zero;
			Quaternion q = c.transform.rotation, back = Quaternion.Inverse(q);
			Vector3 half = Vector3.Scale(c.LocalSize, c.transform.lossyScale) / 2;
			Vector3 d = back * (a.center - c.transform.TransformPoint(c.LocalCenter));
			Vector3 ex = back * new Vector3(a.extents.x, 0, 0), ey = back * new Vector3(0, a.extents.y, 0), ez = back * new Vector3(0, 0, a.extents.z);
			int axis = -1;
			float depth = 0;
			for (int i = 0; i < 3; i++)
			{
				float pen = Math.Abs(half[i]) + Math.Abs(ex[i]) + Math.Abs(ey[i]) + Math.Abs(ez[i]) - Math.Abs(d[i]);
				if (pen + slack <= 0) return false;
				if (axis < 0 || pen < depth) { axis = i; depth = pen; }
			}
			if (depth > 0) push[axis] = d[axis] >= 0 ? depth : -depth;
			push = q * push;
			return true;
		}

		static void RaiseContacts(Collider[] all, Rigidbody[] bodies)
		{
			var now = new Dictionary<(Collider, Collider), bool>();
			var boxes = all.Select(c => c.bounds).ToArray();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra is null && rb is null || ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !(ra != null && !ra.isKinematic || rb != null && !rb.isKinematic)) continue;
					Bounds touch = boxes[i];
					touch.extents += Vector3.one * Touch;
					if (touch.Intersects(boxes[j]) && Overlap(boxes[i], b, Touch, out _) && Overlap(boxes[j], a, Touch, out _)) now[(a, b)] = trigger;
				}
			foreach (var pair in now.Keys.ToArray())
			{
				bool trigger = now[pair];
				string phase = contacts.ContainsKey(pair) ? "Stay" : "Enter";
				Notify(pair.Item1, pair.Item2, trigger, phase);
			}
			foreach (var pair in contacts.Keys.ToArray())
				if (!now.ContainsKey(pair) && pair.Item1.Live && pair.Item2.Live)
					Notify(pair.Item1, pair.Item2, contacts[pair], "Exit");
			contacts = now;
		}

		static void Notify(Collider a, Collider b, bool trigger, string phase)
		{
			Send(a, b, trigger, phase);
			Send(b, a, trigger, phase);
		}

		static void Send(Collider self, Collider other, bool trigger, string phase)
		{
			if (!self.Live || !other.Live) return;
			var targets = new List<GameObject> { self.gameObject };
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
			object arg = other;
			if (!trigger) arg = new Collision { collider = other };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			foreach (var g in targets)
				foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
					if (!b.destroyed && b.awoken && b.go.activeInHierarchy) Engine.Send(b, message, arg);
		}

		// ---- raycasts ----
		static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			direction = direction.normalized;
			float best = maxDistance;
			bool any = false;
			foreach (var c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// in the collider's own frame, so that a turned box is hit as the box it is
				Quaternion back = Quaternion.Inverse(c.transform.rotation);
				Vector3 size = Vector3.Scale(c.LocalSize, c.transform.lossyScale);
				var b = new Bounds(Vector3.zero, new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
				Vector3 from = back * (origin - c.transform.TransformPoint(c.LocalCenter)), along = back * direction;
				if (b.Contains(from)) continue;
				float tmin = 0, tmax = best;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = from[i], d = along[i], lo = b.min[i], hi = b.max[i];
					if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) miss = true; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					tmin = Math.Max(tmin, t1);
					tmax = Math.Min(tmax, t2);
					if (tmin > tmax) miss = true;
				}
				if (miss || tmin > best) continue;
				hit = new RaycastHit { collider = c, distance = tmin, point = origin + direction * tmin };
				best = tmin;
				any = true;
			}
			return any;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Cast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Cast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
	}
}
