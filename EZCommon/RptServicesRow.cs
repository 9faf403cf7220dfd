namespace EZCommon
{
    /// <summary>A line of the services report: an extra, sold on orders (1) or at the cash register (2), with its totals.</summary>
    public class RptServicesRow
    {
        public short iOrders1_CashRegister2;
        public short iItemId;
        public int iExtraId;
        public short iExtraType;
        public short iSubDeptId;
        public string sAdds = "";
        public string sDeptDesc = "";
        public string sSubDeptDesc = "";
        public decimal cAdds;
        public decimal cCost;
        public int iQty;
    }
}
