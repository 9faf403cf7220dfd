namespace EZCommon
{
    /// <summary>How a board's screen shows it.</summary>
    public enum eDisplayMode_t
    {
        Normal = 0
    }
}
