/*
 * Runs one battle scene. It loads the stage prefab chosen from saved progress, waits for any stage
 * story and for the stage to report ready, then moves a state machine held in BattleSt through the
 * start fade, wave banners, battle, clear or game over, and the scene change. Update advances the
 * countdown and triggers game over. Enemies, the stage and the animation end callbacks report back
 * through TekiDie, BossWaveHp0 and the *_AnimeCallBackPlayEnd methods, and these move BattleSt on.
 * A stage clear either swaps the stage prefab in place behind a black fade, or saves results and
 * loads ResultScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/* *********************************************** */
// 戦闘管理スクリプト【メイン 】
/* *********************************************** */
// 仕様：
//      各要素の配置、スコア、アイテムを統括する。
// 注意点：
//		なし
/* *********************************************** */
public class BattleManagerScript : MonoBehaviour {

	// 各変数
	[HideInInspector]public EN_BATTLE_ST		BattleSt;			// 現在の戦闘状態
	/// <summary>
	/// Seconds of battle elapsed. It advances only in BATTLE state outside stage 0, and only
	/// SetTimeView with its init flag set zeroes it.
	/// </summary>
	[HideInInspector]public float		BattleTime;					// 現在の戦闘経過時間
	/// <summary>
	/// Component of the instantiated stage prefab, replaced in ChangeStageCoroutine. Update's
	/// pre-battle branch runs only while this is non-null.
	/// </summary>
	[HideInInspector]public StageScript	NowStageSc;					// 現在のステージ

	// HP表示 ゲージ / テキスト
	[SerializeField]public Slider		MyHpSlider;					// 自機のHP値の表示
	public		 Slider		HpSlider;								// 表示センターのHPバー
	public		 Slider		ScoreSlider;							// 総合スコアのバー表示
	public		 GameObject	HpCoverObj;								// 画像で覆い隠す
	public		 GameObject	ScoreCoverObj;							// 画像で覆い隠す
	public		 Image		ScoreFrontImage;						// 敵殲滅数スライダーの表示用イメージ（色変更の為）
	public		 TextMeshProUGUI		WaveTekiNumText;			// HPの数値
	public		 TextMeshProUGUI		TimeText;					// 経過時間の数値
	public		 TextMeshProUGUI		TotalScoreText;				// 総合スコア数値
	public		 TextMeshProUGUI		StageText;					// ステージ表示
	public		 Image		WaveSliderTitleImage;					// 「敵全滅数」「水鉄砲」画像
	public		 Sprite[]	WaveSliderTitleSprite;					// 画像

	public		 TextMeshProUGUI		TimeSecText;				// 時間文字色取得用
	/// <summary>
	/// Countdown display phase: 0 is normal, 1 is red and enlarged at 30 seconds or less remaining,
	/// 2 shows the warning object below 10 seconds. It only steps forward until SetTimeView resets
	/// it.
	/// </summary>
	private		 int		TimeTextStatus;							// タイムテキストの表示状態

	// コントローラー
	public	 GameObject		JoyStickObj;							// ジョイスティックゲームオブジェクト
	public	 Joystick		JoyStickSc;								// ジョイスティッククラス

	// ダメージ表示
	public		Image		DamageImage;							// ダメージ画像
	/// <summary>
	/// Number of damage flashes still running, so overlapping hits keep the image on until the last
	/// one ends.
	/// </summary>
	private		int			DamageOnCt;								// ダメージ表示カウンタ　時間差でまたらないように1が戻る時にオフにする

	public		GameObject	PreAddTamaObj;							// 落ちてくる弾テキストを GameObject から取得

	// カメラ操作
	public CameraFollow CamFollowSc;
	// プレイヤー操作
	public PlayerScript PlayerSc;

	public FadeCanvasScript FadeSc;									// パネル

	/// <summary>
	/// False while the stage loads or its story shows. Update sets it true when it starts the
	/// stage, and ChangeStageCoroutine clears it so the start sequence runs again for the next
	/// stage.
	/// </summary>
	[HideInInspector]public bool	BattleOKFlg;					// ステージ開始ができたら立てる

	/// <summary>
	/// Each score and its Ch value start 100 apart (SetScore, InitStageScore) and receive the same
	/// increments in ChangeScore. The Ch value serves as the reference for the clamps in
	/// ChangeScore and SetResultStageData.
	/// </summary>
	private double	StageScore;										// 今のステージのスコア
	private double	ChStageScore;									// ステージスコアがこの値になったらアイテムドロップ可
	private double	TotalScore;										// 今のプレイのスコア
	private double	ChTotalScore;
	/// <summary>
	/// Whole second of BattleTime last seen; Update compares it with the truncated time to detect
	/// each new second.
	/// </summary>
	private int		CheckTekiInitTime;								// ノーマルの出現チェック時間記録

	/// <summary>
	/// Kills in the current stage, used for the every-fifth-kill drop and zeroed in
	/// ChangeStageCoroutine.
	/// </summary>
	private int		StageTekiDieCt;									// 落下用エネルギーアイテムの設定を５キルおきにしたい
	private	int		StageCt;										// チュートリアルチェック用
	/// <summary>
	/// Index into StageObjNames and shoukanjino within one lap. 0 and 1 are the tutorial stages, 2
	/// to 31 the regular ones, and the absolute stage number used for stories and results is
	/// StageNo + ShuukaiNum*30.
	/// </summary>
	[HideInInspector]public	int	StageNo;							// ステージNo
	/// <summary>
	/// Lap count, capped at 10 in StageClearStart, which is the last index of kanjino.
	/// </summary>
	[HideInInspector]public int	ShuukaiNum;							// 何周目かのチェック

	private AsyncOperation Async;									// 非同期読み込みシーン切り替え用
	public	ComboViewScript		ComboSc;							// コンボ表示のクラス

	public	GameObject	TimeWarrningObj;							// 制限時間 10 秒前に鳴らすSEと明滅表示

	/// <summary>
	/// Becomes true when no story is needed or when StartStoryEnd reports the story finished; the
	/// start sequence in Update waits for it.
	/// </summary>
	private bool	StoryOK;										// ステージストーリー再生後にtrue
	/// <summary>
	/// Makes the story check in Update run only once per stage start.
	/// </summary>
	private bool	StoryViewFlg;									// ストーリー用フラグ

	private PlayerDataManagerScript	PDataMSc;						// プレイヤーデータ把握クラス

	public	GameObject	PreStoryObj;								// ストーリー＿プレハブ
	public	GameObject	StoryCanvasObj;								// ストーリーを表示させるキャンパス
	private GameObject	TutoVideoObj;								// チュートリアル動画スタンバイ

	/// <summary>
	/// Seconds left before the player's HP bar hides itself; Update counts it down.
	/// </summary>
	private	float		MyHpDrawCt;									// 自機のHPを表示しているカウント

	public 	GameObject	MyHpObj;									// 自機のHPバー GameObject

	// ステージ分岐 用
	[HideInInspector]public int		WDieTekiCt;						// ウエーブで倒した敵数
	/// <summary>
	/// Enemies on the field. TekiDie decrements it and compares it with the stage minimum to
	/// request more spawns.
	/// </summary>
	[HideInInspector]public int		TekiShutugenCt;					// 現在の敵の出現数
	[HideInInspector]public int		CreateTekiCt;					// 現在の生成敵数
	/// <summary>
	/// Both multiplier tables are read with index combo count minus one, clamped to 0..29, in
	/// GetComboAtkBai and GetComboScoreBai.
	/// </summary>
	[HideInInspector]public float[]	ComboAtkBai;					// コンボの攻撃力倍率
	[HideInInspector]public float[]	ComboScoreBai;					// コンボのスコア倍率

