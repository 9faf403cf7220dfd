namespace MidaLia
{
    /// <summary>Shows on the main window that replication stopped, from another thread.</summary>
    public delegate void Display_lblRelpStopCallback();
}
