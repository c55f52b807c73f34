// TitleScene: the managers, "TitleManager" and the dialogs it opens.
// Buttons: click TitleManager BattleSceneView|MenuView|ViewLeaderButton|SharButtonOn|SpecialButtonOn|TwitterPresentButton|RakutenButtonOn|DougaKoukokuButtonOn
using UnityEngine;

public static class TitleScene
{
	/// <summary>
	/// Creates the title scene's objects in code and stores them in TitleManagerScript's fields.
	/// The two canvases are made first, so later objects can be placed under the main canvas and
	/// the manager can be handed the dialog canvas.
	/// </summary>
	public static void Build()
	{
		Managers.Build();
		var canvas = Make.Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
		var dialogs = Make.Obj("DialogCanvas", null, typeof(RectTransform), typeof(Canvas));

		var tm = Make.Obj("TitleManager", null, typeof(TitleManagerScript)).GetComponent<TitleManagerScript>();
		var logo = Make.Obj("TitleLogo", canvas, typeof(Script_SpriteStudio_Root)).GetComponent<Script_SpriteStudio_Root>();
		// The logo animation starts by itself and is given a length of 3.
		logo.PlayOnStart = true;
		logo.AnimationLength = 3f;
		tm.TitleSSRoot = logo;
		tm.RankingObj = Make.Text(canvas, "Ranking", "ランキング").gameObject;
		tm.TwitterPresentObj = Make.Text(canvas, "TwitterPresent", "プレゼント").gameObject;
		tm.FadeSc = Make.Fade(canvas);
		tm.DialogCanvasObj = dialogs;
		// The popup is a notice titled お知らせ, with the text that the present has been received and
		// an OK button.
		tm.PreOKDialog = Make.Popup("OKDialog", "お知らせ", "プレゼントを受け取りました。", "OK");

		// settings (click SettingDialog(Clone) SoundButtonOn|KaisouButtonOn|TwitterButtonOn|SiteButtonOn|HttpJumpButtonOn|RakutenButtonOn|CloseDialog)
		var set1 = Make.Prefab("SettingDialog", typeof(SettingDialogScript));
		var s1 = set1.GetComponent<SettingDialogScript>();
		s1.SoundLabel = Make.Text(set1, "SoundLabel");
		// The badge is a button inside the first setting dialog, and its number label is made
		// inside the badge.
		s1.BadeObj = Make.Button(set1, "Badge");
		s1.BadgeLabel = Make.Text(s1.BadeObj, "BadgeNum");
		var set2 = Make.Prefab("SettingDialog2", typeof(SettingDialogScript2));
		var s2 = set2.GetComponent<SettingDialogScript2>();
		s2.SoundLabel = Make.Text(set2, "SoundLabel");
		tm.PreSettingDialog = set1;
		tm.PreSettingDialog2Obj = set2;
		// Both setting dialogs share one story select prefab, and StorySelect hands that prefab
		// both dialogs, so the references run in both directions.
		s1.PreKaisouDialogObj = s2.PreKaisouDialogObj = StorySelect(set1, set2);

		var tw = Make.Obj("TwitterController", null, typeof(TwitterController)).GetComponent<TwitterController>();
		// The controller and the manager each hold the other.
		tw.TManagerSc = tm;
		tm.TwCtlSc = tw;
	}

	// The story list (click StorySelect(Clone) BarButtonOn N|CloseButton) and the reader
	// (click ReadStory(Clone) OnTap|SkipButtonOn|NextButtonOn|CloseButtonOn).
	static GameObject StorySelect(GameObject set1, GameObject set2)
	{
		var p = Make.Prefab("StorySelect", typeof(StorySelectScript));
		var sc = p.GetComponent<StorySelectScript>();
		sc.SViewObj = Make.Obj("StoryList", p, typeof(RectTransform));
		sc.NonStoryTextObj = Make.Text(p, "NoStory", "読み返せるストーリーはありません").gameObject;
		sc.PreSettingDialog = set1;
		sc.PreSettingDialog2Obj = set2;
		// StoryBar is a separate prefab, given its title text and then handed over as PreStoryBar.
		var bar = Make.Prefab("StoryBar", typeof(StorySelectBarScript));
		bar.GetComponent<StorySelectBarScript>().StoryText = Make.Text(bar, "StoryTitle");
		sc.PreStoryBar = bar;

		var r = Make.Prefab("ReadStory", typeof(YomikaesiStoryScript));
		var y = r.GetComponent<YomikaesiStoryScript>();
		y.TextMesh = Make.Text(r, "StoryText");
		y.TouchLabelObj = Make.Text(r, "TouchLabel", "タップ").gameObject;
		y.SkipObj = Make.Text(r, "Skip", "スキップ").gameObject;
		// Next and Close go through Make.Hidden, unlike the tap and skip labels.
		y.NextButtonObj = Make.Hidden(Make.Text(r, "Next", "次へ").gameObject);
		y.CloseButtonObj = Make.Hidden(Make.Text(r, "Close", "閉じる").gameObject);
		sc.PreStoryObj = r;
		return p;
	}
}
