// Stand-in for UnityEngine.Input and the IMGUI calls (GUI.Label and its skin): the host sets the input; labels
// are kept for the host's `show`.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		/// <summary>Host: the axes, buttons, keys and touches of this frame.</summary>
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
	}

	public enum FontStyle { Bold }
	public enum TextAnchor { MiddleCenter }

	public class GUIStyle
	{
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		/// <summary>Host: the labels drawn in the last frame's OnGUI.</summary>
		public static List<string> labels = new List<string>();
		static List<string> drawing = new List<string>();
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;

		internal static void BeginFrame() { drawing = new List<string>(); }
		internal static void EndFrame() { labels = drawing; }
		public static void Label(Rect position, string text) => drawing.Add(text);
	}
}
