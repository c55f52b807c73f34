/*
 * Moves a player bullet straight along a set direction until it hits an enemy, a ball or the
 * ground, or its lifetime runs out. SetTama must be called right after Instantiate; before it
 * MoveFlg is false and the zero lifetime would expire the bullet on its first Update. HitFlg is
 * the shared latch: once set, neither the lifetime nor any trigger is handled again.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerTamaScript : MonoBehaviour
{
    private Vector3 Speed_vec;
    private float Speed;     //移動速度
    private bool MoveFlg;     //玉移動してるか
    private bool HitFlg;     //ぶつかったかどうか
    private float LifeTimeCt;     //たま生存時間
    private double AddPower; //弾プレイヤーぶつかったら足す力

    public GameObject PreHitParticle;
    public GameObject MyParticleObj;
    public GameObject ShadowObj;

    public void SetTama(float sp, Vector3 sp_vec, float life_time ,double power)
    {
        Speed_vec = sp_vec;
        Speed = sp;
        AddPower = power;
        LifeTimeCt = life_time;

        MoveFlg = true;
        HitFlg = false;
    }

    private void Update()
    {
        //飛びすぎた時用
        if (!HitFlg)
        {
            LifeTimeCt -= Time.deltaTime;
            if (LifeTimeCt <= 0)
            {
                ShadowObj.SetActive(false);

                // The collider goes off at once so the shrinking bullet cannot hit anything during
                // the 0.2 s tween before it is destroyed.
                gameObject.GetComponent<BoxCollider>().enabled = false;
                MyParticleObj.transform.DOScale(0.0f, 0.2f).OnComplete(()=> {
                    Destroy(gameObject);
                });
                MoveFlg = false;
                HitFlg = true;
            }
        }
    }
    
    void FixedUpdate()
    {
        if (MoveFlg)
        {
            // Moved by position, not physics; speed 12 with a 0.02 s step travels 0.24 per step,
            // so a 0.6 s lifetime gives about 7.2 units of range.
            transform.position += Speed_vec * Speed * Time.deltaTime;       //たまは動く
        }

    }
    /// <summary>
    /// コライダ衝突時に呼び出されるメソッド
    /// </summary>
    /// <param name="other">衝突したコライダー</param>
    public void OnTriggerEnter(Collider other)
    {
        // Colliders with any other tag are passed through without effect.
        if (HitFlg) return;

        if (other.gameObject.CompareTag("TekiTag"))
        {
            TekiScript aTekiScript = other.GetComponent<TekiScript>();
            if (aTekiScript != null)
            {
                aTekiScript.DamageAction();

                HitObj();
            }
        }
        else if (other.gameObject.CompareTag("TamaTag"))
        {
            Rigidbody HitRigidbody = other.GetComponent<Rigidbody>();
            if (HitRigidbody != null)
            {
                TamaScript aTamaScript = other.GetComponent<TamaScript>();
                if (aTamaScript != null)
                {
                    // The push is ShootPower scaled by the ball's own multiplier, along the
                    // bullet's forward axis.
                    HitRigidbody.AddForce(transform.forward * (float)AddPower * aTamaScript.AddPowerBai);    //たま玉に力を加える
                    aTamaScript.AddPower();

                    HitObj();
                }
            }
        }
        else if (other.gameObject.CompareTag("GroundTag"))
        {
            HitObj();
        }
    }

    /// <summary>
    ///  いろいろぶつかった時の処理
    /// </summary>
    private void HitObj()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_ATK_HIT, false);
        Instantiate(PreHitParticle, gameObject.transform.position, Quaternion.identity);
        MyParticleObj.SetActive(false);
        MoveFlg = false;
        HitFlg = true;
        ShadowObj.SetActive(false);

        // Destruction waits 0.1 s, and HitFlg keeps triggers in that window from counting twice.
        Destroy(gameObject, 0.1f);
    }
}
