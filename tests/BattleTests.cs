/*
 * xUnit tests that play the battle scene through the Play base class: each test starts the game,
 * feeds it Do command strings for time and input, and then checks the Screen text, scene objects
 * and save data. Battle writes save fields after the title's 5 s wait and enters the battle, then
 * Until waits for the BATTLE state. Live, Shoot and ShootUntil pick an active enemy, line the
 * player and the first ball up behind it and tap to launch. Some tests write fields such as NowHp,
 * WaveNo or WDieTekiCt directly to reach a late state without playing up to it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : Play
{
	/// <summary>
	/// Looked up again on every use, so it follows the manager into each newly loaded scene; it can
	/// be null before the battle scene exists, which Battle's wait checks for.
	/// </summary>
	static BattleManagerScript BM => Find<BattleManagerScript>();
	static GTextDataScript Texts => SingletonMonoBehaviour<GTextDataScript>.Instance;

	// Runs the game until the condition holds (at most the given seconds).
	void Until(Func<bool> done, float seconds = 30)
	{
		// Checks before each 0.1 s step, so the default 30 s allows about 300 steps; the final
		// Assert fails the test if the condition never held.
		for (float t = 0; t < seconds && !done(); t += 0.1f) Do("wait 0.1");
		Assert.True(done());
	}

	// Enters the battle past the tutorial with every story read and the given clear number, until play starts.
	void Battle(int clearNo, Action<GameDataClass> set = null)
	{
		Start();
		Do("wait 5");
		// These are written between the title's wait and the click that enters battle; set runs
		// afterwards, so a test can override any of them, as
		// AreaClearGoesToResultsWithTheAreaStory does with ClearStoryNo.
		PData.GameData.TutorialSt = 3; PData.GameData.StageClearNo = clearNo; PData.GameData.ClearStoryNo = 39;
		set?.Invoke(PData.GameData);
		Do("click TitleManager BattleSceneView");
		Until(() => BM != null && BM.BattleSt == EN_BATTLE_ST.BATTLE);
	}

	/// <summary>
	/// Gives the first active enemy in scene order whose BossFlg equals boss and whose state is
	/// WALK, ATK or ATK_WAIT; enemies in any other state are skipped, and null means none
	/// qualifies.
	/// </summary>
	static TekiScript Live(bool boss = false) => Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TekiScript>())
		.FirstOrDefault(t => t != null && t.BossFlg == boss && (t.TekiSt == EN_TEKI_STATUS.WALK || t.TekiSt == EN_TEKI_STATUS.ATK || t.TekiSt == EN_TEKI_STATUS.ATK_WAIT));

	// Precondition: the player and a ball lined up with the enemy (placed); the tap launches the ball into it.
	void Shoot(TekiScript t)
	{
		// The enemy is flattened to y = 0, and d points from it towards the world origin, or along
		// -z when it stands within 1 unit of the origin. Example: an enemy at (4, 0, 3) gives d =
		// (-0.8, 0, -0.6), the ball at (2.8, 0, 2.1) and the player at (1.6, 0, 1.2).
		var e = t.transform.position; e.y = 0;
		var d = -e; d = d.magnitude < 1f ? new Vector3(0, 0, -1) : d.normalized;
		var ball = BM.NowStageSc.TamaList[0];
		BM.PlayerSc.transform.position = e + d * 3f;
		ball.transform.position = e + d * 1.5f;
		// Clearing the velocity stops a previous shot's motion from carrying the ball off the line
		// before the tap.
		ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Do("tap 540 960", "wait 0.5");
	}

	// Shoots live enemies until the condition holds.
	void ShootUntil(Func<bool> done, int tries = 80, bool boss = false)
	{
		// A try with no live enemy still waits 0.5 s and uses up one of the tries, so waves that
		// spawn late eat into the limit; boss restricts the search to bosses.
		for (int i = 0; i < tries && !done(); i++)
		{
			var t = Live(boss);
			if (t != null) Shoot(t); else Do("wait 0.5");
		}
		Assert.True(done());
	}

	/// <summary>
	/// Width of c's RectTransform, read as its sizeDelta.x.
	/// </summary>
	static float Width(Component c) => c.GetComponent<RectTransform>().sizeDelta.x;

	// Job 13
	[Fact]
	public void StageSetUpPlaysStoryThenStartsBattle()
	{
		Start();
		Do("wait 5");
		// Unlike Battle, ClearStoryNo stays at 3, so Story_Text[4, 0] comes first and skipping it
		// has to raise ClearStoryNo to 4.
		PData.GameData.TutorialSt = 3; PData.GameData.StageClearNo = 3; PData.GameData.ClearStoryNo = 3;
		Do("click TitleManager BattleSceneView");
		Until(() => GameObject.Find("StoryObj(Clone)") != null);
		string page = Texts.Story_Text[4, 0];
		Assert.Contains("[StoryObj(Clone)]", Screen);
		// The page text must not be shown until the first tap; newlines in it are compared as " /
		// ".
		Assert.DoesNotContain("StoryText: " + page.Replace("\n", " / "), Screen);
		Assert.Contains("BGM BGM_STORY", Screen);
		Do("click StoryObj(Clone) OnTap");
		Assert.Contains("StoryText: " + page.Replace("\n", " / "), Screen);
		Do("click StoryObj(Clone) SkipButtonOn");
		Assert.Equal(4, PData.GameData.ClearStoryNo);
		Until(() => BM.BattleSt == EN_BATTLE_ST.WAVE_START);
		Assert.True(BM.WaveClearSSRoot.gameObject.activeInHierarchy);
		Until(() => BM.BattleSt == EN_BATTLE_ST.BATTLE);
		Assert.NotNull(GameObject.Find("Stage1Obj(Clone)"));
		Assert.Contains("Stage: 一章", Screen);
		Assert.Contains("WaveTekiNum: 0  /  4", Screen);
		Assert.Contains("BGM BGM_MAIN", Screen);
		// Compared to 3 decimals: 100 × 0.71666 = 71.666.
		Assert.Equal(100 * 0.71666f, Width(BM.HpSlider), 3);
		Assert.Equal(300f, Width(BM.ScoreSlider));
		Assert.False(BM.FadeSc.gameObject.activeSelf);
		Assert.True(BM.JoyStickObj.activeSelf);
	}

	// Job 14
	[Fact]
	public void TutorialVideosMarkersLaunchesAndDefeats()
	{
		Start();
		// No save fields are written, so the tutorial flow runs from the title's own state.
		Do("wait 5", "click TitleManager BattleSceneView", "wait 1", "click StoryObj(Clone) SkipButtonOn", "wait 3");
		Assert.Contains("VideoPlayer: video tutorial1", Screen);
		Assert.Contains("Title: 移動してみよう", Screen);
		Do("wait 3", "click TutoVideoDialog(Clone) Button0", "wait 0.2");
		Assert.Contains("(0/3)", Screen);
		// Drags from (540, 500): 150 px along +x, then 150 px along +y, then 150 px along -x; the
		// marker count goes from 0/3 to 2/3 and the last drag leads to the next tutorial page.
		Do("down 540 500", "wait 0.05", "move 690 500", "wait 0.5", "up", "wait 0.2");
		Do("down 540 500", "wait 0.05", "move 540 650", "wait 0.67", "up", "wait 0.2");
		Assert.Contains("(2/3)", Screen);
		Do("down 540 500", "wait 0.05", "move 390 500", "wait 1", "up", "wait 6");
		Assert.Contains("Title: ヒエの珠を吹き飛ばそう", Screen);
		Do("click TutoVideoDialog(Clone) Button0", "click TutoVideoObj(Clone) ReStartVideoButtonOn");
		// Restarting the video leaves the game paused at timeScale 0 until the dialog button
		// resumes the battle at 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("VideoPlayer: video tutorial2", Screen);
		Do("click TutoVideoDialog(Clone) Button0");
		Assert.Equal(EN_BATTLE_ST.BATTLE, BM.BattleSt);
		Assert.Equal(1f, Time.timeScale);
		// Three taps 1.5 s apart; progress has to read 2/3 after the first two, and the third
		// leads to the enemy tutorial.
		Do("tap 540 960", "wait 1.5", "tap 540 960", "wait 1.5");
		Assert.Contains("(2/3)", Screen);
		Do("tap 540 960", "wait 6");
		Assert.Contains("Title: 悪霊を浄化しよう", Screen);
		Do("click TutoVideoDialog(Clone) Button0", "wait 1");
		// Reaching StageNo 1 must also remove the video object; the boss tutorial dialog then
		// follows the story and leaves TutorialSt at 2.
		ShootUntil(() => BM.StageNo == 1);
		Assert.Null(GameObject.Find("TutoVideoObj(Clone)"));
		Do("wait 6", "click StoryObj(Clone) SkipButtonOn", "wait 4");
		Assert.Contains("[popup TutoBossDialog(Clone)]", Screen);
		Do("click TutoBossDialog(Clone) Button0");
		Assert.Equal(EN_BATTLE_ST.BATTLE, BM.BattleSt);
		Assert.Equal(2, PData.GameData.TutorialSt);
	}

	// Job 15
	[Fact]
	public void StickMovesInBoundsAndTapLaunchesBallsIntoEnemies()
	{
		Battle(3);
		var pl = BM.PlayerSc.transform;
		var cam = BM.CamFollowSc.transform;
		var ball = BM.NowStageSc.TamaList[0].transform;
		var before = ball.position;
		Do("tap 540 960", "wait 0.5");
		// A tap alone launches the first ball more than 1 unit along +z within 0.5 s.
		Assert.True(ball.position.z - before.z > 1f);
		Do("down 540 960", "wait 0.05", "move 690 960", "wait 0.5");
		// Holding the stick 150 px right moves the player about 3 units in 0.5 s, then up to
		// HaniRight after 3 s more, while the camera stops at ClipRight, allowing 0.01.
		Assert.InRange(pl.position.x, 2.5f, 3.5f);
		Do("wait 3");
		Assert.InRange(pl.position.x, 8f, BM.NowStageSc.HaniRight);
		Assert.InRange(cam.position.x, 4f, BM.NowStageSc.ClipRight + 0.01f);
		Do("up", "wait 0.2");
		// The first kill changes TotalScoreText from "0", and the combo labels must then show.
		ShootUntil(() => BM.TotalScoreText.text != "0");
		Assert.Contains("HitNum: ", Screen);
		Assert.Contains("BaiNum: ", Screen);
	}

	// Job 16: the placed and pooled enemies of each kind move, attack and hit the player.
	[Theory]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	[InlineData(6)]
	[InlineData(7)]
	[InlineData(8)]
	public void EnemiesSpawnAndTheirAttacksReachThePlayer(int clearNo)
	{
		Battle(clearNo);
		var pl = BM.PlayerSc;
		// Waits up to 40 s for any damage, then checks the overlay, the HP bar and the slider
		// value against NowHp / MaxHp to 3 decimals.
		Until(() => pl.NowHp < pl.MaxHp, 40);
		Assert.True(BM.DamageImage.enabled);
		Assert.True(BM.MyHpObj.activeSelf);
		Assert.Equal((float)(pl.NowHp / pl.MaxHp), BM.HpSlider.value, 3);
		// More than two enemy objects active at the same time within 20 s.
		Until(() => Host.SceneObjects().Count(g => g.activeInHierarchy && g.GetComponent<TekiScript>() != null) > 2, 20);
	}

	// Job 16: a standing (STOP) enemy hit during its attack flinches 0.5 s, walks again and dies from later balls.
	[Fact]
	public void EnemyHitDuringItsAttackRecoversAndDies()
	{
		Battle(5);
		// First throws if no STOP enemy is past INIT, so the test depends on the stage for clear
		// number 5 having one.
		var t = Host.SceneObjects().Select(g => g.GetComponent<TekiScript>()).First(x => x != null && x.MoveKind == EN_TEKI_MOVE_KIND.STOP && x.TekiSt != EN_TEKI_STATUS.INIT);
		var anim = t.GetComponent<Animator>();
		Until(() => anim.GetInteger("animation") == (int)EN_TEKI_ANIME.ATK, 20);
		t.NowHp = 15;	// one ball leaves it alive
		Shoot(t);
		// One ball must cost between 1 and 14 of the 15 HP: damaged but alive.
		Assert.InRange(t.NowHp, 1, 14);
		var ball = BM.NowStageSc.TamaList[0];
		// The ball is parked at the origin with no velocity so it cannot hit again during the 0.5
		// s flinch, after which the enemy must be walking.
		ball.GetComponent<Rigidbody>().velocity = Vector3.zero; ball.transform.position = Vector3.zero;
		Do("wait 0.5");
		Assert.Equal(EN_TEKI_STATUS.WALK, t.TekiSt);
		// Up to 20 more shots, stopping as soon as HP reaches 0.
		for (int i = 0; i < 20 && t.NowHp > 0; i++) Shoot(t);
		Assert.Equal(EN_TEKI_STATUS.DEAD, t.TekiSt);
	}

	// Job 16: an enemy shot that has hit stays where it hit until it is gone.
	[Fact]
	public void EnemyShotStopsWhereItHits()
	{
		Battle(7);
		// An active enemy shot with its particle object off is taken as one that has hit.
		TekiTamaScript Hit() => Host.SceneObjects().Select(g => g.GetComponent<TekiTamaScript>())
			.FirstOrDefault(s => s != null && s.gameObject.activeInHierarchy && !s.MyParticleObj.activeSelf);
		Until(() => Hit() != null, 20);
		var shot = Hit().transform;
		var at = shot.position;
		Do("wait 0.3");
		// The position must be unchanged after 0.3 s.
		Assert.Equal(at, shot.position);
	}

	// Job 17: the kill gauge, wave-clear banners, a ball every fifth kill, then the next stage.
	[Fact]
	public void WavesClearAndTheStageMovesOn()
	{
		Battle(3);
		ShootUntil(() => BM.WDieTekiCt == 1);
		Assert.Contains("WaveTekiNum: 1  /  4", Screen);
		// One kill out of 4 leaves the gauge at 0.75.
		Assert.Equal(0.75f, BM.ScoreSlider.value);
		// WaveNo 1 means wave one is cleared: banner on, first wave icon on, and the next wave
		// asks for 5 kills.
		ShootUntil(() => BM.NowStageSc.WaveNo == 1);
		Assert.True(BM.WaveClearSSRoot.gameObject.activeInHierarchy);
		Assert.True(BM.WaveIconObj[0].activeSelf);
		Assert.Contains("WaveTekiNum: 0  /  5", Screen);
		ShootUntil(() => BM.WDieTekiCt == 1);
		// This kill is the fifth overall (4 in wave one and 1 in wave two), so after 1.5 s
		// TamaList must hold a second ball.
		Do("wait 1.5");
		Assert.Equal(2, BM.NowStageSc.TamaList.Count);
		// Battle(3) plays StageNo 2, with Stage1Obj and 一章; StageNo 3 means it was cleared, and
		// Stage2Obj and 二章 follow. The limit is raised to 200 tries for the remaining waves.
		ShootUntil(() => BM.StageNo == 3, 200);
		Until(() => BM.BattleSt == EN_BATTLE_ST.BATTLE);
		Assert.NotNull(GameObject.Find("Stage2Obj(Clone)"));
		Assert.Contains("Stage: 二章", Screen);
	}

	// Job 17: a boss stage: its HP gauge refills for each of three waves, then the stage is cleared.
	[Fact]
	public void BossHpGaugeRunsOverThreeWaves()
	{
		// Battle(22) plays StageNo 21; the gauge must show boss HP, no kill count and a width of
		// 430.
		Battle(22);
		Assert.Contains("BGM BGM_BOSS", Screen);
		Assert.Contains("WaveSliderTitle: [boss_hp]", Screen);
		Assert.DoesNotContain("WaveTekiNum", Screen);
		Assert.Equal(430f, Width(BM.ScoreSlider));
		var boss = Host.SceneObjects().Select(g => g.GetComponent<TekiScript>()).First(t => t != null && t.BossFlg);
		ShootUntil(() => BM.ScoreSlider.value < 1f, boss: true);
		Assert.True(boss.NowHp > 0);
		for (int wave = 1; wave <= 2; wave++)
		{
			// With NowHp 1 the next hit ends the wave; each wave end must refill the gauge to 1
			// and light that wave's icon.
			boss.NowHp = 1;
			ShootUntil(() => BM.NowStageSc.WaveNo == wave, boss: true);
			Assert.Equal(1f, BM.ScoreSlider.value);
			Assert.True(BM.WaveIconObj[wave - 1].activeSelf);
		}
		boss.NowHp = 1;
		// The third time, ending the wave ends the stage: StageNo becomes 22 and its title reads
		// 二十一章, one below, and the boss stays DEAD.
		ShootUntil(() => BM.StageNo == 22, boss: true);
		Assert.Equal(EN_TEKI_STATUS.DEAD, boss.TekiSt);
		Until(() => BM.BattleSt == EN_BATTLE_ST.BATTLE);
		Assert.Contains("Stage: 二十一章", Screen);
	}

	// Job 17: clearing the last stage of an area that was not cleared before ends at results with the area story.
	[Fact]
	public void AreaClearGoesToResultsWithTheAreaStory()
	{
		Battle(1, g => g.ClearStoryNo = 1);
		// WaveNo 2 and a kill count one short of GetClearTekiNum mean a single kill should clear
		// the stage.
		BM.NowStageSc.WaveNo = 2;
		BM.WDieTekiCt = BM.NowStageSc.GetClearTekiNum() - 1;
		ShootUntil(() => BM.BattleSt == EN_BATTLE_ST.AREA_CLEAR);
		Until(() => Host.ActiveScene == "ResultScene", 10);
		Do("wait 1");
		// KonkaiStoryNo 3 selects the area story, whose first character has to appear on screen.
		Assert.Equal(3, PData.KonkaiStoryNo);
		Assert.Contains("[StoryObj(Clone)]", Screen);
		Assert.Contains("StoryText: " + Texts.Story_Text[3, 0].Substring(0, 1), Screen);
	}

	// Job 18
	[Fact]
	public void TimeLimitTurnsRedWarnsAndEndsTheGame()
	{
		// HP levels 499 and 599 keep the player alive, so the time limit alone ends the game.
		Battle(3, g => { g.LvData[(int)EN_LV_KIND.HP] = 499; g.ChLvData[(int)EN_LV_KIND.HP] = 599; });
		// After 150.5 s the display reads 29 in red with the warning still off; 20 s later it
		// shows two decimals with the warning on, and 10 s more reaches 0.00 and game over.
		Do("wait 150.5");
		Assert.Contains("Time: 29", Screen);
		Assert.Equal(Color.red, BM.TimeText.color);
		Assert.False(BM.TimeWarrningObj.activeSelf);
		Do("wait 20");
		Assert.Matches(@"Time: \d\.\d\d", Screen);
		Assert.True(BM.TimeWarrningObj.activeSelf);
		Do("wait 10");
		Assert.Contains("Time: 0.00", Screen);
		Assert.Equal(EN_BATTLE_ST.GAMEOVER, BM.BattleSt);
		Assert.Contains("BGM BGM_GAMEOVER", Screen);
	}

	// Job 19
	[Fact]
	public void PauseStopsTimeUntilTapped()
	{
		Battle(3);
		Do("click BattleManager StopButtonOn");
		Assert.Contains("[PauseDialog(Clone)]", Screen);
		Assert.Equal(EN_BATTLE_ST.STOP, BM.BattleSt);
		// BattleTime must stay frozen through 2 s of STOP and advance again after the tap resumes.
		float t = BM.BattleTime;
		Do("wait 2");
		Assert.Equal(t, BM.BattleTime);
		Do("click PauseDialog(Clone) TapEvent", "wait 1");
		Assert.DoesNotContain("PauseDialog", Screen);
		Assert.Equal(EN_BATTLE_ST.BATTLE, BM.BattleSt);
		Assert.True(BM.BattleTime > t);
	}

	// Job 20
	[Fact]
	public void GameOverTapSavesAndLoadsResults()
	{
		Battle(3);
		// ReviewCt is read before the game over; a fresh Start afterwards must show it lowered by
		// one.
		int review = PData.GameData.ReviewCt;
		// No input is given, so enemies have to bring HP down to exactly 0 within 60 s.
		Until(() => BM.BattleSt == EN_BATTLE_ST.GAMEOVER, 60);
		Assert.Equal(0, BM.PlayerSc.NowHp);
		Until(() => BM.BattleSt == EN_BATTLE_ST.GAMEOVER_END, 5);
		Do("tap 540 960", "wait 1");
		Assert.Equal("ResultScene", Host.ActiveScene);
		// Battle(3) plays stage 2, which is recorded as KonkaiClearStageNo.
		Assert.Equal(2, PData.KonkaiClearStageNo);
		Start();
		Assert.Equal(review - 1, PData.GameData.ReviewCt);
	}

	// Rule: the stage to play from the clear number (one back, at least 2), 30 stages a lap.
	[Theory]
	[InlineData(1, 0, 1, "Stage0-2Obj", "序章")]
	[InlineData(2, 0, 2, "Stage1Obj", "一章")]
	[InlineData(32, 0, 31, "Stage30Obj", "三十章")]
	[InlineData(33, 1, 2, "Stage1Obj", "鬼級 一章")]
	[InlineData(40, 1, 9, "Stage8Obj", "鬼級 八章")]
	[InlineData(121, 3, 30, "Stage29Obj", "地獄級 二十九章")]
	[InlineData(122, 4, 2, "Stage1Obj", "一周目 一章")]
	public void LapAndStageFromClearNumber(int clearNo, int lap, int stage, string prefab, string title)
	{
		// Prefab and chapter run one below StageNo: stage 2 is Stage1Obj and 一章, stage 31 is
		// Stage30Obj, and stage 1 uses Stage0-2Obj and 序章.
		Battle(clearNo);
		Assert.Equal(lap, BM.ShuukaiNum);
		Assert.Equal(stage, BM.StageNo);
		Assert.NotNull(GameObject.Find(prefab + "(Clone)"));
		Assert.Contains("Stage: " + title, Screen);
	}

	// Rule: clearing stage 31 (a lap or a clear number of 32 on) raises the lap and wraps to stage 2.
	[Theory]
	[InlineData(32, "鬼級 一章")]
	[InlineData(62, "修羅級 一章")]
	public void LapWrapsAfterStage31(int clearNo, string title)
	{
		Battle(clearNo);
		int lap = BM.ShuukaiNum;
		// WaveNo 2 plus BossWaveHp0 end stage 31 at once: clear number 32 goes from lap 0 to lap 1
		// (鬼級), and 62 goes from lap 1 to lap 2 (修羅級), each back at stage 2.
		BM.NowStageSc.WaveNo = 2;
		BM.BossWaveHp0();
		Assert.Equal(EN_BATTLE_ST.STAGE_END, BM.BattleSt);
		Assert.Equal(2, BM.StageNo);
		Assert.Equal(lap + 1, BM.ShuukaiNum);
		Until(() => BM.BattleSt == EN_BATTLE_ST.BATTLE);
		Assert.NotNull(GameObject.Find("Stage1Obj(Clone)"));
		Assert.Contains("Stage: " + title, Screen);
	}

	// Rule: combo n reads multiplier n-1 (0 to 29) for attack, score and text; ten hits a colour tier, 3 at most.
	[Theory]
	[InlineData(1, 1.0f, null, 0)]
	[InlineData(2, 1.1f, "1.1倍", 0)]
	[InlineData(11, 1.55f, "1.55倍", 1)]
	[InlineData(30, 3.0f, "3.0倍", 3)]
	[InlineData(45, 3.0f, "3.0倍", 3)]
	public void ComboMultipliers(int hits, float bai, string text, int tier)
	{
		Battle(3);
		// From the rows: 11 hits read multiplier 1.55 and tier 1; from 30 hits on, the value stays
		// 3.0 and the tier 3.
		for (int i = 0; i < hits; i++) BM.PlayerSc.AddComboNum();
		Do("wait 0.5");
		Assert.Equal(bai, BM.GetComboAtkBai());
		Assert.Equal(bai, BM.GetComboScoreBai());
		// A single hit shows no combo text, so the test ends there.
		if (text == null) { Assert.DoesNotContain("HitNum", Screen); return; }
		Assert.Contains("HitNum: " + hits, Screen);
		Assert.Contains("BaiNum: " + text, Screen);
		// Top-left gradient colour of each tier, indexed by tier.
		var top = new[] { new Color(1f, 0.5f, 0.25f), new Color(0f, 0.7843f, 0.137255f), new Color(0.11765f, 0.15686f, 1f), new Color(0.78431f, 0.07843f, 1f) };
		Assert.Equal(top[tier], BM.ComboSc.HitNumText.colorGradient.topLeft);
		// After 5 s with no new hit, the combo count must be back to 0.
		Do("wait 5");
		Assert.Equal(0, BM.PlayerSc.GetComboCount());
	}

	// Rule: a kill scores its points times the combo multiplier times the point-up level.
	[Fact]
	public void KillScoreUsesComboAndPointUp()
	{
		Battle(3, g => { g.LvData[(int)EN_LV_KIND.POINT_UP] = 50; g.ChLvData[(int)EN_LV_KIND.POINT_UP] = 150; });
		for (int i = 0; i < 10; i++) BM.PlayerSc.AddComboNum();
		Until(() => Live() != null);
		// A single 1000-damage call, then the score is read at once: 120 × 1.55 × 1.5 = 279,
		// formatted with group separators.
		Live().TekeDamage(1000);
		Assert.Equal(string.Format("{0:#,##0}", 120 * 1.55 * 1.5), BM.TotalScoreText.text);
	}

	// Rule: damage is divided by defence; outside stage 0 every change is at least 5 damage.
	[Fact]
	public void DefenceDividesAndAtLeastFiveDamageOutsideStage0()
	{
		Battle(3, g => { g.LvData[(int)EN_LV_KIND.DEF] = 100; g.ChLvData[(int)EN_LV_KIND.DEF] = 200; });
		var pl = BM.PlayerSc;
		double hp = pl.NowHp;
		// DEF levels 100 and 200 halve damage: -30 costs 15, -4 would cost 2 but costs the minimum
		// 5, and +10 still costs 5, for 25 in all.
		pl.HpChange(-30, false, Vector3.zero);
		Assert.Equal(hp - 15, pl.NowHp, 6);
		pl.HpChange(-4, false, Vector3.zero);
		Assert.Equal(hp - 20, pl.NowHp, 6);
		pl.HpChange(10, false, Vector3.zero);
		Assert.Equal(hp - 25, pl.NowHp, 6);

		// Entered without Battle's fields, so here the 5-damage minimum is absent: -4 costs 2, and
		// +10 heals back to MaxHp.
		Start();
		Do("wait 5");
		PData.GameData.LvData[(int)EN_LV_KIND.DEF] = 100; PData.GameData.ChLvData[(int)EN_LV_KIND.DEF] = 200;
		Do("click TitleManager BattleSceneView", "wait 1");
		pl = BM.PlayerSc;
		pl.HpChange(-4, false, Vector3.zero);
		Assert.Equal(pl.MaxHp - 2, pl.NowHp, 6);
		pl.HpChange(10, false, Vector3.zero);
		Assert.Equal(pl.MaxHp, pl.NowHp);
	}
}
