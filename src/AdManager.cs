/*
 * Runs the game's ads: a Google Mobile Ads top banner and interstitial, a custom-size banner
 * through AdfurikunUtility, and rewarded videos that try Unity Ads first and fall back to
 * AdfurikunMovieRewardUtility. The interstitial reloads itself from its own close and failure
 * handlers, and it pauses the sound manager's BGM between opening and closing. A rewarded play
 * clears DougaOK and DougaClose on the player data manager, and whichever network answers sets
 * them from its result. DougaStartFlg makes sure only one result is recorded per play. Start must
 * run before any public call, since it looks up the player data and the two ad utility components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
	public string ios_UnityAdsID;
	public string Android_UnityAdsID;
	public string Android_Banner;
	public string Android_Interstitial;
	public string Android_CustomBanner_Adfuri;
	public string ios_Banner;
	public string ios_Interstitial;
	public string ios_CustomBanner_Adfuri;
	private InterstitialAd interstitial;
	private AdRequest request;
	private BannerView bannerView;
	private bool is_close_interstitial;
	private BannerView custom_bannerView;
	public string[] TestDeviceID;
	private AdfurikunUtility AdfurikunSc;
	private AdfurikunMovieRewardUtility AdfuriMovieU;
	private bool InitMovieFlg;
	private PlayerDataManagerScript PDataMSc;
	private bool BGMPauseFlg;
	private bool DougaStartFlg;
	private GameObject AdfuriResultObj;
	private bool CustomBannerFlg;
	private bool CustomBannerFirstFlg;

	/// <summary>
	/// Keeps only the instance that the singleton lookup returns. Any other copy, such as one in a
	/// reloaded scene, destroys its GameObject before it reaches DontDestroyOnLoad.
	/// </summary>
	private void Awake()
	{
		if (this != SingletonMonoBehaviour<AdManager>.Instance)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		CustomBannerFlg = false;
	}

	private void Start()
	{
		DougaStartFlg = false;
		BGMPauseFlg = false;
		is_close_interstitial = false;
		InitMovieFlg = false;
		CustomBannerFirstFlg = false;
		PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
		// AdfurikunUtility must be a child of this object, and AdfurikunMovieRewardUtility must be
		// a scene object with that exact name; otherwise these lookups throw.
		AdfurikunSc = base.gameObject.transform.Find("AdfurikunUtility").gameObject.GetComponent<AdfurikunUtility>();
		AdfuriMovieU = GameObject.Find("AdfurikunMovieRewardUtility").GetComponent<AdfurikunMovieRewardUtility>();
		RequestInterstitial();
	}

	private void Update()
	{
		// Registers this GameObject as the reward callback target once. AdfuriMoviewJyunbi clears
		// InitMovieFlg so that the target is registered again on the next frame.
		if (!InitMovieFlg)
		{
			AdfuriMovieU.setMovieRewardSrcObject(base.gameObject);
			InitMovieFlg = true;
			UnityEngine.Debug.Log("setMovieRewardSrcObject を　設定したよ");
		}
	}

	private void AddTestDevice(AdRequest request)
	{
		request.TestDevices.Add("SIMULATOR");
		for (int i = 0; i < this.TestDeviceID.Length; i++)
		{
			request.TestDevices.Add(this.TestDeviceID[i]);
		}
	}

	private void ReadCustomBanner(bool viewflg)
	{
		string adIconAppId = this.Android_CustomBanner_Adfuri;
		float scale = 1f;
		// Converts pixels to density-independent units at 160 dpi per unit. Example: a
		// 1080-pixel-wide screen at 480 dpi gives scale 3 and width 360, so height is 300. A width
		// under 300 is raised to 300, which gives height 250. The top edge sits 55% of the way
		// down the screen, measured in pixels. An unknown dpi (0) keeps scale 1.
		if (UnityEngine.Screen.dpi > 0f)
		{
			scale = UnityEngine.Screen.dpi / 160f;
		}
		float screenWidthDp = UnityEngine.Screen.width / scale;
		float screenHeightDp = UnityEngine.Screen.height / scale;
		float width = 320f;
		float height = 568f;
		float posX = 0f;
		float posY = 0f;
		width = screenWidthDp;
		if (width < 300f)
		{
			width = 300f;
		}
		height = width * (5f / 6f);
		if (height < 250f)
		{
			height = 250f;
		}
		posX = 0f;
		posY = UnityEngine.Screen.height * 0.55f;
		this.AdfurikunSc.addCustomSizeAd(adIconAppId, posX, posY, width, height, AdfurikunBannerAd.AndroidTransition.NONE, viewflg);
	}

	public void ShowCustomBanner()
	{
		if (this.CustomBannerFlg)
		{
			return;
		}
		this.CustomBannerFlg = true;
		// The first show loads the ad through a coroutine, and later shows reuse the ad already
		// loaded at index 0.
		if (!this.CustomBannerFirstFlg)
		{
			base.StartCoroutine(StartCoroutineCustomBanner());
		}
		else
		{
			this.AdfurikunSc.showCustomSizeAd(0);
		}
	}

	private System.Collections.IEnumerator StartCoroutineCustomBanner()
	{
		// Waits one frame so that the ResultManager and any HideCustomBanner call made in between
		// are seen. The banner is not loaded when KakinFlg is set or when it was hidden meanwhile,
		// and CustomBannerFirstFlg then stays false so the next show tries again.
		yield return null;
		GameObject resultManagerObj = UnityEngine.GameObject.Find("ResultManager");
		

		if ((resultManagerObj != null && resultManagerObj.GetComponent<ResultManagerScript>().KakinFlg) || !this.CustomBannerFlg)
		{
			this.CustomBannerFirstFlg = false;
		}
		else
		{
			ReadCustomBanner(true);
			this.CustomBannerFirstFlg = true;
		}
		
	}

	public void HideCustomBanner()
	{
		if (!this.CustomBannerFlg)
		{
			return;
		}
		this.AdfurikunSc.hideCustomSizeAd(0);
		this.CustomBannerFlg = false;
	}

	/// <summary>
	/// Must be called before ShowBanner or HideBanner, which use bannerView without a null check.
	/// CheckBanner tells whether it has run.
	/// </summary>
	public void InitBanner()
	{
		string adUnitId = this.Android_Banner;
		this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
		AdRequest request = new AdRequest.Builder().Build();
		this.bannerView.LoadAd(request);
	}

	public void ShowBanner()
	{
		this.bannerView.Show();
	}

	public void HideBanner()
	{
		this.bannerView.Hide();
	}

	public bool CheckBanner()
	{
		return this.bannerView != null;
	}

	public void UnityAdsReInit()
	{
		if (!Advertisement.isInitialized)
		{
			this.UnityAdsInit();
		}
	}

	private void UnityAdsInit()
	{
		string gameId = this.Android_UnityAdsID;
		Advertisement.Initialize(gameId, false);
	}

	public void RequestInterstitial()
	{
		string adUnitId = this.Android_Interstitial;
		// The previous ad is destroyed only after a close, load-failure or leave handler has set
		// is_close_interstitial.
		if (this.is_close_interstitial && this.interstitial != null)
		{
			this.interstitial.Destroy();
		}
		this.interstitial = new InterstitialAd(adUnitId);
		this.request = new AdRequest.Builder().Build();
		this.interstitial.LoadAd(this.request);
		// Handlers are attached to each new InterstitialAd, so the close and failure handlers keep
		// a fresh ad loading.
		this.interstitial.OnAdClosed += HandleOnAdClosed;
		this.interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		this.interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		this.interstitial.OnAdLoaded += HandleOnAdLoaded;
		this.interstitial.OnAdOpening += HandleOnAdOpening;
		this.is_close_interstitial = false;
	}

	public bool ShowInterstitial()
	{
		bool result = false;
		bool bWaitTestFlag = true;
		if (bWaitTestFlag)
		{
			if (this.interstitial != null && this.interstitial.IsLoaded())
			{
				this.interstitial.Show();
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Requests the next interstitial, and resumes BGM only if HandleOnAdOpening paused it.
	/// </summary>
	private void HandleOnAdClosed(object sender, System.EventArgs e)
	{
		this.is_close_interstitial = true;
		this.RequestInterstitial();
		if (this.BGMPauseFlg)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.UnPauseBGM();
			this.BGMPauseFlg = false;
		}
	}

	private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		this.is_close_interstitial = true;
		// Retries only while the device reports a network, so failures while offline stop the
		// reload loop until something calls RequestInterstitial again.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			this.RequestInterstitial();
		}
	}

	private void HandleOnAdLeavingApplication(object sender, System.EventArgs e)
	{
		this.is_close_interstitial = true;
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			this.RequestInterstitial();
		}
	}

	private void HandleOnAdLoaded(object sender, System.EventArgs e)
	{
	}

	private void HandleOnAdOpening(object sender, System.EventArgs e)
	{
		this.BGMPauseFlg = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PauseBGM();
	}

	/// <summary>
	/// Reports whether a rewarded video can play. It checks Unity Ads first and initializes it if
	/// needed so a later check may pass. It then falls back to AdfuriMoviewJyunbi, which restarts
	/// its own preparation when not ready.
	/// </summary>
	public bool CheckMoviewJyunbi()
	{
		bool ready = false;
		if (Advertisement.isInitialized)
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				ready = true;
				UnityEngine.Debug.Log("動画リワード Unity 準備OK");
			}
			else
			{
				UnityEngine.Debug.Log("CheckMoviewJyunbi Unityの動画準備出来ていない");
			}
		}
		else
		{
			this.UnityAdsInit();
			UnityEngine.Debug.Log("CheckMoviewJyunbi Unityの動画初期化出来ていない");
		}
		if (!ready)
		{
			UnityEngine.Debug.Log("Unityの広告切れたよ。");
			ready = this.AdfuriMoviewJyunbi();
			UnityEngine.Debug.Log("アドフリの動画状態 ret = " + ready);
		}
		UnityEngine.Debug.Log("CheckMoviewJyunbi ret = " + ready);
		return ready;
	}

	/// <summary>
	/// DougaOK and DougaClose are cleared here and are set only by HandleShowResult or
	/// MovieRewardCallback once the play ends.
	/// </summary>
	public void MovieRewardPlay()
	{
		bool useAdfuri = true;
		this.DougaStartFlg = true;
		this.PDataMSc.DougaOK = false;
		this.PDataMSc.DougaClose = false;
		UnityEngine.Debug.Log("動画開始");
		if (Advertisement.isInitialized)
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				UnityEngine.Debug.Log("Unity Ads リワード広告開始");
				ShowOptions options = new ShowOptions
				{
					resultCallback = new Action<ShowResult>(HandleShowResult)
				};
				Advertisement.Show("rewardedVideo", options);
				useAdfuri = false;
			}
			else
			{
				UnityEngine.Debug.Log("Unity 動画の準備が出来ていない");
			}
		}
		else
		{
			UnityEngine.Debug.Log("Unity のイニシャライズ　再設定");
			this.UnityAdsInit();
		}
		// Falls back to the other network when Unity Ads did not show. If neither network is
		// ready, nothing plays and DougaClose stays false.
		if (useAdfuri && this.AdfuriMoviewJyunbi())
		{
			UnityEngine.Debug.Log("アドフリの動画開始");
			this.AdfuriMovieU.playMovieReward();
		}
	}

	/// <summary>
	/// When the reward is not ready, restarts the utility's preparation and clears InitMovieFlg so
	/// Update re-registers the callback target. It still returns false for this call.
	/// </summary>
	public bool AdfuriMoviewJyunbi()
	{
		bool prepared = this.AdfuriMovieU.isPreparedMovieReward();
		if (!prepared)
		{
			UnityEngine.Debug.Log("アドフリの動画準備し直し");
			this.AdfuriMovieU.Start();
			this.InitMovieFlg = false;
		}
		return prepared;
	}

	private void HandleShowResult(ShowResult result)
	{
		UnityEngine.Debug.Log("Unity 動画リワードCallBack result = " + result);
		UnityEngine.Debug.Log("DougaStartFlg = " + this.DougaStartFlg);
		// Ignores results that arrive with no play pending, so each play records one outcome. Only
		// Finished grants the reward; Skipped and Failed just close.
		if (!this.DougaStartFlg)
		{
			return;
		}
		switch (result)
		{
		case ShowResult.Finished:
			UnityEngine.Debug.Log("The ad was successfully shown.");
			this.PDataMSc.DougaOK = true;
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		case ShowResult.Skipped:
			UnityEngine.Debug.Log("The ad was skipped before reaching the end.");
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		case ShowResult.Failed:
			UnityEngine.Debug.LogError("The ad failed to be shown.");
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		}
	}

	public void MovieRewardCallback(System.Collections.ArrayList vars)
	{
		UnityEngine.Debug.Log("アドフリ 動画リワードCallBack 受けたよ");
		// vars holds the status as an int, followed by the network key and the network name as
		// strings.
		int status = (int)vars[0];
		string adnetworkKey = (string)vars[1];
		string adnetworkName = (string)vars[2];
		AdfurikunMovieRewardUtility.ADF_MovieStatus movieStatus = (AdfurikunMovieRewardUtility.ADF_MovieStatus)status;
		UnityEngine.Debug.Log("state2 = " + movieStatus);
		if (!this.DougaStartFlg)
		{
			return;
		}
		// PREPARED and STARTED leave the play pending. INIT, ERROR and CLOSE end it without a
		// reward, and COMPLETE ends it with DougaOK set.
		switch (movieStatus)
		{
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ADF_INIT:
			UnityEngine.Debug.Log(adnetworkKey + ":準備が未完了");
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ADF_PREPARED:
			UnityEngine.Debug.Log(adnetworkKey + ":準備完了");
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ADF_STARTED:
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ADF_COMPLETE:
			UnityEngine.Debug.Log(adnetworkKey + ":再生完了");
			this.PDataMSc.DougaOK = true;
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ADF_ERROR:
			UnityEngine.Debug.Log(adnetworkKey + ":再生失敗");
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ADF_CLOSE:
			UnityEngine.Debug.Log(adnetworkKey + ":動画を閉じた");
			this.PDataMSc.DougaClose = true;
			this.DougaStartFlg = false;
			break;
		}
	}
}
