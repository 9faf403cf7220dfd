namespace EZCommon
{
    /// <summary>
    /// The layout of a slip line (CPosPrintLine): a text on its own (sDesc, else sText), a name with its
    /// description at the other side (sDesc, sDesc2; the 2 a narrower name part), or a name with its amount (sDesc, cPrice).
    /// </summary>
    public enum eLineType_t
    {
        _e_Window = 0,
        _e_NameDescription = 1,
        _e_NameDescription2 = 2,
        _e_NamePrice = 3
    }
}
