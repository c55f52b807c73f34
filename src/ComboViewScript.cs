/*
 * Shows the player's combo count with a scale pop, a colour tier and a score-multiplier text, and
 * fades it out over ComboTime unless a new hit refreshes it. The count itself lives in
 * PlayerScript, which pushes it through ComboCtChange, and on timeout this view calls back into
 * the player to reset it. A number that arrives during the pop animation is held and replayed when
 * the animation ends.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;    //TMP

public class ComboViewScript : MonoBehaviour
{
    private CanvasGroup MyCanvasGroup;
    public TextMeshProUGUI HitNumText; //コンボ数がなるやつ
    public TextMeshProUGUI BaiNumText; //得点倍率
    [HideInInspector] public bool ComboOKFlg;
    private float ComboTimeCt;
    public float ComboTime = 5f;

    private int SetComboNum;
    private bool WaitChangeNumFlg;
    private bool HitAnimeFlg;

    public BattleManagerScript BManagerSc;  //バトルマネージャー

    private Color[] ComboTopColor;
    private Color[] ComboBottomColor; 
   
    private void Awake()
    {
        ComboTopColor = new Color[]
       {
            new Color(1f,0.5f,0.25f),
            new Color(0f,0.7843f,0.137255f),
            new Color(0.11765f,0.15686f,1f),
            new Color(0.78431f,0.07843f,1f),
       };

        ComboBottomColor = new Color[]
        {
            new Color(1f,1f,0.11765f),
            new Color(1f,1f,0.11765f),
            new Color(0.392157f,1f,1f),
            new Color(1f,0.54902f,0.54902f),
        };

        MyCanvasGroup = GetComponent<CanvasGroup>();
        ComboOKFlg = false;
        SetComboNum = 0;
        HitAnimeFlg = false;
        WaitChangeNumFlg = false;
        // Starting inactive keeps Update from running until ComboCtChange reactivates the object.
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (ComboOKFlg && !HitAnimeFlg)
        {
            // The timer is frozen while the pop animation plays.
            ComboTimeCt -= Time.deltaTime;
            if(ComboTimeCt <= 0)
            {
                MyCanvasGroup.alpha = 0;
                gameObject.SetActive(false);
                ComboOKFlg = false;
                // This also resets the player's count, which calls ClearComboView back here.
                BManagerSc.PlayerSc.ClearComboNum();
            }
            else
            {
                // Alpha follows the remaining time with a floor of 0.2; with ComboTime 5 and 0.5 s
                // left, 0.1 is raised to 0.2.
                float aNum = ComboTimeCt / ComboTime;
                if (aNum < 0.2f)
                {
                    aNum = 0.2f;
                }
                MyCanvasGroup.alpha = aNum;
            }
        }
    }
      
    public void ComboCtChange(int hct)
    {
        // A single hit is not shown, so the view first appears at 2.
        if (hct <= 1) return;

        SetComboNum = hct;

        if (!HitAnimeFlg)
        {
            if (!ComboOKFlg) gameObject.SetActive(true);
            ComboOKFlg = true;
            ComboTimeCt = ComboTime;
            MyCanvasGroup.alpha = 1f;

            HitNumText.gameObject.transform.localScale = Vector3.one;

            HitAnimeFlg = true;

            SetTextView(SetComboNum);

            var mySequence = DOTween.Sequence();
            mySequence
                .Append(HitNumText.gameObject.transform.DOScale(1.4f, 0.1f))
                .Append(HitNumText.gameObject.transform.DOScale(1.0f, 0.1f))
                .OnComplete(() =>
                {
                    HitAnimeFlg = false;
                    if (WaitChangeNumFlg)
                    {
                        ComboCtChange(SetComboNum);
                        WaitChangeNumFlg = false;
                    }
                });
        }
        else
        {
            // Only the latest number is kept in SetComboNum and OnComplete replays it once, so
            // counts that arrive in between are skipped.
            WaitChangeNumFlg = true;
        }
    }

    private void SetTextView(int num)
    {
        HitNumText.text = num.ToString();  //数字表示

        // Tiers go by tens: 2 to 9 use colour 0, 10 to 19 colour 1, and 30 or more colour 3.
        int ColorNum = (num / 10);  //色変換
        if(ColorNum > 3)
        {
            ColorNum = 3;
        }
        HitNumText.colorGradient = new VertexGradient(ComboTopColor[ColorNum], ComboTopColor[ColorNum], ComboBottomColor[ColorNum], ComboBottomColor[ColorNum]);

        // The multiplier table is indexed from hit count 1 and capped at index 29, so 2 hits read
        // entry 1 and 40 hits read entry 29; ComboBaiText needs 30 entries.
        num--;
        if(num > 29)
        {
            num = 29;
        }
        BaiNumText.text = BManagerSc.ComboBaiText[num]; //得点倍率
    }

    public void ClearComboView()
    {
        ComboOKFlg = false;
        SetComboNum = 0;
        HitAnimeFlg = false;
        WaitChangeNumFlg = false;
        gameObject.SetActive(false);
    }
}
