// Stand-in for the Unity engine: Input. Axes, keys, buttons, touches and tilt are set by the
// host (stand-in API: SetAxis, PressKey, PressButton, SetTouch, ReleaseTouch, acceleration); a
// pressed key or button reads as down for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, L = 108 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
	}

	public static class Input
	{
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly HashSet<string> down = new HashSet<string>();
		private static readonly List<Touch> touches = new List<Touch>();

		/// The device tilt.
		public static Vector3 acceleration;

		internal static void Reset()
		{
			axes.Clear();
			down.Clear();
			touches.Clear();
			acceleration = Vector3.zero;
		}

		internal static void EndFrame() { down.Clear(); }

		public static void SetAxis(string name, float value) { axes[name] = Mathf.Clamp(value, -1f, 1f); }

		/// The key (a KeyCode name or a key's name such as "l") is down for the next frame.
		public static void PressKey(string key) { down.Add(Key(key)); }

		public static void PressButton(string name) { down.Add("button:" + name); }

		public static void SetTouch(int fingerId, float x, float y)
		{
			ReleaseTouch(fingerId);
			Touch t = new Touch();
			t.fingerId = fingerId;
			t.position = new Vector2(x, y);
			touches.Add(t);
		}

		public static void ReleaseTouch(int fingerId) { touches.RemoveAll(t => t.fingerId == fingerId); }

		private static string Key(string k)
		{
			foreach (KeyCode c in System.Enum.GetValues(typeof(KeyCode)))
				if (string.Equals(c.ToString(), k, System.StringComparison.OrdinalIgnoreCase)) return c.ToString();
			return k;
		}

		public static float GetAxis(string name)
		{
			float v;
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
		public static bool GetKeyDown(string name) { return down.Contains(Key(name)); }
		public static bool GetButtonDown(string name) { return down.Contains("button:" + name); }

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }
	}
}
