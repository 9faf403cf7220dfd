using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZInvoice.Forms
{
    /// <summary>The barcodes of the extras (ItemExtrasPriceList.sBarcode), which the replication's ItemBarcodes query sends.</summary>
    public class frmItemBarcodes : BCTblGridForm
    {
        public frmItemBarcodes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ItemBarcodes"), "ItemExtrasPriceList", "iExtraId", "sDesc,sBarcode", "sDesc")
        {
        }
    }
}
