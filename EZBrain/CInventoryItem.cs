namespace EZBrain
{
    /// <summary>An extra kept in stock, in a period (CRptInventory): its stock at the period's start, what came in and went out in it, its cost.</summary>
    public class CInventoryItem
    {
        public short iItemId;
        public short iExtraId;
        public string sDesc = "";
        public string sBarcode = "";
        public decimal cUnitCost;
        public int iBaseLineStock;
        public int iInventoryIn;
        public int iInventoryOut;
    }
}
