// Resources prefabs of the battle: the 32 stages with their enemies and attacks, and the tutorial pieces.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using K = EN_TEKI_ATK_KIND;
using M = EN_TEKI_MOVE_KIND;

/// <summary>
/// Register builds each shared prefab once, then one enemy prefab per Types entry, where the entry
/// index is the enemy type and type 12 becomes the boss; stage patterns then pick enemy prefabs by
/// that index.
/// </summary>
public static class Stages
{
	// enemy types: move kind, its MoveNum, attacks (type 12 is the boss; its attacks unlock one a wave)
	static readonly (M move, double[] num, K[] atk)[] Types = {
		(M.TUIJYUU_NORMAL, new double[0], new[] { K.HANINAI_ATK }),
		(M.NON, new double[0], new[] { K.HANINAI_ATK, K.PLAYER_ON_ATK }),
		(M.STOP, new double[0], new[] { K.FIREBALL_5WAY_ATK, K.FIREBALL_8WAY_ATK }),
		(M.TUIJYUU_SPEEDHENKA, new double[] { 2, 4, 2, 1 }, new[] { K.HANI_DASH_ATK, K.FIREBALL_3WAY_ATK }),
		(M.KYORI_TORU, new double[] { 6, 1.5, 3, 4 }, new[] { K.FIREBALL_FRONT_ATK, K.FIREBALL_FRONT_3REN_ATK }),
		(M.TUIJYUU_DAMAGE_SPEEDUP, new double[] { 2.5, 5, 2 }, new[] { K.FIREBALL_CROSS_ATK, K.FIREBALL_BATU_ATK }),
		(M.RECT4_MOVE, new double[] { 1 }, new[] { K.HANI_ON_ATK, K.RANDOM1_HANI_ATK }),
		(M.RANDOM_MOVE, new double[] { 1 }, new[] { K.RANDOM3_HANI_ATK }),
		(M.RANDOMMOVE_NEARTUIJYUU, new double[] { 1, 4, 8, 2, 4 }, new[] { K.PLAYER_ON_FIXBALL_ATK, K.RANDOM_FIXBALL_ATK }),
		(M.STOP, new double[0], new[] { K.RANDOM3_FIXBALL_ATK, K.RANDOM3_BALL_ATK, K.RANDOM_TIME_BALL_ATK }),
		(M.RANDOM_MOVE, new double[] { 1 }, new[] { K.RANDOM3_TIME_BALL_ATK, K.RANDOM_NEAR_BALL_ATK, K.RANDOM3_NEAR_BALL_ATK }),
		(M.TUIJYUU_NORMAL, new double[0], new[] { K.MY_POSITION_HANI_ATK, K.MY_ATKPOS_HANI_ATK }),
		(M.TUIJYUU_SPEEDHENKA, new double[] { 2, 4, 2, 1 }, new[] { K.HANINAI_ATK, K.FIREBALL_5WAY_ATK, K.RANDOM3_HANI_ATK }),
	};
	const int Pool = 4;	// pooled enemies made per pattern (hidden until StageScript spawns them)

	/// <summary>
	/// Register fills these before any enemy is built: Enemy reads tamasii, Atk reads shot, dash,
	/// marker and area, and Marker reads shot, so shot must exist before marker.
	/// </summary>
	static GameObject shot, area, marker, dash, tamasii, drop;

	public static void Register()
	{
		// drop breaks after three launches and is the drop prefab of every pattern on every stage.
		shot = Shot(); area = Area(); marker = Marker(); dash = Dash(); tamasii = Tamasii(); drop = Ball("DropTama", 3);
		var enemies = new GameObject[Types.Length];
		for (int t = 0; t < Types.Length; t++) enemies[t] = Enemy(t);
		// Index i maps to resource names: 0 gives Stage0-1Obj, 1 gives Stage0-2Obj, and from 2 on
		// the name is Stage plus i - 1, so 2 is Stage1Obj and 31 is Stage30Obj; Stage names its
		// prefab by the same rule.
		for (int i = 0; i < 32; i++)
			Host.RegisterResource(i == 0 ? "Stage0-1Obj" : i == 1 ? "Stage0-2Obj" : "Stage" + (i - 1) + "Obj", Stage(i, enemies));
		Host.RegisterResource("TutoVideoObj", TutoVideo());
		Host.RegisterResource("TutoBossDialog", Make.Popup("TutoBossDialog", "幹部出現予告", "次のステージの先に幹部が待っているよ\n珠をぶつけて倒そう", "OK"));
		var anime = Make.Prefab("TutoAnime", typeof(Script_SpriteStudio_Root));
		// SSRootSetScript is given the root component on the same prefab.
		Make.Add<SSRootSetScript>(anime).SSRoot = anime.GetComponent<Script_SpriteStudio_Root>();
		Host.RegisterResource("TutoAnime", anime);
		Host.RegisterResource("TutoReplayAnime", Make.Prefab("TutoReplayAnime"));
		Host.RegisterResource("TutoTamaUnder", Make.Prefab("TutoTamaUnder"));
	}

