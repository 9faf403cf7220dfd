namespace EZCommon
{
    /// <summary>The size of the letters of a slip line.</summary>
    public enum ePosPrinterFontSize_t
    {
        _e_Normal = 0,
        _e_DoubleSize = 1,
        _e_Small = 2
    }
}
