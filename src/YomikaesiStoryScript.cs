using UnityEngine;
using System.Text;
using TMPro;

public class YomikaesiStoryScript : MonoBehaviour {	// Classの先頭はpublic 

	public TextMeshProUGUI TextMesh;
	public GameObject TouchLabelObj;
	/// <summary>
	/// True once the current line is fully shown and the next tap should advance.
	/// </summary>
	private bool TouchOnFlg;
	private bool EndFlg;
	private int SetumeiNo;
	public GameObject SkipObj;
	private int ViewClearNo;
	private GTextDataScript GTextDataSc;
	public GameObject NextButtonObj, CloseButtonObj;
	/// <summary>
	/// True while Update is typing the current line.
	/// </summary>
	private bool TypeEffectFlg;
	private int FinishMojiNum;
	private int TypeMojiCt;
	private float TypeMojiTimeCt;
	GameObject OyaObj;

	/// <summary>
	/// Reused buffers for the revealed prefix, the rest of the line, and that rest with alpha tags
	/// reinserted.
	/// </summary>
	StringBuilder SB_Shown;
	StringBuilder SB_Rest;
	StringBuilder SB_Hidden;

	void Awake()
	{
		GTextDataSc = SingletonMonoBehaviour<GTextDataScript>.Instance;
	}
	// Use this for initialization
	void Start () {
		SB_Shown = new StringBuilder();
		SB_Rest = new StringBuilder();
		SB_Hidden = new StringBuilder();
		SetumeiNo = 0;
		EndFlg = false;
		TouchOnFlg = false;
		TypeEffectFlg = false;
		SetTutorialData();
	}
	
	// Update is called once per frame
	void Update () {
		if (TypeEffectFlg) {
			// Adding 0.05 instead of resetting carries any overshoot into the next step, but at
			// most one step happens per frame.
			TypeMojiTimeCt -= Time.deltaTime;
			if (TypeMojiTimeCt <= 0f) {

				// A tag is revealed whole. For "ab<b>c" with TypeMojiCt 2, the scan moves
				// TypeMojiCt to 4 at '>', the increment makes it 5, and "ab<b>" is shown with no
				// visible character added.
				if (GTextDataSc.Story_Text[ViewClearNo, SetumeiNo][TypeMojiCt] == '<') {
					for (int i = TypeMojiCt + 1; i < FinishMojiNum; i++) {
						TypeMojiCt++;
						if (GTextDataSc.Story_Text[ViewClearNo, SetumeiNo][i] == '>') {
							break;
						}
					}
				}
				TypeMojiCt = TypeMojiCt + 1;
				SB_Shown.Length = 0;
				SB_Shown.Append(GTextDataSc.Story_Text[ViewClearNo, SetumeiNo].Substring(0, TypeMojiCt));
				SB_Rest.Length = 0;
				SB_Rest.Append(GTextDataSc.Story_Text[ViewClearNo, SetumeiNo].Substring(TypeMojiCt));
				// An empty rest means the whole line is shown, so typing ends and the label waits
				// for a tap.
				if (SB_Rest.ToString() == string.Empty) {
					TextMesh.text = "<alpha=#FF>" + SB_Shown;
					TypeEffectEnd();
				} else {
					SB_Hidden.Length = 0;
					// Zero alpha is reapplied after every tag in the hidden part, so whatever a
					// tag sets, the rest stays invisible.
					for (int i = 0; i < SB_Rest.Length; i++) {
						SB_Hidden.Append(SB_Rest[i]);
						if (SB_Rest[i] == '>') {
							SB_Hidden.Append("<alpha=#00>");
						}
					}
					TextMesh.text = "<alpha=#FF>" + SB_Shown + "<alpha=#00>" + SB_Hidden;
					TypeMojiTimeCt += 0.05f;
				}
			}
		}
	}

