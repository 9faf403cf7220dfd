namespace EZCommon
{
    /// <summary>The kind of a property (Items.eItemType).</summary>
    public enum eItemType_t
    {
        eItemType_Undefined = 0,
        eHotel = 1,
        Hotel = 1,
        Hotels = 1,
        eAgent = 2,
        DayUseProperty = 3
    }
}
