/*
 * Sets up the shared grid form on BillsTypes: key iBillTypeId, column sDesc, under the translated
 * title Bills.
 */
using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The bills' types of the property (BillsTypes).</summary>
    public class BillsTypes : BCTblGridForm
    {
        public BillsTypes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("Bills"), "BillsTypes", "iBillTypeId", "sDesc", "sDesc")
        {
        }
    }
}
