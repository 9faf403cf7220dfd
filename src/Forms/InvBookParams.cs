using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia.Forms
{
    /// <summary>The parameters of the invoice books that the replication sends (Params of the invoices' property).</summary>
    public class InvBookParams : BCParamsForm
    {
        public InvBookParams(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iInvoiceItemId, a_Token.Dictionary.Translate("InvoiceBooks"), "sHPNumber,InvoiceBusinessName,InvoiceSelfAddress,cVat,EveryTwoMonth,bForceBarcode,FirstInvoiceType_0,FirstInvoiceType_1,FirstInvoiceType_2,FirstInvoiceType_3")
        {
        }
    }
}
