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

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	/// <summary>
	/// Unlike Unity's AsyncOperation, this stub has no progress value or completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool allowSceneActivation = true;
		public bool isDone => done;
	}

	public static class Time
	{
		internal static float scaledTime, unscaled, frameDelta, fixedNow;
		internal static bool inFixedStep;
		internal static int frames;
		static float scale = 1f;

		public static float time => inFixedStep ? fixedNow : scaledTime;
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * scale;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledTime => unscaled;
		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}
	}
}
