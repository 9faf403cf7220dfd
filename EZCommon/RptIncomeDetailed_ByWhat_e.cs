namespace EZCommon
{
    /// <summary>How the detailed income report dates and groups its lines (CData.Fill_tmpIncomeDetailed).</summary>
    public enum RptIncomeDetailed_ByWhat_e
    {
        eIncomeDetailed_ByDtCharge = 0,
        eIncomeDetailed_ByDtStart = 1,
        GroupByReservation = 2,
        GroupByOrder_By_FirstNight_Date = 3,
        eDepartments = 4,
        PropMng_MonthlyPayments = 5
    }
}
