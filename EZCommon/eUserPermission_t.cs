namespace EZCommon
{
    /// <summary>A user's permission (Users.iPermission).</summary>
    public enum eUserPermission_t
    {
        eNone = 0,
        Clerk = 1,
        Manager = 2,
        Admin = 3
    }
}
