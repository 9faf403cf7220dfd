namespace EZMisc
{
    /// <summary>The kinds of line of the property owner's statement.</summary>
    public enum eRptPropOwnerLineType_t
    {
        Lina = 0,
        Extra = 1,
        Expense = 2,
        Maint = 3,
        MngFee = 4
    }
}
