using System;

namespace EZCommon
{
    /// <summary>
    /// The program's clock: every "now" of the program is read here.
    /// </summary>
    public static class dt
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }
    }
}
