// Stand-in for the Unity engine: rigid bodies, colliders and collisions. A Rigidbody integrates
// its forces and torques each physics step, with gravity unless kinematic; a flat floor at y = 0
// stops bodies sinking below it. Nothing else collides: Physics.Raycast hits nothing, and a
// collision happens only when the host calls Physics.Collide (stand-in API).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		public Quaternion inertiaTensorRotation = Quaternion.identity;
		public bool isKinematic;
		public bool useGravity = true;
		public CollisionDetectionMode collisionDetectionMode;
		internal float maxAngularVelocity = 7f;
		private Vector3 inertia;
		private bool inertiaSet;
		private Vector3 force;
		private Vector3 torque;

		/// Set by a script; until then it follows the mass.
		public Vector3 inertiaTensor
		{
			get { return inertiaSet ? inertia : Vector3.one * (mass * 0.1f); }
			set { inertia = value; inertiaSet = true; }
		}

		/// The centre of mass is local to the position and rotation, not the scale, as in Unity.
		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		public void AddRelativeForce(Vector3 f) { force += transform.TransformDirection(f); }
		public void AddRelativeTorque(Vector3 t) { torque += transform.TransformDirection(t); }

		/// A force at a world point: the force plus its torque about the centre of mass.
		public void AddForceAtPosition(Vector3 f, Vector3 position)
		{
			force += f;
			torque += Vector3.Cross(position - worldCenterOfMass, f);
		}

		internal void Step(float dt)
		{
			Vector3 f = force, t = torque;
			force = torque = Vector3.zero;
			if (isKinematic) return;
			float m = mass > 0f ? mass : 1f;
			Vector3 acc = f / m;
			if (useGravity) acc += Physics.gravity;
			velocity = (velocity + acc * dt) / (1f + drag * dt);

			Quaternion r = transform.rotation * inertiaTensorRotation;
			Quaternion ri = Quaternion.Inverse(r);
			Vector3 i = inertiaTensor;
			Vector3 tl = ri * t;
			Vector3 wl = ri * angularVelocity;
			wl.x += dt * tl.x / (i.x > 0f ? i.x : 1f);
			wl.y += dt * tl.y / (i.y > 0f ? i.y : 1f);
			wl.z += dt * tl.z / (i.z > 0f ? i.z : 1f);
			angularVelocity = (r * wl) / (1f + angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;

			Vector3 com = worldCenterOfMass + velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation);
			transform.position += com - worldCenterOfMass;

			Vector3 p = transform.position;
			if (p.y < 0f)
			{
				// the floor: no sinking, sliding friction, and the contact damps the spin
				p.y = 0f;
				transform.position = p;
				if (velocity.y < 0f) velocity.y = 0f;
				Vector3 h = new Vector3(velocity.x, 0f, velocity.z);
				float slow = 0.5f * -Physics.gravity.y * dt;
				h = h.magnitude > slow ? h - h.normalized * slow : Vector3.zero;
				velocity = new Vector3(h.x, velocity.y, h.z);
				angularVelocity *= Mathf.Max(0f, 1f - 5f * dt);
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.rigidbody != null) return t.gameObject.rigidbody;
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null || sharedMesh.vertices.Length == 0) return base.bounds;
				return Mesh.WorldBounds(sharedMesh, transform);
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Collider collider { get { return contacts.Length > 0 ? contacts[0].otherCollider : null; } }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, Mathf.Infinity); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			return false;
		}

		public static void IgnoreCollision(Collider a, Collider b) { }

		internal static void Step(float dt)
		{
			foreach (GameObject go in Engine.Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Rigidbody) ((Rigidbody)c).Step(dt);
		}

		/// Stand-in API: the collision messages the engine would send when a hits b at the relative
		/// velocity: OnCollisionEnter, then OnCollisionStay, to a's object and to the object of a's
		/// rigidbody.
		public static void Collide(Collider a, Collider b, Vector3 relativeVelocity)
		{
			Collision c = new Collision();
			c.relativeVelocity = relativeVelocity;
			ContactPoint p = new ContactPoint();
			p.thisCollider = a;
			p.otherCollider = b;
			p.point = a.transform.position;
			p.normal = Vector3.up;
			c.contacts = new[] { p };
			List<GameObject> targets = new List<GameObject> { a.gameObject };
			Rigidbody rb = a.attachedRigidbody;
			if (rb != null && rb.gameObject != a.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject go in targets) go.SendMessage("OnCollisionEnter", c, SendMessageOptions.DontRequireReceiver);
			foreach (GameObject go in targets) go.SendMessage("OnCollisionStay", c, SendMessageOptions.DontRequireReceiver);
		}
	}
}
