/*
 * Builds a pool of enemy objects for a stage, then brings enemies out of that pool on a timer
 * during battle. SetStageData creates one TekiScript for each StageTekiData entry, plus
 * CreateCount hidden extras for each pattern, and fills their stats from TekiPatarn, scaled by lap
 * data. Update first waits until every enemy is ready or still INIT, then places the starting
 * balls and sets StageOKFlg. After that, while the battle state is BATTLE, a countdown calls
 * CheckTekiView, which revives INIT enemies of a randomly rolled kind at spawn points. Timers, the
 * wave's kill target and the minimum on-field count come from WavePatarnData[WaveNo] and grow with
 * ShuukaiNum.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageScript : MonoBehaviour {
	public float ClipUp = 5;
	public float ClipLeft = -8.5f;
	public float ClipRight = -8.5f;
	public float ClipBottom;

	/// <summary>
	/// TamaScript copies these as the ball's play area: Up and Bottom bound z, Left and Right bound
	/// x.
	/// </summary>
	public float HaniUp = 50;
	public float HaniBottom;
	public float HaniLeft = -9;
	public float HaniRight = 9;

	//シナリオボスステージフラグ
	public bool BossStageFlg = false;
	public EN_STAGE_TEKI_KIND BossKind;
	/// <summary>
	/// Indexed by WaveNo in SetBossHp.
	/// </summary>
	public double[] BossHp;
	//1ウエーブの設定          
	public WavePatarn[] WavePatarnData; //WaveNoによって最大値が決まる

	//球を取得するためのリスト
	public List<GameObject> TamaList;
	public Transform[] TamaInitPos;
	public Transform[] TekiInitPos;
	//出現座標
	public Transform[] TekiCreatePos;

	//敵の出現比率
	public StageTekiPatarn[] TekiPatarn;
	//ステージの敵データ一覧
	public List<STekiData> StageTekiData;

	//この面に出現する敵の数
	[HideInInspector] public int TekiCount;
	/// <summary>
	/// Sized to the scenario entries plus every pattern's CreateCount; the entries after the
	/// scenario ones are the hidden pool.
	/// </summary>
	[HideInInspector] public TekiScript[] StageTekiSc;

	//ready,goの後の玉の生成がOKならTrue
	[HideInInspector] public bool StageOKFlg;

	//今何波目なのかを保存
	[HideInInspector] public int WaveNo;
	//このステージの最大WAVE数
	[HideInInspector] public int MaxWaveNo;

	//次の敵が出現するまでのタイマー
	private float TekiInitCt;
	private BattleManagerScript BManagerSc;

	/// <summary>
	/// Holds only the scenario enemy count; CheckTekiView spawns only while it is under 40.
	/// </summary>
	private int BattleTekiNum;
	private int BossNo;
	//出現比率かけ
	private float PopBai;

	void Awake () {
		BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
		//敵の出現ストップ
		StageOKFlg = false;
		//戦いの最初の波
		WaveNo = 0;
		//ウエーブ数を取得
		MaxWaveNo = WavePatarnData.Length;
	}

	public void SetStageData () {
		if (BManagerSc.ShuukaiNum != 0) {
			Entity_ShuukaiData sdata = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ExShuukaiData;
			// Lap data is indexed by StageNo - 2. For example, stage 3 on lap 1 reads
			// param[1].PopTime[1].
			PopBai = (float)sdata.param[BManagerSc.StageNo - 2].PopTime[BManagerSc.ShuukaiNum];
		} else {
			PopBai = 1f;
		}

		//イベント前のDataと、スポーンパターンで出る分
		TekiCount = StageTekiData.Count;

		int MaxTekiCount = TekiCount;
		BattleTekiNum = MaxTekiCount;
		for (int i = 0; i < TekiPatarn.Length; i++) {
			// Example: 5 scenario enemies and patterns with CreateCount 3 and 2 give an array of
			// 10.
			MaxTekiCount += TekiPatarn[i].CreateCount;
		}
		//あらかじめ作って、隠すようにした。増やす分を先に作っちゃう
		StageTekiSc = new TekiScript[MaxTekiCount];

		//DataからEnemyのDataに持ってく
		for (int i = 0; i < TekiCount; i++) {
			//敵のデータを用意
			//EnemyDataに持ってく
			TekiTypeData_To_TekiData(i);
			//敵をGameObjectとして生成

			StageTekiSc[i] = Instantiate(StageTekiData[i].PreTekiObj).GetComponent<TekiScript>();
			StageTekiSc[i].gameObject.transform.parent = gameObject.transform;
			StageTekiSc[i].SetTekiData(StageTekiData[i], i, gameObject);
			//ボスステージ

			if (BossStageFlg) {
				// Each match overwrites BossNo and calls SetBossHp, so if several entries share
				// the boss kind, the last one ends up as BossNo.
				if (StageTekiData[i].STekiKind == BossKind) {
					BossNo = i;
					StageTekiSc[i].BossFlg = true;
					SetBossHp();
				}
			}
		}
		//増やす分

		int j = TekiCount;
		for (int i = 0; i < TekiPatarn.Length; i++) {
			STekiData EtData = new STekiData();
			// The pattern index is cast to the enemy kind, so TekiPatarn must be ordered like
			// EN_STAGE_TEKI_KIND; TekiTypeData_To_TekiData uses that cast to index back into
			// TekiPatarn.
			EtData.STekiKind = (EN_STAGE_TEKI_KIND)i;
			EtData.En_Pos = EN_STAGE_POP_POINT.INIT_POS1;

			for (int n = 0; n < TekiPatarn[i].CreateCount; n++) {
				StageTekiData.Add(EtData);
				// Passing false sets ToujyouFlg false for pool entries; CreateTeki later picks
				// entries whose status is INIT.
				TekiTypeData_To_TekiData(j, false);
				StageTekiSc[j] = Instantiate(StageTekiData[j].PreTekiObj).GetComponent<TekiScript>();
				StageTekiSc[j].gameObject.transform.parent = gameObject.transform;
				StageTekiSc[j].SetTekiData(StageTekiData[j], j, gameObject);
				j++;
			}
		}
		// From here TekiCount equals the array length, so later loops cover the pool too.
		TekiCount = j;
	}

	// Use this for initialization
	void Start () {
		SetTekiTimeMax();
	}

	// Update is called once per frame
	void Update () {
		if (!StageOKFlg) {
			//敵の初期データyが終わってたら
			bool DataOKFlg = true;
			// Setup waits until every enemy is either ready or still hidden in the pool; balls are
			// only placed once that holds.
			for (int i = 0; i < TekiCount; i++) {
				if (!StageTekiSc[i].TekiOKFlg && StageTekiSc[i].TekiSt != EN_TEKI_STATUS.INIT) {
					DataOKFlg = false;
					break;
				}
			}
			if (DataOKFlg) {
				//球の初期登録
				for (int i = 0; i < BManagerSc.PlayerSc.MainTamaCt; i++) {
					// Balls are capped by both MainTamaCt and TamaInitPos. For example, MainTamaCt
					// 5 with 3 positions places 3.
					if (TamaInitPos.Length <= i) {
						break;
					}

					GameObject ptama = Instantiate(BManagerSc.PreAddTamaObj, TamaInitPos[i].position, Quaternion.identity);
					TamaList.Add(ptama);
				}

				StageOKFlg = true;
			}
		} else {
			if (BManagerSc.BattleSt == EN_BATTLE_ST.BATTLE) {
				//次の敵の出現時間を測る
				TekiInitCt -= Time.deltaTime;
				if (TekiInitCt <= 0) {
					// On a failed spawn the timer is held at 0, so the spawn is retried next
					// frame.
					if (CheckTekiView()) {
						//次の出現時間を設定
						TekiInitCt = GetNextTekiCreateTime();
					} else {
						TekiInitCt = 0;
					}
				}
			}
		}
	}

	public void ResetNextTekiCreateTime () {
		TekiInitCt = 0;
	}

	public void SetTekiTimeMin () {
		TekiInitCt = WavePatarnData[WaveNo].TCTimeMin * PopBai;
	}

	public void SetTekiTimeMax () {
		TekiInitCt = WavePatarnData[WaveNo].TCTimeMax * PopBai;
	}

	public void ReqTekiInitCt () {
		// Only shortens the countdown. With min time 3 and PopBai 1, a countdown of 8 becomes 3,
		// and a countdown of 2 is left alone.
		if (TekiInitCt > WavePatarnData[WaveNo].TCTimeMin * PopBai) {
			TekiInitCt = WavePatarnData[WaveNo].TCTimeMin * PopBai;
		}
	}

	//次の敵が出現するまでのタイマーを取得する
	private float GetNextTekiCreateTime () {
		//現在の敵の数を確認して、足りなかったら、短くする
		if (BManagerSc.TekiShutugenCt < GetMinTekiNum()) {
			return WavePatarnData[WaveNo].TCTimeMin * PopBai;
		}
		return WavePatarnData[WaveNo].TCTimeMax * PopBai;
	}

	//ゲームスタート
	public void StartTeki () {
		for (int i = 0; i < TekiCount; i++) {
			// Only IDLE enemies start here; pooled INIT ones wait for CreateTeki.
			if (StageTekiSc[i].TekiSt == EN_TEKI_STATUS.IDLE) {
				StageTekiSc[i].StartTeki(false, Vector3.zero);
			}
		}
	}

	//次に出現する敵の種類をランダムで決める
	private EN_STAGE_TEKI_KIND GetNextTekiKind () {
		//ランダムを出す
		float rand = Random.Range(0f, 100f);
		//確率を取得
		float kakuritu;
		EN_STAGE_TEKI_KIND NextKind = EN_STAGE_TEKI_KIND.TEKI1;

		// TekiKakuritu is read as rising cumulative thresholds out of 100. With {50, 80, 100}, a
		// roll of 65 gives kind 1. A roll above every entry falls back to TEKI1.
		for (int i = 0; i < WavePatarnData[WaveNo].TekiKakuritu.Length; i++) {
			kakuritu = WavePatarnData[WaveNo].TekiKakuritu[i];
			if (rand <= kakuritu) {
				//範囲内であったら確定
				NextKind = (EN_STAGE_TEKI_KIND)i;
				break;
			}
		}
		return NextKind;
	}

	private bool CheckTekiView () {
		//先に取得して、敵か街に対応する場所へ登場させる
		bool result = false;
		//マックスじゃなかったら、出現させる
		if (BattleTekiNum < 40 && BManagerSc.CreateTekiCt < GetClearTekiNum()) {
			//最低数と現在の数を引いた分だけ、出現させる
			int creatct = GetMinTekiNum() - BManagerSc.TekiShutugenCt;

			if (creatct >= 2) {
				if (TekiCreatePos.Length < creatct) {
					creatct = TekiCreatePos.Length;
				}
				//一気に大量に生成させるなら
				//最大まで同時に出現させる
				//ポイント最大数と同じだったら
				if (creatct == TekiCreatePos.Length) {
					for (int i = 0; i < creatct; i++) {
						if (BManagerSc.CreateTekiCt < GetClearTekiNum()) {
							CreateTeki(i);
						}
					}
				} else {
					//0だったら0から、1だったら1から
					int kaisi = Random.Range(0, 2);
					if (kaisi == 0) {
						for (int i = 0; i < creatct; i++) {
							if (BManagerSc.CreateTekiCt < GetClearTekiNum()) {
								CreateTeki(i);
							}
						}
					} else {
						for (int i = creatct - 1; i >= 0; i--) {
							if (BManagerSc.CreateTekiCt < GetClearTekiNum()) {
								CreateTeki(i);
							}
						}
					}
				}
				// Reports success even if no pooled enemy of the rolled kind was found, so the timer
				// resets anyway.
				result = true;
			} else {
				// With a shortfall of 0 or 1, one enemy goes to a random point, and the result is
				// whether a pooled match was found.
				int tekipo_no = GetTekiCreatePointNo();
				result = CreateTeki(tekipo_no);
			}
		} else {
			// At the cap this reports true, so the normal timer restarts.
			result = true;
		}
		return result;
	}

	//指定したポジションに指定の敵を作る
	/** 指定したポジションに指定の敵を作る
	 *  _po_no : プレハブのポジション番号
	 */
	private bool CreateTeki (int _po_no) {
		EN_STAGE_TEKI_KIND NextKind = GetNextTekiKind();
		//生成しようとしている敵と同じ敵を探す
		for (int j = 0; j < TekiCount; j++) {
			// Takes the first INIT entry of the rolled kind in index order. The status is read
			// from StageTekiData, which ChangeTekiStatus keeps current.
			if (StageTekiData[j].STekiKind == NextKind) {
				if (StageTekiData[j].TekiStatus == EN_TEKI_STATUS.INIT) {
					StageTekiSc[j].StartTeki(true, TekiCreatePos[_po_no].position);
					return true;
				}
			}
		}
		return false;
	}

	//敵の湧き位置を決める
	private int GetTekiCreatePointNo () {
		// The integer Random.Range excludes the maximum, so the result is 0 to Length-1.
		return Random.Range(0, TekiCreatePos.Length);
	}

	public void AddTama (GameObject go) {
		TamaList.Add(go);
	}

	public void DeleteTama (GameObject go) {
		//球のデータ数を確認して消えたデータを消す
		TamaList.Remove(go);
	}

	//すべての球を削除する
	public void AllTamaDelete () {
		for (int i = TamaList.Count - 1; i >= 0; i--) {
			Destroy(TamaList[i]);
		}
	}

	public Vector3 NearTama (Vector3 ppos) {
		float NearLength = 999999;
		float deflen;
		int NearPlNo = 0;

		for (int i = 0; i < TamaList.Count; i++) {
			deflen = (TamaList[i].transform.position - ppos).magnitude;
			// Strict comparison keeps the first ball among equal distances.
			if (deflen < NearLength) {
				NearLength = deflen;
				NearPlNo = i;
			}
		}

		return TamaList[NearPlNo].transform.position;
	}

	//設定データを元に、入れる
	private void TekiTypeData_To_TekiData (int no, bool tflg = true) {
		StageTekiPatarn TData = TekiPatarn[(int)StageTekiData[no].STekiKind];
		STekiData EtData = StageTekiData[no];

		EtData.InitPos = TekiInitPos[(int)StageTekiData[no].En_Pos];
		int fno = BManagerSc.ShuukaiNum;
		if (fno == 0) {
			EtData.Hp = TData.Hp;
			EtData.Atk = TData.Atk;
			EtData.Score = TData.Score;
			EtData.AtkKankaku = TData.AtkKankaku;
		} else {
			Entity_ShuukaiData sdata = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ExShuukaiData;
			EtData.Hp = TData.Hp * sdata.param[BManagerSc.StageNo - 2].Hp[fno];
			EtData.Atk = TData.Atk * sdata.param[BManagerSc.StageNo - 2].Atk[fno];
			EtData.Score = TData.Score * sdata.param[BManagerSc.StageNo - 2].Score[fno];
			// Attack interval shrinks by 6% per lap; lap 2 gives 0.88 times the base.
			EtData.AtkKankaku = TData.AtkKankaku * (1f - fno * 0.06f);
		}

		EtData.PreTekiObj = TData.PreTekiObj;
		EtData.NavSize = TData.NavSize;
		EtData.ToujyouFlg = tflg;
		StageTekiData[no] = EtData;
	}

	//stageTekiDataのステータスを変える
	public void ChangeTekiStatus (int no, EN_TEKI_STATUS ts) {
		// Read, change and store back, as TekiTypeData_To_TekiData does; CreateTeki depends on
		// this status.
		STekiData EtData = StageTekiData[no];
		EtData.TekiStatus = ts;
		StageTekiData[no] = EtData;
	}

	/*
	 * シナリオとEXでクリア時間が違うので
	 * 小面事にクリア時間が違うと面倒だから
	 * 何週目をやっているかをGetして、クリアするまでの数の取得方法を複数増やす
	 */
	public int GetClearTekiNum () {
		if (BManagerSc.ShuukaiNum == 0) {
			return WavePatarnData[WaveNo].ClearTekiNum;
		} else {
			// Example: ClearTekiNum 7 on lap 1 gives 8.4, which rounds to 8.
			float f_get_num = WavePatarnData[WaveNo].ClearTekiNum * (1f + BManagerSc.ShuukaiNum * 0.2f);
			return Mathf.RoundToInt(f_get_num);
		}
	}

	public int GetMinTekiNum () {
		if (BManagerSc.ShuukaiNum == 0) {
			return WavePatarnData[WaveNo].TekiMinNum;
		} else {
			float f_get_num = WavePatarnData[WaveNo].TekiMinNum * (1f + BManagerSc.ShuukaiNum * 0.2f);
			return Mathf.RoundToInt(f_get_num);
		}
	}


	private void InitTekiData (EN_STAGE_TEKI_KIND tk) {
		STekiData TekiDataInit = new STekiData();
		TekiDataInit.STekiKind = tk;
		TekiDataInit.En_Pos = EN_STAGE_POP_POINT.INIT_POS1;
	}

	public void SetBossHp () {
		// The boss's maximum HP is chosen by the current wave.
		StageTekiSc[BossNo].SetMaxHp(BossHp[WaveNo]);
		BManagerSc.SetBossHpView(1f);
	}
}
