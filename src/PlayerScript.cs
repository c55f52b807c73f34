/*
 * Drives the player in battle: loads stats at Start, moves the rigidbody from the joystick in
 * FixedUpdate, and fires a bullet toward the nearest ball when the stick is tapped while idle.
 * PlayerSt gates all of it: INIT until Start, IDLE and WALK switched by stick input, and CLEAR or
 * DIE halting movement, shooting and the bounds check. HpChange scales changes by Def, updates the
 * HP bar through the battle manager and triggers game over at zero. The combo count is kept here
 * and mirrored into the combo view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    [HideInInspector] public double MaxHp;
    [HideInInspector] public double NowHp;
    [HideInInspector] public double Atk; //出すたま強さ
    [HideInInspector] public double Def; //体力除算
    [HideInInspector] public double ShootPower; //弾プレイヤーぶつかったら足す力
    [HideInInspector] public double PointUpBai; //ゲットポイントアップ倍率
    [HideInInspector] public int MainTamaCt;
    [SerializeField] private Joystick _joystick; // ジョイスティック

    private GameManagerScript GManagerSc;
    private PlayerDataManagerScript PDataMSc;

    private Vector3 movement;            // The vector to store the direction of the player's movement.
    public Animator anim;                      // Reference to the animator component.
    [HideInInspector] public Rigidbody playerRigidbody;  // Reference to the player's rigidbody.
    private EN_PLAYER_ST PlayerSt; //プレイヤー状態
    private float ShootKeikaCt;
    public float timeBetweenBullets = 0.2f;        // 弾発射間隔
    public GameObject PrePlayerTama;
    public Transform AtkPos;
    public float MoveSpeed = 6f;           // The speed that the player will move at.
    public float TamaSpeed = 12f;
    public float TamaOnTime = 0.6f;
    public BattleManagerScript BManagerSc;  //バトルマネージャー

    //移動範囲
    private float HTop;
    private float HBottom;
    private float HLeft;
    private float HRight;

    private int ComboCount;
    public ParticleSystem DamageParticleSys;

    void Awake()
    {
        playerRigidbody = GetComponent<Rigidbody>();
        // INIT keeps the bounds check in Update and movement in FixedUpdate off until Start has
        // loaded the stats.
        PlayerSt = EN_PLAYER_ST.INIT;

        GManagerSc = SingletonMonoBehaviour<GameManagerScript>.Instance;
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;

        ComboCount = 0;
    }
    /// <summary>
    /// プレイヤー初期ステータスの設定
    /// </summary>
    private void SetPlayerData()
    {
        // The debug path reads each stat from the table row picked by that stat's own debug level;
        // the normal path asks the data manager for the value at the player's current level.
        if (GManagerSc.DebugFlg)
        {
            MaxHp = PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_HpLv].HpNum;
            Atk = PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_AtkLv].AtkNum;
            Def = PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_DefLv].DefNum;
            TamaOnTime = (float)PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_TamaTimeLv].TamaTimeNum;
            MainTamaCt = PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_TamaNumLv].TamaNum;
            ShootPower = PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_TamaPowerLv].TamaPowerNum;
            PointUpBai = PDataMSc.ExPlayerStatusData.param[GManagerSc.Deb_PointUpLv].PointUpNum;
            Debug.Log("プレイヤーAtk = " + Atk);
        }
        else
        {
            MaxHp = PDataMSc.GetLvData(EN_LV_KIND.HP);
            Atk = PDataMSc.GetLvData(EN_LV_KIND.ATK);
            Def = PDataMSc.GetLvData(EN_LV_KIND.DEF);
            TamaOnTime = (float)PDataMSc.GetLvData(EN_LV_KIND.TAMA_RANGE);
            MainTamaCt = (int)PDataMSc.GetLvData(EN_LV_KIND.TAMA_NUM);
            ShootPower = PDataMSc.GetLvData(EN_LV_KIND.TAMA_POWER);
            PointUpBai = PDataMSc.GetLvData(EN_LV_KIND.POINT_UP);
        }
        NowHp = MaxHp;
    }

    void Start()
    {
        // Stats must be set before DrawHpBar, which divides NowHp by MaxHp.
        SetPlayerData();

        PlayerSt = EN_PLAYER_ST.IDLE;

        DrawHpBar();
        SetInitPos();
    }

    // Update is called once per frame
    void Update()
    {
        // The cooldown counter grows every frame, even outside battle, so the first tap of a
        // battle can fire at once.
        ShootKeikaCt += Time.deltaTime;
        // Requiring IDLE means taps while the stick is moving the player (state WALK) do not
        // shoot.
        if (BManagerSc.BattleSt == EN_BATTLE_ST.BATTLE && _joystick.TouchFlg && timeBetweenBullets <= ShootKeikaCt　&& PlayerSt == EN_PLAYER_ST.IDLE)
        {
            //まずは最も近い玉に向かって振り向かせる
            Quaternion rotation = Quaternion.LookRotation(BManagerSc.NowStageSc.NearTama(transform.position) - playerRigidbody.gameObject.transform.position);
            // The facing matters because ShootCoroutine sends the bullet along transform.forward.
            transform.localRotation = rotation;

            StartCoroutine(ShootCoroutine());
            // Clearing the flag makes one touch fire one shot.
            _joystick.TouchFlg = false;
        }

        if (PlayerSt != EN_PLAYER_ST.INIT && PlayerSt != EN_PLAYER_ST.CLEAR && PlayerSt != EN_PLAYER_ST.DIE)
        {
            HaniCheck();
        }
    }
    /// <summary>
    ///  プレイヤースタート位置初期化
    /// </summary>
    private void SetInitPos()
    {
        gameObject.transform.position = new Vector3(0, 0, 0);
    }
    public void PlayerStageStart()
    {
        SetInitPos();
        PlayerSt = EN_PLAYER_ST.IDLE;
        anim.SetBool("Jump", false);
        anim.SetBool("IsWalking", false);
        anim.SetBool("Atk", false);
        anim.SetBool("IsWalking", false);
        anim.SetBool("Run", false);
        anim.SetBool("Damage", false);
        // ClearComboNum also hides the combo view.
        ClearComboNum();
    }
    /// <summary>
    ///  移動範囲設定
    /// </summary>
    public void SetHani()
    {
        // Until this runs all four bounds are zero, and HaniCheck treats any step away from the
        // origin as out of range.
        HTop = BManagerSc.NowStageSc.HaniUp;
        HBottom = BManagerSc.NowStageSc.HaniBottom;
        HLeft = BManagerSc.NowStageSc.HaniLeft;
        HRight = BManagerSc.NowStageSc.HaniRight;
    }
    /// <summary>
    ///  移動範囲確認
    /// </summary>
    private void HaniCheck()
    {
        // Only the first violated side is corrected per call, so a corner overshoot is fixed over
        // two frames. The player is put 1 unit inside the bound: HTop 10 and z 10.5 gives z 9.
        bool Err = false;
        Vector3 aVec = transform.position;
        if(transform.position.z > HTop)
        {
            aVec.z = HTop - 1;
            Err = true;
        }else if(transform.position.z < HBottom)
        {
            aVec.z = HBottom + 1;
            Err = true;
        }else if (transform.position.x > HRight)
        {
            aVec.x = HRight - 1;
            Err = true;
        }
        else if (transform.position.x < HLeft)
        {
            aVec.x = HLeft + 1;
            Err = true;
        }
        if (Err)
        {
            Debug.LogError("プレイヤーが範囲外に落ちたよ");
            transform.position = aVec;
        }
    }
    /// <summary>
    /// 連続発射用コルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator ShootCoroutine()
    {
        // StartCoroutine runs up to the first yield synchronously, so the cooldown is reset before
        // Update returns.
        ShootKeikaCt = 0f;
        yield return null;

        // The bullet is spawned one frame after the tap, using the facing at that moment.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_ATK, false);
        //たま生成    
        GameObject go = Instantiate(PrePlayerTama, AtkPos.position, gameObject.transform.rotation);
        // SetTama runs in the same frame as Instantiate; range comes from TamaOnTime and the push
        // given to balls from ShootPower.
        go.GetComponent<PlayerTamaScript>().SetTama(TamaSpeed, this.transform.forward, TamaOnTime, ShootPower);
        StartCoroutine(AtkAnimationStart());
    }

    void FixedUpdate()
    {
        if (BManagerSc.BattleSt == EN_BATTLE_ST.BATTLE || BManagerSc.BattleSt == EN_BATTLE_ST.WAVE_START || BManagerSc.BattleSt == EN_BATTLE_ST.BOSS_SHUTUGEN)
        {
            // Movement is also allowed in ATK, but only IDLE and WALK update the walk and run
            // flags and switch state.
            if (PlayerSt == EN_PLAYER_ST.IDLE|| PlayerSt == EN_PLAYER_ST.WALK|| PlayerSt == EN_PLAYER_ST.ATK)
            {
                Move();
                bool isWalking = _joystick.Position.x != 0 || _joystick.Position.y != 0 ;

                if (PlayerSt == EN_PLAYER_ST.IDLE || PlayerSt == EN_PLAYER_ST.WALK)
                {
                    anim.SetBool("IsWalking", isWalking);
                    // Running needs either axis at magnitude 0.5 or more, while walking needs any
                    // non-zero input.
                    if (Mathf.Abs(_joystick.Position.x) >= 0.5f || Mathf.Abs(_joystick.Position.y) >= 0.5f)
                    {
                        anim.SetBool("Run", true);
                    }else{
                        anim.SetBool("Run", false);
                    }
                    if (isWalking)
                    {
                        PlayerSt = EN_PLAYER_ST.WALK;
                    }else{
                        PlayerSt = EN_PLAYER_ST.IDLE;
                    }
                }
            }
        }
    }
    /// <summary>
    /// プレイヤー移動  アナログスティック対応
    /// </summary>
    void Move()
    {
        Vector3 MovePos = transform.position;
        float analog_x = _joystick.Position.x;
        float analog_y = _joystick.Position.y;
        float bairitsu = 0.3f;
        // Per axis, magnitude 0.3 or more takes that component of the unit vector at the stick
        // angle, between 0.1 and 0.3 takes half of it, and 0.1 or less keeps the raw value. Stick
        // (0.6, 0.2): angle about 0.322 rad, x becomes cos ≈ 0.949, y becomes sin/2 ≈ 0.158.
        float rad = Mathf.Atan2(analog_y, analog_x);
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);
        if (analog_x >= bairitsu || analog_x <= -bairitsu)
        {
            analog_x = cos;
        }
        else if (analog_x > +0.1f || analog_x < -0.1f)
        {
            analog_x = cos / 2;
        }

        if (analog_y >= bairitsu || analog_y <= -bairitsu)
        {
            analog_y = sin;
        }
        else if (analog_y > +0.1f || analog_y < -0.1f)
        {
            analog_y = sin / 2;
        }

        // Move runs from FixedUpdate, so Time.deltaTime is the fixed step; with MoveSpeed 6 and
        // 0.02 s the example moves about 0.114 on x and 0.019 on z.
        MovePos.x += analog_x * MoveSpeed * Time.deltaTime;
        MovePos.z += analog_y * MoveSpeed * Time.deltaTime;
        // The player is kept on the ground plane.
        MovePos.y = 0;
        playerRigidbody.MovePosition(MovePos);

        // アナログスティックの入力から回転方向を決定
        var playerRot = new Vector3(_joystick.Position.x, 0, _joystick.Position.y);
        // 入力値があり、移動値がゼロでなければ回転の処理を書く
        if (playerRot != Vector3.zero)
        {
            // 入力から回転角度を求める
            var dir = transform.position + playerRot - transform.position;
            dir.y = 0; //上下の回転はしないように

            // 回転量を作る
            Quaternion rotation = Quaternion.LookRotation(dir);

            // その方向に一定の間隔で回転を行う
            gameObject.transform.localRotation = rotation;
        }
    }

    /// <summary>
    ///  HPバー表示
    /// </summary>
    /// <param name="mydraw_flg">自分の表示を出すかどうか</param>
    void DrawHpBar(bool mydraw_flg = false, bool off_flg = false)
    {
        // The slider is always refreshed; off_flg hides the player's own HP object and wins over
        // mydraw_flg, and with both false that object's visibility is left as it was.
        float hpRate = (float)(NowHp / MaxHp);
        BManagerSc.DrawHpSlider(hpRate);
        if (off_flg)
        {
            BManagerSc.DrawMyHpObj(false);
        }
        else
        {
            if (mydraw_flg)
            {
                BManagerSc.DrawMyHpObj(true);
            }
        }
    }
    /// <summary>
    /// 体力増減処理
    /// </summary>
    /// <param name="ch_hp"></param>
    public void HpChange(double ch_hp, bool hit_on, Vector3 hit_obj_vec)
    {
        // CLEAR and the states after it ignore all HP changes.
        if (PlayerSt >= EN_PLAYER_ST.CLEAR) return;

        //防御力による体力変化
        ch_hp = ch_hp / Def;

        // Outside stage 0 the result is lowered to at most -5, so each call costs at least 5 HP;
        // -3 becomes -5.
        if (BManagerSc.StageNo != 0 && ch_hp > -5)
        {
            ch_hp = -5;
        }

        NowHp += ch_hp;
        // Healing stops at MaxHp.
        if (NowHp > MaxHp) NowHp = MaxHp;

        if (NowHp <= 0)
        {
            //体力がゼロ以下
            NowHp = 0;
            // DieFunc sets DIE before game over, so the player stops acting before the battle
            // manager reacts.
            DieFunc();
            BManagerSc.GameOver();
            DrawHpBar(false,true);    //体力バー消去
        }
        else
        {
            //体力がゼロより上
            DrawHpBar(true, false);    //体力バー表示
        }

        // A change of exactly 0 also counts as damage here.
        if(ch_hp <= 0)
        {
            BManagerSc.DamageDraw();
            if (hit_on)
            {
                //ヒットエフェクト 相手の方向に
                Vector3 aVec = hit_obj_vec - gameObject.transform.position;
                aVec = aVec.normalized;
                aVec = gameObject.transform.position + aVec * 0.3f;
                aVec.y = 1f;
                DamageParticleSys.gameObject.transform.position = aVec;
                DamageParticleSys.Play();
            }
        }
    }

    /// <summary>
    /// 玉コンボ数リセット
    /// </summary>
    public void ClearComboNum()
    {
        // The count lives here; the combo view only displays it.
        ComboCount = 0;
        BManagerSc.ComboSc.ClearComboView();
    }
    /// <summary>
    /// 玉コンボ数加算
    /// </summary>
    public void AddComboNum()
    {
        ComboCount++;
        // The first hit sends 1, which the view ignores, so nothing shows until the second.
        BManagerSc.ComboSc.ComboCtChange(ComboCount);
    }

    public int GetComboCount()
    {
        return ComboCount;
    }

    /// <summary>
    /// おされました
    /// </summary>
    public void DieFunc()
    {
        Debug.Log("Die");
        Vector3 vTmp = gameObject.transform.localPosition;
        // The body is set 0.1 above the ground in local space.
        vTmp.y = 0.1f;
        gameObject.transform.localPosition = vTmp;

        PlayerSt = EN_PLAYER_ST.DIE;
        anim.SetBool("Die", true);
        anim.SetBool("Damage", true);
        anim.SetBool("IsWalking", false);
        anim.SetBool("Run", false);
        anim.SetBool("Atk", false);
    }

    /// <summary>
    ///  ゴールしたのでジャンプアニメ
    /// </summary>
    public void JumpFunc()
    {
        // CLEAR stops movement, shooting, the bounds check and every later HpChange.
        PlayerSt = EN_PLAYER_ST.CLEAR;
        anim.SetBool("Jump", true);
        anim.SetBool("IsWalking", false);
        anim.SetBool("Atk", false);
        anim.SetBool("Run", false);
        anim.SetBool("Damage", false);
    }

    IEnumerator AtkAnimationStart()
    {
        anim.SetBool("Atk", true);
        // Started by name so WaitAnimationEnd receives the state name; Atk stays true only until
        // the layer-0 state named Atk has become current.
        Coroutine closeCoroutine = StartCoroutine("WaitAnimationEnd", "Atk");
        yield return closeCoroutine;
        anim.SetBool("Atk", false);
    }

    IEnumerator WaitAnimationEnd(string animatorName)
    {
        var finish = false;
        while (!finish)
        {
            AnimatorStateInfo nowState = anim.GetCurrentAnimatorStateInfo(0);
            if (nowState.IsName(animatorName))
            {
                finish = true;
            }
            else
            {
                // Polls every 0.03 s rather than every frame.
                yield return new WaitForSeconds(0.03f);
            }
        }
    }
}
