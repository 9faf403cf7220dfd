using System;

namespace EZCommon
{
    /// <summary>Tells the open boards that a reservation changed (the arguments, e.g. a CResChangedEventArgs, say how).</summary>
    public class CResChangedEvent
    {
        public delegate void ResChangedDelegate(EventArgs eArgs);

        public event ResChangedDelegate ResChangedEvent;

        public void RaiseEvent(EventArgs eArgs)
        {
            ResChangedDelegate ev = ResChangedEvent;
            if (ev != null)
                ev(eArgs);
        }
    }
}
