// Stands in for DOTween (DG.Tweening): fade, scale and move tweens and sequences, advanced by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Only three eases here, where DOTween itself has many more.
	/// </summary>
	public enum Ease { Linear, OutQuad, OutBack }

	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal static readonly List<Tween> Running = new List<Tween>();
		internal Ease ease = Ease.OutQuad;
		TweenCallback onComplete;

		static Tween()
		{
			Host.Frame += Tick;
			Host.Resetting += () => Running.Clear();
		}

		protected Tween() { Running.Add(this); }

		/// <summary>
		/// SetEase and OnComplete return Tween here, where DOTween's generic versions return the
		/// caller's own tween type, such as Tweener or Sequence.
		/// </summary>
		public Tween SetEase(Ease ease) { this.ease = ease; return this; }

		public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

		// Moves the tween on by dt; returns the time left over after its end, or -1 while it runs.
		internal abstract float Advance(float dt);

		protected void Complete() { onComplete?.Invoke(); }

		static void Tick(float dt)
		{
			foreach (var tween in Running.ToArray())
			{
				if (!Running.Contains(tween)) continue;
				bool done = true;	// a throwing OnComplete still ends its tween
				try { done = tween.Advance(dt) >= 0f; }
				finally { if (done) Running.Remove(tween); }
			}
		}
	}

	public class Tweener : Tween
	{
		readonly UnityEngine.Object target;
		readonly float duration;
		readonly Action begin;
		readonly Action<float> apply;
		float elapsed;
		bool begun;

		internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			this.apply = apply;
		}

		internal override float Advance(float dt)
		{
			if (target == null) return 0f;	// target destroyed: stops without completing
			if (!begun) { begun = true; begin(); }
			elapsed += dt;
			float t = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
			apply(Evaluate(ease, t));
			if (t < 1f) return -1f;
			Complete();
			return elapsed - duration;
		}

		static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
			case Ease.Linear: return t;
			case Ease.OutBack:
				const float s = 1.70158f;
				float u = t - 1f;
				return 1f + u * u * ((s + 1f) * u + s);
			default: return t * (2f - t);
			}
		}
	}

	public class Sequence : Tween
	{
		readonly List<Tween> parts = new List<Tween>();
		int index;

		internal Sequence() { }

		public Sequence Append(Tween tween)
		{
			Running.Remove(tween);
			parts.Add(tween);
			return this;
		}

		internal override float Advance(float dt)
		{
			while (index < parts.Count)
			{
				dt = parts[index].Advance(dt);
				if (dt < 0f) return -1f;
				index++;
			}
			Complete();
			return dt;
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() { return new Sequence(); }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this CanvasGroup group, float to, float duration)
		{
			float from = 0f;
			return new Tweener(group, duration, () => from = group.alpha, k => group.alpha = from + (to - from) * k);
		}

		public static Tweener DOScale(this Transform transform, Vector3 to, float duration)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(transform, duration, () => from = transform.localScale, k => transform.localScale = from + (to - from) * k);
		}

		public static Tweener DOScale(this Transform transform, float to, float duration)
		{
			return transform.DOScale(new Vector3(to, to, to), duration);
		}

		public static Tweener DOMove(this Transform transform, Vector3 to, float duration)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(transform, duration, () => from = transform.position, k => transform.position = from + (to - from) * k);
		}
	}
}
