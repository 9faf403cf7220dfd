namespace EZMisc
{
    /// <summary>The kinds of extra (ItemExtrasPriceList.iExtraType).</summary>
    public enum eExtraType_t
    {
        Product = 0,
        Service = 1,
        Activity = 2
    }
}
