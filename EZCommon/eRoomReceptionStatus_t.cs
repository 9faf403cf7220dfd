namespace EZCommon
{
    /// <summary>Where the guest of a reservation line stands (Reservations.iRoomStatus, the values of the rooms board's status list).</summary>
    public enum eRoomReceptionStatus_t
    {
        NONE = 0,
        CHECKIN = 8,
        CHECKOUT = 9
    }
}
