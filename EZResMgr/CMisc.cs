using System;
using System.Collections.Generic;
using System.Data;
using EZBrain;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static class CMisc
    {
        /// <summary>
        /// Sets the paid mark (bPaid) of an order's lines that are not cancelled (of line iReservationsLineId alone where it
        /// is given) and of the order: paid where it got invoices, not paid where it got new charges. The online service,
        /// where given, gets the same mark.
        /// </summary>
        public static bool Upd_Paid_Marks(CMdb _mdb, CWebService _Service, short iInvoiceItemId, short iItemId, int iOrderId,
            eResPaidMark_WhatChanged_t eWhatChanged, int iReservationsLineId = 0)
        {
            try
            {
                string sPaid = eWhatChanged == eResPaidMark_WhatChanged_t.HasInvoices ? "1" : "0";
                string sWhere = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineStatus = 1"
                    + (iReservationsLineId > 0 ? " AND iLineId = " + iReservationsLineId.ToString() : "");
                List<int> lstLineIds = new List<int>();
                DataSet ds = _mdb.ds("SELECT iLineId FROM Reservations" + sWhere);
                if (ds == null)
                    return false;
                foreach (DataRow dr in ds.Tables[0].Rows)
                    lstLineIds.Add(Convert.ToInt32(dr["iLineId"]));
                bool bRet = _mdb.ExecuteSQL("UPDATE Reservations SET bPaid = " + sPaid + sWhere)
                    && _mdb.ExecuteSQL("UPDATE Orders SET bPaid = " + sPaid + " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString());
                if (bRet && _Service != null && lstLineIds.Count > 0)
                    bRet = _Service.Res_Mark_Paid(iItemId, eWhatChanged.ToString(), iOrderId, iReservationsLineId, lstLineIds.ToArray()) > 0;
                return bRet;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Upd_Paid_Marks", ex);
                return false;
            }
        }
    }
}
