using System;

namespace MidaLia
{
    /// <summary>Shows on the main window when the next replication runs, from another thread.</summary>
    public delegate void Display_SchedularLoop_Callback(DateTime dtNextRepl_LocalTime);
}
