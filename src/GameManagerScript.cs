/*
 * Keeps one game manager alive across scenes, listens to SessionM events and sends scores to the
 * NCMB "HighScore" class. Start fetches the player data singleton, which SendRank then reads and
 * updates. SendRank creates the player's record on the first send and updates it on later sends.
 * It then counts the higher scores on the server to get the player's rank, and saves that rank
 * into the player data.
 */
using UnityEngine;
using System.Collections;
using NCMB;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class GameManagerScript : SingletonMonoBehaviour <GameManagerScript>
{

	[HideInInspector]
	public EN_GAMEN	ActiveGamen;

	/// <summary>
	/// Set in Start; SendRank and AuthCallBack both use it, so neither may run before Start.
	/// </summary>
	private PlayerDataManagerScript	PDataMSc;

	//デバッグ用
	public bool		DebugDougaFlg;	//動画をストアに出てるの１回目限りではなくってする
	public bool		Deb_KoukokuFlg;

	public bool			DebugFlg;
	public bool			Deb_ClearStageFlg;
	public int			Deb_ClearStage;
	public int			Deb_StoryNo;
	public int			Deb_TutorialSt;
	public bool			Deb_PointFlg;
	public ulong		Deb_Point;
	public bool			Deb_LvSetFlg;
	public int			Deb_AtkLv;
	public int			Deb_DefLv;
	public int			Deb_HpLv;
	public int			Deb_PointUpLv;
	public int			Deb_TamaTimeLv;
	public int			Deb_TamaPowerLv;
	public int			Deb_TamaNumLv;

	Dictionary<int, int> mMoji;	//str ascii

	public SessionM SeM;
	/// <summary>
	/// Set by NotifySessionError and cleared only in Awake, so once an error arrives it stays true
	/// for the rest of the run.
	/// </summary>
	[HideInInspector]
	public bool RakutenErrFlg;

	public GameObject NiftySettingObj;	//NiftyCloudにつなぐ時に必要なオブジェクト

	[HideInInspector]
	public bool	GameCenterOn;

	private AdManager AdManagerSc;


	// Use this for initialization
	void Awake()
	{
		Debug.Log ("GameManager Awake");

		//すでにオブジェクトがあったら、自分を殺す
		if( this != SingletonMonoBehaviour<GameManagerScript>.Instance ){
			// A second copy that arrives with a scene load removes its own GameObject and returns
			// before it subscribes to events or resets any flags.
			Destroy( this.gameObject );
			return;
		}

		DontDestroyOnLoad( this );
		// Turns off Unity's default logger for every script, so the Debug calls after this point
		// print nothing.
		Debug.logger.logEnabled = false;

		RakutenErrFlg = false;
		OnEnable ();
		SessionM.SetServiceRegion (ServiceRegion.JAPAN);
		SeM.gameObject.SetActive (true);

		GameCenterOn = false;

		if( DebugFlg || Deb_LvSetFlg ){
			Debug.LogError( "デバッグモードで出してるよ。絶対本番で出さないこと" );
		}
	}

	// Use this for initialization
	void Start () {
		// Fetched in Start rather than Awake because every scene object's Awake has run by then,
		// and PlayerDataManagerScript loads the save file in its Awake.
		PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;

		ActiveGamen = EN_GAMEN.TITLE_GAMEN;

		if( CheckNetwork() ){
			CheckRankingSignIn();
		}

		GameObject.Instantiate( NiftySettingObj );

		// If no GameObject named AdManager exists, GetComponent is called on null and Start
		// throws.
		AdManagerSc = GameObject.Find( "AdManager" ).GetComponent<AdManager>();
		AdManagerSc.InitBanner();
	}
	
	// Update is called once per frame
	void Update () {

		//Androidの場合
		if( Application.platform == RuntimePlatform.Android){
			if(Input.GetKey (KeyCode.Escape) ){
				Application.Quit();
			}
		}

	}

	//////////////////////////////
	//ネットワーク接続型かのチェック
	public bool CheckNetwork()
	{
		//ネットワークへのアクセスが可能かチェック
		//失敗
		if(Application.internetReachability == NetworkReachability.NotReachable){
			//ネットワーク接続してない
			return( false );
		}else{
			//ネットワーク接続OK
			return( true );
		}
	}

	//////////////////////////////
	//ランキングに送るかのチェック
	public void CheckRankingSignIn()
	{
		Social.localUser.Authenticate(AuthCallBack);
	}

	//GameCheckon
	bool AuthIfNeeded()
	{
		if(GameCenterOn==false){
			CheckRankingSignIn ();
			return true;
		}
		return false;
	}

	public void AuthCallBack(bool success)
	{
		Debug.Log ("AuthCallBack success = " + success );
		if (success) {
			GameCenterOn = true;
			// A successful sign-in sends a score of 0 through the same create, update and rank
			// steps as a normal send; the record still gets the saved best (MaxPoint).
			SendRank (0);
		} else {
			GameCenterOn = false;
		}
	}

	//=================================================================ランキング表示
	//GameCenter系列
	public void ViewRank()
	{
		Social.ShowLeaderboardUI();
	}

	//=================================================================ランキング送信
	public void SendRank (long score)
	{
		PDataMSc.RankUpFlg = false;

		bool nflg = false;

		if(string.IsNullOrEmpty(PDataMSc.GameData.RankingID)){
			DateTime dt = DateTime.Now;
			// A new player gets a generated name: the local time as 15 digits on a 12-hour clock
			// down to milliseconds, then a random number from 0 to 9999 with no padding.
			PDataMSc.GameData.RankingName = dt.ToString("yyMMddhhmmssfff")+UnityEngine.Random.Range(0,10000).ToString();

			NCMBObject testObject = new NCMBObject("HighScore");
			testObject["Name"] = PDataMSc.GameData.RankingName;
			testObject["Score"] = (long)Math.Max( score, PDataMSc.GameData.MaxPoint );
			// If the save fails, RankingID stays empty, so the next SendRank tries to create a
			// fresh record again.
			testObject.SaveAsync((NCMBException e) => {
				if(e != null){
					Debug.Log("エラーobj.ObjectId");
				}else{
					//obj.ObjectIdにObjectIdが代入される
					PDataMSc.GameData.RankingID = testObject.ObjectId;
					PDataMSc.SaveData();
				}
			});
			nflg = true;
		}else if( PDataMSc.KonkaiPoint >= PDataMSc.GameData.MaxPoint || PDataMSc.GameData.Ranking == 0){
			NCMBObject testObject = new NCMBObject("HighScore");
			// Setting the known ObjectId makes SaveAsync update the existing record; no callback
			// is given, so a failed update goes unnoticed here.
			testObject.ObjectId = PDataMSc.GameData.RankingID;
			testObject["Name"] = PDataMSc.GameData.RankingName;
			testObject["Score"] = (long)Math.Max( score, PDataMSc.GameData.MaxPoint );
			testObject.SaveAsync();
			nflg = true;
		}

		// A stored Ranking below 20 includes 0, so a player with no rank yet is always recounted.
		if( PDataMSc.GameData.Ranking < 20 || nflg ){
			NCMBQuery<NCMBObject> testQuery = new NCMBQuery<NCMBObject>("HighScore");
			// Counts the scores strictly above the stored MaxPoint, not the score argument. The
			// rank is that count plus one, so tied players share a rank: 4 higher scores give rank
			// 5.
			testQuery.WhereGreaterThan ("Score", PDataMSc.GameData.MaxPoint);
			testQuery.CountAsync((int count, NCMBException e) => {
				if(e != null){
				}else{

					// BestRankingNum starts at 99999999, so the first successful count always sets
					// RankUpFlg. With a best of 12 and a count of 6, rank 7 is better and becomes
					// the new best.
					if( count+1 < PDataMSc.GameData.BestRankingNum ){
						PDataMSc.RankUpFlg = true;
						PDataMSc.GameData.BestRankingNum = count+1;
					}else{
						PDataMSc.RankUpFlg = false;
					}

					PDataMSc.GameData.Ranking = count+1;
					// A failed query leaves the rank, the best rank and this flag untouched, and
					// nothing in this class clears the flag.
					PDataMSc.RankingKousin = true;
					PDataMSc.SaveData();
				}
			});
		}

	}

	//ランキングへのデータ送信
	void SendRankingCallback(bool result)
	{
		if (result) {
		}
	}

	//1日限定ランキングへのデータ送信
	void SendDayRankingCallback(bool result)
	{
	}

	//=================================================================ランキング取得
	public void GetRankingData()
	{
	}

	private void GetRankingCallback (string message)
	{
	}

	public void OnEnable()
	{
		SessionMEventListener.NotifySessionStateChanged += NotifySessionStateChanged;
		SessionMEventListener.NotifySessionError += NotifySessionError;
		SessionMEventListener.NotifyActivityPresented += NotifyActivityPresented;
		SessionMEventListener.NotifyActivityDismissed += NotifyActivityDismissed;
		SessionMEventListener.NotifyUserInfoChanged += NotifyUserInfoChanged;
		SessionMEventListener.NotifyUnclaimedAchievementDataUpdated += NotifyUnclaimedAchievementDataUpdated;
		SessionMEventListener.NotifyUserAction += NotifyUserAction;
	}

	public void OnDisable()
	{
		// Unsubscribes to the events.
		SessionMEventListener.NotifySessionStateChanged -=  this.NotifySessionStateChanged;
		SessionMEventListener.NotifySessionError -=  this.NotifySessionError;
		SessionMEventListener.NotifyActivityPresented -=  this.NotifyActivityPresented;
		SessionMEventListener.NotifyActivityDismissed -=  this.NotifyActivityDismissed;
		SessionMEventListener.NotifyUserInfoChanged -=  this.NotifyUserInfoChanged;
		SessionMEventListener.NotifyUnclaimedAchievementDataUpdated -=  this.NotifyUnclaimedAchievementDataUpdated;
		SessionMEventListener.NotifyUserAction -=  this.NotifyUserAction;
	}

	private void NotifyActivityPresented(ActivityType activityPresented){
		Debug.Log ("Event: NotifyActivityPresented Fired");
	}

	private void NotifyActivityDismissed(ActivityType activityDismissed){
		Debug.Log ("Event: NotifyActivityDismissed Fired");
	}

	private void NotifySessionError(int errorCode, string error){
		Debug.Log ("Event: NotifySessionError Fired");
		RakutenErrFlg = true;
	}

	private void NotifySessionStateChanged(SessionState state){
		Debug.Log ("Event: NotifySessionStateChanged Fired");
	}
	private void NotifyUnclaimedAchievementDataUpdated(IAchievementData achievementData){
		Debug.Log ("Event: NotifyUnclaimedAchievementDataUpdated Fired");
	}

	private void NotifyUserAction(UserAction arg1, IDictionary<string, object> arg2){
		Debug.Log ("Event: NotifyUserAction Fired");
	}

	private void NotifyUserInfoChanged(IDictionary<string,object> newUserInfo){
		Debug.Log ("Event: NotifyUserInfoChanged Fired");
	}
}
