namespace EZCommon
{
    /// <summary>A line of the reservation terms' settings (by its number).</summary>
    public enum eResTermsSettings_LineType_t
    {
        WebSiteAddress_8 = 8
    }
}
