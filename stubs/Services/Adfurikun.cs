// Stands in for the Adfurikun ad plug-in: a custom-size banner and rewarded videos, as components on scene objects.
using System.Collections;
using System.Collections.Generic;
using StubServices;
using UnityEngine;

public class AdfurikunBannerAd : MonoBehaviour
{
	public enum AndroidTransition { NONE }
}

public class AdfurikunUtility : MonoBehaviour
{
	readonly List<string> customAds = new List<string>();

	static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

	public void addCustomSizeAd(string appId, float x, float y, float width, float height, AdfurikunBannerAd.AndroidTransition transition, bool visible)
	{
		customAds.Add(appId + " " + width + "x" + height + " at " + x + "," + y);
		if (visible) showCustomSizeAd(customAds.Count - 1);
	}

	// Shows only while online (no ad comes in otherwise).
	public void showCustomSizeAd(int index)
	{
		if (index < 0 || index >= customAds.Count || !Online) return;
		Host.Showing["custom banner"] = customAds[index];
		Host.Print("[ad] custom banner " + customAds[index] + " shown");
	}

	public void hideCustomSizeAd(int index)
	{
		if (Host.Showing.Remove("custom banner")) Host.Print("[ad] custom banner hidden");
	}
}

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
	public enum ADF_MovieStatus { ADF_INIT, ADF_PREPARED, ADF_STARTED, ADF_COMPLETE, ADF_ERROR, ADF_CLOSE }

	public const float VideoLength = 1f;
	const string NetworkKey = "0", NetworkName = "Adfurikun";
	GameObject source;
	bool prepared, playing;

	static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

	// Prepares the reward video again; it is ready only when the network is up.
	public void Start()
	{
		prepared = Online;
	}

	public void setMovieRewardSrcObject(GameObject srcObject)
	{
		source = srcObject;
	}

	public bool isPreparedMovieReward()
	{
		return prepared && !playing && Online;
	}

	// Sends ADF_STARTED, then after the video (VideoLength of game time) ADF_COMPLETE; ADF_ERROR when not ready.
	public void playMovieReward()
	{
		if (!isPreparedMovieReward())
		{
			Later.After(0f, () => Send(ADF_MovieStatus.ADF_ERROR));
			return;
		}
		playing = true;
		Host.Showing["video"] = "Adfurikun reward video";
		Host.Print("[ad] video playing (Adfurikun)");
		Send(ADF_MovieStatus.ADF_STARTED);
		Later.After(VideoLength, () =>
		{
			playing = false;
			Host.Showing.Remove("video");
			Host.Print("[ad] video finished");
			Send(ADF_MovieStatus.ADF_COMPLETE);
		});
	}

	void Send(ADF_MovieStatus status)
	{
		if (source == null) return;
		source.SendMessage("MovieRewardCallback", new ArrayList { (int)status, NetworkKey, NetworkName });
	}
}
