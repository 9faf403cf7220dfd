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
        Admin = 4,
        // the main window's names: the basic user, the front desk, the restaurant's and the house-keeping's users, the hotel's manager, the chain's administrator
        eUserBasic = 0, Front_Desk = 1, RestaurantAmid = 1, HouseKeeping = -2,
        Hotel = 3, eManager = 3, ePermission_High = 3, eAdmin = 4,
        SuperAdmin = 5, Administrator = 5, ePermission_VeryHigh = 5,
        // the names that COpenForms and Form1Ext give to the same levels
        Basic = 1, Intermediate = 2, eClerk = 2, TownManager = 3, SystemFull = 4, eAdministrator = 4,
        // a head of reception held to the lists: Form1Ext refuses it the changes (adding extras, ...)
        eHeadReceptionLimited = -2
    }
}
