// Stand-in for the Unity engine: the immediate-mode GUI. Each frame records what OnGUI draws
// (stand-in API: GUI.drawn). An action the host queues (stand-in API: Click, Toggle, Slide, Type)
// lands on the first control drawn that fits it: a button returns true once, a toggle flips, a
// slider takes the value, a text field takes the typed text.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object { }

	public class GUIStyleState
	{
		public Color textColor = new Color(0f, 0f, 0f);
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public Vector2 contentOffset;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			normal.textColor = other.normal.textColor;
			hover.textColor = other.hover.textColor;
			active.textColor = other.active.textColor;
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			contentOffset = other.contentOffset;
		}
	}

	public class GUISkin : Object
	{
		private readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string name)
		{
			GUIStyle s;
			// An unknown name adds a new empty style to the skin here; Unity's GetStyle adds
			// nothing and logs that the style was not found.
			if (!styles.TryGetValue(name, out s)) styles[name] = s = new GUIStyle();
			return s;
		}
	}

	public static class GUI
	{
		/// One control drawn in a frame.
		public class Control
		{
			public string kind;
			public string text;
			public Rect rect;
			public string value;
		}

		private class Action
		{
			public string kind;
			public string text;
			public int index;
			public float value;
			public bool done;
		}

		private static List<Control> frame = new List<Control>();
		private static readonly List<Action> queued = new List<Action>();
		private static int sliders;

		/// What the last frame drew.
		public static List<Control> drawn = new List<Control>();

		/// <summary>
		/// Setting this changes nothing that is recorded here; in Unity it transforms where every
		/// control is drawn.
		/// </summary>
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();

		internal static void Reset()
		{
			frame = new List<Control>();
			drawn = new List<Control>();
			queued.Clear();
			skin = new GUISkin();
		}

		internal static void BeginFrame()
		{
			frame = new List<Control>();
			sliders = 0;
		}

		internal static void EndFrame()
		{
			drawn = frame;
			queued.Clear();
		}

		public static void Click(string text) { queued.Add(new Action { kind = "button", text = text }); }
		public static void Toggle(string text) { queued.Add(new Action { kind = "toggle", text = text }); }
		public static void Slide(int n, float value) { queued.Add(new Action { kind = "slider", index = n, value = value }); }
		public static void Type(string text) { queued.Add(new Action { kind = "textfield", text = text }); }

		private static Action Take(string kind, string text, int index)
		{
			foreach (Action a in queued)
				if (!a.done && a.kind == kind && (kind == "textfield" || (kind == "slider" ? a.index == index : a.text == text)))
				{
					a.done = true;
					return a;
				}
			return null;
		}

		private static void Record(string kind, string text, Rect r, string value)
		{
			frame.Add(new Control { kind = kind, text = text ?? string.Empty, rect = r, value = value });
		}

		public static bool Button(Rect r, string text) { return Button(r, text, null); }

		/// <summary>
		/// The style is ignored here; Unity draws the button with it.
		/// </summary>
		public static bool Button(Rect r, string text, GUIStyle style)
		{
			Record("button", text, r, null);
			return Take("button", text ?? string.Empty, 0) != null;
		}

		public static void Label(Rect r, string text) { Record("label", text, r, null); }
		/// <summary>
		/// The style is ignored here, unlike Unity, which draws the label with it.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style) { Record("label", text, r, null); }

		public static bool Toggle(Rect r, bool value, string text)
		{
			if (Take("toggle", text ?? string.Empty, 0) != null) value = !value;
			Record("toggle", text, r, value ? "on" : "off");
			return value;
		}

		public static float HorizontalSlider(Rect r, float value, float left, float right)
		{
			sliders++;
			Action a = Take("slider", null, sliders);
			if (a != null) value = Mathf.Clamp(a.value, Mathf.Min(left, right), Mathf.Max(left, right));
			Record("slider", "#" + sliders + " " + left + ".." + right, r, value.ToString("0.##"));
			return value;
		}

		public static string TextField(Rect r, string text, int maxLength)
		{
			Action a = Take("textfield", null, 0);
			if (a != null) text = a.text.Length > maxLength ? a.text.Substring(0, maxLength) : a.text;
			Record("textfield", text, r, text);
			return text;
		}
	}
}
