// Stand-in for the Unity engine: objects, game objects, components and behaviours. A destroyed
// object compares equal to null, as in Unity; Destroy takes effect at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string name_ = string.Empty;
		internal bool destroyed;
		internal bool keepOnLoad;
		private static int nextId = 1;
		private readonly int id = nextId++;

		public virtual string name { get { return name_; } set { name_ = value; } }


		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn) return true;
			if (bn) return a.destroyed;
			if (an) return b.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!ReferenceEquals(obj, null)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!ReferenceEquals(obj, null)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null && obj is Component) go = ((Component)obj).gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
			else if (!ReferenceEquals(obj, null)) obj.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Engine.Clone(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : (o is Component ? ((Component)o).transform : null);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }


		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Engine.Live())
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		/// Copy for Instantiate of a plain asset (mesh, material, ...).
		internal virtual Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.destroyed = false; o.keepOnLoad = false; return o; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private Transform transform_;
		internal bool activeSelf_ = true;
		internal bool inScene;

		/// <summary>
		/// Any string can be set here; Unity throws when the tag is not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		/// An object of the scene (live) or an asset such as a prefab (not live).
		internal GameObject(string name, bool live)
		{
			this.name = name;
			transform_ = new Transform();
			transform_.gameObject = this;
			components.Add(transform_);
			if (live) Engine.Register(this);
		}

		public Transform transform { get { return transform_; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelf_; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform_; t != null; t = t.parent)
					if (!t.gameObject.activeSelf_) return false;
				return true;
			}
		}

		/// Unity 4's legacy flag: sets this object and its children.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActiveRecursively(value); }
		}


		public void SetActiveRecursively(bool value)
		{
			activeSelf_ = value;
			for (int i = 0; i < transform_.childCount; i++) transform_.GetChild(i).gameObject.SetActiveRecursively(value);
			if (value) Engine.AwakePending(this);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Engine.Live())
					if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Engine.Live())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here; Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.Live())
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}


		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			// Every type other than Sphere gets a BoxCollider here and the mesh is a new empty
			// one; Unity gives a capsule and a cylinder a CapsuleCollider, a plane a MeshCollider,
			// and fills the mesh with the primitive's shape.
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (inScene) Engine.Added(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			return t == null ? null : AddComponent(t);
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T) list.Add((T)c);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			// Inactive children are searched too here; Unity returns a component only from an
			// active game object.
			T c = GetComponent<T>();
			if (c != null) return c;
			for (int i = 0; i < transform_.childCount; i++)
			{
				c = transform_.GetChild(i).gameObject.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			// Components of inactive children are included here; Unity's GetComponentsInChildren
			// leaves them out unless asked to include inactive ones.
			List<T> list = new List<T>(GetComponents<T>());
			for (int i = 0; i < transform_.childCount; i++) list.AddRange(transform_.GetChild(i).gameObject.GetComponentsInChildren<T>());
			return list.ToArray();
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }

		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Engine.Send((MonoBehaviour)c, method, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}


		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public class Component : Object
	{
		private GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
		public Transform transform { get { return gameObject_ == null ? null : gameObject_.transform; } }

		public override string name
		{
			get { return gameObject_ == null ? base.name : gameObject_.name; }
			set { if (gameObject_ == null) base.name = value; else gameObject_.name = value; }
		}

		public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

		public T GetComponent<T>() where T : Component { return gameObject_.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject_.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return gameObject_.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject_.GetComponents(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject_.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject_.GetComponentsInChildren<T>(); }

		public void SendMessage(string method) { gameObject_.SendMessage(method); }
		public void SendMessage(string method, object value) { gameObject_.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions options) { gameObject_.SendMessage(method, value, options); }

		public Renderer renderer { get { return gameObject_.renderer; } }
		public Rigidbody rigidbody { get { return gameObject_.rigidbody; } }
		public Collider collider { get { return gameObject_.collider; } }
		public AudioSource audio { get { return gameObject_.audio; } }
		public Camera camera { get { return gameObject_.camera; } }
		public Light light { get { return gameObject_.light; } }
		public GUITexture guiTexture { get { return gameObject_.guiTexture; } }
		public GUIText guiText { get { return gameObject_.guiText; } }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: changing it calls no OnEnable or OnDisable, as setting enabled on a
		/// MonoBehaviour does in Unity.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object waitFor;
		internal float waitUntil;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}
}
