namespace EZCommon
{
    /// <summary>How this station works: on its own local database (Standalone/Local), or as a client (Kiosk) of the online service.</summary>
    public enum AppMode
    {
        Standalone = 0, Local = 0,
        Kiosk = 1
    }
}
