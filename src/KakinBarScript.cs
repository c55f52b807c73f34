/*
 * Shows one paid upgrade button. SetKakinObj stores the upgrade kind and draws its next level, or
 * a Max mark, from the player data. KakinButtonOn forwards a tap to the matching Purchaser buy
 * method. A kind counts as maxed when its level-table entry's point value is -1, and maxed bars
 * are dimmed and ignore taps. The ALL kind is maxed only when each of the six kinds numbered 0–5
 * is maxed, and RedrawView re-reads the levels after they change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KakinBarScript : MonoBehaviour
{
    private EN_KAKIN_KIND KakinKind;
    public TextMeshProUGUI Lv_Text;
    public GameObject LvMaxObj;
    public CanvasGroup CGroup;
    public Image BackImage;
    private Purchaser Purch;
    private PlayerDataManagerScript PDataMSc;
    private bool ButtonEnable;

    // Use this for initialization
    void Awake()
    {
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        // Looks up the Purchaser once by object name, so the scene must contain an object named
        // PurchaserObj when this runs.
        Purch = GameObject.Find("PurchaserObj").GetComponent<Purchaser>();
    }

    public void SetKakinObj(EN_KAKIN_KIND kkind)
    {
        // Fetches the player data here too, in case this is called before Awake has run.
        if (PDataMSc == null)
        {
            PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        }
        KakinKind = kkind;
        SetView(KakinKind);
    }

    public void RedrawView()
    {
        SetView(KakinKind);
    }

    void SetView(EN_KAKIN_KIND kkind)
    {
        var ZenMax = false;
        var nowLv = 0;
        if (kkind == EN_KAKIN_KIND.ALL)
        {
            // Checks kinds numbered 0–5 and stops at the first one that is not yet maxed, so
            // ZenMax ends true only if all six are maxed; the level label is not changed for this
            // kind.
            for (int i = 0; i < 6; i++)
            {
                ZenMax = CheckMaxLv((EN_KAKIN_KIND)i, out nowLv);
                if (!ZenMax)
                {
                    break;
                }
            }

        }
        else
        {
            ZenMax = CheckMaxLv(kkind, out nowLv);
            if (ZenMax)
            {
                SetLv("Max");
            }
            else
            {
                // Shows the level the next purchase would reach; for example, a stored level of 4
                // displays "5".
                SetLv("" + (nowLv + 1));
            }
        }
        SetEnable(!ZenMax);
    }

    void SetEnable(bool tb)
    {
        if (tb)
        {
            CGroup.alpha = 1;
            BackImage.color = Color.white;
        }
        else
        {
            // This dimmed look goes with ButtonEnable being false, which makes KakinButtonOn
            // return before it plays a sound or starts a purchase.
            CGroup.alpha = 0.7f;
            BackImage.color = new Color(0.15f, 0.15f, 0.15f);
        }
        ButtonEnable = tb;
    }

    /// <summary>
    /// Returns the stored level through lv and reads that level's row in ExPlayerStatusData; a
    /// point value of -1 in that row marks the level as maxed.
    /// </summary>
    bool CheckMaxLv(EN_KAKIN_KIND kkind, out int lv)
    {
        var Max = false;
        var p = -1L;
        if (kkind == EN_KAKIN_KIND.ATK)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.ATK];
            p = PDataMSc.ExPlayerStatusData.param[lv].AtkPoint;
        }
        else if (kkind == EN_KAKIN_KIND.DEF)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.DEF];
            p = PDataMSc.ExPlayerStatusData.param[lv].DefPoint;
        }
        else if (kkind == EN_KAKIN_KIND.TAMASII_UP)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.POINT_UP];
            p = PDataMSc.ExPlayerStatusData.param[lv].PointUpPoint;
        }
        else if (kkind == EN_KAKIN_KIND.HP)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.HP];
            p = PDataMSc.ExPlayerStatusData.param[lv].HpNumPoint;
        }
        else if (kkind == EN_KAKIN_KIND.RANGE)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_RANGE];
            p = PDataMSc.ExPlayerStatusData.param[lv].TamaTimePoint;
        }
        else if (kkind == EN_KAKIN_KIND.FORCE)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_POWER];
            p = PDataMSc.ExPlayerStatusData.param[lv].TamaPowerPoint;
        }
        else if (kkind == EN_KAKIN_KIND.TAMANUM)
        {
            lv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM];
            p = PDataMSc.ExPlayerStatusData.param[lv].TamaNumPoint;
        }
        else
        {
            // Any other kind gives level 0 and point 0, which is reported as not maxed.
            lv = 0;
            p = 0;
        }
        if (p == -1)
        {
            Max = true;
        }
        return Max;
    }

    void SetLv(string ts)
    {
        if (ts.Equals("Max"))
        {
            Lv_Text.gameObject.SetActive(false);
            LvMaxObj.SetActive(true);
        }
        else
        {
            Lv_Text.text = ts;
            Lv_Text.gameObject.SetActive(true);
            LvMaxObj.SetActive(false);
        }
    }

    //課金用

    public void KakinButtonOn()
    {
        if (!ButtonEnable)
        {
            return;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        // Each branch only starts the store purchase; the level change happens later, in
        // Purchaser.ProcessPurchase, once the store reports the purchase.
        if (KakinKind == EN_KAKIN_KIND.ATK)
        {
            Purch.Buy_AtkUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.DEF)
        {
            Purch.Buy_DefUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.TAMASII_UP)
        {
            Purch.Buy_SoulUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.HP)
        {
            Purch.Buy_HPUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.RANGE)
        {
            Purch.Buy_RangeUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.FORCE)
        {
            Purch.Buy_ForceUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.TAMANUM)
        {
            Purch.Buy_TamaUp_Consumable();
        }
        else if (KakinKind == EN_KAKIN_KIND.ALL)
        {
            Purch.Buy_AllUp_Consumable();
        }
    }


}
