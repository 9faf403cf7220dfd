namespace MidaLia
{
    /// <summary>Shows (or steps) the simple progress note on the main window, from another thread.</summary>
    public delegate void DisplaySimpleProgressMsgCallback(string sMessage, bool bStep);
}
