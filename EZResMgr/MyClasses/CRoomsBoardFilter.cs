namespace EZResMgr.MyClasses
{
    /// <summary>What the rooms board shows: one branch, one rooms' group, one kind of room (0: all).</summary>
    public class CRoomsBoardFilter
    {
        public short iItemBranchId;
        public int iRoomsGroup;
        public int iSubItemId;
    }
}
