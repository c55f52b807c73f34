/*
 * Serialized table with one Param row per level; each row pairs stat values (double) with the
 * point cost (long) for each stat.
 */
using System.Collections.Generic;
using UnityEngine;

//レベルごとのプレイヤーステータスと必要ポイント（-1は最大レベル）
public class Entity_PlayerStatusData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[System.Serializable]
	public class Param
	{
		public double AtkNum;
		public double DefNum;
		public double HpNum;
		public double PointUpNum;
		public double TamaTimeNum;
		public double TamaPowerNum;
		/// <summary>
		/// TamaNum is a whole count, unlike the other double stats.
		/// </summary>
		public int TamaNum;
		public long AtkPoint;
		public long DefPoint;
		public long HpNumPoint;
		public long PointUpPoint;
		public long TamaTimePoint;
		public long TamaPowerPoint;
		public long TamaNumPoint;
	}
}
