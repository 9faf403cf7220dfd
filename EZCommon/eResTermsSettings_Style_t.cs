namespace EZCommon
{
    /// <summary>Where the logo stands in the form's header: above the text, at the right with the text at the left, or as the whole header.</summary>
    public enum eResTermsSettings_Style_t
    {
        HeaderDWN = 0,
        HeaderLeftIL = 1,
        HeaderUS = 2
    }
}
