namespace EZMisc
{
    /// <summary>The kinds of expense (ExpensesTypes.iExpenseType).</summary>
    public enum eExpenseType_t
    {
        Current = 0,
        Asset = 1
    }
}