	public 	GameObject	PreDemoClearObj;							// プレハブ
	public 	GameObject	WaveClearOyaObj;							// ウエーブ演出親オブジェクト
	public 	Script_SpriteStudio_Root	WaveClearSSRoot;			// ウエーブクリアアニメーションRoot
	public 	Script_SpriteStudio_Root	GameEndSSRoot;				// ゲーム終了アニメーションRoot
	public 	Script_SpriteStudio_Root	BossStartSSRoot;			// 幹部出現アニメーションRoot

	/// <summary>
	/// State saved by Pause and restored by UnPause.
	/// </summary>
	private EN_BATTLE_ST _statusBeforePause;						// ポーズ直前の状態

	public 	GameObject	PrePauseObj;								// ポーズのプレハブ

	private AdManager	AdMSc;										// 広告

	public 	GameObject[]	WaveIconObj;							// WAVE演出用　アイコン

	public	GameObject		StopButtonObj;							// ストップボタンのオブジェクト

	/// <summary>
	/// Set by BattleStart when the first wave of tutorial stage 0 starts without a video.
	/// </summary>
	[HideInInspector] public bool TutoTamaTapFlg;					// チュートリアルで「ルミは プロボロン をして たまを 撃つ」 が反応したか

	// 設定テキスト
	public string[]	ComboBaiText;									// コンボの倍率表示

	// バトル用
	public float GameOverTime = 180.0f;								// ゲームオーバー時間 : Inspector

	// ステージオブジェクト保持用
	private string[] StageObjNames = new string[] {
		"Stage0-1Obj",	// チュートリアルの初めの１ウエーブ
		"Stage0-2Obj",	// チュートリアルの２ウエーブ
		"Stage1Obj",
		"Stage2Obj",
		"Stage3Obj",
		"Stage4Obj",
		"Stage5Obj",
		"Stage6Obj",
		"Stage7Obj",
		"Stage8Obj",
		"Stage9Obj",
		"Stage10Obj",
		"Stage11Obj",
		"Stage12Obj",
		"Stage13Obj",
		"Stage14Obj",
		"Stage15Obj",
		"Stage16Obj",
		"Stage17Obj",
		"Stage18Obj",
		"Stage19Obj",
		"Stage20Obj",
		"Stage21Obj",
		"Stage22Obj",
		"Stage23Obj",
		"Stage24Obj",
		"Stage25Obj",
		"Stage26Obj",
		"Stage27Obj",
		"Stage28Obj",
		"Stage29Obj",
		"Stage30Obj",
	};

	// ステージ番号中身　2020.02.08 短縮バージョン（増えた分の周回番号と漢数字を取得して使用。なのでStageのシートはステージ番号で共有できる。）
	private string[] shoukanjino = new string[]
	{
		"序章",		// 0
		"序章",		// 1
		"一章",		// 2
		"二章",		// 3
		"三章",		// 4
		"四章",		// 5
		"五章",		// 6
		"六章",		// 7
		"七章",		// 8
		"八章",		// 9
		"九章",		// 10
		"十章",		// 11
		"十一章",		// 12
		"十二章",		// 13
		"十三章",		// 14
		"十四章",		// 15
		"十五章",		// 16
		"十六章",		// 17
		"十七章",		// 18
		"十八章",		// 19
		"十九章",		// 20
		"二十章",		// 21
		"二十一章",		// 22
		"二十二章",		// 23
		"二十三章",		// 24
		"二十四章",		// 25
		"二十五章",		// 26
		"二十六章",		// 27
		"二十七章",		// 28
		"二十八章",		// 29
		"二十九章",		// 30
		"三十章",		// 31
	};

	// 各ウエーブ周回数の表示（周回数で参照）
	private string[] kanjino = new string[]
	{
		"鬼級 ",		// ０　初週なので無しにする
		"鬼級 ",		// ０　初週なので無しにする
		"修羅級 ",	// １
		"地獄級 ",	// ２
		"一周目 ",	// ３
		"二周目 ",	// ４
		"三周目 ",	// ５
		"四周目 ",	// ６
		"五周目 ",	// ７
		"六周目 ",	// ８
		"七周目 ",	// ９
	};

	private void Awake() {
		// Awake runs after Inspector data is loaded, so this assignment replaces whatever was
		// serialized into the public array. The 30 labels line up with the 30 entries of each
		// multiplier table below.
		ComboBaiText = new string[]
		{
			"1.0倍",		// 24コンボ
			"1.1倍",		// 25
			"1.15倍",		// 26
			"1.2倍",		// 27
			"1.25倍",		// 28
			"1.3倍",		// 29
			"1.35倍",		// 30
			"1.4倍",		// 31
			"1.45倍",		// 32
			"1.5倍",		// 33	5周目終わり
			"1.55倍",		// 34	6周目 最初
			"1.6倍",		// 35
			"1.65倍",		// 36
			"1.7倍",		// 37
			"1.75倍",		// 38
			"1.8倍",		// 39
			"1.85倍",		// 40
			"1.9倍",		// 41
			"1.95倍",		// 42
			"2.0倍",		// 43	7周目終わり
			"2.1倍",		// 44	8周目始まり
			"2.2倍",		// 45
			"2.3倍",		// 46
			"2.4倍",		// 47
			"2.5倍",		// 48
			"2.6倍",		// 49
			"2.7倍",		// 50
			"2.8倍",		// 51
			"2.9倍",		// 52
			"3.0倍",		// 53 9周目終わり
		};

		// コンボの倍率配列
		ComboAtkBai = new float[]
		{	// 初期値：１結局玩具エフェクトを使ったらずっと数値配列を参照する。
			1.0f,	// ０
			1.1f,   // １
			1.15f,   // ２
			1.2f,   // ３
			1.25f,   // ４
			1.3f,   // ５
			1.35f,   // ６
			1.4f,   // ７	コンボ１周して酸
			1.45f,   // ８	
			1.5f,   // ９
			1.55f,   // １０
			1.6f,   // １１
			1.65f,   // １２
			1.7f,   // １３
			1.75f,   // １４
			1.8f,   // １５
			1.85f,   // １６
			1.9f,   // １７
			1.95f,   // １８
			2.0f,   // １９
			2.1f,   // ２０
			2.2f,   // ２１
			2.3f,   // ２２
			2.4f,   // ２３
			2.5f,   // ２４
			2.6f,   // ２５
			2.7f,   // ２６
			2.8f,   // ２７
			2.9f,   // ２８
			3.0f,   // ２９
    	};

		// コンボのスコア倍率
		ComboScoreBai = new float[]
		{	// 初期値：１結局玩具エフェクトを使ったらずっと数値配列を参照する。
			1.0f,	// ０
			1.1f,   // １
			1.15f,   // ２
			1.2f,   // ３
			1.25f,   // ４
			1.3f,   // ５
			1.35f,   // ６
			1.4f,   // ７	コンボ１周して酸
			1.45f,   // ８	
			1.5f,   // ９
			1.55f,   // １０
			1.6f,   // １１
			1.65f,   // １２
			1.7f,   // １３
			1.75f,   // １４
			1.8f,   // １５
			1.85f,   // １６
			1.9f,   // １７
			1.95f,   // １８
			2.0f,   // １９
			2.1f,   // ２０
			2.2f,   // ２１
			2.3f,   // ２２
			2.4f,   // ２３
			2.5f,   // ２４
			2.6f,   // ２５
			2.7f,   // ２６
			2.8f,   // ２７
			2.9f,   // ２８
			3.0f,   // ２９
    	};


		// Caps rendering at 60 fps; game timing itself uses Time.deltaTime.
		Application.targetFrameRate = 60;

		// 各初期化
		StoryOK = false;
		StoryViewFlg = false;
		// Fetched here because Start reads save data from it immediately.
		PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;

		// 各アニメーション終了時コールバック設定
		GameEndSSRoot.FunctionPlayEnd		= GameEnd_AnimeCallBackPlayEnd;		// アニメターン終了連絡受けコールバック
		// Every banner end comes back here. The wave and boss banners start the battle, and the
		// end banner leads to a clear or to game over, depending on BattleSt.
		WaveClearSSRoot.FunctionPlayEnd		= WaveClear_AnimeCallBackPlayEnd;	// アニメターン終了連絡受けコールバック
		BossStartSSRoot.FunctionPlayEnd		= BossStart_AnimeCallBackPlayEnd;	// アニメターン終了連絡受けコールバック

		// フェード初期化
		FadeSc.gameObject.SetActive( true );
		// 開始時処理
		BattleSt = EN_BATTLE_ST.INIT;
		TimeTextStatus = 0;
		BattleOKFlg = false;
		TutoTamaTapFlg = false;
	}

