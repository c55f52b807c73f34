/*
 * Runs a warned area attack: SetYokokuAtk places it on the ground and sets each timeline mark
 * relative to atk_wait, and Update steps Status through particle start, attack, hit end and
 * removal as CountTime passes each mark. At the attack mark the warning object hides, the
 * colliders are enabled and an optional SoundManagerPlay sounds; at the hit-end mark the colliders
 * are disabled. The first player trigger deals the damage once, passing a point 1 unit toward -z
 * from the player. If the battle leaves the BATTLE and STOP states, the attack is removed at once.
 */
using UnityEngine;

public class TekiYokokuAtkScript : MonoBehaviour
{
    private float PSTime;
    private float AtariETime;
    private float DesTime;
    public GameObject YokokuObj;
    public GameObject ParticleObj;
    private bool HitFlg;
    private Collider[] SpCol;
    private double Damage;
    private float CountTime;
    private int Status;
    private BattleManagerScript BManagerSc;

    //予告攻撃の表示から発生までの待機時間
    public float ParticleStartTime = -0.2f;
    /// <summary>
    /// Holds 1 until SetYokokuAtk replaces it with atk_wait.
    /// </summary>
    private float AtkWaitTime = 1f;
    public float AtariEndTime = 0.6f;
    public float DestroyTime = 1f;
    // Start is called before the first frame update
    void Start()
    {
       // Every collider on this object is switched on and off together by SetCollidersEnable.
       SpCol = this.gameObject.GetComponents<Collider>();
       BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
       HitFlg = false;
        CountTime = 0f;
        Status = 0;
    }

    // Update is called once per frame
    void Update()
    {
        CountTime += Time.deltaTime;
        if(BManagerSc.BattleSt != EN_BATTLE_ST.BATTLE && BManagerSc.BattleSt != EN_BATTLE_ST.STOP)
        {
            YokokuObj.SetActive(false);
            SetCollidersEnable(false);
            Status = 4;
            Destroy(this.gameObject);
            return;
        }
        if(BManagerSc.BattleSt == EN_BATTLE_ST.STAGE_CHANGE || BManagerSc.BattleSt == EN_BATTLE_ST.AREA_CLEAR)
        {
            Destroy(this.gameObject);
        }
        // With atk_wait 1 and the default fields, particles start at 0.8 seconds, the hit window
        // runs from 1.0 to 1.6 seconds and the object is destroyed at 2.0 seconds.
        if(Status == 0)
        {
            // A negative ParticleStartTime makes the particles lead the attack; with atk_wait 0.1,
            // PSTime is -0.1 and they start on the first frame.
            if (CountTime >= PSTime)
            {
                if(ParticleObj != null) { ParticleObj.SetActive(true); }
                Status = 1;
            }
        }
        else if(Status == 1)
        {
            if (CountTime >= AtkWaitTime)
            {
                YokokuObj.SetActive(false);
                SetCollidersEnable(true);
                SoundManagerPlay smp = this.GetComponent<SoundManagerPlay>();
                if (smp != null) { smp.SoundPlay(); }
                
                Status = 2;
            }
        }
        else if(Status == 2)
        {
            if(CountTime >= AtariETime)
            {
                SetCollidersEnable(false);
                Status = 3;
            }
        }
        else if(Status == 3)
        {
            if (CountTime >= DesTime)
            {
                SetCollidersEnable(false);
                Status = 4;
                Destroy(this.gameObject);
            }
        }
    }
    private void SetCollidersEnable(bool tb)
    {
        if(SpCol != null)
        {
            for (int i = 0; i < SpCol.Length; i++)
            {
                SpCol[i].enabled = tb;
            }
        }
    }

    //初期化
    public void SetYokokuAtk(Vector3 pos, double damage, float atk_wait)
    {
        Damage = damage;
        HitFlg = false;
        // Forcing y to 0 puts the attack on the ground plane whatever height pos had.
        pos.y = 0;
        this.gameObject.transform.position = pos;
        AtkWaitTime = atk_wait;
        // Each mark is an offset from the attack time, so changing atk_wait shifts the whole
        // timeline together.
        PSTime = atk_wait + ParticleStartTime;
        AtariETime = atk_wait + AtariEndTime;
        DesTime = atk_wait + DestroyTime;
    }

    //当たり判定
    public void OnTriggerEnter(Collider other)
    {
        // Limits each attack to one hit on the player, even if the trigger is re-entered during
        // the hit window.
        if (HitFlg) { return; }
        if (other.gameObject.CompareTag("Player"))
        {
            PlayerScript ps = other.GetComponent<PlayerScript>();
            if (ps != null)
            {
                Vector3 v = other.gameObject.transform.position;
                v.z = v.z - 1.0f;
                ps.HpChange(-Damage, true, v);
                HitFlg = true;
            }
        }
    }
}
