// Stands in for the Unity engine's Input (one pointer fed by the host) and KeyCode.
namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static bool pressed, downNow, upNow;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && downNow;
		public static bool GetMouseButton(int button) => button == 0 && pressed;
		public static bool GetMouseButtonUp(int button) => button == 0 && upNow;
		/// <summary>
		/// Every key reads as released in this stub, unlike Unity, which reports the key's real
		/// state.
		/// </summary>
		public static bool GetKey(KeyCode key) => false;

		internal static void Press(float x, float y) { mousePosition = new Vector3(x, y, 0); pressed = downNow = true; }
		internal static void Release() { if (pressed) upNow = true; pressed = false; }
		internal static void EndFrame() { downNow = upNow = false; }
		internal static void Clear() { pressed = downNow = upNow = false; mousePosition = Vector3.zero; }
	}
}
