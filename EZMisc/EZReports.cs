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
