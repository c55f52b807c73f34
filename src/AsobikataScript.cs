/*
 * Drives a paged how-to-play panel. Start fills the page texts and draws page 0. The back and next
 * buttons step PageNo by one and redraw. The close button reports to a caller-supplied callback
 * and destroys the panel. Pages 0–2 play a tutorial video clip, and pages 3 onward show a sprite
 * and an explanation text, both indexed by PageNo minus 3.
 */
using UnityEngine;
using UnityEngine.Video;
using TMPro;
using UnityEngine.UI;
using System.Collections;

public class AsobikataScript : MonoBehaviour
{
    public GameObject BackButtonObj;
    public GameObject NextButtonObj;
    private string[] TitleString;
    private string[] SetumeiString;
    public TextMeshProUGUI TitleLabel;
    public TextMeshProUGUI SetumeiLabel;
    public GameObject VideoObj;
    public GameObject ImageObj;
    public VideoClip[] TutorialVideo;
    public VideoPlayer VPlayer;
    public Sprite[] SpriteArray;
    public Image ImageView;
    private int PageNo;
    //CallBackUse
    private System.Action<bool> CloseButtonCallBack;
    public GameObject RawImageObj;

    // Use this for initialization
    void Start()
    {
        PageNo = 0;
        // The nine titles set the page count, so the last page is index 8, where only the back
        // button stays active.
        TitleString = new string[] { "移動してみよう", "ヒエの珠を吹き飛ばそう", "悪霊を浄化しよう", "巨体な悪霊を倒そう",
            "体力について", "敵から出る珠について", "制限時間について", "連続攻撃", "強化" };
        // These six explanations cover only the image pages 3–8; for example, page 5 reads
        // SetumeiString[2] and SpriteArray[2].
        SetumeiString = new string[] {
            "強敵ゲージを０にすると、\nステージがクリアになるよ。",
            "攻撃を受けると体力が減るよ。\n防御力を上げると体力が\n減りにくくなるよ。",
            "悪霊から出現する珠には\n小さく軽い珠や大きく重い珠など\n様々な種類があるよ。",
            "制限時間が経過すると\n浄化失敗になるよ。\n時間は浄化達成で全回復するよ。",
            "連続攻撃数が増えるほど\n悪霊に与えるダメージや\n獲得魂が増えていくよ。",
            "手に入れた魂を使って\nキャラクターや珠を\n強化しよう。" };
        DrawAsobikata();
    }

    public void SetCallBackFunc(System.Action<bool> callBack)
    {
        CloseButtonCallBack = callBack;
    }

    void DrawAsobikata()
    {
        // ModoruButtonOn and NextButtonOn do not check bounds, so hiding the button at each end is
        // what keeps PageNo within 0 to TitleString.Length - 1.
        if (PageNo == 0)
        {
            BackButtonObj.SetActive(false);
            NextButtonObj.SetActive(true);
        }
        else if ( PageNo == TitleString.Length - 1)
        {
            BackButtonObj.SetActive(true);
            NextButtonObj.SetActive(false);
        }
        else
        {
            BackButtonObj.SetActive(true);
            NextButtonObj.SetActive(true);
        }

        TitleLabel.text = TitleString[PageNo];

        if (PageNo < 3)
        {
            VideoObj.SetActive(true);
            ImageObj.SetActive(false);
            RawImageObj.SetActive(false);
            // Each page's clip restarts from frame 0, so revisiting a page plays it from the
            // beginning.
            VPlayer.clip = TutorialVideo[PageNo];
            VPlayer.frame = 0;
            VPlayer.Play();
            StartCoroutine(WaitOnRawImage());
        }
        else
        {
            VideoObj.SetActive(false);
            ImageObj.SetActive(true);
            ImageView.sprite = SpriteArray[PageNo-3];
            SetumeiLabel.text = SetumeiString[PageNo-3];
            RawImageObj.SetActive(false);
        }

    }

    /// <summary>
    /// Keeps RawImageObj hidden until the player reports frame 5 or later, checking once per
    /// rendered frame.
    /// </summary>
    IEnumerator WaitOnRawImage()
    {
        while (VPlayer.frame < 5)
        {
            yield return null;
        }
        RawImageObj.SetActive(true);
    }

    public void ModoruButtonOn()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        PageNo--;
        DrawAsobikata();
    }

    public void NextButtonOn()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        PageNo++;
        DrawAsobikata();
    }

    public void CloseButtonOn()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        //CallBackObj
        CloseButtonCallBack(false);
        Destroy(gameObject);
    }
}
