using System.Data;

namespace EZCommon
{
    /// <summary>A tax document (InvoiceHeader): the local one (EZResMgr.CInvoice) or the online service's (EZResMgr.CInvoiceOnLine).</summary>
    public abstract class BCInvoice
    {
        public short iItemId;
        public int iInvoiceInternalKey;
        public int iInvoiceId;
        public eInvoiceType_t InvoiceType;
        public short iResItemId;
        public int iClientId;
        public int iOrderId;
        public decimal cAmount;
        public decimal cVat;
        public System.DateTime dtCreated;
        public string sRemark = "";

        /// <summary>Writes the document as a new one; a table whose first row holds its iInvoiceInternalKey, null where it failed.</summary>
        public abstract DataSet DBInsert(CItem Item);

        // the document on the screen, on the printer (bSilent: with no dialog) and on the slip printer, in the language of its client
        public abstract void Show(System.Windows.Forms.IWin32Window Owner, CItem Item, int a_iInvoiceInternalKey);
        public abstract void Print(System.Windows.Forms.IWin32Window Owner, CItem Item, int a_iInvoiceInternalKey, bool bSilent);
        public abstract bool PosPrinterPrint(EZResMgr.CDictionary Dictionary, CItem Item, int a_iInvoiceInternalKey, eLang_t eLang);
    }
}
