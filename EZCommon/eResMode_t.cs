namespace EZCommon
{
    /// <summary>What an order is (Orders.iResMode): a reservation (0); others, e.g. an order of activities only (7), are taken as numbers.</summary>
    public enum eResMode_t
    {
        eReservation = 0
    }
}
