/*
 * Tests the title screen through the Play base class. Each test starts the game, sometimes with
 * options such as --offline, --language or --platform, and runs a script of waits, clicks, sent
 * messages and network switches. It then checks the rendered Screen text, the Printed log and the
 * saved PData.GameData. Three helpers are shared: one edits a save between two starts, one counts
 * active scene objects by name, and one counts a logged phrase. Several tests call Start a second
 * time, so a value is checked after saving and loading rather than only in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TitleTests : Play
{
	// A save prepared by a first start, then a fresh start on it.
	void StartWith(Action<GameDataClass> set, params string[] options)
	{
		// The first start produces a save to edit. SaveData must run before the second start, or
		// the edits would not be on disk for that start to load.
		Start();
		set(PData.GameData);
		PData.SaveData();
		Start(options);
	}

	/// <summary>
	/// Only objects active in the hierarchy count, so an inactive copy with the same name does not.
	/// The singleton checks and the story-row counts both depend on this.
	/// </summary>
	static int Active(string name) => Host.SceneObjects().Count(g => g.activeInHierarchy && g.name == name);
	/// <summary>
	/// Regex.Escape makes brackets and parentheses in the phrase match literally. "[ad]
	/// interstitial shown" is therefore counted as text rather than read as a character class.
	/// </summary>
	int PrintedCount(string what) => Regex.Matches(Printed.ToString(), Regex.Escape(what)).Count;

	// Job 1
	[Fact]
	public void StartUpLoadsSaveAndUnlocksTitle()
	{
		Start();
		// The five-second wait, used by most tests before clicking, lets the opening animation
		// finish so the buttons are unlocked.
		Do("wait 5");
		Assert.Equal(50, PData.GameData.ReviewCt);
		Assert.False(Find<TitleManagerScript>().ButtonLock);
		Assert.Null(GameObject.Find("Fade"));
		Assert.Contains("BGM BGM_OPENING", Screen);
		Assert.Contains("banner: banner 320x50 at top", Screen);
		Assert.True(File.Exists(Path.Combine(Data, "AE_image.jpg")));
		Assert.True(SingletonMonoBehaviour<GameManagerScript>.Instance.GameCenterOn);
		Assert.False(string.IsNullOrEmpty(PData.GameData.RankingID));
		Assert.Equal(1, PData.GameData.Ranking);

		// Changing a loaded value, saving and restarting checks that start-up keeps an existing
		// save. ReviewCt stays 7 instead of going back to the fresh-save 50.
		PData.GameData.ReviewCt = 7;
		PData.SaveData();
		Start();
		Assert.Equal(7, PData.GameData.ReviewCt);
	}

	[Fact]
	public void ManagersComeUpOnceAcrossSceneLoads()
	{
		Start();
		Do("wait 1");
		var gm = SingletonMonoBehaviour<GameManagerScript>.Instance;
		var pd = PData;
		// Reloading the title scene runs its start-up again. Each manager must still be active
		// exactly once, and the singletons must be the same instances as before.
		Host.LoadScene("TitleScene");
		Do("wait 1");
		foreach (var name in new[] { "GameManager", "PlayerDataManager", "SoundManager", "AdManager", "PurchaserObj", "ShareManager", "GTextData" })
			Assert.Equal(1, Active(name));
		Assert.Same(gm, SingletonMonoBehaviour<GameManagerScript>.Instance);
		Assert.Same(pd, PData);
	}

	// The title buttons wait for the opening animation and stay locked while settings are open.
	[Fact]
	public void TitleButtonsLockedUntilAnimationEndsAndWhileSettingsOpen()
	{
		Start();
		// At one second the animation is still running, so both clicks are ignored and no settings
		// dialog opens.
		Do("wait 1", "click TitleManager MenuView", "click TitleManager SpecialButtonOn");
		Assert.DoesNotContain("[SettingDialog(Clone)]", Screen);
		// By five seconds the settings dialog opens and locks the title. The more-apps and start
		// clicks that follow do nothing.
		Do("wait 4", "click TitleManager MenuView", "click TitleManager SpecialButtonOn", "click TitleManager BattleSceneView");
		Assert.DoesNotContain("OpenURL", Printed.ToString());
		// Closing the dialog releases the lock. Exactly one URL opened then shows the earlier
		// locked click was dropped, not queued.
		Do("click SettingDialog(Clone) CloseDialog", "click TitleManager SpecialButtonOn");
		Assert.Equal(1, PrintedCount("OpenURL"));
		// Start was clicked while locked, so two seconds later there is still no scene change.
		Do("wait 2");
		Assert.Equal("TitleScene", Host.ActiveScene);
	}

	// Job 2
	[Fact]
	public void SettingsMuteLinksAndClose()
	{
		Start();
		Do("wait 5", "click TitleManager MenuView");
		Assert.Contains("SoundLabel: 音を消す", Screen);
		// Muting flips the label, marks the playing BGM as muted and sets mute on every
		// AudioSource on the sound manager.
		Do("click SettingDialog(Clone) SoundButtonOn");
		Assert.Contains("SoundLabel: 音を出す", Screen);
		Assert.Contains("BGM BGM_OPENING (muted)", Screen);
		Assert.All(Find<SoundManager>().GetComponents<AudioSource>(), s => Assert.True(s.mute));
		Do("click SettingDialog(Clone) TwitterButtonOn", "click SettingDialog(Clone) SiteButtonOn", "click SettingDialog(Clone) HttpJumpButtonOn");
		Assert.Contains("OpenURL https://twitter.com/sample_studio_dev", Printed.ToString());
		Assert.Contains("OpenURL http://www.studio-site.example/kannagi.html", Printed.ToString());
		Assert.Contains("OpenURL http://www.studio-site.example/privacy_policy.html", Printed.ToString());
		Do("click SettingDialog(Clone) CloseDialog");
		Assert.DoesNotContain("[SettingDialog(Clone)]", Screen);
		Assert.False(Find<TitleManagerScript>().ButtonLock);

		// A plain restart still plays the BGM muted, so the mute setting was saved.
		Start();
		Do("wait 1");
		Assert.Contains("BGM BGM_OPENING (muted)", Screen);
	}

	// Job 3 (offline, the rewards service reports an error); the story list returns to the same dialog.
	[Fact]
	public void SettingsWithoutPortalAfterRewardsError()
	{
		Start("--offline");
		// Offline, the menu opens the second dialog variant instead of the first.
		Do("wait 5", "click TitleManager MenuView");
		Assert.Contains("[SettingDialog2(Clone)]", Screen);
		Assert.DoesNotContain("[SettingDialog(Clone)]", Screen);
		// Closing the story list returns to the variant it was opened from, not the default
		// dialog.
		Do("click SettingDialog2(Clone) KaisouButtonOn", "click StorySelect(Clone) CloseButton");
		Assert.Contains("[SettingDialog2(Clone)]", Screen);
		Do("click SettingDialog2(Clone) SoundButtonOn", "click SettingDialog2(Clone) CloseDialog");
		Assert.True(PData.GameData.SoundMute);
		Assert.False(Find<TitleManagerScript>().ButtonLock);
	}

	// Job 4
	[Fact]
	public void StoryReplayTypesTapsNextSkipAndClose()
	{
		Start();
		// ClearStoryNo is set after Start but before the list opens, and the list then shows
		// stories 0 and 1.
		PData.GameData.ClearStoryNo = 1;
		Do("wait 5", "click TitleManager MenuView", "click SettingDialog(Clone) KaisouButtonOn");
		Assert.Contains("StoryTitle: 序章　風の村", Screen);
		Assert.Contains("StoryTitle: ボスの影", Screen);
		Do("click StoryBar(Clone) Button0", "wait 0.2");
		Assert.Contains("BGM BGM_STORY", Screen);
		Assert.DoesNotContain("StoryTitle", Screen);
		// After 0.2 seconds only one to four characters of the first line are showing. The first
		// tap completes the line.
		Assert.Matches("StoryText: 風.{1,4}\n", Screen);
		Do("click ReadStory(Clone) OnTap");
		Assert.Contains("StoryText: 風の村に、魔物の群れがやってきた！", Screen);
		Assert.Contains("TouchLabel", Screen);
		// A tap with no wait between shows the line; after three seconds a further tap brings the
		// last line, where Next appears.
		Do("click ReadStory(Clone) OnTap", "wait 3", "click ReadStory(Clone) OnTap");
		Assert.Contains("StoryText: 風の力で玉を飛ばして、魔物をたおそう。", Screen);
		Assert.Contains("Next: 次へ", Screen);
		// Skip jumps to the last line of story 1. Story 2 is not cleared, so Next is gone.
		Do("click ReadStory(Clone) NextButtonOn", "click ReadStory(Clone) SkipButtonOn");
		Assert.Contains("StoryText: ボスのお出ましだ。気をつけて！", Screen);
		Assert.DoesNotContain("Next: 次へ", Screen);
		// Closing the reader returns to the list and switches the BGM back to the opening track.
		Do("click ReadStory(Clone) CloseButtonOn");
		Assert.Contains("StoryTitle: ボスの影", Screen);
		Assert.Contains("BGM BGM_OPENING", Screen);
		Do("click StorySelect(Clone) CloseButton");
		Assert.Contains("[SettingDialog(Clone)]", Screen);
	}

	// The list shows stories 0..ClearStoryNo, at most 37 rows, or the no-story text.
	[Theory]
	[InlineData(0, 0)]
	[InlineData(3, 4)]
	[InlineData(40, 37)]
	public void StoryListRows(int cleared, int rows)
	{
		// Rows follow the data: cleared 3 gives stories 0 to 3, four rows, and 40 is capped at 37
		// rows. Cleared 0 lists no rows and shows the no-story text.
		Start();
		PData.GameData.ClearStoryNo = cleared;
		Do("wait 5", "click TitleManager MenuView", "click SettingDialog(Clone) KaisouButtonOn");
		Assert.Equal(rows, Active("StoryBar(Clone)"));
		Assert.Equal(rows == 0, Screen.Contains("NoStory: 読み返せるストーリーはありません"));
	}

	// Next only while the following story is cleared and below 37; boss, opening or story BGM by story.
	[Theory]
	[InlineData(5, 9, "BGM_STORY", true)]
	[InlineData(9, 9, "BGM_STORY", false)]
	[InlineData(24, 30, "BGM_BOSS", true)]
	[InlineData(35, 40, "BGM_BOSS", true)]
	[InlineData(36, 40, "BGM_OPENING", false)]
	public void StoryReaderNextAndBgm(int story, int cleared, string bgm, bool next)
	{
		// Traced through the data: story 5 with 9 cleared has Next because 6 is cleared, while
		// story 9 with 9 cleared has none. Stories 24 and 35 play the boss BGM. Story 36 plays the
		// opening BGM and has no Next, because 37 is not below 37.
		Start();
		PData.GameData.ClearStoryNo = cleared;
		Do("wait 5", "click TitleManager MenuView", "click SettingDialog(Clone) KaisouButtonOn", "click StorySelect(Clone) BarButtonOn " + story);
		Assert.Contains("BGM " + bgm, Screen);
		Do("click ReadStory(Clone) SkipButtonOn");
		Assert.Equal(next, Screen.Contains("Next: 次へ"));
		Assert.Contains("Close: 閉じる", Screen);
	}

	// Job 5
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Leaderboard(bool offline)
	{
		// Offline, the leaderboard is replaced by an OK popup asking the player to log in.
		Start(offline ? new[] { "--offline" } : new string[0]);
		Do("wait 5", "click TitleManager ViewLeaderButton");
		Assert.Equal(!offline, Printed.ToString().Contains("Leaderboard shown"));
		Assert.Equal(offline, Screen.Contains("[popup OKDialog(Clone)]"));
		if (offline) Assert.Contains("Setumei: GameCenterへ / ログインして下さい。", Screen);
	}

	// Job 6
	[Fact]
	public void ShareOpensSheetWithTextAndImage()
	{
		Start();
		// The sheet carries the share text and an image file that exists on disk.
		Do("wait 5", "click TitleManager SharButtonOn", "wait 0.1");
		Assert.Contains("share: 超爽快!和風吹っ飛ばしアクション「かんなぎ少女」 #かんなぎ少女", Screen);
		Assert.Contains("AE_image.jpg (exists)", Printed.ToString());
	}

	// A title share posted to Twitter earns nothing.
	[Fact]
	public void TitleShareGrantsNoReward()
	{
		Start();
		// Two seconds let this ordinary share post. The reward flag and level stay unchanged, and
		// the present button stays shown.
		Do("wait 5", "click TitleManager SharButtonOn", "wait 2");
		Assert.Contains("[share] posted to Twitter", Printed.ToString());
		Assert.False(PData.GameData.TwitterPresentFlg);
		Assert.Equal(0, PData.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM]);
		Assert.Contains("TwitterPresent: プレゼント", Screen);
	}

	// Job 7
	[Fact]
	public void ShareRewardGrantsOneTamaNumLevel()
	{
		Start();
		// The present button launches a native share activity rather than the share sheet.
		Do("wait 5", "click TitleManager TwitterPresentButton");
		Assert.Contains("AndroidJavaClass raltedex.twitter.TwShare.LaunchTwitterActivity(", Printed.ToString());
		// Sending ON simulates a completed post. It grants the reward, hides the button and shows
		// the OK popup.
		Do("send TwitterController OnTwitterResult ON");
		Assert.Contains("Setumei: プレゼントを受け取りました。", Screen);
		Assert.DoesNotContain("TwitterPresent", Screen);
		// The popup keeps the title locked until it is dismissed.
		Assert.True(Find<TitleManagerScript>().ButtonLock);
		Do("click OKDialog(Clone) Button0");
		Assert.False(Find<TitleManagerScript>().ButtonLock);

		// After a restart the flag and the level of 1 are still there, and the button stays
		// hidden.
		Start();
		Do("wait 1");
		Assert.True(PData.GameData.TwitterPresentFlg);
		Assert.Equal(1, PData.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM]);
		Assert.DoesNotContain("TwitterPresent", Screen);
	}

	// Once granted, the button only hides itself: no second share.
	[Fact]
	public void ShareRewardGrantedOnce()
	{
		Start();
		Do("wait 5", "click TitleManager TwitterPresentButton", "send TwitterController OnTwitterResult ON", "click OKDialog(Clone) Button0");
		// The hidden button is forced back on. A second click only hides it again, so the launch
		// count stays 1 and the level stays 1.
		Find<TitleManagerScript>().TwitterPresentObj.SetActive(true);
		Do("click TitleManager TwitterPresentButton");
		Assert.Equal(1, PrintedCount("LaunchTwitterActivity"));
		Assert.DoesNotContain("TwitterPresent", Screen);
		Assert.Equal(1, PData.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM]);
	}

	[Theory]
	[InlineData("NON")]
	[InlineData("CANCEL")]
	public void ShareRewardNotGrantedWithoutTweet(string result)
	{
		Start();
		// A NON or CANCEL result grants nothing and shows no popup, and the button remains.
		Do("wait 5", "click TitleManager TwitterPresentButton", "send TwitterController OnTwitterResult " + result);
		Assert.False(PData.GameData.TwitterPresentFlg);
		Assert.Equal(0, PData.GameData.LvData[(int)EN_LV_KIND.TAMA_NUM]);
		Assert.DoesNotContain("[popup", Screen);
		Assert.Contains("TwitterPresent: プレゼント", Screen);
	}

	[Fact]
	public void ShareRewardOfflinePressShowsNetworkPopup()
	{
		Start();
		// The network is cut after start-up, so the press shows the network-error popup and never
		// launches the activity.
		Do("wait 5", "net off", "click TitleManager TwitterPresentButton");
		Assert.Contains("Title: 通信異常", Screen);
		Assert.DoesNotContain("LaunchTwitterActivity", Printed.ToString());
	}

	// The present button: not granted, Japanese, online and LvData[6] < 2.
	[Theory]
	[InlineData(false, "Japanese", false, 1, true)]
	[InlineData(true, "Japanese", false, 0, false)]
	[InlineData(false, "English", false, 0, false)]
	[InlineData(false, "Japanese", true, 0, false)]
	[InlineData(false, "Japanese", false, 2, false)]
	public void PresentButtonConditions(bool granted, string language, bool offline, int tamaNum, bool shown)
	{
		// Each false row breaks one condition. A level of 1 still shows the button, while 2 hides
		// it.
		var options = new[] { "--language", language }.Concat(offline ? new[] { "--offline" } : new string[0]).ToArray();
		StartWith(d =>
		{
			d.TwitterPresentFlg = granted;
			PData.SetLvData(EN_LV_KIND.TAMA_NUM, tamaNum);
		}, options);
		Do("wait 1");
		Assert.Equal(shown, Screen.Contains("TwitterPresent: プレゼント"));
	}

	// Job 8
	[Theory]
	[InlineData("Android", "OpenURL https://play.google.com/store/apps/developer?id=RalteDex&hl=ja")]
	[InlineData("IPhonePlayer", "OpenURL https://itunes.apple.com/jp/developer/telvevex-do/id291374195")]
	public void MoreAppsOpensDeveloperPage(string platform, string line)
	{
		Start("--platform", platform);
		// The platform option selects which store's developer page is opened.
		Do("wait 5", "click TitleManager SpecialButtonOn");
		Assert.Contains(line, Printed.ToString());
	}

	// Job 9 (the achievement is what the results screen logs)
	[Fact]
	public void RewardsPortalFromTitleAndSettings()
	{
		Start();
		Do("wait 5", "click TitleManager RakutenButtonOn");
		// The first portal opening has no achievements to claim.
		Assert.Contains("[SessionM] rewards portal (JAPAN), 0 achievement(s) claimed", Printed.ToString());
		Do("click TitleManager MenuView");
		// With nothing unclaimed, the settings dialog has no badge.
		Assert.Null(GameObject.Find("Badge"));
		// An action logged while the dialog is open makes the badge appear with 1 within 0.1
		// seconds.
		SessionM.GetInstance().LogAction("day one");
		Do("wait 0.1");
		Assert.Contains("BadgeNum: 1", Screen);
		// Opening the portal from settings logs analytics with the badge count, claims the pending
		// action and removes the badge.
		Do("click SettingDialog(Clone) RakutenButtonOn");
		Assert.Contains("Analytics RAKUTEN BADGE=1", Printed.ToString());
		Assert.Contains("1 achievement(s) claimed: day one", Printed.ToString());
		Do("wait 0.1");
		Assert.DoesNotContain("BadgeNum", Screen);
	}

	// The badge shows one digit, 9 at most, and hides at 0.
	[Theory]
	[InlineData(0, null)]
	[InlineData(3, "3")]
	[InlineData(12, "9")]
	public void SettingsBadgeDigitCap(int unclaimed, string shown)
	{
		Start();
		// Actions are logged before the dialog opens. The trailing newline in the check proves 12
		// is shown as the single digit 9.
		for (int i = 0; i < unclaimed; i++) SessionM.GetInstance().LogAction("action " + i);
		Do("wait 5", "click TitleManager MenuView");
		if (shown == null) Assert.Null(GameObject.Find("Badge"));
		else Assert.Contains("BadgeNum: " + shown + "\n", Screen);
	}

	// Job 10: Unity Ads once initialized, Adfurikun before that.
	[Fact]
	public void RewardVideoFromTitle()
	{
		Start();
		// The first video comes from the fallback network because Unity Ads is not yet
		// initialized. Its 1.5-second playback then sets DougaOK.
		Do("wait 5", "click TitleManager DougaKoukokuButtonOn");
		Assert.Contains("[ad] video playing (Adfurikun)", Printed.ToString());
		Assert.False(PData.DougaOK);
		Do("wait 1.5");
		Assert.True(PData.DougaOK);
		// The second press uses Unity Ads, and the fallback count staying at 1 shows it was not
		// used again.
		Do("click TitleManager DougaKoukokuButtonOn");
		Assert.Contains("[ad] video playing (Unity Ads rewardedVideo)", Printed.ToString());
		Assert.Equal(1, PrintedCount("video playing (Adfurikun)"));
		Do("wait 1.5");
		Assert.True(PData.DougaOK && PData.DougaClose);
	}

	[Fact]
	public void RewardVideoOfflinePlaysNothing()
	{
		// Offline, neither network plays, and neither the reward flag nor the close flag is set.
		Start("--offline");
		Do("wait 5", "click TitleManager DougaKoukokuButtonOn", "wait 1.5");
		Assert.DoesNotContain("video playing", Printed.ToString());
		Assert.False(PData.DougaOK || PData.DougaClose);
	}

	// Job 11
	[Fact]
	public void StartFadesToMainScene()
	{
		Start();
		// At 0.2 seconds the fade exists but the scene is still the title. It has changed to the
		// main scene one second later.
		Do("wait 5", "click TitleManager BattleSceneView", "wait 0.2");
		Assert.Equal("TitleScene", Host.ActiveScene);
		Assert.NotNull(GameObject.Find("Fade"));
		Do("wait 1");
		Assert.Equal("MainScene", Host.ActiveScene);
	}

	// Job 12: back from results, one interstitial pausing the BGM; none on a later title entry.
	[Fact]
	public void InterstitialOnceAfterResults()
	{
		Start();
		Do("wait 5");
		PData.KonkaiStoryNo = -1;
		Host.LoadScene("ResultScene");
		Do("wait 1", "click ResultManager BackButtonOn", "wait 1");
		Assert.Equal("TitleScene", Host.ActiveScene);
		Assert.Contains("interstitial: ", Screen);
		// The interstitial pauses the BGM, which resumes once the 1.5-second ad closes.
		Assert.DoesNotContain("BGM ", Screen);
		Do("wait 1.5");
		Assert.Contains("[ad] interstitial closed", Printed.ToString());
		Assert.Contains("BGM BGM_OPENING", Screen);
		// A later direct title load is not a return from results, so the shown count stays at 1.
		Host.LoadScene("TitleScene");
		Do("wait 2");
		Assert.Equal(1, PrintedCount("[ad] interstitial shown"));
	}

	// Job 12: with no interstitial loaded (offline until results), the banner shows in its place at once.
	[Fact]
	public void BannerWhenNoInterstitialIsLoaded()
	{
		Start("--offline");
		Do("wait 5");
		PData.KonkaiStoryNo = -1;
		Host.LoadScene("ResultScene");
		// The network comes on only after the results screen loads, so no interstitial is loaded
		// on return and the banner appears at once.
		Do("wait 1", "net on", "click ResultManager BackButtonOn", "wait 1");
		Assert.Equal("TitleScene", Host.ActiveScene);
		Assert.Equal(0, PrintedCount("[ad] interstitial shown"));
		Assert.Contains("banner: ", Screen);
	}
}
