/*
 * Runs the tutorial video dialog: it sets the title, greys out or enables its single button, and
 * passes a press to the owner's callback with the value 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TutoVideoPopScript : MonoBehaviour
{

    public Image ButtonImage;
    public TMPro.TextMeshProUGUI TitleLabel;

    private Action<int> ParentCallBack;
    /// <summary>
    /// Set by the first accepted press, so further presses are ignored until ButtonOK clears it.
    /// </summary>
    private bool ButtonTouchFlg;
    private bool ButtonOKFlg;

    // Use this for initialization
    // Awake で初期化: 生成と同じフレームに呼ばれた ButtonOK を後から消さない
    void Awake ()
    {
        ButtonTouchFlg = false;
        ButtonOKFlg = false;
        
    }

    public void SetTitle(string title)
    {
        TitleLabel.text = title;
    }

    public void SetButtonCallBack(Action<int> callBack)
    {
        ParentCallBack = callBack;
    }

    public void ButtonOK()
    {
        ButtonOKFlg = true;
        ButtonImage.color = Color.white;
        ButtonTouchFlg = false;
    }

    public void ButtonOff()
    {
        ButtonOKFlg = false;
        ButtonImage.color = new Color(0.325f, 0.325f, 0.325f);
    }
    
    public void Button0()
    {
        if (ButtonOKFlg == false) { return; }
        if (ButtonTouchFlg == true) { return; }
        ButtonTouchFlg = true;

        if (ParentCallBack != null)
        {
            ParentCallBack(0);
        }
    }	
}
