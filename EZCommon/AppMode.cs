namespace EZCommon
{
    /// <summary>
    /// How this station works: on its own local database (Server, off line) or as a client of the online service
    /// (Client, on line); the other names are those that parts of the program give to the same modes.
    /// </summary>
    public enum AppMode
    {
        Server = 0, OffLine = 0, eClientOffLine = 0,
        Client = 1, OnLine = 1, eClientOnLine = 1,
        WebApp = 2,
        Kiosk = 3
    }
}
