using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The builders' helpers: scene objects, UI widgets, buttons with their scene onClick, and blank inspector fields.</summary>
	static class Make
	{
		public static GameObject Object(string name, Transform parent = null, params Type[] components)
		{
			bool ui = parent is RectTransform;
			var g = new GameObject(name, ui ? components.Prepend(typeof(RectTransform)).ToArray() : components);
			if (parent != null) g.transform.SetParent(parent, false);
			return g;
		}

		/// <summary>A UI object (RectTransform), active or not.</summary>
		public static RectTransform Panel(string name, Transform parent, bool active = true)
		{
			var g = new GameObject(name, typeof(RectTransform));
			if (parent != null) g.transform.SetParent(parent, false);
			g.SetActive(active);
			return (RectTransform)g.transform;
		}

		public static Text Text(string name, Transform parent, string text = "")
		{
			var t = Panel(name, parent).gameObject.AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Image Image(string name, Transform parent) => Panel(name, parent).gameObject.AddComponent<Image>();

		/// <summary>A button with a label, and the call its onClick holds in the scene (target, method, argument).</summary>
		public static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null, object argument = null, string label = null)
		{
			var rt = Panel(name, parent);
			rt.gameObject.AddComponent<Image>();
			var b = rt.gameObject.AddComponent<Button>();
			Text(name + "Text", rt, label ?? name);
			if (target != null) b.onClick.AddPersistentListener(target, method, argument);
			return b;
		}

		/// <summary>An input field with its text child.</summary>
		public static InputField Input(string name, Transform parent, InputField.ContentType type = InputField.ContentType.Standard)
		{
			var rt = Panel(name, parent);
			rt.gameObject.AddComponent<Image>();
			var f = rt.gameObject.AddComponent<InputField>();
			f.contentType = type;
			f.textComponent = Text("Text", rt);
			return f;
		}

		public static Slider Slider(string name, Transform parent, float max = 1f)
		{
			var s = Panel(name, parent).gameObject.AddComponent<Slider>();
			s.maxValue = max;
			return s;
		}

		/// <summary>A menu panel's Animator: "Open" while its Open bool is set, "Closed" otherwise.</summary>
		public static Animator PanelAnimator(GameObject g)
		{
			var a = g.GetComponent<Animator>() ?? g.AddComponent<Animator>();
			a.states.Add(new AnimatorState { name = "Open", when = x => x.GetBool("Open") });
			a.states.Add(new AnimatorState { name = "Closed", when = x => !x.GetBool("Open") });
			return a;
		}

		public static AudioClip Clip(string name, float length = 1f)
		{
			var c = (AudioClip)Resources.Placeholder(typeof(AudioClip), name);
			c.length = length;
			return c;
		}

		public static Sprite Sprite(string name) => (Sprite)Resources.Placeholder(typeof(Sprite), name);

		/// <summary>
		/// Gives every unset inspector field of a script what a scene would hold: a blank child object of the
		/// field's type (GameObject, or an engine component such as Text or Image), a blank asset, or, as Unity
		/// does, an empty array and an empty string. Fields named in except stay unset.
		/// </summary>
		public static T Fill<T>(T script, params string[] except) where T : Component
		{
			foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.DeclaringType.Assembly == typeof(Engine).Assembly || except.Contains(f.Name)) continue;
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsInitOnly || f.IsNotSerialized) continue;
				if (f.GetValue(script) != null) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && typeof(IList).IsAssignableFrom(t)) value = Activator.CreateInstance(t);
				else if (t == typeof(GameObject)) value = Object(f.Name, script.transform);
				else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Engine).Assembly && !t.IsAbstract)
				{
					var g = t == typeof(RectTransform) ? Panel(f.Name, script.transform).gameObject : Object(f.Name, script.transform);
					value = t == typeof(Transform) || t == typeof(RectTransform) ? g.transform : g.AddComponent(t);
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(UnityEngine.Object))
					value = Resources.Placeholder(t, f.Name);
				if (value != null) f.SetValue(script, value);
			}
			return script;
		}
	}
}
