namespace EZCommon
{
    /// <summary>The key of an order: its property and number.</summary>
    public class COrderKey
    {
        public short iItemId;
        public int iOrderId;
    }
}
