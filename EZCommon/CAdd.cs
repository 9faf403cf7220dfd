namespace EZCommon
{
    /// <summary>An extra of an order or of one of its lines (Adds), and what the online service is to do with it.</summary>
    public class CAdd
    {
        public short iItemId;
        public int iLineId;
        public int iReservationLineId;
        public short iExtraId;
        public short iQty;
        public decimal cPrice;
        public short iLineStatus = 1;
        public string sRemark = "";
        public int iChangeLevel;
    }
}
