namespace EZMisc
{
    /// <summary>What a remark of tblRemarks refers to (iRefType) where a report reads it.</summary>
    public enum eTableRefType_t
    {
        ResOrders = 6
    }
}
