namespace EZCommon
{
    /// <summary>The licence flags (CInfoToken.iLicenseType is their sum).</summary>
    public enum eLicenseType_t
    {
        Bronze = 1,
        AddOn_EzDesk = 2,
        AddOn_EZEPayment = 4
    }
}
