/*
 * Keeps a cash register's Z report XML between two calls. Fill must run before Print, because
 * Print reads sXml, which stays empty until Fill sets it.
 */
using System;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZInvoice
{
    /// <summary>The Z report of a cash register as the slip printer prints it: Fill computes it (CData.sXmlRptZ), Print prints it.</summary>
    public class CRptZ2
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        public string sXml = "";
        /// <summary>
        /// A value of -1 means no cashier's declaration; 0 or more is added to the XML that gets
        /// printed.
        /// </summary>
        public decimal cCashierDeclaration = -1;

        public CRptZ2(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public void Fill(bool bHeadOffice, short iInvoiceItemId, short iItemId, short iHPIndex, string sSP, DateTime dtStart, DateTime dtEnd, bool bSrc,
            eLocation_t eLocation, int iInvKey_Start, int iInvKey_End, short iCashRegNo, eCashRegHistory_ActionType_t eAction, int iHistoryLineId, bool bDetailedList)
        {
            sXml = CData.sXmlRptZ(_Token, _mdb, bHeadOffice, iInvoiceItemId, iItemId, iHPIndex, sSP, dtStart, dtEnd, bSrc, eLocation,
                iInvKey_Start, iInvKey_End, iCashRegNo, eAction, iHistoryLineId, bDetailedList);
        }

        public void Print()
        {
            string s = sXml;
            // The declaration is put right after the root's opening tag, and the amount is written
            // in the current culture's number format.
            if (cCashierDeclaration >= 0)
                s = s.Replace("<NewDataSet>", "<NewDataSet><bCashierDeclaration>1</bCashierDeclaration><cCashierDeclaration>" + cCashierDeclaration + "</cCashierDeclaration>");
            MidaLia.CPrintingProcs.PosPrint_RptZ(_Token, _mdb, s);
        }
    }
}
