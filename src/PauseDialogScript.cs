/*
 * Closes the pause dialog on tap: plays a confirm sound, calls the battle manager's Pause with
 * true, then destroys the dialog object.
 */
using UnityEngine;
using DG.Tweening; //DOTween

public class PauseDialogScript : MonoBehaviour
{
    private BattleManagerScript BManagerSc;
    // Start is called before the first frame update
    void Start()
    {
        BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
    }

    public void TapEvent()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        BManagerSc.Pause(true);
        Destroy(gameObject);
    }
}
