using System;
using System.Collections.Generic;
using EZCommon;

namespace EZdb
{
    /// <summary>An order as the online service takes it (InsUpdRes_NewWay): its header, its lines with their extras, its extras, and the lines and extras to cancel.</summary>
    public class wsZimClientReservation
    {
        public class CHeader
        {
            public short iItemId;
            public int iOrderId;
            public short iLineType;
            public int iClientId;
            public short iPriceLevel;
            public DateTime dtStart;
            public decimal cPrice;
        }

        public CHeader Header = new CHeader();
        public List<CSubItem> lstLines = new List<CSubItem>();
        public List<CAdd> lstAdds = new List<CAdd>();
        public List<int> lstLinesToDelete = new List<int>();
        public List<int> lstExtrasToDelete = new List<int>();
    }
}
