namespace EZBrain
{
    /// <summary>How the dining room report groups its meals: day by day, or by the kind of meal.</summary>
    public enum eDinningRoomGroupBy_t
    {
        Day = 0,
        MEATLTYPE = 1
    }
}
