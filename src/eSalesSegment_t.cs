namespace MidaLia
{
    /// <summary>The sales segment of an order (Orders.iSalesSegment); 0 stands for all of them in a report's filter.</summary>
    public enum eSalesSegment_t
    {
        SALESSEG_ALL = 0
    }
}
