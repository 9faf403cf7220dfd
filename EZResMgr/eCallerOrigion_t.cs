namespace EZResMgr
{
    /// <summary>The program that asks for a change of a reservation.</summary>
    public enum eCallerOrigion_t
    {
        MidaLia = 0
    }
}
