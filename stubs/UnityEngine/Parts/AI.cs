// Stands in for Unity's navigation (UnityEngine.AI): an agent walks straight at its destination on a flat mesh.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshObstacle : Behaviour
	{
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public int agentTypeID;
		public NavMeshPathStatus pathStatus = NavMeshPathStatus.PathComplete;
		Vector3 destination;
		bool hasPath;

		static readonly List<NavMeshAgent> walking = new List<NavMeshAgent>();

#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Hook()
		{
			Host.Frame += Tick;
			Host.Resetting += () => walking.Clear();
		}
#pragma warning restore CA2255

		// like Unity, only an enabled agent on an active object takes a destination
		public bool SetDestination(Vector3 target)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			destination = target;
			hasPath = true;
			if (!walking.Contains(this)) walking.Add(this);
			return true;
		}

		// each frame an enabled agent (a disabled one drops its path, as in Unity) moves across the ground (x, z) toward its destination at speed and turns to face its way
		static void Tick(float dt)
		{
			foreach (var a in walking.ToArray())
			{
				if (a == null || !a.hasPath) continue;
				if (!a.enabled || !a.gameObject.activeInHierarchy) { a.hasPath = false; continue; }
				var t = a.transform;
				var pos = t.position;
				var to = new Vector3(a.destination.x - pos.x, 0, a.destination.z - pos.z);
				float dist = to.magnitude, step = a.speed * dt;
				if (dist <= step) { t.position = new Vector3(a.destination.x, pos.y, a.destination.z); a.hasPath = false; continue; }
				t.position = pos + to * (step / dist);
				t.rotation = Quaternion.LookRotation(to);
			}
			walking.RemoveAll(a => a == null || !a.hasPath);
		}
	}
}