	// stage StageNo i: bounds that hold the origin, three waves, patterns, placed enemies, points, walls
	static GameObject Stage(int i, GameObject[] enemies)
	{
		// Only stage 0 is the tutorial; indices 21 and 31, resources Stage20Obj and Stage30Obj,
		// are the boss stages.
		bool tuto = i == 0, boss = i == 21 || i == 31;
		// Stage 5 gives w = 8 + 2 = 10 and up = 10 + 1 = 11, so the move range is x from -10 to 10
		// and z from -8 to 11.
		float w = 8 + i % 3, up = 10 + i % 4, down = -8;
		var go = Make.Prefab(i < 2 ? "Stage0-" + (i + 1) + "Obj" : "Stage" + (i - 1) + "Obj");
		var st = Make.Add<StageScript>(go);
		st.HaniUp = up; st.HaniBottom = down; st.HaniLeft = -w; st.HaniRight = w;
		// The clip rectangle is inset from the move range: for stage 5 it is z from -4 to 3 and x
		// from -5 to 5.
		st.ClipUp = up - 8; st.ClipBottom = down + 4; st.ClipLeft = -w + 5; st.ClipRight = w - 5;
		st.TamaList = new List<GameObject>();
		st.TamaInitPos = Points(go, "Ball", new Vector3(0, 0, 3), new Vector3(-3, 0, 4), new Vector3(3, 0, 4), new Vector3(-4, 0, 0), new Vector3(4, 0, 0));
		// Init points sit two units in from the top corners, plus one three units below the top
		// edge; Pop points sit one unit in from all four corners.
		st.TekiInitPos = Points(go, "Init", new Vector3(-w + 2, 0, up - 2), new Vector3(w - 2, 0, up - 2), new Vector3(0, 0, up - 3));
		st.TekiCreatePos = Points(go, "Pop", new Vector3(-w + 1, 0, up - 1), new Vector3(w - 1, 0, up - 1), new Vector3(-w + 1, 0, down + 1), new Vector3(w - 1, 0, down + 1));
		Walls(go, w, up, down);

		// patterns: stage 0 has an empty kind 0 so its first two waves (markers, launches) spawn nothing
		int[] types = tuto ? new[] { 0, 0 } : i == 1 ? new[] { 0, 3 } : new[] { 1 + (i * 2) % 11, 1 + (i * 2 + 1) % 11, 0 };
		// Other stages pick two types from 1 to 11 and end with type 0: stage 5 gives 1 + 10 % 11
		// = 11 and 1 + 11 % 11 = 1, so {11, 1, 0}. Boss stages append type 12, so stage 21 gives
		// {10, 11, 0, 12}.
		if (boss) types = new[] { types[0], types[1], types[2], 12 };
		// Stage 10 gives lv = 2, so each pattern has Hp 20 and Score 200; Atk rises by one every 8
		// stages by integer division, from 5 for stages 1 to 7 up to 8 for 24 to 31.
		float lv = 1 + i * 0.1f;	// tutorial enemies hit for 0 (HpChange lets stage 0 flash a change of 0): a lost tutorial could not be replayed
		st.TekiPatarn = new StageTekiPatarn[types.Length];
		// Even pattern indices get NavSize 1 and odd ones 0; the boss pattern and the tutorial's
		// first pattern create 0 enemies, and every other pattern creates Pool.
		for (int p = 0; p < types.Length; p++)
			st.TekiPatarn[p] = new StageTekiPatarn {
				Hp = 10 * lv, Atk = tuto ? 0 : 5 + i / 8, Score = 100 * lv, AtkKankaku = 4, PreTekiObj = enemies[types[p]],
				NavSize = (EN_TEKI_NAVSIZE)(1 - p % 2), CreateCount = types[p] == 12 || (tuto && p == 0) ? 0 : Pool, PreDropTamaObj = drop };

		// n is 4 for stages 1 to 9, 5 for 10 to 19, 6 for 20 to 29 and 7 for 30 and 31; each
		// stage's three waves need n, n + 1 and n + 2, and each TekiKakuritu list rises to 100.
		int n = 4 + i / 10;
		st.WavePatarnData = tuto ? new[] { Wave(3, 0, new float[] { 100 }), Wave(3, 0, new float[] { 100 }), Wave(5, 2, new float[] { 0, 100 }) }
			: new[] { Wave(n, 2, new float[] { 60, 100 }), Wave(n + 1, 3, new float[] { 40, 80, 100 }), Wave(n + 2, 3, new float[] { 30, 70, 100 }) };

		st.StageTekiData = new List<STekiData>();
		if (!tuto) {
			// Every non-tutorial stage places kind 0 at point 0 and kind 1 at point 1; boss stages
			// add kind 3 at point 2, giving them three placed enemies.
			st.StageTekiData.Add(new STekiData { STekiKind = (EN_STAGE_TEKI_KIND)0, En_Pos = (EN_STAGE_POP_POINT)0 });
			st.StageTekiData.Add(new STekiData { STekiKind = (EN_STAGE_TEKI_KIND)1, En_Pos = (EN_STAGE_POP_POINT)1 });
		}
		if (boss) {
			// Stage 21 has lv 3.1, so its three boss HP entries are about 124, 186 and 248.
			st.BossStageFlg = true; st.BossKind = (EN_STAGE_TEKI_KIND)3; st.BossHp = new double[] { 40 * lv, 60 * lv, 80 * lv };
			st.StageTekiData.Add(new STekiData { STekiKind = (EN_STAGE_TEKI_KIND)3, En_Pos = (EN_STAGE_POP_POINT)2 });
		}
		if (tuto) {
			// The tutorial's mark group is tagged TutorialTag; each of its three marks gets a
			// trigger sphere of radius 1 and a TekiAtkScript, and all three start inactive.
			var tag = Make.Obj("TutorialPos", go); tag.tag = "TutorialTag";
			var marks = Points(tag, "Mark", new Vector3(3, 0, 0), new Vector3(3, 0, 4), new Vector3(-3, 0, 4));
			var chk = Make.Add<TutorialPosCheckScript>(tag);
			chk.TutoPosCheck = new TekiAtkScript[3];
			for (int m = 0; m < 3; m++) {
				Trigger<SphereCollider>(marks[m].gameObject).radius = 1f;
				chk.TutoPosCheck[m] = Make.Add<TekiAtkScript>(marks[m].gameObject);
				marks[m].gameObject.SetActive(false);
			}
		}
		return go;
	}

