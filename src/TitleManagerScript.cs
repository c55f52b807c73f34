/*
 * Runs the title screen. Start plays the fade canvas's FadeOut, applies the saved mute setting,
 * starts the opening music and sets ButtonLock, which stays set until the title animation's end
 * callback clears it. Most tap handlers go through CheckButton and return at once while ButtonLock
 * is set, and MenuView, BattleSceneView and TwitterPresentDialog set it themselves so that later
 * taps are ignored. Starting a battle preloads MainScene with activation held back, fades to black
 * and activates the scene from the fade's callback. TwitterController drives the share-reward
 * button through TwitterPresentObj and TwitterPresentDialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleManagerScript : MonoBehaviour {	// Classの先頭はpublic 

	private AdManager AdManagerSc;
	/// <summary>
	/// While true, every handler that calls CheckButton ignores taps. Start sets it, and it stays
	/// set until the title animation ends. It is public, so other objects can also change it.
	/// </summary>
	[HideInInspector]
	public bool ButtonLock;
	public TwitterController TwCtlSc;
	public GameObject TwitterPresentObj;
	/// <summary>
	/// Holds the pending scene load that ChangeGameGamen starts and FadeBlackCallBack later
	/// activates.
	/// </summary>
	private AsyncOperation Async;
	public FadeCanvasScript FadeSc;
	public Script_SpriteStudio_Root TitleSSRoot;
	public GameObject DialogCanvasObj;
	public GameObject PreOKDialog;
	public GameObject PreSettingDialog;
	public GameObject PreSettingDialog2Obj;
	public GameObject RankingObj;

	//========================================================
	// Awake
	//========================================================
	void Awake() {

	}
	void Start() {
		Application.targetFrameRate = 30;
		FadeSc.gameObject.SetActive(true);
		// FadeOutEnd hides the fade canvas again once the fade finishes.
		FadeSc.FadeOut(FadeOutEnd);
		ButtonLock = true;

		// GameObject.Find returns null if no active object is named AdManager, and GetComponent
		// then throws.
		AdManagerSc = GameObject.Find("AdManager").GetComponent<AdManager>();
		// Applies the saved mute state without writing it back, because saveflg defaults to false.
		SetSoundData(SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.SoundMute);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_OPENING);
		// The buttons stay locked until this callback runs at the end of the title animation.
		TitleSSRoot.FunctionPlayEnd = Title_AnimeCallBackPlayEnd;
		// ZenmenKoukouFlg is a one-shot request: it is cleared right after the interstitial is
		// scheduled, so each time it is set gives one interstitial.
		if (SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ZenmenKoukouFlg) {
			StartCoroutine(ShowInt());
			SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ZenmenKoukouFlg = false;
		}
		// The ranking object is hidden on Android.
		if (Application.platform == RuntimePlatform.Android) {
			RankingObj.SetActive(false);
		}
		// The share-reward button appears only if the reward is not yet granted, the system
		// language is Japanese, a network is reachable and the TAMA_NUM level is below 2.
		if (!SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TwitterPresentFlg 
			&& Application.systemLanguage == SystemLanguage.Japanese
			&& Application.internetReachability != NetworkReachability.NotReachable
			&& SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM] < 2) {
			TwitterPresentObj.SetActive(true);
		} else {
			TwitterPresentObj.SetActive(false);
		}
	}
	void Update() {

	}

	/// <summary>
	/// Ends the start-up lock: it shows the banner, unlocks the buttons and starts animation 1 on
	/// the title root.
	/// </summary>
	public bool Title_AnimeCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl)
	{
		AdManagerSc.ShowBanner();
		ButtonLock = false;
		TitleSSRoot.AnimationPlay(1, 0, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		return true;
	}


	private void FadeOutEnd(int ti) {
		FadeSc.gameObject.SetActive(false);
	}

	/// <summary>
	/// The mute state reaches the sound manager at once. Only with saveflg is it also stored in
	/// GameData and saved.
	/// </summary>
	private void SetSoundData(bool mflg, bool saveflg = false) {
		SingletonMonoBehaviour<SoundManager>.Instance.SoundMute(mflg);
		if (saveflg) {
			SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.SoundMute = mflg;
			SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.SaveData();
		}
	}

	/// <summary>
	/// Started from Start when ZenmenKoukouFlg is set, and waits 0.1 seconds before trying the
	/// interstitial.
	/// </summary>
	IEnumerator ShowInt() {
		yield return new WaitForSeconds(0.1f);
		ShowInterstitial();
	}

	/// <summary>
	/// If the interstitial cannot be shown, the banner is shown instead, when it has been created.
	/// </summary>
	private void ShowInterstitial() {
		Debug.Log("全面広告表示");	
		if (!AdManagerSc.ShowInterstitial()) {
			Debug.Log("全面広告 失敗で、 showBanner");
			if (AdManagerSc.CheckBanner()) {
				AdManagerSc.ShowBanner();
			}
		}
	}

	private bool CheckButton() {
		return ButtonLock;
	}

	public void ViewLeaderButton() {
		if (CheckButton()) return;
		Debug.Log("ViewLeaderButton");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		// With GameCenterOn the ranking view opens. Otherwise an error popup appears, and its OK
		// only plays a sound.
		if (SingletonMonoBehaviour<GameManagerScript>.Instance.GameCenterOn) {
			SingletonMonoBehaviour<GameManagerScript>.Instance.ViewRank();
		} else {
			GameObject dObj = Instantiate(PreOKDialog, DialogCanvasObj.transform);
			PopupScript pSc = dObj.GetComponent<PopupScript>();
			pSc.SetButtonCallBack(OKDialogCallBack);
			pSc.SetSetumei("GameCenterへ\nログインして下さい。");
			pSc.SetTitle("エラー");
		}
	}

	public void SharButtonOn() {
		if (CheckButton()) return;
		SingletonMonoBehaviour<ShareManagerScript>.Instance.ShareTitle();
	}

	public void SpecialButtonOn() {
		if (CheckButton()) return;
		Debug.Log("スペシャル");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL("https://itunes.apple.com/jp/developer/telvevex-do/id291374195");
		} else if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL("https://play.google.com/store/apps/developer?id=RalteDex&hl=ja");
		}
	}

	public void MenuView() {
		if (CheckButton()) return;
		// Locks taps before spawning the settings dialog. RakutenErrFlg picks the second dialog
		// prefab.
		ButtonLock = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		if (!SingletonMonoBehaviour<GameManagerScript>.Instance.RakutenErrFlg) {
			Instantiate(PreSettingDialog, DialogCanvasObj.transform);
		} else {
			Instantiate(PreSettingDialog2Obj, DialogCanvasObj.transform);
		}
	}

	/// <summary>
	/// Called by TwitterController after a successful share, and it does not check ButtonLock. It
	/// locks the buttons until PresentCallBack unlocks them when the popup's button is pressed.
	/// </summary>
	public void TwitterPresentDialog() {
		ButtonLock = true;
		GameObject dObj = Instantiate(PreOKDialog, DialogCanvasObj.transform);
		PopupScript pSc = dObj.GetComponent<PopupScript>();
		pSc.SetButtonCallBack(PresentCallBack);
	}
	private void PresentCallBack(int kind) {	
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		ButtonLock = false;
	}
	private void OKDialogCallBack(int kind) {	
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
	}
	
	public void TwitterPresentButton() {
		if (CheckButton()) return;
		// With no network an error popup is shown instead of starting the share.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			GameObject dObj = Instantiate(PreOKDialog, DialogCanvasObj.transform);
			PopupScript pSc = dObj.GetComponent<PopupScript>();
			pSc.SetButtonCallBack(OKDialogCallBack);
			pSc.SetSetumei("ネットワークに\n接続されていません。");
			pSc.SetTitle("通信異常");
		} else {
			TwCtlSc.OnTwitter();
		}
	}

	public void BattleSceneView() {
		if (CheckButton()) return;
		ButtonLock = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		StartCoroutine(ChangeGameGamen("MainScene"));
	}
	IEnumerator ChangeGameGamen(string scene_name) {
		// Frees unused assets and collects garbage twice around WaitForPendingFinalizers, so
		// objects released by finalizers are collected too before the load starts.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Async = SceneManager.LoadSceneAsync(scene_name);
		// With activation held back, Unity stops the load's progress at 0.9. The loop below
		// therefore ends when the scene is loaded but not yet shown.
		Async.allowSceneActivation = false;
		while(Async.progress<0.899f) {
			// WaitForSeconds(0) yields for about one frame between checks.
			yield return new WaitForSeconds(0f);
		}
		FadeSc.gameObject.SetActive(true);
		// The new scene is activated only in FadeBlackCallBack, once the screen is black.
		FadeSc.FadeBlack(FadeBlackCallBack);
	}
	private void FadeBlackCallBack(int fout) {
		Async.allowSceneActivation = true;
	}
	/// <summary>
	/// Does not check ButtonLock. It sets the service region to Japan before opening the portal.
	/// </summary>
	public void RakutenButtonOn() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		SessionM.SetServiceRegion(ServiceRegion.JAPAN);
		SessionM.GetInstance().ShowPortal();
	}

	//※ 動画広告ボタンから呼ばれている
	public void DougaKoukokuButtonOn() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		SingletonMonoBehaviour<AdManager>.Instance.MovieRewardPlay();
	}
}
