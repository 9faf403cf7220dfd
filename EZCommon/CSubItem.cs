using System.Collections.Generic;

namespace EZCommon
{
    /// <summary>A room type of a property (SubItems) with its rooms.</summary>
    public class CSubItem
    {
        public short iItemId;
        public int iSubItemId;
        public string sName = "";
        public List<CRoom> lstRooms = new List<CRoom>();
    }
}
