/*
 * Settings dialog on the title screen. Start applies the saved mute state to the sound manager
 * without saving it again, finds the title manager and the dialog canvas, and draws the badge;
 * Update then redraws the badge each frame from the count of unclaimed achievements. Each button
 * plays the click sound first. Close releases the title manager's button lock and destroys the
 * dialog; another button swaps this dialog for a new one on the canvas; the sound button flips
 * mute and saves it; three buttons open external pages; the last logs an analytics event and opens
 * the SessionM portal.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class SettingDialogScript : MonoBehaviour
{
	public	TextMeshProUGUI SoundLabel;
	public	GameObject	PreKaisouDialogObj;
	public TextMeshProUGUI BadgeLabel;
	public GameObject BadeObj;
	int BadgeNum;


	TitleManagerScript TMSc;
	GameObject DialogCanvasObj;


	void Start()
	{

		// -99 is the starting value BadgeDraw compares the count against; this class does not
		// assign it again.
		BadgeNum = -99;

		//ローカルデータを更新
		SetSoundData(PlayerDataManagerScript.Instance.GameData.SoundMute,false);

		
		TMSc=GameObject.Find("TitleManager").GetComponent<TitleManagerScript>();
		DialogCanvasObj = GameObject.Find("DialogCanvas");

		BadgeDraw();
	}

	void Update()
	{
		BadgeDraw();
	}

	void BadgeDraw()
	{
		if (BadeObj != null)
		{

			// Polled from Update, so the badge follows claims made while the dialog is open.
			int Nokori = SessionM.GetInstance().GetUnclaimedAchievementCount();

			if (Nokori != BadgeNum) {
				// A count of zero or less hides both the number and the badge object.
				if (Nokori > 0)
				{
					// Caps the shown number at one digit: 12 unclaimed shows as "9".
					if (Nokori > 9) Nokori = 9;
					BadgeLabel.text = Nokori.ToString();
					BadgeLabel.enabled = true;
					BadeObj.SetActive(true);

				}
				else
				{
					BadgeLabel.enabled = false;
					BadeObj.SetActive(false);
				}
			}

		}
	}

	public void CloseDialog()
	{
		// Only this exit clears ButtonLock; KaisouButtonOn destroys the dialog without clearing
		// it.
		TMSc.ButtonLock = false;
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		Destroy(this.gameObject);
	}

	public void KaisouButtonOn()
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		// The replacement dialog is parented to the canvas found in Start, so Start must have run
		// first.
		Instantiate(PreKaisouDialogObj, DialogCanvasObj.transform);
		Destroy(this.gameObject);
	}


	public void SoundButtonOn()
	{
		// Reads the live mute state from the sound manager, not the save data, flips it and saves
		// it. Because the click sound plays after the change, it is heard when unmuting and silent
		// when muting.
		if (SoundManager.Instance.volume.Mute) {
			SetSoundData(false, true);
		}else{
			SetSoundData(true, true);
		}
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
	}

	/// <summary>
	/// mflg true mutes every source; the label shows the action the next press will perform. Save
	/// data is written only when saveflg is true, so Start passes false for a value it has just
	/// read from that data.
	/// </summary>
	void SetSoundData(bool mflg, bool saveflg=false)
	{
		//SE
		SoundManager.Instance.SoundMute(mflg);
		if (mflg) SoundLabel.text = "音を出す";
		else	  SoundLabel.text = "音を消す";

		if (saveflg)
		{
			PlayerDataManagerScript.Instance.GameData.SoundMute = mflg;
			PlayerDataManagerScript.Instance.SaveData();
		}
	}

	public void TwitterButtonOn()
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		Application.OpenURL("https://twitter.com/sample_studio_dev");
	}

	public void SiteButtonOn()
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		Application.OpenURL("http://www.studio-site.example/kannagi.html");
	}


	public void HttpJumpButtonOn()
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		Application.OpenURL("http://www.studio-site.example/privacy_policy.html");
	}


	public void RakutenButtonOn()
	{

		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

		// The current unclaimed count is sent under the "BADGE" key of the custom event.
		var Nokori = SessionM.GetInstance().GetUnclaimedAchievementCount();
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "BADGE", Nokori }
		};

		Analytics.CustomEvent("RAKUTEN", parameters);

		// The service region is set before the portal is shown.
		SessionM.SetServiceRegion(ServiceRegion.JAPAN);
		SessionM.GetInstance().ShowPortal();
	}


}
