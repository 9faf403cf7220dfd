namespace EZCommon
{
    /// <summary>Which date of an order the orders report selects by.</summary>
    public enum RptOrders_ByWhat_e
    {
        ByOrder = 0,
        ByDtStart = 1,
        ByCreationDate = 2
    }
}
