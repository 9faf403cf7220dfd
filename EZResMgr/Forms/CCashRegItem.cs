namespace EZResMgr.Forms
{
    /// <summary>A line that the cash register gives back: an extra, its quantity and its unit price.</summary>
    public class CCashRegItem
    {
        public short iExtraId;
        public string sDesc = "";
        public short iQty;
        public decimal cPrice;

        public override string ToString()
        {
            return iQty.ToString() + " x " + sDesc + " " + cPrice.ToString("0.00");
        }
    }
}
