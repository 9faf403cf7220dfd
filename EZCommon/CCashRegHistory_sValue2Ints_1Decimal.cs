using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>
    /// A Z report of the cash register (CashRegHistory): the invoices' internal keys that it closed (start, end) and the
    /// cash that the cashier declared (-1: none).
    /// </summary>
    public class CCashRegHistory_sValue2Ints_1Decimal
    {
        public int _iLineId;
        public int _iCasgRegNo;
        public DateTime _dtCreated;
        public int iInvoiceInternalKey_Start;
        public int iInvoiceInternalKey_End;
        public decimal cCashierDeclaration = -1;

        /// <summary>The register's last action of this kind (CashRegHistory); false where it has none.</summary>
        public bool FillLastAction(CMdb mdb, short iInvoiceItemId, short iCashRegNo, eCashRegHistory_ActionType_t eActionType)
        {
            return Fill(mdb, "SELECT TOP 1 * FROM CashRegHistory WHERE iItemId = " + iInvoiceItemId + " AND iCashRegNo = " + iCashRegNo +
                " AND iActionType = " + (int)eActionType + " ORDER BY iLineId DESC");
        }

        /// <summary>The register's action of that line (CashRegHistory.iLineId); false where there is none.</summary>
        public bool FillByLineId(CMdb mdb, short iInvoiceItemId, short iCashRegNo, int iLineId)
        {
            return Fill(mdb, "SELECT * FROM CashRegHistory WHERE iItemId = " + iInvoiceItemId + " AND iCashRegNo = " + iCashRegNo + " AND iLineId = " + iLineId);
        }

        private bool Fill(CMdb mdb, string sSQL)
        {
            try
            {
                DataSet ds = mdb.ds(sSQL);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return false;
                DataRow dr = ds.Tables[0].Rows[0];
                _iLineId = Convert.ToInt32(dr["iLineId"]);
                _iCasgRegNo = Convert.ToInt32(dr["iCashRegNo"]);
                _dtCreated = dr["dtCreated"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["dtCreated"]);
                iInvoiceInternalKey_Start = dr["iInvoiceInternalKey_Start"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iInvoiceInternalKey_Start"]);
                iInvoiceInternalKey_End = dr["iInvoiceInternalKey_End"] == DBNull.Value ? 0 : Convert.ToInt32(dr["iInvoiceInternalKey_End"]);
                cCashierDeclaration = dr["cCashierDeclaration"] == DBNull.Value ? -1 : Convert.ToDecimal(dr["cCashierDeclaration"]);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CCashRegHistory_sValue2Ints_1Decimal.Fill", ex);
                return false;
            }
        }
    }
}