	private void Start () {
		// 各初期化
		WDieTekiCt		= 0;
		TekiShutugenCt	= 0;
		CreateTekiCt		= 0;
		SetTimeView( true, false, true );
		StageTekiDieCt	= 0;
		StageCt			= 0;
		// The saved clear number is split below into lap and in-lap stage; KonkaiStoryNo -1 marks
		// normal play.
		StageNo			= PDataMSc.GameData.StageClearNo;
		PDataMSc.KonkaiStageNo = PDataMSc.GameData.StageClearNo;
		PDataMSc.KonkaiStoryNo = -1;						// 普通にプレイした時は -1 をしとく

		// ステージ番号チェック（今回は周回数取得用に先にやったらステージ番号にも悪影響がありすぎるので先にこっち）
		ShuukaiNum = 0;
		/* ------------------------------ */
		MyHpDrawCt = 0.0f;
		MyHpObj.SetActive( false );

		/* 周回数取得 ここから */
		if( StageNo >= 122 ) { // ステージ122（４周目の29ステージ） クリアしてたら
			// Progress at 122 or beyond restarts at stage 2 of lap 4.
			ShuukaiNum = 4;			// 周回数 多め
			StageNo = 2;				// ステージ番号 初期
			Debug.Log("４周目の初めから");
		} else if( StageNo >= 2 ) {	// 122番取得前　且つチュートリアル以外  
			StageNo -= 1;            // ここで -1 しているからショップとかは１次世界がスタートになっている。
			// A saved value of 2 gives 1 after the subtraction and is lifted to 2 here. Saved
			// values 0 or 1 skip both branches and play tutorial stage 0 or 1 directly.
			if( StageNo < 2 ) StageNo = 2; // 不測の事態に備えて連れて行くステージが２未満なら以上にする。

			// Worked example: a saved value of 35 becomes 34, so the lap is (34-2)/30 = 1 and the
			// stage is (32%30)+2 = 4, which gives absolute stage 34.
			ShuukaiNum = (StageNo-2)/30;        // 周回数を取得（２週目の頭で、(4-2)/30 ＝ 0  みたいな計算されるように引きまくってます。
			StageNo = ((StageNo-2)%30)+2;        // ステージ番号の取得

			// デバッグコンソール
			Debug.Log ("ShuukaiNum = " + ShuukaiNum + ", StageNo = " + StageNo);
		}

		/* ------------------------------ */

		// 広告
		AdMSc = SingletonMonoBehaviour<AdManager>.Instance;
		// The banner ad is hidden for the whole battle.
		AdMSc.HideBanner();

		// ステージの作成
		GameObject go				= Instantiate(Resources.Load(StageObjNames[StageNo], typeof(GameObject))) as GameObject;
		// The prefab is loaded by name from Resources with StageNo as the index. SetStageData
		// prepares it, and Update waits for its StageOKFlg before starting.
		NowStageSc					= go.GetComponent<StageScript>();
		NowStageSc.SetStageData();						// ステージのデータを設定する

		// スコア設定
		SetScore(0);

		Debug.Log("死んだ回数だよ = " + PDataMSc.GameData.PlayCt);
	}


	// 毎フレームの処理（ストーリー表示、バトル開始、時間経過）
	private void Update () {

		// バトル前処理
		if( BattleOKFlg == false && NowStageSc != null ) {
			//		- ストーリーを表示する-
			if( StoryOK == false && StoryViewFlg == false ) {
				// Story lookups use the absolute stage number. A false result means there is no
				// story, so the battle may start at once.
				if( PDataMSc.CheckStoryData( (StageNo + (ShuukaiNum*30)), true ) == false ) {   // ストーリー表示してない(false)ならストーリー表示ＯＫ処理に入る。
					StoryOK = true;
				} else {
					GameObject go		= Instantiate( PreStoryObj, StoryCanvasObj.transform );
					// SetStoryData can still decline; the spawned object is then destroyed and the
					// battle may start.
					bool view = go.GetComponent<StageStartStoryScript>().SetStoryData( (StageNo + (ShuukaiNum*30)), this.gameObject, true );
					if( view == false ) {
						Destroy( go );
						StoryOK = true;
					} else {
						// Absolute stages 62, 92 and 122 get fixed story numbers 37 to 39. Any
						// other stage looks its story up by in-lap StageNo, so laps share the same
						// stories.
						int stageno = (StageNo + (ShuukaiNum*30));
						// 各ステージのストーリー番号を設定する。
						if( stageno == 62   ) {	// 1-9
							PDataMSc.GameData.ClearStoryNo = 37;
						} else if( stageno == 92   ) {	// 1-19
							PDataMSc.GameData.ClearStoryNo = 38;
						} else if( stageno == 122   ) {	// 1-30
							PDataMSc.GameData.ClearStoryNo = 39;
						} else {                                // それ以外
							PDataMSc.GameData.ClearStoryNo = SingletonMonoBehaviour<GTextDataScript>.Instance.HatuStageToStoryNo[ StageNo ];
						}
						// Stories 24 and 35 play the boss BGM; others play the story BGM.
						if( PDataMSc.GameData.ClearStoryNo == 24 ||
							PDataMSc.GameData.ClearStoryNo == 35 ) {	// 幹部会話の場合
							SoundManager.Instance.PlayBGM( EN_BGM_KIND.BGM_BOSS );
						} else {	// 幹部以外
							SoundManager.Instance.PlayBGM( EN_BGM_KIND.BGM_STORY );
						}
					}
				}
				StoryViewFlg = true;
			}

			// ストーリー表示完了し、且つステージ読込が完了したら、バトル開始要求
			if( NowStageSc.StageOKFlg && StoryOK ) {
				// HPバーの幅変更
				float wid = (float)PlayerSc.MaxHp * 0.71666f;
				// The HP bar width scales with max HP. For example, MaxHp 100 gives 71.666 units,
				// and the cover is 4 units wider.
				RectTransform SlideRect = HpSlider.gameObject.GetComponent<RectTransform>();
				SlideRect.sizeDelta = new Vector2( wid, SlideRect.sizeDelta.y );
				RectTransform CoverRect = HpCoverObj.GetComponent<RectTransform>();
				CoverRect.sizeDelta = new Vector2( wid + 4.0f, CoverRect.sizeDelta.y );

				// ステージ攻略フェーズスライダーの長さ指定 幹部ステージは特殊幅になる
				float hpsw = 300.0f;		// スライダー横
				float hpcw = 304.0f;		// カバー横
				// Boss stages use a wider gauge that shows boss HP, so the enemy count text is
				// hidden.
				if( NowStageSc.BossStageFlg == true ) {
					hpsw = 430.0f;
					hpcw = 434.0f;
					WaveTekiNumText.gameObject.SetActive( false );
				} else {
					WaveTekiNumText.gameObject.SetActive( true );
				}

				SlideRect = ScoreSlider.gameObject.GetComponent<RectTransform>();
				SlideRect.sizeDelta = new Vector2( hpsw, SlideRect.sizeDelta.y );
				CoverRect = ScoreCoverObj.GetComponent<RectTransform>();
				CoverRect.sizeDelta = new Vector2( hpcw, CoverRect.sizeDelta.y );

				// 開始演出開始
				BattleSt = EN_BATTLE_ST.STAGE_START;
				// BattleSt must be STAGE_START before FadeOut, because FadeCallBack acts only in
				// that state. Clearing StoryOK and StoryViewFlg prepares the story check for the
				// next stage.
				BattleOKFlg = true;
				StoryOK = false;
				StoryViewFlg = false;
				NewStageHaniSet();				// カメラ、プレイヤー作成処理
				NowStageSc.StartTeki ();		// ステージ開始処理
				InitStageScore ();				// ステージスコアリセット
				SetStageText();					// ステージ数字を入れる

				// 制限時間フェーズ開始
				SetTimeView( true, false, true );

				FadeSc.FadeOut( FadeCallBack );	// フェードアウト（終わったら FadeCallBack() を実施させる）

				/* 幹部ステージの場合はクリア演出を外す */
				if( NowStageSc.BossStageFlg == true ) {
					// BGM を 幹部用に変更
					SoundManager.Instance.PlayBGM( EN_BGM_KIND.BGM_BOSS );
				} else {
					// BGM を 雑魚敵用に変更
					SoundManager.Instance.PlayBGM( EN_BGM_KIND.BGM_MAIN );
				}
			}
		}
	
		if( BattleSt == EN_BATTLE_ST.BATTLE ) {
			//		- 時間の変化を表示する-

			bool ZakoSecWrFlg = false;						// 今回、雑魚出現条件を満たす「１秒」を通過したか

			// チュートリアルは動画を見ている間は戦闘が進まない
			if( StageNo != 0 ) {
				// Stage 0 never advances the clock, so the tutorial cannot time out while its
				// videos play.
				BattleTime += Time.deltaTime;				// 戦闘時間をプラスする
			}

			// 敵の出現 秒チェック
			if( CheckTekiInitTime < (int)BattleTime ) {		// 敵の出現チェック秒が戦闘経過時間より遅れている場合
				// Example: BattleTime moves from 2.98 to 3.01 in one frame, so (int) gives 3 > 2
				// and the flag is set on that frame only.
				CheckTekiInitTime = (int)BattleTime;
				ZakoSecWrFlg = true;
			}

			// On timeout the text shows 0.00 and the player dies. GameOver does nothing if a clear
			// was already decided.
			if( BattleTime >= GameOverTime ) {				// ゲームオーバー時間になったら
				SetTimeView( false, true, ZakoSecWrFlg );
				PlayerSc.DieFunc();
				GameOver();
			} else {										// 戦闘中
				SetTimeView( false, false, ZakoSecWrFlg );		// 時間表示
			}
		} else if (BattleSt == EN_BATTLE_ST.GAMEOVER_END) {	// ゲームオーバー状態になったら
			// In GAMEOVER_END the first touch saves results and loads ResultScene. Switching to
			// CHANGE_SCENE keeps this branch from firing again.
			if (GodTouches.GodTouch.GetPhase() == GodTouches.GodPhase.Began) {
				SetResultStageData();
				BattleSt = EN_BATTLE_ST.CHANGE_SCENE;
				StartCoroutine(ChangeGameGamen("ResultScene"));
			}
		}

		// 自機のHPがタイマーの時間になったら消す
		if( MyHpObj.activeSelf == true && MyHpDrawCt > 0.0f ) {
			// The bar hides when the counter crosses zero; DrawMyHpObj(false) also zeroes the
			// counter.
			MyHpDrawCt -= Time.deltaTime;
			if( MyHpDrawCt <= 0.0f ) {
				DrawMyHpObj( false );
			}
		}
	}


