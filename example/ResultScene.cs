// ResultScene: "ResultManager" and the dialogs it opens.
// Buttons: click ResultManager NextButtonOn|BackButtonOn|UpGradeButtonOn|PresentButtonOn|AsobikataButtonOn|SpecialButtonOn
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class ResultScene
{
	/// <summary>
	/// The main canvas holds the result texts and labels, which start empty except the fixed
	/// labels; DialogCanvas gets no children here and is handed to the manager, and every dialog
	/// and the how-to-play screen are built as prefab assets.
	/// </summary>
	public static void Build()
	{
		var canvas = Make.Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
		var dialogs = Make.Obj("DialogCanvas", null, typeof(RectTransform), typeof(Canvas));
		var rm = Make.Obj("ResultManager", null, typeof(ResultManagerScript)).GetComponent<ResultManagerScript>();
		rm.DialogCanvasObj = dialogs;

		rm.KonkaiTamasiiNum = Make.Text(canvas, "ThisRun");
		rm.ShojiTamasiiNum = Make.Text(canvas, "Held");
		rm.MaxTamasiiNum = Make.Text(canvas, "Best");
		rm.RankingObj = Make.Obj("Ranking", canvas, typeof(RectTransform));
		rm.RankingNumText = Make.Text(rm.RankingObj, "Rank");
		rm.RankupAnimeObj = Make.Text(canvas, "RankUp", "ランクアップ!").gameObject;
		rm.MaxScoreAnimeObj = Make.Text(canvas, "HighScore", "ハイスコア!").gameObject;
		// The three reaction labels are stored in the order normal, high, poor.
		rm.KanjyouAnimeObj = new[] { Label(canvas, "ReactNormal", "ふつう"), Label(canvas, "ReactHigh", "すごい!"), Label(canvas, "ReactPoor", "そまつ") };
		rm.ModeImage = Make.Add<Image>(Make.Obj("Mode", canvas, typeof(RectTransform)));
		rm.ModeSprite = Sprites("Mode", 4);
		rm.KyoukaAnimeObj = Label(canvas, "KyoukaNew", "強化 NEW!");
		rm.KyoukaImageObj = Label(canvas, "Kyouka", "強化");
		rm.PresentAnimeObj = Label(canvas, "Present", "プレゼント");
		rm.PresentTouchObj = Make.Button(canvas, "PresentTouch");
		rm.FadeSc = Make.Fade(canvas);

		rm.PreKyoukaDialog = Upgrade();
		// Three choices, so Popup fills Button1Label and Button2Label; each two-choice dialog
		// fills only Button1Label and the error dialog none.
		rm.PreReviewDialog = Make.Popup("ReviewDialog", "レビューのお願い", "よろしければレビューをお願いします。", "レビューする", "あとで", "今後表示しない");
		rm.PreDougaDialog = Make.Popup("DougaDialog", "", "", "やめる", "動画を見る");
		rm.PreDouga2baiDialog = Make.Popup("DougaBonusDialog", "", "動画を観ると\nいつもより多くの魂を渡せそうだ。", "やめる", "動画を見る");
		rm.PreMini1ButtonDialog = Make.Popup("ErrorDialog", "", "", "OK");
		rm.PreStoryObj = Make.Story();
		rm.PreAsobikataObj = Asobikata();
		var particle = Make.Prefab("PointUpParticle", typeof(ParticleSystem), typeof(destroyThisTimed));
		// The particle prefab carries destroyThisTimed with destroyTime 1.
		particle.GetComponent<destroyThisTimed>().destroyTime = 1f;
		rm.PrePointUpParticle = particle;
	}

	static GameObject Label(GameObject parent, string name, string text) { return Make.Text(parent, name, text).gameObject; }

	/// <summary>
	/// Names are the prefix plus a zero-based index, so Sprites("Mode", 4) gives Mode0 to Mode3.
	/// </summary>
	static Sprite[] Sprites(string name, int n)
	{
		var s = new Sprite[n];
		for (int i = 0; i < n; i++) s[i] = Make.Sprite(name + i);
		return s;
	}

	// The upgrade screen (click Upgrade(Clone) BackButton|PlayerUpgradeButtonOn|KakinButtonOn), its bars
	// (click UpATK UpgradeButtonOn, ... UpTAMANUM) and shop bars (click KakinATK KakinButtonOn, ... KakinALL).
	static GameObject Upgrade()
	{
		var p = Make.Prefab("Upgrade", typeof(UpgradeGamenScript));
		var sc = p.GetComponent<UpgradeGamenScript>();
		sc.PlayerUpImage = Make.Button(p, "PlayerTab").GetComponent<Image>();
		sc.KakinImage = Make.Button(p, "ShopTab").GetComponent<Image>();
		sc.PlayerUpSp = Sprites("PlayerTab", 2);
		sc.KakinSp = Sprites("ShopTab", 2);
		sc.Tamasii_Text = Make.Text(p, "UpPoints");
		sc.PlayerObj = Make.Obj("PlayerPanel", p, typeof(RectTransform));
		sc.KakinObj = Make.Obj("ShopPanel", p, typeof(RectTransform));
		sc.PlayerUpgradeSc = new PlayerUpgradeScript[7];
		for (int i = 0; i < 7; i++)
		{
			// The name comes from the enum member with value i, such as UpATK; a value with no
			// member prints as its number, giving a name like Up5.
			var n = "Up" + (EN_UPGRADE_KIND)i;
			var b = Bar(sc.PlayerObj, n, typeof(PlayerUpgradeScript));
			var u = b.GetComponent<PlayerUpgradeScript>();
			u.Lv_Text = Make.Text(b, n + "Lv");
			u.UseTamasii_Text = Make.Text(b, n + "Cost");
			u.LvMaxObj = Make.Hidden(Label(b, n + "Max", "MAX"));
			u.OsusumeObj = Make.Hidden(Label(b, n + "Osusume", "おすすめ"));
			// The level-up animation root sits on its own child of the bar.
			u.LvUp_SSRoot = Make.Obj(n + "Anime", b, typeof(Script_SpriteStudio_Root)).GetComponent<Script_SpriteStudio_Root>();
			// Bar already put a CanvasGroup and an Image on the bar itself, so both are taken from
			// the bar rather than from a child.
			u.CGroup = b.GetComponent<CanvasGroup>();
			u.BackImage = b.GetComponent<Image>();
			sc.PlayerUpgradeSc[i] = u;
		}
		// Eight shop bars, one per value 0 to 7; unlike the upgrade bars they get no cost text,
		// recommendation label or level-up animation.
		sc.KakinBarSc = new KakinBarScript[8];
		for (int i = 0; i < 8; i++)
		{
			var n = "Kakin" + (EN_KAKIN_KIND)i;
			var b = Bar(sc.KakinObj, n, typeof(KakinBarScript));
			var k = b.GetComponent<KakinBarScript>();
			k.Lv_Text = Make.Text(b, n + "Lv");
			k.LvMaxObj = Make.Hidden(Label(b, n + "Max", "MAX"));
			k.CGroup = b.GetComponent<CanvasGroup>();
			k.BackImage = b.GetComponent<Image>();
			sc.KakinBarSc[i] = k;
		}
		return p;
	}

	static GameObject Bar(GameObject parent, string name, Type script)
	{
		// RectTransform, CanvasGroup, Image and the given script all go on the one new object
		// under parent.
		return Make.Obj(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(Image), script);
	}

	// How to play (click Asobikata(Clone) NextButtonOn|ModoruButtonOn|CloseButtonOn): 3 video pages, 6 image pages.
	static GameObject Asobikata()
	{
		var p = Make.Prefab("Asobikata", typeof(AsobikataScript));
		var sc = p.GetComponent<AsobikataScript>();
		sc.TitleLabel = Make.Text(p, "AsobiTitle");
		sc.BackButtonObj = Label(p, "AsobiBack", "戻る");
		sc.NextButtonObj = Label(p, "AsobiNext", "次へ");
		sc.VideoObj = Make.Obj("AsobiVideo", p, typeof(RectTransform), typeof(VideoPlayer));
		sc.VPlayer = sc.VideoObj.GetComponent<VideoPlayer>();
		// The movie image is a child of the video object, and the page image and text are children
		// of AsobiPage, so deactivating either parent hides its children with it.
		sc.RawImageObj = Make.Obj("AsobiMovie", sc.VideoObj, typeof(RectTransform));
		sc.TutorialVideo = new VideoClip[3];
		// Each clip is five long, which Make.Video turns into 150 frames.
		for (int i = 0; i < 3; i++) sc.TutorialVideo[i] = Make.Video("Asobikata" + i, 5f);
		sc.ImageObj = Make.Obj("AsobiPage", p, typeof(RectTransform));
		sc.ImageView = Make.Add<Image>(Make.Obj("AsobiImage", sc.ImageObj, typeof(RectTransform)));
		sc.SetumeiLabel = Make.Text(sc.ImageObj, "AsobiText");
		sc.SpriteArray = Sprites("Asobikata", 6);
		return p;
	}
}
