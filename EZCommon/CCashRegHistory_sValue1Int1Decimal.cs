using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>An action of the cash register that carries an amount, such as the opening of the day (BOD): the register, the time and the cash put in.</summary>
    public class CCashRegHistory_sValue1Int1Decimal
    {
        public int _iCasgRegNo;
        public DateTime _dtCreated;
        public decimal cCashAmount;
        public int _iLineId;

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
                cCashAmount = dr["cAmount"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["cAmount"]);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CCashRegHistory_sValue1Int1Decimal.Fill", ex);
                return false;
            }
        }
    }
}