	// 上のステージ表示「○-○」を変更する処理
	private void SetStageText() {

		// 周回漢数字を周回用内容とステージ番号別内容を入れただけ。
		if( ShuukaiNum == 0 ) {
			// Lap 0 shows only the chapter label; later laps prefix the lap label from kanjino.
			StageText.text = shoukanjino[ StageNo ];
		} else {
			StageText.text = kanjino[ ShuukaiNum ] + shoukanjino[ StageNo ];
		}

	}
	
	// アニメターン終了連絡受けコールバック「ウエーブ通知 or クリア 」
	public bool WaveClear_AnimeCallBackPlayEnd( Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl ) {

		// The banner is hidden after BattleStart has chosen between battle and a tutorial dialog.
		BattleStart();
		WaveClearSSRoot.gameObject.SetActive( false );
		return true;
	}

	// アニメターン終了連絡受けコールバック「幹部出現」
	public bool BossStart_AnimeCallBackPlayEnd( Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl ) {

		BattleStart();
		BossStartSSRoot.gameObject.SetActive( false );
		return true;
	}

	// アニメターン終了連絡受けコールバック「ゲーム終了通知」
	public bool GameEnd_AnimeCallBackPlayEnd( Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl ) {

		// The same end animation serves both stage clear and game over; BattleSt tells them apart.
		if( BattleSt == EN_BATTLE_ST.AREA_CLEAR || BattleSt == EN_BATTLE_ST.STAGE_END ) {
			StartCoroutine( StageClearWaitCoroutine() );
		} else {
			GameOverViewEnd();
		}
		return true;
	}

	// ストーリーが終わったらよぶコールバック
	public void StartStoryEnd() {

		// Once the scene change has begun, a story ending is ignored.
		if( BattleSt == EN_BATTLE_ST.CHANGE_SCENE ) {
			// ステージ終了ならばもう制御できないのでそのままにする
		} else {
			StoryOK = true;
		}

	}

	// 制限時間の表示具合
	private void SetTimeView( bool init_flg, bool overflg, bool sec_ch ) {

		// ステージ開始時にバトル状態になったらよぶ　残り１０秒になったら Warrning 表示
		if( init_flg ) {
			// Besides colours and size, this resets BattleTime and the second tracker, so every
			// caller with init set restarts the countdown.
			TimeTextStatus = 0;
			TimeWarrningObj.SetActive( false );
			TimeText.color = Color.black;
			TimeSecText.color = Color.black;
			TimeText.fontSize = 32;
			BattleTime = 0.0f;				// 戦闘経過時間
			CheckTekiInitTime = 0;			// 敵出現秒チェック 経過時間初期化
		}

		if( overflg ) {
			TimeText.text = "0.00";
		} else {
			//　1/100 秒表示
			float sa = GameOverTime - BattleTime;
			// 状態チェック  残り30秒の時点
			if( TimeTextStatus == 0 && sa <= 30.0f ) {
				TimeText.color = Color.red;
				TimeSecText.color = Color.red;
				TimeText.fontSize = 48;		// 文字の大きさを変える
				TimeTextStatus = 1;
			} else if( TimeTextStatus == 1 && sa < 10.0f ) {
				TimeWarrningObj.SetActive( true );
				TimeTextStatus = 2;
			}

			// 表示内容の判定
			if( TimeTextStatus <= 1 && sec_ch ) {
				// Phases 0 and 1 rewrite the whole-second text only when a new second has passed.
				// Phase 2 rewrites every frame with two decimals and plays a tick on each new
				// second.
				TimeText.text = ( (int)sa ).ToString();
			} else if( TimeTextStatus == 2 ) {
				// 10 秒以下の残り時点
				if( sec_ch ) {
					SoundManager.Instance.PlaySE( EN_SE_SYSTEM.SE_TIME_SEC );
				}
				TimeText.text = string.Format( "{0:0.00}", sa );
			}
		}
	}

	// ボスの残りHP表示
	public void SetBossHpView( float tf, bool tb = false ) {
		// InitStageScore passes 1.0 here to show a full bar before the boss appears.
		ScoreSlider.value = tf;						// 表示
	}


