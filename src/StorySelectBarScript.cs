/*
 * One row of the story list. SetStoryBar stores the story number and the parent's callback and
 * shows that story's title. Button0 reports the number and then ignores taps for half a second,
 * counted down in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class StorySelectBarScript : MonoBehaviour
{
	public	TextMeshProUGUI StoryText;
	int StoryNo;

	private System.Action<int> ParentCallBack;
	bool TouchFlg;
	float TouchCt;

	void Start () {
		TouchFlg = false;
		TouchCt = 0;
	}

	void Update()
	{
		if (TouchFlg)
		{
			TouchCt -= Time.deltaTime;
			if (TouchCt <= 0)
			{
				TouchFlg = false;
			}
		}
	}
	public void SetStoryBar(int sno,System.Action<int> callBack)
	{
		StoryNo=sno;
		ParentCallBack = callBack;
		StoryText.text = GTextDataScript.Instance.StoryTitle[StoryNo];
	}

	public void Button0()
	{
		if (TouchFlg) return;

		TouchFlg = true;
		TouchCt = 0.5f;
		if (ParentCallBack != null) ParentCallBack(StoryNo);
		}
}
