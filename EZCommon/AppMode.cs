namespace EZCommon
{
    /// <summary>How this station works: on its own local database (Server) or as a client of the online service (Client).</summary>
    public enum AppMode
    {
        Server = 0, _Main = 0,
        Client = 1,
        WebApp = 2
    }
}
