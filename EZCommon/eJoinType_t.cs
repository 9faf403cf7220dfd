namespace EZCommon
{
    /// <summary>The kinds of link of tblJoins (iJoinType) between two entities (iLeftId, iRightId).</summary>
    public enum eJoinType_t
    {
        Invoice2Res = 1,
        Invoice2Add = 2,
        InvoiceLine2Reservation = 3,
        InvoiceLine2Add = 4,
        Reservation2LastInvoice = 5,
        ResSplit2Res = 6,
        ResMemmberPrior2Res = 7,
        ePropertyOwnerRoom = 8,
        PropertyOwnerStatement = 9,
        PropertyOwnerStatement_Extra = 10,
        eJoinAdds_Fixed = 11,
        ActivitiesJoinColor = 12,
        AContact = 13
    }
}
