/*
 * Carries one expense type's fields and sends them to the online service through the CWebService
 * given at construction.
 */
using EZMisc;

namespace EZdb
{
    /// <summary>A kind of expense (ExpensesTypes), sent to the online service.</summary>
    public class CExpenseType
    {
        private CWebService _Service;
        public short iItemId;
        public short iExpenseId;
        public string sDesc = "";
        public eExpenseType_t eExpenseType;
        public decimal cPartiality;
        public decimal cDepreciation;
        public decimal cVatPartiality;

        public CExpenseType(CWebService a_Service)
        {
            _Service = a_Service;
        }

        public bool InsUpd()
        {
            // The enum is sent as its short value. The result is true only where the service
            // answers with a positive number.
            return _Service.InsUpdExpenseType(iItemId, iExpenseId, sDesc, (short)eExpenseType, cPartiality, cDepreciation, cVatPartiality) > 0;
        }
    }
}
