namespace MidaLia
{
    public partial class CalendarRooms
    {
        /// <summary>A pair whose two values can be changed in place (a, b), as the board counts its days; nested so that it shadows System.Tuple here only (as CStatRpts.Tuple does in the reports).</summary>
        public class Tuple<T1, T2>
        {
            public T1 a;
            public T2 b;

            public Tuple(T1 a_a, T2 a_b)
            {
                a = a_a;
                b = a_b;
            }
        }
    }
}
