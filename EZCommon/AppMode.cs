namespace EZCommon
{
    /// <summary>How this station works: on its own local database (Server, also named Local) or as a client of the online service (Client, WebApp/Web, Kiosk, MOBILE); Standalone and Desktop are modes of their own.</summary>
    public enum AppMode
    {
        Server = 0, Local = 0, _Main = 0,
        Client = 1,
        WebApp = 2, Web = 2,
        Kiosk = 3,
        MOBILE = 4,
        Standalone = 5,
        Desktop = 6
    }
}
