/*
 * Latches once a Player-tagged collider enters the trigger: the sphere collider is disabled and
 * HaniOnFlg stays true, so later entries are ignored.
 */
using UnityEngine;

/// <summary>
/// PlayerCheckColliderScript クラス
/// </summary>
public class PlayerCheckColliderScript : MonoBehaviour
{
    //プレイヤーが入ったかどうかを見るフラグ
    [HideInInspector] public bool HaniOnFlg;

    void Start()
    {
        HaniOnFlg = false;
    }

    /// <summary>
    /// コライダ衝突時に呼び出されるメソッド
    /// </summary>
    /// <param name="other">衝突したコライダー</param>
    public void OnTriggerEnter(Collider other)
    {
        if (HaniOnFlg) return;

        if (other.gameObject.CompareTag("Player"))
        {
            GetComponent<SphereCollider>().enabled = false;
            HaniOnFlg = true;
        }
    }
}
