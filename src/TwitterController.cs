/*
 * Handles the one-time share reward. OnTwitter hides the reward button if the reward was already
 * granted, and otherwise launches a Java share activity with a prefilled message. OnTwitterResult
 * receives the outcome as a string. On success it grants the reward, saves it, hides the title's
 * button and opens the title's reward dialog.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class TwitterController : MonoBehaviour {

	private bool TwitterAckWaitFlg;
	public TitleManagerScript TManagerSc;

	public void OnTwitter()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		// TManagerSc is looked up by the name TitleManager on each call, and OnTwitterResult uses
		// it, so OnTwitter must have run first.
		TManagerSc = GameObject.Find("TitleManager").GetComponent<TitleManagerScript>();
		if (SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TwitterPresentFlg) {
			TManagerSc.TwitterPresentObj.SetActive(false);
		} else {
			//-- TwitterActivityへの移行 ----
			AndroidJavaClass sampleObj = new AndroidJavaClass("raltedex.twitter.TwShare");
			sampleObj.CallStatic("LaunchTwitterActivity", "超爽快!和風吹っ飛ばしアクション「かんなぎ少女」 #かんなぎ少女\nダウンロード：https://goo.gl/aAKZp2\n公式PV：https://www.youtube.com/watch?v=a72L1zXL_7U\n\nこれおもしろい");
		}
	}

	public void OnTwitterResult(string rel)
	{
		Debug.Log("rel = " + rel);
		TwitterAckWaitFlg = false;
		// Only "ON" grants the reward; "NON" and any other value just play the OK sound.
		if(rel =="ON") {//-- 成功
			Debug.Log("ツイート成功");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_CHIRIN);
			// Once this flag is saved, OnTwitter and TitleManagerScript.Start both hide the reward
			// button.
			SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TwitterPresentFlg = true;
			SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ChangeLvData(EN_LV_KIND.TAMA_NUM, 1);
			SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.SaveData();
			TManagerSc.TwitterPresentObj.SetActive(false);
			TManagerSc.TwitterPresentDialog();
		} else if(rel == "NON") {//--ツイッター未設定
			Debug.Log("ツイッターなし");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		} else {//-- ユーザーキャンセル
			Debug.Log("ツイート失敗");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		}
	}
}
