/*
 * Drives one enemy through a battle: placement and reuse, NavMeshAgent movement patterns, timed
 * attack choice and spawning of projectiles or area attacks, damage from player balls, and death.
 * The stage calls SetTekiData (and SetMaxHp when needed), StartTeki brings the enemy in, and Start
 * caches the battle manager, player and stage bounds. Each Update runs only while the battle
 * manager is in BATTLE: it keeps chasing targets fresh, runs CheckAtk to StartAtk, and then the
 * AtkDousa coroutine calls AtkStart. Collisions with player balls go through TamaHitHantei to
 * TekeDamage, which leads to DamageAction or Death; DieCoroutine then calls ResetTekiData so the
 * object can be reused. TekiSt, MoveSt and MoveSt2 and several countdown timers are shared by all
 * of these paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine.UI;
using DG.Tweening;

/*		敵キャラ用		*/
public class TekiScript : MonoBehaviour
{
    /// <summary>
    /// Set by SetTekiData or SetMaxHp. ResetTekiData refills NowHp from it, and the boss HP bar
    /// shows NowHp / MaxHp.
    /// </summary>
    private double MaxHp;                                   //敵キャラのHP
    [HideInInspector]
    public double NowHp;                                   //敵キャラの現在のHP
    private double Score;                                   //敵キャラのスコア
    /// <summary>
    /// Applied as a uniform localScale in ResetTekiData and StartTeki. This restores the size after
    /// DieCoroutine has tweened it to zero.
    /// </summary>
    public float ScaleBai = 1f;                             //敵キャラのスケール倍率

    /// <summary>
    /// Base attack interval. GetAtkKankaku draws each actual cooldown from 80% to 120% of this
    /// value.
    /// </summary>
    private float AtkKankaku;                               //敵キャラの攻撃間隔
    /// <summary>
    /// Attack cooldown. Update only decreases it in WALK, IDLE or DAMAGE, and CheckAtk does nothing
    /// while it is above zero.
    /// </summary>
    private float AtkWaitCt;                                //攻撃間隔減算用
    private double Atk;                                     //敵キャラの攻撃力
    /// <summary>
    /// Per-entry attack settings read through AtkNo. If it is null or empty, CheckAtkData replaces
    /// it with a single HANINAI_ATK entry.
    /// </summary>
    public ST_ATK_DATA[] AtkData;                           //敵キャラの攻撃データ
    public EN_TEKI_MOVE_KIND MoveKind;                      //敵キャラのステージ内動き方
    /// <summary>
    /// What each index means depends on MoveKind. KYORI_TORU uses [0] as the kept distance, [1] as
    /// the tolerance and [2]/[3] as the approach and flee speeds. TUIJYUU_SPEEDHENKA uses [0]/[1]
    /// as its two speeds and [2]/[3] as their durations. TUIJYUU_DAMAGE_SPEEDUP uses [0] as the
    /// base speed, [1] as the boosted speed and [2] as the boost time. The random patterns use [0]
    /// as the pause. RANDOMMOVE_NEARTUIJYUU uses [1]/[2] as the chase start and stop distances and
    /// [3]/[4] as the wander and chase speeds.
    /// </summary>
    public double[] MoveNum;                                //その補足情報
    private EN_TEKI_ATK_KIND NowAtkKind;                    //今回の攻撃（攻撃データから選ばれた攻撃になる）
    /// <summary>
    /// Index into AtkData set by StartAtk. AtkDousa, AtkStart and every spawn helper read
    /// AtkData[AtkNo] later, some of them after coroutine delays.
    /// </summary>
    private int AtkNo;                                      //攻撃データから選ばれた攻撃の番号
    private GameObject NowAtkObj;                           //今回の攻撃オブジェクト
    private EN_TEKI_NAVSIZE NavSize;                        //NavMeshAgentのサイズ
    private Vector3 InitPos;                                //敵キャラの初期位置
    /// <summary>
    /// The slot index this enemy reports under when it calls StageSc.ChangeTekiStatus.
    /// </summary>
    private int StageTekiNo;                                //このシーンのステージが管理してる敵配列がこのキャラのNo（StageのみのNo）
    private EN_STAGE_TEKI_KIND StageTekiKind;               //通常の敵、中ボス、ボスのどれかの管理番号
    private Animator Anim;                                  //敵キャラのアニメーター
    public ParticleSystem hitParticles;                     //敵キャラが玉に打たれた時の演出
    public ParticleSystem DieParticles;                     //敵キャラが死ぬ時の演出
    public ParticleSystem InitParticles;                    //敵キャラが出てくる時の演出
    private CapsuleCollider capsuleCollider;                //プレイヤーの攻撃玉と当たるColl
    public GameObject PreTekiTamasiiObj;                    //敵キャラの死ぬ時の演出オブジェクト
    private TekiTamasiiScript TekiDieSc;                    //敵キャラの死ぬ時の演出を管理する
    private Transform player;                               //プレイヤー位置の取得に持ち方法が今の所ほかにない
    private PlayerScript playerSc;                          //プレイヤースクリプトの取得に使用
    private NavMeshAgent nav;                               //追いかけ君・・触ってません
    /// <summary>
    /// Update retargets the agent only when the player has moved away from this stored position, so
    /// SetDestination is not called every frame.
    /// </summary>
    private Vector3 OldPlayerPos;                           //追いかけてる時の追いかける元の場所（目的地）
    public TekiAtkScript TekiAtkSc;                         //遠距離攻撃の時プレイヤーがいるまでちゃんと打つ確認
    [HideInInspector]
    public EN_TEKI_STATUS TekiSt;                           //敵の状態（行動）ごとの値
    /// <summary>
    /// Blocks repeated hits from one ball. Set in TamaHitHantei and cleared by OnCollisionExit, or
    /// by Update once HitTimeOut runs out.
    /// </summary>
    private bool isHitOff;                                  //プレイヤー玉に続けて当たり判定させないためのフラグ
    private EN_TEKI_ANIME TekiAnime;                        //敵の状態ごとにおいて変化する処理に使う
    /// <summary>
    /// While true, Update counts DamageWaitCt down and then re-enables the agent and walks again.
    /// StartAtk clears it so an attack cancels the stagger.
    /// </summary>
    private bool DamageFlg;                                 //ダメージ食らってる時は動きを取らないために使用
    private float DamageWaitCt;                             //ダメージ食らってからの止まってる時間を管理
    private BattleManagerScript BManagerSc;                 //戦闘を管理するスクリプト。宇宙船戦。
    /// <summary>
    /// Copied from the current stage in SetHani. x ranges from HLeft to HRight and z from HBottom
    /// to HTop; movement targets, random attack points and HaniCheck all use these bounds.
    /// </summary>
    private float HTop, HBottom, HLeft, HRight;             //ステージの範囲。画面の中に少し食い込んでるイメージ。
    [HideInInspector]
    public bool TekiOKFlg;                                  //敵が全滅したかわかるようにと戦闘中に行動するかわかるように使用
    private StageScript StageSc;                            //ステージの状態
    /// <summary>
    /// Makes the post-boss shutdown in Update run only once, and stops MoveWaitCoroutine from
    /// starting movement.
    /// </summary>
    private bool SleepFlg;                                  //ボスを倒してから敵がまだ画面にいたら行動しないように使用  
    [HideInInspector]
    public bool BossFlg;                                    //ボスかそれ以外かを判断するのに使用
    /// <summary>
    /// Countdown used by both speed-change patterns. It starts at 2 s, so TUIJYUU_SPEEDHENKA makes
    /// its first switch two seconds in.
    /// </summary>
    private float MoveSpeedHenkaCt;                         //スピードを変化させ続けるために使用
    private bool MoveSpeedHenkaFlg;                         //同上
    /// <summary>
    /// Post-attack pause. StartAtk sets MoveWaitTime, Update adds deltaTime to MoveWaitCt, and
    /// NavMeshEnable(true) sets both back to zero.
    /// </summary>
    private float MoveWaitCt;                               //設定した時間待つのに使う
    private float MoveWaitTime;                             //同上
    /// <summary>
    /// Direction of the dash, frozen at the moment it starts. Update pushes the rigidbody along it
    /// while BoostCt is positive.
    /// </summary>
    private Vector3 BoostAtkVec;                            //突撃攻撃の向き
    private float BoostCt;                                  //突撃攻撃の時間管理用
    private Rigidbody MyRigidBody;                          //他のオブジェクトによる怯み防止用
    /// <summary>
    /// Counts balls fired by Ball3RenAtk and wraps to 0 after the third.
    /// </summary>
    private int RenzokuAtkCt;                               //玉を３個打って連続の攻撃を終わらせるのに使う
    public  GameObject AtkPosObj;                           //攻撃位置の指定用のオブジェクト、自分のモデルが動いても範囲攻撃動かなくなる
    /// <summary>
    /// Movement sub-state shared by the patterns: -1 means not started, 0 approaching, 1 moving to
    /// MovePos or fleeing, 2 holding or pausing.
    /// </summary>
    private int MoveSt;                                     //キョリ取るとかで使う移動ステータス用
    /// <summary>
    /// In RANDOMMOVE_NEARTUIJYUU, 1 means chasing the player and -1 or 0 means wandering. In
    /// KYORI_TORU, SetMyPosAreaHasi writes the chosen corner index here instead.
    /// </summary>
    private int MoveSt2;                                    //同上
    private float MoveFSt;                                  //同上
    private Vector3 MovePos;                                //同上
    /// <summary>
    /// Give-up timer for reaching MovePos, set to 5 s by the random and rectangle patterns. -1 or 0
    /// means no timer is running.
    /// </summary>
    private float MoveTimeUp;                               //同上
    /// <summary>
    /// Set true when an attack begins. Cleared when the Attack animation ends or the dash ends.
    /// </summary>
    private bool AtkNowFlg;                                 //攻撃中しか踏み込まないフラグ管理用
    /// <summary>
    /// Seconds left before isHitOff lifts itself, in case no collision exit ever arrives.
    /// </summary>
    private float HitTimeOut;                               //isHitOffにしてからの管理用


