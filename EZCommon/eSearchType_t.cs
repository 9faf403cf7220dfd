namespace EZCommon
{
    /// <summary>How the clients list finds its clients.</summary>
    public enum eSearchType_t
    {
        ByLikeExpr = 0,
        AdvancedSearch = 1,
        BirthDay = 2,
        Marriage = 3,
        GuestsBetweenDates = 4,
        NewClients = 5,
        BlackList = 6
    }
}
