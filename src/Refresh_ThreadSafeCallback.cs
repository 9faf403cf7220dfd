namespace MidaLia
{
    /// <summary>Refreshes the main window from another thread.</summary>
    public delegate void Refresh_ThreadSafeCallback();
}
