namespace EZCommon
{
    /// <summary>A property (a line of Items) as CInfoToken.lstItems holds it.</summary>
    public class CItem
    {
        public short iItemId;
        public short iParentItemId;
        public short iRealParentItemId;
        public short iInvoiceItemId;
        public short iCallCntrItemId;
        public bool bForeignItem;
        public string sName = "";
    }
}
