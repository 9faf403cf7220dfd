namespace EZdb
{
    /// <summary>What making a reservation answers: the order's number (0 where it failed).</summary>
    public class wsInsUpdRes_response
    {
        public int iOrderId;
    }
}