	// ウエーブの判別用スプライト設定
	private void SetWaveSprite( int sno ) {
		// 0 hides all icons, 1 shows the first, 2 the first two, and any other value all three;
		// StageClearStart passes 3.
		if( sno == 0 ) {
			// 全部消す
			WaveIconObj[ 0 ].SetActive( false );
			WaveIconObj[ 1 ].SetActive( false );
			WaveIconObj[ 2 ].SetActive( false );
		} else if( sno == 1 ) {
			// ウエーブ 1 になったらさらに合体する前は 1 だけ表示
			WaveIconObj[ 0 ].SetActive( true );
			WaveIconObj[ 1 ].SetActive( false );
			WaveIconObj[ 2 ].SetActive( false );
		} else if( sno == 2 ) {
			// ウエーブ 2 になったらさらに合体する前は 1-2 だけ表示
			WaveIconObj[ 0 ].SetActive( true );
			WaveIconObj[ 1 ].SetActive( true );
			WaveIconObj[ 2 ].SetActive( false );
		} else {
			// それ以外は全部表示
			WaveIconObj[ 0 ].SetActive( true );
			WaveIconObj[ 1 ].SetActive( true );
			WaveIconObj[ 2 ].SetActive( true );
		}
	}


	// 敵スライダーの処理関数化
	private void SetTekiNumSlider() {
		int val		= NowStageSc.GetClearTekiNum();		// ウエーブで出現する敵数
		// Shows the remaining fraction. With 20 enemies and 5 killed this is 15/20 = 0.75, and the
		// text reads "5  / 20".
		float f_val	= (float)(val-WDieTekiCt) / (float)val;					// 敵数に対してどれだけ死んだ敵がいるか
		ScoreSlider.value	= f_val;						// 表示
		WaveTekiNumText.text = string.Format("{0, -2} / ",WDieTekiCt) + string.Format("{0,2}", val);
	}

	// スコア関連 : Script ( Score ) ここから
	// ステージスコア初期化
	private void InitStageScore() {
		// Stage score, gauge colour and wave icons restart at each stage start.
		StageScore		= 0.0d;
		ChStageScore	= 100.0d;
		ScoreFrontImage.color = new Color( 0.0f, 0.9568f, 0.9568f );	// RGBで色指定
		SetWaveSprite(0);
		// ステージが通常の場合はウエーブチェックを実施
		if( NowStageSc.BossStageFlg == false ) {
			SetTekiNumSlider();		// 敵スライダースタート地点
			WaveSliderTitleImage.sprite = WaveSliderTitleSprite[0];
		} else {					// 幹部の場合
			// 出現前なので、スライダーを満タン状態にしておく
			SetBossHpView( 1.0f, false );		// 番外 HP(MaxHp)

			// ゲージネームをボス用の画像に変更する
			WaveSliderTitleImage.sprite = WaveSliderTitleSprite[1];
		}
	}


	// スコア初期化
	private void SetScore( double score ) {
		TotalScore		= score;
		// Start calls this with 0, so both totals begin at 0 with check values of 100.
		ChTotalScore	= score + 100;
		StageScore		= score;
		ChStageScore	= score + 100;
		TotalScoreText.text = string.Format("{0:#,##0}", TotalScore);
	}


	// 出現できる最低数の敵数以上かチェック
	private void CheckTekiMinCt() {
		// 出現できる最低数よりも、生成している敵の数が足りなければ、それだけ敵出現
		if( TekiShutugenCt < NowStageSc.GetMinTekiNum() ) {
			// A spawn is requested whenever the enemies on the field fall below the stage minimum.
			NowStageSc.ReqTekiInitCt();
		}
	}

	// 敵が倒れた時
	public void TekiDie() {
		// The on-field count drops and the wave kill count rises before the minimum check, so a
		// spawn can follow each kill.
		TekiShutugenCt--;
		WDieTekiCt++;
		CheckTekiMinCt();

		// ステージギミックだけ動いていた場合は敵数だけ色々計算する
		if( NowStageSc.BossStageFlg == false ) {
			SetTekiNumSlider();			// 水鉄砲の敵数スライダー
			// ウエーブクリア
			if( WDieTekiCt >= NowStageSc.GetClearTekiNum() && BattleSt == EN_BATTLE_ST.BATTLE ) {	// 今のウエーブ＋最低出現数の１０が終わったらクリア演出を作らせない。
				// ●ウエーブ２の時
				if( NowStageSc.WaveNo == 2 ) {
					StageClearStart();
				} else {
					// 倒した数初期化
					WDieTekiCt	= 0;
					TekiShutugenCt	= 0;
					CreateTekiCt	= 0;
					SoundManager.Instance.PlaySE( EN_SE_SYSTEM.SE_WAVE_CLEAR );
					NowStageSc.WaveNo++;
					StageScore 		= 0;

					// ウエーブ演出スタート
					if( NowStageSc.WaveNo == 1 ) {
						Wave1ClearStart();
					} else {		// ウエーブ２
						Wave2ClearStart();
					}
					// 各初期化
					BattleSt		= EN_BATTLE_ST.WAVE_START;
					// 敵出現時間を初期に戻す
					if( StageNo == 0 ) {	// チュートリアルはウエーブ１が長くて敵出現が大変なので３秒に１回にしてみる
						// Tutorial stage 0 uses the stage's minimum spawn timing; other stages
						// restart the spawn timer.
						NowStageSc.SetTekiTimeMin();
					} else {
						NowStageSc.ResetNextTekiCreateTime();	// 稀に終わると２匹に増えちゃうバグの解消
					}
					// 敵数（幹部の場合は幹部のHP値）をスライダーに反映
					if( NowStageSc.BossStageFlg == true ) {
						NowStageSc.SetBossHp();
					} else {
						SetTekiNumSlider();		// 次のエリアの敵数 形スライダー
					}
				}
			}
		}
	}

	// スコア変更
	public void ChangeScore( double score ) {
		// Each total and its Ch value get the same increment, so their gap only changes through
		// the direct resets elsewhere.
		TotalScore		= TotalScore + score;
		ChTotalScore	= ChTotalScore + score;
		StageScore	   += score;
		ChStageScore    = ChStageScore + score;

		// ステージスコア上限チェック
		if( StageScore > (ChStageScore-99) ) {
			Debug.LogError("ステージスコアが異常");
			StageScore = (ChStageScore-100);
		}

		TotalScoreText.text = string.Format("{0:#,##0}", TotalScore);
	}

	// 幹部のHPが０になったとき
	public void BossWaveHp0() {
		// バトル中であれば
		if( BattleSt == EN_BATTLE_ST.BATTLE ) {
			// ●要素次第で次のタイミングも変わる
			if( NowStageSc.WaveNo == 2 ) {
				// The boss path mirrors TekiDie. It keeps the enemy counters and refills the boss
				// HP for the next wave through SetBossHp.
				StageClearStart();
			} else {
				NowStageSc.WaveNo++;
				// ウエーブ演出スタート
				if( NowStageSc.WaveNo == 1 ) {
					Wave1ClearStart();
				} else {		// ウエーブ２
					Wave2ClearStart();
				}
				NowStageSc.SetBossHp();
			}
		}
	}


	// ステージ移動しての新フロアセットアップ関数
	public void NewStageHaniSet() {

		// カメラのステージ範囲に収まるように設定し直す（出なくても良い画像とかは外にあるものからは作られないとか）
		CamFollowSc.SetHaniRect();
		// プレイヤーのステージ移動可能範囲を設定し直す（ステージが変われば動ける範囲も変わるので取りまとめて実施）
		PlayerSc.SetHani();
	}


	// 自機のHP変化処理
	public void DrawHpSlider( float tf ) {
		//メインHPスライダー変更
		HpSlider.value = tf;
		// 自機スライダー変更
		MyHpSlider.value = tf;
	}