	/// <summary>
	/// Caches the Animator, collider and agent and puts all timers in their idle state. SetTekiData
	/// writes nav.agentTypeID and needs the agent cached here first.
	/// </summary>
	private void Awake(){
		BoostCt = 0;
		MoveWaitCt = 0;
		MoveWaitTime = 0;
		TekiOKFlg = false;
        AtkNowFlg = false;

        Anim = GetComponent<Animator>();
		capsuleCollider = GetComponent<CapsuleCollider>();
		nav = GetComponent<NavMeshAgent>();
        isHitOff = false;
        HitTimeOut = 0;
        DamageFlg = false;
		DamageWaitCt = 0;
        SleepFlg = false;
        RenzokuAtkCt = 0;
        MoveSpeedHenkaFlg = false;
        MoveSpeedHenkaCt = 2;


        // -1 tells RandomPointMove, RectMove and KyoriToru to choose their first target on the
        // next frame.
        MoveSt = -1;
        MoveSt2 = -1;
        MoveFSt = 0;
        MovePos = Vector3.zero;
        MoveTimeUp = -1;
	}


    //大体ステージの開始時の敵のデータの初期化
    void ResetTekiData()
    {
        // Runs at the end of DieCoroutine. It puts every movement and hit state back to its
        // starting value so StartTeki can reuse the same object.
        DamageFlg = false;
        DamageWaitCt = 0;
        SleepFlg = false;
        RenzokuAtkCt = 0;
        MoveSpeedHenkaFlg = false;
        MoveSpeedHenkaCt = 2;


        MoveSt = -1;
        MoveSt2 = -1;
        MoveFSt = 0;
        MovePos = Vector3.zero;
        MoveTimeUp = -1;


        NowHp = MaxHp;
        TekiSt = EN_TEKI_STATUS.INIT;
        isHitOff = false;
        HitTimeOut = 0;
        NowAtkKind = EN_TEKI_ATK_KIND.NON;
        // The stage is told the slot is INIT again, which is what lets it be spawned once more.
        StageSc.ChangeTekiStatus(StageTekiNo, EN_TEKI_STATUS.INIT);


        transform.localScale = new Vector3(ScaleBai, ScaleBai, ScaleBai);
        // Deactivating also stops any coroutines still running on this object, so this stays the
        // last step.
        gameObject.SetActive(false);
    }


    //敵のHPを中ボスの時に調整するために使用
    public void SetMaxHp(double mhp)
    {
        // Found lazily because this can be called before Start has cached the battle manager.
        if (BManagerSc == null)
        {
            BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
        }
        // Only when ShuukaiNum is nonzero is the HP scaled, by the table row at StageNo - 2 and
        // the column at ShuukaiNum. For example, a base of 1000 with a table value of 1.5 becomes
        // 1500.
        if (BManagerSc.ShuukaiNum != 0)
        {
            Entity_ShuukaiData sdata = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.ExShuukaiData;
            mhp *= sdata.param[BManagerSc.StageNo - 2].Hp[BManagerSc.ShuukaiNum];
        }
        // Current HP is refilled too, so a mid-fight call also heals to the new maximum.
        MaxHp = mhp;
        NowHp = MaxHp;
    }


    //敵のデータをステージから受け取る
    public void SetTekiData(STekiData tekidata, int teki_no, GameObject stageobj)
    {
        // Reset here; the caller sets it for bosses after this call.
        BossFlg = false;

        // The death effect is created as a child. Death detaches it later so it outlives the
        // enemy's move off screen.
        TekiDieSc = Instantiate(PreTekiTamasiiObj, gameObject.transform).GetComponent<TekiTamasiiScript>();
        StageSc = stageobj.GetComponent<StageScript>();

        MaxHp = tekidata.Hp;
        NowHp = MaxHp;

        Score = tekidata.Score;

        AtkKankaku = tekidata.AtkKankaku;
        Atk = tekidata.Atk;
        NavSize = tekidata.NavSize;
        InitPos = tekidata.InitPos.position;
        StageTekiNo = teki_no;
        StageTekiKind = tekidata.STekiKind;



        // Size M uses agent type 0; every other size uses the fixed agent type ID in the else
        // branch.
        if (NavSize == EN_TEKI_NAVSIZE.M)
        {
            nav.agentTypeID = 0;
        }else{
            //ちっちゃい方
            nav.agentTypeID = -1372625422;
        }
        // Enemies flagged to appear at once stand idle at InitPos. Others are parked at x=100,
        // marked INIT and deactivated until StartTeki.
        if (tekidata.ToujyouFlg)
        {
            //始めかボス戦の時に移動
            gameObject.transform.position = InitPos;
            TekiSt = EN_TEKI_STATUS.IDLE;
            StageSc.ChangeTekiStatus(StageTekiNo, EN_TEKI_STATUS.IDLE);
            AnimationStart(EN_TEKI_ANIME.IDEL, false);
        }else
        {
            //その他は画面外に退避
            gameObject.transform.position = new Vector3(100, 0, 0);
            TekiSt = EN_TEKI_STATUS.INIT;
            StageSc.ChangeTekiStatus(StageTekiNo, EN_TEKI_STATUS.INIT);
            gameObject.SetActive(false);
        }
    }


    void Start ()
	{
        // Starting with a random cooldown stops every enemy from attacking on the first battle
        // frame.
        AtkWaitCt = GetAtkKankaku();//攻撃の確率ずるずる始まるの防止

        if (BManagerSc == null)
        {
            BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
        }

        MyRigidBody = gameObject.GetComponent<Rigidbody>();

        //範囲はStageから受け取る
        SetHani();

        playerSc = BManagerSc.PlayerSc;
        player = playerSc.gameObject.transform;
		// A negative threshold means the body's energy never drops below it. The rigidbody
		// therefore never sleeps and keeps reporting collisions and taking dash forces.
		MyRigidBody.sleepThreshold = -1;
        TekiOKFlg = true;




		// This pattern starts at the base speed MoveNum[0], which TuijyuuDamageHenka returns to
		// after each boost.
		if (MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_DAMAGE_SPEEDUP) {
			nav.speed = (float)MoveNum [0];
		}







        // This must run before the first Update, because CheckAtk and ReqAtkNo index AtkData.
        CheckAtkData();
    }

    void CheckAtkData()
    {
        // A null array and an empty array get the same fallback.
        bool effFlg = false;

        if (AtkData == null)
        {
            effFlg = true;
        }else if (AtkData.Length == 0)
        {
            effFlg = true;
        }


        if (effFlg)
        {
            AtkData = new ST_ATK_DATA[]
                            {
                                new ST_ATK_DATA(
                                                EN_TEKI_ATK_KIND.HANINAI_ATK,
                                                0,
                                                0,
                                                0.5f,
                                                true,
                                                0, 0, 0, 0, 0, null
                                ) };
        }
    }


