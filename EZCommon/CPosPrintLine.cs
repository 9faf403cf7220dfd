namespace EZCommon
{
    /// <summary>A line of a slip as the code fills it for BCMyPosPrinter.PrintLine (eLineType_t tells which fields it shows).</summary>
    public class CPosPrintLine
    {
        public int iRecLineChars;
        public eLineType_t eLineType = eLineType_t._e_Window;
        public eAlign_t eAlign = eAlign_t._e_center;
        public ePosPrinterFontSize_t eFontSize = ePosPrinterFontSize_t._e_Normal;
        public bool bBold;
        public string sText = "";
        public string sDesc = "";
        public string sDesc2 = "";
        public decimal cPrice;

        public CPosPrintLine(int a_iRecLineChars)
        {
            iRecLineChars = a_iRecLineChars;
        }
    }
}
