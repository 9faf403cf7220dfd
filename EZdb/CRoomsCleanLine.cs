namespace EZdb
{
    /// <summary>How long a cleaning of a room or a room type takes (RoomsCleanTime), sent to the online service.</summary>
    public class CRoomsCleanLine
    {
        public CWebService Service;
        public short iRefType;
        public int iSubItemId;
        public short iRoomId;
        public int iCleanId;
        public decimal dTime;

        public int InsUpd(short iItemId)
        {
            return Service.InsUpdRoomsCleanTime(iItemId, iRefType, iSubItemId, iRoomId, iCleanId, dTime);
        }
    }
}