	void Update()
	{
        // All behaviour below runs only during BATTLE. The else-if branch compares states with >=,
        // so it depends on the enum order.
        if (BManagerSc.BattleSt == EN_BATTLE_ST.BATTLE) // 戦闘中しか動かない
        {
            // Chasing and attacking are skipped while dead, staggered or not yet spawned.
            if (TekiSt != EN_TEKI_STATUS.DEAD && TekiSt != EN_TEKI_STATUS.DAMAGE && TekiSt != EN_TEKI_STATUS.INIT)
            {
                // An IDLE enemy, for example one pausing after an attack, neither chases nor
                // attacks until the post-attack wait restarts it. STOP kinds are the exception.
                if (TekiSt != EN_TEKI_STATUS.IDLE || MoveKind == EN_TEKI_MOVE_KIND.STOP)
                {
                    // Once either side's HP reaches zero, the agent is stopped instead of being
                    // retargeted.
                    if (NowHp > 0 && playerSc.NowHp > 0){
                        if (CheckMovePlayer())
                        {
                            // The agent is retargeted only when the player has moved and the agent
                            // is on. STOP kinds just record the position.
                            if (OldPlayerPos != player.position && nav.enabled){
                                if (MoveKind != EN_TEKI_MOVE_KIND.STOP){
                                    SetNavMokuhyou();
                                }
                                OldPlayerPos = player.position;
                            }
                        }
                    }else{
                        NavMeshEnable(false); //動きを止める
                    }

                    // Still runs when the agent is off, so stationary enemies attack too.
                    CheckAtk();

                    // Dash countdown. Each frame adds force along BoostAtkVec scaled by AtkNum2.
                    // When time runs out, the hit object is destroyed and Dash_Butukaru brings
                    // back walking.
                    if (BoostCt > 0)
                    {
                        BoostCt -= Time.deltaTime;
                        if (BoostCt <= 0){
                            BoostCt = 0;
                            if(DashAtkObj != null){
                                Destroy(DashAtkObj);
                            }
                            Dash_Butukaru();
                        }
                        else{
                            MyRigidBody.AddForce(BoostAtkVec * AtkData[AtkNo].AtkNum2);
                        }
                    }
			    }
            }
            // Unlike the block above, this one also runs while in DAMAGE.
            if (TekiSt != EN_TEKI_STATUS.DEAD && TekiSt != EN_TEKI_STATUS.INIT) {
                if (NowHp > 0 && playerSc.NowHp > 0) {
                    // Post-attack pause. With MoveWaitTime 1.5, after about 1.5 s of frames the
                    // agent comes back on, which also zeroes MoveWaitTime, and an IDLE enemy
                    // starts walking.
                    if (MoveWaitTime != 0) {
                        MoveWaitCt += Time.deltaTime;
                        if (MoveWaitCt >= MoveWaitTime) {
                            NavMeshEnable(true); 
                            if (TekiSt == EN_TEKI_STATUS.IDLE)
                            {//止まってから移動スタート
                                WalkStart();
                            }

                            if (MoveKind != EN_TEKI_MOVE_KIND.STOP)
                            {
                                SetNavMokuhyou();
                            }

                            if (CheckMovePlayer())
                            {
                                OldPlayerPos = player.position;
                            }
                        }
                    }

                    // Backup release of the hit lock if OnCollisionExit never fires.
                    if (isHitOff)
                    {
                        HitTimeOut -= Time.deltaTime;
                        if (HitTimeOut <= 0)
                        {
                            Debug.LogWarning("ヒットタイムアウト");
                            isHitOff = false;
                            HitTimeOut = 0;
                        }
                    }


                    // Runs the per-pattern logic chosen by MoveKind every frame.
                    MoveKindTokusei();
                }
            }

            // The cooldown only drains in these three states, so it holds still in any other
            // state.
            if (TekiSt == EN_TEKI_STATUS.WALK || TekiSt == EN_TEKI_STATUS.IDLE || TekiSt == EN_TEKI_STATUS.DAMAGE)
            {
                if (AtkWaitCt > 0) {
                    AtkWaitCt -= Time.deltaTime;
                }
			}

			// Ends the 0.5 s stagger set by DamageAction.
			if (DamageFlg){
				DamageWaitCt -= Time.deltaTime;
				if (DamageWaitCt <= 0){
					DamageFlg = false;
					NavMeshEnable(true);
					WalkStart();
				}
			}



            // Keeps any live, spawned enemy inside the stage bounds.
            if (TekiSt != EN_TEKI_STATUS.INIT && TekiSt != EN_TEKI_STATUS.DEAD)
            {
                HaniCheck();
            }
        }else if(BManagerSc.BattleSt >= EN_BATTLE_ST.BOSS_CLEARWAIT1 && SleepFlg == false)
        {
            NavMeshEnable(false);
            AnimationStart(EN_TEKI_ANIME.IDEL);
            SleepFlg = true;
        }

	}


    /// <summary>
    /// True when the agent should head for the player rather than MovePos. That covers the chase
    /// kinds and STOP, and RANDOMMOVE_NEARTUIJYUU only while MoveSt2 is 1.
    /// </summary>
    bool CheckMovePlayer()
    {
        bool ret_b = false;

        if(MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_NORMAL ||
            MoveKind == EN_TEKI_MOVE_KIND.STOP ||
            MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_SPEEDHENKA ||
            MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_DAMAGE_SPEEDUP
            ){
            ret_b = true;
        }else if(MoveKind == EN_TEKI_MOVE_KIND.RANDOMMOVE_NEARTUIJYUU &&
            MoveSt2 == 1)
        {
            ret_b = true;
        }

        return ret_b;
    }


    void SetNavMokuhyou()
    {
        // Sets no destination while the current path is invalid.
        if (nav.pathStatus != NavMeshPathStatus.PathInvalid){
            if (CheckMovePlayer())
            {
                nav.SetDestination(player.position);
            }
            else
            {
                nav.SetDestination(MovePos);
            }
        }
    }

    /// <summary>
    /// Only the listed MoveKinds have per-frame logic; others rely on the plain chase in Update.
    /// </summary>
    void MoveKindTokusei()
    {
        if (MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_SPEEDHENKA)
        {
            TuijyuuSpeedHenka();
        }
        else if (MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_DAMAGE_SPEEDUP)
        {
            TuijyuuDamageHenka();
        }
        else if (MoveKind == EN_TEKI_MOVE_KIND.KYORI_TORU)
        {
            KyoriToru();
        }
        else if (MoveKind == EN_TEKI_MOVE_KIND.RECT4_MOVE)
        {
            RectMove();
        }
        else if (MoveKind == EN_TEKI_MOVE_KIND.RANDOM_MOVE)
        {
            RandomPointMove();
        }
        else if(MoveKind == EN_TEKI_MOVE_KIND.RANDOMMOVE_NEARTUIJYUU)
        {
            RandomOrTuijyuu();
        }
    }


    /// <summary>
    /// Switches between chasing and wandering with a gap between the two distances. With
    /// MoveNum[1]=4 and MoveNum[2]=8, the chase starts below 4 and only stops beyond 8. Returning
    /// to wander leaves MoveSt as it was, so RandomPointMove carries on from its current sub-state.
    /// </summary>
    void RandomOrTuijyuu()
    {
        float de_f = (gameObject.transform.position - player.position).magnitude;

        if (MoveSt2 == 0 || MoveSt2 == -1)
        {
            if (de_f < MoveNum[1])
            {
                nav.speed = (float)MoveNum[4];
                MoveSt2 = 1;
                MoveTimeUp = -1;
            }
            else
            {
                RandomPointMove();
            }
        }
        else
        {
            if (de_f > MoveNum[2])
            {
                nav.speed = (float)MoveNum[3];
                MoveSt2 = 0;
            }
        }
    }



    /// <summary>
    /// Returns the quadrant of a point: 0 upper-left, 1 upper-right, 2 lower-left, 3 lower-right.
    /// These are the same indices SetMyPosAreaHasi and GetHaniRect use.
    /// </summary>
    int GetPosArea(Vector3 pp)
    {
        int my_pos = 0;

        // The z split is the midpoint of the bounds. With HTop 10 and HBottom -6 it is 2, so z=3
        // counts as upper. The x split is fixed at 0.
        float Check_f = (HTop - HBottom) * 0.5f + HBottom;


        if (pp.x < 0)
        {
            //左
            if (pp.z < Check_f)
            {
                //した
                my_pos = 2;
            }
            else
            {
                //うえ
                my_pos = 0;
            }
        }
        else
        {
            //右
            if (pp.z < Check_f)
            {
                //した
                my_pos = 3;
            }
            else
            {
                //うえ
                my_pos = 1;
            }
        }

        return my_pos;
    }



    /// <summary>
    /// Keeps the enemy about MoveNum[0] from the player, with a tolerance band of ±MoveNum[1]. With
    /// 6 and 2, it flees under 4, approaches beyond 8 and holds in between.
    /// </summary>
    void KyoriToru()
    {
        float de = (gameObject.transform.position - player.position).magnitude;

        if (MoveSt == 2)
        {
            // Too close. If the player is in another quadrant, the enemy runs to its own
            // quadrant's corner; otherwise it picks a neighbouring quadrant through GetOtherArea.
            if (de < (MoveNum[0] - MoveNum[1]))
            {
                //逃げる
                int p_pos, my_pos;

                p_pos = GetPosArea(player.position);
                my_pos = GetPosArea(gameObject.transform.position);

                if(p_pos != my_pos)
                {
                    SetMyPosAreaHasi(my_pos);
                }
                else
                {
                    GetOtherArea(p_pos, my_pos);
                }
               

                NavMeshEnable(true);
                WalkStart();
                MoveSt = 1;
                nav.speed = (float)MoveNum[3];
            }
            else
            {
                if(de > (MoveNum[0] + MoveNum[1]))
                {
                    //近づいてくる
                    MovePos = player.position;

                    NavMeshEnable(true);
                    WalkStart();
                    MoveSt = 0;
                    nav.speed = (float)MoveNum[2];
                }
            }
        }
        else if (MoveSt == 0)
        {
            // Approaching stops at the kept distance, and the enemy turns to face the player.
            if (de <= MoveNum[0])
            {
                NavMeshEnable(false);
                AnimationStart(EN_TEKI_ANIME.IDEL);

                MoveSt = 2;
                gameObject.transform.LookAt(player);
                MoveTimeUp = -1;
            }
        }
        else if (MoveSt == 1)
        {
            // Fleeing stops once the enemy is far enough away. If it reaches a corner band first,
            // it picks a new area and keeps running.
            if(de >= MoveNum[0])
            {
                //ストップ
                NavMeshEnable(false);
                AnimationStart(EN_TEKI_ANIME.IDEL);

                MoveSt = 2;
                gameObject.transform.LookAt(player);
                MoveTimeUp = -1;
            }else{
                if (CheckNigeruHaniOut())
                {
                    //範囲抜けたら即逃げに変更
                    int p_pos, my_pos;

                    p_pos = GetPosArea(player.position);
                    my_pos = GetPosArea(gameObject.transform.position);

                    GetOtherArea(p_pos, my_pos);


                    NavMeshEnable(true);
                    WalkStart();
                    nav.speed = (float)MoveNum[3];
                }
            }
        }else{
            // From the start state -1, both branches stop the enemy facing the player in state 2,
            // so the next frame decides whether to flee or approach.
            if(de <= MoveNum[0])
            {
                NavMeshEnable(false);
                AnimationStart(EN_TEKI_ANIME.IDEL);
                gameObject.transform.LookAt(player);

                MoveSt = 2;
                MoveTimeUp = -1;
            }else if(de > MoveNum[0])
            {
                                NavMeshEnable(false);
                                AnimationStart(EN_TEKI_ANIME.IDEL);

                                gameObject.transform.LookAt(player);

                                MoveSt = 2;
                                MoveTimeUp = -1;
            }
        }
    }


