/*
 * A dialog whose texts are set from outside. Its buttons are wired to Button0 through Button3, and
 * each one reports its index to the single registered callback and then destroys the popup. Only
 * the first press counts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupScript : MonoBehaviour
{
	public TMPro.TextMeshProUGUI		TitleLabel;
	public TMPro.TextMeshProUGUI		SetumeiLabel;
	public TMPro.TextMeshProUGUI		Button1Label;
	public TMPro.TextMeshProUGUI		Button2Label;
	public TMPro.TextMeshProUGUI		Button3Label;

	/// <summary>
	/// May stay null; a press then just closes the popup.
	/// </summary>
	private Action<int>					ParentCallBack;
	/// <summary>
	/// Set by the first press. Destroy only takes effect at the end of the frame, so without this
	/// flag a second press in that frame would call back twice.
	/// </summary>
	private bool						ButtonTouchFlg;


	//------------------------------------------
	void Start()
	{
		ButtonTouchFlg = false;
	}

	//------------------------------------------
	/// <summary>
	/// ダイアログタイトルを設定する
	/// </summary>
	public void SetTitle( string title )
	{
		TitleLabel.text = title;
	}

	//------------------------------------------
	/// <summary>
	/// 説明文を設定
	/// </summary>
	public void SetSetumei( string setumei, float fsize=34.0f )
	{
		SetumeiLabel.text = setumei;
		// Defaults to 34, the same size that SetDialog uses.
		SetumeiLabel.fontSize = fsize;
	}

	//------------------------------------------
	/// <summary>
	/// ダイアログのデータを設定
	/// </summary>
	public void SetDialog( string title, string setumei, string b1, string b2, string b3, float fsize=34.0f )
	{
		TitleLabel.text = title;
		SetumeiLabel.text = setumei;
		// Missing labels are skipped, so dialogs with fewer buttons can use the same call.
		if( Button1Label != null ) Button1Label.text = b1;
		if( Button2Label != null ) Button2Label.text = b2;
		if( Button3Label != null ) Button3Label.text = b3;
		SetumeiLabel.fontSize = fsize;
	}

	//------------------------------------------
	/// <summary>
	/// ダイアログの親へのコールバック設定
	/// </summary>
	public void SetButtonCallBack( Action<int> callBack )
	{
		ParentCallBack = callBack;
	}


	//------------------------------------------
	/// <summary>
	/// 選択肢ボタンが押された
	///
	/// num [I]	選択された数値(0〜3)
	/// </summary>
	public void Button0()
	{
		if( ButtonTouchFlg ){	//ボタン二重押し防止策
			return;
		}
		ButtonTouchFlg = true;

		if( ParentCallBack != null ){
			// The callback runs before Destroy, while the popup still exists.
			ParentCallBack( 0 );
		}
		Destroy( this.gameObject );
	}

	//------------------------------------------
	/// <summary>
	/// 選択肢ボタンが押された
	///
	/// num [I]	選択された数値(0〜3)
	/// </summary>
	public void Button1()
	{
		if( ButtonTouchFlg ){	//ボタン二重押し防止策
			return;
		}
		ButtonTouchFlg = true;

		if( ParentCallBack != null ){
			ParentCallBack( 1 );
		}
		Destroy( this.gameObject );
	}

	//------------------------------------------
	/// <summary>
	/// 選択肢ボタンが押された
	///
	/// num [I]	選択された数値(0〜3)
	/// </summary>
	public void Button2()
	{
		if( ButtonTouchFlg ){	//ボタン二重押し防止策
			return;
		}
		ButtonTouchFlg = true;

		if( ParentCallBack != null ){
			ParentCallBack( 2 );
		}
		Destroy( this.gameObject );
	}

	//------------------------------------------
	/// <summary>
	/// 選択肢ボタンが押された
	///
	/// num [I]	選択された数値(0〜3)
	/// </summary>
	public void Button3()
	{
		if( ButtonTouchFlg ){	//ボタン二重押し防止策
			return;
		}
		ButtonTouchFlg = true;

		if( ParentCallBack != null ){
			ParentCallBack( 3 );
		}
		Destroy( this.gameObject );
	}
}