	// 自機のHP用オブジェクト表示切り替え（ジョイスティック操作なのでまっすぐ見ながら歩く時の配慮。後ろの敵が見えない場合があるから３秒表示する）
	public void DrawMyHpObj( bool tb ) {
		if( tb ) {
			// The bar shows for 3 seconds; Update counts this down and hides it.
			MyHpDrawCt = 3.0f;
		} else {
			MyHpDrawCt = 0.0f;
		}
		MyHpObj.SetActive( tb );
	}

	// エリー被弾表示用
	public void DamageDraw() {
		// Each call starts its own coroutine, so hits can overlap.
		StartCoroutine( DamageDrawCoroutine() );
	}
	// ダメージ表示はコルーチンで実装
	private IEnumerator DamageDrawCoroutine() {
		SoundManager.Instance.PlaySE( EN_SE_SYSTEM.SE_DAMAGE );
		DamageImage.enabled = true;
		// Example: hits at 0.0 and 0.2 seconds raise the count to 2. At 0.3 it falls to 1 and the
		// image stays; at 0.5 it reaches 0 and the image hides.
		DamageOnCt++;								// 被弾中
		// WaitForSeconds uses scaled time, so a pause keeps the flash on.
		yield return new WaitForSeconds(0.3f);		// 0.3 秒待機
		DamageOnCt--;								// 被弾戻した
		if( DamageOnCt == 0 ) {
			DamageImage.enabled = false;			// 被弾戻した　且つまた被弾していない状態なら戻す
		}
	}


	// 敵が死んだ時に、５キルおきに「エネルギー」落下をつける
	public void AddTekiDie( Vector3 pos, EN_STAGE_TEKI_KIND stk ) {
		// Every kill counts, including enemies with no drop prefab. A drop therefore needs the
		// kill count to be a multiple of 5 and the killed kind to have a prefab.
		StageTekiDieCt ++;
		// 敵がエネルギー、且つ ５キルおきならキノコ以外を見る
		if( (StageTekiDieCt % 5) == 0 && NowStageSc.TekiPatarn[ (int)stk ].PreDropTamaObj != null ) {	// 特定の敵以外(Drop を持つアイテム)殺されても出てこない。

			// エネルギー生成（キノコは出現しない）
			GameObject go = Instantiate( NowStageSc.TekiPatarn[ (int)stk ].PreDropTamaObj, pos, Quaternion.identity );
			// Registered with the stage so that AllTamaDelete removes it at stage change.
			NowStageSc.AddTama( go );		// ステージスクリプトに飛ばして存在している弾に加える
		}
	}


	// フェードの situation=0: フェードアウト終了, situation=1:フェードイン終了
	private void FadeCallBack( int fout ) {
		// ゲーム開始時にフェードアウトしたらウエーブ演出へ
		if( BattleSt == EN_BATTLE_ST.STAGE_START ) {
			// Normal stages show the wave 1 banner and bosses the boss banner; both banners call
			// BattleStart when they end.
			if( NowStageSc.BossStageFlg == false ) {
				BattleSt			= EN_BATTLE_ST.WAVE_START;
				Wave1StartAnime();

				// ウエーブ開始。且つチュートリアルのステージならば
				if( PDataMSc.GameData.TutorialSt == 0 && StageNo == 0 ) {
					// The tutorial video object is created only here. BattleStart, TutoTamaTapOn
					// and TutoTekiDieOn call into it, so they need this branch to have run.
					TutoVideoObj = Instantiate( Resources.Load("TutoVideoObj", typeof(GameObject))) as GameObject;
					StopButtonObj.SetActive( false );
				}
			} else {
				// 幹部が出現
				BattleSt			= EN_BATTLE_ST.BOSS_SHUTUGEN;
				BossShutugenStart();
			}
		}
	}


	// バトル開始処理
	public void BattleStart () {
		// チュートリアルの場合（スペシャルに注意）
		if( PDataMSc.GameData.TutorialSt == 0 && StageNo == 0 ) {
				// ウエーブ１：総合チュートリアルスタート時
			TutoVideoObj.GetComponent<TutoVideoDialogScript>().VideoStart();
			// TutorialSt moves from 0 to 1 on stage 0's video and from 1 to 2 on stage 1's dialog.
			// The dialog button re-enters BattleStart, which then takes the normal path because
			// TutorialSt is 2.
			BattleSt = EN_BATTLE_ST.TUTORIAL_DIALOG;
			PDataMSc.GameData.TutorialSt = 1;

		} else if( PDataMSc.GameData.TutorialSt == 1 && StageNo == 1 ) {
			// ウエーブ３直前
			GameObject go = Instantiate( Resources.Load( "TutoBossDialog", typeof(GameObject) ), StoryCanvasObj.transform ) as GameObject;
			go.GetComponent<PopupScript>().SetButtonCallBack( TutoBossDialogCallBack );
			BattleSt = EN_BATTLE_ST.TUTORIAL_DIALOG;
			PDataMSc.GameData.TutorialSt = 2;

		} else {
			// 通常ウエーブ開始
			if( StageNo == 0 ) {

				// ウエーブ２になったらチュートリアルダイアログ表示
				// ウエーブ１・２クリア
				if( NowStageSc.WaveNo == 1 || NowStageSc.WaveNo == 2 ) {
					// In waves 1 and 2 of stage 0 the video object decides. True keeps
					// TUTORIAL_DIALOG until the video ends.
					bool view = TutoVideoObj.GetComponent<TutoVideoDialogScript>().BattleStartOn();
					if( view ) {	// 動画を流す場合は流し終わるまでストップ
						BattleSt = EN_BATTLE_ST.TUTORIAL_DIALOG;
					} else {		// 動画を流さない場合はそのままバトル開始
						BattleSt = EN_BATTLE_ST.BATTLE;
						JoyStickObj.SetActive (true);	// コントローラー表示
						if( NowStageSc.WaveNo == 1 ) {
							TutoTamaTapFlg = true;
						}
					}
				} else {
					BattleSt = EN_BATTLE_ST.BATTLE;
					// The fade canvas is hidden once normal battle starts.
					FadeSc.gameObject.SetActive( false );
					JoyStickObj.SetActive (true);	// コントローラー表示
				}
			} else {
				BattleSt = EN_BATTLE_ST.BATTLE;
				FadeSc.gameObject.SetActive( false );
				JoyStickObj.SetActive (true);	// コントローラー表示
			}
		}
	}

	// チュートリアルでボタンを押したことにする
	public void TutoTamaTapOn() {
		// 前提としてチュートリアルでウエーブ１から入っていなければいけない
		TutoVideoObj.GetComponent<TutoVideoDialogScript>().TutoTamaOn();
	}

	// チュートリアルで進めた場合に敵を倒したことにしている
	public void TutoTekiDieOn() {
		TutoVideoObj.GetComponent<TutoVideoDialogScript>().TutoTekiTaosu();
	}

	// ボス登場予定のダイアログのコールバック : ID は意味なし
	private void TutoBossDialogCallBack( int kind ) {
		SoundManager.Instance.PlaySE( EN_SE_SYSTEM.SE_PIKO_OK );
		// Re-enters BattleStart after TutorialSt has become 2, so the battle starts normally.
		BattleStart();
	}