    /// <summary>
    /// Picks a random quadrant that is neither the player's nor diagonally opposite it, which
    /// leaves the two neighbouring ones, and sets it as the corner target. For p_area 3, hi_area
    /// keeps its starting 0, which is that quadrant's diagonal.
    /// </summary>
    int GetOtherArea(int p_area, int my_area)
    {
        int random_area = 0;

        int hi_area = 0;

        if(p_area == 0)
        {
            hi_area = 3;
        }else if(p_area == 1)
        {
            hi_area = 2;
        }else if(p_area == 2)
        {
            hi_area = 1;
        }

        // Draws again until an allowed quadrant comes up. Two of the four always qualify, so the
        // loop ends.
        for (; ; )
        {
            random_area = Random.Range(0, 4);

            if (random_area != p_area)
            {
                //プレイヤーの反対側の場合
                if (random_area != hi_area)
                {
                    //反対側以外だったら
                    SetMyPosAreaHasi(random_area);
                    break;
                }
            }
        }


        return random_area;
    }


    /// <summary>
    /// True when the enemy is within 3 units of both a side edge and a top or bottom edge, that is,
    /// near a corner. With HLeft -10 and HTop 10, the point (-8, 0, 8) returns true.
    /// </summary>
    bool CheckNigeruHaniOut()
    {
        float px, pz;

        px = gameObject.transform.position.x;
        pz = gameObject.transform.position.z;


        if (px < (HLeft + 3))
        {
            if(pz > (HTop - 3))
            {
                return true;
            }else if(pz < (HBottom + 3))
            {
                return true;
            }
        }else if (px > (HRight - 3)){
            if (pz > (HTop - 3))
            {
                return true;
            }
            else if (pz < (HBottom + 3))
            {
                return true;
            }
        }

        return false;
    }


    //動く範囲の4方の角の中指定された場所から角に向かって移動するときの目標地点を決める
    void SetMyPosAreaHasi(int area_no)
    {
        // Out-of-range indices leave the target at the origin.
        Vector3 mx = Vector3.zero;
        if(area_no == 0)
        {//左上
            mx = new Vector3(HLeft + 2, 0, HTop - 2);
        }else if(area_no == 1)
        {//右上
            mx = new Vector3(HRight-2, 0, HTop-2);
        }
        else if (area_no == 2)
        {//左下
            mx = new Vector3(HLeft + 2, 0, HBottom + 2);
        }else if (area_no == 3)
        {//右下
            mx = new Vector3(HRight - 2, 0, HBottom + 2);
        }



        // The corner index is also stored in MoveSt2.
        MoveSt2 = area_no;
        MovePos = mx;
    }
    /// <summary>
    /// Corner of quadrant area_no, inset tx along x and ty along z. RectMove passes 3 and 5.
    /// </summary>
    Vector3 GetHaniRect(int area_no, float tx, float ty)
    {
        Vector3 mx = Vector3.zero;
        if (area_no == 0)
        {//左上
            mx = new Vector3(HLeft + tx, 0, HTop - ty);
        }
        else if (area_no == 1)
        {//右上
            mx = new Vector3(HRight - tx, 0, HTop - ty);
        }
        else if (area_no == 2)
        {//左下
            mx = new Vector3(HLeft + tx, 0, HBottom + ty);
        }
        else if (area_no == 3)
        {//右下
            mx = new Vector3(HRight - tx, 0, HBottom + ty);
        }
        return mx;
    }
    //ランダムに移動する場合ステージの移動可能範囲からランダムに決める。
    Vector3 GetRandomPoint(float tx, float ty)
    {
        Vector3 mx = Vector3.zero;
        float xx = Random.Range(HLeft + tx, HRight - tx);
        float yy = Random.Range(HBottom + ty, HTop - ty);
        mx.x = xx;
        mx.z = yy;

        return mx;
    }

    /// <summary>
    /// Alternates two speeds. When the countdown ends with the flag clear, the speed becomes
    /// MoveNum[1] for MoveNum[3] seconds; when the flag is set, it becomes MoveNum[0] for
    /// MoveNum[2] seconds.
    /// </summary>
    void TuijyuuSpeedHenka()
    {
        MoveSpeedHenkaCt -= Time.deltaTime;
        if (MoveSpeedHenkaCt <= 0)
        {
            if (MoveSpeedHenkaFlg)
            {
                nav.speed = (float)MoveNum[0];
                MoveSpeedHenkaCt = (float)MoveNum[2];
                MoveSpeedHenkaFlg = false;
            }
            else
            {
                nav.speed = (float)MoveNum[1];
                MoveSpeedHenkaCt = (float)MoveNum[3];
                MoveSpeedHenkaFlg = true;
            }
        }
    }


    //被弾すると速度が上がる追跡
    void TuijyuuDamageHenka()
    {
        if (MoveSpeedHenkaFlg)
        {
            MoveSpeedHenkaCt -= Time.deltaTime;
            if (MoveSpeedHenkaCt <= 0)
            {
                nav.speed = (float)MoveNum[0];
                MoveSpeedHenkaFlg = false;
            }
        }
    }


    /// <summary>
    /// Wanders between random points. It heads for one with a 5 s limit, pauses MoveNum[0] seconds
    /// on arrival (within 0.5 units), then picks the next point.
    /// </summary>
    void RandomPointMove()
    {
        if (MoveSt == -1)
        {
            MovePos = GetRandomPoint(3,5);

            NavMeshEnable(true);
            WalkStart();
            MoveSt = 1;
            MoveTimeUp = 5;
        }
        else if (MoveSt == 1)
        {
            if((MovePos - gameObject.transform.position).magnitude <= 0.5f)
            {
                MoveSt = 2;
                MoveFSt = (float)MoveNum[0];
                MoveTimeUp = -1;
            }else{
                if (MoveTimeUp > 0)
                {
                    MoveTimeUp -= Time.deltaTime;
                    // Timing out skips the pause: MoveFSt 0 makes state 2 pick a new point on the
                    // next frame.
                    if (MoveTimeUp <= 0)
                    {
                        MoveSt = 2;
                        MoveFSt = 0;
                    }
                }
            }
        }
        else if (MoveSt == 2)
        {
            MoveFSt -= Time.deltaTime;
            if(MoveFSt <= 0)
            {
                MovePos = GetRandomPoint(3, 5);

                NavMeshEnable(true);
                WalkStart();
                MoveSt = 1;
                MoveTimeUp = 5;
            }
        }
    }


    /// <summary>
    /// Same cycle as RandomPointMove, but the targets are inset corners. The first is the corner of
    /// the enemy's own quadrant; later ones are random and may repeat.
    /// </summary>
    void RectMove()
    {
        if (MoveSt == -1)
        {
            int area_no = GetPosArea(gameObject.transform.position);
            MovePos = GetHaniRect(area_no, 3f, 5f);

            NavMeshEnable(true);
            WalkStart();
            MoveSt = 1;
            MoveTimeUp = 5;
        }
        else if (MoveSt == 1)
        {
            if ((MovePos - gameObject.transform.position).magnitude <= 0.5f)
            {
                Debug.Log("着いた");
                MoveSt = 2;
                MoveFSt = (float)MoveNum[0];
                MoveTimeUp = -1;
            }
            else
            {
                if (MoveTimeUp > 0)
                {
                    MoveTimeUp -= Time.deltaTime;
                    if (MoveTimeUp <= 0)
                    {
                        MoveSt = 2;
                        MoveFSt = 0;
                    }
                }
            }
        }
        else if (MoveSt == 2)
        {
            MoveFSt -= Time.deltaTime;
            if (MoveFSt <= 0)
            {
                int area_no = Random.Range(0, 4);
                MovePos = GetHaniRect(area_no, 3f, 5f);

                NavMeshEnable(true);
                WalkStart();
                MoveSt = 1;
                MoveTimeUp = 5;
            }
        }
    }


