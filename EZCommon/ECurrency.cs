namespace EZCommon
{
    /// <summary>The currencies of an order (Orders.iCurrency): as the program numbers them (1 the country's own, CInfoToken.iCountryCurrency).</summary>
    public enum ECurrency
    {
        Shekel = 1,
        USD = 2,
        EUR = 3
    }
}
