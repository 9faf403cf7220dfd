namespace EZCommon
{
    /// <summary>The kind of sale of the cash register's lines.</summary>
    public enum eItemsType_t
    {
        Regular = 0,
        DayUse = 1,
        Apartment = 2
    }
}