    //攻撃データから攻撃を選ぶ 自分より画面外のプレイヤーを攻撃できるかどうか。
    //ステージの後のほうは出される技が変わる。
    int ReqAtkNo()
    {
        // Returns an AtkData index or -1. Bosses only use the first WaveNo + 1 entries; with four
        // entries and WaveNo 1, only 0 and 1 are candidates.
        int atkno = -1;
        bool okflg = TekiAtkSc.playerInRange;
        int drange = AtkData.Length;
        
        if(BossFlg && (StageSc.WaveNo + 1) < drange){
            drange = StageSc.WaveNo + 1;
        }

        List<int> okList = new List<int>();

        // When the player is inside TekiAtkSc's range, entries with HaninaiFlg are preferred.
        if (okflg)
        {
            for (int i = 0; i < drange; i++)
            {
                if(AtkData[i].HaninaiFlg == true)
                {
                    okList.Add(i);
                }
            }
        }

        // Falls back to entries without HaninaiFlg when the player is out of range or no in-range
        // entry exists. If the player is out of range and every entry has HaninaiFlg, the result
        // is -1.
        if(okList.Count == 0)
        {
            for (int i = 0; i < drange; i++)
            {
                if (AtkData[i].HaninaiFlg == false)
                {
                    okList.Add(i);
                }
            }
        }

        if(okList.Count != 0)
        {
            int random_ct = Random.Range(0, okList.Count);
            atkno = okList[random_ct];
        }

        return atkno;
    }



    /// <summary>
    /// Delays the attack animation by AnimeWaitTime seconds.
    /// </summary>
    IEnumerator AtkAnimeCo(float tf)
    {
        yield return new WaitForSeconds(tf);
        AnimationStart(EN_TEKI_ANIME.ATK);
    }



    //攻撃が決まったらジャンプやスピニングは直ちに実行活や高密度範囲攻撃は間を取る
    void StartAtk(int atk_no)
    {
        
        // Starting an attack cancels any stagger and resets the cooldown before the animation and
        // the delayed effect are scheduled.
        AtkNowFlg = true;
        DamageFlg = false;
        DamageWaitCt = 0;

        AtkNo = atk_no;
        NowAtkObj = AtkData[atk_no].AtkObj;
        NowAtkKind = AtkData[atk_no].AtkKind;
        AtkWaitCt = GetAtkKankaku();

        

        // The animation goes through AnimationStart, so OntimeAnimationStart waits for the Attack
        // state to end and then restarts walking or idling.
        if (AtkData[atk_no].AnimeWaitTime > 0)
        {
            StartCoroutine(AtkAnimeCo(AtkData[atk_no].AnimeWaitTime));
        }
        else
        {
            AnimationStart(EN_TEKI_ANIME.ATK);
        }


        // A dash turns the agent off with no post-attack wait; Dash_Butukaru turns movement back
        // on when the dash ends.
        if(NowAtkKind == EN_TEKI_ATK_KIND.HANI_DASH_ATK)
        {
            NavMeshEnable(false);
            MoveWaitTime = 0;
            MoveWaitCt = 0;
        }else if(AtkData[atk_no].MoveWaitTime != 0)
        {
            NavMeshEnable(false);
            MoveWaitTime =AtkData[atk_no].MoveWaitTime;
            MoveWaitCt = 0;
        }



        // The effect itself fires AtkHatudouTime seconds later, in AtkDousa.
        StartCoroutine(AtkDousa());
    }
    float GetAtkKankaku()
    {
        // For example, an AtkKankaku of 5 gives a cooldown between 4 and 6 seconds.
        return Random.Range(AtkKankaku * 0.8f, AtkKankaku * 1.2f);
    }
    //攻撃したいタイミングがあるかどうかを確認後ランダムで選んで攻撃（攻撃インターバルは間に合うか）
    void CheckAtk()
    {
        // When ReqAtkNo returns -1, the cooldown stays at or below zero, so selection is tried
        // again on the next frame.
        if (AtkWaitCt > 0)
        {
            return;
        }


        int at = ReqAtkNo();

        if (at != -1)
        {
            StartAtk(at);
        }
    }


    //復活する敵用
	public void StartTeki(bool set_flg, Vector3 tv)
	{
		// With set_flg, the enemy is moved to tv, marked IDLE, activated and plays its spawn
		// particles. Without it, only scale, agent and animation are reset.
		if (set_flg)
		{
            if (TekiDieSc == null)
            {
                TekiDieSc = Instantiate(PreTekiTamasiiObj, gameObject.transform).GetComponent<TekiTamasiiScript>();
            }
            gameObject.transform.position = tv;
			TekiSt = EN_TEKI_STATUS.IDLE;
            StageSc.ChangeTekiStatus(StageTekiNo, EN_TEKI_STATUS.IDLE);
			gameObject.SetActive(true);
            InitParticles.Play();
		}

        transform.localScale = new Vector3(ScaleBai, ScaleBai, ScaleBai);

		NavMeshEnable(false);
		AnimationStart(EN_TEKI_ANIME.IDEL);

        if (BManagerSc == null)
        {
            BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
        }

        // Both battle-manager counters go up once per call.
        BManagerSc.CreateTekiCt++;
        BManagerSc.TekiShutugenCt++;

        // Movement is held back until the battle is running.
        StartCoroutine(MoveWaitCoroutine());
    }


    //戦闘始まるまで停止
    IEnumerator MoveWaitCoroutine()
    {
        // Polls once per frame until the battle state is BATTLE.
        for (; ; )
        {
            yield return null;
            if(BManagerSc.BattleSt == EN_BATTLE_ST.BATTLE)
            {
                break;
            }
        }
        // The hit collider only becomes active once the battle is running.
        SetCapsuleColliders(true);
        if (SleepFlg == false)
        {
            // Walking starts two frames after the agent is enabled, and only if the agent is still
            // on; STOP kinds keep it off.
            NavMeshEnable(true);
            yield return null;
            yield return null;
            if (nav.enabled)
            {
                WalkStart();
            }
            // A fresh random cooldown, so enemies do not attack as soon as they spawn.
            AtkWaitCt = GetAtkKankaku();
        }
    }






    //範囲設定
    void SetHani()
    {
        HTop = BManagerSc.NowStageSc.HaniUp;
        HBottom = BManagerSc.NowStageSc.HaniBottom;
        HLeft = BManagerSc.NowStageSc.HaniLeft;
        HRight = BManagerSc.NowStageSc.HaniRight;
    }

    //敵の動く範囲チェック
    void HaniCheck()
    {
        // Moves the enemy 2 units back inside when it has left the bounds. For example, with HTop
        // 10 and z 10.5, z becomes 8. Because of the else-if chain, only one axis is corrected per
        // call.
        bool hani_out = false;
        Vector3 tp = transform.position;
        if (tp.z > HTop)
        {
            tp.z = HTop - 2;
            hani_out = true;
            Debug.Log("Up tp.z = " + tp.z);
        }
        else if (transform.position.z < HBottom)
        {
            tp.z = HBottom + 2;
            hani_out = true;
            Debug.Log("Bo tp.z = " + tp.z);
        }
        else if (transform.position.x > HRight)
        {
            tp.x = HRight -2;
            hani_out = true;
            Debug.Log("Ri tp.x = " + tp.x);
        }
        else if (transform.position.x < HLeft)
        {
            tp.x = HLeft + 2;
            hani_out = true;
            Debug.Log("Lf tp.x = " + tp.x);
        }

        if (hani_out)
        {
            Debug.LogError("敵が範囲外に落ちたよ");
            transform.position = tp;
        }
    }

    IEnumerator AtkDousa()
    {
        // The conditions are checked after the delay, so an enemy that died, or a player who died,
        // in the meantime cancels the effect.
        yield return new WaitForSeconds(AtkData[AtkNo].AtkHatudouTime);
        if(TekiSt != EN_TEKI_STATUS.DEAD && TekiSt != EN_TEKI_STATUS.INIT && NowHp > 0 && playerSc.NowHp > 0)
        {
            if(BManagerSc.BattleSt == EN_BATTLE_ST.BATTLE)
            {
                AtkStart();
            }
        }
    }

    //Animation連動のものは Animatinの方で当たり判定と出現ができるようになってる
    //DashATKのみ自身のAtkObjに持つ
    //突進攻撃ではアニメの方はまっすぐ進むモーション
    //突進攻撃ではアニメを１秒で始める突進は今のおおざっぱな取り決めでは４秒

