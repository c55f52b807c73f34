/// <summary>
/// Value type pairing a back flag with a float timer; a default instance holds false and 0.
/// </summary>
public struct ST_PA_PBACK
{
    public bool pa_back_flg;
    public float pa_ct;
}
