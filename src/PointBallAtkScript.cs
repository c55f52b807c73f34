/*
 * Shows a warning marker at a ground position, then after a set delay spawns an enemy ball there
 * and removes itself. SetYokokuAtk supplies position, damage, kind, speed and delay and must run
 * before the first Update, or the zero delay spawns at once. Any battle state other than BATTLE or
 * STOP destroys the marker before it fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointBallAtkScript : MonoBehaviour
{
    private float TamaCreateWaitTime;
    private float Speed;    //移動速度
    public GameObject YokokuObj;
    public GameObject PreTamaObj;
    private double Damage;
    private float CountTime;
    private BattleManagerScript BManagerSc;
    private EN_TEKI_BALL_KIND BallKind;
    private float BallWait;

    void Start()
    {
        BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
        CountTime = 0;
    }
    // Update is called once per frame
    void Update()
    {
        // The counter advances by Time.deltaTime before the state check, so time spent in STOP
        // counts toward the delay.
        CountTime += Time.deltaTime;

        if (BManagerSc.BattleSt != EN_BATTLE_ST.BATTLE && BManagerSc.BattleSt != EN_BATTLE_ST.STOP)
        {
            YokokuObj.SetActive(false);
            Destroy(gameObject);
            return;
        }
        if (BManagerSc.BattleSt == EN_BATTLE_ST.STAGE_CHANGE || BManagerSc.BattleSt == EN_BATTLE_ST.AREA_CLEAR)
        {
            Destroy(gameObject);
            return;
        }

        if (CountTime >= TamaCreateWaitTime)
        {
            YokokuObj.SetActive(false);
            TamaCreateWaitTime = 999f;//複数回通らなくする
            StartCoroutine(BallCreateCo());
        }
    }

    IEnumerator BallCreateCo()
    {
        //たま生成
        if(BallKind == EN_TEKI_BALL_KIND.NORMAL) {
            //プレイヤーの方に向いて出す
            transform.LookAt(BManagerSc.PlayerSc.gameObject.transform);
            yield return null;
            yield return null;
            GameObject go = Instantiate(PreTamaObj);
            go.transform.position = gameObject.transform.position;
            go.GetComponent<TekiTamaScript>().SetTama(Speed, this.transform.forward, Damage, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL,0);
        }
        else if (BallKind == EN_TEKI_BALL_KIND.FIX) {
            GameObject go = Instantiate(PreTamaObj);
            go.transform.position = gameObject.transform.position;
            // FIX balls get zero speed and direction and are passed on as NORMAL, so they stay
            // where they spawn.
            go.GetComponent<TekiTamaScript>().SetTama(0, Vector3.zero, Damage, BManagerSc.gameObject, EN_TEKI_BALL_KIND.NORMAL, 0);
        }
        else
        {
            GameObject go = Instantiate(PreTamaObj);
            go.transform.position = gameObject.transform.position;
            // Other kinds carry their own kind and BallWait through to the ball.
            go.GetComponent<TekiTamaScript>().SetTama(Speed, this.transform.forward, Damage, BManagerSc.gameObject, BallKind, BallWait);
        }
        // The marker outlives the spawned ball by one frame before it is destroyed.
        yield return null;
        Destroy(gameObject);
    }

    /// <summary>
    /// 予告爆弾情報セット
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="damage"></param>
    public void SetYokokuAtk(Vector3 pos,double damage, EN_TEKI_BALL_KIND bk ,float speed,float wait_time,float ball_wait = 0)
    {
        Damage = damage;
        pos.y = 0;    //y座標は0で固定
        gameObject.transform.position = pos;
        BallKind = bk;
        TamaCreateWaitTime = wait_time;
        Speed = speed;
        BallWait = ball_wait;
    }
}
