using System;
using System.Data;
using System.Text;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr.MyClasses
{
    /// <summary>
    /// The reservation lines of the rooms board from the first day of this month on, read once (RoomsBoard[0] over
    /// every room, and RoomsBoard[5] for the waiting list and the quotations) and kept in memory: each refresh of
    /// the board takes its period, filter and rooms from it, and a line's room or status change is made in it.
    /// </summary>
    public class CCalendarRooms_InMemoryList
    {
        CInfoToken _Token;
        CMdb _mdb;
        CSubItemList _lstSubItems;
        DataTable _dtLines;
        DataTable _dtWaitingList;
        DateTime _dtFrom;

        public CCalendarRooms_InMemoryList(CInfoToken a_Token, CMdb a_mdb, CSubItemList a_lstSubItems)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _lstSubItems = a_lstSubItems;
        }

        public void Fill()
        {
            Fill(false);
        }

        /// <summary>Reads the lines (again when bAlways, or when the month changed).</summary>
        public void Fill(bool bAlways)
        {
            DateTime dtFrom = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            if (_dtLines != null && !bAlways && dtFrom == _dtFrom)
                return;
            try
            {
                string[] saSQL = _mdb.SQLQuery("RoomsBoard").Split('~');
                _dtLines = _mdb.ds(Replace(_mdb.RemoveRemarks(saSQL[0]), dtFrom)).Tables[0];
                _dtWaitingList = _mdb.ds(Replace(_mdb.RemoveRemarks(saSQL[5]), dtFrom)).Tables[0];
                _dtFrom = dtFrom;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CCalendarRooms_InMemoryList.Fill", ex);
            }
        }

        string Replace(string sSQL, DateTime dtFrom)
        {
            StringBuilder sb = new StringBuilder(sSQL);
            sb.Replace("@bHeadOffice", "1");
            sb.Replace("@iItemId", _Token.iItemId.ToString());
            sb.Replace("@iSubItemId", "0");
            sb.Replace("@iItemBranchId", "0");
            sb.Replace("@dtStart", dtFrom.ToString("yyyy-MM-dd"));
            sb.Replace("@dtEnd", "9999-12-31");
            return sb.ToString();
        }

        static string SqlDate(DateTime dt)
        {
            return "#" + dt.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#";
        }

        static string Items(bool bHeadOffice, short iItemId)
        {
            return bHeadOffice ? "" : " AND iItemId = " + iItemId.ToString();
        }

        /// <summary>The lines of the period, of the filter's kind of room and branch, with a room (bNoRoom false) or without one.</summary>
        public DataView dv(bool bHeadOffice, short iItemId, DateTime dtStart, DateTime dtEnd, DateTime dtDate, CRoomsBoardFilter Filter, bool bNoRoom)
        {
            Fill();
            string sFilter = "dt_Start <= " + SqlDate(dtEnd) + " AND dt_End >= " + SqlDate(dtStart) + Items(bHeadOffice, iItemId);
            sFilter += bNoRoom ? " AND i_RoomId = 0" : " AND i_RoomId > 0";
            if (Filter != null && Filter.iSubItemId > 0)
                sFilter += " AND iSubItemId = " + Filter.iSubItemId.ToString();
            if (Filter != null && Filter.iItemBranchId > 0)
                sFilter += " AND iItemBranchId = " + Filter.iItemBranchId.ToString();
            return new DataView(_dtLines, sFilter, "", DataViewRowState.CurrentRows);
        }

        /// <summary>The day-use lines (they end before they start) that begin in the period, with a room.</summary>
        public DataView dvDayUse(bool bHeadOffice, short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            Fill();
            DataTable dt = new DataTable();
            dt.Columns.Add("iItemId", typeof(short));
            dt.Columns.Add("iRoomId", typeof(short));
            dt.Columns.Add("dtStart", typeof(DateTime));
            dt.Columns.Add("iRoomStatus", typeof(short));
            string sFilter = "iOrderId > 0 AND i_RoomId > 0 AND dt_Start >= " + SqlDate(dtStart) + " AND dt_Start <= " + SqlDate(dtEnd) + Items(bHeadOffice, iItemId);
            foreach (DataRowView drv in new DataView(_dtLines, sFilter, "iItemId, i_RoomId, dt_Start, iRoomStatus DESC", DataViewRowState.CurrentRows))
            {
                if (Convert.ToDateTime(drv["dt_End"]) >= Convert.ToDateTime(drv["dt_Start"]))
                    continue;
                dt.Rows.Add(drv["iItemId"], drv["i_RoomId"], drv["dt_Start"], drv["iRoomStatus"]);
            }
            return dt.DefaultView;
        }

        /// <summary>The waiting-list and quotation lines that meet the period.</summary>
        public DataView dvWaitingListOrQuotation(bool bHeadOffice, short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            Fill();
            string sFilter = "dtStart <= " + SqlDate(dtEnd) + " AND dtEnd >= " + SqlDate(dtStart) + Items(bHeadOffice, iItemId);
            return new DataView(_dtWaitingList, sFilter, "", DataViewRowState.CurrentRows);
        }

        /// <summary>The line of reservation line id iLineId (Reservations.iLineId), or null.</summary>
        public CCalendarRooms_InMemoryList_Line GetLine(short iItemId, int iLineId)
        {
            if (_dtLines == null)
                return null;
            DataRow[] aRows = _dtLines.Select("iItemId = " + iItemId.ToString() + " AND iReservationsLineId = " + iLineId.ToString());
            return aRows.Length == 0 ? null : new CCalendarRooms_InMemoryList_Line(aRows[0]);
        }
    }
}
