namespace EZCommon
{
    /// <summary>What the inventory screen does: stock in, stock out, stock taking, the stock report.</summary>
    public enum eFormInventory_t
    {
        Inv_StockIn = 0,
        Inv_StockOut = 1,
        Inv_Stocktaking = 2,
        Inv_RptStock = 3
    }
}
