/*
 * Upgrade screen with two tabs: player stat upgrades and purchase bars. Awake caches the player
 * data, shows the point total and selects the player tab without redrawing it. Start registers the
 * screen with the purchaser object and initialises one upgrade row per upgrade kind and eight
 * purchase bars. An upgrade press picks the stat method, which charges that level's cost and
 * raises the level by one; the label is then refreshed, the rows redrawn and the data saved. Back
 * reports false through the stored callback and destroys the screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

using UnityEngine.UI;

public class UpgradeGamenScript : MonoBehaviour
{

	//Select
	EN_AC_KIND ActiveSelect;

	PlayerDataManagerScript PDataMSc;
	/// <summary>
	/// Must be set through SetCallBackFunc before BackButton runs, since BackButton calls it
	/// without a check.
	/// </summary>
	private System.Action<bool> BackButtonCallBack;

	public Image PlayerUpImage;
	public Image KakinImage;
	public Sprite[] PlayerUpSp;
	public Sprite[] KakinSp;

	public TextMeshProUGUI Tamasii_Text;

	public GameObject PlayerObj;
	public GameObject KakinObj;

	public PlayerUpgradeScript[] PlayerUpgradeSc;
	public KakinBarScript[] KakinBarSc;

	// 一番初め

	void Awake()
	{
		PDataMSc = PlayerDataManagerScript.Instance;

		SetPointNumLabel();
		// view_flg is false because the rows are only initialised later, in Start.
		SetActiveSelect(EN_AC_KIND.PLAYER, false);
	}

	// Use this for initialization
	void Start()
	{
		GameObject.Find("PurchaserObj").GetComponent<Purchaser>().SetUpGamen(this.gameObject);

		// PlayerUpgradeSc needs at least MAX_COUNT entries, and each index is cast to its upgrade
		// kind.
		for (int i = 0; i < (int)EN_UPGRADE_KIND.MAX_COUNT; i++)
		{
			PlayerUpgradeSc[i].SetUpgradeObj((EN_UPGRADE_KIND)i, this.gameObject);
		}

		// KakinBarSc needs eight entries, passed as EN_KAKIN_KIND 0 to 7.
		for (int i = 0; i < 8; i++)
		{
			KakinBarSc[i].SetKakinObj((EN_KAKIN_KIND)i);
		}
		
	}

	public void SetCallBackFunc(System.Action<bool> callBack)
	{
		BackButtonCallBack = callBack;
	}

	void SetActiveSelect(EN_AC_KIND skind, bool view_flg = true)
	{
		ActiveSelect = skind;
		SetActiveDraw(skind, view_flg);

	}

	void SetActiveDraw(EN_AC_KIND skind, bool view_flg = true)
	{
		// Sprite index 1 marks the selected tab and 0 the other one; any kind other than PLAYER
		// shows the purchase tab.
		if (skind == EN_AC_KIND.PLAYER) {
			//TopButton
			PlayerUpImage.sprite = PlayerUpSp[1];
			KakinImage.sprite = KakinSp[0];
			PlayerObj.SetActive(true);
			KakinObj.SetActive(false);

			if(view_flg) RedrawPlayerUpgrade();
		}
		else {
			PlayerUpImage.sprite = PlayerUpSp[0];
			KakinImage.sprite = KakinSp[1];
			KakinObj.SetActive(true);
			PlayerObj.SetActive(false);
			if (view_flg) RedrawKakin();
		}
	}


	void SetPointNumLabel()
	{
		// "#,##0" adds digit grouping and keeps a zero: 1234567 shows as "1,234,567" and 0 as "0".
		Tamasii_Text.text = string.Format("{0:#,##0}", PDataMSc.GameData.Point);

	}


	//戻るボタン-----------
	public void BackButton(bool banner_flg=true)
	{

		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		// Always reports false.
		BackButtonCallBack(false);
		Destroy(this.gameObject);
	}



	public void PlayerUpgradeButtonOn()
	{
		//押せなくする
		if (ActiveSelect == EN_AC_KIND.PLAYER) return;


		SetActiveSelect(EN_AC_KIND.PLAYER, true);
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

	}

	public void KakinButtonOn()
	{
		//押せなくする
		if (ActiveSelect == EN_AC_KIND.KAKIN) return;
		SetActiveSelect(EN_AC_KIND.KAKIN, true); 
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
	}

	/// <summary>
	/// Points are spent and the level raised without checking the point total here. A kind not in
	/// this chain still refreshes the label, redraws and saves.
	/// </summary>
	public void UpgradeButtonOn(EN_UPGRADE_KIND ukind)
	{
		if (ukind == EN_UPGRADE_KIND.ATK) AtkPowerUp();
		else if (ukind == EN_UPGRADE_KIND.DEF) DefPowerUp();
		else if (ukind == EN_UPGRADE_KIND.TAMASII_UP) PointUpPowerUp();
		else if (ukind == EN_UPGRADE_KIND.HP) HpPowerUp();
		else if (ukind == EN_UPGRADE_KIND.RANGE) RangePowerUp();
		else if (ukind == EN_UPGRADE_KIND.FORCE) ForcePowerUp();
		else if (ukind == EN_UPGRADE_KIND.TAMANUM) TamaNumPowerUp();

		SetPointNumLabel();
		RedrawPlayerUpgrade();

		PDataMSc.SaveData();

	}

	/// <summary>
	/// The cost comes from the param row at the current level: at level 3 it charges
	/// param[3].AtkPoint and moves to level 4, so the next press charges param[4]. The other stat
	/// methods follow the same steps with their own level kind and cost column.
	/// </summary>
	void AtkPowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.ATK];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].AtkPoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.ATK, 1);
	}

	void DefPowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.DEF];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].DefPoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.DEF, 1);
	}

	void PointUpPowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.POINT_UP];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].PointUpPoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.POINT_UP, 1);
	}

	void HpPowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.HP];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].HpNumPoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.HP, 1);
	}

	void RangePowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_RANGE];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].TamaTimePoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.TAMA_RANGE, 1);
	}

	void ForcePowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_POWER];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].TamaPowerPoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.TAMA_POWER, 1);
	}

	void TamaNumPowerUp()
	{
		int upLv = PDataMSc.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM];
		decimal UpPoint = PDataMSc.ExPlayerStatusData.param[upLv].TamaNumPoint;
		PDataMSc.AddPoint(-UpPoint);
		PDataMSc.ChangeLvData(EN_LV_KIND.TAMA_NUM, 1);
	}

	void RedrawPlayerUpgrade()
	{
		for (int i = 0; i < (int)EN_UPGRADE_KIND.MAX_COUNT; i++)
		{
			PlayerUpgradeSc[i].RedrawPowerUp();
		}

	}

	/// <summary>
	/// Public, unlike the player redraw, and repeats the same fixed count of eight used in Start.
	/// </summary>
	public void RedrawKakin()
	{
		for (int i = 0; i < 8; i++)
		{
			KakinBarSc[i].RedrawView();
		}

	}

}
