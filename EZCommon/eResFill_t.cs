namespace EZCommon
{
    /// <summary>What a reservation is filled with.</summary>
    public enum eResFill_t
    {
        eAll = 0
    }
}
