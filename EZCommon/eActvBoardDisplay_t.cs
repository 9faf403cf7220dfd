namespace EZCommon
{
    /// <summary>How the activities board lays out a day: Draft, a row an activity place and a column an hour; Vertical, a row an hour.</summary>
    public enum eActvBoardDisplay_t
    {
        Draft = 0,
        Vertical = 1
    }
}
