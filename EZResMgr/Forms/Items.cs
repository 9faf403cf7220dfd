/*
 * Grid form over the Items rows under the token's parent item, keyed by iItemId and showing name,
 * contact and registration columns, sorted by sName.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The properties of the chain (Items under iParentItemId).</summary>
    public class Items : BCTblGridForm
    {
        public Items(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iParentItemId, a_Token.Dictionary.Translate("Items"), "Items", "iItemId", "sName,sEmailAdd,sTels,sWebSite,sHPNumber", "sName")
        {
            // Makes the base form match the parent id it was given against the iParentItemId
            // column.
            _sItemCol = "iParentItemId";
        }
    }
}
