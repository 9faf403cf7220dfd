namespace EZCommon
{
    /// <summary>Which lines CStat2.dsIncomeDetails takes: all, the orders' headers only, the extras by item, the property owner's, the rooms only.</summary>
    public enum cStat2_ReportType_e
    {
        None = 0,
        All = 1,
        eSummaryOrdersHeadersOnly = 2,
        N09_byItemExtra = 3,
        PropertyOwnerReport = 4,
        Reservations = 5
    }
}
