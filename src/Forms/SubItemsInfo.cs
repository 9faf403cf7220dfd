/*
 * A grid form over the SubItems rows of the token's property, keyed by iSubItemId, in which sDesc
 * is the required column.
 */
using EZMiscForms;

namespace MidaLia
{
    /// <summary>The room types of the property (SubItems).</summary>
    public class SubItemsInfo : BCTblGridForm
    {
        public SubItemsInfo(CSettings a_Settings)
            : base(a_Settings.Token, a_Settings.mdb, a_Settings.Token.iItemId, a_Settings.mdb.Translate("SubItemsInfo", a_Settings.Token.eLang), "SubItems", "iSubItemId", "sDesc,iQty,iStandardPersons,iSort,bDorm,sBarcode", "sDesc")
        {
            Name = "SubItemsInfo";
        }
    }
}
