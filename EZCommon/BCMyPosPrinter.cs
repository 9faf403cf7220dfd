/*
 * Lays out slip lines in the printer's width and hands them to a device that each subclass
 * supplies through Open, Out and Close. Claim and Release switch _bClaimed, so repeated calls open
 * or close the device only once. PrintLine and PrintLine_Simple throw unless the printer is
 * claimed; PrintLine_BoldDoubleSize goes through PrintLine.
 */
using System;

namespace EZCommon
{
    /// <summary>
    /// A slip (POS) printer: Claim takes it, PrintLine lays each line out in the printer's width, CutPaper ends
    /// the slip, Release lets it go. The printer itself (its device) is behind Open, Out and Close.
    /// </summary>
    public abstract class BCMyPosPrinter
    {
        protected eAlign_t _eAlign;
        /// <summary>
        /// Characters per line, 32 unless a subclass sets it.
        /// </summary>
        protected int _iRecLineChars = 32;
        protected bool _bClaimed;

        protected BCMyPosPrinter(eAlign_t a_eAlign)
        {
            _eAlign = a_eAlign;
        }

        /// <summary>Opens the device sPrinterName; false where there is none.</summary>
        protected abstract bool Open(string sPrinterName, int iCharSet, int iOffsetFromPaperLeft);
        /// <summary>Hands a line, laid out, to the device.</summary>
        protected abstract void Out(string sLine);
        protected abstract void Close();

        public bool Claim(string sPrinterName, int iCharSet, int iOffsetFromPaperLeft)
        {
            // A second Claim keeps the open device and returns true without calling Open again.
            if (_bClaimed)
                return true;
            // A null name is passed as ""; where Open fails, the printer stays unclaimed.
            _bClaimed = Open(sPrinterName ?? "", iCharSet, iOffsetFromPaperLeft);
            return _bClaimed;
        }

        public void Release()
        {
            if (!_bClaimed)
                return;
            _bClaimed = false;
            Close();
        }

        public int iRecLineChars()
        {
            return _iRecLineChars;
        }

        public void PrintLine(CPosPrintLine oLine)
        {
            if (!_bClaimed)
                throw new InvalidOperationException("The POS printer is not claimed");
            int iWidth = _iRecLineChars;
            if (oLine.eFontSize == ePosPrinterFontSize_t._e_DoubleSize)
                iWidth = Math.Max(1, iWidth / 2);
            string sLeft = oLine.sDesc ?? "";
            string sRight;
            switch (oLine.eLineType)
            {
                case eLineType_t._e_NameDescription:
                case eLineType_t._e_NameDescription2:
                    sRight = oLine.sDesc2 ?? "";
                    break;
                case eLineType_t._e_NamePrice:
                    sRight = oLine.cPrice.ToString("N2");
                    break;
                default:
                    // Any other line type prints one text, aligned: sDesc where it is not empty,
                    // else sText.
                    Out(Align(sLeft.Length > 0 ? sLeft : (oLine.sText ?? ""), oLine.eAlign, iWidth));
                    return;
            }
            // the name on the reading side, its value on the other
            if (_eAlign == eAlign_t._e_right)
            {
                string s = sLeft;
                sLeft = sRight;
                sRight = s;
            }
            // Example: width 32, "Coffee" (6) and "12.50" (5) give a gap of 21. Where the texts
            // fill the width, one space is still kept, so the line runs past it.
            int iGap = iWidth - sLeft.Length - sRight.Length;
            Out(sLeft + new string(' ', Math.Max(1, iGap)) + sRight);
        }

        public void PrintLine_Simple(string sText)
        {
            if (!_bClaimed)
                throw new InvalidOperationException("The POS printer is not claimed");
            // Trailing newlines are trimmed so no blank lines end the slip; each '\n'-separated
            // piece goes out as its own line.
            foreach (string sLine in (sText ?? "").TrimEnd('\n').Split('\n'))
                Out(sLine);
        }

        public void PrintLine_BoldDoubleSize(string sText)
        {
            CPosPrintLine oLine = new CPosPrintLine(_iRecLineChars);
            oLine.sText = sText;
            oLine.bBold = true;
            oLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
            PrintLine(oLine);
        }

        public void FeedLines(int iLines)
        {
            for (int i = 0; i < iLines; i++)
                Out("");
        }

        public void CutPaper(eCutPaper_t eCut)
        {
            // The end of the slip is marked by a row of '=' as wide as a normal line.
            Out(new string('=', _iRecLineChars));
        }

        private static string Align(string sText, eAlign_t eAlign, int iWidth)
        {
            // Text at or over the width is returned as it is, not cut.
            if (sText.Length >= iWidth)
                return sText;
            switch (eAlign)
            {
                case eAlign_t._e_right:
                    return sText.PadLeft(iWidth);
                case eAlign_t._e_center:
                    // Centring pads only the left: width 16 and 5 characters give 5 spaces.
                    return new string(' ', (iWidth - sText.Length) / 2) + sText;
                default:
                    return sText;
            }
        }
    }
}
