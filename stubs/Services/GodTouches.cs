// Stands in for GodTouches (GodTouches.GodTouch): one touch read from the engine's pointer.
using UnityEngine;

namespace GodTouches
{
	public enum GodPhase { None, Began, Moved, Stationary, Ended }

	public static class GodTouch
	{
		static Vector3 lastPosition;

		static GodTouch()
		{
			Host.Frame += dt => lastPosition = Input.mousePosition;
			Host.Resetting += () => lastPosition = Vector3.zero;
		}

		public static GodPhase GetPhase()
		{
			// Only the mouse is read here, where GodTouch reads touches on mobile devices.
			if (Input.GetMouseButtonDown(0)) return GodPhase.Began;
			if (Input.GetMouseButtonUp(0)) return GodPhase.Ended;
			if (Input.GetMouseButton(0)) return Input.mousePosition != lastPosition ? GodPhase.Moved : GodPhase.Stationary;
			return GodPhase.None;
		}
	}
}
