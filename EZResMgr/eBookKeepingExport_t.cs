namespace EZResMgr
{
    /// <summary>What the book keeping export goes by: the documents' dates, or their line numbers.</summary>
    public enum eBookKeepingExport_t
    {
        ByDate = 0,
        ByLine = 1
    }
}
