namespace EZdb
{
    /// <summary>A barcode of something that a property sells, sent to the online service.</summary>
    public class CItemBarcodeLineOnLine
    {
        public CWebService Service;
        public short iItemId;
        public string sItemInternalCode = "";
        public string sCode = "";
        public string sCode2 = "";

        public bool InsUpd()
        {
            return Service.InsUpdItemBarcode(iItemId, sItemInternalCode, sCode, sCode2) > 0;
        }
    }
}
