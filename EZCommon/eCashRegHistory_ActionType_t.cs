namespace EZCommon
{
    /// <summary>An action of the cash register's history: the beginning of the day, a payment out, a Z report.</summary>
    public enum eCashRegHistory_ActionType_t
    {
        Unknown = 0,
        BOD = 1,
        PaidOut = 2,
        RptZ = 3
    }
}
