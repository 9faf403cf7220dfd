using System;
using System.Windows.Forms;
using EZCommon;
using EZMiscForms;

namespace MidaLia
{
    public partial class CalendarRooms
    {
        /// <summary>
        /// The page's drop of a reservation's cell (sFromCellId, "Cell[room][day]") on another cell (sToCellId): the reservation line moves to
        /// that room, its stay shifted by as many days as the drop moved it; where another line holds the room on one of those nights
        /// (CMdb.MoveRoom answers 0) it stays where it was. True when it moved.
        /// </summary>
        public bool OnDragDrop(string sFromCellId, string sToCellId)
        {
            try
            {
                int[] aFrom = CellIndexes(sFromCellId), aTo = CellIndexes(sToCellId);
                CRoom From = _RoomCal.RoomList[aFrom[0]];
                CRoom To = _RoomCal.RoomList[aTo[0]];
                CRoom_DayInfo Day = (CRoom_DayInfo)From.aDayInfo.GetValue(aFrom[1]);
                if (Day.iOrderId <= 0 || (From == To && aFrom[1] == aTo[1]))
                    return false;
                if (_Settings.Token.eUserPermission == eUserPermission_t.Guest)
                {
                    CMsg.Show(_Settings.Token, _mdb.Translate("Access denied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                short iNights = (short)Math.Max(1, (Day.dtEnd - Day.dtStart).Days + 1);
                int iLineId = _mdb.MoveRoom(From.iItemId, Day.MoreData.iReservationsLineId, Day.iOrderId, From.iSubItemId, Day.iResLineId, Day.dtStart,
                    To.iSubItemId, To.iRoomId, Day.dtStart.AddDays(aTo[1] - aFrom[1]), iNights, false);
                if (iLineId == 0)
                {
                    CMsg.Show(_Settings.Token, _mdb.Translate("RoomIsOccupied", _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                if (_InMemoryList != null)
                    _InMemoryList.Fill(true);
                LoadCal(true, true);
                return true;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CalendarRooms.OnDragDrop", ex);
                return false;
            }
        }

        /// <summary>The room's and the day's indexes of a cell's id "Cell[room][day]".</summary>
        private static int[] CellIndexes(string sCellId)
        {
            string[] sa = sCellId.Substring(sCellId.IndexOf('[') + 1).TrimEnd(']').Split(new string[] { "][" }, StringSplitOptions.None);
            return new int[] { Convert.ToInt32(sa[0]), Convert.ToInt32(sa[1]) };
        }
    }
}
