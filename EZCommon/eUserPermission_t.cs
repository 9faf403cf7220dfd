namespace EZCommon
{
    /// <summary>The permission level of the signed-in user (Users.iPermission); a higher value allows more.</summary>
    public enum eUserPermission_t
    {
        NoCancel = 0, eNone = 0,
        // the rooms board: a user who only looks (no status change, no new reservation)
        Guest = -1, ReadOnly = -1,
        Receptionist = 1,
        Clerk = 2,
        Manager = 3,
        Admin = 4
    }
}
