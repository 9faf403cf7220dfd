namespace EZCommon
{
    /// <summary>How the station works with the online service; the other names are those that parts of the program give to the same modes.</summary>
    public enum AppMode
    {
        OnLine = 1, Client = 1, eClientOnLine = 1,
        OffLine = 2, eClientOffLine = 2,
        Kiosk = 3
    }
}
