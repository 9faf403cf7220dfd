using System;

namespace EZMisc
{
    /// <summary>The arguments of a reservation's change, with the value that the change hands on.</summary>
    public class CResChangedEventArgs<T> : EventArgs
    {
        public T Data;

        public CResChangedEventArgs(T a_Data)
        {
            Data = a_Data;
        }
    }
}
