namespace EZCommon
{
    /// <summary>The currencies of an order (Orders.iCurrency): as the program numbers them (0 the country's own).</summary>
    public enum ECurrency
    {
        Shekel = 0,
        USD = 1,
        EUR = 2,
        GBP = 3
    }
}
