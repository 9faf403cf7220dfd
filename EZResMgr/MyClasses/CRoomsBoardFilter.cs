namespace EZResMgr.MyClasses
{
    /// <summary>What the rooms board shows: one branch, one rooms' group, one kind of room (0: all); two filters are equal when they choose the same.</summary>
    public class CRoomsBoardFilter
    {
        public short iItemBranchId;
        public int iRoomsGroup;
        public int iSubItemId;

        public override bool Equals(object Obj)
        {
            CRoomsBoardFilter O = Obj as CRoomsBoardFilter;
            return O != null && iItemBranchId == O.iItemBranchId && iRoomsGroup == O.iRoomsGroup && iSubItemId == O.iSubItemId;
        }

        public override int GetHashCode()
        {
            return (iItemBranchId << 24) ^ (iRoomsGroup << 12) ^ iSubItemId;
        }
    }
}
