// Stands in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): a banner and an interstitial that print what they show.
using System;
using System.Collections.Generic;
using StubServices;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public readonly int Width, Height;

		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public enum AdPosition { Top, Bottom }

	public class AdRequest
	{
		public List<string> TestDevices { get; } = new List<string>();

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	static class Network
	{
		public static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
	}

	public class BannerView
	{
		readonly string unitId;
		readonly AdSize size;
		readonly AdPosition position;
		bool loaded, visible;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			unitId = adUnitId;
			size = adSize;
			this.position = position;
		}

		/// <summary>
		/// A loaded banner shows here only after Show, where the plug-in's BannerView shows itself
		/// once its ad loads.
		/// </summary>
		public void LoadAd(AdRequest request)
		{
			loaded = Network.Online;
			if (visible) Show();
		}

		// Shows once an ad is loaded; while offline nothing loads, so nothing shows.
		public void Show()
		{
			bool wasShown = visible && loaded && Host.Showing.ContainsKey("banner");
			visible = true;
			// Show loads the ad itself when online, even with no LoadAd, where in the plug-in only
			// LoadAd requests an ad.
			if (!loaded && Network.Online) loaded = true;
			if (!loaded || wasShown) return;
			string what = "banner " + size.Width + "x" + size.Height + " at " + position.ToString().ToLowerInvariant() + " (" + unitId + ")";
			Host.Showing["banner"] = what;
			Host.Print("[ad] " + what + " shown");
		}

		public void Hide()
		{
			visible = false;
			if (Host.Showing.Remove("banner")) Host.Print("[ad] banner hidden");
		}
	}

	public class InterstitialAd
	{
		readonly string unitId;
		bool loaded, destroyed;
		Later pending;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId) { unitId = adUnitId; }

		// The answer comes at the next frame: loaded while online, else a failure.
		public void LoadAd(AdRequest request)
		{
			pending?.Cancel();
			pending = Later.After(0f, () =>
			{
				loaded = Network.Online;
				if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
				else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
			});
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		// Full screen for a moment (1 s of game time), then closed.
		public void Show()
		{
			if (!IsLoaded()) return;
			loaded = false;
			Host.Showing["interstitial"] = unitId;
			Host.Print("[ad] interstitial shown (" + unitId + ")");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			pending = Later.After(1f, () =>
			{
				Host.Showing.Remove("interstitial");
				Host.Print("[ad] interstitial closed");
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Destroy()
		{
			destroyed = true;
			loaded = false;
		}
	}
}
