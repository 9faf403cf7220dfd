using System;
using System.Drawing;
using System.Drawing.Printing;
using EZMisc;

namespace EZCommon
{
    /// <summary>Prints lines of text, one page a line, on a printer named by the system's printer name.</summary>
    public class CRowPrinter
    {
        private string _sPrinterName = "";

        /// <summary>Takes the printer sPrinterName; false where the system has no such printer.</summary>
        public bool OpenPrinter(string sPrinterName)
        {
            PrinterSettings ps = new PrinterSettings();
            ps.PrinterName = sPrinterName;
            if (!ps.IsValid)
                return false;
            _sPrinterName = sPrinterName;
            return true;
        }

        /// <summary>Prints sLine on the printer taken; false where none was taken or the printing failed.</summary>
        public bool PrintLine(string sLine)
        {
            if (_sPrinterName.Length == 0)
                return false;
            try
            {
                using (PrintDocument doc = new PrintDocument())
                using (Font font = new Font(FontFamily.GenericMonospace, 10))
                {
                    doc.PrinterSettings.PrinterName = _sPrinterName;
                    doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
                    {
                        e.Graphics.DrawString(sLine, font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top);
                        e.HasMorePages = false;
                    };
                    doc.Print();
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CRowPrinter.PrintLine", ex);
                return false;
            }
        }
    }
}
