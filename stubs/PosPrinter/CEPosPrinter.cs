// Stand-in for a device: the Epson ePOS slip printer on the network. No such printer can be had here, so it
// opens none and Claim answers false (the code then prints nothing), as with a printer that does not answer.
using EZCommon;
using EZMisc;

namespace EZResMgr
{
    public class CEPosPrinter : BCMyPosPrinter
    {
        private bool _bNoPrint;

        public CEPosPrinter(eAlign_t a_eAlign, int a_iCharsPerLine, bool a_bNoPrint) : base(a_eAlign)
        {
            if (a_iCharsPerLine > 0)
                _iRecLineChars = a_iCharsPerLine;
            _bNoPrint = a_bNoPrint;
        }

        protected override bool Open(string sPrinterName, int iCharSet, int iOffsetFromPaperLeft)
        {
            if (!_bNoPrint)
                CLogger.LogErr("CEPosPrinter.Claim: no ePOS printer " + sPrinterName);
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
