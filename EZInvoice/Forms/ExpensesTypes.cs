using EZdb;
using EZMisc;
using EZMiscForms;

namespace EZInvoice.Forms
{
    /// <summary>The expenses' types of the property (ExpensesTypes), as the replication sends them.</summary>
    public class ExpensesTypes : BCTblGridForm
    {
        public ExpensesTypes(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, a_Token.iItemId, a_Token.Dictionary.Translate("ExpensesTypes"), "ExpensesTypes", "iExpenseId", "sDesc,iExpenseType,cPartiality,cDepreciation,cVatPartiality", "sDesc")
        {
        }
    }
}
