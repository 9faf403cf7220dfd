/*
 * Shows the property's price levels (the PriceLevels table, keyed by iPriceLevel) as a grid form
 * built on BCTblGridForm.
 */
using EZMiscForms;

namespace MidaLia
{
    /// <summary>The price levels of the property (PriceLevels).</summary>
    public class frmPriceLevels : BCTblGridForm
    {
        /// <summary>
        /// Rows are taken for the token's iItemId. The title is frmPriceLevels translated into the
        /// token's language.
        /// </summary>
        public frmPriceLevels(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("frmPriceLevels", a_Settings.Token.eLang), "PriceLevels", "iPriceLevel", "sDesc,iPriceLevel_Extras,bBreakFastInclude,bLunchInclude,bDinnerInclude,bActive", "sDesc")
        {
            Name = "frmPriceLevels";
        }
    }
}
