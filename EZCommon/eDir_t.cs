namespace EZCommon
{
    /// <summary>The direction of the user's language: HR (Hebrew) right to left, LTR left to right.</summary>
    public enum eDir_t
    {
        HR = 0, RTL = 0,
        LTR = 1
    }
}
