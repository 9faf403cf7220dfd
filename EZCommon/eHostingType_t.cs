namespace EZCommon
{
    /// <summary>Who made a line besides the clerks (the iUpdateBy/iCreatedBy values below the users' ids).</summary>
    public enum eHostingType_t
    {
        Admin = -1,
        Local = -2,
        ChnlMgr = -3
    }
}
