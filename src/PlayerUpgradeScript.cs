/*
 * Drives one row of the upgrade screen by reading the player's current level for one upgrade kind
 * and the cost of the next level from the shared player data. It shows the level, the cost or a
 * max marker, and dims the row when the upgrade can't be bought. SetUpgradeObj must run first to
 * bind the kind and the owning screen. Tapping the row forwards the purchase to that screen, plays
 * a level-up animation and redraws from the updated data, while RedrawPowerUp lets the owner
 * refresh the row after other rows spend points.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlayerUpgradeScript : MonoBehaviour {
    public TextMeshProUGUI Lv_Text;
    public TextMeshProUGUI UseTamasii_Text;
    public GameObject LvMaxObj;
    public CanvasGroup CGroup;
    public Image BackImage;
    public Script_SpriteStudio_Root LvUp_SSRoot;

    EN_UPGRADE_KIND UpKind;
    PlayerDataManagerScript PDataMSc;
    UpgradeGamenScript UpgradeGSc;
    /// <summary>
    /// Set only by SetEnable from the last redraw; UpgradeButtonOn ignores taps while it is false,
    /// so the dimmed look and the tap rule agree.
    /// </summary>
    bool ButtonEnable;

    public GameObject OsusumeObj;

    void Awake () {
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        // The level-up animation stays hidden until a purchase, and the end callback hides it
        // again after each play.
        LvUp_SSRoot.gameObject.SetActive(false);
        LvUp_SSRoot.FunctionPlayEnd = LvUp_AnimeCallBackPlayEnd;
    }

    public bool LvUp_AnimeCallBackPlayEnd ( Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl ) {
        LvUp_SSRoot.gameObject.SetActive(false);
        return(true);
    }

    public void SetUpgradeObj ( EN_UPGRADE_KIND up_kind, GameObject upgrade_obj ) {
        // Fetches the data manager here as well, for the case where this is called before Awake
        // has run.
        if ( PDataMSc == null ) PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        UpKind = up_kind;
        UpgradeGSc = upgrade_obj.GetComponent<UpgradeGamenScript>();
        SetPowerUpLabels(UpKind);
    }

    void SetLv ( string ts ) {
        // The literal "Max" swaps the number label for the max-level object; any other text is
        // shown as the level number.
        if ( ts.Equals("Max") ) {
            Lv_Text.gameObject.SetActive(false);
            LvMaxObj.SetActive(true);
        } else {
            Lv_Text.text = ts;
            Lv_Text.gameObject.SetActive(true);
            LvMaxObj.SetActive(false);
        }
    }
    void SetPoint ( string ts ) {
        // An empty string hides the cost label, which is how a maxed-out row shows no price.
        if ( string.IsNullOrEmpty(ts) ) {
            UseTamasii_Text.gameObject.SetActive(false);
        } else {
            UseTamasii_Text.gameObject.SetActive(true);
            UseTamasii_Text.text = ts;
        }
    }
    void SetEnable ( bool tb ) {
        if ( tb ) {
            CGroup.alpha = 1f;
            BackImage.color = Color.white;
        } else {
            // Disabled rows are faded to 70% opacity and their background darkened; ButtonEnable
            // is stored afterwards so taps follow the same state.
            CGroup.alpha = 0.7f;
            BackImage.color = new Color(0.15f, 0.15f, 0.15f);
        }
        ButtonEnable = tb;
    }

    public void RedrawPowerUp () {
        SetPowerUpLabels(UpKind);
    }

    /// <summary>
    /// Looks up the stored level index for the kind, then reads the next-level cost from the status
    /// table row at that index. ATK and DEF also toggle the recommendation marker from
    /// CheckOsusume, while the other kinds leave it as it was. A kind not handled below keeps level
    /// 0 and cost 0.
    /// </summary>
    void SetPowerUpLabels ( EN_UPGRADE_KIND upkind ) {
        long lvpoint = 0;
        int lvno = 0;
        if ( upkind == EN_UPGRADE_KIND.ATK ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.ATK];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].AtkPoint;
            if ( PDataMSc.CheckOsusume(EN_UPGRADE_KIND.ATK) ) {
                OsusumeObj.SetActive(true);
            } else {
                OsusumeObj.SetActive(false);
            }
        } else if ( upkind == EN_UPGRADE_KIND.DEF ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.DEF];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].DefPoint;
            if ( PDataMSc.CheckOsusume(EN_UPGRADE_KIND.DEF) ) {
                OsusumeObj.SetActive(true);
            } else {
                OsusumeObj.SetActive(false);
            }
        } else if ( upkind == EN_UPGRADE_KIND.TAMASII_UP ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.POINT_UP];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].PointUpPoint;
        } else if ( upkind == EN_UPGRADE_KIND.HP ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.HP];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].HpNumPoint;
        } else if ( upkind == EN_UPGRADE_KIND.RANGE ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_RANGE];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].TamaTimePoint;
        } else if ( upkind == EN_UPGRADE_KIND.FORCE ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_POWER];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].TamaPowerPoint;
        } else if ( upkind == EN_UPGRADE_KIND.TAMANUM ) {
            lvno = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM];
            lvpoint = PDataMSc.ExPlayerStatusData.param[lvno].TamaNumPoint;
        }
        // A cost of -1 in the table marks the top level: the row shows Max, hides the cost and is
        // disabled.
        if ( lvpoint == -1 ) {
            SetLv("Max");
            SetPoint(string.Empty);
        } else {
            // Levels are stored from 0 and shown from 1; e.g. lvno 4 with cost 1200 shows level 5
            // and "1,200".
            SetLv(string.Empty + (lvno + 1));
            SetPoint(string.Format("{0:#,##0}", lvpoint));
        }
        // The row is enabled only when the player holds at least the cost; with cost 1200 it is
        // dimmed at 1000 points and enabled at 1200.
        if ( lvpoint > PDataMSc.GameData.Point || lvpoint == -1 ) {
            SetEnable(false);
        } else {
            SetEnable(true);
        }
    }

    public void UpgradeButtonOn () {
        if ( !ButtonEnable ) return;
        // The owning screen performs the purchase for this kind; the labels are redrawn afterwards
        // so the new level, cost and remaining points are read after the change.
        UpgradeGSc.UpgradeButtonOn(UpKind);
        LvUp_SSRoot.gameObject.SetActive(true);
        LvUp_SSRoot.AnimationPlay();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_POWERUP);
        SetPowerUpLabels(UpKind);
    }
}
