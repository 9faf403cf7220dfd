namespace MidaLia
{
    /// <summary>The mark of a rooms board's cell (its eStyle attribute; 0: none).</summary>
    public enum eCellStyle_t
    {
        WaitingList = 1,
        Quotation = 2,
        SelectedFilterVacancyDates = 3,
        bHasDayUse = 4,
        bHasDayUse_CheckedOut = 5
    }
}