    GameObject DashAtkObj;
	/// <summary>
	/// Spawns or applies the effect for NowAtkKind using the settings in AtkData[AtkNo].
	/// </summary>
	void AtkStart(){
		if (NowAtkKind == EN_TEKI_ATK_KIND.HANINAI_ATK) {

			//追いかけによる被ダメとは違う
			if (TekiAtkSc.playerInRange) {
				// Direct damage, applied only if the player is inside TekiAtkSc's range at the
				// moment the attack fires.
				playerSc.HpChange (-Atk, true, gameObject.transform.position);
			}
		} else if (NowAtkKind == EN_TEKI_ATK_KIND.HANI_DASH_ATK) {
			//突進
			BoostCt = AtkData [AtkNo].AtkNum1;
			// Dash: BoostCt is set from AtkNum1 seconds and the current facing is locked in. An
			// AtkNum3 of zero or less keeps the agent off during the dash.
			BoostAtkVec = transform.forward;
			if (AtkData [AtkNo].AtkNum3 <= 0) {
				NavMeshEnable (false);
			} else {
				NavMeshEnable (true);
			}
			// The dash hit object is a child of the enemy. Update destroys it when BoostCt runs
			// out.
			DashAtkObj = Instantiate (NowAtkObj, gameObject.transform);

			//射程距離をDashAtkObjに任せる
			DashAtkObj.GetComponent<TekiAtkHitScript> ().SetAtkHit (Atk, BoostCt, gameObject);
            } else if (NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_FRONT_ATK) {
                //３種類の動き方の例での前方面に向かって打つやつ
                GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
                // A single ball along the current facing.
                newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);
            }
            else if (NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_FRONT_3REN_ATK)
            {
                //前方に３発撃つ。１発撃つの原作に含まれるような含まれないような
                StartCoroutine(Ball3RenAtk());
            }
            else if (NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_3WAY_ATK)
            {
                // Unlike the 5-, 8-, cross and X-shaped spreads, the 3-way spread uses the current
                // facing and does not turn to the player first.
                Ball3WayAtk();
            }
            else if (NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_5WAY_ATK)
            {
                //前方方面に５方向打つ
                Ball5WayAtk();

			} else if (NowAtkKind == EN_TEKI_ATK_KIND.PLAYER_ON_ATK) {

				//プレイヤー位置
				HaniOnAtk (0);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.HANI_ON_ATK) {

				//範囲内にランダム１
				HaniOnAtk (1);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM1_HANI_ATK) {

				//範囲内にランダム１（ランダム多）
				RandomHaniOnAtk (1);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM3_HANI_ATK) {

				//範囲内にランダム３（ランダム多）
				RandomHaniOnAtk (3);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.PLAYER_ON_FIXBALL_ATK) {

				//プレイヤー位置
				FixBallAtk (player.position);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM_FIXBALL_ATK) {

				//範囲内にランダム１
				RandomBallAtk (1, true);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM3_FIXBALL_ATK) {

				//範囲内にランダム１
				RandomBallAtk (3, true);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM3_BALL_ATK) {

				//範囲内にランダム1 （ランダム多）
				RandomBallAtk (3, false);
			} else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM_TIME_BALL_ATK) {

				//範囲内にランダム1 （ランダム多）
				RandomBallAtk (1, false, AtkData [AtkNo].AtkNum1);
            }else if (NowAtkKind == EN_TEKI_ATK_KIND.RANDOM3_TIME_BALL_ATK)
            {
                //３ヶ所
                RandomBallAtk(3, false, AtkData[AtkNo].AtkNum1);
            }else if(NowAtkKind == EN_TEKI_ATK_KIND.RANDOM_NEAR_BALL_ATK)
            {
                //１ヶ所
                RandomBallAtk(1, false, AtkData[AtkNo].AtkNum1, true);
            }else if(NowAtkKind == EN_TEKI_ATK_KIND.RANDOM3_NEAR_BALL_ATK)
            {
                //３ヶ所
                RandomBallAtk(3, false, AtkData[AtkNo].AtkNum1, true);
            }
            else if (NowAtkKind == EN_TEKI_ATK_KIND.MY_POSITION_HANI_ATK){
                //自分の位置
                HaniOnAtk(2);
            }
            else if(NowAtkKind == EN_TEKI_ATK_KIND.MY_ATKPOS_HANI_ATK)
            {
                //AtkPosObjありきで使う用
                //アニメの技が終わった後反対方向に歩き続ける
                HaniOnAtk(3);
            }else
            {
                // Kinds not matched above reach this nested chain; any kind not listed here does
                // nothing.
                if (NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_CROSS_ATK)
                {
                    BallCrossAtk();
                }else if(NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_BATU_ATK)
                {
                    BallBatuAtk();
                }
                else if (NowAtkKind == EN_TEKI_ATK_KIND.FIREBALL_8WAY_ATK)
                {
                    Ball8WayAtk();
                }
            }
	}


    //ランダムで選んだ場所に当たり判定というか打ってから落ちてくる攻撃
    void RandomBallAtk(int ct, bool fix_flg, float wait_time = 0, bool near_flg = false){
		// Fires ct times at independent random points inset 1 unit from the bounds.
		for (int i = 0; i < ct; i++) {
			float randomZ = Random.Range(HBottom + 1, HTop - 1);
			float randomX = Random.Range(HLeft + 1, HRight - 1);

			if (fix_flg) {
				FixBallAtk (new Vector3 (randomX, 0, randomZ));
			} else {
				PointBallAtk (new Vector3 (randomX, 0, randomZ),wait_time, near_flg);
			}
		}
	}
    //打ってから決める
    void FixBallAtk(Vector3 pos){
		// The ball is given the FIX kind together with the entry's speed and warning-to-fire time.
		GameObject newTamaObj = Instantiate (NowAtkObj);
        newTamaObj.GetComponent<PointBallAtkScript>().SetYokokuAtk(pos, Atk, EN_TEKI_BALL_KIND.FIX, AtkData[AtkNo].TamaSpeed, AtkData[AtkNo].YokokuKaraHatudouTime);
    }
    //打つまでの自由時間の種類分け
    void PointBallAtk(Vector3 pos, float wait_time, bool near_flg)
    {
        // near_flg selects NEAR. Otherwise a zero wait_time selects NORMAL, and anything else
        // selects WAIT, which passes AtkNum1.
        GameObject newTamaObj = Instantiate(NowAtkObj);
        if (near_flg){
            newTamaObj.GetComponent<PointBallAtkScript>().SetYokokuAtk(pos, Atk, EN_TEKI_BALL_KIND.NEAR, AtkData[AtkNo].TamaSpeed, AtkData[AtkNo].YokokuKaraHatudouTime);
        }
        else if (wait_time == 0){
            newTamaObj.GetComponent<PointBallAtkScript>().SetYokokuAtk(pos, Atk, EN_TEKI_BALL_KIND.NORMAL, AtkData[AtkNo].TamaSpeed, AtkData[AtkNo].YokokuKaraHatudouTime);
        }else{
            newTamaObj.GetComponent<PointBallAtkScript>().SetYokokuAtk(pos, Atk, EN_TEKI_BALL_KIND.WAIT, AtkData[AtkNo].TamaSpeed, AtkData[AtkNo].YokokuKaraHatudouTime, AtkData[AtkNo].AtkNum1);
        }
    }

	/// <summary>
	/// One ball per call. After the first and second, the cooldown is cleared following
	/// AtkHatudouTime so CheckAtk can start another attack at once. The third resets the counter
	/// and leaves the normal cooldown.
	/// </summary>
	IEnumerator Ball3RenAtk(){
		GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

		RenzokuAtkCt++;
		if (RenzokuAtkCt == 3) {
			RenzokuAtkCt = 0;
		}else{
			yield return new WaitForSeconds(AtkData[AtkNo].AtkHatudouTime);
			AtkWaitCt = 0.0f;	//次の攻撃OKのタイミングに引き寄せる
		}
	}

	/// <summary>
	/// Ends a dash: it clears the boost, brings the agent and walk animation back and retargets.
	/// </summary>
	public void Dash_Butukaru(){
		BoostCt = 0.0f;

        AtkNowFlg = false;

		AnimationStart (EN_TEKI_ANIME.MOVE);
		NavMeshEnable (true);
		WalkStart ();

		if (MoveKind != EN_TEKI_MOVE_KIND.STOP)
		{
			SetNavMokuhyou();
		}

		if (CheckMovePlayer())
		{
			OldPlayerPos = player.position;
		}
	}

	/// <summary>
	/// kind 0 places the attack at the player's position and kind 1 at the world origin. Kind 2
	/// parents it to the enemy so it follows. Kind 3 parents it to AtkPosObj when one is set,
	/// otherwise to the enemy.
	/// </summary>
	void HaniOnAtk(int kind){
		if (kind == 0) {
			GameObject newTamaObj = Instantiate (NowAtkObj, BManagerSc.PlayerSc.gameObject.transform.position, Quaternion.identity);
			newTamaObj.GetComponent<TekiYokokuAtkScript> ().SetYokokuAtk (BManagerSc.PlayerSc.gameObject.transform.position, Atk, AtkData [AtkNo].YokokuKaraHatudouTime);
		} else if (kind == 1) {
			GameObject newTamaObj = Instantiate (NowAtkObj, Vector3.zero, Quaternion.identity);
			newTamaObj.GetComponent<TekiYokokuAtkScript> ().SetYokokuAtk (Vector3.zero, Atk, AtkData [AtkNo].YokokuKaraHatudouTime);
        }
        else if (kind == 2)
        {//ついてくる特別版
            GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
            newTamaObj.transform.parent = gameObject.transform;
            newTamaObj.transform.localScale = Vector3.one;
            newTamaObj.transform.localRotation = Quaternion.Euler(gameObject.transform.forward);
            newTamaObj.GetComponent<TekiYokokuAtkScript>().SetYokokuAtk(gameObject.transform.position, Atk, AtkData[AtkNo].YokokuKaraHatudouTime);
        }
        else
        {
			if(AtkPosObj != null){
				GameObject newTamaObj = Instantiate (NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
				newTamaObj.transform.parent = AtkPosObj.transform;
				newTamaObj.transform.localScale = Vector3.one;
				newTamaObj.transform.localRotation = Quaternion.Euler (gameObject.transform.forward);
				newTamaObj.GetComponent<TekiYokokuAtkScript> ().SetYokokuAtk (AtkPosObj.transform.position, Atk, AtkData [AtkNo].YokokuKaraHatudouTime);
			}else{
				GameObject newTamaObj = Instantiate (NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
				newTamaObj.transform.parent = gameObject.transform;
				newTamaObj.transform.localScale = Vector3.one;
				newTamaObj.GetComponent<TekiYokokuAtkScript> ().SetYokokuAtk (gameObject.transform.position, Atk, AtkData [AtkNo].YokokuKaraHatudouTime);
			}
		}
	}

	/// <summary>
	/// Creates ct warned attacks at independent random points inset 1 unit from the bounds.
	/// </summary>
	void RandomHaniOnAtk(int ct){
		for (int i = 0; i < ct; i++) {
			float randomZ = Random.Range (HBottom + 1, HTop - 1);	
			float randomX = Random.Range (HLeft + 1, HRight - 1);
			GameObject newTamaObj = Instantiate (NowAtkObj);
			newTamaObj.GetComponent<TekiYokokuAtkScript> ().SetYokokuAtk (new Vector3(randomX,0,randomZ), Atk, AtkData [AtkNo].YokokuKaraHatudouTime);
		}
	}

	/// <summary>
	/// Forward ball plus balls at +45° and -45°.
	/// </summary>
	void Ball3WayAtk(){
		GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);


		Quaternion wayRot = transform.rotation;
		wayRot *= Quaternion.AngleAxis (45, Vector3.up);
		float newY = wayRot.eulerAngles.y;
		// Turns a yaw into an x/z direction: 450 - yaw gives an angle whose cos and sin are the
		// yaw's sin and cos. For yaw 45, newY is 405 and the direction is (0.707, 0, 0.707), which
		// is the forward vector of that yaw.
		newY = 360.0f - newY + 90;
		float myY = newY * Mathf.Deg2Rad;
		Vector3 AtkVec = new Vector3 (Mathf.Cos (myY), 0, Mathf.Sin (myY));

		newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);


		wayRot = transform.rotation;
		wayRot *= Quaternion.AngleAxis (-45, Vector3.up);
		newY = wayRot.eulerAngles.y;
		newY = 360.0f - newY + 90;
		myY = newY * Mathf.Deg2Rad;
		Vector3 AtkVec2 = new Vector3 (Mathf.Cos (myY), 0, Mathf.Sin (myY));

		newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec2));
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec2, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);
	}

	/// <summary>
	/// Turns to face the player, then fires at 0°, ±30° and ±60° from that facing, five balls in
	/// all.
	/// </summary>
	void Ball5WayAtk(){
		Quaternion diratk = Quaternion.LookRotation(player.position - gameObject.transform.position);
		transform.localRotation = diratk;


		GameObject newTamaObj = Instantiate (NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
		newTamaObj.GetComponent<TekiTamaScript> ().SetTama (AtkData [AtkNo].TamaSpeed, transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);


		Quaternion wayRot = transform.rotation;
		wayRot *= Quaternion.AngleAxis (30, Vector3.up);
		float newY = wayRot.eulerAngles.y;
		newY = 360.0f - newY + 90;
		float myY = newY * Mathf.Deg2Rad;
		Vector3 AtkVec = new Vector3 (Mathf.Cos (myY), 0, Mathf.Sin (myY));

		newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);



		wayRot = transform.rotation;
		wayRot *= Quaternion.AngleAxis (-30, Vector3.up);
		newY = wayRot.eulerAngles.y;
		newY = 360.0f - newY + 90;
		myY = newY * Mathf.Deg2Rad;
		AtkVec.x = Mathf.Cos (myY);
		AtkVec.y = 0;
		AtkVec.z = Mathf.Sin (myY);

		newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);



		wayRot = transform.rotation;
		wayRot *= Quaternion.AngleAxis (60, Vector3.up);
		newY = wayRot.eulerAngles.y;
		newY = 360.0f - newY + 90;
		myY = newY * Mathf.Deg2Rad;
		AtkVec.x = Mathf.Cos (myY);
		AtkVec.y = 0;
		AtkVec.z = Mathf.Sin (myY);

		newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);




		wayRot = transform.rotation;
		wayRot *= Quaternion.AngleAxis (-60, Vector3.up);
		newY = wayRot.eulerAngles.y;
		newY = 360.0f - newY + 90;
		myY = newY * Mathf.Deg2Rad;
		AtkVec.x = Mathf.Cos (myY);
		AtkVec.y = 0;
		AtkVec.z = Mathf.Sin (myY);

		newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
		newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);
	}


    /// <summary>
    /// Faces the player and fires four balls on the diagonals (±45° and ±135°), with none straight
    /// ahead.
    /// </summary>
    void BallBatuAtk()
    {
        Quaternion diratk = Quaternion.LookRotation(player.position - gameObject.transform.position);
        transform.localRotation = diratk;


        Quaternion wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(45, Vector3.up);
        float newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        float myY = newY * Mathf.Deg2Rad;
        Vector3 AtkVec = new Vector3(Mathf.Cos(myY), 0, Mathf.Sin(myY));

        GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);



        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(-45, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);



        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(135, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;
       
        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);




        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(-135, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);
    }

    /// <summary>
    /// Faces the player and fires four balls: forward, ±90° and straight back.
    /// </summary>
    void BallCrossAtk()
    {
        Quaternion diratk = Quaternion.LookRotation(player.position - gameObject.transform.position);
        transform.localRotation = diratk;

        GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

        Quaternion wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(90, Vector3.up);
        float newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        float myY = newY * Mathf.Deg2Rad;
        Vector3 AtkVec = new Vector3(Mathf.Cos(myY), 0, Mathf.Sin(myY));

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(-90, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, -transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);
    }


    /// <summary>
    /// Faces the player and fires eight balls, 45° apart.
    /// </summary>
    void Ball8WayAtk()
    {
        Quaternion diratk = Quaternion.LookRotation(player.position - gameObject.transform.position);
        transform.localRotation = diratk;

        GameObject newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

        Quaternion wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(45, Vector3.up);
        float newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        float myY = newY * Mathf.Deg2Rad;
        Vector3 AtkVec = new Vector3(Mathf.Cos(myY), 0, Mathf.Sin(myY));

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);


        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(-45, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);


        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(90, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(-90, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);




        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(135, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);




        wayRot = transform.rotation;
        wayRot *= Quaternion.AngleAxis(-135, Vector3.up);
        newY = wayRot.eulerAngles.y;
        newY = 360.0f - newY + 90;
        myY = newY * Mathf.Deg2Rad;

        AtkVec.x = Mathf.Cos(myY);
        AtkVec.y = 0;
        AtkVec.z = Mathf.Sin(myY);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, Quaternion.Euler(AtkVec));
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, AtkVec, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);

        newTamaObj = Instantiate(NowAtkObj, gameObject.transform.position, gameObject.transform.rotation);
        newTamaObj.GetComponent<TekiTamaScript>().SetTama(AtkData[AtkNo].TamaSpeed, -transform.forward, Atk, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL);
    }



    /// <summary>
    /// A damage of 0 means instant death with no combo. Otherwise the combo count goes up and the
    /// damage is multiplied by the combo multiplier, so 10 at a multiplier of 1.5 removes 15 HP.
    /// </summary>
    public void TekeDamage(double damage){


		// Further hits after death are ignored, so Death runs only once.
		if (TekiSt == EN_TEKI_STATUS.DEAD) {
			return;
		}
		if (damage == 0){
            NowHp -= NowHp; //即死　危険地帯当たり
        }else{
			BManagerSc.PlayerSc.AddComboNum (); //玉があたった時だけコンボ加算
            damage *= BManagerSc.GetComboAtkBai();
            NowHp -= damage; //玉の威力と敵の防御能力で決める
        }


        // A boss at zero HP calls Death only when WaveNo is 2, but BossWaveHp0 is told every time.
        // The HP bar is updated on every hit.
        if (BossFlg)
        {
            if (NowHp <= 0)
            {
                //ボスが死んだ所・・・本来。ウエーブ３つで一番始め２つでなくなる事から敵の名前が赤色になるまで。
                if (BManagerSc.NowStageSc.WaveNo == 2)
                {
                    Death();
                }

                BManagerSc.BossWaveHp0();
            }else
            {
                DamageAction();
            }
            
            BManagerSc.SetBossHpView((float)(NowHp / MaxHp), false);
        }else if(NowHp <= 0)
        {
            //敵が死んだ
            Death();
        }else{
            //敵が生きている
            DamageAction();
        }
	}


    //被弾した時
    public void DamageAction(){
        // The stagger also blocks further ball hits, because TamaHitHantei ignores the DAMAGE
        // state.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_TAMA_TEKI_HIT);
        AnimationStart(EN_TEKI_ANIME.DAMAGE);
        TekiSt = EN_TEKI_STATUS.DAMAGE;
        // Hit during an attack or not, the enemy pauses 0.5 s and then walks again.
        DamageFlg = true;
        DamageWaitCt = 0.5f;//止まってる時間
        NavMeshEnable(false);

        // This pattern boosts the speed to MoveNum[1] for MoveNum[2] seconds on each hit;
        // TuijyuuDamageHenka brings it back down.
        if(MoveKind == EN_TEKI_MOVE_KIND.TUIJYUU_DAMAGE_SPEEDUP){
			
			MoveSpeedHenkaFlg = true;
			MoveSpeedHenkaCt = (float)MoveNum [2];
			nav.speed = (float)MoveNum [1];
		}
	}


    void SetCapsuleColliders(bool tb)
    {
        capsuleCollider.enabled = tb;
    }


    //死んだ処理
    void Death()
    {
        // Turns off hits, sets DEAD locally and on the stage, and stops the agent before any score
        // or effects.
        if (BossFlg){
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_BOSS_DIE);
        }else{
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_TEKI_DIE);
        }

        SetCapsuleColliders(false);
        AnimationStart(EN_TEKI_ANIME.DIE);
        TekiSt = EN_TEKI_STATUS.DEAD;
        StageSc.ChangeTekiStatus(StageTekiNo, EN_TEKI_STATUS.DEAD);

        NavMeshEnable(false);


        // Score and effects are skipped once the area is cleared or the stage has ended. The score
        // is Score × combo multiplier × PointUpBai, so 100 × 2 × 1.5 adds 300.
        if (BManagerSc.BattleSt != EN_BATTLE_ST.AREA_CLEAR && BManagerSc.BattleSt != EN_BATTLE_ST.STAGE_END)
        {
            double getScore = Score * BManagerSc.GetComboScoreBai() * BManagerSc.PlayerSc.PointUpBai;
            BManagerSc.ChangeScore(getScore);

            if (DieParticles != null)
            {
                DieParticles.Play();
            }
            else
            {
                Debug.LogError("死んだパーティクルが敵についてないよ");
            }
            // The effect is detached so it keeps playing after the enemy is shrunk, moved away and
            // deactivated.
            TekiDieSc.DieEnshutuStart();
            TekiDieSc.gameObject.transform.parent = null;
        }



        // Stage 0 gets an extra notification.
        if(BManagerSc.StageNo == 0)
        {
            //見出しを消す
            BManagerSc.TutoTekiDieOn();
        }


        // Called for every death, including after the area is cleared.
        BManagerSc.TekiDie();

        StartCoroutine(DieCoroutine());
    }

    /// <summary>
    /// Timeline after death: 1.2 s of wait, report position and kind, 0.2 s shrink, turn the agent
    /// off and park at x=100, then 3 s more before ResetTekiData deactivates the object.
    /// </summary>
    private IEnumerator DieCoroutine()
    {

        yield return new WaitForSeconds(1.2f);    // 逃げながら攻撃はEnshutuScriptから出てるので少し消えるまで暇を持たす

        BManagerSc.AddTekiDie(gameObject.transform.position, StageTekiKind);

        transform.DOScale(Vector3.zero, 0.2f);

        yield return new WaitForSeconds(0.3f);

        nav.enabled = false;    // ナビメッシュを切らないと違うとこ行っちゃう

        gameObject.transform.position = new Vector3(100, 0, 0);

        yield return new WaitForSeconds(3.0f);// パーティクルが飛んでっちゃう満足したら消えてく


        ResetTekiData();
    }


    public void ObjectEnd()
    {
        Debug.LogError("ObjectEnd こんなか通らないはずだよ");
        // Stops the agent and physics, then removes the whole object 3 s later instead of
        // recycling it.
        GetComponent<NavMeshAgent>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        Destroy(gameObject, 3.0f);
    }



    /// <summary>
    /// Only objects tagged TamaTag count. The first contact point, or zero when there is none, sets
    /// the hit-effect height.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag != "TamaTag")
        {
            return;
        }


        if(collision.contacts.Length != 0)
        {
            TamaHitHantei(collision.collider, collision.contacts[0].point);
        }else{
            TamaHitHantei(collision.collider, Vector3.zero);
        }
    }

    /// <summary>
    /// Also handles balls that stay in contact, so they can hit again once the hit lock lifts after
    /// 0.5 s.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.tag != "TamaTag")
        {
            return;
        }

        if (collision.contacts.Length != 0)
        {
            TamaHitHantei(collision.collider, collision.contacts[0].point);
        }
        else
        {
            TamaHitHantei(collision.collider, Vector3.zero);
        }
    }

    /// <summary>
    /// A ball leaving contact lifts the hit lock at once.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag != "TamaTag")
        {
            return;
        }

        isHitOff = false;
    }



    //OnCollisionEnterかOnCollisionStayから呼び出される
    void TamaHitHantei(Collider other, Vector3 hit_pos)
    {
        if(TekiSt == EN_TEKI_STATUS.DAMAGE || TekiSt == EN_TEKI_STATUS.DEAD)
        {
            return;
        }

        if (!isHitOff && other.gameObject.tag == "TamaTag")
		{
			Rigidbody TamaRb = other.gameObject.GetComponent<Rigidbody>();
			if (TamaRb != null)
			{
				TamaScript tam = other.gameObject.GetComponent<TamaScript>();
				if (tam != null && tam.AtkFlg)
				{
					
					TekeDamage (playerSc.Atk * tam.AtkBai);// 被弾した時使う
					
                    // The particle uses the hit height but the enemy's own x and z.
                    Vector3 particlePos = hit_pos;
                    particlePos.x = gameObject.transform.position.x;
                    particlePos.z = gameObject.transform.position.z;
                    hitParticles.transform.position = particlePos;
					hitParticles.Play();
                    // Locks further hits for 0.5 s or until the ball leaves.
                    HitTimeOut = 0.5f;
                    isHitOff = true;
				}
			}
		}
    }

    /// <summary>
    /// Plays the move animation, sets WALK and points the agent at the player or MovePos.
    /// </summary>
    void WalkStart()
    {
        AnimationStart(EN_TEKI_ANIME.MOVE);
        TekiSt = EN_TEKI_STATUS.WALK;

		if (MoveKind != EN_TEKI_MOVE_KIND.STOP && nav.enabled)
		{
			SetNavMokuhyou();
		}

		if (CheckMovePlayer())
		{
			OldPlayerPos = player.position;
		}
    }



	/// <summary>
	/// Drives the Animator integer "animation". A DAMAGE request is dropped if DAMAGE is already
	/// playing. An ATK request goes through OntimeAnimationStart unless anime_on is set.
	/// </summary>
	void AnimationStart(EN_TEKI_ANIME tanime, bool anime_on = false){
		if (tanime == EN_TEKI_ANIME.DAMAGE && Anim.GetInteger ("animation") == (int)EN_TEKI_ANIME.DAMAGE) {
			//ダメージの二重モーション防止
			return;
		}

		// Remembered so OntimeAnimationStart can tell whether another animation was requested
		// while the attack played.
		TekiAnime = tanime;



		if (tanime == EN_TEKI_ANIME.ATK && anime_on == false)
		{
			StartCoroutine (OntimeAnimationStart(tanime));
		}else{
			Anim.SetInteger ("animation", (int)tanime);
		}
	}

	/// <summary>
	/// After the Attack state has finished, it clears AtkNowFlg. Then, if no other animation
	/// replaced it and the player is alive, the enemy idles (when the post-attack counter is
	/// running) or walks.
	/// </summary>
	IEnumerator OntimeAnimationStart(EN_TEKI_ANIME tanime){

		Anim.SetInteger("animation", (int)tanime);
        if (tanime == EN_TEKI_ANIME.ATK)
        {
            Coroutine closeCoroutine = StartCoroutine("WaitAnimationEnd", "Attack");
            yield return closeCoroutine;
            AtkNowFlg = false;
        }

        if(tanime == TekiAnime && TekiAnime != EN_TEKI_ANIME.DIE && TekiAnime != EN_TEKI_ANIME.DAMAGE && playerSc.NowHp > 0)
        {
            if(MoveWaitCt != 0)
            {//止まっている時間が設定されてる場合
                TekiSt = EN_TEKI_STATUS.IDLE;
                AnimationStart(EN_TEKI_ANIME.IDEL);
            }
            else
            {
                WalkStart();
            }
        }
	}

    /// <summary>
    /// Waits one frame so the Animator can switch, then checks every 0.03 s. It ends only once the
    /// named state is current and at least 95% done.
    /// </summary>
    IEnumerator WaitAnimationEnd(string animatorName)
    {
        bool finish = false;
        yield return null;
        while (!finish)
        {
            AnimatorStateInfo nowState = Anim.GetCurrentAnimatorStateInfo(0);
            if (nowState.normalizedTime >= 0.95f && nowState.IsName(animatorName))
            {
                finish = true;
            }
            else
            {
                yield return new WaitForSeconds(0.03f);
            }
        }
    }


    //攻撃してる時とかに止まれるように
    void NavMeshEnable(bool tb){

		if (MoveKind == EN_TEKI_MOVE_KIND.STOP) {
			nav.enabled = false;
		}else{
			nav.enabled = tb;
		}

		if (tb)
        {
            MoveWaitTime = 0;
            MoveWaitCt = 0;
        }
	}
}
