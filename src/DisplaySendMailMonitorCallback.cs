using EZCommon;

namespace MidaLia
{
    /// <summary>Shows the mail sending's progress on the main window, from another thread.</summary>
    public delegate void DisplaySendMailMonitorCallback(string sMessage, string sSubMessage, string sSubMessage2, eMailType_t eMailType);
}
