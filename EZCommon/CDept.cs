namespace EZCommon
{
    /// <summary>A department of the extras (a line of ExtrasDepartments); a sub-department names its parent.</summary>
    public class CDept
    {
        public short iDeptId;
        public short iParentDeptId;
        public string sDesc = "";
        public bool bActive = true;
    }
}
