namespace EZCommon
{
    /// <summary>Where the guest of a reservation line stands (Reservations.iRoomStatus).</summary>
    public enum eRoomReceptionStatus_t
    {
        NONE = 0,
        CHECKIN = 1,
        CHECKOUT = 2
    }
}
