/*
 * Shows one story as typed text, page by page, from GTextDataSc.Story_Text[story, page], and tells
 * the parent manager when it ends. SetStoryData picks the story and has to run before Start lays
 * out page 0. Update reveals one character every 0.05 s, taking whole <...> tags at once, and
 * keeps the rest invisible with alpha tags. A tap finishes the current page, or, once TouchOnFlg
 * is set, moves on through TachFunc. When the next page is empty, or the page is 99, the parent's
 * BattleManagerScript or ResultManagerScript is notified and the object destroys itself after 0.5
 * s. Story 2 is a tutorial where each page may require a specific button.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class StageStartStoryScript : MonoBehaviour {

	public TextMeshProUGUI TextMesh;
	public GameObject TouchLabelObj;
	private bool TouchOnFlg;
	private bool EndFlg;
	private bool ImageFlg;
	private int SetumeiNo;

	private int ViewClearNo;

	//説明が終わったら呼びに行く相手
	private GameObject OyaManagerObj;

	//今はバトルシーンか、リザルトシーンか
	private bool BattleSceneFlg;
	private GTextDataScript GTextDataSc;

	//1文字ずつ表示するのに使う
	private bool TypeEffectFlg;
	private int FinishMojiNum;
	private int TypeMojiCt;
	private float TypeMojiTimeCt;

	private StringBuilder SB_Shown;
	private StringBuilder SB_Rest;
	private StringBuilder SB_Hidden;

	//スキップボタン
	public GameObject SkipObj;
	private EN_RESULT_TUTORIAL_KIND[] TouchKind;

	//ここからチュートリアル用の項目
	public GameObject PowerUpMaskObj;
	public GameObject BackImageObj;
	public GameObject ModoruMaskObj;
	public GameObject KyoukaObj;
	public GameObject BackButtonObj;
	public GameObject TamasiiMaskObj;
	void Awake () {
		GTextDataSc = SingletonMonoBehaviour<GTextDataScript>.Instance;
		BattleSceneFlg = false;
		// One entry per tutorial page, indexed by SetumeiNo.
		TouchKind = new[] {
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT,
		EN_RESULT_TUTORIAL_KIND.TAP_KYOUKA,
		EN_RESULT_TUTORIAL_KIND.TAP_TAMASII,
		EN_RESULT_TUTORIAL_KIND.TAP_ATK_UP,
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT,
		EN_RESULT_TUTORIAL_KIND.TAP_DEF_UP,
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT,
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT,
		EN_RESULT_TUTORIAL_KIND.TAP_KYOUKA_MODORU,
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT,
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT,
		EN_RESULT_TUTORIAL_KIND.TAP_NEXT};
	}

	// Use this for initialization
	void Start () {
		SB_Shown = new StringBuilder();
		SB_Rest = new StringBuilder();
		SB_Hidden = new StringBuilder();
		SetumeiNo = 0;
		EndFlg = false;
		ImageFlg = false;
		TouchOnFlg = false;
		TypeEffectFlg = false;
		SetTutorialData();
	}

	void Update () {
		if (TypeEffectFlg) {
			TypeMojiTimeCt -= Time.deltaTime;
			if (TypeMojiTimeCt <= 0) {
				//多分タグの<アルファ>とか飛ばしちゃってると思う
				if (GTextDataSc.Story_Text[ViewClearNo, SetumeiNo][TypeMojiCt] == '<') {
					for (int i = TypeMojiCt + 1; i < FinishMojiNum; i++) {
						TypeMojiCt++;
						if (GTextDataSc.Story_Text[ViewClearNo, SetumeiNo][i] == '>') {
							break;
						}
					}
				}
				TypeMojiCt++;
				SB_Shown.Length = 0;
				SB_Shown.Append(GTextDataSc.Story_Text[ViewClearNo, SetumeiNo].Substring(0, TypeMojiCt));
				SB_Rest.Length = 0;
				SB_Rest.Append(GTextDataSc.Story_Text[ViewClearNo, SetumeiNo].Substring(TypeMojiCt));
				if (SB_Rest.ToString() == string.Empty) {
					TextMesh.text = "<alpha=#FF>" + SB_Shown;
					TypeEffectEnd();
				} else {
					// An alpha-zero tag follows every '>' in the hidden part, so a tag inside it
					// cannot make the rest visible again.
					SB_Hidden.Length = 0;
					for (int i = 0; i < SB_Rest.Length; i++) {
						SB_Hidden.Append(SB_Rest[i]);
						if (SB_Rest[i] == '>') {
							SB_Hidden.Append("<alpha=#00>");
						}
					}
					TextMesh.text = "<alpha=#FF>" + SB_Shown + "<alpha=#00>" + SB_Hidden;
					// Adding keeps leftover time, but at most one character is revealed per frame.
					TypeMojiTimeCt += 0.05f;
				}
			}
		}
	}

	//StoryNo:シナリオの番号
	//OyaObj:返って行く先のオブジェクト
	//bflg  :バトルシーン中はTrueにしてね
	public bool SetStoryData (int sno, GameObject oya_obj, bool bflg = true) {
		// In battle, stage 62, 92 and 122 map to stories 37, 38 and 39, and stages below 32 map
		// through HatuStageToStoryNo; any other stage returns false. Outside battle, sno is the
		// story number if it is below 37. The method returns true only for a story not yet
		// cleared, or while TutorialSt is 0.
		BattleSceneFlg = bflg;
		int st_no;
		if (bflg) {
			if (sno == 62) {
				st_no = 37;
			} else if (sno == 92) {
				st_no = 38;
			} else if (sno == 122) {
				st_no = 39;
			} else if (sno < 32) {
				st_no = GTextDataSc.HatuStageToStoryNo[sno];
			} else {
				return false;
			}
		} else {
			if (sno < 37) {
				st_no = sno;
			} else {
				return false;
			}
		}
		//まだクリアしていないストーリーなら
		if (st_no > SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.ClearStoryNo || SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 0) {
			OyaManagerObj = oya_obj;
			ViewClearNo = st_no;

			//チュートリアルの時だけは
			if (ViewClearNo == 2) {
				TextMesh.gameObject.transform.localPosition = new Vector3(0, -245f, 0);
				TouchLabelObj.transform.localPosition = new Vector3(0, -530f, 0);
				SkipObj.SetActive(false);
			} else {
				SkipObj.SetActive(true);
			}

			return true;
		} else {
			Debug.Log("ストーリーない");
			return false;
		}
	}

	/// <summary>
	/// Restarts typing for page SetumeiNo. For story 2, it also shows the mask or button that the
	/// page's TouchKind needs.
	/// </summary>
	private void SetTutorialData () {
		//まずは文章をいったんも消す
		TextMesh.text = string.Empty;
		TouchLabelObj.SetActive(false);
		TypeEffectFlg = true;
		TypeMojiCt = 0;
		TypeMojiTimeCt = 0.05f;
		FinishMojiNum = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo].Length;

		if (ViewClearNo == 2) {
			if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_KYOUKA) {
				//強化のボタンに表示を戻す
				KyoukaObj.SetActive(true);
			} else if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_ATK_UP) {
				//それぞれの強化画面に進める
				TamasiiMaskObj.SetActive(false);
				BackImageObj.SetActive(false);
				PowerUpMaskObj.SetActive(true);
			} else if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_DEF_UP) {
				BackImageObj.SetActive(false);
				Vector3 MPos = PowerUpMaskObj.transform.localPosition;
				MPos.y = -140f;
				PowerUpMaskObj.transform.localPosition = MPos;
				PowerUpMaskObj.SetActive(true);
			} else if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_KYOUKA_MODORU) {
				BackButtonObj.SetActive(true);
				ModoruMaskObj.SetActive(true);
				BackImageObj.SetActive(false);
			} else if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_TAMASII) {
				TamasiiMaskObj.SetActive(true);
				BackImageObj.SetActive(false);
			}
		}
	}

	//強化ボタンを押した時
	public void TutoKyoukaButtonOn () {
		// Acts only after the page is fully shown. It forwards the press, advances the page, and
		// SetAsLastSibling draws this object above its siblings again.
		if (TouchOnFlg) {
			OyaManagerObj.GetComponent<ResultManagerScript>().TutoPuGradeButtonOn();
			TachFunc();
			KyoukaObj.SetActive(false);
			gameObject.transform.SetAsLastSibling();
		}
	}

	public void TutoUpButtonOn () {
		// One button serves both upgrade pages: ATK_UP pages press upgrade 0, and any other page
		// presses upgrade 1.
		if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_ATK_UP) {
			TutoAtkUpButtonOn();
		} else {
			TutoDefUpButtonOn();
		}
	}

	private void TutoAtkUpButtonOn () {
		if (TouchOnFlg) {
			OyaManagerObj.GetComponent<ResultManagerScript>().UpGGamenSc.PlayerUpgradeSc[0].UpgradeButtonOn();
			TachFunc();
			BackImageObj.SetActive(true);
			PowerUpMaskObj.SetActive(false);
		}
	}

	private void TutoDefUpButtonOn () {
		if (TouchOnFlg) {
			OyaManagerObj.GetComponent<ResultManagerScript>().UpGGamenSc.PlayerUpgradeSc[1].UpgradeButtonOn();
			TachFunc();
			BackImageObj.SetActive(true);
			PowerUpMaskObj.SetActive(false);
		}
	}

	public void TutoModoruButtonOn () {
		if (TouchOnFlg) {
			OyaManagerObj.GetComponent<ResultManagerScript>().UpGGamenSc.BackButton(true);
			TachFunc();
			BackButtonObj.SetActive(false);
			ModoruMaskObj.SetActive(false);
			BackImageObj.SetActive(true);
		}
	}

	//チュートリアル用の特殊入力かどうか
	private bool CheckTutorialTokushu () {
		// True for tutorial pages that must be advanced by a button, not a plain tap; the touch
		// label stays hidden on those.
		if (ViewClearNo == 2 && TouchKind[SetumeiNo] != EN_RESULT_TUTORIAL_KIND.TAP_NEXT && TouchKind[SetumeiNo] != EN_RESULT_TUTORIAL_KIND.TAP_TAMASII) {
			return true;
		}
		return false;
	}

	//これが終わった時には親に返事を返して、
	public void OnTap () {
		if (EndFlg) {
			return;
		}

		//仕様上、いきなりタップした時に
		//これを実行したら、チュートリアルは次に行かないよ
		if (ViewClearNo == 2) {
			// On button pages, a tap only finishes the typing and never advances the page.
			if (TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_NEXT || TouchKind[SetumeiNo] == EN_RESULT_TUTORIAL_KIND.TAP_TAMASII) {
				TachFunc();
			} else if (TypeEffectFlg) {
				TouchOnFlg = true;
				TextMesh.text = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo];
				TypeEffectFlg = false;
				if (!CheckTutorialTokushu()) {
					TouchLabelObj.SetActive(true);
				}
			}
		} else {
			TachFunc();
		}
	}

	//タップした時
	private void TachFunc () {
		if (TouchOnFlg) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
			bool EndStFlg = false;
			// Page 99 is treated as the last page, which SkipButtonOn uses to force the end.
			if (SetumeiNo < 99) {
				if (string.IsNullOrEmpty(GTextDataSc.Story_Text[ViewClearNo, SetumeiNo + 1])) {
					EndStFlg = true;
				}
			} else {
				EndStFlg = true;
			}
			if (EndStFlg) {
				//最後のはあらかじめ99に入れておく
				TouchOnFlg = false;
				TextMesh.enabled = false;
				bool koko_flg = false;
				SkipObj.SetActive(false);
				if (!koko_flg) {
					EndFlg = true;
					if (ImageFlg) {
						if (BattleSceneFlg) {
							OyaManagerObj.GetComponent<BattleManagerScript>().StartStoryEnd();
						} else {
							OyaManagerObj.GetComponent<ResultManagerScript>().StoryEnd();
						}
						TouchOnFlg = false;
						Destroy(gameObject, 0.5f);
						return;
					}
					if (BattleSceneFlg) {
						OyaManagerObj.GetComponent<BattleManagerScript>().StartStoryEnd();
					} else {
						OyaManagerObj.GetComponent<ResultManagerScript>().StoryEnd();
					}
					Destroy(gameObject, 0.5f);
				}
			} else {
				// Clearing TouchOnFlg makes the next tap finish the new page's typing instead of
				// skipping the page.
				TouchOnFlg = false;
				SetumeiNo++;
				SetTutorialData();
			}
		} else if (TypeEffectFlg) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK);
			TouchOnFlg = true;
			TextMesh.text = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo];
			TypeEffectFlg = false;
			if (!CheckTutorialTokushu()) {
				TouchLabelObj.SetActive(true);
			}
		}
	}

	//一文字ずつ出す
	public void TypeEffectEnd () {
		// Ignored once the story has ended.
		if (EndFlg) {
			return;
		}
		TouchOnFlg = true;
		if (!CheckTutorialTokushu()) {
			TouchLabelObj.SetActive(true);
		}
		TypeEffectFlg = false;
	}

	public void SkipButtonOn () {
		if (TypeEffectFlg) {
			TouchOnFlg = true;
			TextMesh.text = GTextDataSc.Story_Text[ViewClearNo, SetumeiNo];
			TypeEffectFlg = false;
			if (!CheckTutorialTokushu()) {
				TouchLabelObj.SetActive(true);
			}
		}
		// Forcing page 99 sends TachFunc into its end branch; the block above sets TouchOnFlg
		// during typing, so the end is reached in this same call.
		SetumeiNo = 99;
		TachFunc();
		SkipObj.SetActive(false);

	}
}
