namespace EZBrain.HashExport
{
    /// <summary>The book keeping program that the export is written for (0: Hashavshevet).</summary>
    public enum eBookKeeperSoftware_t
    {
        eHashavshevet = 0,
        eZoom = 1,
        eBosaNova = 2,
        eOne = 3,
        eNextERP = 4
    }
}
