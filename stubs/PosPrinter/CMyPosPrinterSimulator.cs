// Stand-in for a device: the slip (POS) printer, simulated. It prints nothing; it keeps what it was asked to
// print, slip by slip, in PosPrinter.txt of the station's data directory (Token.sDataDir).
using System.Collections.Generic;
using System.IO;
using EZdb;
using EZMisc;

namespace EZCommon
{
    public class CMyPosPrinterSimulator : BCMyPosPrinter
    {
        private CInfoToken _Token;
        private List<string> _lstLines = new List<string>();

        public CMyPosPrinterSimulator(eAlign_t a_eAlign, CInfoToken a_Token, CMdb a_mdb) : base(a_eAlign)
        {
            _Token = a_Token;
        }

        public string sFilePath
        {
            get { return Path.Combine((_Token.sDataDir ?? "").Replace('\\', Path.DirectorySeparatorChar), "PosPrinter.txt"); }
        }

        protected override bool Open(string sPrinterName, int iCharSet, int iOffsetFromPaperLeft)
        {
            _lstLines.Clear();
            return true;
        }

        protected override void Out(string sLine)
        {
            _lstLines.Add(sLine);
        }

        protected override void Close()
        {
            try
            {
                File.AppendAllLines(sFilePath, _lstLines);
            }
            catch (System.Exception ex)
            {
                CLogger.LogErr("CMyPosPrinterSimulator.Release", ex);
            }
            _lstLines.Clear();
        }
    }
}
