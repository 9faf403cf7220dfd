namespace MidaLia.MyClasses
{
    /// <summary>The diners of a meal on a day of the forecast.</summary>
    public class CRptForcastMealLine
    {
        public int iAdults;
        public int iChilds;
    }
}
