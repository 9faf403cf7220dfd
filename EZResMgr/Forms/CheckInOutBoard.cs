/*
 * Shows two read-only grids in a fixed 600x400 window: the upper one lists today's arrivals and
 * the lower one lists today's departures. OnLoad calls RefreshDisplay, and that method can be
 * called again later to re-read both lists. RefreshDisplay asks Lines for each list, giving it a
 * date column and a day offset. Lines builds a one-day range on that column and keeps only rows of
 * the token's item with iStatus 1, ordered by room.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>Today's arrivals and departures: the active reservation lines that start today, or whose last night (dtEnd) was yesterday, with their clients.</summary>
    public class CheckInOutBoard : Form
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private DataGridView gvCheckIn = new DataGridView();
        private DataGridView gvCheckOut = new DataGridView();

        public CheckInOutBoard(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = "CheckInOutBoard";
            Text = _Token.Dictionary.Translate("CheckInOutBoard");
            ClientSize = new Size(600, 400);
            gvCheckIn.Name = "gvCheckIn";
            gvCheckOut.Name = "gvCheckOut";
            foreach (DataGridView gv in new DataGridView[] { gvCheckIn, gvCheckOut })
            {
                gv.ReadOnly = true;
                gv.AllowUserToAddRows = false;
            }
            // The grids are stacked, each 190 pixels high, with a 10-pixel gap between them.
            gvCheckIn.SetBounds(5, 5, 590, 190);
            gvCheckOut.SetBounds(5, 205, 590, 190);
            Controls.AddRange(new Control[] { gvCheckIn, gvCheckOut });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RefreshDisplay();
        }

        /// <summary>Reads today's arrivals and departures again.</summary>
        public void RefreshDisplay()
        {
            // Offset 0 on dtStart gives lines starting today; offset -1 on dtEnd gives lines whose
            // dtEnd is yesterday.
            gvCheckIn.DataSource = Lines("dtStart", 0);
            gvCheckOut.DataSource = Lines("dtEnd", -1);
        }

        private DataTable Lines(string sDateCol, int iDays)
        {
            // The offset is added to today's midnight, so the range is never shifted by the
            // current time of day.
            DateTime dtDay = EZCommon.dt.Now().Date.AddDays(iDays);
            // The range runs from the day's midnight up to, but not including, the next midnight,
            // so any time on that day matches. The LEFT JOIN keeps reservations that have no
            // matching client.
            DataSet ds = _mdb.ds("SELECT r.iOrderId, r.iRoomId, c.sFullName, r.dtStart, r.dtEnd, r.iAdults, r.iChilds FROM Reservations r LEFT JOIN Clients c ON c.iItemId = r.iItemId AND c.iClientId = r.iClientId"
                + " WHERE r.iItemId = " + _Token.iItemId.ToString() + " AND r.iStatus = 1"
                + " AND r." + sDateCol + " >= '" + dtDay.ToString("yyyy-MM-dd") + "' AND r." + sDateCol + " < '" + dtDay.AddDays(1).ToString("yyyy-MM-dd") + "' ORDER BY r.iRoomId");
            // When the result has no table, the grid gets null and shows nothing.
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }
    }
}
