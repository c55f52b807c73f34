/*
 * Owns the player's saved progress: GameData is packed with MsgPack, encrypted with AES and
 * written whole to one file, and Awake either loads it or creates defaults. Points and each
 * upgrade level are paired with a check copy that holds the value plus 100. Every mutator first
 * restores the value from its copy when the two disagree, then clamps the value and rewrites both.
 * Upgrade levels index the PlayerStatusData rows, which give both the stat values and the costs
 * that the store checks compare against the current points.
 */
using UnityEngine;
using System.IO;
using System.Security;
using MsgPack;

public class PlayerDataManagerScript : SingletonMonoBehaviour<PlayerDataManagerScript>
{
	//プレイヤーデータ
	[HideInInspector]
	public GameDataClass	GameData;

	/// <summary>
	/// Points from the current run; SendRank compares it with GameData.MaxPoint to decide whether
	/// to upload.
	/// </summary>
	[HideInInspector]
	public double	KonkaiPoint;			//今回ゲットしたポイント
	[HideInInspector]
	public int		KonkaiClearStageNo;		//今回到達したクリアステージ

	[HideInInspector]
	public bool		DougaOK;				//動画作った
	[HideInInspector]
	public bool		DougaClose;				//動画再生時間終了
	[HideInInspector]
	public bool		ZenmenKoukouFlg;			//Admob動画をFinsihまで見た

	[HideInInspector]
	public Entity_PlayerStatusData	ExPlayerStatusData;
	[HideInInspector]
	public Entity_ShuukaiData		ExShuukaiData;

	/// <summary>
	/// These two flags are set by the rank count in GameManagerScript.SendRank, and after Awake
	/// nothing in this class clears them.
	/// </summary>
	[HideInInspector]
	public bool		RankingKousin;
	[HideInInspector]
	public bool		RankUpFlg;

	//判定値
	[HideInInspector]
	public int		KonkaiStoryNo;			//ストーリーボード用ストーリ番号
	[HideInInspector]
	public int		KonkaiStageNo;			//ゲームプレイシーンステージ番号


	//セーブデータの暗号化
	private AesCryptography AesClass = new AesCryptography();

	//レベルの種類の最大値
	int[]	MaxLvNum = new int[]{
		499,	//EN_LV_KIND.ATK
		499,	//EN_LV_KIND.DEF
		40,		//EN_LV_KIND.HP
		199,	//EN_LV_KIND.POINT_UP
		40,		//EN_LV_KIND.TAMA_RANGE
		40,		//EN_LV_KIND.TAMA_POWER
		2,		//EN_LV_KIND.TAMA_NUM
	};

	//------------------------------------------

	// Use this for initialization
	void Awake()
	{
		//すでにオブジェクトがあったら、自分を殺す
		if( this != SingletonMonoBehaviour<PlayerDataManagerScript>.Instance ){
			// Same single-instance rule as GameManagerScript: a later copy destroys itself before
			// it loads anything.
			Destroy( this.gameObject );
			return;
		}

		DontDestroyOnLoad (this);

		ZenmenKoukouFlg = false;
		KonkaiPoint = 0;
		KonkaiClearStageNo = 0;
		RankingKousin = false;	//ランキング更新なし
		RankUpFlg = false;

		DougaOK = false;
		DougaClose = false;

		//ResourcesからScriptableObject読み込み
		ExPlayerStatusData = Resources.Load <Entity_PlayerStatusData>("PlayerStatusData");
		ExShuukaiData = Resources.Load <Entity_ShuukaiData>("ShuukaiData");

		// DataLoad reads the debug flags through GameManagerScript.Instance, so that instance must
		// be available at this point.
		DataLoad();	//ゲームデータ読み込み
	}

	//------------------------------------------
	//ファイル名取得
	string getDataFileName()
	{
		//データフォルダ
		string	szDataPath = Application.persistentDataPath;
		//データファイル
		string	DataFile = string.Empty;

		//データファイルパス作成
		DataFile = string.Format( "{0}/{1}", szDataPath, "PDATA.bin" );

		return DataFile;
	}

