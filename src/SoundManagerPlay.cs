/*
 * Plays one chosen system sound effect when the object starts, waiting StartTime seconds first if
 * that is nonzero. SoundOnFlg is checked both before and after the wait; SoundPlay plays the sound
 * on demand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManagerPlay : MonoBehaviour
{
	public	float StartTime=0;
	public EN_SE_SYSTEM SeKind;
	public bool SoundOnFlg = true;

    // Use this for initialization
    void Start()
    {
		if (SoundOnFlg)
		{
			StartCoroutine (PlaySound ());
		}
	}

	IEnumerator PlaySound()
	{
		if (StartTime != 0)
		{
			//デリービートするまでまつ
			yield return new WaitForSeconds(StartTime);
		}

		if(SoundOnFlg==true)SoundManager.Instance.PlaySE(SeKind, false);
	}

	public void SoundPlay()
	{
		SoundManager.Instance.PlaySE(SeKind, false);
	}

}
