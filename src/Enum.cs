/// <summary>
/// Enum members take integer values in declaration order from zero, so inserting or reordering
/// members shifts every later value.
/// </summary>
public enum EN_TUTORIAL_KIND
{
    VIDEO1_ON,
    WAVE1_MOVE1,
    WAVE1_MOVE2,
    WAVE1_MOVE3,
    VIDEO2_ON,
    WAVE2_TAP1,
    WAVE2_TAP2,
    WAVE2_TAP3,
    VIDEO3_ON,
    WAVE3_TAOSU1,
    WAVE3_TAOSU2,
    WAVE3_TAOSU3,
    WAVE3_TAOSU4,
    WAVE3_TAOSU5,
}

public enum EN_TEKI_STATUS
{
    INIT,
    IDLE,
    WALK,
    DASH,
    ATK,
    ATK_WAIT,
    DAMAGE,
    DEAD,
    DELETE,
}

public enum EN_TEKI_NAVSIZE
{
    /// <summary>
    /// The explicit zero is the default value; M and L follow as 1 and 2.
    /// </summary>
    S = 0,
    M,
    L,
}

public enum EN_TEKI_MOVE_KIND
{
    NON,
    TUIJYUU_NORMAL,
    STOP,
    TUIJYUU_SPEEDHENKA,
    KYORI_TORU,
    TUIJYUU_DAMAGE_SPEEDUP,
    RECT4_MOVE,
    RANDOM_MOVE,
    RANDOMMOVE_NEARTUIJYUU,
}

public enum EN_UPGRADE_KIND
{
    ATK,
    DEF,
    TAMASII_UP,
    HP,
    RANGE,
    FORCE,
    TAMANUM,
    /// <summary>
    /// MAX_COUNT equals 7, the number of kinds declared before it; adding a kind above it raises
    /// that count.
    /// </summary>
    MAX_COUNT,
}

public enum EN_LV_KIND
{
    ATK,
    DEF,
    HP,
    POINT_UP,
    TAMA_RANGE,
    TAMA_POWER,
    TAMA_NUM,
}

//0～5がまとめ買い(ALL)の対象
public enum EN_KAKIN_KIND
{
    ATK,
    DEF,
    TAMASII_UP,
    HP,
    RANGE,
    FORCE,
    TAMANUM,
    ALL,
}

//AREA_CLEAR以降はゲームオーバーを無視、BOSS_CLEARWAIT1以降は敵が眠る
public enum EN_BATTLE_ST
{
    INIT,
    STAGE_START,
    WAVE_START,
    BOSS_SHUTUGEN,
    TUTORIAL_DIALOG,
    BATTLE,
    STOP,
    BOSS_CLEARWAIT1,
    AREA_CLEAR,
    STAGE_END,
    GAMEOVER,
    GAMEOVER_END,
    STAGE_CHANGE,
    CHANGE_SCENE,
}

//5以上はHP変化なし
public enum EN_PLAYER_ST
{
    INIT,
    IDLE,
    WALK,
    ATK,
    CLEAR = 5,
    DIE,
}

public enum EN_STAGE_TEKI_KIND
{
    TEKI1,
}

public enum EN_STAGE_POP_POINT
{
    INIT_POS1,
}

public enum EN_TEKI_BALL_KIND
{
    NORMAL,
    FIX,
    NEAR,
    WAIT,
}

public enum EN_TEKI_ATK_KIND
{
    NON,
    HANINAI_ATK,
    HANI_DASH_ATK,
    FIREBALL_FRONT_ATK,
    FIREBALL_FRONT_3REN_ATK,
    FIREBALL_3WAY_ATK,
    FIREBALL_5WAY_ATK,
    FIREBALL_8WAY_ATK,
    FIREBALL_CROSS_ATK,
    FIREBALL_BATU_ATK,
    PLAYER_ON_ATK,
    HANI_ON_ATK,
    RANDOM1_HANI_ATK,
    RANDOM3_HANI_ATK,
    PLAYER_ON_FIXBALL_ATK,
    RANDOM_FIXBALL_ATK,
    RANDOM3_FIXBALL_ATK,
    RANDOM3_BALL_ATK,
    RANDOM_TIME_BALL_ATK,
    RANDOM3_TIME_BALL_ATK,
    RANDOM_NEAR_BALL_ATK,
    RANDOM3_NEAR_BALL_ATK,
    MY_POSITION_HANI_ATK,
    MY_ATKPOS_HANI_ATK,
}

//Animatorの"animation"の値
public enum EN_TEKI_ANIME
{
    IDEL,
    MOVE,
    ATK,
    DAMAGE,
    DIE,
}

//SoundManager.SE_Systemの番号
public enum EN_SE_SYSTEM
{
    SE_PIKO_OK,
    SE_ATK,
    SE_ATK_HIT,
    SE_DAMAGE,
    SE_TEKI_DIE,
    SE_BOSS_DIE,
    SE_TAMA_TEKI_HIT,
    SE_TAMA_KABE,
    SE_TAMA_BREAK,
    SE_TAMASII_GET,
    SE_COIN,
    SE_CHIRIN,
    SE_POWERUP,
    SE_WAVE_CLEAR,
    SE_CLEAR,
    SE_TIME_SEC,
}

//SoundManager.BGMの番号
public enum EN_BGM_KIND
{
    BGM_OPENING,
    BGM_MAIN,
    BGM_BOSS,
    BGM_STORY,
    BGM_RESULT,
    BGM_GAMEOVER,
}

public enum EN_AC_KIND
{
    PLAYER,
    KAKIN,
}

public enum EN_KANJYOU_KIND
{
    NORMAL,
    HISCORE,
    BAD,
}

public enum EN_RESULT_TUTORIAL_KIND
{
    TAP_NEXT,
    TAP_KYOUKA,
    TAP_TAMASII,
    TAP_ATK_UP,
    TAP_DEF_UP,
    TAP_KYOUKA_MODORU,
}

public enum EN_GAMEN
{
    TITLE_GAMEN,
}
