/*
 * Drives a three-stage tutorial as a state machine on TutoKind: each stage first plays a video in
 * a dialog, and closing that dialog starts the matching practice wave. Wave 1 is polled in Update
 * against three position markers, while waves 2 and 3 advance only when outside code calls
 * TutoTamaOn per launch and TutoTekiTaosu per defeat. Leaving a wave sets the next VIDEO state and
 * raises VideoNo, and the next video waits until BattleStartOn is called. The replay button stops
 * time and reopens the current video, whose close path restores normal speed.
 */
using UnityEngine;

public class TutoVideoDialogScript : MonoBehaviour
{
    /// <summary>
    /// Indexed by VideoNo, so it needs one clip per stage, three in all, in the same order as
    /// Titles.
    /// </summary>
    public UnityEngine.Video.VideoClip[] TutorialVideo;
    public UnityEngine.Video.VideoPlayer VPlayer;
    public GameObject VideoCanvasObj;
    public GameObject PreTutoVideoDialog;
    public GameObject DialogParentObj;
    public GameObject SousaButtonObj;
    /// <summary>
    /// Loaded in Start and shown only while a practice wave runs, together with SousaButtonObj.
    /// </summary>
    private GameObject SousaAnimeObj;

    /// <summary>
    /// Stage index from 0 to 2, shared by TutorialVideo and Titles; it rises by one when wave 1
    /// ends and again when wave 2 ends.
    /// </summary>
    private int VideoNo;

    private string[] Titles = { "移動してみよう", "ヒエの珠を吹き飛ばそう", "悪霊を浄化しよう" };

    private BattleManagerScript BManagerSc;
    private TutoVideoPopScript TutoVPSc;

    public TMPro.TextMeshProUGUI TutoSetumeiText;

    /// <summary>
    /// Current step; Update, taps, defeats and dialog closes all branch on it.
    /// </summary>
    private EN_TUTORIAL_KIND TutoKind;
    private TutorialPosCheckScript TutoPosChkSc;
    private SSRootSetScript SSRootSc;

    /// <summary>
    /// Orb launches in wave 2; the third one ends the wave.
    /// </summary>
    private int Wave2TapCt;
    /// <summary>
    /// Defeats in wave 3; the fifth one ends the tutorial.
    /// </summary>
    private int Wave3TaosuCt;

    /// <summary>
    /// Markers attached under each orb during wave 2, destroyed when that wave ends.
    /// </summary>
    private GameObject[] TutoWave2;

    // Use this for initialization
    void Awake ()
    {
        BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
        VideoNo = 0;
        Wave2TapCt = 0; Wave3TaosuCt = 0;
        // The video canvas and the dialog stay hidden until Start or VideoStart shows them.
        VideoCanvasObj.GetComponent<Canvas>().enabled = false;
        DialogParentObj.SetActive(false);
    }

    void Start()
    {
        GameObject AnimeViewObj = GameObject.Find("FrontCamera/AnimeView");

        GameObject TutoAnimeObj = (GameObject)Instantiate(Resources.Load("TutoAnime", typeof(GameObject)));
        TutoAnimeObj.transform.parent = AnimeViewObj.transform;
        SSRootSc = TutoAnimeObj.GetComponent<SSRootSetScript>();

        SousaAnimeObj = (GameObject)Instantiate(Resources.Load("TutoReplayAnime", typeof(GameObject)));
        SousaAnimeObj.transform.parent = AnimeViewObj.transform;

        // Must be set before the dialog exists, so that its first close starts wave 1.
        TutoKind = EN_TUTORIAL_KIND.VIDEO1_ON;
        CreateDialog();
        SetTutoVideoOn(VideoNo);

        // Looked up after the first video starts; it is first used when that dialog closes.
        TutoPosChkSc = GameObject.FindGameObjectWithTag("TutorialTag").GetComponent<TutorialPosCheckScript>();
    }
	
