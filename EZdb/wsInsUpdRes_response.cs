namespace EZdb
{
    /// <summary>The online service's answer to InsUpdRes_NewWay: the order's number (0 where it failed).</summary>
    public class wsInsUpdRes_response
    {
        public int iOrderId;
    }
}
