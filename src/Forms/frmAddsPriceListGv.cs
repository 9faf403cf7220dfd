/*
 * Shows the property's extras price list (the ItemExtrasPriceList table, keyed by iExtraId) as a
 * grid form built on BCTblGridForm.
 */
using EZMiscForms;

namespace MidaLia
{
    /// <summary>The extras and their prices (ItemExtrasPriceList).</summary>
    public class frmAddsPriceListGv : BCTblGridForm
    {
        /// <summary>
        /// Rows are taken for the token's iItemId. The title is frmAddsPriceList translated into
        /// the token's language. sDesc is passed apart from the column list.
        /// </summary>
        public frmAddsPriceListGv(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("frmAddsPriceList", a_Settings.Token.eLang), "ItemExtrasPriceList", "iExtraId", "sDesc,cPrice,iDeptId,iSubDeptId,sBarcode,bActive", "sDesc")
        {
            Name = "frmAddsPriceListGv";
        }
    }
}
