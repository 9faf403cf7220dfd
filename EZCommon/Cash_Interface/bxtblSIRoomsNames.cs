using System;

namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a room name: tblSIRoomsNames.</summary>
    public class bxtblSIRoomsNames
    {
        public short iItemId;
        public int iSubItemId;
        public short iRoomId;
        public string sRoomName = "";
    }
}
