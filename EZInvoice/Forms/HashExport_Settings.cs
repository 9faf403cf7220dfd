using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZInvoice.Forms
{
    /// <summary>The settings of the book keeping export that CBookKeepingExport and the main window read (Params of the invoices' property).</summary>
    public class HashExport_Settings : BCParamsForm
    {
        public HashExport_Settings(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iInvoiceItemId, a_Token.Dictionary.Translate("HashExport"), "sHashExportDir,iExportType_ByLineId,EveryTwoMonth,iLastExport_End,iLastDepositExport_End,iBookKeeperSoftware,iClientAcc_Mode,bHashDos,bExportBankDeposits,bExportClientsList,sAccDebit1,sAccDebit2,sAccCredit2,sAccBank")
        {
        }
    }
}
