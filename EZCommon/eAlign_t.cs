namespace EZCommon
{
    /// <summary>How a slip line stands on the paper; the other names are those that parts of the program give to the same values.</summary>
    public enum eAlign_t
    {
        _e_left = 0, eAlignLeft = 0,
        _e_right = 1, eAlignRight = 1,
        _e_center = 2
    }
}
