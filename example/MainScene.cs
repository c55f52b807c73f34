// MainScene: the battle. The player, BattleManager with its screen, the cameras and the battle's prefabs.
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
	public static void Build()
	{
		var ui = Make.Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
		// Nothing is placed under the story canvas here; it only reaches the manager as
		// StoryCanvasObj.
		var story = Make.Obj("StoryCanvas", null, typeof(RectTransform), typeof(Canvas));

		// the player first, so its Start (ball count) runs before the stage's first Update
		var player = Make.Obj("PlayerObj", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator));
		player.tag = "Player";
		var anim = player.GetComponent<Animator>();
		anim.AddState("Atk", "Atk", 1, 0.3f);
		// This child sits half a unit up and one unit ahead of the player on local z, so it turns
		// and moves with the player.
		var atkPos = Make.Obj("AtkPos", player);
		atkPos.transform.localPosition = new Vector3(0, 0.5f, 1);
		var pl = Make.Add<PlayerScript>(player);
		// PrePlayerTama is the WindShot prefab asset built below, not an object in the scene.
		pl.anim = anim; pl.AtkPos = atkPos.transform; pl.PrePlayerTama = WindShot();
		pl.DamageParticleSys = Make.Obj("DamageParticle", player, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

		var cam = Make.Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		// The camera is placed 15.6 up and 16 back and pitched 45 degrees down; CameraFollow later
		// gets the player as its target.
		cam.transform.position = new Vector3(0, 15.6f, -16f);
		cam.transform.rotation = Quaternion.Euler(45, 0, 0);
		var uiCam = Make.Obj("UICamera", null, typeof(Camera));
		var front = Make.Obj("FrontCamera", null, typeof(Camera));
		var view = Make.Obj("AnimeView", front);

		var bmGo = Make.Obj("BattleManager");
		var bm = Make.Add<BattleManagerScript>(bmGo);
		// Both objects are created in this method, so each side of the player and manager link is
		// set here.
		pl.BManagerSc = bm; bm.PlayerSc = pl;
		var follow = Make.Add<CameraFollow>(cam);
		follow.target = player.transform; follow.BMSc = bm; bm.CamFollowSc = follow;

		// gauges and texts
		bm.HpSlider = Slider(ui, "HpSlider"); bm.HpCoverObj = Make.Obj("HpCover", ui, typeof(RectTransform));
		bm.ScoreSlider = Slider(ui, "ScoreSlider"); bm.ScoreCoverObj = Make.Obj("ScoreCover", ui, typeof(RectTransform));
		bm.ScoreFrontImage = Make.Add<Image>(Make.Obj("ScoreFront", ui, typeof(RectTransform)));
		bm.WaveSliderTitleImage = Make.Add<Image>(Make.Obj("WaveSliderTitle", ui, typeof(RectTransform)));
		bm.WaveSliderTitleSprite = new[] { new Sprite("teki_num"), new Sprite("boss_hp") };
		bm.WaveTekiNumText = Make.Text(ui, "WaveTekiNum");
		// Only the seconds unit and the warning get fixed text at creation; every other text
		// starts empty.
		bm.TimeText = Make.Text(ui, "Time"); bm.TimeSecText = Make.Text(ui, "TimeSec", "秒");
		bm.TotalScoreText = Make.Text(ui, "TotalScore"); bm.StageText = Make.Text(ui, "Stage");
		bm.TimeWarrningObj = Make.Text(ui, "TimeWarning", "残りわずか！").gameObject;
		bm.WaveIconObj = new GameObject[3];
		for (int i = 0; i < 3; i++) bm.WaveIconObj[i] = Make.Obj("WaveIcon" + (i + 1), ui, typeof(RectTransform));
		bm.StopButtonObj = Make.Button(ui, "StopButton");
		bm.DamageImage = Make.Add<Image>(Make.Obj("DamageImage", ui, typeof(RectTransform)));
		bm.DamageImage.enabled = false;

		// the stick: hidden until the battle starts
		bm.JoyStickObj = Make.Obj("Joystick", ui, typeof(RectTransform));
		bm.JoyStickSc = Make.Add<Joystick>(bm.JoyStickObj);
		bm.JoyStickObj.SetActive(false);
		// PlayerScript's _joystick is filled by reflection, so Make.Set throws
		// MissingFieldException while the scene is built if neither PlayerScript nor its base
		// types declare a field or writable property of that name.
		Make.Set(pl, "_joystick", bm.JoyStickSc);

		// combo view
		var combo = Make.Obj("ComboView", ui, typeof(RectTransform), typeof(CanvasGroup));
		var cv = Make.Add<ComboViewScript>(combo);
		cv.HitNumText = Make.Text(combo, "HitNum"); cv.BaiNumText = Make.Text(combo, "BaiNum"); cv.BManagerSc = bm;
		bm.ComboSc = cv;

		// the HP bar over the player
		bm.MyHpObj = Make.Obj("MyHp", ui, typeof(RectTransform));
		bm.MyHpSlider = Slider(bm.MyHpObj, "MyHpSlider");
		var bar = Make.Add<PlayerHpBarScript>(bm.MyHpObj);
		bar.PlayerTF = player.transform; bar.D3Camera = cam.GetComponent<Camera>(); bar.UICamera = uiCam.GetComponent<Camera>();

		// banners: wave start / clear, stage clear / game over, boss appears
		bm.WaveClearOyaObj = Make.Obj("WaveClearOya", view);
		// The wave banner sits one level deeper, under WaveClearOya, while the other two hang
		// directly on AnimeView; their lengths are 1.5, 2 and 2.
		bm.WaveClearSSRoot = Anime(bm.WaveClearOyaObj, "WaveClearSS", 1.5f);
		bm.GameEndSSRoot = Anime(view, "GameEndSS", 2f);
		bm.BossStartSSRoot = Anime(view, "BossStartSS", 2f);

		// The fade's CanvasGroup starts at alpha 1, so the battle screen begins covered.
		bm.FadeSc = Make.Fade(ui);

		bm.StoryCanvasObj = story;
		bm.PreStoryObj = Make.Story();
		bm.PrePauseObj = Make.Prefab("PauseDialog");
		Make.Text(bm.PrePauseObj, "PauseText", "ポーズ中\nタップで再開");
		Make.Add<PauseDialogScript>(bm.PrePauseObj);
		// A break count of -1 gives a ball that never breaks.
		bm.PreAddTamaObj = Stages.Ball("Tama", -1);
		bm.GameOverTime = 180f;
	}

	/// <summary>
	/// Every gauge made here starts at value 1, the top of a slider's default 0 to 1 range.
	/// </summary>
	static Slider Slider(GameObject parent, string name)
	{
		var s = Make.Add<Slider>(Make.Obj(name, parent, typeof(RectTransform)));
		s.value = 1f;
		return s;
	}

	/// <summary>
	/// The banner object starts inactive, and only its Script_SpriteStudio_Root is returned, so
	/// callers keep the component rather than the GameObject.
	/// </summary>
	static Script_SpriteStudio_Root Anime(GameObject parent, string name, float length)
	{
		var go = Make.Obj(name, parent);
		var r = Make.Add<Script_SpriteStudio_Root>(go);
		r.AnimationLength = length;
		go.SetActive(false);
		return r;
	}

	// the player's wind shot and its hit particle
	static GameObject WindShot()
	{
		// Kinematic, so physics forces do not move it, and its box is a trigger, so it reports
		// overlaps without a collision response.
		var go = Make.Prefab("WindShot", typeof(Rigidbody), typeof(BoxCollider));
		go.GetComponent<Rigidbody>().isKinematic = true;
		var box = go.GetComponent<BoxCollider>();
		box.isTrigger = true;
		var sc = Make.Add<PlayerTamaScript>(go);
		sc.MyParticleObj = Make.Obj("Particle", go, typeof(ParticleSystem)); sc.ShadowObj = Make.Obj("Shadow", go);
		sc.PreHitParticle = Make.Prefab("WindHit", typeof(ParticleSystem));
		Make.Add<destroyThisTimed>(sc.PreHitParticle).destroyTime = 0.5f;
		return go;
	}
}
