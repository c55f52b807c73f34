// Builders' helpers: make scene objects and prefab assets with their components, and set inspector fields.
using System;
using System.Reflection;
using UnityEngine;

public static class Make
{
	/// <summary>
	/// Set pairs this with DeclaredOnly, so each class level is searched only for its own public
	/// and private instance members, which lets private fields of base classes be found.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	public static GameObject Obj(string name, GameObject parent = null, params Type[] comps)
	{
		// A RectTransform is passed to the constructor because new GameObject(name) starts with a
		// plain Transform; the loop below skips it so it is not added a second time.
		var go = Array.IndexOf(comps, typeof(RectTransform)) >= 0 ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// worldPositionStays is false, so the child keeps the local position, rotation and scale
		// it has.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		foreach (var t in comps) if (t != typeof(RectTransform)) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Unlike Obj there is no parent and no RectTransform special case: every given type goes
	/// through AddComponent.
	/// </summary>
	public static GameObject Prefab(string name, params Type[] comps)
	{
		var go = Host.NewPrefab(name);
		foreach (var t in comps) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// Walks from the runtime type up through its base types, checking a field before a writable
	/// property at each level; the first match gets the converted value and the target is returned
	/// for chaining, and when no level has a match MissingFieldException is thrown.
	/// </summary>
	public static T Set<T>(T target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, All | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, Conv(value, f.FieldType)); return target; }
			var p = t.GetProperty(field, All | BindingFlags.DeclaredOnly);
			if (p != null && p.CanWrite) { p.SetValue(target, Conv(value, p.PropertyType)); return target; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	// arrays given as object[] / Component[] become the field's element type
	static object Conv(object v, Type to)
	{
		// The array rule comes first, so an object[] of GameObjects bound for a Component[] field
		// is rebuilt element by element through the GameObject rule. A GameObject for a Component
		// type becomes its component of that type, a non-enum value for an enum goes through
		// Enum.ToObject, and a convertible of another primitive type goes through
		// Convert.ChangeType, so int 3 into a float field becomes 3f; anything else passes
		// unchanged.
		if (v is Array a && to.IsArray && !to.IsInstanceOfType(v))
		{
			var r = Array.CreateInstance(to.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(Conv(a.GetValue(i), to.GetElementType()), i);
			return r;
		}
		if (v is GameObject g && typeof(Component).IsAssignableFrom(to)) return g.GetComponent(to);
		if (v != null && to.IsEnum && !(v.GetType().IsEnum)) return Enum.ToObject(to, v);
		if (v is IConvertible && to.IsPrimitive && v.GetType() != to) return Convert.ChangeType(v, to);
		return v;
	}

	public static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }

	// A video clip of the given seconds at 30 frames a second.
	public static UnityEngine.Video.VideoClip Video(string name, float length) { return new UnityEngine.Video.VideoClip(name, length, (ulong)(length * 30)); }

	public static Sprite Sprite(string name) { return new Sprite(name); }

	public static TMPro.TextMeshProUGUI Text(GameObject parent, string name, string text = "")
	{
		var t = Obj(name, parent, typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// Only an Image is added, with no Button component, so nothing here wires a click handler.
	/// </summary>
	public static GameObject Button(GameObject parent, string name)
	{
		var go = Obj(name, parent, typeof(RectTransform));
		go.AddComponent<UnityEngine.UI.Image>();
		return go;
	}

	// Shared prefabs (both battle and result scenes use them).
	// A popup asset: PopupScript on the root, pressed as `click NAME(Clone) ButtonN`; labels "ButtonN" show each choice.
	public static GameObject Popup(string name, string title, string setumei, params string[] buttons)
	{
		// Every choice gets a ButtonN text, but only Button1 onward are stored on PopupScript
		// through Set: a three-choice popup fills Button1Label and Button2Label, leaves Button0's
		// text unassigned, and throws if PopupScript lacks such a field.
		var p = Prefab(name, typeof(PopupScript));
		var sc = p.GetComponent<PopupScript>();
		sc.TitleLabel = Text(p, "Title", title);
		sc.SetumeiLabel = Text(p, "Setumei", setumei);
		for (int i = 0; i < buttons.Length; i++)
		{
			var l = Text(p, "Button" + i, buttons[i]);
			if (i > 0) Set(sc, "Button" + i + "Label", l);
		}
		return p;
	}

	// A black full-screen fade (CanvasGroup + FadeCanvasScript) named "Fade".
	public static FadeCanvasScript Fade(GameObject parent)
	{
		var go = Obj("Fade", parent, typeof(RectTransform), typeof(CanvasGroup), typeof(FadeCanvasScript));
		// Alpha is 1 at creation, so the fade starts fully covering its parent canvas.
		go.GetComponent<CanvasGroup>().alpha = 1f;
		return go.GetComponent<FadeCanvasScript>();
	}

	// The story prefab (StageStartStoryScript) "StoryObj": OnTap, SkipButtonOn, TutoKyoukaButtonOn, TutoUpButtonOn, TutoModoruButtonOn.
	public static GameObject Story()
	{
		var p = Prefab("StoryObj", typeof(StageStartStoryScript));
		var sc = p.GetComponent<StageStartStoryScript>();
		sc.TextMesh = Text(p, "StoryText");
		sc.TouchLabelObj = Text(p, "TouchLabel", "タップ").gameObject;
		sc.SkipObj = Text(p, "Skip", "スキップ").gameObject;
		sc.BackImageObj = Button(p, "BackImage");
		// The tutorial pieces and TutoBack start inactive through Hidden, while the story text,
		// touch label, skip label and back image start active.
		sc.KyoukaObj = Hidden(Text(p, "TutoKyouka", "強化").gameObject);
		sc.PowerUpMaskObj = Hidden(Text(p, "TutoUp", "強化する").gameObject);
		sc.TamasiiMaskObj = Hidden(Text(p, "TutoTamasii", "魂").gameObject);
		sc.ModoruMaskObj = Hidden(Text(p, "TutoModoru", "戻る").gameObject);
		sc.BackButtonObj = Hidden(Button(p, "TutoBack"));
		return p;
	}

	/// <summary>
	/// The same object is returned so a creation call can be wrapped inline.
	/// </summary>
	public static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
}
