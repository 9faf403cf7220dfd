namespace EZCommon
{
    /// <summary>The look of the screens: the system's visual style or the blue one.</summary>
    public enum eCoatingStyle_t
    {
        eVisualStyle = 0,
        Blue = 1
    }
}
