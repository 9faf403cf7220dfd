using System;
using System.Data;

namespace EZResMgr.MyClasses
{
    /// <summary>One reservation line of the rooms board's in-memory list: a change of its room or status is kept in the list's row.</summary>
    public class CCalendarRooms_InMemoryList_Line
    {
        DataRow _Row;

        public CCalendarRooms_InMemoryList_Line(DataRow a_Row)
        {
            _Row = a_Row;
        }

        public short i_RoomId
        {
            get { return Convert.ToInt16(_Row["i_RoomId"]); }
            set { _Row["i_RoomId"] = value; }
        }

        public short iRoomStatus
        {
            get { return Convert.ToInt16(_Row["iRoomStatus"]); }
            set { _Row["iRoomStatus"] = value; }
        }
    }
}
