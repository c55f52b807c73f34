/*
 * Fades a CanvasGroup with DOTween over 0.5 seconds, to alpha 0 in FadeOut or from 0 up to 1 in
 * FadeBlack, then calls the given callback with the target alpha, 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeCanvasScript : MonoBehaviour
{
    System.Action<int> ParentCallBack;
    private CanvasGroup CanvasGp;
    void Awake()
    {
        CanvasGp = GetComponent<CanvasGroup>();

    }

    public void FadeOut(System.Action<int> callBack = null)
    {
        // The callback lives in a shared field, so a later call replaces the callback an
        // unfinished earlier tween will invoke.
        this.ParentCallBack = callBack;
        
        CanvasGp.DOFade(0, 0.5f).OnComplete(() =>
        {
            if (ParentCallBack != null) { ParentCallBack(0); }
        });
    }
    public void FadeBlack(System.Action<int> callBack = null)
    {
        CanvasGp.alpha = 0f;
        this.ParentCallBack = callBack;

        CanvasGp.DOFade(1, 0.5f).OnComplete(() =>
        {
            if (ParentCallBack != null) { ParentCallBack(1); }
        });
    }
}
