using System.Collections;

namespace EZCommon
{
    /// <summary>The lines of a rooming list of one room type.</summary>
    public class CRoomingList_BulkLine
    {
        public int iSubItemId;
        public ArrayList lstLines = new ArrayList();
    }
}
