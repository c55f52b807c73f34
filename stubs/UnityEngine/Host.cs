// Stands in for the Unity player itself: the frame loop, scene loading, resources and input that the host program drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;
		public static event Action<float> Frame;
		public static event Action<float> PhysicsStep;
		public static event Action Resetting;
		public static string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static TextWriter Out = Console.Out;
		public static readonly Dictionary<string, string> Showing = new Dictionary<string, string>();
		public static string ActiveScene { get; private set; } = "";

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<(Object obj, double due)> pending = new List<(Object, double)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static bool building;

		public static void Print(string line) => Out.WriteLine(line);
		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void RegisterResource(string path, Object asset) => resources[path] = asset;
		public static GameObject NewPrefab(string name) => new GameObject(name) { assetRoot = true };
		public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.IsAsset).ToArray();

		public static void PointerDown(float x, float y) => Input.Press(x, y);
		public static void PointerMove(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
		public static void PointerUp() => Input.Release();

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Step();
		}

		public static void Step()
		{
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (var b in list)
				if (b.Live && !b.started) { b.started = true; b.Message("Start"); }
			if (Time.timeScale > 0) // as in Unity, no fixed steps while time is stopped
			{
				// Exactly one FixedUpdate and one physics step run per frame, each given the
				// frame's deltaTime; Unity instead runs FixedUpdate on its own fixed timestep
				// (0.02 s by default), so a frame can hold none or several.
				Broadcast(list, "FixedUpdate");
				Raise(PhysicsStep);
			}
			Broadcast(behaviours.ToArray(), "Update");
			RunCoroutines(false);
			Raise(Frame);
			Broadcast(behaviours.ToArray(), "LateUpdate");
			RunCoroutines(true);
			FlushDestroys();
			foreach (AsyncOperation op in loading.ToArray()) op.Tick();
			loading.RemoveAll(op => op.isDone);
			Time.now += Time.deltaTime;
			Time.unscaledNow += FrameTime;
			Time.frames++;
			Input.EndFrame();
		}

		static void FlushDestroys()
		{
			foreach (var p in pending.Where(p => p.due <= Time.now + 1e-5).ToList())
			{
				pending.Remove(p);
				DestroyNow(p.obj);
			}
		}

		static void Broadcast(MonoBehaviour[] list, string message)
		{
			foreach (var b in list)
				if (b.started && b.Live) b.Message(message);
		}

		static void Raise(Action<float> hooks)
		{
			if (hooks == null) return;
			float dt = Time.deltaTime;
			foreach (Action<float> h in hooks.GetInvocationList())
			{
				try { h(dt); }
				catch (Exception e) { Report(e); }
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (Object.Dead(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.endOfFrame != endOfFrame) continue;
				if (!endOfFrame && (c.frame == Time.frames || !c.Ready())) continue;
				c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static object Call(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}

		internal static void Report(Exception e) => Console.Error.WriteLine(e);

		internal static void Register(GameObject g) => objects.Add(g);

		// Runs Awake/OnEnable/OnDisable as needed on everything under g after its activity changed.
		internal static void RefreshHierarchy(GameObject g)
		{
			foreach (Transform t in g.transform.SelfAndDescendants().ToArray())
				foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
					mb.Refresh();
		}

		internal static void QueueDestroy(Object obj, float delay) => pending.Add((obj, Time.now + delay));

		internal static void DestroyNow(Object obj)
		{
			if (Object.Dead(obj)) return;
			if (obj is GameObject g)
			{
				GameObject[] all = g.transform.SelfAndDescendants().Select(t => t.gameObject).ToArray();
				MonoBehaviour[] mbs = all.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
				foreach (var mb in mbs) if (mb.onState) { mb.onState = false; mb.Message("OnDisable"); }
				foreach (var mb in mbs) if (mb.awoken) mb.Message("OnDestroy");
				g.transform.Detach();
				foreach (GameObject o in all)
				{
					o.destroyed = true;
					foreach (Component c in o.components) c.destroyed = true;
				}
				objects.RemoveAll(o => o.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onState) { mb.onState = false; mb.Message("OnDisable"); }
					if (mb.awoken) mb.Message("OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene not registered: " + name);
			foreach (GameObject g in SceneObjects())
				if (g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
			pending.RemoveAll(p => Object.Dead(p.obj));
			ActiveScene = name;
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (MonoBehaviour mb in behaviours.ToArray()) mb.Refresh();
			FlushDestroys(); // what Awake destroyed (duplicate singletons) goes before any Start
		}

		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); loading.Clear();
			pending.Clear(); scenes.Clear(); resources.Clear(); Showing.Clear();
			ActiveScene = "";
			building = false;
			Time.now = Time.unscaledNow = 0; Time.frames = 0; Time.timeScale = 1;
			Random.Reseed();
			Input.Clear();
			Debug.logger.logEnabled = true;
			Resetting?.Invoke();
		}
	}
}
