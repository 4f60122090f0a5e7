// Stand-in for the native part of Unity that runs the scripts: the player loop (Awake, OnEnable, Start,
// FixedUpdate, physics, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, Destroy), scene loading and
// Instantiate. The console host (play/) drives it frame by frame and builds the scenes and prefabs it asks for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scripts one frame at a time in a set order: pending Starts, then as many fixed
	/// steps as the accumulated scaled time allows (FixedUpdate, physics, WaitForFixedUpdate
	/// coroutines), then Update, deferred answers, Invoke, other coroutines, LateUpdate, OnGUI,
	/// end-of-frame coroutines, due destroys and a requested scene load. While building is above
	/// zero, new objects are held in pending, and they get Awake and OnEnable together when the
	/// outermost Build or Clone returns. Messages are found by reflection and cached by type and
	/// name, and an exception thrown by a script is logged and counted, not rethrown.
	/// </summary>
	public static class Engine
	{
		/// <summary>Host: the proper name of a scene it can build, or null.</summary>
		public static Func<string, string> SceneResolver;
		/// <summary>Host: builds the objects of a scene (Awake runs after it returns).</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Host: the prefab or asset at a Resources path, or null.</summary>
		public static Func<string, Type, Object> AssetProvider;
		public static bool QuitRequested { get; internal set; }
		public static int ExceptionCount { get; private set; }
		public static string ActiveScene { get; private set; } = "";
		/// <summary>Host: the data folder (the device and the stand-in servers; the app's own folder, Application.persistentDataPath, is its "app" subfolder), the app's version and platform.</summary>
		public static string DataPath = "data";
		public static string Version = "1.0";
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static System.IO.TextWriter Log = Console.Out;

		internal static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<GameObject> pending = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeEntry> invokes = new List<InvokeEntry>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int building;
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static float fixedAccumulator;

		static List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();

		/// <summary>Stand-ins: runs an answer on the next frame (after the scripts' Update), never inside the call.</summary>
		internal static void Later(Action answer) => later.Add(new KeyValuePair<int, Action>(Time.frames, answer));

		static void RunLater()
		{
			var due = later.Where(l => l.Key < Time.frames).ToArray();
			later.RemoveAll(l => l.Key < Time.frames);
			foreach (var a in due)
			{
				try { a.Value(); }
				catch (Exception e) { LogException(e); }
			}
		}

		class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; public bool cancelled; }

		public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed).ToArray();

		// ---- building ----
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { if (--building == 0) ActivatePending(); }
		}

		/// <summary>Turns a tree made by the host into an asset (a prefab): out of the scene, never awoken.</summary>
		public static T MakeAsset<T>(T root) where T : Object
		{
			GameObject g = root as GameObject ?? (root as Component)?.gameObject;
			if (g == null) return root;
			foreach (Transform t in g.GetComponentsInChildren<Transform>(true))
			{
				t.go.isAsset = true;
				objects.Remove(t.go);
				pending.Remove(t.go);
			}
			return root;
		}

		internal static void Register(GameObject g)
		{
			objects.Add(g);
			if (building > 0) pending.Add(g);
		}

		internal static void MakeRect(GameObject g)
		{
			if (g.tr is RectTransform) return;
			var old = g.tr;
			var rt = new RectTransform { go = g, lpos = old.lpos, lrot = old.lrot, lscale = old.lscale, parentT = old.parentT };
			rt.children.AddRange(old.children);
			foreach (var c in rt.children) c.parentT = rt;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			g.components[g.components.IndexOf(old)] = rt;
			g.tr = rt;
			old.destroyed = true;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c.go.isAsset) return;
			if (building > 0) { if (!pending.Contains(c.go)) pending.Add(c.go); return; }
			if (c.go.activeInHierarchy) Awaken(c);
		}

		static void ActivatePending()
		{
			var list = pending.ToArray();
			pending.Clear();
			foreach (var g in list)
				if (!g.destroyed && !g.isAsset && g.activeInHierarchy)
					foreach (var c in g.components.ToArray()) Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour mb) || c.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			else if (!mb.enabled) return;
			if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnEnable");
		}

		internal static void HierarchyActiveChanged(GameObject g, bool nowActive)
		{
			if (building > 0 || g.isAsset) return;
			if (nowActive)
			{
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour mb && (!mb.awoken || mb.enabled)) Awaken(c);
			}
			else
			{
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken)
					{
						if (mb.enabled) Send(mb, "OnDisable");
						StopCoroutines(mb, x => true);
					}
			}
			foreach (var child in g.tr.children.ToArray())
				if (child.go.selfActive) HierarchyActiveChanged(child.go, nowActive);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building > 0 || !(b is MonoBehaviour mb) || !mb.awoken || b.go == null || !b.go.activeInHierarchy) return;
			Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			if (methods.TryGetValue(key, out var found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static bool TypeNamed(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
			return false;
		}

		/// <summary>Calls a message on a script the way Unity does: private methods too, an exception is logged and play goes on.</summary>
		public static bool Send(MonoBehaviour target, string name, params object[] args)
		{
			var m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			if (ps.Length > args.Length && !ps.Skip(args.Length).All(p => p.HasDefaultValue)) return false;
			object[] call = ps.Length == 0 ? new object[0]
				: Enumerable.Range(0, ps.Length).Select(i => i < args.Length ? args[i] : ps[i].DefaultValue).ToArray();
			try
			{
				object result = m.Invoke(target, call);
				// Here any message whose method returns an IEnumerator is run as a coroutine,
				// Awake and Update included; Unity does this only for Start and certain event
				// messages.
				if (result is IEnumerator routine && !target.destroyed) StartCoroutine(target, routine, null);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return true;
		}

		internal static void LogException(Exception e)
		{
			ExceptionCount++;
			var frames = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection")).Take(4);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", frames).TrimEnd());
		}

		/// <summary>Sends a message to every active script (OnApplicationPause, OnApplicationFocus, OnApplicationQuit).</summary>
		public static void SendToAll(string name, params object[] args)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.isActiveAndEnabled && b.awoken) Send(b, name, args);
		}

		static void CallAll(string name)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && !b.dying && !b.go.dying && b.started && b.isActiveAndEnabled) Send(b, name);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var due = behaviours.Where(b => !b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled).ToArray();
				if (due.Length == 0) return;
				foreach (var b in due)
					if (!b.started && !b.destroyed && b.isActiveAndEnabled)
					{
						b.started = true;
						Send(b, "Start");
					}
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, methodName = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.finished)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { LogException(e); c.finished = true; return; }
				if (c.finished) return;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.finished = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitingOn = y;
				c.yieldFrame = Time.frames;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray())
				if (c.owner == (object)owner && which(c)) c.finished = true;
		}

		enum Phase { Fixed, Update, EndOfFrame }

		static void ResumeCoroutines(Phase phase)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.finished) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.finished = true; continue; }
				object w = c.waitingOn;
				bool ready;
				switch (phase)
				{
					case Phase.Fixed: ready = w is WaitForFixedUpdate; break;
					case Phase.EndOfFrame: ready = w is WaitForEndOfFrame; break;
					default:
						if (w is WaitForFixedUpdate || w is WaitForEndOfFrame || c.yieldFrame >= Time.frames) ready = false;
						else if (w is WaitForSeconds) ready = Time.time >= c.resumeAt;
						else if (w is Coroutine other) ready = other.finished;
						else if (w is AsyncOperation op) ready = op.isDone;
						else ready = true;
						break;
				}
				if (ready) Step(c);
			}
			coroutines.RemoveAll(c => c.finished);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
			invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			foreach (var i in invokes) if (i.target == (object)target && (method == null || i.method == method)) i.cancelled = true;
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.OrderBy(x => x.at).ToArray())
			{
				if (i.cancelled || i.target.destroyed) { i.cancelled = true; continue; }
				if (Time.time < i.at) continue;
				if (i.repeat > 0) i.at += i.repeat; else i.cancelled = true;
				if (!Send(i.target, i.method))
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
			}
			invokes.RemoveAll(x => x.cancelled);
		}

		// ---- destroy ----
		/// <summary>Destroy at the end of the frame (or after t); a script destroyed now gets no more update messages this frame.</summary>
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t <= 0) obj.dying = true;
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
				if (Time.time >= d.Value)
				{
					destroys.Remove(d);
					if (!d.Key.destroyed) DestroyNow(d.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject g)
			{
				bool wasActive = g.activeInHierarchy;
				foreach (var child in g.tr.children.ToArray()) DestroyNow(child.go);
				foreach (var c in g.components.ToArray()) DestroyComponent(c, wasActive);
				g.tr.parentT?.children.Remove(g.tr);
				g.tr.parentT = null;
				g.destroyed = true;
				objects.Remove(g);
				pending.Remove(g);
			}
			else if (obj is Transform t) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				DestroyComponent(c, c.go.activeInHierarchy);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb && mb.awoken && !c.go.isAsset)
			{
				if (active && mb.enabled) Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
			}
			c.destroyed = true;
			if (c is MonoBehaviour b) behaviours.Remove(b);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, bool pose, Vector3 position, Quaternion rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.CloneAsset();
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			building++;
			try
			{
				copy = CloneTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
				if (parent != null) copy.tr.SetParent(parent, pose);
				if (pose) { copy.tr.position = position; copy.tr.rotation = rotation; }
			}
			finally { building--; }
			if (building == 0) ActivatePending();
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			g.tag = src.tag;
			g.layer = src.layer;
			g.selfActive = src.selfActive;
			map[src] = g;
			map[src.tr] = g.tr;
			g.tr.lpos = src.tr.lpos; g.tr.lrot = src.tr.lrot; g.tr.lscale = src.tr.lscale;
			foreach (var c in src.components)
				if (!(c is Transform) && !c.destroyed)
				{
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.go = g;
					g.components.Add(nc);
					if (nc is MonoBehaviour mb) behaviours.Add(mb);
					map[c] = nc;
				}
			foreach (var child in src.tr.children)
			{
				var cg = CloneTree(child.go, map);
				cg.tr.parentT = g.tr;
				g.tr.children.Add(cg.tr);
			}
			return g;
		}

		static object Skip = new object();

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = CopyValue(f.GetValue(from), map, engine || engineType);
					if (v != Skip) f.SetValue(to, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Events.UnityEventBase e: return e.CloneFor(x => x is Object ox && map.TryGetValue(ox, out var mx) ? mx : x);
				case Delegate _: return Skip;
			}
			Type t = v.GetType();
			// Any struct is copied whole into the clone, even one without [Serializable] and even
			// its private unmarked fields; Unity copies only serializable structs, and only their
			// serialized fields.
			if (t.IsPrimitive || t.IsEnum || t.IsValueType) return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, engine); na.SetValue(e == Skip ? null : e, i); }
				return na;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				var list = (IList)null;
				if (v is IList src)
				{
					list = (IList)Activator.CreateInstance(t);
					foreach (var e in src) { var ce = CopyValue(e, map, engine); list.Add(ce == Skip ? null : ce); }
					return list;
				}
				if (!engine) return Skip;
				var dict = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) dict[e.Key] = CopyValue(e.Value, map, engine);
				return dict;
			}
			if (t.GetCustomAttribute<SerializableAttribute>() != null && t.Assembly != typeof(object).Assembly)
			{
				object n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map);
				return n;
			}
			return engine ? v : Skip;
		}

		// ---- scenes ----
		internal static void RequestScene(string name, AsyncOperation op)
		{
			if (SceneResolver?.Invoke(name) == null)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			pendingScene = name;
			pendingOperation = op;
		}

		/// <summary>Host: replaces the scene now (the start of the game).</summary>
		public static void LoadScene(string name)
		{
			string proper = SceneResolver?.Invoke(name) ?? throw new ArgumentException("no scene " + name);
			foreach (var root in objects.Where(g => g.tr.parentT == null && !g.dontDestroy).ToArray()) DestroyNow(root);
			destroys.RemoveAll(d => d.Key.destroyed);
			ActiveScene = proper;
			Build(() => SceneBuilder(proper));
			Debug.Log("[scene] " + proper);
		}

		static void RunSceneLoad()
		{
			if (pendingScene == null || (pendingOperation != null && !pendingOperation.allowSceneActivation)) return;
			string name = pendingScene;
			var op = pendingOperation;
			pendingScene = null;
			pendingOperation = null;
			LoadScene(name);
			if (op != null) op.done = true;
		}

		// ---- the player loop ----
		/// <summary>Host: runs one frame of dt seconds.</summary>
		public static void Frame(float dt)
		{
			Time.frames++;
			Time.frameDelta = dt;
			Time.unscaled += dt;
			Time.scaledTime += dt * Time.timeScale;
			RunStarts();
			fixedAccumulator += dt * Time.timeScale;
			// The whole backlog of fixed steps is run, however long the frame was; Unity caps the
			// time one frame may catch up (Time.maximumDeltaTime), and this stub has no such cap.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					CallAll("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
					ResumeCoroutines(Phase.Fixed);
				}
				finally { Time.inFixedStep = false; }
				RunStarts();
			}
			Animator.Tick(dt);
			CallAll("Update");
			RunLater();
			RunInvokes();
			ResumeCoroutines(Phase.Update);
			CallAll("LateUpdate");
			GUI.BeginFrame();
			// OnGUI is called once per frame here; Unity calls it once for each GUI event, so at
			// least a layout pass and a repaint pass every frame.
			CallAll("OnGUI");
			GUI.EndFrame();
			ResumeCoroutines(Phase.EndOfFrame);
			RunDestroys();
			RunSceneLoad();
		}

		/// <summary>Host: OnApplicationQuit, and the prefs written as Unity does at quit.</summary>
		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}
}
