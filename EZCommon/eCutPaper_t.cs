namespace EZCommon
{
    /// <summary>How the slip printer cuts the paper: after feeding it out, or where it stands.</summary>
    public enum eCutPaper_t
    {
        CUT_FEED = 0,
        CUT_NO_FEED = 1
    }
}