	// Update is called once per frame
	void Update ()
    {
		// Polled every frame: reaching marker n plays a sound, updates the count text, shows
		// marker n+1 and calls TekiDie.
		if(TutoKind == EN_TUTORIAL_KIND.WAVE1_MOVE1)
        {
            if(TutoPosChkSc.CheckPlayerOn(0))
            {
                SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
                TutoSetumeiText.text = "画面をスライドして\n■まで移動してみよう\n(1/3)";
                TutoKind = EN_TUTORIAL_KIND.WAVE1_MOVE2;
                TutoPosChkSc.TutoPosOnOff(1);
                BManagerSc.TekiDie();
            }
        }
        else if(TutoKind == EN_TUTORIAL_KIND.WAVE1_MOVE2)
        {
            if(TutoPosChkSc.CheckPlayerOn(1))
            {
                SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
                TutoSetumeiText.text = "画面をスライドして\n■まで移動してみよう\n(2/3)";
                TutoKind = EN_TUTORIAL_KIND.WAVE1_MOVE3;
                TutoPosChkSc.TutoPosOnOff(2);
                BManagerSc.TekiDie();
            }
        }
        else if (TutoKind == EN_TUTORIAL_KIND.WAVE1_MOVE3)
        {
            if (TutoPosChkSc.CheckPlayerOn(2))
            {
                SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
                SousaButtonObj.SetActive(false);
                SousaAnimeObj.SetActive(false);
                TutoSetumeiText.gameObject.SetActive(false);
                // -1 matches no marker index, so all three markers are hidden.
                TutoPosChkSc.TutoPosOnOff(-1);
                BManagerSc.TekiDie();
                SSRootSc.gameObject.SetActive(false);

                TutoKind = EN_TUTORIAL_KIND.VIDEO2_ON;
                VideoNo += 1;
            }
        }
	}

    /// <summary>
    /// Runs when a clip reaches its end once VideoStart has subscribed it, and enables the close
    /// button, so the player watches the clip through first.
    /// </summary>
    void Loop(UnityEngine.Video.VideoPlayer vp)
    {
        TutoVPSc.ButtonOK();
    }

