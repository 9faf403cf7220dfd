namespace EZCommon
{
    /// <summary>A reservation line's room status, as the rooms board's status list offers it (RoomStatus adds the property's own).</summary>
    public enum eRoomStatus_t
    {
        Reserved = 0,
        Confirmed = 5,
        CheckedIn = 8,
        CheckedOut = 9,
        CheckedOut_Incomplete = 10
    }
}
