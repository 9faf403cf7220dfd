namespace MidaLia.MyClasses
{
    /// <summary>The activities of a department on a day of the forecast.</summary>
    public class CRptForcastDeptLine
    {
        public int iDeptId;
        public int iQty;
    }
}
