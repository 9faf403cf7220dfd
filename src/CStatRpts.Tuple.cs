namespace MidaLia
{
    public static partial class CStatRpts
    {
        /// <summary>A pair whose two values can be changed in place (a, b); nested here so that it shadows System.Tuple in the reports only.</summary>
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
