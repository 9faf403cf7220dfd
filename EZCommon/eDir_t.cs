namespace EZCommon
{
    /// <summary>The writing direction of the user's language.</summary>
    public enum eDir_t
    {
        eLeft = 0, eDirLeft = 0, eDir_left2right = 0, LTR = 0, ltr = 0, eLeft2Right = 0,
        eRight = 1, eDirRight = 1, eDir_right2left = 1, RTL = 1, RightToLeft = 1, HR = 1
    }
}
