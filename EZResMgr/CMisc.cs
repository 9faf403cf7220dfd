using System;
using System.Globalization;
using EZBrain;
using EZdb;
using EZMisc;
using EZCommon;

namespace EZResMgr
{
    public static class CMisc
    {
        /// <summary>The mail address of the client who owns the property of the order (Items.iPropertyOwnerId); "" where it has none.</summary>
        public static string GetPropertyOwner_EMailAdd(CMdb _mdb, EZCommon.CItem Item, short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            int iOwnerId = _mdb.ExecuteIntScalar("SELECT isnull(iPropertyOwnerId, 0) FROM Items WHERE iItemId = " + iItemId);
            if (iOwnerId <= 0) return "";
            return _mdb.ExecuteScaler("SELECT sEmailAdd FROM Clients WHERE iClientId = " + iOwnerId) ?? "";
        }

        /// <summary>
        /// Works out again the paid marks of the order after a change: a line (Reservations.bPaid) is paid where what was paid on it
        /// (tblResLines_Paid) covers its price and its extras; the order (Orders.bPaid) where its invoices (iInvoiceItemId) cover
        /// the price of its active lines and extras, and with its invoices (HasInvoices) its active lines follow that mark.
        /// </summary>
        public static bool Upd_Paid_Marks(CMdb _mdb, CWebService _Service, short iInvoiceItemId, short iItemId, int iOrderId, eResPaidMark_WhatChanged_t eWhatChanged, int iReservationsLineId = 0)
        {
            try
            {
                string sItem = iItemId.ToString(), sOrder = iOrderId.ToString();
                bool bOk = true;
                if (eWhatChanged == eResPaidMark_WhatChanged_t.ResAddTrx && iReservationsLineId > 0)
                {
                    string sLine = iReservationsLineId.ToString();
                    decimal cDue = EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT cPrice FROM Reservations WHERE iItemId = " + sItem + " AND iLineId = " + sLine))
                        + EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT sum(cPrice * iQty) FROM Adds WHERE iItemId = " + sItem + " AND iReservationLineId = " + sLine + " AND iLineStatus = 1"));
                    decimal cPaid = EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT sum(cPaid) FROM tblResLines_Paid WHERE iItemId = " + sItem + " AND iReservationLineId = " + sLine));
                    bOk = _mdb.ExecuteSQL("UPDATE Reservations SET bPaid = " + (cPaid >= cDue ? "1" : "0") + " WHERE iItemId = " + sItem + " AND iLineId = " + sLine);
                }
                decimal cOrderDue = EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT sum(cPrice) FROM Reservations WHERE iItemId = " + sItem + " AND iOrderId = " + sOrder + " AND iLineType = 0 AND iLineStatus = 1"))
                    + EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT sum(cPrice * iQty) FROM Adds WHERE iItemId = " + sItem + " AND iOrderId = " + sOrder + " AND iLineType = 0 AND iLineStatus = 1"));
                decimal cInvoiced = EZMisc.CMisc.ToDecimal(_mdb.ExecuteScaler("SELECT sum(cTotal) FROM InvoiceHeader WHERE iItemId = " + iInvoiceItemId.ToString() + " AND iResItemId = " + sItem + " AND iOrderId = " + sOrder));
                string sPaid = cInvoiced >= cOrderDue ? "1" : "0", sWhere = " WHERE iItemId = " + sItem + " AND iOrderId = " + sOrder + " AND iLineType = 0";
                // its active lines are paid with the order that its invoices cover, and unpaid again with it where they no longer do (a credit invoice)
                if (eWhatChanged == eResPaidMark_WhatChanged_t.HasInvoices && (sPaid == "1" || _mdb.ExecuteScaler("SELECT bPaid FROM Orders" + sWhere) == true.ToString()))
                    bOk = _mdb.ExecuteSQL("UPDATE Reservations SET bPaid = " + sPaid + sWhere + " AND iLineStatus = 1");
                return bOk && _mdb.ExecuteSQL("UPDATE Orders SET bPaid = " + sPaid + sWhere);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("EZResMgr.CMisc.Upd_Paid_Marks", ex);
                return false;
            }
        }

        /// <summary>The name that the property gives its cash register number iCashRegistrNo (Params sCashRegistrName_n); "" where it gives none.</summary>
        public static string sCashRegistrName(EZCommon.CItem Item, CMdb _mdb, short iCashRegistrNo)
        {
            return _mdb.GetParam(Item.iItemId, "sCashRegistrName_" + iCashRegistrNo.ToString()) ?? "";
        }

        /// <summary>
        /// Whether new clients may be given numbers on the online service: the station holds no client of the property that
        /// it made off line and has not yet sent (tmpLineKeys with no new number), whose number a new one would take.
        /// </summary>
        public static bool bClientsIntegrityOk(CWebService _Service, CMdb _mdb, short iItemId)
        {
            if (_Service == null)
                return false;
            return _mdb.ExecuteScaler("SELECT count(*) FROM tmpLineKeys WHERE iItemId = " + iItemId.ToString() + " AND iKeyType = " + ((int)EZCommon.eLineKeyType_t.Clients).ToString() +
                " AND iNewVal IS NULL") == "0";
        }

        /// <summary>Whether the service holds as many orders and reservations of iItemId as the local database (before the station goes on line).</summary>
        public static bool bResIntegrityOk(CWebService ws, CMdb _mdb, short iItemId)
        {
            return bSameCounts(ws, _mdb, iItemId, "Orders", "Reservations");
        }

        /// <summary>Whether the service holds as many invoices (headers and lines) of iInvoiceItemId as the local database.</summary>
        public static bool bInvIntegrityOk(CWebService ws, CMdb _mdb, short iInvoiceItemId)
        {
            return bSameCounts(ws, _mdb, iInvoiceItemId, "InvoiceHeader", "InvoiceLines");
        }

        private static bool bSameCounts(CWebService ws, CMdb _mdb, short iItemId, params string[] asTables)
        {
            System.Data.DataSet ds = ws.dstblRepl("CheckDbIntegrity", "01/01/2001", 0);
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return false;
            foreach (string sTable in asTables)
                if (Convert.ToInt32(ds.Tables[0].Rows[0]["i" + sTable]) != _mdb.ExecuteIntScalar("SELECT count(*) FROM " + sTable + " WHERE iItemId = " + iItemId.ToString()))
                    return false;
            return true;
        }
    }
}
