namespace MidaLia.MyClasses
{
    /// <summary>A room of an owner (property, room, owner): the key by which the owners' statement totals its lines.</summary>
    public struct ST_RoomKey
    {
        public short iItemId;
        public short iRoomId;
        public int iPropOwnerId;
    }
}
