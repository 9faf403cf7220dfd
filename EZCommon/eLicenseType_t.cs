namespace EZCommon
{
    /// <summary>The licence's parts, as bits of CInfoToken.iLicenseType; the other names are those that parts of the program give to the same bits.</summary>
    [System.Flags]
    public enum eLicenseType_t
    {
        Bronze = 8192,
        Station1 = 1,
        Station2 = 2,
        vInvoice = 4, bInvoice = 4, Invoices = 4, eLicenseInvoice = 4,
        vMICE = 8, bActivitiesManagement = 8, eAttractionsLicense = 8,
        cc = 16,
        vEMail = 32,
        bRestaurant = 64,
        bStocks = 128,
        AddCashReg = 256,
        AddOn_EzDesk = 512,
        AddOn_EZEPayment = 1024,
        Turism = 2048,
        eLicenseDigitalSign = 4096
    }
}
