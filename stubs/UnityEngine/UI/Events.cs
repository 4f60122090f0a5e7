// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent calls a scene gives
// (target, method, argument), as a Button's onClick has them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal class PersistentCall { public Object target; public string method; public object argument; }
		internal List<PersistentCall> persistent = new List<PersistentCall>();

		/// <summary>Host: a call the scene holds for this event (the inspector's onClick entry).</summary>
		public void AddPersistentListener(Object target, string method, object argument = null) =>
			persistent.Add(new PersistentCall { target = target, method = method, argument = argument });
		public abstract void RemoveAllListeners();

		internal UnityEventBase CloneFor(Func<object, object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistent = persistent.Select(p => new PersistentCall { target = (Object)remap(p.target), method = p.method, argument = remap(p.argument) }).ToList();
			return copy;
		}

		/// <summary>Runs the persistent calls, each with the argument chosen for it.</summary>
		internal void InvokePersistent(Func<PersistentCall, object> argumentFor)
		{
			foreach (var call in persistent.ToArray())
			{
				if (call.target == null) continue;
				object argument = argumentFor(call);
				var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(m => m.Name == call.method && m.GetParameters().Length <= 1)
					.OrderBy(m => (argument == null) == (m.GetParameters().Length == 0) ? 0 : 1).FirstOrDefault();
				if (method == null) { Debug.LogError("Missing method " + call.method + " on " + call.target.name); continue; }
				var ps = method.GetParameters();
				object[] args = ps.Length == 0 ? new object[0] : new[] { Convert(argument, ps[0].ParameterType) };
				try { method.Invoke(call.target, args); }
				catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
			}
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.Parse(type, value.ToString());
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		protected static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Engine.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public override void RemoveAllListeners() => listeners.Clear();
		public void Invoke()
		{
			InvokePersistent(c => c.argument);
			foreach (var l in listeners.ToArray()) Run(() => l());
		}
		/// <summary>Host: runs the event with an argument in place of the persistent calls' own.</summary>
		public void InvokeWith(object argument)
		{
			InvokePersistent(c => argument);
			foreach (var l in listeners.ToArray()) Run(() => l());
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>
		/// This class offers no AddListener, so this list stays empty and Invoke reaches only the
		/// persistent calls; Unity's UnityEvent&lt;T0&gt; has AddListener for runtime listeners.
		/// </summary>
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public override void RemoveAllListeners() => listeners.Clear();
		public void Invoke(T0 arg0)
		{
			InvokePersistent(c => c.argument ?? arg0);
			foreach (var l in listeners.ToArray()) Run(() => l(arg0));
		}
	}
}
