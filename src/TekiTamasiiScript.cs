/*
 * Scatters an enemy's dropped orbs and then draws them into the player. DieEnshutuStart tweens
 * each orb to a random point around this object, and the end of orb 0's tween flags every orb to
 * return. Update moves each flagged orb toward the player at a speed that grows over time, and
 * retires it once it is within 1 unit or its distance starts to grow. When no orb is still
 * returning, a pickup sound plays and the object is destroyed. Start sizes the per-orb arrays from
 * Particle_Objs and finds the object named PlayerObj.
 */
using UnityEngine;
using DG.Tweening;

//敵のドロップする球

public class TekiTamasiiScript : MonoBehaviour
{
    public GameObject[] Particle_Objs;
    private PlayerScript PlayerSc;
    private ST_PA_PBACK[] StPaBack;
    private float[] Kyori;
    private int PaCount;
    // Start is called before the first frame update
    void Start()
    {
        PlayerSc = GameObject.Find("PlayerObj").GetComponent<PlayerScript>();
        PaCount = Particle_Objs.Length;
        StPaBack = new ST_PA_PBACK[PaCount];
        Kyori = new float[PaCount];
        for (int i = 0; i < PaCount; i++)
        {
            StPaBack[i].pa_ct = 0f;
            StPaBack[i].pa_back_flg = false;
            // 99 is the first distance ceiling, so an orb more than 99 units from the player is
            // retired on its first returning frame.
            Kyori[i] = 99f;
        }
    }
    //初期化
    public void DieEnshutuStart()
    {
        float rnd = 0;
        for(int i = 0; i < Particle_Objs.Length; i++)
        {
            Vector3 endpos = this.transform.position;
            rnd = UnityEngine.Random.Range(1f, 3f);
            // Orb 0 lands 1 to 3 units toward -x and orb 1 1 to 3 units toward -z; all other
            // offsets are positive, e.g. rnd 2 puts orb 0 at x - 2.
            if (i == 0) { rnd = -rnd; }
            endpos.x += rnd;
            rnd = UnityEngine.Random.Range(1f, 3f);
            if (i == 1) { rnd = -rnd; }
            endpos.z += rnd;
            rnd = UnityEngine.Random.Range(2f, 5f);
            // Height is an absolute y of 2 to 5, not an offset from this object.
            endpos.y = rnd;
            Particle_Objs[i].SetActive(true);

            if (i == 0)
            {
                // All tweens last 0.7 seconds, so orb 0's completion starts the return of every
                // orb at about the moment they all land.
                Particle_Objs[i].transform.DOMove(endpos, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    for (int j = 0; j < Particle_Objs.Length; j++)
                    {
                        StPaBack[j].pa_back_flg = true;
                    }
                });
            }
            else
            {
                Particle_Objs[i].transform.DOMove(endpos, 0.7f).SetEase(Ease.OutBack);
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 ps = PlayerSc.gameObject.transform.position;
        for (int i = 0; i < PaCount; i++)
        {
            if (StPaBack[i].pa_back_flg)
            {
                float len = Vector3.Distance(ps, Particle_Objs[i].transform.position);
                // A distance larger than last frame's means the orb has passed the player, which
                // can happen since at 35 units per second and 0.04 seconds a frame it moves 1.4
                // units, more than the 1 unit catch range.
                if (len <= 1.0f || len > Kyori[i])
                {
                    StPaBack[i].pa_back_flg = false;
                    Particle_Objs[i].SetActive(false);
                    bool flg = true;
                    // The object is only removed once no orb is still flagged as returning.
                    for (int j=0; j < PaCount; j++)
                    {
                        if (StPaBack[j].pa_back_flg) { 
                            flg = false;
                            break;
                        }
                    }
                    if (flg)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_TAMASII_GET, false);
                        Destroy(this.gameObject, 0.1f);
                    }
                }
                else
                {
                    //回収
                    Kyori[i] = len;
                    Particle_Objs[i].transform.LookAt(ps);
                    // Speed starts at 35 units per second and gains 20 for each second of return,
                    // so after 0.5 seconds it is 45.
                    Particle_Objs[i].transform.position += Particle_Objs[i].transform.forward * Time.deltaTime * (35.0f + StPaBack[i].pa_ct * 20f);
                    StPaBack[i].pa_ct += Time.deltaTime;
                }

            }
        }
    }
}
