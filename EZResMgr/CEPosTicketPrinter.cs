/*
 * Prints a list of tickets on the station's slip printer. The constructor only stores its
 * arguments, and PrnFlightTicket does the whole job: it picks the printer class, claims the
 * device, prints and cuts each ticket, and releases the device. It returns false when the claim
 * fails or an exception is thrown. Tickets printed before a failure stay printed.
 */
using System;
using System.Collections.Generic;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>Prints an extra's tickets (CBon_PrnFlightTicket) on the station's slip printer, one ticket a cut.</summary>
    public class CEPosTicketPrinter
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        private CWebService _Service;
        private short _iItemId;
        private eLang_t _eLang;
        private List<CBon_PrnFlightTicket> _lstTickets;

        public CEPosTicketPrinter(CInfoToken a_Token, CMdb a_mdb, CWebService a_Service, short a_iItemId, eLang_t a_eLang, List<CBon_PrnFlightTicket> a_lstTickets)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _Service = a_Service;
            _iItemId = a_iItemId;
            _eLang = a_eLang;
            _lstTickets = a_lstTickets;
        }

        public bool PrnFlightTicket()
        {
            bool bNoPrint = _mdb.GetParam("bNoPrint") == true.ToString();
            // English slips are aligned left and all other languages right. After that, an
            // EPSON-only setup never gets the simulator, and an OPOS-only setup gets the OPOS
            // printer.
            eAlign_t eAlign = _eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right;
            // the printer "demo" is the simulator, as the other slips take it (CProcs)
            BCMyPosPrinter oPrinter = _Token.PrintSettings.sPosPrinterName.ToLower() == "demo" && _Token.PrintSettings.ePosPrinter != ePosPrinter_t._e_EPSON_ONLY
                ? new CMyPosPrinterSimulator(eAlign, _Token, _mdb)
                : _Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY
                ? (BCMyPosPrinter)new CMyPosPrinter(eAlign)
                : new CEPosPrinter(eAlign, _Token.PrintSettings.iCharsPerLine, bNoPrint);
            try
            {
                // OPOS printers take their width from iCharSet_OposOnly, and all others from
                // iPageWidth_EposOnly.
                int iCharsPerLine = _Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly;
                // A failed claim returns false, but the finally block still releases the printer.
                if (!oPrinter.Claim(_Token.PrintSettings.sPosPrinterName, iCharsPerLine, 0))
                    return false;
                foreach (CBon_PrnFlightTicket oTicket in _lstTickets)
                {
                    oPrinter.PrintLine_BoldDoubleSize(oTicket.sDesc);
                    oPrinter.PrintLine_Simple(oTicket.sClientName);
                    // The date is left out when it is DateTime.MinValue, the value lstFlightTicket
                    // gives for a null dtValue.
                    oPrinter.PrintLine_Simple((oTicket.dtValue > DateTime.MinValue ? oTicket.dtValue.ToString("dd/MM/yyyy") + " " : "") + oTicket.sTiming);
                    // For example, "2/3  1045" is the second of three tickets of order 1045.
                    oPrinter.PrintLine_Simple(oTicket.iTicketNo + "/" + oTicket.iTickets + "  " + oTicket.iOrderId);
                    oPrinter.FeedLines(3);
                    oPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CEPosTicketPrinter.PrnFlightTicket", ex);
                return false;
            }
            finally
            {
                // Runs after success, after a failed claim and after an exception alike.
                oPrinter.Release();
            }
        }
    }
}
