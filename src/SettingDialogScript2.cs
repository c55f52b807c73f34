/*
 * Reduced settings dialog with the same close, dialog-swap, mute and external-page buttons as the
 * full one, but without the achievement badge or portal. Start finds the title manager, applies
 * the saved mute state without saving, then finds the dialog canvas that KaisouButtonOn parents
 * the next dialog to.
 */
using UnityEngine;
using TMPro;

public class SettingDialogScript2 : MonoBehaviour
{
	public	TextMeshProUGUI SoundLabel;
	public	GameObject	PreKaisouDialogObj;

	TitleManagerScript TMSc;

	GameObject DialogCanvasObj;


	void Start()
	{
		TMSc=GameObject.Find("TitleManager").GetComponent<TitleManagerScript>();
		//ローカルデータを更新
		SetSoundData(PlayerDataManagerScript.Instance.GameData.SoundMute,false);

		DialogCanvasObj = GameObject.Find("DialogCanvas");
	}

	public void CloseDialog()
	{
		// Clears the title manager's lock before destroying; KaisouButtonOn leaves it set.
		TMSc.ButtonLock = false;
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		Destroy(this.gameObject);
	}

	public void KaisouButtonOn()
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		Instantiate(PreKaisouDialogObj, DialogCanvasObj.transform);
		Destroy(this.gameObject);
	}


	public void SoundButtonOn()
	{
		// Flips the live mute state and saves it; the click sound after it is silent when muting.
		if (SoundManager.Instance.volume.Mute) {
			SetSoundData(false, true);
		}else{
			SetSoundData(true, true);
		}
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
	}

	/// <summary>
	/// mflg true mutes; the label names what the next press will do, and only saveflg writes the
	/// save data.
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


}
