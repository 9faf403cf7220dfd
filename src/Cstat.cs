/*
 * Builds per-day occupancy and revenue figures for one item over a date range, then totals them.
 * Fill creates one CStatLine per day from a_dtStart up to but not including a_dtEnd. It runs two
 * queries taken from the "CStat" entry and spreads each order's days and price across those lines,
 * while also counting orders and cancellations. CalcSums then adds the lines into _TotalLines, and
 * AvgRooms and AvgBegs read those totals, so the calls must come in the order Fill, CalcSums, then
 * the averages.
 */
using System;
using System.Data;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// Counters for one day, or, in _TotalLines, for the whole range; each _Turists field repeats
    /// its base field for rows flagged bTurist only.
    /// </summary>
    public class CStatLine
    {
        public int iTotalRooms;
        public int iTotalBeds;
        public int iRooms;
        public int iRooms_Turists;
        public int iBeds;
        public int iBeds_Turists;
        public int iOOO;
        public decimal cPrice;
        public decimal cPrice_Turists;
        public decimal cAdds;
        public decimal cAdds_Turists;
    }
    public class CStat
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private Int16 _iItemId;
        private DateTime _dtStart, _dtEnd;
        /// <summary>
        /// One CStatLine per day, with index 0 being a_dtStart; it is created only by Fill.
        /// </summary>
        private Array aDates;
        /// <summary>
        /// Counts from the last Fill, where each order is counted once per run of adjacent rows
        /// sharing an iOrderId.
        /// </summary>
        private int _iOrders;
        private int _iOrders_Turists;
        private int _iCancels;
        private int _iCancels_Turists;
        private CStatLine _TotalLines;

        public CStat(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }
        public void CalcSums()
        {
            CStatLine a;
            // Totals are rebuilt from zero on each call, so repeated calls do not accumulate;
            // aDates must already be set by Fill.
            _TotalLines = new CStatLine();
            for (int i = 0; i < aDates.Length; i++)
            {
                a = (CStatLine)aDates.GetValue(i);
                _TotalLines.iTotalRooms += a.iTotalRooms;
                _TotalLines.iTotalBeds += a.iTotalBeds;
                _TotalLines.iRooms += a.iRooms;
                _TotalLines.iRooms_Turists += a.iRooms_Turists;
                _TotalLines.iBeds += a.iBeds;
                _TotalLines.iBeds_Turists += a.iBeds_Turists;
                _TotalLines.iOOO += a.iOOO;
                _TotalLines.cPrice += a.cPrice;
                _TotalLines.cPrice_Turists += a.cPrice_Turists;
                _TotalLines.cAdds += a.cAdds;
                _TotalLines.cAdds_Turists += a.cAdds_Turists;
            }
        }
        public decimal AvgRooms
        {
            // Occupied room-days divided by available room-days; decimal division throws
            // DivideByZeroException when iTotalRooms is zero, for example for an empty range.
            get { return (Convert.ToDecimal(_TotalLines.iRooms) / Convert.ToDecimal(_TotalLines.iTotalRooms)); }
        }
        public decimal AvgBegs
        {
            get { return (Convert.ToDecimal(_TotalLines.iBeds) / Convert.ToDecimal(_TotalLines.iTotalBeds)); }
        }
        public bool Fill(Int16 a_iItemId, DateTime a_dtStart, DateTime a_dtEnd)
        {
            DataSet dset;
            string sSQL;
            string[] sSQLArr;
            string sLine;
            DateTime dtStart, dtEnd;
            int iBrDays, iOrderId;
            int iiOrderId = 0;
            TimeSpan tsDiff = a_dtEnd - a_dtStart;
            iBrDays = tsDiff.Days;
            // A range from the 1st to the 4th gives three lines, for the 1st, 2nd and 3rd; a_dtEnd
            // itself gets no line, and an end before the start makes the length negative, which
            // throws.
            aDates = Array.CreateInstance(typeof(CStatLine), iBrDays);
            _iOrders = _iOrders_Turists = _iCancels = _iCancels_Turists = 0;
            CStatLine _cLine;
            int iPers;
            int iQty;
            bool bTurist;
            decimal cPrice;
            Int16 iStatus;
            for (int i = 0; i < iBrDays; i++)
            {
                _cLine = new CStatLine();
                aDates.SetValue(_cLine, i);
            }
            sSQL = _mdb.SQLQuery("CStat");
            // Values are inserted into the query text as strings, and @dtCheckOut receives the
            // start date.
            sSQL = sSQL.Replace("@iItemId", a_iItemId.ToString());
            sSQL = sSQL.Replace("@dtStart", a_dtStart.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtEnd", a_dtEnd.ToString("yyyy-MM-dd"));
            sSQL = sSQL.Replace("@dtCheckOut", a_dtStart.ToString("yyyy-MM-dd"));
            // The query text holds two statements separated by "~": the first gives the item's
            // capacity, the second gives the order rows.
            sSQLArr = sSQL.Split(Convert.ToChar("~"));
            sSQL = sSQLArr[0];
            dset = _mdb.ds(sSQL);
            iQty = 0;
            iPers = 0;
            // Only the first row is read, and an empty result throws here; its capacity is copied
            // to every day line.
            DataRow drow = dset.Tables[0].Rows[0];
            iQty = Convert.ToInt32(drow["iQty"]);
            iPers = Convert.ToInt32(drow["iStandardPersons"]);
            for (int i = 0; i < iBrDays; i++)
            {
                _cLine = (CStatLine)aDates.GetValue(i);
                _cLine.iTotalRooms = iQty;
                _cLine.iTotalBeds = iPers;
            }
            sSQL = sSQLArr[1];
            dset = _mdb.ds(sSQL);
            for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
            {
                DataRow dr1 = dset.Tables[0].Rows[i];
                dtStart = Convert.ToDateTime(dr1["dtStart"]);
                dtEnd = Convert.ToDateTime(dr1["dtEnd"]);
                tsDiff = dtEnd - dtStart;
                iBrDays = tsDiff.Days;
                iOrderId = Convert.ToInt32(dr1["iOrderId"]);
                iStatus = Convert.ToInt16(dr1["iStatus"]);
                iPers = Convert.ToInt32(dr1["iBeds"]);
                Int16 iCurrency = Convert.ToInt16(dr1["iCurrency"]);
                decimal cExchangeRate = Convert.ToDecimal(dr1["cExchangeRate"]);
                decimal cDiscount = Convert.ToDecimal(dr1["cDiscount"]);
                cPrice = Convert.ToDecimal(dr1["cPrice"]);
                bool bCoupon = Convert.ToBoolean(dr1["bCoupon"]);
                bTurist = Convert.ToBoolean(dr1["bTurist"]);
                // Counting relies on rows of one order being adjacent, and the status on an
                // order's first row decides whether it counts as an order or a cancellation.
                if (iiOrderId != iOrderId)
                {
                    if (iStatus > 0)
                    {
                        _iOrders++;
                        if (bTurist) _iOrders_Turists++;
                    }
                    else
                    {
                        _iCancels++;
                        if (bTurist) _iCancels_Turists++;
                    }
                    iiOrderId = iOrderId;
                }
                if (iStatus > 0 && dtEnd >= dtStart)
                {
                    // The stay is clipped to the requested days, and the loop includes dtEnd
                    // itself, so k stays between 0 and the array length minus one.
                    for (DateTime dt = (dtStart < a_dtStart ? a_dtStart : dtStart); dt <= (dtEnd > a_dtEnd.AddDays(-1) ? a_dtEnd.AddDays(-1) : dtEnd); dt = dt.AddDays(1))
                    {
                        int k = (dt - a_dtStart).Days;
                        _cLine = (CStatLine)aDates.GetValue(k);
                        // A zero or negative order id marks the room out of order on that day
                        // instead of an occupied booking.
                        if (iOrderId > 0)
                        {
                            _cLine.iRooms++;
                            if (bTurist) _cLine.iRooms_Turists++;
                            _cLine.iBeds += iPers;
                            if (bTurist) _cLine.iBeds_Turists += iPers;
                            // The price is split over iBrDays + 1 days to match the inclusive
                            // loop: a stay from the 1st to the 3rd has iBrDays 2 and puts cPrice/3
                            // on each of three days.
                            _cLine.cPrice += (cPrice / Convert.ToDecimal(iBrDays + 1));
                            if (bTurist) _cLine.cPrice_Turists += (cPrice / Convert.ToDecimal(iBrDays + 1));
                        }
                        else _cLine.iOOO++;
                    }
                }
            }
            // The result is always true; failures surface as exceptions instead.
            return (true);
        }//bool Fill(Int16 a_iItemId, DateTime a_dtStart, DateTime a_dtEnd)
    }//class CStat    
}
