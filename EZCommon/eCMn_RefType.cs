namespace EZCommon
{
    /// <summary>What a free text of the orders refers to (tblRemarks.iRefType): the order's caption.</summary>
    public enum eCMn_RefType
    {
        CapOrderId = 5
    }
}
