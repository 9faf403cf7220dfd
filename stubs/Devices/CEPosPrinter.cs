// Stand-in for the maker's network slip printer (Epson ePOS, EZResMgr.CEPosPrinter), a device that isn't here: it claims the
// printer named in the settings and keeps what it is given (lines fed) for the station, but sends nothing. README: "Stand-ins".
using EZCommon;

namespace EZResMgr
{
    public class CEPosPrinter
    {
        public eAlign_t eAlign;
        public int iCharsPerLine;
        public bool bNoPrint;
        public string sPrinterName = "";
        public bool bClaimed;
        public int iLinesFed;

        public CEPosPrinter(eAlign_t a_eAlign, int a_iCharsPerLine, bool a_bNoPrint)
        {
            eAlign = a_eAlign;
            iCharsPerLine = a_iCharsPerLine;
            bNoPrint = a_bNoPrint;
        }

        /// <summary>Takes the printer sPrinterName (its page width and left offset in dots); false where none is named.</summary>
        public bool Claim(string a_sPrinterName, int iPageWidth, int iLeftOffset)
        {
            sPrinterName = a_sPrinterName ?? "";
            bClaimed = sPrinterName.Length > 0;
            return bClaimed;
        }

        public void FeedLines(int iLines)
        {
            if (bClaimed && !bNoPrint)
                iLinesFed += iLines;
        }

        public void Release()
        {
            bClaimed = false;
        }
    }
}
