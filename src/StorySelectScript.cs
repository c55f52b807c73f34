/*
 * Story list screen. Start adds one bar per readable story to the scroll view and gives each bar
 * BarButtonOn as its callback. A tap opens the story view on the dialog canvas and hides the list;
 * close opens one of two settings dialogs, chosen by RakutenErrFlg, and destroys the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using UnityEngine.SceneManagement;


public class StorySelectScript : MonoBehaviour {

	public	GameObject	PreStoryBar;
	public	GameObject	SViewObj;

	PlayerDataManagerScript PDataMSc;

	public	GameObject	PreSettingDialog;
	public	GameObject	PreSettingDialog2Obj;

	GameObject DialogCanvasObj;

	public	GameObject PreStoryObj;

	public	GameObject NonStoryTextObj;




	void Start () {

		DialogCanvasObj = GameObject.Find("DialogCanvas");

		PDataMSc=PlayerDataManagerScript.Instance;

		int storyNum = PDataMSc.GameData.ClearStoryNo;
		// With no cleared story, the empty-list text shows and no bars are made.
		if (storyNum == 0)
		{
			NonStoryTextObj.SetActive(true);
		}else{
			// ClearStoryNo 5 gives six bars, stories 0 through 5; the count is capped at 37.
			storyNum+=1;
			NonStoryTextObj.SetActive(false);
		}

		if (storyNum > 37) storyNum = 37;

		for (int i = 0; i < storyNum; i++)
		{
			var item = Instantiate(PreStoryBar, SViewObj.transform);
			StorySelectBarScript SSBSc = item.GetComponent<StorySelectBarScript>();
			SSBSc.SetStoryBar(i, BarButtonOn);
		}
	}

	// ストーリーバーを押したとき
	public void BarButtonOn(int sno)
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		var item = Instantiate(PreStoryObj, DialogCanvasObj.transform);
		YomikaesiStoryScript YMSc = item.GetComponent<YomikaesiStoryScript>();
		// The list is only deactivated, not destroyed, and its GameObject is handed to the story
		// view.
		YMSc.SetStoryData(sno,this.gameObject);


		this.gameObject.SetActive(false);

	}


	public void CloseButton()
	{
		SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
		// The reduced dialog replaces the full one when RakutenErrFlg is set.
		if (!GameManagerScript.Instance.RakutenErrFlg)
		{
			Instantiate(PreSettingDialog, DialogCanvasObj.transform);
		}
		else
		{
			Instantiate(PreSettingDialog2Obj, DialogCanvasObj.transform);
		}


		Destroy(this.gameObject);

	}



}
