namespace MidaLia.MyClasses
{
    /// <summary>A room of the property owners' reports: its room type, its owner, his percent and the management fee (Misc[30]).</summary>
    public class ST_RoomInfo
    {
        public short iItemId;
        public int iSubItemId;
        public short iRoomId;
        public short iRoomGroup;
        public int iPropertyOwnerId;
        public decimal cPropertyOwnerPercent;
        public decimal cManagementFee;
        public string sRoomName = "";
        public string sSIName = "";
    }
}
