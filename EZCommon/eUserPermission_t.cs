namespace EZCommon
{
    /// <summary>The permission level of the signed-in user; a higher value allows more.</summary>
    public enum eUserPermission_t
    {
        NoCancel = 0,
        Receptionist = 1,
        Clerk = 2,
        Manager = 3,
        Admin = 4
    }
}
