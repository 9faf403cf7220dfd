namespace EZCommon
{
    /// <summary>The kinds of link of tblJoins (iJoinType).</summary>
    public enum eJoinType_t
    {
        ActivitiesJoinColor = 12
    }
}
