/*
 * Shows an activity extra's timings in a three-column grid and turns the edited rows back into
 * text. The constructor loads the saved lines of iAddsLineId through ClstActivities, adds one
 * default line where none are saved, and tags each grid row with its CActivityLine.
 * TimingsAsString later builds a new list from the rows, reusing the tagged lines so their other
 * fields carry over, and numbers them again.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZResMgr.Forms
{
    /// <summary>
    /// The timings of an activity extra (its line iAddsLineId) in a grid a user edits (start, end, persons); TimingsAsString gives
    /// them back as ClstActivities' text. Opened on the extra's timings, else on one timing of dtStart and the extra's duration.
    /// </summary>
    public class ActivityTimingView : UserControl
    {
        protected CMdb _mdb;
        protected CInfoToken _Token;
        /// <summary>
        /// Kept for TimingsAsString, which stamps every rebuilt line with this item and line and,
        /// on rows the user added, with this worker.
        /// </summary>
        protected short _iItemId;
        protected int _iAddsLineId;
        protected short _iWorkerId;
        protected DataGridView gvTimings = new DataGridView();

        public ActivityTimingView(CMdb a_mdb, CInfoToken a_Token, short iItemId, int iOrderId, DateTime dtStart, short iAttendantId, int iAddsLineId, int iIndex, short iExtraId,
            short iDeptId, short iSubDeptId, string sDesc, short iDuration, DateTime dtMin, DateTime dtMax, short iResMode, Activity frmActivity)
        {
            _mdb = a_mdb;
            _Token = a_Token;
            _iItemId = iItemId;
            _iAddsLineId = iAddsLineId;
            _iWorkerId = iAttendantId;
            Dock = DockStyle.Fill;
            gvTimings.Dock = DockStyle.Fill;
            gvTimings.Columns.Add("dtStart", a_Token.Dictionary.Translate("Start"));
            gvTimings.Columns.Add("dtEnd", a_Token.Dictionary.Translate("End"));
            gvTimings.Columns.Add("iQty", a_Token.Dictionary.Translate("Qty"));
            Controls.Add(gvTimings);
            // This list is used only to fill the grid; TimingsAsString builds its own.
            ClstActivities lst = new ClstActivities(new CDBInterface(a_mdb));
            lst.LoadFromDB(iItemId, iAddsLineId);
            // Default end is iDuration minutes after dtStart, or 60 where the duration is 0 or
            // less: a start of 10:00 with iDuration 45 ends at 10:45, with 0 at 11:00.
            if (lst.lst.Count == 0)
                lst.lst.Add(new CActivityLine { iItemId = iItemId, iAddsLineId = iAddsLineId, dtStart = dtStart, dtEnd = dtStart.AddMinutes(iDuration > 0 ? iDuration : 60), iWorkerId = iAttendantId });
            // Dates are written as yyyy-MM-dd HH:mm so that TimingsAsString can parse them back
            // with the invariant culture; the row's Tag keeps the loaded line.
            foreach (CActivityLine oLine in lst.lst)
                gvTimings.Rows[gvTimings.Rows.Add(oLine.dtStart.ToString("yyyy-MM-dd HH:mm"), oLine.dtEnd.ToString("yyyy-MM-dd HH:mm"), oLine.iQty.ToString())].Tag = oLine;
        }

        /// <summary>The grid's timings, numbered in their order, as ClstActivities' text.</summary>
        public string TimingsAsString
        {
            get
            {
                ClstActivities lst = new ClstActivities(new CDBInterface(_mdb));
                // Counts only the rows kept, from 0 in grid order, so skipped rows leave no gaps.
                short iIndex = 0;
                foreach (DataGridViewRow row in gvTimings.Rows)
                {
                    DateTime dtStart, dtEnd;
                    short iQty;
                    // The grid's blank new row and rows whose start cannot be parsed are dropped.
                    if (row.IsNewRow || !DateTime.TryParse(Convert.ToString(row.Cells[0].Value), CultureInfo.InvariantCulture, DateTimeStyles.None, out dtStart)) continue;
                    // An unreadable end falls back to the start, giving a zero-length timing; an
                    // unreadable quantity becomes 1.
                    if (!DateTime.TryParse(Convert.ToString(row.Cells[1].Value), CultureInfo.InvariantCulture, DateTimeStyles.None, out dtEnd)) dtEnd = dtStart;
                    if (!short.TryParse(Convert.ToString(row.Cells[2].Value), out iQty)) iQty = 1;
                    // Rows the user typed have no Tag and get a new line with the view's worker;
                    // loaded rows reuse their tagged CActivityLine, which is itself changed here.
                    CActivityLine oLine = row.Tag is CActivityLine ? (CActivityLine)row.Tag : new CActivityLine { iWorkerId = _iWorkerId };
                    oLine.iItemId = _iItemId; oLine.iAddsLineId = _iAddsLineId; oLine.iIndex = iIndex++; oLine.dtStart = dtStart; oLine.dtEnd = dtEnd; oLine.iQty = iQty;
                    lst.lst.Add(oLine);
                }
                return lst.ToString();
            }
        }
    }
}
