using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EZdb;

namespace EZMisc
{
    /// <summary>Report tables that the program keeps up to date.</summary>
    public static class EZReports
    {
        /// <summary>
        /// The coupons' lines (CouponLines) of the property (the head office: of the chain) as XML (NewDataSet/Table, with sRptName):
        /// of one status where iType > 0, of one client where iClientId > 0, of a serial number that starts with sSerialNum.
        /// </summary>
        public static string xmlRptCouponLines(bool bHeadOffice, CInfoToken _Token, CMdb _mdb, short iItemId, int iLang, string sRptName, short iType, int iClientId, string sSerialNum = "")
        {
            string sSQL = "SELECT L.iItemId, L.iCouponInternalKey, L.iCouponId, L.iSeriesId, L.sCouponNo, L.cValue, L.iStatus, L.iClientId, isnull(C.sFullName, '') AS sFullName," +
                " L.iGuestClientId, L.dtCreated, L.dtValidEnd FROM CouponLines L LEFT JOIN Clients C ON C.iClientId = L.iClientId" +
                " WHERE " + (bHeadOffice ? "L.iItemId IN (SELECT iItemId FROM Items WHERE iItemId = " + iItemId + " OR iParentItemId = " + iItemId + ")" : "L.iItemId = " + iItemId) +
                (iType > 0 ? " AND L.iStatus = " + iType : "") + (iClientId > 0 ? " AND (L.iClientId = " + iClientId + " OR L.iGuestClientId = " + iClientId + ")" : "") +
                (!string.IsNullOrEmpty(sSerialNum) ? " AND L.sCouponNo LIKE '" + sSerialNum.Replace("'", "''") + "%'" : "") + " ORDER BY L.iCouponInternalKey";
            DataSet ds = mdbDs(_mdb, sSQL);
            return ds.GetXml().Replace("<NewDataSet>", "<NewDataSet><sRptName>" + System.Security.SecurityElement.Escape(sRptName ?? "") + "</sRptName><iLang>" + iLang + "</iLang>")
                .Replace("<NewDataSet />", "<NewDataSet><sRptName>" + System.Security.SecurityElement.Escape(sRptName ?? "") + "</sRptName><iLang>" + iLang + "</iLang></NewDataSet>");
        }

        private static DataSet mdbDs(CMdb _mdb, string sSQL)
        {
            DataSet ds = _mdb.ds(sSQL);
            ds.DataSetName = "NewDataSet";
            return ds;
        }

        /// <summary>Rebuilds tblStatistics of the property: for each night, the rooms booked and their price (each line's price spread over its nights).</summary>
        /// <summary>The same, from the main window (frmParent), which shows it is busy while bShowProgress.</summary>
        public static bool Upd_tblStatistics(short iItemId, CInfoToken Token, CMdb mdb, bool bShowProgress, System.Windows.Forms.Form frmParent)
        {
            System.Windows.Forms.Cursor crPrev = frmParent.Cursor;
            if (bShowProgress) frmParent.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try { return Upd_tblStatistics(iItemId, Token, mdb); }
            finally { frmParent.Cursor = crPrev; }
        }

        public static bool Upd_tblStatistics(short iItemId, CInfoToken Token, CMdb mdb)
        {
            DataSet ds = mdb.ds("SELECT dtStart, dtEnd, cPrice FROM Reservations WHERE iItemId = " + iItemId.ToString() + " AND iStatus = 1 AND dtEnd > dtStart");
            if (ds == null)
                return false;
            SortedDictionary<DateTime, decimal[]> lstDays = new SortedDictionary<DateTime, decimal[]>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                DateTime dtStart = Convert.ToDateTime(dr["dtStart"]).Date, dtEnd = Convert.ToDateTime(dr["dtEnd"]).Date;
                int iNights = (dtEnd - dtStart).Days;
                decimal cNight = iNights > 0 ? CMisc.ToDecimal(dr["cPrice"]) / iNights : 0;
                for (DateTime dtDay = dtStart; dtDay < dtEnd; dtDay = dtDay.AddDays(1))
                {
                    if (!lstDays.ContainsKey(dtDay))
                        lstDays.Add(dtDay, new decimal[2]);
                    lstDays[dtDay][0]++;
                    lstDays[dtDay][1] += cNight;
                }
            }
            bool bRes = mdb.ExecuteSQL("DELETE FROM tblStatistics WHERE iItemId = " + iItemId.ToString());
            foreach (KeyValuePair<DateTime, decimal[]> kvp in lstDays)
                bRes &= mdb.ExecuteSQL(string.Format(CultureInfo.InvariantCulture, "INSERT INTO tblStatistics (iItemId, dtDate, iRooms, cPrice) VALUES ({0}, '{1:yyyy-MM-dd}', {2}, {3})",
                    iItemId, kvp.Key, kvp.Value[0], Math.Round(kvp.Value[1], 2)));
            return bRes;
        }
    }
}
