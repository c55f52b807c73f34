/*
 * Drives an enemy shot, which needs SetTama called first to give it speed, direction, damage, kind
 * and the battle manager. WAIT shots count down wait_time and NEAR shots count down 180 seconds,
 * cut short once their NearHitObj child reports the player in range; both then aim at the player
 * and fly, while any other kind flies at once. Contact with the player, ground or another shot
 * ends the shot, damaging the player on contact, and so does the battle leaving the BATTLE and
 * STOP states. HitObj is the shared end path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TekiTamaScript : MonoBehaviour
{
    private Vector3 Speed_vec;                 //移動速度
    private float Speed;
    private bool MoveFlg;              //移動フラグ
    private bool HitFlg;               //ヒットフラグ
    private double Damage;             //ダメージ
    private float LifeTimeCt;           //寿命カウンタ
    public GameObject MyParticleObj;
    public GameObject ShadowObj;
    public ParticleSystem HitParticleSys;
    private BattleManagerScript BMSc;
    private EN_TEKI_BALL_KIND BallKind;
    private float WaitCt;
    private bool HeadWaitFlg;
    private PlayerCheckColliderScript PCkSc;

    //初期化
    public void SetTama(float sp, Vector3 sp_vec, double dame, GameObject bm_go,EN_TEKI_BALL_KIND bk = EN_TEKI_BALL_KIND.NORMAL, float wait_time = 0f)
    {
        Speed_vec = sp_vec;
        Speed = sp;
        Damage = dame;
        BallKind = bk;
        HitFlg = false;
        HeadWaitFlg = false;
        // The wait is counted down in FixedUpdate, so wait_time 1.5 starts the aim about 1.5
        // seconds after SetTama.
        if (bk == EN_TEKI_BALL_KIND.WAIT)
        {
            WaitCt = wait_time;
            MoveFlg = false;
        }else if(bk == EN_TEKI_BALL_KIND.NEAR){
            WaitCt = 180f;
            MoveFlg = false;
            // A NEAR shot needs a child named NearHitObj carrying PlayerCheckColliderScript.
            PCkSc = this.gameObject.transform.Find("NearHitObj").GetComponent<PlayerCheckColliderScript>();
        }
        else
        {
            MoveFlg = true;
        }

        BMSc = bm_go.GetComponent<BattleManagerScript>();
    }

    // Update is called once per frame
    void Update()
    {
        if(BMSc != null)
        {
            if(BMSc.BattleSt != EN_BATTLE_ST.BATTLE && BMSc.BattleSt != EN_BATTLE_ST.STOP)
            {
                HitObj();
            }
        }
        if(BallKind == EN_TEKI_BALL_KIND.NEAR && WaitCt > 0f)
        {
            if(PCkSc != null)
            {
                if (PCkSc.HaniOnFlg)
                {
                    // Zeroing WaitCt lets the next FixedUpdate push it below zero and start aiming
                    // at once.
                    WaitCt = 0f;
                }
            }
        }
        
    }

    private void FixedUpdate()
    {
        // Movement pauses while HeadWaitCo is aiming, so the shot does not drift before it turns,
        // and stops for good once the shot has hit.
        if (HeadWaitFlg || HitFlg) { return; }
        if (MoveFlg){
            this.transform.position += Speed_vec * Speed * Time.deltaTime;
        }
        else
        {
            // Once the countdown fires, WaitCt stays negative, so HeadWaitCo is started only one
            // time.
            if(WaitCt >= 0f)
            {
                WaitCt -= Time.deltaTime;
                if (WaitCt <= 0f) {
                    HeadWaitFlg = true;
                    StartCoroutine(HeadWaitCo());
                }
            }
        }
    }

    /// <summary>
    /// Faces the player, waits two frames, then takes the new forward direction as the flight
    /// direction and releases the hold set by HeadWaitFlg.
    /// </summary>
    private IEnumerator HeadWaitCo()
    {
        gameObject.transform.LookAt(BMSc.PlayerSc.gameObject.transform);
        yield return null;
        yield return null;
        Speed_vec = gameObject.transform.forward;
        MoveFlg = true;
        HeadWaitFlg = false;

    }

    //当たり判定
    public void OnTriggerEnter(Collider other)
    {
        // Keeps the player from being damaged twice and HitObj from re-running after the shot has
        // ended.
        if (HitFlg) { return; }
        if (other.gameObject.CompareTag("Player"))
        {
            PlayerScript ps = other.GetComponent<PlayerScript>();
            if (ps != null)
            {
                ps.HpChange(-Damage,false, Vector3.zero);
                HitObj();
            }
        }
        else if (other.gameObject.CompareTag("GroundTag")|| other.gameObject.CompareTag("TamaTag")){
            HitObj();
        }
    }

    //ヒット処理
    private void HitObj()
    {
        HitParticleSys.Play();
        MyParticleObj.SetActive(false);
        MoveFlg = false;
        HitFlg = true;
        ShadowObj.SetActive(false);
        // The object stays for 1 second after the hit while the hit particles play, with its body
        // and shadow already hidden.
        Destroy(this.gameObject,1.0f);
    }


}
