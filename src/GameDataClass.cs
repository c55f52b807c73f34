/*
 * A plain container of public fields with defaults and no methods, so nothing here validates or
 * stores its values.
 */
using UnityEngine;
using DG.Tweening;

public class GameDataClass
{
	public bool SoundMute = false;
	public int MovieKoukokuCt = 0;
	public int MovieMitaCt = 0;
	public int ReviewCt = 0;
	public double MaxPoint = 0;
	public double ChMaxPoint = 0;
	public decimal Point = 0;
	public decimal ChPoint = 0;
	public ulong PlayCt = 0;
	/// <summary>
	/// Left null until assigned, unlike the number fields, so it must be allocated before indexing.
	/// </summary>
	public int[] LvData;
	public int[] ChLvData;
	public int TutorialSt = 0;
	public int StageClearNo = 0;
	public int ClearStoryNo = 0;
	public string RankingName;
	public int Ranking = 0;
	public string RankingID;
	public bool TwitterPresentFlg = false;
	public int BestRankingNum = 0;
}
