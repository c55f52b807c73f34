// Stands in for Unity's platform bridges: AndroidJavaClass calls, Unity Analytics custom events and the Social (GameCenter / Play Games) API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		readonly string className;

		public AndroidJavaClass(string className) { this.className = className; }

		// the plug-in is not here: the call is printed, its answer comes back through the host's `send`
		public void CallStatic(string methodName, params object[] args)
		{
			Host.Print("AndroidJavaClass " + className + "." + methodName + "(" + string.Join(", ", args.Select(a => (a ?? "null").ToString().Replace("\n", "\\n"))) + ")");
		}
	}

	public static class Social
	{
		public static readonly SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();

#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Hook() { Host.Resetting += () => localUser.authenticated = false; }
#pragma warning restore CA2255

		public static void ShowLeaderboardUI()
		{
			Host.Print("Leaderboard shown");
			Host.Showing["leaderboard"] = "leaderboard";
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public bool authenticated { get; internal set; }

		// the platform sign-in succeeds while the network is reachable
		public void Authenticate(Action<bool> callback)
		{
			authenticated = Application.internetReachability != NetworkReachability.NotReachable;
			callback(authenticated);
		}
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		// host: every event sent, in order
		public static readonly List<(string name, IDictionary<string, object> data)> Sent = new List<(string, IDictionary<string, object>)>();

#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Hook() { Host.Resetting += () => Sent.Clear(); }
#pragma warning restore CA2255

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Sent.Add((customEventName, eventData));
			Host.Print("Analytics " + customEventName + " " + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)));
		}
	}
}
