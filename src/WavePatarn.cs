//1ウエーブの設定
[System.Serializable]
public class WavePatarn
{
	public int ClearTekiNum;		//クリアまでに倒す数
	public int TekiMinNum;			//画面にいる最低数
	public float TCTimeMin;
	public float TCTimeMax;
	/// <summary>
	/// Entries rise to 100, so with 50,80,100 the kinds get 50%, 30% and 20%.
	/// </summary>
	public float[] TekiKakuritu;	//敵の種類ごとの累積%（例 50,80,100）
}
