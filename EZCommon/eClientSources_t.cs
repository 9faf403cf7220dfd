namespace EZCommon
{
    /// <summary>Where a client came from (the agent type of an order).</summary>
    public enum eClientSources_t
    {
        Direct = 0,
        Booking = 1,
        Expedia = 2,
        Agoda = 3
    }
}