	//------------------------------------------
	//データ初期化
	public void DataInit()
	{
		// Replaces all progress with defaults. Each check field is set to its value plus 100 right
		// after the value, because the mutators treat any other pair as damaged.
		GameData = new GameDataClass();
		GameData.TutorialSt = 0;
		GameData.SoundMute = false;
		GameData.ReviewCt = 50;
		GameData.MovieKoukokuCt = 3;
		GameData.StageClearNo = 0;
		GameData.ClearStoryNo = 0;

		GameData.MaxPoint = 0;
		GameData.ChMaxPoint = GameData.MaxPoint + 100;
		GameData.Point = 0;
		GameData.ChPoint = GameData.Point + 100;

		GameData.MovieMitaCt = 1;

		GameData.LvData = new int[7];	//初期化値は全部ゼロ
		for( int i = 0 ; i < 7 ; i++ ){
			GameData.LvData[i] = 0;
		}
		GameData.ChLvData = new int[7]{	//チェック用はレベル+100
			GameData.LvData[(int)EN_LV_KIND.ATK] + 100,
			GameData.LvData[(int)EN_LV_KIND.DEF] + 100,
			GameData.LvData[(int)EN_LV_KIND.HP] + 100,
			GameData.LvData[(int)EN_LV_KIND.POINT_UP] + 100,
			GameData.LvData[(int)EN_LV_KIND.TAMA_RANGE] + 100,
			GameData.LvData[(int)EN_LV_KIND.TAMA_POWER] + 100,
			GameData.LvData[(int)EN_LV_KIND.TAMA_NUM] + 100,
		};

		GameData.PlayCt = 0;

		GameData.TwitterPresentFlg = false;

		GameData.Ranking = 0;	//この端末でのポイント取得
		// Starts above any real rank, so the first counted rank always counts as a rank-up.
		GameData.BestRankingNum = 99999999;

		// Saved at once so that the file exists before the next load.
		SaveData();
	}

	//------------------------------------------
	//プレイヤーデータを読み込み
	public bool DataLoad()
	{
		//ロードファイルパスを取得                         
		string	szFile = getDataFileName();
		bool	bExists = System.IO.File.Exists( szFile );

		//ここでデータがない場合はファイルなし
		if( !bExists ){
			Debug.LogWarning( "ファイルなし : " + szFile );
			Debug.LogWarning( "初期化する" );
			// DataLoad returns false both for a missing file and for an unreadable one, after
			// resetting the data.
			DataInit(); //データを初期化
			return false;
		}

		GameDataClass	gdata = null;
		bool			error;
		//プレイヤーデータを展開
		error = DeployPlayerData( szFile, out gdata );

		// An unreadable save is not kept; the defaults overwrite the file.
		if( error ){
			Debug.Log( "PlayerData 初期化する" );
			DataInit(); //データを初期化
			return false;
		}
		GameData = gdata;	//データ取得

		//デバッグ判定処理
		if( GameManagerScript.Instance.Deb_ClearStageFlg ){
			Debug.LogError( "クリアステージを設定するフラグが立ってるよ。絶対このまま出荷しないよ" );
			GameData.StageClearNo = GameManagerScript.Instance.Deb_ClearStage;
			GameData.ClearStoryNo = GameManagerScript.Instance.Deb_StoryNo;
			GameData.TutorialSt = GameManagerScript.Instance.Deb_TutorialSt;
		}

		if( GameManagerScript.Instance.Deb_PointFlg ){
			Debug.LogError( "ポイント設定するフラグが立ってるよ。絶対このまま出荷しないよ" );
			// The check copy is written along with the point value, so the next AddPoint sees a
			// matching pair.
			GameData.Point = GameManagerScript.Instance.Deb_Point;
			GameData.ChPoint = GameManagerScript.Instance.Deb_Point+100;
		}

		if( GameManagerScript.Instance.Deb_LvSetFlg ){
			Debug.LogError( "Lv設定。絶対このまま出荷しないよ" );
			// Going through SetLvData clamps the debug levels and keeps each check copy in step.
			SetLvData( EN_LV_KIND.ATK, GameManagerScript.Instance.Deb_AtkLv );
			SetLvData( EN_LV_KIND.DEF, GameManagerScript.Instance.Deb_DefLv );
			SetLvData( EN_LV_KIND.HP, GameManagerScript.Instance.Deb_HpLv );
			SetLvData( EN_LV_KIND.POINT_UP, GameManagerScript.Instance.Deb_PointUpLv );
			SetLvData( EN_LV_KIND.TAMA_RANGE, GameManagerScript.Instance.Deb_TamaTimeLv );
			SetLvData( EN_LV_KIND.TAMA_POWER, GameManagerScript.Instance.Deb_TamaPowerLv );
			SetLvData( EN_LV_KIND.TAMA_NUM, GameManagerScript.Instance.Deb_TamaNumLv );
		}

		// The overrides are written back to disk, so the file still holds them on the next launch
		// even after the flags are turned off.
		if( GameManagerScript.Instance.Deb_ClearStageFlg  || GameManagerScript.Instance.Deb_PointFlg  ||
			GameManagerScript.Instance.Deb_LvSetFlg ){
			SaveData();
		}
		return true;
	}

