/*
 * Holds the timing and tuning values for one enemy attack in a serializable struct, so Unity can
 * show and save them in the Inspector. The constructor copies each argument into the field of the
 * same position.
 */
using UnityEngine;

[System.Serializable]
public struct ST_ATK_DATA
{
  public EN_TEKI_ATK_KIND AtkKind;
  public float AnimeWaitTime;//アニメーションが遅れて発動する場合
  public float MoveWaitTime;//アニメーション終了後、動けるようになるまで
  public float AtkHatudouTime;//アニメーション開始から発動までの時間
  public bool HaninaiFlg; //発動した時点で範囲外だと、発動したか
  public float TamaSpeed;
  public float YokokuKaraHatudouTime;//最初の予告からどのくらいで射撃するか
  /// <summary>
  /// Three numeric slots whose meaning is not fixed here; what each one does is up to the code that
  /// reads the struct.
  /// </summary>
  public float AtkNum1;
  public float AtkNum2;
  public float AtkNum3;
  public GameObject AtkObj;


  /// <summary>
  /// The flg argument is stored in HaninaiFlg, and go is stored in AtkObj.
  /// </summary>
  public ST_ATK_DATA(EN_TEKI_ATK_KIND kind,
                     float animeWaitTime,
                     float moveWaitTime,
                     float atkHatudouTime,
                     bool flg,
                     float tamaSpeed,
                     float yokokuKaraHatudouTime,
                     float atkNum1,
                     float atkNum2,
                     float atkNum3,
                     GameObject go) {
    this.AtkKind = kind;
    this.AnimeWaitTime = animeWaitTime;
    this.MoveWaitTime = moveWaitTime;
    this.AtkHatudouTime = atkHatudouTime;
    this.HaninaiFlg = flg;
    this.TamaSpeed = tamaSpeed;
    this.YokokuKaraHatudouTime = yokokuKaraHatudouTime;
    this.AtkNum1 = atkNum1;
    this.AtkNum2 = atkNum2;
    this.AtkNum3 = atkNum3;
    this.AtkObj = go;
  }


}
