namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a setting: Params.</summary>
    public class bxParams
    {
        public short iItemId;
        public string sParam = "";
        public string sValue = "";
    }
}
