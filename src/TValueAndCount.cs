namespace MidaLia
{
    /// <summary>A value and how many times it was met (the airport board: an order and its lines waiting for an activity).</summary>
    public class TValueAndCount
    {
        public int iValue;
        public int iCount;

        public TValueAndCount(int a_iValue, int a_iCount)
        {
            iValue = a_iValue;
            iCount = a_iCount;
        }
    }
}
