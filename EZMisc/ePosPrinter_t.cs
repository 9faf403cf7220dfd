namespace EZMisc
{
    /// <summary>The kind of slip printer of the station (BCPrintSettings.ePosPrinter); the other names are those that parts of the program give to the same values.</summary>
    public enum ePosPrinter_t
    {
        Standard = 0, _e_SERVICE_NONE = 0,
        Opos = 1, _e_OPOS_ONLY = 1,
        Epos = 2, _e_EPSON_ONLY = 2,
        eNirvana_SocketSrv = 3
    }
}
