/*
 * A serializable reference type, unlike STekiData, so every holder of one instance sees the same
 * settings.
 */
using UnityEngine;

//敵の種類ごとの設定
[System.Serializable]
public class StageTekiPatarn
{
	public double Hp;
	public double Atk;
	public double Score;
	public float AtkKankaku;
	public GameObject PreTekiObj;
	public EN_TEKI_NAVSIZE NavSize;
	public int CreateCount;			//あらかじめ作っておく数
	public GameObject PreDropTamaObj;
}
