namespace EZCommon
{
    /// <summary>The direction of the user's language: HR (Hebrew) right to left, LTR left to right.</summary>
    public enum eDir_t
    {
        HR = 0, RTL = 0, eRight = 0, eDirRight = 0, eDir_right2left = 0, RightToLeft = 0,
        LTR = 1, ltr = 1, eLeft = 1, eDirLeft = 1, eDir_left2right = 1
    }
}
