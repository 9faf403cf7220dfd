using System.Collections.Generic;

namespace EZMisc
{
    /// <summary>The rooms of one room type.</summary>
    public class CSIRooms
    {
        public int iSubItemId;
        public List<CSIRoom> lstRooms = new List<CSIRoom>();
    }
}
