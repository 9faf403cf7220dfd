namespace MidaLia
{
    /// <summary>Shows the progress of a long job on the main window, from another thread.</summary>
    public delegate void DisplayProgressMsgCallback(string sMessage, string sSubMessage, string sSubMessage2);
}
