/*
 * Being a struct, a STekiData is copied on assignment or when read from a list, so edits to a copy
 * change only that copy.
 */
using UnityEngine;

//ステージに置く敵1体分のデータ（StageScriptがコピーを書き戻す）
[System.Serializable]
public struct STekiData
{
	public EN_STAGE_TEKI_KIND STekiKind;
	public EN_STAGE_POP_POINT En_Pos;	//初期位置の番号
	public Transform InitPos;
	public double Hp;
	public double Atk;
	public double Score;
	public float AtkKankaku;
	public GameObject PreTekiObj;
	public EN_TEKI_NAVSIZE NavSize;
	public bool ToujyouFlg;				//最初から登場するか
	public EN_TEKI_STATUS TekiStatus;
}
