// Stands in for the Unity engine's object cloning behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Copier
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Copy(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			bool held = Host.building;
			Host.building = true; // no Awake until every field is in place
			GameObject root;
			try
			{
				root = CloneTree(source, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
				root.name = source.name + "(Clone)";
				Transform rt = root.transform;
				if (parent != null) rt.SetParent(parent, placed);
				if (placed) { rt.position = position; rt.rotation = rotation; }
			}
			finally { Host.building = held; }
			Host.RefreshHierarchy(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			g.tag = src.tag; g.active = src.active;
			Transform s = src.transform, t = g.transform;
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
			if (s is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
			map[src] = g; map[s] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(nc);
				if (nc is MonoBehaviour mb) Host.behaviours.Add(mb);
				map[c] = nc;
			}
			foreach (Transform child in s.children)
				CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return g;
		}

		// Fields that a copy takes over: serialized ones for game scripts, every field for the stand-ins' own types.
		static FieldInfo[] CopiedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// A public field of a type that is neither primitive, List, Dictionary nor
					// [Serializable] keeps the original's reference in the copy here (CopyValue
					// hands back the same object), while Unity does not serialize such a field and
					// leaves the new object's own initial value in it.
					if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || IsDictionary(f.FieldType))) continue;
					list.Add(f);
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		static bool IsDictionary(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>);

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in CopiedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
			if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabled;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
				case string _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || IsDictionary(t)))
			{
				var list = (IEnumerable)v;
				object copy = Activator.CreateInstance(t);
				if (copy is IDictionary d)
					foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = CopyValue(e.Value, map);
				else
					foreach (object e in list) ((IList)copy).Add(CopyValue(e, map));
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Object).Assembly)
			{
				object copy = t.IsValueType ? v : Activator.CreateInstance(t, true); // a boxed struct is already a copy
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
