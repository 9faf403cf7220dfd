namespace MidaLia
{
    /// <summary>Shows (or hides) on the main window that the station connects to the service, from another thread.</summary>
    public delegate void DisplayConnectToServerCallback(bool bShow, bool bError);
}
