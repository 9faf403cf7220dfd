namespace EZCommon
{
    /// <summary>How an order line is priced (iTariffType): by the price list, or at a fixed rate that the clerk typed.</summary>
    public enum eTariffType_t
    {
        TARIFFTYPE_PRICELIST = 0,
        TARIFFTYPE_FIXEDRATE = 1
    }
}
