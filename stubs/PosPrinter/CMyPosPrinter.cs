// Stand-in for a device: the OPOS slip printer. No OPOS device can be had here, so it opens none and
// Claim answers false (the code then prints nothing), as with a printer that is not connected.
using EZMisc;

namespace EZCommon
{
    public class CMyPosPrinter : BCMyPosPrinter
    {
        public CMyPosPrinter(eAlign_t a_eAlign) : base(a_eAlign)
        {
        }

        protected override bool Open(string sPrinterName, int iCharSet, int iOffsetFromPaperLeft)
        {
            CLogger.LogErr("CMyPosPrinter.Claim: no OPOS printer " + sPrinterName);
            return false;
        }

        protected override void Out(string sLine)
        {
        }

        protected override void Close()
        {
        }
    }
}
