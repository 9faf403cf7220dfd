namespace EZCommon
{
    /// <summary>A meal type's code in the meals table.</summary>
    public enum eMeal_t
    {
        BreakFast = 1,
        Lunch = 2,
        Dinner = 3
    }
}
