/*
 * Moves the camera toward a followed transform while the battle is neither stopped nor over,
 * keeping the camera-to-target offset captured at Start. The followed point is first clamped to
 * the stage's clip rectangle from SetHaniRect, so the camera halts at the stage edges while the
 * target keeps moving.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float smoothing = 5f;      //カメラの移動スムーズさ
    public Transform target;          //注目するゲームオブジェクト
    Vector3 offset;                   //target位置座標に足すオフセット値

    public BattleManagerScript BMSc;

    private float HTop;    //移動範囲 奥　手前
    private float HBottom;
    private float HLeft;　 //横
    private float HRight;

    //初期化処理
    void Start()
    {
        // Captured once, so the camera keeps the angle and distance it had in the scene at
        // startup.
        offset = transform.position - target.position;   //移動前の自身の位置から注目するゲームオブジェクトの位置を引いてオフセット値を算出する。
    }

    public void SetHaniRect()
    {
        // Until this runs all four bounds are zero, which pins the clamped point to the origin.
        HTop = BMSc.NowStageSc.ClipUp;
        HBottom = BMSc.NowStageSc.ClipBottom;
        HLeft = BMSc.NowStageSc.ClipLeft;
        HRight = BMSc.NowStageSc.ClipRight;
    }

    void FixedUpdate()
    {
        if((BMSc.BattleSt != EN_BATTLE_ST.STOP) && (BMSc.BattleSt != EN_BATTLE_ST.GAMEOVER))
        {
            //カメラの移動範囲制限　Z=x X=y
            Vector3 PlayerPos = target.transform.position;
            if (PlayerPos.x < HLeft)
            {
                PlayerPos.x = HLeft;
            }
            else if (PlayerPos.x > HRight)
            {
                PlayerPos.x = HRight;
            }

            if (PlayerPos.z < HBottom)
            {
                PlayerPos.z = HBottom;
            }
            else if (PlayerPos.z > HTop)
            {
                PlayerPos.z = HTop;
            }

            Vector3 targetCamPos = PlayerPos + offset;    //追跡するゲームオブジェクトの位置にオフセット値を足して自身の目標位置を決める。
            //徐々にカメラを動かして行く
            transform.position = Vector3.Lerp(transform.position, targetCamPos, smoothing * Time.deltaTime);    //自身の位置、目標位置、いい感じに移動する割合
        }
    }
}
