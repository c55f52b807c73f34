/*
 * Exercises the player's save data, the high-score ranking, the sound manager, the packers and two
 * small helpers against a freshly started game. Each test calls Start, which gives it its own data
 * folder, so files written by one test never reach another. Saved reads the save file back from
 * disk, and Records reads the local high-score store. Comparing these with the in-memory PData
 * shows what was really written. Restarting with Start a second time reloads the game from that
 * folder, which is how the tests check that state persists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using MsgPack;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataTests : Play
{
	string SaveFile => Path.Combine(Data, "PDATA.bin");
	/// <summary>
	/// Reverses the save path: decrypts the raw file, then unpacks it into GameDataClass. The
	/// result reflects the disk and is separate from PData.GameData in memory.
	/// </summary>
	GameDataClass Saved() => new ObjectPacker().Unpack<GameDataClass>(new AesCryptography().Decrypt(File.ReadAllBytes(SaveFile)));
	/// <summary>
	/// Returns the whole HighScore array that the local NCMB store keeps in ncmb.json.
	/// </summary>
	JsonArray Records() => (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "ncmb.json")))["HighScore"];
	/// <summary>
	/// Single throws unless exactly one record carries the id, so a duplicate record fails the test
	/// too.
	/// </summary>
	JsonNode Record(string id) => Records().Single(r => (string)r["objectId"] == id);
	/// <summary>
	/// Stands for another player: the record has a Score but no Name and no link to the local
	/// RankingID.
	/// </summary>
	static void Other(long score) { var r = new NCMBObject("HighScore"); r["Score"] = score; r.SaveAsync(); }
	/// <summary>
	/// The 0.05 s wait gives the asynchronous rank send time to finish before the test asserts.
	/// </summary>
	void Send(long score) { GameManagerScript.Instance.SendRank(score); Do("wait 0.05"); }
	AudioSource[] Sources => Find<SoundManager>().GetComponents<AudioSource>();	// BGM loop, BGM intro, SE loop, six SE

	// job 29
	[Fact]
	public void SaveIsEncryptedWrittenAndLoadedAtStart()
	{
		Start();
		Do("wait 5", "click TitleManager MenuView", "click SettingDialog(Clone) SoundButtonOn");
		Assert.True(Saved().SoundMute);
		// Searching the raw file for the field name as UTF-8 bytes proves the packed map was
		// encrypted before writing. Plain packing would leave the name readable.
		Assert.Equal(-1, File.ReadAllBytes(SaveFile).AsSpan().IndexOf("SoundMute"u8));
		// A second Start reloads from the same folder, so the mute can only come from the file.
		Start();
		Do("wait 1");
		Assert.True(PData.GameData.SoundMute);
		Assert.Contains("BGM BGM_OPENING (muted)", Screen);
	}

	// the level clamps and ChangeLvData's repair are ResultTests.LevelBoundsAndRepair
	[Fact]
	public void CheckCopiesRepairTamperedPointsAndLevels()
	{
		Start();
		var d = PData.GameData;
		// Each check copy sits 100 above its value (Point 0 pairs with ChPoint 100). The values
		// set here break that pairing on purpose.
		d.Point = 9999; d.ChPoint = 600;
		d.LvData[1] = 40; d.ChLvData[1] = 102;
		PData.SaveData();
		// The restart loads the tampered file; d is refetched because the reload replaces
		// GameData.
		Start();
		d = PData.GameData;
		PData.AddPoint(10);
		// The check copy wins: ChPoint 600 restores Point to 500, and AddPoint(10) then gives 510
		// and 610. In the same way, ChLvData 102 restores DEF to level 2.
		Assert.Equal((510m, 610m), (d.Point, d.ChPoint));
		Assert.Equal(PData.ExPlayerStatusData.param[2].DefNum, PData.GetLvData(EN_LV_KIND.DEF));
		Assert.Equal(2, d.LvData[1]);
	}

	[Fact]
	public void PointsAreClamped()
	{
		Start();
		var d = PData.GameData;
		// A negative total clamps at 0, and the check copy follows at 100.
		PData.AddPoint(-5);
		Assert.Equal((0m, 100m), (d.Point, d.ChPoint));
		// Both additions stop at the maximum point value. ChPoint stays 100 above it, even though
		// decimal could hold a larger number.
		PData.AddPoint(999999999999999999999999999m);
		PData.AddPoint(1);
		Assert.Equal((999999999999999999999999999m, 1000000000000000000000000099m), (d.Point, d.ChPoint));
	}

	[Theory]
	[InlineData("0102030405", false)]	// not AES: the decryption fails
	[InlineData("93010203", true)]		// decrypts, but no GameData map
	public void UnreadableSaveIsReplacedByDefaults(string hex, bool encrypt)
	{
		byte[] bytes = Convert.FromHexString(hex);
		// Without encryption, decryption fails. With it, the data decrypts but does not unpack.
		// Both cases must produce the defaults.
		File.WriteAllBytes(SaveFile, encrypt ? new AesCryptography().Encrypt(bytes) : bytes);
		Start();
		// 50 is the default ReviewCt. The second assert shows that the defaults are also saved
		// back to disk.
		Assert.Equal(50, PData.GameData.ReviewCt);
		Assert.Equal(50, Saved().ReviewCt);
	}

	[Fact]
	public void DebugFlagsOverrideTheLoadedSaveAndAreWrittenBack()
	{
		Start();
		var gm = GameManagerScript.Instance;
		gm.Deb_ClearStageFlg = true; gm.Deb_ClearStage = 40; gm.Deb_StoryNo = 12; gm.Deb_TutorialSt = 3;
		gm.Deb_PointFlg = true; gm.Deb_Point = 7777;
		gm.Deb_LvSetFlg = true; gm.Deb_AtkLv = 600; gm.Deb_HpLv = 3;
		// DataLoad applies the Deb_ overrides to the data it loads and saves the result. The next
		// Start then reads them from the file.
		Assert.True(PData.DataLoad());
		Start();
		var d = PData.GameData;
		Assert.Equal((40, 12, 3), (d.StageClearNo, d.ClearStoryNo, d.TutorialSt));
		Assert.Equal((7777m, 7877m), (d.Point, d.ChPoint));
		// The ATK request of 600 clamps to 499 and HP stays 3; each check copy is 100 higher.
		Assert.Equal((499, 599, 3, 103), (d.LvData[0], d.ChLvData[0], d.LvData[2], d.ChLvData[2]));
	}

	[Theory]
	[InlineData(62, true, 36, 1, true)]		// stage 62 is story 37
	[InlineData(62, true, 37, 1, false)]
	[InlineData(92, true, 37, 1, true)]		// 38
	[InlineData(122, true, 38, 1, true)]	// 39
	[InlineData(40, true, 0, 0, false)]		// past stage 31 and not a lap stage
	[InlineData(5, true, 6, 1, true)]		// HatuStageToStoryNo[5] = 7
	[InlineData(5, true, 7, 1, false)]
	[InlineData(5, true, 30, 0, true)]		// tutorial state 0: always
	[InlineData(11, false, 10, 1, true)]	// a story number
	[InlineData(37, false, 0, 0, false)]
	public void CheckStoryDataMapsStagesToStories(int no, bool stage, int cleared, int tuto, bool expected)
	{
		Start();
		// ClearStoryNo and TutorialSt are set directly in memory. For example, stage 62 maps to
		// story 37, so it reports true with 36 cleared and false with 37.
		PData.GameData.ClearStoryNo = cleared;
		PData.GameData.TutorialSt = tuto;
		Assert.Equal(expected, PData.CheckStoryData(no, stage));
	}

	// job 30
	[Fact]
	public void SignInCreatesTheHighScoreRecordAndRanks()
	{
		Start();
		Do("wait 1");
		var d = PData.GameData;
		var r = Records().Single();
		// After one second online, sign-in has created exactly one record whose objectId and Name
		// match the saved identity, with a score of 0.
		Assert.Equal(d.RankingID, (string)r["objectId"]);
		Assert.Equal(d.RankingName, (string)r["Name"]);
		Assert.Equal(0, (long)r["Score"]);
		Assert.Matches(@"^\d{16,19}$", d.RankingName);
		// A lone record ranks 1, which counts as a new best rank.
		Assert.Equal((1, 1, true), (d.Ranking, d.BestRankingNum, PData.RankUpFlg));
		Assert.Equal(d.RankingID, Saved().RankingID);
		// signing in again before a rank is counted keeps the best score on the record
		PData.KonkaiPoint = d.MaxPoint = 700;
		Send(700);
		// Clearing Ranking makes the next start sign in again, as though no rank had been counted
		// yet.
		d.Ranking = 0;
		PData.SaveData();
		Start();
		Do("wait 1");
		Assert.Equal(700, (long)Record(d.RankingID)["Score"]);
	}

	[Fact]
	public void RankCountsHigherScoresAndKeepsTheBest()
	{
		Start();
		Do("wait 1");
		foreach (long s in new long[] { 100, 700, 900, 1000 }) Other(s);
		var d = PData.GameData;
		PData.KonkaiPoint = d.MaxPoint = 700;
		Send(700);
		Assert.Equal(700, (long)Record(d.RankingID)["Score"]);
		// Four other records plus the player's own make five. Ranking is 3 because only 900 and
		// 1000 are higher; the tied 700 does not count.
		Assert.Equal(5, Records().Count);
		Assert.Equal((3, 1, false), (d.Ranking, d.BestRankingNum, PData.RankUpFlg));
		// A best of 1 cannot be improved by rank 3. A stored best of 12 can, so the second send
		// lowers it to 3 and sets RankUpFlg.
		d.BestRankingNum = 12;
		Send(700);
		Assert.Equal((3, 3, true), (d.Ranking, d.BestRankingNum, PData.RankUpFlg));
		Assert.Equal(3, Saved().BestRankingNum);
		// not a new best and ranked 20 or worse: nothing sent, nothing counted
		d.Ranking = 25; PData.KonkaiPoint = 10; PData.RankingKousin = false;
		Send(10);
		Assert.Equal((25, false), (d.Ranking, PData.RankingKousin));
		Assert.Equal(700, (long)Record(d.RankingID)["Score"]);
	}

	[Fact]
	public void OfflineSendLeavesTheRankAsItWas()
	{
		Start("--offline");
		Do("wait 1");
		Send(0);
		var d = PData.GameData;
		Assert.Null(d.RankingID);
		// With no connection, sign-in never ran: there is no RankingID, and 99999999 is the
		// untouched best rank.
		Assert.Equal((0, 99999999, false), (d.Ranking, d.BestRankingNum, PData.RankingKousin));
		Do("net on");
		Other(500);
		// Back online, the send first signs in, creating a record with score 0. The one higher
		// score of 500 then puts the player at rank 2.
		Send(0);
		Assert.NotNull(d.RankingID);
		Assert.Equal((2, true), (d.Ranking, PData.RankingKousin));
	}

	// job 31
	[Fact]
	public void BgmSwitchesFromTitleToBattleStory()
	{
		Start();
		Do("wait 5");
		Assert.Contains("BGM BGM_OPENING", Screen);
		Do("click TitleManager BattleSceneView", "wait 3");
		Assert.Contains("BGM BGM_STORY", Screen);
	}

	[Fact]
	public void SixOneShotSourcesAndSameClipRestart()
	{
		Start();
		Do("wait 5");
		var sm = SoundManager.Instance;
		// Indexes 3 and up are the six one-shot sources, so indexes 0 to 2 (BGM and the loop
		// source) are left out.
		var se = Sources.Skip(3).ToArray();
		for (int i = 0; i < 7; i++) sm.PlaySE((EN_SE_SYSTEM)i);
		// Seven sounds are asked for but only the first six play. The seventh finds every one-shot
		// source busy and does not take one over.
		Assert.Equal(Enumerable.Range(0, 6).Select(i => ((EN_SE_SYSTEM)i).ToString()), se.Where(s => s.isPlaying).Select(s => s.clip.name));
		Do("wait 0.5");
		sm.PlaySE(EN_SE_SYSTEM.SE_ATK, true);
		Do("wait 0.7");
		Assert.Equal(new[] { "SE_ATK" }, se.Where(s => s.isPlaying).Select(s => s.clip.name));
		sm.PlaySE(EN_SE_SYSTEM.SE_ATK);
		// The plain call plays SE_ATK on a second source, so the same clip can sound twice at
		// once.
		Assert.Equal(2, se.Count(s => s.isPlaying));
	}

	[Fact]
	public void LoopSeFadesOutOverFiveFrames()
	{
		Start();
		Do("wait 1");
		var sm = SoundManager.Instance;
		var loop = Sources[2];
		sm.PlaySE_Loop(EN_SE_SYSTEM.SE_TIME_SEC);
		// The second loop request does not replace SE_TIME_SEC while it is playing.
		sm.PlaySE_Loop(EN_SE_SYSTEM.SE_COIN);
		Assert.Equal(("SE_TIME_SEC", 0.5f), (loop.clip.name, loop.volume));
		sm.StopSE_Loop();
		Do("wait 0.07");
		Assert.True(loop.isPlaying);
		// After 0.07 s the loop is still playing at a sixteenth of its starting 0.5. By 0.09 s it
		// has stopped.
		Assert.Equal(0.5f / 16, loop.volume);
		Do("wait 0.02");
		Assert.False(loop.isPlaying);
	}

	[Fact]
	public void InterstitialPausesAndResumesTheBgm()
	{
		Start();
		Do("wait 5");
		Assert.True(Find<AdManager>().ShowInterstitial());
		Assert.Contains("interstitial: ", Screen);
		// While the interstitial is showing, the screen has no BGM line: the music is paused.
		Assert.DoesNotContain("BGM ", Screen);
		SoundManager.Instance.PlayBGM(EN_BGM_KIND.BGM_OPENING);	// the same track stays as it is
		Assert.DoesNotContain("BGM ", Screen);
		Do("wait 1.1");
		Assert.Contains("[ad] interstitial closed", Printed.ToString());
		Assert.Contains("BGM BGM_OPENING", Screen);
		Do("wait 1");
		Assert.True(Find<AdManager>().ShowInterstitial());
		SoundManager.Instance.StopBGM();	// stopped while paused: the close resumes nothing
		Do("wait 1.1");
		Assert.DoesNotContain("BGM ", Screen);
	}

	// job 32
	[Fact]
	public void BoxingPackerPacksAndUnpacksPlainValues()
	{
		var p = new BoxingPacker();
		Assert.Equal(Convert.FromHexString("9401ffc3c0"), p.Pack(new object[] { 1, -1, true, null }));
		Assert.Equal(Convert.FromHexString("92a3e9a2a801"), p.Pack(new object[] { "風", 1 }));
		Assert.Throws<NotSupportedException>(() => p.Pack(new object[] { DateTime.MinValue }));
		var map = new Dictionary<object, object> { [1] = new object[] { 300, -200, 2.5, 0.5f, long.MinValue, ulong.MaxValue }, [2] = new[] { KeyValuePair.Create(3, false) } };
		var back = (Dictionary<object, object>)p.Unpack(p.Pack(map));
		// Positive integers come back as unsigned, so 300 returns as 300u while -200 stays int.
		// Floats and doubles keep their type.
		Assert.Equal(new object[] { 300u, -200, 2.5, 0.5f, long.MinValue, ulong.MaxValue }, (object[])back[1]);
		// An array of key-value pairs is packed as a map and comes back as a Dictionary.
		Assert.Equal(new Dictionary<object, object> { [3] = false }, (Dictionary<object, object>)back[2]);
	}

	[Theory]
	[InlineData("")]			// no value
	[InlineData("c1")]			// unknown prefix
	[InlineData("cd01")]		// number cut short
	[InlineData("9201")]		// array longer than the input
	[InlineData("dfffffffff")]	// map longer than the input
	[InlineData("dbffffffff")]	// raw longer than the input
	public void BoxingPackerRejectsMalformedInput(string hex)
	{
		// Every malformed input, including an empty one, must raise FormatException and not some
		// other exception.
		Assert.Throws<FormatException>(() => new BoxingPacker().Unpack(Convert.FromHexString(hex)));
	}

	[Fact]
	public void ObjectPackerRoundTripsGameData()
	{
		var g = new GameDataClass { Point = 12345678901234567890.5m, MaxPoint = 1.5e10, PlayCt = ulong.MaxValue, ReviewCt = -7,
			LvData = new[] { 1, 499, 0, 3, 4, 5, 2 }, RankingName = "風のプレイヤー", TwitterPresentFlg = true };
		var p = new ObjectPacker();
		// The values are chosen to test range: a decimal past long, ulong.MaxValue, a negative
		// count and a non-ASCII name. strict=true compares every member.
		Assert.Equivalent(g, p.Unpack<GameDataClass>(p.Pack(g)), true);
	}

	[Theory]
	[InlineData("93010203")]								// not a map
	[InlineData("81c001")]									// nil field name
	[InlineData("81a85265766965774374ce80000000")]			// ReviewCt: past int
	[InlineData("81a6506f696e7401")]							// Point: a number, not its text
	public void ObjectPackerRejectsMalformedInput(string hex)
	{
		Assert.Throws<FormatException>(() => new ObjectPacker().Unpack<GameDataClass>(Convert.FromHexString(hex)));
	}

	// job 33
	[Fact]
	public void TypeDataConvertsEnumMembers()
	{
		Assert.True(TypeData.ContainsKey<EN_LV_KIND>("TAMA_NUM"));
		Assert.False(TypeData.ContainsKey<EN_LV_KIND>("SPD"));
		Assert.Equal(EN_LV_KIND.DEF, TypeData.KeyToType<EN_LV_KIND>("DEF"));
		Assert.Equal(EN_LV_KIND.HP, TypeData.NoToType<EN_LV_KIND>(2));
		// NoToType uses the declaration position, so 2 is HP. EN_LV_KIND has seven members,
		// matching the seven LvData slots.
		Assert.Equal(7, TypeData.GetTypeNum<EN_LV_KIND>());
	}

	// job 34
	[Fact]
	public void CustomGraphicRaycasterSortsByItsPriority()
	{
		var r = new GameObject("Canvas").AddComponent<CustomGraphicRaycaster>();
		r.priority = 3;
		// The value is read through the base GraphicRaycaster. It can only come back as 3 if the
		// subclass overrides sortOrderPriority rather than hiding it.
		Assert.Equal(3, ((GraphicRaycaster)r).sortOrderPriority);
	}
}
