namespace EZCommon
{
    /// <summary>A department of the extras (ExtrasDepartments); a top department has iParentDeptId -1.</summary>
    public class CDept
    {
        public short iDeptId;
        public short iParentDeptId = -1;
        public string sDesc = "";
        public bool bActive = true;
    }
}
