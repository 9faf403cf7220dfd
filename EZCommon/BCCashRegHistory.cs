using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>
    /// An action of the cash register (CashRegHistory): the register, the line and the time; each kind of action
    /// (CCashRegHistory_*) reads its own values from the line.
    /// </summary>
    public abstract class BCCashRegHistory
    {
        public int _iLineId;
        public int _iCasgRegNo;
        public DateTime _dtCreated;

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

        /// <summary>The values of this kind of action, from its line.</summary>
        protected abstract void FillValues(DataRow dr);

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
                FillValues(dr);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr(GetType().Name + ".Fill", ex);
                return false;
            }
        }
    }
}