	//------------------------------------------
	//プレイヤーデータを展開
	bool DeployPlayerData( string szFile, out GameDataClass gdata )
	{
		// Returns true on error. Only IOException and FormatException become that result; any
		// other exception from decrypting or unpacking propagates out of DataLoad and Awake.
		bool err = false;
		gdata = null;

		try{
			//ロード
			byte[] loadBuff = File.ReadAllBytes( szFile );

			//復号
			byte[] decryptedBytes = AesClass.Decrypt( loadBuff );

			//デシリアライズ
			var packer = new ObjectPacker();
			gdata = packer.Unpack<GameDataClass>(decryptedBytes);
		}
		catch( IOException e ){
			Debug.LogError( "Err = " + e.Message );
			err = true;
		}
		catch( System.FormatException e ){
			Debug.LogError( "PlayerData FormatError: " + e.Message);
			err = true;
		}

		return err;
	}

	//------------------------------------------
	//プレイヤーデータをシリアライズして書き込み
	public void SaveData()
	{
		//シリアライズ
		var packer 	= new ObjectPacker();
		// The whole GameData, check copies included, is packed, encrypted and written over the
		// previous file.
		var packedBytes = packer.Pack(GameData );

		//暗号化
		byte[] encryptedBytes = AesClass.Encrypt( packedBytes );

		//ファイル名取得
		string szFile = getDataFileName();

		//データ保存
		File.WriteAllBytes( szFile, encryptedBytes );
	}

	//ポイント足し引き
	public void AddPoint( decimal sp )
	{
		// Point is restored from its check copy before anything is added: with ChPoint at 600, a
		// Point changed to 9999 goes back to 500, and then sp is added.
		if( GameData.Point != GameData.ChPoint - 100 ){
			Debug.LogError( "ポイントデータが変になったよ" );
			GameData.Point = GameData.ChPoint - 100;
		}

		GameData.Point += sp;
		//上下限の処理
		if( sp >= 0 ){
			//最大値
			if( GameData.Point > 999999999999999999999999999m ){
				Debug.LogError( "ポイントの最大を超えたよ" );
				GameData.Point = 999999999999999999999999999m;
			}
		}else if( GameData.Point < 0 ){
			Debug.LogError( "ポイントの最小を超えたよ" );
			GameData.Point = 0;
		}

		// Updated last so that the pair stays consistent for the next check.
		GameData.ChPoint = GameData.Point + 100;
	}

	//CSVデータの読み込み
	void readCSVData( string filename )
	{
	}

