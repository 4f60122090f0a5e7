// Stand-in for UnityEngine.Input and the IMGUI calls (GUI.Label and its skin): the host sets the input; labels
// are kept for the host's `show`.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public static class Input
	{
		/// <summary>Host: the axes, buttons, keys and touches of this frame.</summary>
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static HashSet<int> mouseButtons = new HashSet<int>();
		public static List<Touch> touchList = new List<Touch>();
		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;

		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool GetKey(string name) => keys.Any(k => k.ToString().ToLower() == name.Replace(" ", "").ToLower());
		public static bool GetKeyDown(string name) => GetKey(name);
		public static bool GetButton(string name) => GetAxis(name) != 0;
		public static bool GetButtonDown(string name) => GetAxis(name) != 0;
		public static bool GetMouseButton(int button) => mouseButtons.Contains(button);
		public static bool GetMouseButtonDown(int button) => mouseButtons.Contains(button);
		public static bool GetMouseButtonUp(int button) => false;
		public static int touchCount => touchList.Count;
		public static Touch[] touches => touchList.ToArray();
		public static Touch GetTouch(int index) => touchList[index];
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle box = new GUIStyle();
	}

	public static class GUI
	{
		/// <summary>Host: the labels drawn in the last frame's OnGUI.</summary>
		public static List<string> labels = new List<string>();
		static List<string> drawing = new List<string>();
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static int depth { get; set; }

		internal static void BeginFrame() { drawing = new List<string>(); }
		internal static void EndFrame() { labels = drawing; }
		public static void Label(Rect position, string text) => drawing.Add(text);
		public static void Label(Rect position, string text, GUIStyle style) => drawing.Add(text);
		public static void Box(Rect position, string text) => drawing.Add(text);
		public static bool Button(Rect position, string text) { drawing.Add(text); return false; }
	}
}