	/// <summary>
	/// Every wave shares the 1.5 to 4 TCTime range; only the counts and the TekiKakuritu list
	/// differ.
	/// </summary>
	static WavePatarn Wave(int clear, int min, float[] kakuritu)
	{
		return new WavePatarn { ClearTekiNum = clear, TekiMinNum = min, TCTimeMin = 1.5f, TCTimeMax = 4f, TekiKakuritu = kakuritu };
	}

	/// <summary>
	/// Children are named prefix plus index in argument order, so Ball0 to Ball4 match TamaInitPos
	/// indices 0 to 4.
	/// </summary>
	static Transform[] Points(GameObject parent, string name, params Vector3[] pos)
	{
		var r = new Transform[pos.Length];
		for (int i = 0; i < pos.Length; i++) { r[i] = Make.Obj(name + i, parent).transform; r[i].localPosition = pos[i]; }
		return r;
	}

	// GroundTag walls just outside the move range
	static void Walls(GameObject stage, float w, float up, float down)
	{
		// Top and bottom walls sit 1.5 beyond the range and are 2w + 4 wide, overlapping the side
		// walls; side walls sit 1.5 beyond each side and span up - down + 4. For stage 0 the top
		// wall is at z 11.5 and 20 wide, and the side walls are at x -9.5 and 9.5, centred at z 1
		// and 22 long.
		var walls = new[] { (new Vector3(0, 1, up + 1.5f), new Vector3(2 * w + 4, 2, 1)), (new Vector3(0, 1, down - 1.5f), new Vector3(2 * w + 4, 2, 1)),
			(new Vector3(-w - 1.5f, 1, (up + down) / 2), new Vector3(1, 2, up - down + 4)), (new Vector3(w + 1.5f, 1, (up + down) / 2), new Vector3(1, 2, up - down + 4)) };
		foreach (var (pos, size) in walls) {
			var g = Make.Obj("Wall", stage, typeof(BoxCollider));
			g.tag = "GroundTag"; g.transform.localPosition = pos; g.GetComponent<BoxCollider>().size = size;
		}
	}

