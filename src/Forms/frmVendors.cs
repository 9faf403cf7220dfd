using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia.Forms
{
    /// <summary>The vendors: clients of the property, as the stock report names them by their iVendorId (sClientName).</summary>
    public class frmVendors : BCTblGridForm
    {
        public frmVendors(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("Vendors"), "Clients", "iClientId", "sFullName,sTel1,sEmailAdd,sAddress", "sFullName")
        {
        }
    }
}
