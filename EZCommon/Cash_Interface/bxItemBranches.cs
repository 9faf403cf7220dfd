namespace EZCommon.Cash_Interface
{
    /// <summary>The cache's row of a property's branch: ItemBranches.</summary>
    public class bxItemBranches
    {
        public short iItemId;
        public short iItemBranchId;
        public string sName = "";
    }
}
