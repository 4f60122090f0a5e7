// Stand-in for Unity's Animator (parameters that read back, a state table the host gives, animation events fired
// after a set time in a state, clips' curves that move the object, a state's speed parameter) and the legacy
// Animation component.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Host: one state of an Animator's state table.</summary>
	public class AnimatorState
	{
		public string name;
		/// <summary>The state is current while this holds (first match wins); null: only through Play.</summary>
		public Func<Animator, bool> when;
		public float length = 1f;
		/// <summary>An animation event: the message sent to the object after eventTime seconds in the state.</summary>
		public string eventMethod;
		public object eventArgument;
		public float eventTime;
		/// <summary>The clip's curves: they set the object's transform from the time in the state while it plays.</summary>
		public Action<Transform, float> curves;
		/// <summary>The float parameter that multiplies the state's speed (Unity's speed multiplier), or null.</summary>
		public string speedParameter;
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public bool IsName(string name) => stateName != null && (stateName == name || stateName.EndsWith("." + name));
	}

	public class Animator : Behaviour
	{
		static Dictionary<int, string> names = new Dictionary<int, string>();
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		HashSet<string> triggers = new HashSet<string>();
		public List<AnimatorState> states = new List<AnimatorState>();
		public float speed = 1f;
		[NonSerialized] string played;
		[NonSerialized] AnimatorState current;
		[NonSerialized] float stateTime;
		[NonSerialized] bool eventFired;

		public static int StringToHash(string name)
		{
			int h = name.Aggregate(17, (a, c) => unchecked(a * 31 + c));
			names[h] = name;
			return h;
		}
		static string Name(int hash) => names.TryGetValue(hash, out var n) ? n : hash.ToString();

		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetBool(int id, bool value) => SetBool(Name(id), value);
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public bool GetBool(int id) => GetBool(Name(id));
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public void Play(string stateName, int layer, float normalizedTime) { played = stateName; current = null; }
		public void Rebind() { parameters.Clear(); triggers.Clear(); played = null; current = null; }
		public bool IsInTransition(int layerIndex) => false;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Evaluate(0f);
			return new AnimatorStateInfo { stateName = current?.name ?? played };
		}

		void Evaluate(float dt)
		{
			var next = states.FirstOrDefault(s => s.when != null && s.when(this))
				?? states.FirstOrDefault(s => s.name == played)
				?? (played != null ? new AnimatorState { name = played } : null);
			if (next?.name != current?.name || (current == null) != (next == null))
			{
				current = next;
				stateTime = 0f;
				eventFired = false;
			}
			if (current == null || dt <= 0) return;
			stateTime += dt * speed * (current.speedParameter != null ? GetFloat(current.speedParameter) : 1f);
			current.curves?.Invoke(transform, stateTime);
			if (current.eventMethod != null && !eventFired && stateTime >= current.eventTime)
			{
				eventFired = true;
				gameObject.SendMessage(current.eventMethod, current.eventArgument, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Tick(float dt)
		{
			foreach (var a in Object.FindObjectsOfType<Animator>())
			{
				if (!a.enabled) continue;
				a.Evaluate(dt * Time.timeScale);
				foreach (var t in a.triggers) a.parameters[t] = false;
				a.triggers.Clear();
			}
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		[NonSerialized] string playing;
		[NonSerialized] float startedAt;

		public bool isPlaying => playing != null && (Loops || Time.time - startedAt < (clip?.length ?? 1f));
		bool Loops => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || clip != null && clip.wrapMode == WrapMode.Loop;
		public bool Play() => Play(clip?.name ?? "default");
		public bool Play(string animation)
		{
			playing = animation;
			startedAt = Time.time;
			return true;
		}
		public void Stop() { playing = null; }
	}
}
