// Stands in for Unity's 3D physics: Rigidbody, the Collider family, Collision and the per-step overlap messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public float mass = 1f;
		public bool isKinematic;
		public float sleepThreshold = 0.005f;

		public void AddForce(Vector3 force) { velocity += force * (Time.deltaTime / mass); }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Vector3 center;

		// half extents of the world AABB for lossy scale s and rotation r
		internal virtual Vector3 WorldExtents(Vector3 s, Quaternion r) { return Vector3.zero; }

		internal Rigidbody Body()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var rb = t.gameObject.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		internal static Vector3 Box(Vector3 h, Quaternion r)
		{
			return Abs(r * new Vector3(h.x, 0, 0)) + Abs(r * new Vector3(0, h.y, 0)) + Abs(r * new Vector3(0, 0, h.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
		internal override Vector3 WorldExtents(Vector3 s, Quaternion r) { return Box(Abs(new Vector3(size.x * s.x, size.y * s.y, size.z * s.z)) * 0.5f, r); }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Vector3 WorldExtents(Vector3 s, Quaternion r)
		{
			float e = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Vector3(e, e, e);
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		internal override Vector3 WorldExtents(Vector3 s, Quaternion r)
		{
			float rr = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
			return Box(new Vector3(rr, Math.Max(height * 0.5f * Math.Abs(s.y), rr), rr), r);
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Transform transform;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		class Shape { public Collider c; public Rigidbody rb; public Vector3 min, max; }

		class PairEq : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) a, (Collider, Collider) b) { return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2); }
			public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
		}

		// pairs touching after the last step; value: true for a trigger pair
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new PairEq());
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Hook()
		{
			Host.PhysicsStep += Step;
			Host.Resetting += () => touching.Clear();
		}
#pragma warning restore CA2255

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		/// <summary>
		/// Unlike Unity, this step applies no gravity and no collision response: bodies only drift
		/// by velocity and drag, and bodies that overlap pass through each other.
		/// </summary>
		static void Step(float dt)
		{
			var shapes = new List<Shape>();
			foreach (var go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				var rb = go.GetComponent<Rigidbody>();
				if (rb != null && !rb.isKinematic)
				{
					rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
					float v = rb.velocity.magnitude;
					if (0.5f * v * v < rb.sleepThreshold) rb.velocity = Vector3.zero;
					rb.transform.position += rb.velocity * dt;
				}
			}
			foreach (var go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.GetComponents<Collider>())
				{
					if (!c.enabled) continue;
					var t = c.transform;
					var s = t.lossyScale;
					var mid = t.position + t.rotation * new Vector3(c.center.x * s.x, c.center.y * s.y, c.center.z * s.z);
					var e = c.WorldExtents(s, t.rotation);
					shapes.Add(new Shape { c = c, rb = c.Body(), min = mid - e, max = mid + e });
				}
			}
			var now = new Dictionary<(Collider, Collider), bool>(new PairEq());
			var events = new List<(Shape, Shape, string)>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape a = shapes[i], b = shapes[j];
					if (a.rb == null && b.rb == null) continue;
					if (ReferenceEquals(a.rb, b.rb) || ReferenceEquals(a.c.gameObject, b.c.gameObject)) continue;
					bool trig = a.c.isTrigger || b.c.isTrigger;
					if (!trig && (a.rb == null || a.rb.isKinematic) && (b.rb == null || b.rb.isKinematic)) continue;
					// Overlap is tested on world axis-aligned boxes around each collider, so
					// spheres, capsules and rotated boxes touch sooner than Unity's exact shapes
					// would.
					if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
					var key = (a.c, b.c);
					now[key] = trig;
					bool was = touching.TryGetValue(key, out bool wasTrig) && wasTrig == trig;
					// Trigger pairs get only an enter message here and an exit later; Unity also
					// sends OnTriggerStay on every step, which this stub never does.
					if (trig) { if (!was) events.Add((a, b, "OnTriggerEnter")); }
					else events.Add((a, b, was ? "OnCollisionStay" : "OnCollisionEnter"));
				}
			foreach (var kv in touching)
			{
				if (now.ContainsKey(kv.Key) || !Live(kv.Key.Item1) || !Live(kv.Key.Item2)) continue;
				var a = kv.Key.Item1; var b = kv.Key.Item2;
				events.Add((new Shape { c = a, rb = a.Body() }, new Shape { c = b, rb = b.Body() }, kv.Value ? "OnTriggerExit" : "OnCollisionExit"));
			}
			touching = now;
			foreach (var (a, b, name) in events)
			{
				if (name.StartsWith("OnTrigger"))
				{
					Send(a.c.gameObject, name, b.c);
					Send(b.c.gameObject, name, a.c);
				}
				else
				{
					// A single contact at the centre of the two boxes' overlap; Unity reports
					// points on the colliders' actual surfaces.
					var p = new ContactPoint { point = new Vector3(Mid(a.min.x, a.max.x, b.min.x, b.max.x), Mid(a.min.y, a.max.y, b.min.y, b.max.y), Mid(a.min.z, a.max.z, b.min.z, b.max.z)) };
					Send(a.c.gameObject, name, Hit(b, p));
					Send(b.c.gameObject, name, Hit(a, p));
				}
			}
		}

		static float Mid(float a0, float a1, float b0, float b1) { return (Math.Max(a0, b0) + Math.Min(a1, b1)) * 0.5f; }

		static Collision Hit(Shape other, ContactPoint p)
		{
			return new Collision { gameObject = other.c.gameObject, collider = other.c, transform = other.c.transform, contacts = new[] { p } };
		}

		// calls the message on every MonoBehaviour of go that declares it (any access), enabled or not; an exception is reported and the step goes on
		static void Send(GameObject go, string name, object arg)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (var mb in go.GetComponents<MonoBehaviour>())
			{
				var type = mb.GetType();
				if (!methods.TryGetValue((type, name), out var m))
				{
					for (var t = type; t != null && m == null; t = t.BaseType)
						foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							var ps = cand.GetParameters();
							if (cand.Name == name && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)))) { m = cand; break; }
						}
					methods[(type, name)] = m;
				}
				if (m == null) continue;
				try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
				catch (TargetInvocationException e) { Host.Report(e.InnerException); }
			}
		}
	}
}
