namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a property: Items.</summary>
    public class bxItems
    {
        public short iItemId;
        public short iParentItemId;
        public string sName = "";
    }
}
