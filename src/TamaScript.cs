/*
 * Controls one ball. It clamps the ball's speed, marks it as attacking while it moves fast, and
 * turns on a NavMeshObstacle once it rests so walkers path around it. Update waits for
 * BattleOKFlg, copies the stage's Hani bounds, then each frame puts a ball that left them back 2
 * units inside. AddPower runs on each hit: it arms the attack and, for breakable balls, tints the
 * ball and at zero starts BreakWait. BreakWait waits 0.5 s and until the ball is below StopSpeed,
 * then spawns particles, leaves the stage's ball list and is destroyed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class TamaScript : MonoBehaviour {
	private int BKCount;
	public int BreakCt = -1;
	public float Fsize = -1;
	//玉を壊すのに使うパーティクル
	public GameObject BreakParticle;

	public double AtkBai = 1;

	private Renderer MyRenderer;
	private Rigidbody MyRBody;
	//値段でパワーを変える時は、ここをかける
	public float AddPowerBai = 1f;
	//攻撃判定のあるすっこ
	[HideInInspector] public float AtkSpeed = 10f;
	//攻撃判定のあるAtkincrementフレーム遅れて攻撃判定オフ
	[HideInInspector] public bool AtkFlg;

	private int AtkOFFCt;

	private BattleManagerScript BManagerSc;
	//球の高さ
	public float PositionY = 0.45f;

	//移動範囲。直線が移動範囲
	private float HTop;
	private float HBottom;
	private float HLeft;
	private float HRight;

	//この速度未満になったら、破壊する
	private float StopSpeed = 5.0f;

	//ステージが出現するまでに入ったらとめとくよー
	private bool JyunbiOKFlg;
	//速度制限のため最速
	private float MaxSpeed;

	//歩ける用のナビ
	private NavMeshObstacle NavA;

	// Use this for initialization
	void Start () {
		AtkFlg = false;
		AtkOFFCt = 0;
		JyunbiOKFlg = false;
		MyRenderer = GetComponent<Renderer>();
		MyRBody = GetComponent<Rigidbody>();
		NavA = GetComponent<NavMeshObstacle>();
		NavA.enabled = false;
		if (Fsize > 0) {
			transform.DOScale(new Vector3(Fsize, 1.0f, Fsize), 0.3f);
		}

		BKCount = BreakCt;

		BManagerSc = GameObject.Find("BattleManager").GetComponent<BattleManagerScript>();
		MaxSpeed = 100f;
		Vector3 p_pos = gameObject.transform.position;
		p_pos.y = PositionY;
		gameObject.transform.position = p_pos;
	}

	// Update is called once per frame
	void Update () {
		if (JyunbiOKFlg) {
			HaniCheck();
		} else {
			if (BManagerSc.BattleOKFlg) {
				SetHani();
				JyunbiOKFlg = true;
			}
		}
	}

	private void FixedUpdate () {


		//速度制限
		if (MaxSpeed > 0) {
			if (MyRBody.velocity.magnitude > MaxSpeed) {
				MyRBody.velocity = Vector3.ClampMagnitude(MyRBody.velocity, MaxSpeed);
			}
		}

		//攻撃判定フラグ
		//速度がAtkspeed未満なら、破壊を始める
		//速度がAtkspeed以上なら、攻撃判定をつける
		//破壊始める
		if (AtkFlg) {
			// The attack ends only after 3 physics steps in a row below AtkSpeed; any fast step
			// resets the count to 3.
			if (MyRBody.velocity.magnitude < AtkSpeed) {
				AtkOFFCt--;
				if (AtkOFFCt <= 0) {
					AtkFlg = false;
				}
			} else {
				AtkOFFCt = 3;
			}
		} else {
			//押し出す時に位置固定してしまってる時がある
			if (MyRBody.velocity.magnitude >= AtkSpeed) {
				AtkFlg = true;
				AtkOFFCt = 3;
			}
		}

		// Turns on below 0.01 and off above 0.05, so the obstacle does not flicker near one
		// threshold.
		if (!NavA.enabled) {
			if (MyRBody.velocity.magnitude < 0.01f && !AtkFlg) {
				NavA.enabled = true;
			}
		} else {
			if (MyRBody.velocity.magnitude > 0.05f) {
				NavA.enabled = false;
			}
		}
	}

	private void SetHani () {
		HTop = BManagerSc.NowStageSc.HaniUp;
		HBottom = BManagerSc.NowStageSc.HaniBottom;

		HLeft = BManagerSc.NowStageSc.HaniLeft;
		HRight = BManagerSc.NowStageSc.HaniRight;
	}

	//移動範囲内に入っているかチェック。範囲外なら位置を直す
	private void HaniCheck () {
		bool HaniOutFlg = false;
		Vector3 tmpPos = transform.position;
		// The else-if fixes one axis per frame, so a ball outside a corner is corrected over two
		// frames.
		if (tmpPos.z > HTop) {
			tmpPos.z = HTop - 2;
			HaniOutFlg = true;
		} else if (transform.position.z < HBottom) {
			tmpPos.z = HBottom + 2;
			HaniOutFlg = true;
		} else if (transform.position.x > HRight) {
			tmpPos.x = HRight - 2f;
			HaniOutFlg = true;
		} else if (transform.position.x < HLeft) {
			tmpPos.x = HLeft + 2f;
			HaniOutFlg = true;
		}

		if (HaniOutFlg) {
			Debug.LogError("球が範囲外に落ちたよ");
			transform.position = tmpPos;
		}
	}

	//球にパワーを与える
	public void AddPower () {
		AtkFlg = true;
		AtkOFFCt = 3;
		// BreakCt -1 means unbreakable. Example: BreakCt 4, first hit gives BKCount 3 and colour
		// (1, 0.75, 0.75).
		if (BreakCt != -1) {
			BKCount--;
			float BreakHosei = (float)BKCount / BreakCt;
			MyRenderer.material.color = new Color(1, BreakHosei, BreakHosei);
		}

		//壊れたらDestroy!
		if (BKCount == 0) {
			StartCoroutine(BreakWait());
		}

		//チュートリアル中に
		if (BManagerSc.TutoTamaTapFlg) {
			BManagerSc.TutoTamaTapOn();
		}
	}

	//球を壊す
	private IEnumerator BreakWait () {
		//壊すまで少し時間が開く
		yield return new WaitForSeconds(0.5f);
		//止まるまで待ってから壊す
		for (; ; ) {
			//止まるまで待つ
			if (MyRBody.velocity.magnitude < StopSpeed) {
				break;
			}
			yield return null;
		}
		Instantiate(BreakParticle, transform.position, Quaternion.identity);
		BManagerSc.NowStageSc.DeleteTama(gameObject);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_TAMA_BREAK);
		Destroy(gameObject, 0.05f);
	}

	private void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.tag == "TamaTag" || collision.gameObject.tag == "GroundTag" || collision.gameObject.tag == "TekiPopTag") {
			if (AtkFlg) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_TAMA_KABE);
			}
		}
	}
}