	//=================================================ここからレベル周り
	//レベルのセット
	public void SetLvData( EN_LV_KIND lv_kind, int lv )
	{
		//処理前後のレベルの比較チェック
		if( GameData.LvData[(int)lv_kind] != GameData.ChLvData[(int)lv_kind] - 100 ){
			Debug.LogError( "レベル異常" );
			GameData.LvData[(int)lv_kind] = GameData.ChLvData[(int)lv_kind] - 100;
		}

		//対策のために、下限上限は設定しておく
		if( lv < 0 ){
			lv = 0;
		}else if( lv > MaxLvNum[(int)lv_kind] ){
			lv = MaxLvNum[(int)lv_kind];
		}
		// The level is stored after clamping to 0 and MaxLvNum, so ATK 600 becomes 499 and HP -3
		// becomes 0. MaxLvNum is indexed by (int)EN_LV_KIND, so its order must follow the enum.
		GameData.LvData[(int)lv_kind] = lv;
		GameData.ChLvData[(int)lv_kind] = GameData.LvData[(int)lv_kind] + 100;
	}

	//レベルを増やす減らす
	public void ChangeLvData( EN_LV_KIND lv_kind, int ch )
	{
		//処理前後のレベルの比較チェック
		if( GameData.LvData[(int)lv_kind] != GameData.ChLvData[(int)lv_kind] - 100 ){
			Debug.LogError( "レベル異常" );
			GameData.LvData[(int)lv_kind] = GameData.ChLvData[(int)lv_kind] - 100;
		}

		//対策のために、下限上限は設定しておく
		int	cLv = GameData.LvData[(int)lv_kind];
		// A relative change with the same clamp: TAMA_NUM at 2 plus 1 gives 3, which is held at
		// the cap of 2.
		cLv += ch;
		if( cLv < 0 ){
			cLv = 0;
		}else if( cLv > MaxLvNum[(int)lv_kind] ){
			cLv = MaxLvNum[(int)lv_kind];
		}
		GameData.LvData[(int)lv_kind] = cLv;
		GameData.ChLvData[(int)lv_kind] = GameData.LvData[(int)lv_kind] + 100;
	}

	//レベルに対して得られる値を返す
	public double GetLvData( EN_LV_KIND lv_kind )
	{
		double	num = 0.0;
		int		lv = GameData.LvData[(int)lv_kind];
		int		chlv = GameData.ChLvData[(int)lv_kind];

		// The lookup below uses the repaired level, not the damaged one.
		if( lv != chlv - 100 ){
			Debug.LogError( "レベル異常" );
			GameData.LvData[(int)lv_kind] = GameData.ChLvData[(int)lv_kind] - 100;
			lv = GameData.LvData[(int)lv_kind];
		}

		// Reads the column for this kind from the table row at the current level; a kind that
		// matches none of these returns 0.0.
		if( lv_kind == EN_LV_KIND.ATK ){
			num = ExPlayerStatusData.param[lv].AtkNum;
		}else if( lv_kind == EN_LV_KIND.DEF ){
			num = ExPlayerStatusData.param[lv].DefNum;
		}else if( lv_kind == EN_LV_KIND.HP ){
			num = ExPlayerStatusData.param[lv].HpNum;
		}else if( lv_kind == EN_LV_KIND.POINT_UP ){
			num = ExPlayerStatusData.param[lv].PointUpNum;
		}else if( lv_kind == EN_LV_KIND.TAMA_RANGE ){
			num = ExPlayerStatusData.param[lv].TamaTimeNum;
		}else if( lv_kind == EN_LV_KIND.TAMA_POWER ){
			num = ExPlayerStatusData.param[lv].TamaPowerNum;
		}else if( lv_kind == EN_LV_KIND.TAMA_NUM ){
			num = ExPlayerStatusData.param[lv].TamaNum;
		}

		return num;
	}


