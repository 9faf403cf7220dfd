namespace EZMisc
{
    /// <summary>The links between tables that tblJoins keeps (iJoinType) where a report reads them: an order's line to its invoice, an invoice's lines.</summary>
    public enum eTableJoinType_t
    {
        J10_ResAdds_InvoiceHeader = 10,
        J16_IH_Lines = 16
    }
}
