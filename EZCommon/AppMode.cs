namespace EZCommon
{
    /// <summary>How this station works: on its own local database (Server, also named Standalone/Local) or as a client of the online service (Client, WebApp/Web, Kiosk).</summary>
    public enum AppMode
    {
        Server = 0, Standalone = 0, Local = 0,
        Client = 1,
        WebApp = 2, Web = 2,
        Kiosk = 3
    }
}
