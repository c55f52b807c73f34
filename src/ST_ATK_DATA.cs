using UnityEngine;

[System.Serializable]
public struct ST_ATK_DATA
{
  public EN_TEKI_ATK_KIND AtkKind;
  public float AnimeWaitTime;//アニメーションが遅れて発動する場合
  public float MoveWaitTime;//アニメーション終了後、動けるようになるまで
  public float AtkHatudouTime;//アニメーション開始から発動までの時間
  /// <summary>
  /// Fields are public and serializable so each attack can be set in the Inspector.
  /// </summary>
  public bool HaninaiFlg; //発動した時点で範囲外だと、発動したか
  public float TamaSpeed;
  public float YokokuKaraHatudouTime;//最初の予告からどのくらいで射撃するか
  public float AtkNum1;
  public float AtkNum2;
  public float AtkNum3;
  public GameObject AtkObj;


  /// <summary>
  /// Parameters map in order: a, b, c to the three wait times, d to TamaSpeed, y to
  /// YokokuKaraHatudouTime, e, f, g to AtkNum1 to AtkNum3.
  /// </summary>
  public ST_ATK_DATA(EN_TEKI_ATK_KIND kind,
                     float a,
                     float b,
                     float c,
                     bool flg,
                     float d,
                     float y,
                     float e,
                     float f,
                     float g,
                     GameObject go) {
    this.AtkKind = kind;
    this.AnimeWaitTime = a;
    this.MoveWaitTime = b;
    this.AtkHatudouTime = c;
    this.HaninaiFlg = flg;
    this.TamaSpeed = d;
    this.YokokuKaraHatudouTime = y;
    this.AtkNum1 = e;
    this.AtkNum2 = f;
    this.AtkNum3 = g;
    this.AtkObj = go;
  }


}
