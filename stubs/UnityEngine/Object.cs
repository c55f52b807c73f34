// Stands in for the Unity engine's UnityEngine.Object (lifetime, Destroy, Instantiate, Find).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;
		public virtual string name { get => objName; set => objName = value; }

		internal static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool da = Dead(a), db = Dead(b);
			return da || db ? da && db : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		/// <summary>
		/// Hashes by reference; Unity returns the instance ID, and this class keeps no instance ID.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives only the name, while Unity's ToString gives the name followed by the type in
		/// parentheses.
		/// </summary>
		public override string ToString() => name;

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Host.QueueDestroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) => Copier.Copy(original, null, false, default, default);
		public static Object Instantiate(Object original, Transform parent) => Copier.Copy(original, parent, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Copier.Copy(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Copier.Copy(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		public static Object FindObjectOfType(Type type) => FindObjects(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		static Object[] FindObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
				return Host.SceneObjects().Where(g => g.activeInHierarchy).ToArray();
			return Host.SceneObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c)).ToArray();
		}
	}
}
