/*
 * Drives the result scene that follows a game over. Arrive gives a fresh game a run's score, best
 * and any extra data, saves it, and loads ResultScene. Tests then click through with Do and read
 * three sources: the rendered Screen text, the host's Printed output (store, ad and URL requests),
 * and Reloaded, which restarts the game to show what was saved. The cases cover the reaction and
 * mode icons, story playback, upgrades, paid purchases and their failures, video rewards, the
 * review prompt, the how-to-play pages, leaving the scene, and level clamping and repair.
 */
using System;
using System.IO;
using NCMB;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ResultTests : Play
{
	// A player back from a game over: the run's points added as SetResultStageData does, then the scene it loads.
	void Arrive(long score, long best = 0, Action<GameDataClass> set = null, params string[] options)
	{
		Start(options);
		Do("wait 5");
		var g = PData.GameData;
		// TutorialSt is set before the callback, so a test can still lower it, as the
		// first-game-over tutorial does.
		g.TutorialSt = 3;
		// The best is raised to at least the run's score. For example, Arrive(100) saves MaxPoint
		// 100.
		if (best < score) best = score;
		g.MaxPoint = best;
		PData.KonkaiPoint = score;
		PData.AddPoint(score);
		// -1 means no story plays unless the callback sets one.
		PData.KonkaiStoryNo = -1;
		set?.Invoke(g);
		// KonkaiStageNo is copied after the callback, so any StageClearNo the callback sets is
		// carried into it.
		PData.KonkaiStageNo = g.StageClearNo;
		// The save happens before the scene loads, so everything read from disk afterwards starts
		// from this state.
		PData.SaveData();
		Host.LoadScene("ResultScene");
		Do("wait 1");
	}

	// The save as the next start loads it.
	GameDataClass Reloaded()
	{
		// Restarting on the same data folder means GameData holds only what was written to disk.
		Start();
		return PData.GameData;
	}

	static void OtherPlayer(long score)
	{
		var o = new NCMBObject("HighScore");
		// Unlike a bare record, each one has a name, so the ranking sees a complete entry.
		o["Name"] = "other" + score;
		o["Score"] = score;
		o.SaveAsync();
	}

	// Job 21
	[Fact]
	public void ResultShowsPointsRankAndReaction()
	{
		Start();
		OtherPlayer(3000);
		OtherPlayer(2000);
		Do("wait 5");
		// Sign-in with a score of 0 sits behind 3000 and 2000, giving rank 3.
		Assert.Equal(3, PData.GameData.Ranking);
		PData.GameData.MaxPoint = 2500;
		PData.KonkaiPoint = 2500;
		PData.AddPoint(2500);
		PData.GameData.TutorialSt = 3;
		PData.GameData.StageClearNo = PData.KonkaiStageNo = 40;
		PData.KonkaiStoryNo = -1;
		Host.LoadScene("ResultScene");
		Do("wait 1");
		string s = Screen;
		// With 2500, only 3000 is ahead, so rank 2. That beats the sign-in rank of 3, hence the
		// rank-up line; stage 40 shows mode icon 0.
		foreach (var line in new[] { "ThisRun: 2,500", "Held: 2,500", "Best: 2,500", "Rank: 2", "RankUp: ランクアップ!", "Mode: [Mode0]", "HighScore: ハイスコア!", "ReactHigh" })
			Assert.Contains(line, s);
		Assert.Contains("\"Score\": 2500", File.ReadAllText(Path.Combine(Data, "ncmb.json")));
	}

	[Theory]
	[InlineData(1000, 1000, 0, 0, "ReactHigh", null)]
	[InlineData(501, 1000, 62, 0, "ReactNormal", "Mode1")]
	[InlineData(500, 1000, 40, 92, "ReactPoor", "Mode2")]
	[InlineData(500, 1000, 122, 0, "ReactPoor", "Mode3")]
	public void ReactionAndModeIcon(long score, long best, int cleared, int reached, string react, string mode)
	{
		// A score equal to the best reacts High. Against a best of 1000, 501 reacts Normal and 500
		// reacts Poor. The mode icon follows the stages: none for 0, Mode1 for 62, Mode2 when 92
		// was reached, Mode3 for 122.
		Arrive(score, best, g => { g.StageClearNo = cleared; PData.KonkaiClearStageNo = reached; });
		string s = Screen;
		Assert.Contains("  " + react + ":", s);
		// Exactly one reaction line may appear.
		Assert.Single(new[] { "ReactHigh:", "ReactNormal:", "ReactPoor:" }, r => s.Contains(r));
		if (mode == null) Assert.DoesNotContain("Mode:", s);
		else Assert.Contains("Mode: [" + mode + "]", s);
	}

	// Job 22
	[Fact]
	public void AreaClearStoryPlaysThenResults()
	{
		// Story 3 is newer than the cleared story 2, so it plays over the results before they
		// show.
		Arrive(100, 0, g => { g.ClearStoryNo = 2; PData.KonkaiStoryNo = 3; });
		Assert.Contains("[StoryObj(Clone)]", Screen);
		Assert.Contains("BGM BGM_STORY", Screen);
		Do("click ResultManager NextButtonOn", "click StoryObj(Clone) SkipButtonOn", "wait 1");
		Assert.Equal("ResultScene", Host.ActiveScene);
		Assert.DoesNotContain("StoryObj", Screen);
		Assert.Contains("BGM BGM_RESULT", Screen);
		// Once the story ends, story 3 is saved as cleared.
		Assert.Equal(3, Reloaded().ClearStoryNo);
	}

	[Fact]
	public void FirstGameOverStoryGuidesThroughUpgrades()
	{
		Arrive(100, 0, g => g.TutorialSt = 2);
		// Each click is preceded by a 3 s wait so the story's current page is ready to take it.
		void Step(params string[] ms) { foreach (var m in ms) Do("wait 3", "click StoryObj(Clone) " + m); }
		Step("OnTap", "TutoKyoukaButtonOn");
		Assert.Contains("[Upgrade(Clone)]", Screen);
		Step("OnTap", "TutoUpButtonOn", "OnTap", "TutoUpButtonOn");
		Assert.Equal(new[] { 1, 1 }, PData.GameData.LvData[..2]);
		// Two upgrades at 30 each bring the 100 points down to 40, and ATK and DEF both reach
		// level 1.
		Assert.Equal(40, PData.GameData.Point);
		Step("OnTap", "OnTap", "TutoModoruButtonOn");
		Assert.DoesNotContain("Upgrade(Clone)", Screen);
		Step("OnTap", "OnTap", "OnTap");
		Do("wait 1");
		Assert.DoesNotContain("StoryObj", Screen);
		Assert.Contains("Held: 40", Screen);
		// Finishing the tutorial stores state 3, the value Arrive sets for a player past it.
		Assert.Equal(3, Reloaded().TutorialSt);
	}

	// Job 23
	[Fact]
	public void UpgradeSpendsPointsAndRaisesLevel()
	{
		Arrive(100);
		Do("click ResultManager UpGradeButtonOn");
		string s = Screen;
		// Displayed levels are one above LvData, so LvData 0 shows as level 1. TAMANUM is dimmed
		// because its next level costs more than the 100 points.
		foreach (var line in new[] { "UpPoints: 100", "UpATKLv: 1", "UpATKCost: 30", "UpATKOsusume", "UpTAMANUM: dimmed" })
			Assert.Contains(line, s);
		Do("click UpATK UpgradeButtonOn", "click UpTAMANUM UpgradeButtonOn");
		s = Screen;
		// Once ATK's price rises to 50, the recommendation moves to DEF. The dimmed TAMANUM click
		// changed nothing.
		foreach (var line in new[] { "UpPoints: 70", "UpATKLv: 2", "UpATKCost: 50", "UpDEFOsusume" })
			Assert.Contains(line, s);
		Assert.DoesNotContain("UpATKOsusume", s);
		Do("click Upgrade(Clone) KakinButtonOn");
		Assert.Contains("KakinATKLv: 2", Screen);
		Assert.DoesNotContain("UpATKLv", Screen);
		Do("click Upgrade(Clone) BackButton");
		Assert.Contains("Held: 70", Screen);
		Assert.DoesNotContain("Upgrade(Clone)", Screen);
		var g = Reloaded();
		// Only the single ATK upgrade was saved.
		Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0 }, g.LvData);
		Assert.Equal(70, g.Point);
	}

	// Job 24
	[Fact]
	public void ShopPurchaseIsDeclinedByStore()
	{
		Arrive(100);
		Do("click ResultManager UpGradeButtonOn", "click Upgrade(Clone) KakinButtonOn", "click KakinATK KakinButtonOn");
		// The request reaches the store, which declines it. The declined purchase leaves the level
		// at 0.
		Assert.Contains("[store] purchase requested: kannagi_lvup_atk_15.com.elvirix", Printed.ToString());
		Do("wait 2");
		Assert.Contains("[popup KakinDialog(Clone)]", Screen);
		Assert.Contains("Setumei: 支払いに問題が発生しました。", Screen);
		Assert.Equal(0, PData.GameData.LvData[0]);
	}

	[Fact]
	public void ShopRefusesOfflineAndIgnoresMaxedBar()
	{
		// SetLvData is used so the check copy stays valid. Level 2 is the TAMA_NUM maximum.
		Arrive(100, 0, g => PData.SetLvData(EN_LV_KIND.TAMA_NUM, 2));
		Do("click ResultManager UpGradeButtonOn", "click Upgrade(Clone) KakinButtonOn");
		Assert.Contains("KakinTAMANUM: dimmed", Screen);
		Assert.Contains("KakinTAMANUMMax: MAX", Screen);
		Do("click KakinTAMANUM KakinButtonOn");
		Assert.DoesNotContain("[popup", Screen);
		// Offline, the shop shows a network message and never asks the store for anything.
		Do("net off", "click KakinHP KakinButtonOn", "wait 2");
		Assert.Contains("Setumei: ネットワークに / 接続できません。 / 通信状態を確認して下さい。", Screen);
		Assert.DoesNotContain("[store]", Printed.ToString());
	}

	[Theory]
	[InlineData(PurchaseFailureReason.PurchasingUnavailable, false, "購入機能が利用できません。 / 機能制限を確認して下さい。")]
	[InlineData(PurchaseFailureReason.DuplicateTransaction, false, "新たに購入をリクエストしましたが、すでに購入処理中でした。")]
	[InlineData(PurchaseFailureReason.ProductUnavailable, false, "購入できる商品ではありません。")]
	[InlineData(PurchaseFailureReason.SignatureInvalid, false, "課金レシートのシグネチャ検証に失敗しました。")]
	[InlineData(PurchaseFailureReason.UserCancelled, false, "購入は キャンセル / されました。")]
	[InlineData(PurchaseFailureReason.PaymentDeclined, false, "支払いに問題が発生しました。")]
	[InlineData(PurchaseFailureReason.Unknown, false, "問題が発生しました。 / 購入を中止します。")]
	[InlineData(PurchaseFailureReason.Unknown, true, "ネットワークに接続できません。 / 通信状態を確認して下さい。")]
	public void PurchaseFailureMessages(PurchaseFailureReason reason, bool offline, string message)
	{
		Arrive(100);
		if (offline) Do("net off");
		// Calls the purchase-failure callback directly. Each reason maps to its own message,
		// except that Unknown while offline shows the network message instead.
		Find<Purchaser>().OnPurchaseFailed(new Product("kannagi_lvup_hp_1.com.elvirix", ProductType.Consumable), reason);
		Do("wait 0.1");
		Assert.Contains("[popup KakinDialog(Clone)]", Screen);
		// The trailing newline makes sure the message is the whole line and not just its start.
		Assert.Contains("Setumei: " + message + "\n", Screen);
	}

	/// <summary>
	/// The placeholder is filled with string.Replace. string.Format would reject the JSON braces
	/// around it.
	/// </summary>
	const string Receipt = "{\"productID\":\"{0}\",\"purchaseDate\":\"2024-05-01T10:00:00Z\",\"transactionID\":\"GPA.1\"}";

	[Theory]
	[InlineData("kannagi_lvup_all.com.elvirix", new[] { 15, 15, 1, 3, 1, 1, 0 }, "KakinATKLv: 16", "珠威力が 15 上昇しました。 / 防御力が")]
	[InlineData("kannagi_lvup_tama_1.com.elvirix", new[] { 0, 0, 0, 0, 0, 0, 1 }, "KakinTAMANUMLv: 2", "ヒエの珠数が 1 上昇しました。")]
	public void PaidPurchaseAppliesLevels(string id, int[] levels, string bar, string message)
	{
		Arrive(100);
		Do("click ResultManager UpGradeButtonOn", "click Upgrade(Clone) KakinButtonOn");
		// With a readable receipt, the full pack adds 15 to ATK and shows 16 on the bar, since
		// displayed levels are one higher.
		var result = Find<Purchaser>().ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.Consumable, Receipt.Replace("{0}", id))));
		Do("wait 0.1");
		Assert.Equal(PurchaseProcessingResult.Complete, result);
		Assert.Contains("[popup KakinDialog(Clone)]", Screen);
		Assert.Contains(bar, Screen);
		Assert.Contains("Setumei: " + message, Screen);
		// The levels are checked after a reload, so the purchase must also have been saved.
		Assert.Equal(levels, Reloaded().LvData);
	}

	[Fact]
	public void UnreadableReceiptShowsFailure()
	{
		Arrive(100);
		Find<Purchaser>().ProcessPurchase(new PurchaseEventArgs(new Product("kannagi_lvup_all.com.elvirix", ProductType.Consumable, "not a receipt")));
		Do("wait 0.1");
		Assert.Contains("Setumei: 処理に失敗しました。", Screen);
		// A receipt that cannot be read adds no levels, even after a reload.
		Assert.Equal(new int[7], Reloaded().LvData);
	}

	// Job 25
	[Fact]
	public void PresentVideoAddsPoints()
	{
		// A MovieKoukokuCt of 0 brings up the video offer as soon as the results open. With a best
		// of 300, the offer is 600 points.
		Arrive(100, 300, g => g.MovieKoukokuCt = 0);
		Assert.Contains("[popup DougaDialog(Clone)]", Screen);
		Assert.Contains("Title: 600", Screen);
		Do("click DougaDialog(Clone) Button1", "wait 2");
		Assert.Contains("[ad] video finished", Printed.ToString());
		Assert.Contains("Held: 700", Screen);
		var g = Reloaded();
		Assert.Equal(700, g.Point);
		// After the video, the points are 100 plus 600, and MovieKoukokuCt has moved from 0 to 3.
		Assert.Equal(3, g.MovieKoukokuCt);
	}

	[Fact]
	public void PresentVideoOfflineShowsNetworkError()
	{
		Arrive(100, 300, g => g.MovieKoukokuCt = 0);
		Do("net off", "click DougaDialog(Clone) Button1");
		Assert.Contains("[popup ErrorDialog(Clone)]", Screen);
		Assert.Contains("Title: 通信異常", Screen);
		// An offline attempt shows the error dialog and leaves the points at the 100 the run
		// earned.
		Assert.Equal(100, PData.GameData.Point);
	}

	[Theory]
	[InlineData(5, "DougaBonusDialog", 1200, 0)]
	[InlineData(10, "DougaBonusDialog", 1200, 50)]
	[InlineData(0, "DougaBonusDialog", 600, 50)]
	public void VideoPointRule(int watched, string dialog, int points, int reviewCt)
	{
		// MovieMitaCt sets the offer: 5 or 10 videos watched give 1200 points and 0 gives 600.
		// Only the case with 5 changes ReviewCt from its default of 50.
		Arrive(100, 300, g => { g.MovieKoukokuCt = 0; g.MovieMitaCt = watched; });
		Assert.Contains("[popup " + dialog + "(Clone)]", Screen);
		Do("click " + dialog + "(Clone) Button1", "wait 2");
		Assert.Equal(100 + points, PData.GameData.Point);
		Assert.Equal(reviewCt, PData.GameData.ReviewCt);
	}

	// Job 26
	[Theory]
	[InlineData("Android", 0, -1, "OpenURL market://details?id=com.examplestudio.kannagi")]
	[InlineData("IPhonePlayer", 0, -1, "OpenURL itms-apps://itunes.apple.com/")]
	[InlineData("Android", 1, 10, null)]
	[InlineData("Android", 2, -1, null)]
	public void ReviewRequest(string platform, int button, int reviewCt, string url)
	{
		// A ReviewCt of 0 brings up the review prompt, and the platform option decides which store
		// URL the first button opens.
		Arrive(100, 0, g => g.ReviewCt = 0, "--platform", platform);
		Assert.Contains("[popup ReviewDialog(Clone)]", Screen);
		Do("click ReviewDialog(Clone) Button" + button);
		if (url != null) Assert.Contains(url, Printed.ToString());
		else Assert.DoesNotContain("OpenURL", Printed.ToString());
		// Button0 and Button2 store -1, and Button1 stores 10.
		Assert.Equal(reviewCt, Reloaded().ReviewCt);
	}

	// Job 27
	[Fact]
	public void HowToPlayPages()
	{
		Arrive(100);
		Do("click ResultManager AsobikataButtonOn", "wait 0.5");
		Assert.Contains("AsobiTitle: 移動してみよう", Screen);
		Assert.Contains("AsobiVideo: video Asobikata0", Screen);
		// The first page has no back button.
		Assert.DoesNotContain("AsobiBack", Screen);
		Do("click Asobikata(Clone) NextButtonOn", "click Asobikata(Clone) NextButtonOn", "click Asobikata(Clone) NextButtonOn");
		string s = Screen;
		Assert.Contains("AsobiTitle: 巨体な悪霊を倒そう", s);
		// Page four shows an image and text instead of a video.
		Assert.Contains("AsobiImage: [Asobikata0]", s);
		Assert.Contains("AsobiText: 強敵ゲージを０にすると、", s);
		Assert.DoesNotContain("AsobiVideo", s);
		Do("click Asobikata(Clone) ModoruButtonOn");
		// Going back from page four shows page three's video.
		Assert.Contains("AsobiVideo: video Asobikata2", Screen);
		Do("click Asobikata(Clone) CloseButtonOn", "click ResultManager UpGradeButtonOn");
		Assert.DoesNotContain("Asobikata(Clone)", Screen);
		Assert.Contains("[Upgrade(Clone)]", Screen);
	}

	// Job 28
	[Theory]
	[InlineData("NextButtonOn", "MainScene", false)]
	[InlineData("BackButtonOn", "TitleScene", true)]
	public void LeaveResults(string button, string scene, bool interstitial)
	{
		Arrive(100);
		Do("click ResultManager " + button, "wait 3");
		Assert.Equal(scene, Host.ActiveScene);
		// Next goes to MainScene without an ad; Back returns to TitleScene and shows an
		// interstitial on the way.
		Assert.Equal(interstitial, Printed.ToString().Contains("[ad] interstitial shown"));
	}

	// SetLvData and ChangeLvData clamp to 0..MaxLvNum and first repair a level that lost its check copy.
	[Fact]
	public void LevelBoundsAndRepair()
	{
		Start();
		var p = PData;
		p.SetLvData(EN_LV_KIND.ATK, 600);
		p.SetLvData(EN_LV_KIND.HP, -3);
		p.SetLvData(EN_LV_KIND.POINT_UP, 199);
		p.ChangeLvData(EN_LV_KIND.TAMA_NUM, 5);
		p.ChangeLvData(EN_LV_KIND.DEF, -1);
		p.ChangeLvData(EN_LV_KIND.TAMA_RANGE, 41);
		p.SetLvData(EN_LV_KIND.TAMA_POWER, 10);
		p.GameData.LvData[5] = 30;
		p.ChangeLvData(EN_LV_KIND.TAMA_POWER, 1);
		// ATK 600 clamps to 499, HP -3 to 0, TAMA_NUM 0+5 to 2, DEF 0-1 to 0, and TAMA_RANGE 0+41
		// to 40. The tampered TAMA_POWER 30 is first restored to 10 from its check copy, then
		// raised to 11.
		Assert.Equal(new[] { 499, 0, 0, 199, 40, 11, 2 }, p.GameData.LvData);
		Assert.Equal(new[] { 599, 100, 100, 299, 140, 111, 102 }, p.GameData.ChLvData);
	}

	// CheckStoreNew: the results' upgrade badge; CheckOsusume: the mark on the cheapest of ATK and DEF.
	[Theory]
	[InlineData(29, new[] { 0, 0, 0, 0, 0, 0, 0 }, false, false, false)]
	[InlineData(30, new[] { 0, 0, 0, 0, 0, 0, 0 }, true, true, true)]
	[InlineData(45, new[] { 1, 0, 0, 0, 0, 0, 0 }, true, false, true)]
	[InlineData(80, new[] { 499, 499, 40, 198, 40, 40, 2 }, false, false, false)]
	[InlineData(5990, new[] { 499, 499, 40, 198, 40, 40, 2 }, true, false, false)]
	[InlineData(850, new[] { 41, 499, 40, 199, 40, 40, 2 }, true, true, false)]
	public void StoreBadgeAndRecommendation(long points, int[] levels, bool badge, bool atk, bool def)
	{
		// The callback sets every level through SetLvData so each check copy matches. Points start
		// from 0, so the run's score is the whole balance.
		Arrive(points, 0, g => { for (int i = 0; i < 7; i++) PData.SetLvData((EN_LV_KIND)i, levels[i]); });
		// 29 points cannot pay the first 30-point upgrade but 30 can. With maxed bars, the
		// POINT_UP level costs more than 80 and no more than 5990.
		Assert.Equal(badge, Screen.Contains("KyoukaNew:"));
		Do("click ResultManager UpGradeButtonOn");
		Assert.Equal(atk, Screen.Contains("UpATKOsusume"));
		// At equal levels, ATK and DEF are both marked. At 45 points with ATK at 1, only the
		// cheaper DEF is marked, and a maxed bar is never marked.
		Assert.Equal(def, Screen.Contains("UpDEFOsusume"));
	}
}
