namespace EZCommon
{
    /// <summary>A cleaning type with the time that it takes in one room (RoomsCleanTime).</summary>
    public class CClean_Room : CClean
    {
        public short iRoomId;
    }
}
