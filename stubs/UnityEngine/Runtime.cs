// Stand-in for the Unity engine: Time, Screen, Application, Debug, Random, Resources, TextAsset,
// PlayerPrefs and SystemInfo. The application runs as the Windows editor would, from the
// project's root (the folder holding Assets/).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
		public static float time;
		public static float fixedTime;
		public static float timeScale = 1f;
		public static int frameCount;

		internal static void Reset()
		{
			deltaTime = fixedDeltaTime = 0.02f;
			time = fixedTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		public static int width = 1200;
		public static int height = 800;
		public static float dpi = 0f;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		private static string root;
		private static string persistent;

		/// The editor unless the host starts the game as a device.
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
		public static int loadedLevel;

		/// The project's root: the first folder up from the working directory, then from this
		/// assembly, that holds Assets/.
		internal static string Root
		{
			get
			{
				if (root != null) return root;
				foreach (string start in new[] { Directory.GetCurrentDirectory(), Path.GetDirectoryName(typeof(Application).Assembly.Location) })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
							return root = d.FullName;
				return root = Directory.GetCurrentDirectory();
			}
		}

		public static string dataPath { get { return Root.Replace('\\', '/') + "/Assets"; } }

		/// A setting: by default the folder persistent/ in the project's root.
		public static string persistentDataPath
		{
			get
			{
				if (persistent == null) persistent = Root.Replace('\\', '/') + "/persistent";
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			set { persistent = value; }
		}

		public static void LoadLevel(int level) { Engine.pendingLevel = level; }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		public static void Quit() { Engine.quit = true; }
	}

	public static class Debug
	{
		/// Receives Debug.Log text; the host sets it with -v, else the text is dropped.
		public static Action<string> logHandler;

		/// Receives errors and exceptions; by default standard error.
		public static Action<string> errorHandler = s => Console.Error.WriteLine(s);

		public static void Log(object message) { if (logHandler != null) logHandler(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message) { if (errorHandler != null) errorHandler("Error: " + message); }
		public static void LogException(Exception e) { if (errorHandler != null) errorHandler("Exception: " + e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Random
	{
		private static System.Random rnd = new System.Random(1);

		public static float value { get { return (float)rnd.NextDouble(); } }
	}

	public class TextAsset : Object
	{
		private readonly string text_;
		private readonly byte[] bytes_;

		public TextAsset(string text, byte[] bytes) { text_ = text; bytes_ = bytes; }
		public string text { get { return text_; } }
		public byte[] bytes { get { return bytes_; } }
	}

	/// Assets/Resources/&lt;path&gt;.txt loads as a TextAsset; any other asset is a blank
	/// placeholder named after it.
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }

		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(Path.Combine(Application.Root, "Assets/Resources"), path + ".txt");
			if (File.Exists(file) && (type == typeof(TextAsset) || type == typeof(Object)))
			{
				byte[] b = File.ReadAllBytes(file);
				TextAsset t = new TextAsset(File.ReadAllText(file), b);
				t.name = Path.GetFileName(path);
				return t;
			}
			if (type == typeof(TextAsset)) return null;
			return Placeholder(Path.GetFileName(path), type == typeof(Object) ? typeof(GameObject) : type);
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// A blank asset of the type: a prefab is a game object outside the scene.
		internal static Object Placeholder(string name, Type type)
		{
			Object o = type == typeof(GameObject) ? new GameObject(name, false) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

	}

	/// Keys and values in the file PlayerPrefs.txt of the persistent data folder.
	public static class PlayerPrefs
	{
		private static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Read()
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			if (File.Exists(File_))
				foreach (string line in File.ReadAllLines(File_))
				{
					int i = line.IndexOf('=');
					if (i > 0) d[line.Substring(0, i)] = line.Substring(i + 1);
				}
			return d;
		}

		private static void Write(string key, string value)
		{
			Dictionary<string, string> d = Read();
			d[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in d) lines.Add(p.Key + "=" + p.Value);
			File.WriteAllLines(File_, lines.ToArray());
		}

		public static void SetString(string key, string value) { Write(key, value); }



		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			string s;
			return Read().TryGetValue(key, out s) ? s : defaultValue;
		}


	}

	public static class SystemInfo
	{
		/// As the Windows editor reports it.
		public static string operatingSystem { get { return "Windows (stand-in)"; } }
	}
}
