namespace EZCommon
{
    /// <summary>How a slip printer aligns its lines (left for left-to-right languages, right for Hebrew).</summary>
    public enum eAlign_t
    {
        eAlignLeft = 0,
        eAlignRight = 1
    }
}