	// ゲームオーバー
	public void GameOver() {
		// Relies on enum order: states at or after AREA_CLEAR mean a clear is already decided, so
		// timeout or death is ignored.
		if( BattleSt >= EN_BATTLE_ST.AREA_CLEAR ) {	// アレア突入が決まっている場合は素通り
			return;
		} else {										// ゲームオーバー
			WaveClearSSRoot.gameObject.SetActive( false );
			TimeWarrningObj.SetActive( false );
			SoundManager.Instance.PlayBGM_NON_LOOP( EN_BGM_KIND.BGM_GAMEOVER );
			BattleSt = EN_BATTLE_ST.GAMEOVER;
			GameEndSSRoot.gameObject.SetActive( true );
			// Plays track 1 of the end root here, while StageClearStart plays track 0 of the same
			// root.
			GameEndSSRoot.AnimationPlay( 1, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
			JoyStickObj.SetActive (false);	// コントローラー非表示
		}
	}

	// 文字表示後の自動表示動き終了後
	private void GameOverViewEnd() {

		// Lets Update wait for the tap that leads to the results.
		BattleSt = EN_BATTLE_ST.GAMEOVER_END;

	}


	// ストップボタンを押した時の動き
	public void StopButtonOn() {
		Debug.Log("ストップだよ");
		// Pausing is allowed only in BATTLE, BOSS_SHUTUGEN and STAGE_END.
		if( BattleSt == EN_BATTLE_ST.BATTLE || BattleSt == EN_BATTLE_ST.BOSS_SHUTUGEN || BattleSt == EN_BATTLE_ST.STAGE_END ) {
			// ポーズ画像を浮かせる。
			SoundManager.Instance.PlaySE( EN_SE_SYSTEM.SE_PIKO_OK );
			Pause();		// ポーズで表示データを取得して BattleSt に現在の画面を記録してポーズ処理に移す
		}
	}

	/// <summary>
	/// Toggles on Time.timeScale. A call while running pauses, and a call while paused unpauses.
	/// With pause_view false it pauses without spawning the overlay.
	/// </summary>
	public void Pause (bool pause_view = true) {
		// 現在ポーズしているかどうかを見る
		if( Time.timeScale > 0f ) {          // ポーズしてないので現在の BattleSt 内容を取得する。
			// ポーズする
			Time.timeScale = 0f;                                      // ポーズした時に進むと動きがバグった。
			// The state is saved before being overwritten with STOP so UnPause can restore it.
			// STOP also keeps Update's battle branch idle.
			_statusBeforePause = BattleSt;                            // 止まる前の状態を記録
			BattleSt = EN_BATTLE_ST.STOP;                            // 今はストップ中
			if( pause_view == true ) {
				Instantiate( PrePauseObj, StoryCanvasObj.transform );   // ポーズ画像を表示
			}
		} else {
			UnPause();
		}
	}

	// ポーズはした処理 (public)　と　前に戻す処理 (private)　を分ける その他説明は上
	private void UnPause() {
		// Restores timeScale to 1 whatever it was before the pause.
		Time.timeScale = 1f;           // 前に戻す
		BattleSt = _statusBeforePause;       // 止まる前の状態を取得
	}


	// ゲームを他のシーンに飛ばしたい場合
	private IEnumerator ChangeGameGamen( string scene_name ) {
		// アンロードできるアセットの隔離＋一時停止＋再開＋隔離を行う
		Resources.UnloadUnusedAssets();
		// Frees unused assets and runs the collector before loading the next scene.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();

		Async = SceneManager.LoadSceneAsync(scene_name);	// 非同期読み込みで必要データを読み込ませておく
		Async.allowSceneActivation = false;					// シーン移動を防止しておく

		// With allowSceneActivation false, Unity holds progress at 0.9, so the loop waits for
		// 0.899 and then lets the scene activate.
		while( Async.progress < 0.899f ) {
			yield return new WaitForSeconds( 0.0f );
		}
		Async.allowSceneActivation = true;					// 読み込み終わったら移動ＯＫにする
	}


	// ステージクリア演出開始
	private void StageClearStart() {

		SoundManager.Instance.PlaySE( EN_SE_SYSTEM.SE_CLEAR );
		SetWaveSprite(3);			// ウエーブアイコン全部表示
		// StageNo is advanced here, so the stage loaded next and the saved results both see the
		// next stage.
		StageCt ++;
		StageNo ++;
		PlayerSc.playerRigidbody.MoveRotation( Quaternion.Euler(new Vector3(0f,180f,0f)) );	// 回転をさせる(手前向き)
		PlayerSc.JumpFunc();
		GameEndSSRoot.gameObject.SetActive( true );

		/* ステージ周回の場合は演出＋エリア移動せず最終面だけ */
		if( ShuukaiNum >= 1 || ( PDataMSc.GameData.StageClearNo >= 32 )) { // 周回強制ステージならば演出と５、１０カウントを除外する
			// Used when lapping (lap 1 or more, or saved progress of 32 or more). Passing stage 31
			// wraps to stage 2 of the next lap. Example: clearing stage 31 in lap 1 gives lap 2,
			// stage 2, absolute 62.
			if( StageNo > 31 ) {
				ShuukaiNum++;		// 周回数 更新
				if( ShuukaiNum > 10 ) {
					ShuukaiNum = 10;	// 設計図の狂いに対応
				}
				StageNo = 2;		// ステージ番号 初期
			}
			WaveClearSSRoot.gameObject.SetActive( false );
			// STAGE_END leads to an in-place stage change after the end animation and fade.
			BattleSt = EN_BATTLE_ST.STAGE_END;
			GameEndSSRoot.AnimationPlay( 0, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		/* 通常ステージならエリア移動 */
		} else {
			WaveClearSSRoot.gameObject.SetActive( false );
			// On the first lap, entering stage 2, 12, 22 or 32 before it was ever reached ends the
			// area. The game goes to the results with the story number set below; otherwise the
			// stage changes in place.
			if( ( StageNo == 12 && PDataMSc.GameData.StageClearNo < 12 ) || 
				( StageNo == 22 && PDataMSc.GameData.StageClearNo < 22 ) ||
				( StageNo == 32 && PDataMSc.GameData.StageClearNo < 32 ) || 
				( StageNo == 2 && PDataMSc.GameData.StageClearNo < 2 ) ) {
				// エリア終了。且つ未クリアのエリアまたは７のぞろ目分岐ならば（２周目以降のステージ分岐でストーリー３，１４、２５、３６にいかないようにする）
				BattleSt = EN_BATTLE_ST.AREA_CLEAR;

				/* エリア開始時にストーリーのNo＋３６７から３６の段階でストーリー開始必ず入る。 */
				if( StageNo == 2 ) {
					PDataMSc.KonkaiStoryNo = 3;
				} else if( StageNo == 12 ) {
					PDataMSc.KonkaiStoryNo = 14;
				} else if( StageNo == 22 ) {
					PDataMSc.KonkaiStoryNo = 25;
				} else if( StageNo == 32 ) {
					PDataMSc.KonkaiStoryNo = 36;
				}

				GameEndSSRoot.AnimationPlay( 0, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
			} else {
				BattleSt = EN_BATTLE_ST.STAGE_END;
				GameEndSSRoot.AnimationPlay( 0, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
			}
		}

		/* 敵の移動を始める */
		for( int i=0; i<NowStageSc.TekiCount; i++ ) {
			// Idle enemies get a zero-damage hit, and enemies already in DELETE state are
			// destroyed.
			if( NowStageSc.StageTekiData[i].TekiStatus == EN_TEKI_STATUS.IDLE ) {
				if( NowStageSc.StageTekiSc[i] != null ) NowStageSc.StageTekiSc[ i ].TekeDamage( 0.0f );
			} else if( NowStageSc.StageTekiData[i].TekiStatus == EN_TEKI_STATUS.DELETE ) {	// 炎が地面についたまま画面推移してもいいように透明演技
				if( NowStageSc.StageTekiSc[i] != null ) Destroy( NowStageSc.StageTekiSc[ i ].gameObject );
			}
		}

		/* ジョイスティック非表示 */
		JoyStickObj.SetActive( false );
	}

	private IEnumerator StageClearWaitCoroutine() {
		// Waits two seconds after the end animation before fading to black.
		yield return new WaitForSeconds( 2.0f );
		FadeSc.gameObject.SetActive( true );
		FadeSc.FadeBlack( FadeBlackCallBack );
	}

	// フェード処理完了が呼ばれる
	private void FadeBlackCallBack( int fout ) {
		// ステージ終了なら次のステージへ
		if( BattleSt == EN_BATTLE_ST.STAGE_END ) {
			// STAGE_END swaps the stage in place; AREA_CLEAR saves the results and loads
			// ResultScene.
			StartCoroutine( ChangeStageCoroutine() );
		} else if( BattleSt == EN_BATTLE_ST.AREA_CLEAR ) {						// エリア移動
			BattleSt = EN_BATTLE_ST.CHANGE_SCENE;
			SetResultStageData();
			StartCoroutine(ChangeGameGamen("ResultScene"));
		}
	}

	// 次の画面を呼ぶ
	private IEnumerator ChangeStageCoroutine () {

		// 各初期化
		BattleSt			= EN_BATTLE_ST.STAGE_CHANGE;
		// STAGE_CHANGE keeps pause, game over and the battle branch of Update inactive during the
		// swap.
		GameEndSSRoot.gameObject.SetActive( false );
		// Bullets are cleared while the stage still exists.
		NowStageSc.AllTamaDelete();				// 【注意】必ず実施する

		// まず次の画面へ行くにあたって消すべきものを消す
		yield return null;							// １フレーム待機
		// Destroy takes effect at the end of the frame. The loop below waits until the reference
		// compares equal to null through Unity's overloaded equality.
		Destroy( NowStageSc.gameObject );			// ステージを消す（プレイヤーはキープ）



		/* プレイヤーも移動する */
		CamFollowSc.gameObject.transform.position = new Vector3( 0.0f, 15.6f, -16.0f );
		// The camera returns to its start position, and the player is placed for the new stage.
		PlayerSc.PlayerStageStart();

		/* ジョイスティックを強制的にゼロにしとく */
		JoyStickSc.OnEndDrag();						// ジョイスティックを外したことにして強制的にゼロにする

		/* 敵の生成カウントを初期化 */
		StageTekiDieCt = 0;


		/* ステージを消し去ったらそれは待機＋アセット解放 */
		for(;;) {
			// Only after the old stage is gone are its assets unloaded and the collector run.
			if( NowStageSc == null ) {
				break;
			}
			yield return null;
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();


		/* EnemyCreate クラスの生成カウント */
		WDieTekiCt		= 0;
		// The wave counters restart before the new stage is created.
		TekiShutugenCt	= 0;
		CreateTekiCt		= 0;


		/* 新しいステージを作る */
		GameObject go				= Instantiate(Resources.Load(StageObjNames[StageNo], typeof(GameObject))) as GameObject;
		// Loads the next prefab by the StageNo already advanced in StageClearStart.
		NowStageSc					= go.GetComponent<StageScript>();
		NowStageSc.SetStageData();						// ステージのデータを設定する
		InitStageScore();
		// With BattleOKFlg false, Update reruns the story check and the whole start sequence for
		// the new stage.
		BattleOKFlg			= false;					// バトル（継続的な敵出現というか戦闘動作であってマップひかiではない）を止めておく
	}


	// ウエーブ演出 Wave 1
	private void Wave1StartAnime() {
		// Track 0 is the wave start banner. The clear banners use tracks 1 and 2 on normal stages
		// or 3 and 4 on boss stages, and the boss ones sit lower.
		WaveClearSSRoot.gameObject.SetActive( true );
		WaveClearOyaObj.transform.localPosition = new Vector3( 0.0f, 0.91f, 0.0f );
		WaveClearSSRoot.AnimationPlay( 0, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
	}

	// ウエーブ演出 Wave 1 Clear in
	private void Wave1ClearStart() {
		WaveClearSSRoot.gameObject.SetActive( true );
		if( NowStageSc.BossStageFlg == false ) {
			WaveClearOyaObj.transform.localPosition = new Vector3( 0.0f, 0.91f, 0.0f );
			WaveClearSSRoot.AnimationPlay( 1, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		} else {
			WaveClearOyaObj.transform.localPosition = new Vector3( 0.0f, -3.59f, 0.0f );
			WaveClearSSRoot.AnimationPlay( 3, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		}
		// The gauge colour marks the wave: cyan at stage start, magenta after wave 1, red after
		// wave 2.
		ScoreFrontImage.color = new Color( 1.0f, 0.0f, 1.0f );

		SetWaveSprite(1);
	}

	// ウエーブ演出 Wave 2 Clear in
	private void Wave2ClearStart() {

		// ウエーブ表示
		WaveClearSSRoot.gameObject.SetActive( true );
		if( NowStageSc.BossStageFlg == false ) {
			WaveClearOyaObj.transform.localPosition = new Vector3( 0.0f, 0.91f, 0.0f );
			WaveClearSSRoot.AnimationPlay( 2, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		} else {
			WaveClearOyaObj.transform.localPosition = new Vector3( 0.0f, -3.59f, 0.0f );
			WaveClearSSRoot.AnimationPlay( 4, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		}

		ScoreFrontImage.color = new Color( 1.0f, 0.14f, 0.14f );

		SetWaveSprite(2);
	}

	private void BossShutugenStart() {
		// The wave banner is stopped before the boss banner plays; the boss banner's end callback
		// calls BattleStart.
		WaveClearSSRoot.AnimationStop();
		WaveClearSSRoot.gameObject.SetActive( false );
		BossStartSSRoot.gameObject.SetActive( true );
		BossStartSSRoot.AnimationPlay( 0, 1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue );
	}



	// コンボスコア計算
	public float GetComboAtkBai() {
		int cno = PlayerSc.GetComboCount();
		cno -= 1;
		// Example: combo 0 or 1 gives index 0, so the multiplier is 1.0; combo 35 gives 34,
		// clamped to 29, so the multiplier is 3.0.
		if( cno < 0 ) cno = 0;
		else if( cno >= 30 ) cno = 29;

		return ComboAtkBai[ cno ];
	}

	public float GetComboScoreBai() {
		int cno = PlayerSc.GetComboCount();
		cno -= 1;
		// Same index rule as the attack table, applied to the score table.
		if( cno < 0 ) cno = 0;
		else if( cno >= 30 ) cno = 29;

		return ComboScoreBai[ cno ];
	}

	// クリアした時に得点計算をする処理
	private void SetResultStageData() {
		// Results use the absolute stage number, lap times 30 plus the in-lap stage.
		PDataMSc.KonkaiStageNo = ShuukaiNum*30 + StageNo;

		// ステージスコア上限チェック
		if( TotalScore > (ChTotalScore-99) ) {
			Debug.LogError("獲得スコアが異常");
			TotalScore = (ChTotalScore-100);
		}

		// リザルトで見せる最大得点をセットしておく（周回数意識はしない）
		if( PDataMSc.GameData.MaxPoint < TotalScore ) {
			PDataMSc.GameData.MaxPoint = TotalScore;
		}
		PDataMSc.KonkaiPoint = TotalScore;
		PDataMSc.AddPoint( (decimal)TotalScore );

		// リザルトデータ入力
		PDataMSc.KonkaiClearStageNo = StageNo + (ShuukaiNum*30);


		// クリアで帰ってきたので再生回数回復（効果時間は１個足す程度に留める）
		if( AdMSc.CheckMoviewJyunbi() && PDataMSc.GameData.MovieKoukokuCt > 0 ) {
			// The counter is lowered only while an ad is ready and the counter is positive; the
			// save below writes all these values before the scene changes.
			PDataMSc.GameData.MovieKoukokuCt -= 1;
		}
		// レビューアピールとめるすうを１プレイ毎に下げる
		if( PDataMSc.GameData.ReviewCt > 0 ) {
			PDataMSc.GameData.ReviewCt --;
		}


		// データを残して「続ける」押したらエリア移動させちゃうので必要データを保存しておく
		PDataMSc.SaveData();
	}

}
