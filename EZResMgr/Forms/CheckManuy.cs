using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZResMgr.Forms
{
    /// <summary>The cheques received (InvoiceTender lines of tender Cheque), as the open-format export and the invoices read them.</summary>
    public class CheckManuy : BCTblGridForm
    {
        /// <summary>
        /// Uses the token's invoice item id, not iItemId as the other grids do.
        /// </summary>
        public CheckManuy(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iInvoiceItemId, a_Token.Dictionary.Translate("CheckManuy"), "InvoiceTender", "iLineId", "iInvoiceInternalKey,iDepositId,cAmount,sDetails", "cAmount")
        {
            Name = "CheckManuy";
            // The grid is held to the cheque tender, so the other tenders' lines stay out of it.
            Fix("iTenderId", (short)EZCommon.eTenderType_t.Cheque);
        }
    }
}
