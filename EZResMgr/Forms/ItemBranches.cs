/*
 * Grid form over the ItemBranches rows of the token's item, keyed by iItemBranchId and showing and
 * sorting by sName; BCTblGridForm supplies all behaviour.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The branches of the property (ItemBranches).</summary>
    public class ItemBranches : BCTblGridForm
    {
        public ItemBranches(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ItemBranches"), "ItemBranches", "iItemBranchId", "sName", "sName")
        {
        }
    }
}
