namespace EZCommon
{
    /// <summary>The kinds of link of tblJoins (iJoinType).</summary>
    public enum eJoinType_t
    {
        ePropertyOwnerRoom = 8,
        PropertyOwnerStatement = 9,
        PropertyOwnerStatement_Extra = 10,
        ActivitiesJoinColor = 12
    }
}
