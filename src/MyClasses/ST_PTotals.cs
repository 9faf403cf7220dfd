namespace MidaLia.MyClasses
{
    /// <summary>The totals of an owner's room on his statement: rent, extras, expenses, management fee, and what is his.</summary>
    public struct ST_PTotals
    {
        public decimal cRent;
        public decimal cExtras;
        public decimal cExpense;
        public decimal cMngFee;
        public decimal cPropertyOwner;
    }
}
