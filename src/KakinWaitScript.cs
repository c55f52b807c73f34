/*
 * Cycles a "通信中です" label through zero to three trailing dots, one step every 0.5 seconds, so a
 * full loop takes 2 seconds.
 */
using UnityEngine;

public class KakinWaitScript: MonoBehaviour {

	public TMPro.TextMeshProUGUI WaitLabel;//ラベル

	int Kind;//種類
	float ChTimeCt;//継続時間(0.5秒)

	// Use this for initialization
	void Start () {

		ChTimeCt = 0.5f;

		Kind = 0;

		WaitLabel.text = "通信中です";//ラベル

	}

	// Update is called once per frame
	void Update () {

		ChTimeCt -= Time.deltaTime;//Unity用時間経過

		if( ChTimeCt <= 0 ){

			if( Kind == 0 ){
				WaitLabel.text = "通信中です・";//ラベル
				Kind = 1;
			}else if( Kind == 1 ){
				WaitLabel.text = "通信中です・・";//ラベル
				Kind = 2;
			}else if( Kind == 2 ){
				WaitLabel.text = "通信中です・・・";//ラベル
				Kind = 3;
			}else if( Kind == 3 ){
				WaitLabel.text = "通信中です";//ラベル
				Kind = 0;
			}

			// The timer is reset to 0.5 instead of having 0.5 added, so any overshoot from a slow
			// frame is dropped.
			ChTimeCt = 0.5f;
		}

	}
}
