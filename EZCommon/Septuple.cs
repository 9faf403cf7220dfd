namespace EZCommon
{
    /// <summary>Seven values that can be changed in place (a, b, ... g).</summary>
    public class Septuple<T1, T2, T3, T4, T5, T6, T7>
    {
        public T1 a;
        public T2 b;
        public T3 c;
        public T4 d;
        public T5 e;
        public T6 f;
        public T7 g;

        public Septuple(T1 a_a, T2 a_b, T3 a_c, T4 a_d, T5 a_e, T6 a_f, T7 a_g)
        {
            a = a_a;
            b = a_b;
            c = a_c;
            d = a_d;
            e = a_e;
            f = a_f;
            g = a_g;
        }
    }
}
