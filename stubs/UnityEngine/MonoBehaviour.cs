// Stands in for the Unity engine's MonoBehaviour (lifecycle messages, coroutines) and its yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done, endOfFrame;
		internal object waitingOn;
		internal double resumeAt;
		internal int frame;

		// Runs the routine up to its next yield; records what it waits for.
		internal void Advance()
		{
			frame = Time.frames;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Host.Report(e); more = false; }
			if (!more || Object.Dead(owner))
			{
				done = true;
				foreach (Coroutine waiter in Host.coroutines.ToArray()) // whoever waits on this one resumes at once
					if (!waiter.done && waiter.waitingOn == this && !Object.Dead(waiter.owner) && waiter.owner.gameObject.activeInHierarchy) waiter.Advance();
				return;
			}
			object y = routine.Current;
			waitingOn = y is IEnumerator inner ? owner.StartCoroutine(inner) : y;
			if (y is WaitForSeconds w) resumeAt = Time.now + w.seconds;
			endOfFrame = y is WaitForEndOfFrame;
		}

		// True when what it waits for (other than the end of the frame) is over.
		internal bool Ready()
		{
			switch (waitingOn)
			{
				case WaitForSeconds _: return Time.now >= resumeAt - 1e-5;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onState, started;

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// The most derived instance method of that name, private or public; lifecycle calls take no parameters.
		internal static MethodInfo FindMethod(Type type, string name, bool anyArity = false)
		{
			var key = (type, anyArity ? name + "/*" : name);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && (m.GetParameters().Length == 0 || anyArity && m.GetParameters().Length == 1)) { found = m; break; }
			methods[key] = found;
			return found;
		}

		internal void Message(string name)
		{
			MethodInfo m = FindMethod(GetType(), name);
			if (m == null) return;
			object r = Host.Call(this, m, null);
			if (r is IEnumerator e && name == "Start") StartCoroutine(e);
		}

		internal bool Live => !destroyed && owner != null && enabled && owner.activeInHierarchy && !owner.IsAsset;

		// Brings Awake/OnEnable/OnDisable up to date with the object's state.
		internal void Refresh()
		{
			if (destroyed || owner == null || owner.IsAsset || Host.building) return;
			bool act = owner.activeInHierarchy;
			if (act && !awoken) { awoken = true; Message("Awake"); }
			bool live = Live;
			if (live && !onState) { onState = true; Message("OnEnable"); }
			else if (!live && onState) { onState = false; Message("OnDisable"); }
			if (!owner.activeInHierarchy) StopAllCoroutines();
		}

		internal override void OnEnabledChanged() => Refresh();

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName, true);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(e, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (owner == null || !owner.activeInHierarchy || owner.IsAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
			Host.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) => Host.coroutines.ForEach(c => { if (c.owner == this && c.routine == routine) c.done = true; });
		public void StopCoroutine(string methodName) => Host.coroutines.ForEach(c => { if (c.owner == this && c.methodName == methodName) c.done = true; });
		public void StopAllCoroutines() => Host.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });

	}
}
