namespace EZCommon
{
    /// <summary>The licence bits of the modules that a property may use (Items.iLicenseType).</summary>
    public enum eLicenseSet
    {
        eInquiries = 16384
    }
}
