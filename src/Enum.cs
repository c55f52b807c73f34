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
