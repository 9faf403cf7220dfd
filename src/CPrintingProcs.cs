using System;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr;

namespace MidaLia
{
    /// <summary>
    /// The slips that the main window prints on the station's slip printer. CProcs holds them under their former names
    /// (PosPrint_...000): these hand on to them; the locker's slip is the one that CProcs lacks.
    /// </summary>
    public static class CPrintingProcs
    {
        public static void PosPrint_BOD(CInfoToken _Token, CMdb _mdb, CCashRegHistory_sValue1Int1Decimal CashRegHis)
        {
            CProcs.PosPrint_BOD000(_Token, _mdb, CashRegHis);
        }

        public static void PosPrint_PaidOut(CInfoToken _Token, CMdb _mdb, CCashRegHistory_sValue1Int1String CashRegHis)
        {
            CProcs.PosPrint_PaidOut000(_Token, _mdb, CashRegHis);
        }

        public static void PosPrint_CCSlip(CInfoToken _Token, CMdb _mdb, string sXML)
        {
            CProcs.PosPrint_CCSlip000(_Token, _mdb, sXML);
        }

        public static void PosPrint_RptZ(CInfoToken _Token, CMdb _mdb, string sXML)
        {
            CProcs.PosPrint_RptZ000(_Token, _mdb, sXML);
        }

        public static bool PosPrint_ExtraBon(CInfoToken _Token, CMdb _mdb, CItem Item, int iOrderId, int iAddsLineId, eOrderLineType_t eLineType, eLang_t eLang)
        {
            return CProcs.PosPrint_ExtraBon000(_Token, _mdb, Item, iOrderId, iAddsLineId, eLineType, eLang);
        }

        /// <summary>The slip of an extra given to a client: its description (sExtraDesc), quantity (sQty) and the action (sActionDesc).</summary>
        public static bool PosPrint_ExtraSlip(CInfoToken _Token, CMdb _mdb, CItem Item, int iOrderId, int iAddsLineId, string sExtraDesc, string sQty, short iClientId, string sActionDesc, eLang_t eLang)
        {
            short iQty;
            if (!short.TryParse(sQty, out iQty))
                iQty = 1;
            return CProcs.PosPrint_ExtraSlip000(_Token, _mdb, Item, iOrderId, iClientId, _mdb.sClientName(Item, iClientId), sExtraDesc, iQty, sActionDesc ?? "", eLang);
        }

        /// <summary>The slip of a locker (iData) given with a card, or of what was done to it (iType, as the locker screen names it).</summary>
        public static bool PosPrint_Locker(CInfoToken _Token, CItem Item, CMdb _mdb, short iType, int iData)
        {
            bool bNoPrint = _mdb.GetParam("bNoPrint") == true.ToString();
            eAlign_t eAlign = _Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right;
            BCMyPosPrinter oPrinter = _Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY
                ? (BCMyPosPrinter)new CMyPosPrinter(eAlign)
                : new CEPosPrinter(eAlign, _Token.PrintSettings.iCharsPerLine, bNoPrint);
            try
            {
                int iCharsPerLine = _Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly;
                if (!oPrinter.Claim(_Token.PrintSettings.sPosPrinterName, iCharsPerLine, 0))
                    return false;
                oPrinter.PrintLine_BoldDoubleSize(_mdb.Translate("Locker", _Token.eLang) + " " + iData.ToString());
                string[] asActions = { "Fee", "NoLocker", "Activate", "Deactivate" };
                if (iType >= 0 && iType < asActions.Length)
                    oPrinter.PrintLine_Simple(_mdb.Translate(asActions[iType], _Token.eLang));
                oPrinter.PrintLine_Simple((Item != null ? Item.sName + " " : "") + dt.Now().ToString("dd/MM/yyyy HH:mm"));
                oPrinter.FeedLines(3);
                oPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CPrintingProcs.PosPrint_Locker", ex);
                return false;
            }
            finally
            {
                oPrinter.Release();
            }
        }
    }
}
