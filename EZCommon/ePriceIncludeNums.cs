namespace EZCommon
{
    /// <summary>What a room's price includes (bits of iPriceIncludeId).</summary>
    public enum ePriceIncludeNums
    {
        BedBreakfast = 1,
        Lunch = 2,
        HalfBoard = 4
    }
}
