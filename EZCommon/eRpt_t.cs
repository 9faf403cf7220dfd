namespace EZCommon
{
    /// <summary>The report that the meals types are filled for.</summary>
    public enum eRpt_t
    {
        CMealsTypes = 0,
        Product = 1
    }
}
