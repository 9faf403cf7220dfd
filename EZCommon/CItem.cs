namespace EZCommon
{
    /// <summary>A property (item) that the station works for: a row of Items.</summary>
    public class CItem
    {
        public short iItemId;
        public short iParentItemId;
        public short iRealParentItemId;
        public short iInvoiceItemId;
        public bool bHeadOffice;
        public bool bSlave;
        public string sName = "";
    }
}
