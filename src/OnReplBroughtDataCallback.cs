namespace MidaLia
{
    /// <summary>Tells the main window, from the replication's thread, that replication brought new data.</summary>
    public delegate void OnReplBroughtDataCallback(System.EventArgs eArgs);
}
