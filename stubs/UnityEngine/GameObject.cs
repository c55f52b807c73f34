// Stands in for the Unity engine's GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keepOnLoad, assetRoot;
		public Transform transform { get; private set; }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Contains(typeof(RectTransform));
			transform = rect ? new RectTransform() : new Transform();
			Attach(transform);
			Host.Register(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal bool IsAsset => transform.root.gameObject.assetRoot;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;
		public GameObject gameObject => this;

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Host.RefreshHierarchy(this);
		}

		internal void Attach(Component c) { c.owner = this; components.Add(c); }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb) { Host.behaviours.Add(mb); mb.Refresh(); }
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		// Calls the named method (no argument or one) on every MonoBehaviour of this object.
		public void SendMessage(string methodName, object value = null)
		{
			bool found = false;
			foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), methodName, true);
				if (m == null) continue;
				found = true;
				Host.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			if (rooted) parts = parts.Skip(1).ToArray();
			foreach (GameObject g in Host.SceneObjects())
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				Transform t = g.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!rooted || t.parent == null)) return g;
			}
			return null;
		}

		/// <summary>
		/// A tag that no object carries gives null here even when it is not defined, unlike Unity,
		/// which throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) =>
			Host.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
	}
}
