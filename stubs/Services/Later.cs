// Stands in for no outside service: the game-time delays the service stand-ins share, counted by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubServices
{
	internal sealed class Later
	{
		static readonly List<Later> pending = new List<Later>();
		float left;
		Action action;

		static Later()
		{
			Host.Frame += Tick;
			Host.Resetting += () => pending.Clear();
		}

		// Runs action once after the given game time; 0 means at the next frame hook.
		public static Later After(float seconds, Action action)
		{
			var later = new Later { left = seconds, action = action };
			pending.Add(later);
			return later;
		}

		public void Cancel() { pending.Remove(this); }

		static void Tick(float dt)
		{
			foreach (var later in pending.ToArray())
			{
				later.left -= dt;
				if (later.left <= 0f && pending.Remove(later)) later.action();
			}
		}
	}
}