	static T Trigger<T>(GameObject go) where T : Collider
	{
		// An existing collider of that type is reused, otherwise one is added; either way it
		// becomes a trigger.
		var c = go.GetComponent<T>() ?? go.AddComponent<T>();
		c.isTrigger = true;
		return c;
	}

	static ParticleSystem Particle(GameObject parent, string name)
	{
		return Make.Obj(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
	}

	// a complete enemy of type t
	static GameObject Enemy(int t)
	{
		var (move, num, atk) = Types[t];
		// The prefab is named Boss for type 12 and Teki plus the type index otherwise.
		var go = Make.Prefab(t == 12 ? "Boss" : "Teki" + t, typeof(Animator), typeof(CapsuleCollider), typeof(NavMeshAgent), typeof(Rigidbody));
		go.tag = "TekiTag";
		go.GetComponent<Animator>().AddState("Attack", "animation", (int)EN_TEKI_ANIME.ATK, 1f);
		go.GetComponent<CapsuleCollider>().radius = 0.5f;
		go.GetComponent<NavMeshAgent>().speed = 2.5f;
		go.GetComponent<Rigidbody>().drag = 3f;
		// The attack range is a radius 2.5 trigger sphere on a child, and TekiAtkScript is added
		// to that child, not to the enemy root.
		var range = Make.Obj("AtkRange", go);
		Trigger<SphereCollider>(range).radius = 2.5f;
		var te = Make.Add<TekiScript>(go);
		te.TekiAtkSc = Make.Add<TekiAtkScript>(range);
		te.AtkPosObj = Make.Obj("AtkPos", go);
		te.AtkPosObj.transform.localPosition = new Vector3(0, 0, 2);
		// Only the boss type gets ScaleBai 2.
		te.ScaleBai = t == 12 ? 2f : 1f;
		te.MoveKind = move; te.MoveNum = num;
		te.hitParticles = Particle(go, "HitParticle"); te.DieParticles = Particle(go, "DieParticle"); te.InitParticles = Particle(go, "InitParticle");
		te.PreTekiTamasiiObj = tamasii;
		te.AtkData = new ST_ATK_DATA[atk.Length];
		// AtkData keeps the order of the type's attack list.
		for (int a = 0; a < atk.Length; a++) te.AtkData[a] = Atk(atk[a]);
		return go;
	}

	// attack data with the prefab its kind needs: none (in-range hit), dash hitbox, shot, ball marker or warned area
	static ST_ATK_DATA Atk(K k)
	{
		string s = k.ToString();
		bool near = k == K.HANINAI_ATK || k == K.HANI_DASH_ATK;
		// FIREBALL names are tested before the BALL test because they also contain BALL:
		// FIREBALL_3WAY_ATK takes the shot, RANDOM3_FIXBALL_ATK the marker, and names with
		// neither, such as HANI_ON_ATK or PLAYER_ON_ATK, the warned area.
		var obj = k == K.HANINAI_ATK ? null : k == K.HANI_DASH_ATK ? dash : s.StartsWith("FIREBALL") ? shot : s.Contains("BALL") ? marker : area;
		// Only HANINAI_ATK and HANI_DASH_ATK set HaninaiFlg; every other number is the same for
		// all kinds.
		return new ST_ATK_DATA { AtkKind = k, AtkHatudouTime = 0.4f, HaninaiFlg = near,
			TamaSpeed = 6f, YokokuKaraHatudouTime = 1f, AtkNum1 = 1f, AtkNum2 = 20f, AtkObj = obj };
	}

	// enemy shot; NearHitObj starts NEAR shots when the player comes close
	static GameObject Shot()
	{
		var go = Make.Prefab("TekiTama", typeof(Rigidbody));
		go.GetComponent<Rigidbody>().isKinematic = true;
		Trigger<SphereCollider>(go).radius = 0.4f;
		var sc = Make.Add<TekiTamaScript>(go);
		sc.MyParticleObj = Make.Obj("Particle", go); sc.ShadowObj = Make.Obj("Shadow", go); sc.HitParticleSys = Particle(go, "HitParticle");
		var near = Make.Obj("NearHitObj", go);
		// The near check is a separate child trigger of radius 3, larger than the shot's own 0.4
		// sphere.
		Trigger<SphereCollider>(near).radius = 3f;
		Make.Add<PlayerCheckColliderScript>(near);
		return go;
	}

	// warned area: its collider starts off and is turned on when the warning ends
	static GameObject Area()
	{
		var go = Make.Prefab("TekiYokoku");
		var c = Trigger<SphereCollider>(go); c.radius = 2f; c.enabled = false;
		var sc = Make.Add<TekiYokokuAtkScript>(go);
		sc.YokokuObj = Make.Obj("Yokoku", go); sc.ParticleObj = Make.Obj("Particle", go, typeof(ParticleSystem));
		// The particle child starts inactive too.
		sc.ParticleObj.SetActive(false);
		return go;
	}

	static GameObject Marker()
	{
		var go = Make.Prefab("PointBall");
		var sc = Make.Add<PointBallAtkScript>(go);
		// The marker's PreTamaObj is the shared enemy shot.
		sc.YokokuObj = Make.Obj("Yokoku", go); sc.PreTamaObj = shot;
		return go;
	}

	static GameObject Dash()
	{
		var go = Make.Prefab("DashHit");
		// A 1.5 by 2 by 1.5 trigger box.
		Trigger<BoxCollider>(go).size = new Vector3(1.5f, 2f, 1.5f);
		Make.Add<TekiAtkHitScript>(go);
		return go;
	}

	// death effect: three orbs that scatter and fly to the player
	static GameObject Tamasii()
	{
		var go = Make.Prefab("TekiTamasii");
		var sc = Make.Add<TekiTamasiiScript>(go);
		sc.Particle_Objs = new GameObject[3];
		// All three orbs start inactive.
		for (int i = 0; i < 3; i++) { sc.Particle_Objs[i] = Make.Obj("Orb" + i, go, typeof(ParticleSystem)); sc.Particle_Objs[i].SetActive(false); }
		return go;
	}

	// a ball: breakCt -1 never breaks (the player's balls: NearTama needs one left), else it breaks after that many launches
	public static GameObject Ball(string name, int breakCt)
	{
		var go = Make.Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(NavMeshObstacle), typeof(MeshRenderer));
		go.tag = "TamaTag";
		var rb = go.GetComponent<Rigidbody>();
		rb.drag = 0.8f;
		go.GetComponent<SphereCollider>().radius = 0.5f;
		var sc = Make.Add<TamaScript>(go);
		sc.BreakCt = breakCt; sc.PositionY = 0f;	// on the player's plane: a shot aimed at it pushes it flat
		// The break particle prefab is named after the ball plus Break, such as DropTamaBreak, and
		// carries destroyThisTimed with destroyTime 1.
		sc.BreakParticle = Make.Prefab(name + "Break", typeof(ParticleSystem));
		Make.Add<destroyThisTimed>(sc.BreakParticle).destroyTime = 1f;
		return go;
	}