	//==============================================================アップグレード画面に必要な数値を取る
	//１個でも購入出来るものがあったらTrue
	public bool CheckStoreNew()
	{
		// Each cost is read from the row at the current level, and -1 marks a kind that cannot be
		// bought further. The method returns true at the first affordable kind, in the order
		// below.
		long	needPt;

		//攻撃力
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.ATK]].AtkPoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}

		//防御力
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.DEF]].DefPoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}

		//HP伸長
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.HP]].HpNumPoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}

		//倍率
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.POINT_UP]].PointUpPoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}

		//玉攻撃速度アップ
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.TAMA_NUM]].TamaNumPoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}

		//玉持続時間
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.TAMA_RANGE]].TamaTimePoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}

		//玉威力アップ
		needPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.TAMA_POWER]].TamaPowerPoint;
		if( needPt <= GameData.Point && needPt != -1 ){	//消費ポイント
			return true;
		}


		//１個も購入出来なかったらFalse
		return false;
	}

	//どのレベルから取得すればいいのかを求める
	public bool CheckOsusume( EN_UPGRADE_KIND ukind )
	{
		// For ATK or DEF this is true only when that kind's cost is affordable, is not -1, and is
		// no higher than any other kind's current cost. Kinds at -1 are skipped, and ATK and DEF
		// are never compared with each other. Any other ukind leaves arvPt at 0, which passes
		// these checks unless a cost below -1 appears.
		long	arvPt = 0;

		//攻撃力
		if( ukind == EN_UPGRADE_KIND.ATK ){
			arvPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.ATK]].AtkPoint;
		}else if( ukind == EN_UPGRADE_KIND.DEF ){	//防御力
			arvPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.DEF]].DefPoint;
		}

		if( arvPt > GameData.Point || arvPt == -1 ){	//消費ポイントが所持してるポイントを超えてるもしくは既に上限値
			return false;
		}

		//HP伸長
		long chkPt;
		chkPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.HP]].HpNumPoint;
		if( chkPt != -1 && arvPt > chkPt ){	//上限値
			return false;
		}

		//倍率
		chkPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.POINT_UP]].PointUpPoint;
		if( chkPt != -1 && arvPt > chkPt ){	//上限値
			return false;
		}

		//玉攻撃速度アップ
		chkPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.TAMA_NUM]].TamaNumPoint;
		if( chkPt != -1 && arvPt > chkPt ){	//上限値
			return false;
		}

		//玉持続時間
		chkPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.TAMA_RANGE]].TamaTimePoint;
		if( chkPt != -1 && arvPt > chkPt ){	//上限値
			return false;
		}

		//玉威力アップ
		chkPt = ExPlayerStatusData.param[GameData.LvData[(int)EN_LV_KIND.TAMA_POWER]].TamaPowerPoint;
		if( chkPt != -1 && arvPt > chkPt ){	//上限値
			return false;
		}

		return true;
	}

	//ストアウインドウが新しいオブジェクトがあたったらバッジを表示する
	public void CheckStoreNew( UnityEngine.GameObject badge_obj )
	{
		// Shows the badge exactly when at least one upgrade is affordable.
		badge_obj.SetActive( CheckStoreNew() );
	}

	//指定ストーリがクリア済みストーリより先かどうかを判定して返す
	public bool CheckStoryData( int sno, bool bflg=true )	//bflg=true:snoはステージ番号
	{
		//ストーリ番号取得
		int	sno_s;

		// With bflg true, sno is a stage: 62, 92 and 122 map to stories 37, 38 and 39, other
		// stages below 32 map through HatuStageToStoryNo, and any other stage returns false. With
		// bflg false, sno is a story number, and 37 or more returns false.
		if( bflg == true ){
			if( sno == 62 ){
				sno_s = 37;
			}else if( sno == 92 ){
				sno_s = 38;
			}else if( sno == 122 ){
				sno_s = 39;
			}else{
				if( sno >= 32 ){	//ステージは31まで
					return false;
				}
				sno_s = GTextDataScript.Instance.HatuStageToStoryNo[sno];
			}
		}else{
			//ストーリ最大値を超えてたら対象外
			if( sno >= 37 ){
				return false;
			}
			sno_s = sno;
		}

		// True when the story lies past the cleared one, or when the tutorial state is 0. With
		// ClearStoryNo 10 and TutorialSt 1, story 11 gives true and story 10 gives false.
		if(( sno_s > PlayerDataManagerScript.Instance.GameData.ClearStoryNo ) ||
			 (PlayerDataManagerScript.Instance.GameData.TutorialSt == 0)	){
			return true;
		} 
		return false;
	}
}
