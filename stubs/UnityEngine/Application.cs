// Stands in for the Unity engine's Application, Screen and their platform enums.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

	public static class Application
	{
		/// <summary>
		/// These are plain settable fields here, where Unity's platform, reachability, language,
		/// data path and identifier are read-only properties.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.Japanese;
		public static string persistentDataPath = Path.GetFullPath("savedata");
		public static string identifier = "com.example.game";
		public static int targetFrameRate = -1;
		public static void OpenURL(string url) => Host.Print("OpenURL " + url);
		public static void Quit() => Host.Print("Quit");
	}

	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
		public static float dpi => 480f;
	}
}