	/// <summary>
	/// チュートリアルデータをセット
	/// </summary>
	void SetTutorialData() {
		TextMesh.text = string.Empty;
		TouchLabelObj.SetActive(false);
		TypeEffectFlg = true;
		TypeMojiCt = 0;
		TypeMojiTimeCt = 0.05f;
		// FinishMojiNum bounds the tag scan in Update.
		FinishMojiNum = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo].Length;
	}

	/// <summary>
	/// Must run before Start, for example in the same frame as instantiation, because Start begins
	/// typing the line for ViewClearNo.
	/// </summary>
	public void SetStoryData(int st_no, GameObject oya_obj) {
		Debug.Log("ストーリーチェック st_no = " + st_no + " , ClearStoryNo = " + SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.ClearStoryNo);
		ViewClearNo = st_no;
		OyaObj = oya_obj;
		SkipObj.SetActive(true);
		SetBGM();
	}

	/// <summary>
	/// タッチ時
	/// </summary>
	public void OnTap() {
		if (EndFlg) return;
		TachFunc();
	}
	private void TachFunc() {
		if (TouchOnFlg) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
			bool endFlg = false;
			// Lines use indices 0 to 99. At 99 there is no further index to test, so the story
			// ends.
			if (SetumeiNo < 99) {
				//-- まだ行があるかチェック
				if (string.IsNullOrEmpty(GTextDataSc.Story_Text[ViewClearNo, SetumeiNo + 1])) {
					endFlg = true;
				}
			} else {
				endFlg = true;
			}
			if (endFlg) {
				TouchOnFlg = false;
				TouchLabelObj.SetActive(false);
				SkipObj.SetActive(false);
				Debug.Log("終わり ViewClearNo = " + ViewClearNo + ", ClearStoryNo = " + SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.ClearStoryNo);
				// Next appears only when ViewClearNo is below ClearStoryNo and below 36. With
				// ClearStoryNo 5, story 4 shows Next (5 < 6) and story 5 shows Close only (6 < 6
				// fails).
				if (ViewClearNo + 1 < SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.ClearStoryNo + 1 && ViewClearNo + 1 < 37) {
					Debug.Log("次へも表示");
					NextButtonObj.SetActive(true);
					CloseButtonObj.SetActive(true);
					Vector3 pos = CloseButtonObj.transform.localPosition;
					pos.x = -150;
					CloseButtonObj.transform.localPosition = pos;
				} else {
					Debug.Log("閉じるのみ");
					NextButtonObj.SetActive(false);
					CloseButtonObj.SetActive(true);
					Vector3 pos = CloseButtonObj.transform.localPosition;
					pos.x = 0;
					CloseButtonObj.transform.localPosition = pos;
				}
			} else {
				TouchOnFlg = false;
				SetumeiNo++;
				SetTutorialData();
			}
		} else if (TypeEffectFlg){
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
			TouchOnFlg = true;
			TextMesh.text = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo];
			TypeEffectFlg = false;
			TouchLabelObj.SetActive(true);
		}
	}

	public void TypeEffectEnd() {
		if (EndFlg) return;
		TouchOnFlg = true;
		TouchLabelObj.SetActive(true);
		TypeEffectFlg = false;
	}

	public void SkipButtonOn() {
		if (TypeEffectFlg) {
			TouchOnFlg = true;
			TextMesh.text = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo];
			TypeEffectFlg = false;
			TouchLabelObj.SetActive(true);
		}
		string nextStr;
		string lastStr = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo];
		// Finds the last non-empty line from the current one onward.
		for (int i = SetumeiNo; i < 100; i++) {
			nextStr = GTextDataSc.Story_Text[ViewClearNo, i];
			if (string.IsNullOrEmpty(nextStr)) break;
			lastStr = nextStr;
		}
		TextMesh.text = lastStr;
		// Setting SetumeiNo to 99 sends TachFunc into its end branch, which shows the end buttons.
		SetumeiNo = 99;
		TachFunc();
		SkipObj.SetActive(false);
	}
	public void NextButtonOn() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		ViewClearNo++;
		EndFlg = false;
		TouchOnFlg = false;
		TypeEffectFlg = false;
		SetumeiNo = 0;
		SetTutorialData();
		SetBGM();
		NextButtonObj.SetActive(false);
		CloseButtonObj.SetActive(false);
		SkipObj.SetActive(true);
	}
	public void CloseButtonOn() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_OPENING);
		OyaObj.SetActive(true);
		Destroy(this.gameObject);
	}

	/// <summary>
	/// BGMセット
	/// </summary>
	void SetBGM() {
		// Stories 24, 25 and 35 get boss music, 36 gets the opening music, and all others the
		// story music.
		if (ViewClearNo == 24 || ViewClearNo == 25 || ViewClearNo == 35) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_BOSS);
		} else if (ViewClearNo == 36) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_OPENING);
		} else {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(EN_BGM_KIND.BGM_STORY);
		}
	}
}
