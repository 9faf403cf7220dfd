namespace EZCommon
{
    /// <summary>
    /// How this station works: on its own local database (Server, also named Local; off line) or as a client of the
    /// online service (Client; on line), WebApp/Web, Kiosk, MOBILE; Standalone and Desktop are modes of their own.
    /// The other names are those that parts of the program give to the same modes.
    /// </summary>
    public enum AppMode
    {
        Server = 0, Local = 0, OffLine = 0, eClientOffLine = 0, _Main = 0,
        Client = 1, OnLine = 1, eClientOnLine = 1, Online = 1, Edit = 1,
        WebApp = 2, Web = 2,
        Kiosk = 3,
        MOBILE = 4, Mobile = 4,
        Standalone = 5,
        Desktop = 6,
        // the main window's names: off line, on line, a station that replicates with the service (REPL, Hm, Backoffice)
        off_line = 0, on_line = 1, REPL = 1, Hm = 1, Backoffice = 1,
        // a tablet on the property's local network: it reaches the online service for what it changes (Form1Ext)
        eTablet_Local = 7,
        eClient = 1
    }
}
