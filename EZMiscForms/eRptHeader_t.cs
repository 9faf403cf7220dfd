namespace EZMiscForms
{
    /// <summary>The header that a report's XML carries.</summary>
    public enum eRptHeader_t
    {
        eHeader_Full = 0,
        Invoice = 1
    }
}