    public void TutoTekiTaosu()
    {
        Wave3TaosuCt += 1;
        if(Wave3TaosuCt >= 5)
        {
            SousaButtonObj.SetActive(false);
            SousaAnimeObj.SetActive(false);
            // Removes this whole object, which ends the tutorial flow.
            Destroy(this.gameObject);
        }
        else
        {
            SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
            // Counts on from WAVE3_TAOSU1, so the enum order must match: one defeat gives value
            // 10, four give 13.
            TutoKind = EN_TUTORIAL_KIND.WAVE3_TAOSU1 + Wave3TaosuCt;
            TutoSetumeiText.text = "ヒエの珠を悪霊に\n当てて浄化しよう\n(" + Wave3TaosuCt + "/5)";
            TutoSetumeiText.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Called once per orb launch in wave 2; launches one and two only update the text, and the
    /// third tears down the wave and queues video 3.
    /// </summary>
    public void TutoTamaOn()
    {
        Wave2TapCt += 1;
        if (Wave2TapCt == 1)
        {
            SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
            TutoKind = EN_TUTORIAL_KIND.WAVE2_TAP2;
            TutoSetumeiText.text = "ヒエの珠に近づいて\n画面をたっぷすると\n珠を飛ばせるよ\n(1/3)";
            BManagerSc.TekiDie();
        }
        else if(Wave2TapCt == 2)
        {
            SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
            TutoKind = EN_TUTORIAL_KIND.WAVE2_TAP3;
            TutoSetumeiText.text = "ヒエの珠に近づいて\n画面をたっぷすると\n珠を飛ばせるよ\n(2/3)";
            BManagerSc.TekiDie();
        }
        else
        {
            SousaButtonObj.SetActive(false);
            SousaAnimeObj.SetActive(false);
            BManagerSc.TutoTamaTapFlg = false;
            for (int i = 0; i < BManagerSc.NowStageSc.TamaList.Count; i++)
            {
                Destroy(TutoWave2[i]);
            }

            SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
            TutoSetumeiText.gameObject.SetActive(false);
            BManagerSc.TekiDie();
            SSRootSc.gameObject.SetActive(false);

            TutoKind = EN_TUTORIAL_KIND.VIDEO3_ON;
            VideoNo += 1;
        }
    }

    /// <summary>
    /// Returns true only when a video stage is pending, after showing that video with its button
    /// greyed out until Loop enables it; otherwise it changes nothing and returns false.
    /// </summary>
    public bool BattleStartOn()
    {
        bool ret = false;
        if ((TutoKind == EN_TUTORIAL_KIND.VIDEO2_ON) || (TutoKind == EN_TUTORIAL_KIND.VIDEO3_ON))
        {
            SetTutoVideoOn(VideoNo);
            TutoVPSc.SetTitle(Titles[VideoNo]);
            TutoVPSc.gameObject.SetActive(true);
            TutoVPSc.ButtonOff();
            ret = true;
        }
        return ret;
    }

    public void VideoStart()
    {
        Debug.Log("VideoStart");
        VideoCanvasObj.GetComponent<Canvas>().enabled = true;
        DialogParentObj.SetActive(true);
        // Rewinds so the clip plays from its first frame.
        VPlayer.frame = 0;
        VPlayer.loopPointReached += Loop;
    }

    private void CreateDialog()
    {
        TutoVPSc = Instantiate(PreTutoVideoDialog, DialogParentObj.transform).GetComponent<TutoVideoPopScript>();
        // Sibling index 1 places the dialog second among DialogParentObj's children, which fixes
        // its draw order there.
        TutoVPSc.gameObject.transform.SetSiblingIndex(1);

        TutoVPSc.SetButtonCallBack(CloseDialogCallBack);
        TutoVPSc.SetTitle(Titles[VideoNo]);
    }

    /// <summary>
    /// Handles the dialog button and does not read kind. It stops the video, then starts the wave
    /// that matches TutoKind; any other state means a replay was closed, so the battle resumes at
    /// normal speed.
    /// </summary>
    void CloseDialogCallBack(int kind)
    {
        SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
        
        EndTutoVideoOff();
        if (TutoKind == EN_TUTORIAL_KIND.VIDEO1_ON)
        {
            TutoVPSc.gameObject.SetActive(false);
            SousaButtonObj.SetActive(true);
            SousaAnimeObj.SetActive(true);

            TutoKind = EN_TUTORIAL_KIND.WAVE1_MOVE1;
            TutoPosChkSc.TutoPosOnOff(0);
            TutoSetumeiText.text = "画面をスライドして\n■まで移動してみよう\n(0/3)";
            TutoSetumeiText.gameObject.SetActive(true);
            BManagerSc.BattleStart();
            SSRootSc.gameObject.SetActive(true);
            // The animation index follows the wave: 0 here, 1 for wave 2.
            SSRootSc.SSRoot.AnimationPlay(0, 0, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
        }
        else if (TutoKind == EN_TUTORIAL_KIND.VIDEO2_ON)
        {
            SousaButtonObj.SetActive(true);
            SousaAnimeObj.SetActive(true);

            // Sized to the orb count at this moment; each marker is parented to its orb at local
            // origin and unit scale, so it moves with the orb.
            TutoWave2 = new GameObject[BManagerSc.NowStageSc.TamaList.Count];
            for (int i = 0; i < BManagerSc.NowStageSc.TamaList.Count; i++)
            {
                TutoWave2[i] = (GameObject)Instantiate(Resources.Load("TutoTamaUnder", typeof(GameObject)));
                TutoWave2[i].transform.parent = BManagerSc.NowStageSc.TamaList[i].transform;
                TutoWave2[i].transform.localPosition = Vector3.zero;
                TutoWave2[i].transform.localScale = Vector3.one;
            }

            TutoVPSc.gameObject.SetActive(false);

            TutoKind = EN_TUTORIAL_KIND.WAVE2_TAP1;
            TutoSetumeiText.text = "ヒエの珠に近づいて\n画面をたっぷすると\n珠を飛ばせるよ\n(0/3)";
            TutoSetumeiText.gameObject.SetActive(true);
            BManagerSc.BattleStart();
            SSRootSc.gameObject.SetActive(true);
            SSRootSc.SSRoot.AnimationPlay(1, 0, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
        }
        else if (TutoKind == EN_TUTORIAL_KIND.VIDEO3_ON)
        {
            SousaButtonObj.SetActive(true);
            SousaAnimeObj.SetActive(true);

            TutoVPSc.gameObject.SetActive(false);

            TutoKind = EN_TUTORIAL_KIND.WAVE3_TAOSU1;
            TutoSetumeiText.text = "ヒエの珠を悪霊に\n当てて浄化しよう\n(0/5)";
            TutoSetumeiText.gameObject.SetActive(true);
            BManagerSc.BattleStart();
        }
        else
        {
            TutoVPSc.gameObject.SetActive(false);
            BManagerSc.BattleSt = EN_BATTLE_ST.BATTLE;
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Shows the dialog and plays clip no, which must be from 0 to 2.
    /// </summary>
    public void SetTutoVideoOn(int no)
    {
        DialogParentObj.SetActive(true);
        VPlayer.clip = TutorialVideo[no];
        VPlayer.Play();
    }

    public void EndTutoVideoOff()
    {
        DialogParentObj.SetActive(false);
        VPlayer.Stop();
    }

    public void ReStartVideoButtonOn()
    {
        // Ignored while the battle is already stopped, which also blocks a second replay while one
        // is open.
        if (BManagerSc.BattleSt == EN_BATTLE_ST.STOP)
        {
            return;
        }
        BManagerSc.BattleSt = EN_BATTLE_ST.STOP;
        SetTutoVideoOn(VideoNo);
        TutoVPSc.gameObject.SetActive(true);
        // Unlike BattleStartOn, this enables the button at once, so a replay can be closed early.
        TutoVPSc.ButtonOK();
        // Time stays stopped until the last branch of CloseDialogCallBack sets timeScale back to
        // 1.
        Time.timeScale = 0;
    }

}
