/*
 * Serialized multiplier table; each row holds four parallel arrays, one entry per lap, for spawn
 * time, HP, attack and score.
 */
using System.Collections.Generic;
using UnityEngine;

//周回ごとの倍率（行はステージ2～31、配列は周回数0～10）
public class Entity_ShuukaiData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[System.Serializable]
	public class Param
	{
		public double[] PopTime;
		public double[] Hp;
		public double[] Atk;
		public double[] Score;
	}
}
