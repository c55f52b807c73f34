/*
 * Runs the result screen shown after a play. On start it reports the score for ranking, shows this
 * run's, held and best points, and picks a mode badge and a reaction animation. It then either
 * plays a story scene or opens at most one of a reward-video offer or a review request. A single
 * ButtonLock flag, with ButtonLockCt as an optional countdown, blocks the guarded buttons while a
 * dialog, story or scene change is active, and each dialog's callback releases it. Rewarded-video
 * results arrive through flags on the shared player data that Update polls, and scene changes wait
 * for both async loading and the fade to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class ResultManagerScript : MonoBehaviour {
    AdManager AdMSc;
    AsyncOperation Async;

    /// <summary>
    /// While this is set, CheckButton makes the guarded buttons return early.
    /// </summary>
    bool ButtonLock;
    /// <summary>
    /// A value of 0 or more is a countdown in seconds after which Update releases the lock; -1
    /// keeps the lock until some callback clears it.
    /// </summary>
    float ButtonLockCt;

    PlayerDataManagerScript PDataMSc;
    public GameObject PresentAnimeObj;
    public GameObject PresentTouchObj;

    public GameObject RankingObj;
    public TextMeshProUGUI RankingNumText;

    public TextMeshProUGUI MaxTamasiiNum;
    public TextMeshProUGUI ShojiTamasiiNum;
    public TextMeshProUGUI KonkaiTamasiiNum;

    public Image ModeImage;

    public GameObject DialogCanvasObj;
    public GameObject PreKyoukaDialog;
    public GameObject PreReviewDialog;

    public GameObject PreDougaDialog;
    public GameObject PreDouga2baiDialog;
    public GameObject PreMini1ButtonDialog;

    /// <summary>
    /// Marks that sound was muted for a video, so Update restores the saved mute setting once the
    /// video closes.
    /// </summary>
    bool DougaOn_Flg;

    public FadeCanvasScript FadeSc;

    int StoryNo;
    bool StoryTextFlg;
    bool PresentDialogFlg;
    bool ReviewDialogFlg;

    public GameObject PreStoryObj;
    /// <summary>
    /// Set by the fade callback; ChangeGameGamen waits for it before activating the loaded scene.
    /// </summary>
    bool FadeOutFlg;

    public GameObject RankupAnimeObj;

    public GameObject MaxScoreAnimeObj;
    public GameObject KyoukaAnimeObj;
    public GameObject KyoukaImageObj;
    public GameObject PrePointUpParticle;

    [HideInInspector]
    public UpgradeGamenScript UpGGamenSc;

    public GameObject[] KanjyouAnimeObj;

    public GameObject PreAsobikataObj;

    public Sprite[] ModeSprite;

    [HideInInspector]
    public bool KakinFlg;

    void Start () {
        KakinFlg = false;

        SingletonMonoBehaviour<Purchaser>.Instance.PurchaserInit();

        // フレームレートを30fpsに
        Application.targetFrameRate = 30;

        bool savedata_flg = false;
        // The screen starts with a half-second lock so early taps are ignored; Update lifts it
        // unless a later step switches it to a held lock.
        ButtonLock = true;
        ButtonLockCt = 0.5f;
        DougaOn_Flg = false;

        StoryTextFlg = false;
        StoryNo = -1;
        PresentDialogFlg = false;
        ReviewDialogFlg = false;

        FadeSc.gameObject.SetActive(true);
        // The fade's end callback deactivates the fade object once it finishes.
        FadeSc.FadeOut(FadeOutEnd);

        AdMSc = GameObject.Find("AdManager").GetComponent<AdManager>();
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        RankingView();

        SingletonMonoBehaviour<GameManagerScript>.Instance.SendRank((long)PDataMSc.KonkaiPoint);

        ScoreView();
        KyoukaButtonDraw();

        // The badge comes from the highest threshold met, either by the saved clear number or by
        // this run's clear number when the saved one is not exactly that threshold. E.g. saved 100
        // with this run at 125 gives sprite 3, and saved 70 with this run at 50 gives sprite 1.
        // This runs before StageClearTextView raises the saved clear number, so it sees the value
        // from before this run.
        if ( PDataMSc.GameData.StageClearNo >= 122 || ( PDataMSc.KonkaiClearStageNo >= 122 && PDataMSc.GameData.StageClearNo != 122 ) ) {
            ModeImage.sprite = ModeSprite[3];
            ModeImage.gameObject.SetActive(true);
        } else if ( PDataMSc.GameData.StageClearNo >= 92 || ( PDataMSc.KonkaiClearStageNo >= 92 && PDataMSc.GameData.StageClearNo != 92 ) ) {
            ModeImage.sprite = ModeSprite[2];
            ModeImage.gameObject.SetActive(true);
        } else if ( PDataMSc.GameData.StageClearNo >= 62 || ( PDataMSc.KonkaiClearStageNo >= 62 && PDataMSc.GameData.StageClearNo != 62 ) ) {
            ModeImage.sprite = ModeSprite[1];
            ModeImage.gameObject.SetActive(true);
        } else if ( PDataMSc.GameData.StageClearNo >= 32 || ( PDataMSc.KonkaiClearStageNo >= 32 && PDataMSc.GameData.StageClearNo != 32 ) ) {
            ModeImage.sprite = ModeSprite[0];
            ModeImage.gameObject.SetActive(true);
        } else {
            ModeImage.gameObject.SetActive(false);
        }

        // カンジョーカブリ
        if ( PDataMSc.KonkaiPoint == PDataMSc.GameData.MaxPoint ) {
            // An exact match with the best score counts as a new high score. Otherwise a run at or
            // below half the best gets the bad reaction: with best 1000, 500 points is bad and 501
            // is normal.
            MaxScoreAnimeObj.SetActive(true);
            KanjyouAnimeOn(EN_KANJYOU_KIND.HISCORE);
        } else {
            if ( PDataMSc.KonkaiPoint <= ( PDataMSc.GameData.MaxPoint / 2d ) ) {
                KanjyouAnimeOn(EN_KANJYOU_KIND.BAD);
            } else {
                KanjyouAnimeOn(EN_KANJYOU_KIND.NORMAL);
            }
            MaxScoreAnimeObj.SetActive(false);
        }

        PresentAnimeObj.SetActive(false);
        PresentTouchObj.SetActive(false);


        bool interstitialflg = false;
        bool storyflg = false;
        storyflg = StageClearTextView();

        // When the video counter has run down and a video is ready, the reward offer is queued,
        // the counter is set back to 3 and an interstitial is shown. If no video is ready, the
        // counter is clamped to 0 so the check repeats next time. Both paths mark the data for
        // saving.
        if ( PDataMSc.GameData.MovieKoukokuCt <= 0 ) {
            if ( AdMSc.CheckMoviewJyunbi() ) {
                PresentDialogFlg = true;
                PDataMSc.GameData.MovieKoukokuCt = 3;
                savedata_flg = true;
                interstitialflg = true;
            } else {
                PDataMSc.GameData.MovieKoukokuCt = 0;
                savedata_flg = true;
            }
        }
        if ( interstitialflg ) {
            AdMSc.ShowInterstitial();
        }

        // レビューお願い
        if ( PDataMSc.GameData.ReviewCt == 0 && storyflg == false ) {
            Debug.Log("レビュー依頼");
            ReviewDialogFlg = true;
        }

        // With no story, the queued dialog opens now; a story instead holds the lock with no
        // countdown, and StoryEnd opens the dialog once the story finishes.
        if ( storyflg == false ) {
            ShowDialog();
        } else {
            ButtonLock = true;
            ButtonLockCt = -1f;
            savedata_flg = true;    // 画面演出中に終わっちゃった用
        }

        SessionM.GetInstance().LogAction("day one");

        // Saves once for all the changes made above.
        if ( savedata_flg ) PDataMSc.SaveData();

        AdMSc.ShowBanner();
    }

    void Update () {
        // Counts down only timed locks; a held lock has ButtonLockCt at -1 and is skipped.
        if ( ButtonLock && ButtonLockCt >= 0f ) {
            ButtonLockCt -= Time.deltaTime;
            if ( ButtonLockCt <= 0f ) {
                ButtonLockCt = -1f;
                ButtonLock = false;
            }
        }
        // DougaClose and DougaOK are raised on the shared player data when a video ends, or
        // directly by the debug path in DougaDialogCallBack; both are cleared here so each result
        // is handled once.
        if ( PDataMSc.DougaClose ) {
            if ( DougaOn_Flg ) {
                DougaOn_Flg = false;
                SingletonMonoBehaviour<SoundManager>.Instance.SoundMute(SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.SoundMute);
            }
            if ( PDataMSc.DougaOK ) {
                Debug.Log("報酬あげるよ");
                // The reward is computed before MovieMitaCt is increased, so the multiplier
                // follows the count of videos seen before this one.
                ulong movie_jyusyou = GetMovieKoukokuPoint();
                if ( movie_jyusyou != 0 ) PDataMSc.AddPoint(movie_jyusyou);
                // When the count is 5 at this point, the review request is re-armed by setting
                // ReviewCt to 0, unless the player already answered with -1.
                if ( PDataMSc.GameData.MovieMitaCt == 5 && PDataMSc.GameData.ReviewCt != -1 ) {
                    PDataMSc.GameData.ReviewCt = 0;
                }
                PDataMSc.GameData.MovieMitaCt += 1;
                ShojiTamasiiNum.text = string.Format("{0:#,##0}", PDataMSc.GameData.Point);
                PDataMSc.SaveData();
                Instantiate(PrePointUpParticle, DialogCanvasObj.transform);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_COIN);
                KyoukaButtonDraw();
                if ( !KakinFlg ) AdMSc.ShowCustomBanner();
                PDataMSc.DougaOK = false;
                PDataMSc.DougaClose = false;

                // The reward dialog held the lock; it is released here once the reward is granted.
                ButtonLock = false;
                ButtonLockCt = -1f;
            } else {
                Debug.LogError("なんか動画広告が変だよ");
                PDataMSc.DougaOK = false;
                PDataMSc.DougaClose = false;
                // A closed video without the success flag reinitialises ads and shows the network
                // error dialog, which holds the lock until dismissed.
                AdMSc.UnityAdsReInit();
                DougaNGDialog();
            }
        }

        // ランキング更新
        if ( PDataMSc.RankingKousin ) {
            RankingView();
            PDataMSc.RankingKousin = false;
        }
    }

    /// <summary>
    /// Called when the story scene finishes: releases the held lock, switches back to result music
    /// and opens any queued dialog.
    /// </summary>
    public void StoryEnd () {
        StoryTextFlg = false;
        ButtonLock = false;
        ButtonLockCt = -1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_RESULT);
        ShowDialog();
    }

    void JumpReview () {
        // Opens the store review page for the current platform, choosing the debug or release
        // entry by Deb_KoukokuFlg; other platforms do nothing.
        if ( Application.platform == RuntimePlatform.IPhonePlayer ) {
            string reviewURL;
            if ( SingletonMonoBehaviour<GameManagerScript>.Instance.Deb_KoukokuFlg ) {
                reviewURL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_DEBUG_APP_ID&pageNumber=0&sortOrdering=2&mt=8";
            } else {
                reviewURL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_ID&pageNumber=0&sortOrdering=2&mt=8";
            }
            Application.OpenURL(reviewURL);
        } else if ( Application.platform == RuntimePlatform.Android ) {
            if ( SingletonMonoBehaviour<GameManagerScript>.Instance.Deb_KoukokuFlg ) {
                Application.OpenURL("market://details?id=com.examplestudio.sample");
            } else {
                Application.OpenURL("market://details?id=com.examplestudio.kannagi");
            }
        }
    }

    // レビューダイアログ
    void ReviewDialogDraw () {
        Debug.Log("レビュー依頼");
        AdMSc.HideCustomBanner();
        // The review dialog holds the lock until ReviewDialogCallBack releases it.
        ButtonLock = true;
        ButtonLockCt = -1f;
        PopupScript pScript = Instantiate(PreReviewDialog, DialogCanvasObj.transform).GetComponent<PopupScript>();
        pScript.SetButtonCallBack(ReviewDialogCallBack);
    }

    void ReviewDialogCallBack ( int kind ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        ButtonLock = false;
        ButtonLockCt = -1f;
        // Button 0 opens the review page and 1 postpones by setting ReviewCt to 10; 0 and any
        // other button set -1. Only a ReviewCt of exactly 0 opens the request on a later Start,
        // and -1 also stops the video count from re-arming it.
        if ( kind == 0 ) {
            Debug.Log("レビュー処理");
            JumpReview();
            PDataMSc.GameData.ReviewCt = -1;
        } else if ( kind == 1 ) {
            PDataMSc.GameData.ReviewCt = 10;
        } else {
            PDataMSc.GameData.ReviewCt = -1;
        }
        PDataMSc.SaveData();
        Debug.Log("レビューの終わり ButtonLock = " + ButtonLock);
    }

    bool CheckButton () {
        bool flg = false;
        // Returns true while buttons are locked; callers return early on true.
        if ( ButtonLock ) flg = true;
        return (flg);
    }

    // タイトルへ戻る
    public void BackButtonOn () {
        if ( CheckButton() ) return;
        ButtonLock = true;
        ButtonLockCt = -1f;
        Debug.Log("タイトルに戻る");
        TitleSceneView();
    }

    // プレゼント
    void StartPresentDialogDraw () {
        Debug.Log("プレゼント依頼");
        AdMSc.HideCustomBanner();
        ButtonLock = true;
        ButtonLockCt = -1f;

        // The offer tracks progress toward every fifth video: a remainder of 0 shows the
        // larger-reward dialog, otherwise the plain one with how many videos remain. E.g.
        // MovieMitaCt 3 gives remainder 3, a reward of twice the best points and the text 5 - 3 =
        // 2 more videos.
        int koukoku_ct = ( PDataMSc.GameData.MovieMitaCt ) % 5;
        ulong point = GetMovieKoukokuPoint();
        if ( koukoku_ct == 0 ) {
            PopupScript pScript = Instantiate(PreDouga2baiDialog, DialogCanvasObj.transform).GetComponent<PopupScript>();
            pScript.SetButtonCallBack(DougaDialogCallBack);

            pScript.SetTitle(string.Format("{0:#,##0}", point));
        } else {
            PopupScript pScript = Instantiate(PreDougaDialog, DialogCanvasObj.transform).GetComponent<PopupScript>();
            pScript.SetButtonCallBack(DougaDialogCallBack);

            pScript.SetTitle(string.Format("{0:#,##0}", point));

            string setumei = "それと、あと<color=#FF0000> " + ( 5 - koukoku_ct ) + " </color>回動画を観ると\nもっと多くの魂を渡せそうだ。\nそれまで頑張ってくれ。";
            pScript.SetSetumei(setumei, 32f);
        }
        // The present button is hidden while the offer is open; declining or an error restores it.
        PresentAnimeObj.SetActive(false);
        PresentTouchObj.SetActive(false);
    }

    public void PresentButtonOn () {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        Debug.Log("プレゼント");
        StartPresentDialogDraw();
    }

    void DougaDialogCallBack ( int kind ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        Debug.Log("動画コールバック kind = " + kind);
        // Button 1 asks for the video; any other button closes the offer, releases the lock and
        // shows the present button again.
        if ( kind == 1 ) {
            Debug.Log("動画見たよ");
            // The debug flag skips the ad and raises both result flags, so the next Update grants
            // the reward directly.
            if ( SingletonMonoBehaviour<GameManagerScript>.Instance.DebugDougaFlg ) {
                PDataMSc.DougaClose = true;
                PDataMSc.DougaOK = true;
            } else if ( SingletonMonoBehaviour<GameManagerScript>.Instance.CheckNetwork() ) {
                if ( AdMSc.CheckMoviewJyunbi() ) {
                    // Sound is muted during the video and DougaOn_Flg lets Update restore it
                    // afterwards; the lock stays held until Update handles the result.
                    SingletonMonoBehaviour<SoundManager>.Instance.SoundMute(true);
                    DougaOn_Flg = true;
                    AdMSc.MovieRewardPlay();
                } else {
                    DougaNGDialog();
                }
            } else {
                DougaNGDialog();
            }

        } else {
            ButtonLock = false;
            ButtonLockCt = -1f;
            PresentAnimeObj.SetActive(true);
            PresentTouchObj.SetActive(true);
            AdMSc.ShowCustomBanner();
        }
    }

    void DougaNGDialog () {
        // The error dialog holds the lock until DougaNGDialogCallBack releases it and shows the
        // present button again.
        ButtonLock = true;
        ButtonLockCt = -1f;
        Debug.Log("動画NGダイアログ表示");
        AdMSc.HideCustomBanner();
        PopupScript pScript = Instantiate(PreMini1ButtonDialog, DialogCanvasObj.transform).GetComponent<PopupScript>();
        pScript.SetButtonCallBack(DougaNGDialogCallBack);
        pScript.SetTitle("通信異常");
        pScript.SetSetumei("通信に異常がありました。\n通信状態を確認して下さい。", 32f);
    }

    void DougaNGDialogCallBack ( int kind ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        PresentAnimeObj.SetActive(true);
        PresentTouchObj.SetActive(true);
        AdMSc.ShowCustomBanner();
        ButtonLock = false;
        ButtonLockCt = -1f;
    }

    // スペシャル
    public void SpecialButtonOn () {
        if ( CheckButton() ) return;
        Debug.Log("スペシャル");

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);

        // Opens the developer's store listing on iPhone or Android; other platforms only play the
        // sound.
        if ( Application.platform == RuntimePlatform.IPhonePlayer ) {
            Application.OpenURL("https://itunes.apple.com/jp/developer/example-studio/idYOUR_DEVELOPER_ID");
        } else if ( Application.platform == RuntimePlatform.Android ) {
            Application.OpenURL("https://play.google.com/store/apps/developer?id=Example Studio&hl=ja");
        }
    }

    /// <summary>
    /// Closing the how-to-play screen releases the held lock and shows the banner again; the bool
    /// argument is not read.
    /// </summary>
    void AsobikataCallBack ( bool tb ) {
        AdMSc.ShowCustomBanner();
        ButtonLockCt = -1f;
        ButtonLock = false;
    }

    public void AsobikataButtonOn () {
        if ( CheckButton() ) return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        AdMSc.HideCustomBanner();
        ButtonLock = true;
        ButtonLockCt = -1f;
        // The how-to-play object is created without a parent, unlike the dialogs placed under
        // DialogCanvasObj.
        Instantiate(PreAsobikataObj).GetComponent<AsobikataScript>().SetCallBackFunc(AsobikataCallBack);
    }

    public void TutoPuGradeButtonOn () {
        UpGradeButtonOn(false);
    }

    public void UpGradeButtonOn () {
        UpGradeButtonOn(true);
    }
    public void UpGradeButtonOn ( bool tb ) {
        // A false argument skips the lock check, so TutoPuGradeButtonOn can open the screen during
        // a held lock; either way the lock is then held until UpGradeCloseCallBack.
        if ( CheckButton() == true && tb == true ) return;

        ButtonLock = true;
        ButtonLockCt = -1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        AdMSc.HideCustomBanner();
        UpGGamenSc = Instantiate(PreKyoukaDialog, DialogCanvasObj.transform).GetComponent<UpgradeGamenScript>();
        UpGGamenSc.SetCallBackFunc(UpGradeCloseCallBack);
    }

    void UpGradeCloseCallBack ( bool kind ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        // Upgrades spend points, so the held points and the upgrade button state are redrawn here;
        // the banner stays hidden while a story is showing.
        ShojiTamasiiNum.text = string.Format("{0:#,##0}", PDataMSc.GameData.Point);
        KyoukaButtonDraw();
        if ( !StoryTextFlg ) AdMSc.ShowCustomBanner();
        ButtonLockCt = -1f;
        ButtonLock = false;
    }

    void KyoukaButtonDraw () {
        // CheckStoreNew decides whether the upgrade button shows its animated or static image.
        if ( PDataMSc.CheckStoreNew() ) {
            KyoukaAnimeObj.SetActive(true);
            KyoukaImageObj.SetActive(false);
        } else {
            KyoukaAnimeObj.SetActive(false);
            KyoukaImageObj.SetActive(true);
        }
    }

    public void NextButtonOn () {
        if ( CheckButton() ) return;
        ButtonLock = true;
        ButtonLockCt = -1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        // The lock stays held through the scene change so no other button can start a second one.
        StartCoroutine(ChangeGameGamen("MainScene"));
    }

    void TitleSceneView () {
        ButtonLock = true;
        ButtonLockCt = -1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ZenmenKoukouFlg = true; //  ZenmenyaKoukokuFlg
        StartCoroutine(ChangeGameGamen("TitleScene"));
    }

    bool StageClearTextView () {
        bool flg = false;
        // A tutorial state of 2 plays story 2 and advances the tutorial to 3, so it runs once.
        // Otherwise the story chosen for this run plays, with -1 meaning none. Either way the
        // story number is saved as ClearStoryNo.
        if ( PDataMSc.GameData.TutorialSt == 2 ) {
            Debug.Log("初めての死でのチュートリアル");
            StoryNo = 2;
            StoryTextFlg = true;
            flg = true;
            GameObject sObj = Instantiate(PreStoryObj, DialogCanvasObj.transform);
            sObj.GetComponent<StageStartStoryScript>().SetStoryData(StoryNo, gameObject, false);
            PDataMSc.GameData.ClearStoryNo = StoryNo;
            PDataMSc.GameData.TutorialSt = 3;
        } else if ( PDataMSc.KonkaiStoryNo != -1 ) {
            StoryNo = PDataMSc.KonkaiStoryNo;
            StoryTextFlg = true;
            flg = true;
            GameObject sObj = Instantiate(PreStoryObj, DialogCanvasObj.transform);
            sObj.GetComponent<StageStartStoryScript>().SetStoryData(StoryNo, gameObject, false);
            PDataMSc.GameData.ClearStoryNo = StoryNo;
        }
        // The saved clear number only rises, up to this run's stage.
        if ( PDataMSc.KonkaiStageNo > PDataMSc.GameData.StageClearNo ) PDataMSc.GameData.StageClearNo = PDataMSc.KonkaiStageNo;

        if ( flg ) {
            // Stories 36 and 25 have their own music; other stories share the story track, and no
            // story means the result track.
            if ( StoryNo == 36 ) {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_OPENING);
            } else if ( StoryNo == 25 ) {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_BOSS);
            } else {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_STORY);
            }
        } else {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_RESULT);
        }
        return (flg);
    }

    void ShowDialog () {
        // Only one dialog opens per call, with the reward offer taking priority over the review
        // request; with neither, only the custom banner is shown unless KakinFlg is set.
        if ( PresentDialogFlg ) {
            Debug.Log("プレゼントダイアログ表示");
            ButtonLock = true;
            ButtonLockCt = -1f;
            StartPresentDialogDraw();
            PresentDialogFlg = false;
        } else if ( ReviewDialogFlg ) {
            Debug.Log("レビューダイアログ表示");
            ButtonLock = true;
            ButtonLockCt = -1f;
            ReviewDialogDraw();
            ReviewDialogFlg = false;
        } else {
            if ( !KakinFlg ) AdMSc.ShowCustomBanner();
        }
    }

    void RankingView () {
        // A rank of 0 hides the rank number.
        if ( PDataMSc.GameData.Ranking == 0 ) {
            RankingObj.SetActive(false);
            RankupAnimeObj.SetActive(true);
        } else {
            RankingObj.SetActive(true);
            RankingNumText.text = PDataMSc.GameData.Ranking.ToString();
        }
        // RankUpFlg is cleared after showing the rank-up animation so it plays once per rise.
        if ( PDataMSc.RankUpFlg ) {
            RankupAnimeObj.SetActive(true);
            PDataMSc.RankUpFlg = false;
        } else {
            RankupAnimeObj.SetActive(false);
        }
    }

    void KanjyouAnimeOn ( EN_KANJYOU_KIND akind ) {
        // Shows exactly one of three reaction animations; elements 0, 1 and 2 are the normal,
        // high-score and bad reactions.
        if ( akind == EN_KANJYOU_KIND.BAD ) {
            KanjyouAnimeObj[0].SetActive(false);    // ふつー
            KanjyouAnimeObj[1].SetActive(false);    // はいすこあ
            KanjyouAnimeObj[2].SetActive(true);     // そまつ
        } else if ( akind == EN_KANJYOU_KIND.HISCORE ) {
            KanjyouAnimeObj[0].SetActive(false);    // ふつー
            KanjyouAnimeObj[1].SetActive(true);     // はいすこあ
            KanjyouAnimeObj[2].SetActive(false);    // そまつ
        } else {
            KanjyouAnimeObj[0].SetActive(true);     // ふつー
            KanjyouAnimeObj[1].SetActive(false);    // はいすこあ
            KanjyouAnimeObj[2].SetActive(false);    // そまつ
        }
    }

    void ScoreView () {
        KonkaiTamasiiNum.text = string.Format("{0:#,##0}", PDataMSc.KonkaiPoint);

        ShojiTamasiiNum.text = string.Format("{0:#,##0}", PDataMSc.GameData.Point);
        MaxTamasiiNum.text = string.Format("{0:#,##0}", PDataMSc.GameData.MaxPoint);
    }

    /// <summary>
    /// The reward is twice the best score, or four times when the count is a non-zero multiple of
    /// 5; a count of 0 stays at twice. E.g. best 1000 gives 2000 with a count of 3 and 4000 with a
    /// count of 5.
    /// </summary>
    ulong GetMovieKoukokuPoint () {
        ulong ans;
        // 2倍か4倍か
        if ( ( PDataMSc.GameData.MovieMitaCt ) % 5 == 0 && PDataMSc.GameData.MovieMitaCt != 0 ) {
            ans = (ulong)( PDataMSc.GameData.MaxPoint * 4d );
        } else {
            ans = (ulong)( PDataMSc.GameData.MaxPoint * 2d );
        }
        return (ans);
    }
    IEnumerator ChangeGameGamen ( string scene_name ) {
        // シーン遷移の準備を始める
        Async = SceneManager.LoadSceneAsync(scene_name);
        Async.allowSceneActivation = false;
        FadeOutFlg = false;
        AdMSc.HideCustomBanner();
        FadeSc.gameObject.SetActive(true);
        FadeSc.FadeOut(FadeBlackCallBack);
        Debug.Log("開始 ChangeGameGamen");
        while ( Async.progress < 0.899f || FadeOutFlg == false ) {
            // Yields about one frame per check.
            yield return new WaitForSeconds(0f);
        }
        Debug.Log("シーンチェンジ");
        Async.allowSceneActivation = true;
    }

    void FadeOutEnd ( int ti ) {
        FadeSc.gameObject.SetActive(false);
    }
    void FadeBlackCallBack ( int fout ) {
        // Frees unused assets and runs garbage collection twice around the finalizer wait, so
        // objects released by finalizers are also collected before the coroutine is allowed to
        // switch scenes.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Debug.Log("FadeBlackCallBack");
        FadeOutFlg = true;
    }
}
