/*
 * Two EventArgs types; the brought-data one carries a settable Force flag, while the finished one
 * carries no data.
 */
using System;

namespace MidaLia
{
    /// <summary>
    /// EventArgs for brought data 
    /// </summary>
    public class OnReplBroughtData : EventArgs
    {
        public bool Force { get; set; }

        public OnReplBroughtData() {}
    }

    public class OnReplFinished : EventArgs
    {
        public OnReplFinished() {}
    }
}
