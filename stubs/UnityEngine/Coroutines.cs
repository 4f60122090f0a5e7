// Stand-in for UnityEngine's yield instructions and Time.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator root;
		internal System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal bool finished;
		internal object waitingOn;
		internal float resumeAt;
		internal int yieldFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool allowSceneActivation = true;
		public bool isDone => done;
		public float progress => done ? 1f : allowSceneActivation ? 0f : 0.9f;
		public int priority;
	}

	public static class Time
	{
		internal static float scaledTime, unscaled, frameDelta, fixedNow, levelStart;
		internal static bool inFixedStep;
		internal static int frames;
		static float scale = 1f;

		public static float time => inFixedStep ? fixedNow : scaledTime;
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * scale;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => fixedNow;
		public static float unscaledTime => unscaled;
		public static float unscaledDeltaTime => frameDelta;
		public static float realtimeSinceStartup => unscaled;
		public static float timeSinceLevelLoad => scaledTime - levelStart;
		public static float smoothDeltaTime => deltaTime;
		public static int frameCount => frames;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}
	}
}