	// tutorial: the video dialog holder with its three clips, the replay button and the instruction text
	static GameObject TutoVideo()
	{
		var go = Make.Prefab("TutoVideoObj");
		var canvas = Make.Obj("VideoCanvas", go, typeof(RectTransform), typeof(Canvas));
		var sc = Make.Add<TutoVideoDialogScript>(go);
		sc.VideoCanvasObj = canvas;
		sc.VPlayer = Make.Obj("VideoPlayer", canvas, typeof(UnityEngine.Video.VideoPlayer)).GetComponent<UnityEngine.Video.VideoPlayer>();
		sc.TutorialVideo = new UnityEngine.Video.VideoClip[3];
		// Each clip is built directly as 3 long with 90 frames, the same 30 per second ratio
		// Make.Video uses; names run tutorial1 to tutorial3.
		for (int i = 0; i < 3; i++) sc.TutorialVideo[i] = new UnityEngine.Video.VideoClip("tutorial" + (i + 1), 3, 90);
		sc.DialogParentObj = Make.Obj("DialogParent", canvas, typeof(RectTransform), typeof(Canvas));
		// The dialog is a separate prefab kept as PreTutoVideoDialog, not a child of this holder.
		var dlg = Make.Prefab("TutoVideoDialog");
		var pop = Make.Add<TutoVideoPopScript>(dlg);
		pop.TitleLabel = Make.Text(dlg, "Title");
		pop.ButtonImage = Make.Button(dlg, "Button0").GetComponent<Image>();
		sc.PreTutoVideoDialog = dlg;
		sc.SousaButtonObj = Make.Button(canvas, "ReplayButton");
		// The replay button and the instruction text both start inactive.
		sc.SousaButtonObj.SetActive(false);
		sc.TutoSetumeiText = Make.Text(canvas, "TutoSetumei");
		sc.TutoSetumeiText.gameObject.SetActive(false);
		return go;
	}
}
