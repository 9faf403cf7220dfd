namespace EZMisc
{
    /// <summary>
    /// The station's printers (CInfoToken.PrintSettings): the slip (POS) printer, its kitchen and bar printers,
    /// its width and the paper of the invoices. Init reads them from the station's settings.
    /// </summary>
    public abstract class BCPrintSettings
    {
        public ePosPrinter_t ePosPrinter = ePosPrinter_t.Standard;
        public string sPosPrinterName = "";
        public string sKitchenPosPrinterName = "";
        public string sBarPosPrinterName = "";
        public string sAltPrn_EZCreditSlip = "";
        public int iCharSet_OposOnly;
        public int iCharsPerLine = 30;
        public int iLeftOffset;
        public int iPageWidth_EposOnly = 300;
        public int iPrnSlipType;

        /// <summary>True where the station prints on a slip printer (Init sets ePosPrinter from its bPosPrinter setting).</summary>
        public bool bPosPrinter { get { return ePosPrinter != ePosPrinter_t.Standard; } }

        public abstract void Init(object a_mdb);
    }
}
