namespace MidaLia
{
    /// <summary>Shows the suspension message on the main window, from another thread.</summary>
    public delegate void DisplaySuspendMsgCallback(string sMsg);
}
