namespace EZCommon
{
    /// <summary>What an order is (Orders.iResMode): a reservation, or an order of activities only (7).</summary>
    public enum eResMode_t
    {
        eReservation = 0,
        eActivitiesOnly = 7
    }
}
