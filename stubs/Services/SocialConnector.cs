// Stands in for the SocialConnector plug-in (the device's share sheet): prints what is shared and reports a completed share to Twitter.
using System;
using System.IO;
using StubServices;
using UnityEngine;

public static class SocialConnector
{
	public enum ActivityType { Unknown, Twitter, Facebook, Line, Other }

	public const float SheetTime = 1f;	// game time the share sheet stays open

	public static event Action<bool, ActivityType, string> Callback;

	static SocialConnector()
	{
		Host.Resetting += () => Callback = null;
	}

	public static void Share(string text, string url, string imagePath)
	{
		string image = string.IsNullOrEmpty(imagePath) ? "no image" : imagePath + (File.Exists(imagePath) ? " (exists)" : " (missing)");
		Host.Showing["share"] = text.Split('\n')[0];
		Host.Print("[share] " + text.Replace("\n", " / ") + (string.IsNullOrEmpty(url) ? "" : " " + url) + " | image: " + image);
		Later.After(SheetTime, () =>
		{
			Host.Showing.Remove("share");
			Host.Print("[share] posted to Twitter");
			Callback?.Invoke(true, ActivityType.Twitter, "Twitter");
		});
	}
}
