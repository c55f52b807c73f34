// Stands in for Unity Ads (UnityEngine.Advertisements): rewarded videos that play for a moment of game time and report the result.
using System;
using StubServices;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public const float VideoLength = 1f;
		static bool showing;

		static Advertisement()
		{
			Host.Resetting += () => { isInitialized = false; showing = false; };
		}

		static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

		public static bool isInitialized { get; private set; }


		public static void Initialize(string gameId, bool testMode)
		{
			if (Online) isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && Online && !showing;
		}

		// Plays the video (VideoLength of game time), then reports Finished; reports Failed at once when not ready.
		public static void Show(string placementId, ShowOptions options)
		{
			Action<ShowResult> done = options != null ? options.resultCallback : null;
			if (!IsReady(placementId))
			{
				Later.After(0f, () => { if (done != null) done(ShowResult.Failed); });
				return;
			}
			showing = true;
			Host.Showing["video"] = "Unity Ads " + placementId;
			Host.Print("[ad] video playing (Unity Ads " + placementId + ")");
			Later.After(VideoLength, () =>
			{
				showing = false;
				Host.Showing.Remove("video");
				Host.Print("[ad] video finished");
				if (done != null) done(ShowResult.Finished);
			});
		}
	}
}
