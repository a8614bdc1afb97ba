// Stand-in for the Unity engine: the player loop. Not part of Unity's API: the host program and
// the tests drive it. A frame runs Start for new scripts, FixedUpdate and the physics step for
// each elapsed Time.fixedDeltaTime, Update, coroutines, LateUpdate, OnPreCull on cameras, OnGUI,
// then the destroys and the level load queued during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> scene = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static float fixedAccum;
		internal static int pendingLevel = -1;

		/// Builds the scene of a level; set by the host.
		public static Action<int> buildLevel;

		/// Set by Application.Quit.
		public static bool quit;

		/// The frame time before Time.timeScale.
		public static float frameTime = 0.02f;

		internal static void Register(GameObject go)
		{
			go.inScene = true;
			scene.Add(go);
		}

		internal static IEnumerable<GameObject> Live()
		{
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed) yield return go;
		}

		/// The live objects of the scene (for the host's printouts).
		public static GameObject[] Objects()
		{
			return new List<GameObject>(Live()).ToArray();
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		/// Clears the scene, the destroys, coroutines and the static engine state.
		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray()) Kill(go);
			scene.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			fixedAccum = 0f;
			frameTime = 0.02f;
			pendingLevel = -1;
			quit = false;
			Application.platform = RuntimePlatform.WindowsEditor;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
		}

		// ---------------------------------------------------------------- messages

		private static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
				if (m != null) break;
			}
			methods[key] = m;
			return m;
		}

		/// Calls the most-derived declaration of the method on the script; false when it has none.
		internal static bool Send(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		private static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject != null && !b.gameObject.destroyed && b.gameObject.activeInHierarchy;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		private static void Broadcast(string name)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (Runs(b) && b.started) Send(b, name, null);
		}

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && c.gameObject.activeInHierarchy) Wake(b);
		}

		/// <summary>
		/// Only Awake is sent here. Unity also sends OnEnable right after Awake to an active,
		/// enabled script, and this stub never sends OnEnable.
		/// </summary>
		private static void Wake(MonoBehaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			Send(b, "Awake", null);
		}

		internal static void AwakePending(GameObject go)
		{
			if (!go.inScene || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			for (int i = 0; i < go.transform.childCount; i++) AwakePending(go.transform.GetChild(i).gameObject);
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour b in Behaviours())
				if (Runs(b) && !b.started)
				{
					b.started = true;
					Send(b, "Start", null);
				}
		}

		// ---------------------------------------------------------------- the frame

		public static void Frame()
		{
			float dt = frameTime * Time.timeScale;
			RunStarts();
			fixedAccum += dt;
			while (fixedAccum >= Time.fixedDeltaTime - 1E-6f && dt > 0f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				RunStarts();
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Time.time += dt;
			RunStarts();
			Broadcast("Update");
			StepCoroutines();
			Broadcast("LateUpdate");
			foreach (MonoBehaviour b in Behaviours())
				if (Runs(b) && b.started && b.camera != null && b.camera.enabled) Send(b, "OnPreCull", null);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Behaviours())
				if (Runs(b) && b.started)
				{
					GUI.matrix = Matrix4x4.identity;
					Send(b, "OnGUI", null);
				}
			GUI.EndFrame();
			Input.EndFrame();
			Time.frameCount++;
			EndOfFrame();
		}

		private static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				foreach (GameObject go in Live())
					if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				coroutines.RemoveAll(c => c.owner == null || c.owner.destroyed);
				Application.loadedLevel = level;
				if (buildLevel != null) buildLevel(level);
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void QueueDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.SetParentLink(null);
				Kill(go);
				return;
			}
			Component c = obj as Component;
			if (c != null && !(c is Transform))
			{
				c.destroyed = true;
				if (c.gameObject != null) c.gameObject.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		/// <summary>
		/// Destroyed objects and their scripts are only flagged and dropped from the scene here,
		/// with no OnDisable or OnDestroy message. Unity calls OnDestroy on each script of a
		/// destroyed object.
		/// </summary>
		private static void Kill(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) Kill(t.gameObject);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			scene.Remove(go);
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			Advance(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}


		private static bool Waiting(Coroutine c)
		{
			if (c.waitFor is WWW) return !((WWW)c.waitFor).isDone;
			if (c.waitFor is Coroutine) return !((Coroutine)c.waitFor).done;
			if (c.waitFor is AsyncOperation) return !((AsyncOperation)c.waitFor).isDone;
			return Time.time < c.waitUntil;
		}

		private static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.stack.Clear(); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = e.Current;
				c.waitFor = y;
				c.waitUntil = 0f;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			c.done = true;
		}

		private static void StepCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner == null || c.owner.destroyed) { coroutines.Remove(c); continue; }
				if (Waiting(c)) continue;
				Advance(c);
				if (c.done) coroutines.Remove(c);
			}
		}

		// ---------------------------------------------------------------- instantiate

		internal static Object Clone(Object original)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) return original.CloneAsset();
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, map);
			AwakePending(copy);
			return go != null ? copy : map[comp];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.activeSelf_ = source.activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentLink(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject = copy;
					copy.components.Add(cc);
					map[c] = cc;
				}
			foreach (Transform t in source.transform.children.ToArray()) CloneTree(t.gameObject, copy.transform, map);
			return copy;
		}

		/// Copies what Unity would serialize: public and [SerializeField] fields, with references
		/// into the copied hierarchy pointing at the copies.
		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					object v = f.GetValue(from);
					Object uo = v as Object;
					Object mapped;
					// Only engine objects are remapped to their copies, and arrays of value types
					// get a new array. Any other reference value is shared between original and
					// copy: a List, or an array of strings or engine objects (whose elements are
					// not remapped). Unity's Instantiate serializes such lists and arrays into new
					// ones that point into the copied hierarchy.
					if (!ReferenceEquals(uo, null) && map.TryGetValue(uo, out mapped)) v = mapped;
					else if (v is Array && v.GetType().GetElementType().IsValueType) v = ((Array)v).Clone();
					f.SetValue(to, v);
				}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The required type is ignored in this stub. Unity adds the required component when the
		/// script is added.
		/// </summary>
		public RequireComponent(Type t) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// An operation is always done in this stub, so a coroutine that yields one resumes on the
		/// next frame. In Unity it waits until the load has finished.
		/// </summary>
		public bool isDone = true;
	}
}
