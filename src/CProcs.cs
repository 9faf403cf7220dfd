/*
 * Prints slips on a receipt printer and copies reservation-terms settings into records. The slips
 * are an extra-service voucher, built either from database rows or from values passed in, a
 * two-copy card slip read from XML, a Z report read from XML, and "PaidOut" and "BOD" cash slips.
 * Each print method chooses a BCMyPosPrinter implementation from the token's print settings and
 * the printer name, claims it, sends CPosPrintLine objects through PrintLine, feeds and cuts, and
 * releases the printer in a finally block. The printer kind also sets the line layout and whether
 * text goes through CStr.ReverseHeb. The migration method loops over items, branches, languages
 * and slot numbers, reads CMdb parameters and writes each non-empty setting through
 * CResTermsSettings.Upsert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Printing;

using EZCommon;

using EZdb;

using MidaLia;

using EZMisc;

using EZResMgr;

using EZResMgr.MyClasses;


namespace MidaLia
{
    /// <summary>
    /// Has no fields, so calls share no state here; each method works only through the token, the
    /// CMdb and the other objects passed to it.
    /// </summary>
    public static class CProcs
    {
        /// <summary>
        /// Prints a voucher for one extra line (iAddsLineId) of an order. It prints the item name,
        /// the reservation number, the guest, an original or copy banner taken from the row's
        /// bBonPrinted, the extra's description, quantity and remark, then one block per active
        /// activity, date and signature blanks and the print time. Returns what Claim returned, or
        /// false when any exception escapes the body. eLineType is used only to find the guest's
        /// client id.
        /// </summary>
        public static bool PosPrint_ExtraBon000(CInfoToken _Token, CMdb _mdb, CItem Item, Int32 iOrderId, Int32 iAddsLineId, eOrderLineType_t eLineType, eLang_t eLang)
        {
            bool rc = true;
            // Declared outside the try so the finally block can release whatever was built; it
            // stays null if building the printer throws, and then Release is skipped.
            BCMyPosPrinter _BCMyPosPrinter = null;
            try
            {
                String sTmp = "";
                // Width given to every CPosPrintLine in this method. It is fixed at 32 and not
                // asked from the claimed printer, unlike the PaidOut, BOD and Z-report methods,
                // which call iRecLineChars().
                int iRecLineChars = 32;

                // The "Misc" query text is a "~"-separated list of SQL statements, and element 15
                // is the one used here.
                sTmp = _mdb.SQLQuery("Misc");

                // If the list has fewer than 16 elements, GetValue throws before any printer
                // exists, so the catch returns false and the finally block has nothing to release.
                Array strSQLs = sTmp.Split(Convert.ToChar("~"));
                sTmp = (String)strSQLs.GetValue(15); //GUEST_ORD_COMPACT_BON000

                sTmp = sTmp.Replace("@iItemId", Item.iItemId.ToString());
                sTmp = sTmp.Replace("@iAddsLineId", iAddsLineId.ToString());
                // The placeholders @iItemId and @iAddsLineId are replaced by plain text
                // substitution before the query runs; this result holds the voucher row read
                // further down.
                DataSet oDs = _mdb.ds(sTmp);

                string sPosPrinterName;
                int iCharsPerLine = 0;
                // Left offset given to Claim; it stays 0 in this method, while the card slip reads
                // it from the iEPosLeftOffset parameter.
                int iISOffset = 0;

                sPosPrinterName = _Token.PrintSettings.sPosPrinterName;
                // OPOS printers are claimed with their character-set value and all other kinds
                // with the EPOS page width; the one variable carries either value into Claim's
                // second argument.
                iCharsPerLine = (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly);

                // While true, text goes to the printer unchanged. Only the physical OPOS branch
                // below sets it false, and then every label and value on the slip goes through
                // CStr.ReverseHeb first.
                Boolean bReverseHeb = true;

                // The name "demo" in any letter case selects the test branch. A null printer name
                // throws here inside the try, so the method returns false.
                bool bPosDemo = (sPosPrinterName.ToLower() == "demo");
                // True only when the bNoPrint parameter equals "True" with that exact casing,
                // since Boolean.ToString gives "True" and == compares ordinally; the value goes
                // only to the EPOS constructor.
                bool bNoPrint = (_mdb.GetParam("bNoPrint") == true.ToString());

                // In demo mode an EPSON_ONLY setting still gets the real EPOS class and every
                // other setting gets CMyPosPrinterSimulator. Outside demo mode, OPOS_ONLY gets
                // CMyPosPrinter and every other setting gets CEPosPrinter. Each constructor gets
                // left alignment for English and right alignment for any other language.
                if (bPosDemo)
                {
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) // we need this for the test process , only option is EPOS
                    {
                        // The EPOS constructor takes PrintSettings.iCharsPerLine, a different
                        // setting from the iCharsPerLine local that Claim receives below.
                        _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                    }
                    else
                    {
                        _BCMyPosPrinter = new CMyPosPrinterSimulator((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token, _mdb);
                    }
                }
                else
                {
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                    {
                        _BCMyPosPrinter = new CMyPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right));
                        bReverseHeb = false;
                    }
                    else
                    {
                        _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                    }
                }

                // Claim must succeed before any PrintLine. When it returns false nothing is
                // printed and false is returned, and the finally block still releases the object.
                rc = _BCMyPosPrinter.Claim(sPosPrinterName, iCharsPerLine, iISOffset);
                if (rc)
                {
                    // Header: the item name as a double-size Window line, reversed on OPOS like
                    // every other text.
                    sTmp = _mdb.ItemName(Item.iItemId);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    CPosPrintLine oPosPrintLine = new CPosPrintLine(iRecLineChars);

                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                    oPosPrintLine.sDesc = sTmp;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    // A fresh line object clears the header's double size. Its alignment and
                    // normal font carry over to the reservation and guest lines because the same
                    // object is reused for both.
                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.eAlign = (eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);
                    oPosPrintLine.bBold = false;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;

                    // Labels come from _mdb.Translate in the method's language and are reversed on
                    // OPOS before being joined with their value.
                    sTmp = _mdb.Translate("reservation", eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    // EPSON_ONLY printers get one Window line of the form "label: value". Every
                    // other kind gets a NameDescription line with the label in sDesc and the value
                    // in sDesc2, and the printer class places the two parts. The same split
                    // repeats for each labelled field below. The order id is printed as digits and
                    // is never reversed.
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + iOrderId.ToString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.sDesc2 = iOrderId.ToString();
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    Int32 iClientId = 0;

                    // The guest's client id is found from the item, the order and the line type;
                    // the guest name printed next is fetched for that id.
                    iClientId = _mdb.iClientIdByOrderId(Item.iItemId, iOrderId, eLineType);

                    sTmp = _mdb.Translate("Guest", eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        // In the Window layout the label and the (possibly reversed) name are
                        // joined in sDesc; in the other layout they go to separate fields.
                        oPosPrintLine.sDesc = sTmp + ": ";
                        sTmp = _mdb.sClientName(Item.iItemId, iClientId);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc += sTmp;
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                        oPosPrintLine.sDesc = sTmp;
                        sTmp = _mdb.sClientName(Item.iItemId, iClientId);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc2 = sTmp;
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    // Everything from here on, including activities, blanks, feed and cut, needs
                    // at least one row from the voucher query, and only the first row is read.
                    // With no row the slip ends after the guest line, and this method neither
                    // feeds nor cuts the paper.
                    if (oDs.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = oDs.Tables[0].Rows[0];

                        // A missing column, DBNull or a value Convert.ToBoolean cannot read leaves
                        // bPrinted false, so the slip is then labelled as an original.
                        Boolean bPrinted = false;
                        try
                        {
                            bPrinted = Convert.ToBoolean(dr["bBonPrinted"]);
                        }
                        catch { }


                        // A reprint gets the "Copy" translation wrapped in asterisks, so a
                        // translation X prints as "*** X ***". A first print gets the plain
                        // "Original" translation.
                        sTmp = (bPrinted ? _mdb.Translate("Copy", eLang) : _mdb.Translate("Original", eLang));
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));

                        if (bPrinted)
                        {
                            sTmp = "*** " + sTmp + " ***";
                        }

                        oPosPrintLine = new CPosPrintLine(iRecLineChars);
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);


                        // This object is reused for the quantity, the remark, every activity line
                        // and the closing lines. Bold, font size and line type set on it persist
                        // until a later step changes them.
                        oPosPrintLine = new CPosPrintLine(iRecLineChars);
                        sTmp = dr["sExtraDesc"].ToString();
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.bBold = true;
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);


                        // The quantity prints bold and double size. In the NameDescription layout
                        // the quantity text is also reversed on OPOS, unlike the order id above.
                        sTmp = _mdb.Translate("Qty", eLang);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + dr["iQty"].ToString();
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                            oPosPrintLine.sDesc = sTmp;
                            sTmp = dr["iQty"].ToString();
                            sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                            oPosPrintLine.sDesc2 = sTmp;
                        }

                        // Bold and double size are set after the layout branch, so they apply to
                        // the quantity in both layouts.
                        oPosPrintLine.bBold = true;
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                        // The remark line prints only for a non-empty sRemark. DBNull.ToString()
                        // gives an empty string, so a NULL remark is skipped.
                        if (dr["sRemark"].ToString().Length > 0)
                        {
                            sTmp = _mdb.Translate("Remark", eLang);
                            sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));

                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = sTmp + ": " + dr["sRemark"].ToString();
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = sTmp;
                                sTmp = dr["sRemark"].ToString();
                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                oPosPrintLine.sDesc2 = sTmp;
                            }

                            oPosPrintLine.bBold = false;
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            _BCMyPosPrinter.PrintLine(oPosPrintLine);
                        }

                        // The second query fetches activities with iStatus = 1 for the same item
                        // and extra line. oDs now holds this result in place of the voucher row's
                        // dataset, and dr is reused for each activity row.
                        sTmp = string.Format("select * from Activities where iItemId = {0} and iAddsLineId = {1} and iStatus = 1", Item.iItemId, iAddsLineId);
                        oDs = _mdb.ds(sTmp);

                        // The guard checks again on every pass that a table exists and has rows,
                        // so an empty result prints no activity blocks and goes straight to the
                        // closing lines.
                        for (int i = 0; ((oDs.Tables.Count > 0) && (oDs.Tables[0].Rows.Count > 0) && (i < oDs.Tables[0].Rows.Count)); i++)
                        {
                            Int32 iActivityId = 0;
                            Int16 iQty = 0;
                            Int32 iTreatId = 0;
                            Int32 iWorkerId = 0;
                            DateTime dtStart;
                            DateTime dtEnd;
                            String sActivityDesc = "";
                            String sWorkerName = "";
                            String sTreatDesc = "";

                            dr = oDs.Tables[0].Rows[i];

                            // Conversions and the three lookups finish before anything of the row
                            // is printed, so a NULL or bad column value skips the whole activity
                            // without a trace. An exception while printing leaves the lines
                            // already sent on paper and skips the rest of that activity only.
                            try
                            {
                                iActivityId = Convert.ToInt32(dr["iActivityId"]);
                                iQty = Convert.ToInt16(dr["iQty"]);
                                iTreatId = Convert.ToInt32(dr["iTreatId"]);
                                iWorkerId = Convert.ToInt32(dr["iWorkerId"]);
                                dtStart = Convert.ToDateTime(dr["dtStart"]);
                                dtEnd = Convert.ToDateTime(dr["dtEnd"]);

                                // Each name is looked up only for a positive id. A zero id leaves
                                // its text empty, which hides the treatment or attendant line
                                // below; the activity name line prints even when its text is
                                // empty.
                                if (iActivityId > 0)
                                {
                                    // ExecuteScaler's string result is used as is for the activity
                                    // description.
                                    sActivityDesc = _mdb.ExecuteScaler(String.Format("select sDesc from ActivitiesTypes where iItemId = {0} and iActivityId = {1}", Item.iItemId, iActivityId));
                                }

                                if (iWorkerId > 0)
                                {
                                    sWorkerName = _mdb.ExecuteScaler(String.Format("select sName from ServiceWorkers where iItemId={0} and iWorkerId = {1}", Item.iItemId, iWorkerId));
                                }

                                if (iTreatId > 0)
                                {
                                    sTreatDesc = _mdb.ExecuteScaler(String.Format("select sDesc from ActvTreatTypes where iItemId = {0} and iTreatId = {1}", Item.iItemId, iTreatId));
                                }

                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.eAlign = (eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);
                                oPosPrintLine.bBold = false;
                                oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                                // The activity name goes through CStr.ParseXmlCompitible before
                                // the optional reversal. bold is set after the text but before
                                // PrintLine, so the name prints bold.
                                sTmp = CStr.ParseXmlCompitible(sActivityDesc);
                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                oPosPrintLine.sDesc = sTmp;

                                oPosPrintLine.bBold = true;
                                _BCMyPosPrinter.PrintLine(oPosPrintLine);

                                // A quantity of 1 or less is not printed. For example iQty 3 adds
                                // a quantity line showing 3, and iQty 1 adds nothing.
                                if (iQty > 1)
                                {
                                    oPosPrintLine.bBold = false;
                                    sTmp = _mdb.Translate("Qty", eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = sTmp + ": " + iQty.ToString();
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.sDesc2 = iQty.ToString();
                                    }
                                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                                    _BCMyPosPrinter.PrintLine(oPosPrintLine);
                                }
                                oPosPrintLine.bBold = false;

                                // Timing shows only the start, in the current culture's short date
                                // and short time patterns, separated by a space.
                                sTmp = _mdb.Translate("Timing", eLang);
                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    oPosPrintLine.sDesc = sTmp + ": " + dtStart.ToShortDateString() + " " + dtStart.ToShortTimeString();
                                }
                                else
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                    oPosPrintLine.sDesc = sTmp;
                                    sTmp = dtStart.ToShortDateString() + " " + dtStart.ToShortTimeString();
                                    oPosPrintLine.sDesc2 = sTmp;
                                }
                                _BCMyPosPrinter.PrintLine(oPosPrintLine);

                                if (sTreatDesc.Length > 0)
                                {
                                    sTmp = _mdb.Translate("TreatType", eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = sTmp + ": " + sTreatDesc;
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                        oPosPrintLine.sDesc = sTmp;
                                        sTmp = sTreatDesc;
                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                        oPosPrintLine.sDesc2 = sTmp;
                                    }
                                    _BCMyPosPrinter.PrintLine(oPosPrintLine);
                                }

                                if (sWorkerName.Length > 0)
                                {
                                    sTmp = _mdb.Translate("attendant", eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = sTmp + ": " + sWorkerName;
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                        oPosPrintLine.sDesc = sTmp;
                                        sTmp = sWorkerName;
                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                        oPosPrintLine.sDesc2 = sTmp;
                                    }
                                    _BCMyPosPrinter.PrintLine(oPosPrintLine);
                                }
                            }
                            catch { }

                        }
                        // Two blank lines separate the activities from the handwritten parts: date
                        // and signature print as underscore placeholders.
                        _BCMyPosPrinter.PrintLine_Simple("\n");
                        _BCMyPosPrinter.PrintLine_Simple("\n");

                        // The date blank uses the same layout split as the labelled fields, in
                        // normal size and not bold.
                        sTmp = _mdb.Translate("date", eLang);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + "_ _ _ _ _ _ _ _";
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                            oPosPrintLine.sDesc = sTmp;
                            oPosPrintLine.sDesc2 = "_ _ _ _ _ _ _ _";
                        }

                        oPosPrintLine.bBold = false;
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                        _BCMyPosPrinter.PrintLine_Simple("\n");

                        // A blank line sits between the date blank and the signature blank, and
                        // another follows the signature.
                        sTmp = _mdb.Translate("Signature", eLang);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + "_ _ _ _ _ _ _ _";
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                            oPosPrintLine.sDesc = sTmp;
                            oPosPrintLine.sDesc2 = "_ _ _ _ _ _ _ _";
                        }
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                        _BCMyPosPrinter.PrintLine_Simple("\n");

                        // The print time comes from the local clock in small font; DateTime.Now is
                        // read twice, once for the date part and once for the time part.
                        sTmp = _mdb.Translate("printDate", eLang);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                            oPosPrintLine.sDesc = sTmp;
                            oPosPrintLine.sDesc2 = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                        }
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Small;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);

                        // Feed five lines, then cut with no extra feed. Exceptions from either are
                        // swallowed, so the result stays whatever Claim returned.
                        try
                        {
                            _BCMyPosPrinter.FeedLines(5);
                        }
                        catch
                        {

                        }
                        try
                        {
                            _BCMyPosPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the body, including a database or conversion error before
                // printing, becomes false; the exception is dropped, not logged.
                rc = false;
            }
            finally
            {
                // Release runs on every path once a printer object exists, including after a
                // failed Claim.
                if (_BCMyPosPrinter != null)
                    _BCMyPosPrinter.Release();
            }

            return rc;
        }


        /// <summary>
        /// Prints the voucher from values the caller supplies instead of database rows. It prints
        /// the item name, the reservation number, the guest name, a banner, the extra description,
        /// the quantity, an optional remark and the print time. There are no activity blocks and no
        /// date or signature blanks. Returns what Claim returned, or false when any exception
        /// escapes.
        /// </summary>
        public static bool PosPrint_ExtraSlip000(CInfoToken _Token, CMdb _mdb, CItem Item, Int32 iOrderId, Int32 iClientId, String sClientName, String sExtraDesc, Int16 iQty, String sRemark, eLang_t eLang)
        {
            bool rc = true;
            BCMyPosPrinter _BCMyPosPrinter = null;
            try
            {
                String sTmp = "";
                int iRecLineChars = 32;

                String sPosPrinterName;
                int iCharsPerLine = 0;
                int iISOffset = 0;

                sPosPrinterName = _Token.PrintSettings.sPosPrinterName;
                // Printer setup and selection follow the same rules as the database-driven
                // voucher: width from the character set or page width, "demo" for the test branch,
                // ReverseHeb only on a physical OPOS printer.
                iCharsPerLine = (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly);

                Boolean bReverseHeb = true;

                bool bPosDemo = (sPosPrinterName.ToLower() == "demo");
                bool bNoPrint = (_mdb.GetParam("bNoPrint") == true.ToString());

                if (bPosDemo)
                {
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) // we need this for the test process , only option is EPOS
                    {
                        _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                    }
                    else
                    {
                        _BCMyPosPrinter = new CMyPosPrinterSimulator((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token, _mdb);
                    }
                }
                else
                {
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                    {
                        _BCMyPosPrinter = new CMyPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right));
                        bReverseHeb = false;
                    }
                    else
                    {
                        _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                    }
                }


                rc = _BCMyPosPrinter.Claim(sPosPrinterName, iCharsPerLine, iISOffset);
                if (rc)
                {
                    // The item name is still read from the database by id; everything else on this
                    // slip comes from the arguments.
                    sTmp = _mdb.ItemName(Item.iItemId);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    CPosPrintLine oPosPrintLine = new CPosPrintLine(iRecLineChars);

                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                    oPosPrintLine.sDesc = sTmp;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.eAlign = (eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);
                    oPosPrintLine.bBold = false;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;

                    sTmp = _mdb.Translate("reservation", eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + iOrderId.ToString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.sDesc2 = iOrderId.ToString();
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    sTmp = _mdb.Translate("Guest", eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));

                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        // In the Window layout the guest name is added unchanged. Only the
                        // NameDescription layout reverses it when bReverseHeb is false.
                        oPosPrintLine.sDesc = sTmp + ": " + sClientName;
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                        oPosPrintLine.sDesc = sTmp;
                        sTmp = sClientName;
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));

                        oPosPrintLine.sDesc2 = sTmp;
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    // bPrinted is false here, so the banner printed next is the "Original"
                    // translation without asterisks.
                    Boolean bPrinted = false;
                    try
                    {
                        bPrinted = false;
                    }
                    catch { }


                    // The banner is a new double-size Window line, so alignment set on the earlier
                    // object does not carry into it.
                    sTmp = (bPrinted ? _mdb.Translate("Copy", eLang) : _mdb.Translate("Original", eLang));
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));

                    if (bPrinted)
                    {
                        sTmp = "*** " + sTmp + " ***";
                    }

                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                    oPosPrintLine.sDesc = sTmp;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    sTmp = sExtraDesc;
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    oPosPrintLine.sDesc = sTmp;
                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                    oPosPrintLine.bBold = true;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    // The quantity prints bold and double size. In the NameDescription layout it
                    // is reversed on OPOS, like the database-driven voucher.
                    sTmp = _mdb.Translate("Qty", eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + iQty.ToString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                        oPosPrintLine.sDesc = sTmp;
                        sTmp = iQty.ToString();
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc2 = sTmp;
                    }

                    oPosPrintLine.bBold = true;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    // sRemark must not be null, because its Length is read directly. A null would
                    // throw here, after the earlier lines have printed, and the method would
                    // return false.
                    if (sRemark.Length > 0)
                    {
                        sTmp = _mdb.Translate("Remark", eLang);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));

                        if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + sRemark;
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                            oPosPrintLine.sDesc = sTmp;
                            sTmp = sRemark;
                            sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                            oPosPrintLine.sDesc2 = sTmp;
                        }

                        oPosPrintLine.bBold = false;
                        oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    }

                    // Four blank lines come before the print date; setting bBold between them
                    // affects only the date line.
                    _BCMyPosPrinter.PrintLine_Simple("\n");
                    _BCMyPosPrinter.PrintLine_Simple("\n");

                    oPosPrintLine.bBold = false;
                    _BCMyPosPrinter.PrintLine_Simple("\n");
                    _BCMyPosPrinter.PrintLine_Simple("\n");

                    // The print time uses the local clock and the current culture's short formats,
                    // in small, non-bold font.
                    sTmp = _mdb.Translate("printDate", eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.sDesc2 = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    }
                    oPosPrintLine.bBold = false;
                    // The date line is the last one before the same feed-and-cut ending as the
                    // database-driven voucher.
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Small;
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    try
                    {
                        _BCMyPosPrinter.FeedLines(5);
                    }
                    catch
                    {

                    }
                    try
                    {
                        _BCMyPosPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception)
            {
                rc = false;
            }
            finally
            {
                if (_BCMyPosPrinter != null)
                    _BCMyPosPrinter.Release();
            }

            return rc;
        }




        /// <summary>
        /// Prints a card slip twice from XML holding a one-row table; only the second copy gets
        /// phone and signature blanks. The row supplies terminal, business, card, amount,
        /// installment and action fields. The printer kind decides the layout and how the two
        /// copies are separated. Errors while printing are logged under "CInvoice.PosPrint", while
        /// errors reading the XML or the row reach the caller.
        /// </summary>
        public static void PosPrint_CCSlip000(CInfoToken _Token, CMdb _mdb, String sXML)
        {
            DataSet oMainDs;

            // DataSet.ReadXml infers tables from the element structure, and the first inferred
            // table's first row is taken as the slip data.
            System.IO.StringReader xmlSR = new System.IO.StringReader(sXML);
            oMainDs = new DataSet();
            oMainDs.ReadXml(xmlSR);

            // A table with zero rows makes Rows[0] throw. That access and every Convert below sit
            // outside the try, so a missing required column or a bad value throws to the caller
            // before any printer is built.
            if (oMainDs.Tables.Count > 0)
            {
                // With no inferred table at all, the method does nothing and returns.
                DataRow oMainDR = oMainDs.Tables[0].Rows[0];

                Int32 iLang = Convert.ToInt32(oMainDR["iLang"]);

                DateTime dtNow = Convert.ToDateTime(oMainDR["dtNow"]);
                string sBussinessName = oMainDR["sBussinessName"].ToString();
                string sItemName = oMainDR["sItemName"].ToString();

                // sItemName_1 and sAuthorizationNumber are optional. A missing column throws
                // inside these small try blocks and leaves the empty default.
                string sItemName_1 = "";
                try
                {
                    sItemName_1 = oMainDR["sItemName_1"].ToString();
                }
                catch { }

                string sTermId = oMainDR["sTermId"].ToString();
                string sTermVer = oMainDR["sTermVer"].ToString();
                string sBussinessNumber = oMainDR["sBussinessNumber"].ToString();

                Int32 iActionType = Convert.ToInt32(oMainDR["iActionType"]);
                string sActionType = oMainDR["sActionType"].ToString();

                // Flags arrive as numbers and go through Int32 first, so "1" gives true and "0"
                // gives false; a text like "true" throws FormatException to the caller.
                Boolean bTuristCard = Convert.ToBoolean(Convert.ToInt32(oMainDR["bTuristCard"]));

                Boolean bIsClientPresent = Convert.ToBoolean(Convert.ToInt32(oMainDR["bIsClientPresent"]));

                string sCCType = oMainDR["sCCType"].ToString();
                string sCCNumber = oMainDR["sCCNumber"].ToString();
                string sFullCCNumber = oMainDR["sFullCCNumber"].ToString();
                string sExpr = oMainDR["sExpr"].ToString();
                Int32 iCCType = Convert.ToInt32(oMainDR["iCCType"]);
                Int32 iCurrency = Convert.ToInt32(oMainDR["iCurrency"]);

                // Money fields are parsed with the current culture, so the decimal separator in
                // the XML must match it.
                decimal cAmount = Convert.ToDecimal(oMainDR["cAmount"]);
                Int32 iPayments = Convert.ToInt32(oMainDR["iPayments"]);
                Boolean bCredit = Convert.ToBoolean(Convert.ToInt32(oMainDR["bCredit"]));
                decimal cFirstPayment = Convert.ToDecimal(oMainDR["cFirstPayment"]);
                decimal cOtherPayment = Convert.ToDecimal(oMainDR["cOtherPayment"]);
                string sValidationNumber = oMainDR["sValidationNumber"].ToString();

                string sRemark = oMainDR["sRemark"].ToString();

                string sAuthorizationNumber = "";
                try
                {
                    sAuthorizationNumber = oMainDR["sAuthorizationNumber"].ToString();
                }
                catch { }


                // The slip language comes from the token, not from the XML row.
                eLang_t eLang = _Token.eLang;

                // Falling back to "" keeps ToLower below from throwing when no printer name is
                // set.
                string sPosPrinterName = _Token.PrintSettings.sPosPrinterName ?? "";
                int iCharsPerLine = 0;
                try
                {
                    iCharsPerLine = (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly);
                }
                catch { }
                // The left offset comes from the iEPosLeftOffset parameter; a missing or
                // non-numeric value leaves it at 0.
                int iISOffset = 0;
                try
                {
                    iISOffset = Convert.ToInt32(_mdb.GetParam("iEPosLeftOffset"));
                }
                catch { }


                // The name and width are computed again. This second width assignment is outside
                // any try, so an exception reading the print settings here goes to the caller.
                sPosPrinterName = _Token.PrintSettings.sPosPrinterName ?? "";
                iCharsPerLine = (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly);

                Boolean bReverseHeb = true;

                bool bPosDemo = (sPosPrinterName.ToLower() == "demo");
                // bNoPrint is true only for the exact text "True" and is passed only to the EPOS
                // constructor.
                bool bNoPrint = (_mdb.GetParam("bNoPrint") == true.ToString());

                // Printer selection matches the voucher methods, but here it runs outside the try,
                // so a constructor exception goes to the caller unlogged.
                BCMyPosPrinter oPrinter;
                if (bPosDemo)
                {
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) // we need this for the test process , only option is EPOS
                    {
                        oPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                    }
                    else
                    {
                        oPrinter = new CMyPosPrinterSimulator((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token, _mdb);
                    }
                }
                else
                {
                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                    {
                        oPrinter = new CMyPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right));
                        bReverseHeb = false;
                    }
                    else
                    {
                        oPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                    }

                }

                try
                {
                    // If Claim fails nothing prints; the return below still passes through
                    // finally, which releases the printer.
                    if (oPrinter.Claim(sPosPrinterName, iCharsPerLine, iISOffset))
                    {
                        // twice (one for the restarant and one for the client..)
                        for (int j = 0; j < 2; j++)
                        {
                            // Each copy gets a new line object 32 wide, so formatting left over
                            // from the first copy does not carry into the second copy's header.
                            CPosPrintLine oPosPrintLine = new CPosPrintLine(32);

                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            // The first item-name line is double size and reversed on OPOS like
                            // other texts.
                            oPosPrintLine.sDesc = (bReverseHeb ? sItemName : CStr.ReverseHeb(sItemName));
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                            oPrinter.PrintLine(oPosPrintLine);

                            // The second name line prints sItemName_1 without ReverseHeb in every
                            // mode; an absent column gives an empty string here.
                            oPosPrintLine.sDesc = sItemName_1;
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                            oPrinter.PrintLine(oPosPrintLine);

                            // The business name is bold in normal size, and bold is cleared right
                            // after so the labelled lines start plain.
                            oPosPrintLine.sDesc = (bReverseHeb ? sBussinessName : CStr.ReverseHeb(sBussinessName));
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPosPrintLine.bBold = true;
                            oPrinter.PrintLine(oPosPrintLine);
                            oPosPrintLine.bBold = false;

                            // The EPSON_ONLY layout translates labels through _Token.Dictionary
                            // and prints only the terminal version. The other layout uses
                            // _mdb.Translate and prints the terminal id followed by the version.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("Terminal", eLang) + ": " + sTermVer;
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("Terminal", eLang) : CStr.ReverseHeb(_mdb.Translate("Terminal", eLang)));
                                oPosPrintLine.sDesc2 = sTermId + " " + sTermVer;
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("business No.", eLang) + ": " + sBussinessNumber;
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("business No.", eLang) : CStr.ReverseHeb(_mdb.Translate("business No.", eLang)));
                                oPosPrintLine.sDesc2 = sBussinessNumber;
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                // The date is dtNow from the XML row, not the print time.
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("date", eLang) + ": " + dtNow.ToShortDateString() + " " + dtNow.ToShortTimeString();
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("date", eLang) : CStr.ReverseHeb(_mdb.Translate("date", eLang)));
                                oPosPrintLine.sDesc2 = dtNow.ToShortDateString() + " " + dtNow.ToShortTimeString();
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            // The card type prints alone in bold. Both branches end with a Window
                            // line, because the NameDescription assignment is replaced on the next
                            // line.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = sCCType;
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? sCCType : CStr.ReverseHeb(sCCType));
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPosPrintLine.bBold = true;
                            oPrinter.PrintLine(oPosPrintLine);
                            oPosPrintLine.bBold = false;

                            // Action type "03" shows sFullCCNumber and every other action type
                            // shows sCCNumber. In the NameDescription layout the number gets a
                            // leading space.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("Card No.", eLang) + ": " + (sActionType == "03" ? sFullCCNumber : sCCNumber);
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("Card No.", eLang) : CStr.ReverseHeb(_mdb.Translate("Card No.", eLang)));
                                if (sActionType == "03")
                                {
                                    oPosPrintLine.sDesc2 = " " + sFullCCNumber;
                                }
                                else
                                {
                                    oPosPrintLine.sDesc2 = " " + sCCNumber;
                                }
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            // Expiry and coupon number print as given, with labels reversed on
                            // OPOS in the NameDescription layout.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("Expr", eLang) + ": " + sExpr;
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("Expr", eLang) : CStr.ReverseHeb(_mdb.Translate("Expr", eLang)));
                                oPosPrintLine.sDesc2 = sExpr;
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            // sValidationNumber is printed as the value of the "Coupon no." label.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("Coupon no.", eLang) + ": " + sValidationNumber;
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("Coupon no.", eLang) : CStr.ReverseHeb(_mdb.Translate("Coupon no.", eLang)));
                                oPosPrintLine.sDesc2 = sValidationNumber;
                            }
                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            oPosPrintLine.bBold = false;
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("עסקה", eLang) + ": ";

                                // sActionType is matched as a two-character code. "03" prints the
                                // "Athorization only" translation and the other five codes listed
                                // print fixed Hebrew literals. Any other code leaves nothing after
                                // the label in the Window layout, or leaves sDesc2 holding the
                                // coupon number from the previous line in the NameDescription
                                // layout.
                                switch (sActionType)
                                {
                                    case "01":
                                        oPosPrintLine.sDesc += (bReverseHeb ? "חובה רגילה" : CStr.ReverseHeb("חובה רגילה"));
                                        break;
                                    case "02":
                                        oPosPrintLine.sDesc += (bReverseHeb ? "חובה מאושרת" : CStr.ReverseHeb("חובה מאושרת"));
                                        break;
                                    case "03":
                                        oPosPrintLine.sDesc += (bReverseHeb ? _mdb.Translate("Athorization only", eLang) : CStr.ReverseHeb(_mdb.Translate("Athorization only", eLang)));
                                        break;
                                    case "51":
                                        oPosPrintLine.sDesc += (bReverseHeb ? "עסקת זכות" : CStr.ReverseHeb("עסקת זכות"));
                                        break;
                                    case "52":
                                        oPosPrintLine.sDesc += (bReverseHeb ? "עסקת ביטול" : CStr.ReverseHeb("עסקת ביטול"));
                                        break;
                                    case "53":
                                        oPosPrintLine.sDesc += (bReverseHeb ? "עסקת זכות מאושרת" : CStr.ReverseHeb("עסקת זכות מאושרת"));
                                        break;
                                }
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("עסקה", eLang) : CStr.ReverseHeb(_mdb.Translate("עסקה", eLang)));

                                switch (sActionType)
                                {
                                    case "01":
                                        oPosPrintLine.sDesc2 = (bReverseHeb ? "חובה רגילה" : CStr.ReverseHeb("חובה רגילה"));
                                        break;
                                    case "02":
                                        oPosPrintLine.sDesc2 = (bReverseHeb ? "חובה מאושרת" : CStr.ReverseHeb("חובה מאושרת"));
                                        break;
                                    case "03":
                                        oPosPrintLine.sDesc2 = (bReverseHeb ? _mdb.Translate("Athorization only", eLang) : CStr.ReverseHeb(_mdb.Translate("Athorization only", eLang)));
                                        break;
                                    case "51":
                                        oPosPrintLine.sDesc2 = (bReverseHeb ? "עסקת זכות" : CStr.ReverseHeb("עסקת זכות"));
                                        break;
                                    case "52":
                                        oPosPrintLine.sDesc2 = (bReverseHeb ? "עסקת ביטול" : CStr.ReverseHeb("עסקת ביטול"));
                                        break;
                                    case "53":
                                        oPosPrintLine.sDesc2 = (bReverseHeb ? "עסקת זכות מאושרת" : CStr.ReverseHeb("עסקת זכות מאושרת"));
                                        break;
                                }
                            }

                            oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;
                            oPrinter.PrintLine(oPosPrintLine);

                            // The authorization number prints only when the numeric iActionType is
                            // 1 or 2, not according to the sActionType string.
                            if ((iActionType == 1) || (iActionType == 2))
                            {
                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    oPosPrintLine.sDesc = _Token.Dictionary.Translate("מספר אישור", eLang) + ": " + sAuthorizationNumber;
                                }
                                else
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                    oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("מספר אישור", eLang) : CStr.ReverseHeb(_mdb.Translate("מספר אישור", eLang)));
                                    oPosPrintLine.sDesc2 = sAuthorizationNumber;
                                }
                                oPrinter.PrintLine(oPosPrintLine);
                            }

                            // bIsClientPresent chooses between two fixed Hebrew literals for this
                            // line.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("אופן ביצוע", eLang) + ": " + (bIsClientPresent ? "עסקה רגילה" : "עסקה טלפונית");
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("אופן ביצוע", eLang) : CStr.ReverseHeb(_mdb.Translate("אופן ביצוע", eLang)));
                                if (bIsClientPresent)
                                {
                                    oPosPrintLine.sDesc2 = (bReverseHeb ? "עסקה רגילה" : CStr.ReverseHeb("עסקה רגילה"));
                                }
                                else
                                {
                                    oPosPrintLine.sDesc2 = (bReverseHeb ? "עסקה טלפונית" : CStr.ReverseHeb("עסקה טלפונית"));
                                }
                            }
                            oPrinter.PrintLine(oPosPrintLine);

                            // This credit-type line, with a fixed Hebrew value, always prints.
                            // When there are installments, a second credit-type line follows after
                            // the amount.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("סוג אשראי", eLang) + ": רגיל";
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("סוג אשראי", eLang) : CStr.ReverseHeb(_mdb.Translate("סוג אשראי", eLang)));
                                oPosPrintLine.sDesc2 = (bReverseHeb ? "רגיל" : CStr.ReverseHeb("רגיל"));
                            }
                            oPrinter.PrintLine(oPosPrintLine);

                            // The amount uses format N2, two decimals with current-culture
                            // grouping, so 1234.5 prints as 1,234.50 under an en-US culture.
                            // Currency 0 adds a space and a Hebrew literal, 1 adds "$", 2 adds
                            // "€", and any other value adds nothing.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                oPosPrintLine.sDesc = _Token.Dictionary.Translate("amount", eLang) + ": " + cAmount.ToString("N2");
                                switch (iCurrency)
                                {
                                    case 0:
                                        oPosPrintLine.sDesc += " " + (bReverseHeb ? "שח" : CStr.ReverseHeb("שח"));
                                        break;
                                    case 1:
                                        oPosPrintLine.sDesc += "$";
                                        break;
                                    case 2:
                                        oPosPrintLine.sDesc += "€";
                                        break;
                                }
                            }
                            else
                            {
                                oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("amount", eLang) : CStr.ReverseHeb(_mdb.Translate("amount", eLang)));
                                oPosPrintLine.sDesc2 = cAmount.ToString("N2");
                                switch (iCurrency)
                                {
                                    case 0:
                                        oPosPrintLine.sDesc2 += " " + (bReverseHeb ? "שח" : CStr.ReverseHeb("שח"));
                                        break;
                                    case 1:
                                        oPosPrintLine.sDesc2 += "$";
                                        break;
                                    case 2:
                                        oPosPrintLine.sDesc2 += "€";
                                        break;
                                }
                            }
                            // Bold set here stays on for the installment lines and the second
                            // copy's blanks, because nothing clears it before the next copy's new
                            // object.
                            oPosPrintLine.bBold = true;

                            oPrinter.PrintLine(oPosPrintLine);

                            // The installment block prints only for more than one payment; with
                            // iPayments 1 or 0 the copy goes straight to its closing part.
                            if (iPayments > 1)
                            {
                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    oPosPrintLine.sDesc = _Token.Dictionary.Translate("סוג אשראי", eLang) + ": תשלומים";
                                    if (bCredit)
                                        oPosPrintLine.sDesc += " קרדיט";
                                }
                                else
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                    oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("סוג אשראי", eLang) : CStr.ReverseHeb(_mdb.Translate("סוג אשראי", eLang)));
                                    oPosPrintLine.sDesc2 = "תשלומים";
                                    if (bCredit)
                                        oPosPrintLine.sDesc2 += " קרדיט";
                                    oPosPrintLine.sDesc2 = (bReverseHeb ? oPosPrintLine.sDesc2 : CStr.ReverseHeb(oPosPrintLine.sDesc2));
                                }

                                oPrinter.PrintLine(oPosPrintLine);

                                // With bCredit the slip prints the total payment count. Otherwise
                                // it prints the first payment, then the remaining count with the
                                // amount of each. For example iPayments 3, cFirstPayment 100 and
                                // cOtherPayment 50 give a first-payment line of 100.00 and a line
                                // that combines 2 and 50.00 around a Hebrew literal.
                                if (bCredit)
                                {
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = _Token.Dictionary.Translate("Payments", eLang) + ": " + iPayments.ToString();
                                        oPosPrintLine.sDesc += " קרדיט";
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                        oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("Payments", eLang) : CStr.ReverseHeb(_mdb.Translate("Payments", eLang)));
                                        oPosPrintLine.sDesc2 = iPayments.ToString();
                                    }

                                    oPrinter.PrintLine(oPosPrintLine);
                                }
                                else
                                {

                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = _Token.Dictionary.Translate("FirstPyment", eLang) + ": " + cFirstPayment.ToString("N2");
                                        switch (iCurrency)
                                        {
                                            case 0:
                                                oPosPrintLine.sDesc += " " + (bReverseHeb ? "שח" : CStr.ReverseHeb("שח"));
                                                break;
                                            case 1:
                                                oPosPrintLine.sDesc += "$";
                                                break;
                                            case 2:
                                                oPosPrintLine.sDesc += "€";
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                        oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("FirstPyment", eLang) : CStr.ReverseHeb(_mdb.Translate("FirstPyment", eLang)));
                                        oPosPrintLine.sDesc2 = cFirstPayment.ToString("N2");
                                        switch (iCurrency)
                                        {
                                            case 0:
                                                oPosPrintLine.sDesc2 += " " + (bReverseHeb ? "שח" : CStr.ReverseHeb("שח"));
                                                break;
                                            case 1:
                                                oPosPrintLine.sDesc2 += "$";
                                                break;
                                            case 2:
                                                oPosPrintLine.sDesc2 += "€";
                                                break;
                                        }
                                    }

                                    oPrinter.PrintLine(oPosPrintLine);

                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        // The Window layout always orders this line as count,
                                        // literal, amount, whatever the language.
                                        oPosPrintLine.sDesc = _Token.Dictionary.Translate("ועוד", eLang) + ": " + (iPayments - 1).ToString() + " תש. נוספים של: " + cOtherPayment.ToString("N2");
                                        switch (iCurrency)
                                        {
                                            case 0:
                                                oPosPrintLine.sDesc += " שח";
                                                break;
                                            case 1:
                                                oPosPrintLine.sDesc += "$";
                                                break;
                                            case 2:
                                                oPosPrintLine.sDesc += "€";
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                        oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("ועוד", eLang) : CStr.ReverseHeb(_mdb.Translate("ועוד", eLang)));
                                        // In the NameDescription layout the parts are ordered
                                        // amount, literal, count for English and count, literal,
                                        // amount otherwise, so 50.00 … 2 versus 2 … 50.00.
                                        if (eLang == eLang_t._e_ENG)
                                        {
                                            oPosPrintLine.sDesc2 = cOtherPayment.ToString("N2") + " " + (bReverseHeb ? "תש. נוספים של" : CStr.ReverseHeb("תש. נוספים של")) + " " + ((iPayments - 1).ToString());
                                        }
                                        else
                                        {
                                            oPosPrintLine.sDesc2 = (iPayments - 1).ToString() + " " + (bReverseHeb ? "תש. נוספים של" : "תש. נוספים של") + " " + cOtherPayment.ToString("N2");
                                        }
                                        switch (iCurrency)
                                        {
                                            case 0:
                                                oPosPrintLine.sDesc2 += " " + CStr.ReverseHeb(CStr.ReverseHeb("שח"));
                                                break;
                                            case 1:
                                                oPosPrintLine.sDesc2 += "$";
                                                break;
                                            case 2:
                                                oPosPrintLine.sDesc2 += "€";
                                                break;
                                        }
                                    }

                                    oPrinter.PrintLine(oPosPrintLine);
                                }
                            }

                            // Only the second copy (j = 1) gets the phone and signature blanks.
                            // The two layouts translate different keys for the phone label.
                            if (j > 0)
                            {
                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    oPosPrintLine.sDesc = _Token.Dictionary.Translate("Tel", eLang) + ": " + "_ _ _ _ _ _ _ _";
                                }
                                else
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                    oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("מס. טלפון", eLang) : CStr.ReverseHeb(_mdb.Translate("מס. טלפון", eLang)));
                                    oPosPrintLine.sDesc2 = "_ _ _ _ _ _ _ _";
                                }
                                oPrinter.PrintLine(oPosPrintLine);

                                // A blank line separates the phone blank from the signature blank.
                                oPrinter.PrintLine_Simple("\n");
                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    oPosPrintLine.sDesc = _Token.Dictionary.Translate("Signature", eLang) + ": " + "_ _ _ _ _ _ _ _";
                                }
                                else
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                    oPosPrintLine.sDesc = (bReverseHeb ? _mdb.Translate("Signature", eLang) : CStr.ReverseHeb(_mdb.Translate("Signature", eLang)));
                                    oPosPrintLine.sDesc2 = "_ _ _ _ _ _ _ _";
                                }
                                oPrinter.PrintLine(oPosPrintLine);
                            }

                            // Copies are separated by printer kind. EPSON_ONLY prints two blank
                            // lines and, after the first copy, releases and claims the printer
                            // again, with no feed or cut. Other kinds feed five lines and cut,
                            // with CUT_FEED after the first copy and CUT_NO_FEED after the second.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                            {
                                try
                                {
                                    oPrinter.PrintLine_Simple("\n");
                                    oPrinter.PrintLine_Simple("\n");
                                    if (j == 0)
                                    {
                                        // Releasing and claiming again between copies gives the
                                        // second copy a fresh claim. Exceptions from either are
                                        // swallowed, and the second copy is still printed.
                                        oPrinter.Release();
                                        oPrinter.Claim(sPosPrinterName, iCharsPerLine, iISOffset);
                                    }
                                }
                                catch
                                {

                                }

                            }
                            else
                            {
                                // On non-EPSON printers the first copy is cut with CUT_FEED and
                                // the second with CUT_NO_FEED; failures of either step are
                                // ignored.
                                if (j == 0)
                                {
                                    try
                                    {
                                        oPrinter.FeedLines(5);
                                    }
                                    catch
                                    {

                                    }
                                    try
                                    {
                                        oPrinter.CutPaper(eCutPaper_t.CUT_FEED);
                                    }
                                    catch
                                    {

                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        oPrinter.FeedLines(5);
                                    }
                                    catch
                                    {

                                    }
                                    try
                                    {
                                        oPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                                    }
                                    catch
                                    {

                                    }

                                }
                            }
                        }
                    }
                    // The return runs inside the try, so finally still releases the printer after
                    // both copies.
                    return;
                }
                catch (Exception oex) { CLogger.LogErr("CInvoice.PosPrint", oex.Message); }
                finally
                {
                    // Release runs here on every path where a printer was built, including after a
                    // failed Claim or a logged exception.
                    if (oPrinter != null)
                        oPrinter.Release();
                }
            }
        }

        /// <summary>
        /// Prints the "PaidOut" cash slip. It prints a centered title, then the business name,
        /// optional address and business number from the invoice item's parameters, then an
        /// optional cash-register line, the clerk and the current time. Next comes one bold cash
        /// line per amount in CashRegHis.sData, then a dashed rule, feed and cut. The printer is
        /// built outside the try; errors after that are logged under "PosPrint.PaidOut" and the
        /// printer released.
        /// </summary>
        public static void PosPrint_PaidOut000(CInfoToken _Token, CMdb _mdb, CCashRegHistory_sValue1Int1String CashRegHis)
        {
            BCMyPosPrinter _BCMyPosPrinter;
            eLang_t eLang = _Token.eLang;
            int iCharsPerLine = 0;
            string sPosPrinterName = _Token.PrintSettings.sPosPrinterName;

            // OPOS uses the character-set value and all other kinds the EPOS page width, as in the
            // voucher methods.
            iCharsPerLine = (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly);

            bool bPosDemo = false;
            Boolean bReverseHeb = true;

            // A null printer name throws here, before any printer exists and outside the try, so
            // the exception reaches the caller.
            bPosDemo = (sPosPrinterName.ToLower() == "demo");

            bool bNoPrint = (_mdb.GetParam("bNoPrint") == true.ToString());

            if (bPosDemo)
            {
                // Unlike the voucher methods, a demo printer with the SERVICE_NONE setting also
                // gets CEPosPrinter, and SERVICE_NONE also uses the EPSON layout below.
                if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE)) // we need this for the test process , only option is EPOS
                {
                    _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                }
                else
                {
                    _BCMyPosPrinter = new CMyPosPrinterSimulator((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token, _mdb);
                }
            }
            else
            {
                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                {
                    _BCMyPosPrinter = new CMyPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right));
                    bReverseHeb = false;
                }
                else
                {
                    _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                }
            }
            int iISOffset = 0;

            try
            {
                if (_BCMyPosPrinter.Claim(sPosPrinterName, iCharsPerLine, iISOffset))
                {
                    String sTmp;
                    int iRecLineChars = 32;
                    // Line width is asked from the claimed printer, with 32 as the fallback. The
                    // working line and the dashed rule both use it, so the rule spans the full
                    // width, e.g. 42 hyphens on a 42-column printer.
                    try
                    {
                        iRecLineChars = _BCMyPosPrinter.iRecLineChars();
                    }
                    catch { }

                    // The second object is the dashed rule printed once after the amounts.
                    CPosPrintLine oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    CPosPrintLine oPosPrintLine2 = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine2.sText = new String('-', iRecLineChars);

                    oPosPrintLine.eAlign = (_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);

                    // A leading blank line comes before the title.
                    _BCMyPosPrinter.PrintLine_Simple("\n");

                    oPosPrintLine.eAlign = eAlign_t._e_center;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    // The title is set through sText in double size, centered, and is not passed
                    // through ReverseHeb.
                    oPosPrintLine.sText = _mdb.Translate("PaidOut", _Token.eLang);
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;

                    //*****************************************************
                    //Index
                    //*****************************************************
                    short iHPIndex = 0;
                    // iHPIndex chooses which numbered set of business parameters is read. A value
                    // of 0 or a failed parse reads InvoiceBusinessName, InvoiceSelfAddress and
                    // sHPNumber, while 2 reads InvoiceBusinessName2, InvoiceSelfAddress2 and
                    // sHPNumber2. All are read for _Token.iInvoiceItemId.
                    try
                    {
                        iHPIndex = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex"));
                    }
                    catch { }

                    //*****************************************************
                    //Business Name
                    //*****************************************************
                    String sBusinessName;
                    // A missing business-name parameter is not guarded here; the name is reversed
                    // on OPOS before printing.
                    sBusinessName = _mdb.GetParam(_Token.iInvoiceItemId, "InvoiceBusinessName" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));

                    //*****************************************************
                    //Address
                    //*****************************************************
                    String sCompAddress;
                    sCompAddress = _mdb.GetParam(_Token.iInvoiceItemId, "InvoiceSelfAddress" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));

                    //*****************************************************
                    //HP Number
                    //*****************************************************
                    String sHPNumber = "";
                    try
                    {
                        sHPNumber = _mdb.GetParam(_Token.iInvoiceItemId, "sHPNumber" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));
                    }
                    catch { }

                    sTmp = (bReverseHeb ? sBusinessName : CStr.ReverseHeb(sBusinessName));
                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.bBold = true;
                    oPosPrintLine.eAlign = eAlign_t._e_center;
                    oPosPrintLine.sText = (bReverseHeb ? sBusinessName : CStr.ReverseHeb(sBusinessName));
                    // The business name prints through PrintLine_BoldDoubleSize with the possibly
                    // reversed text.
                    _BCMyPosPrinter.PrintLine_BoldDoubleSize(sTmp);
                    sTmp = (bReverseHeb ? sCompAddress : CStr.ReverseHeb(sCompAddress));
                    // we don't want to quit on missing address.
                    if (sTmp.Length > 0)
                    {
                        oPosPrintLine = new CPosPrintLine(iRecLineChars);
                        oPosPrintLine.eAlign = eAlign_t._e_center;
                        oPosPrintLine.sText = sTmp;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    }

                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.eAlign = (_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);
                    // The business number takes one of three forms. EPSON and SERVICE_NONE give
                    // "label: number" with the label unchanged. Demo printers give "number :label"
                    // for English and "label: number" otherwise, both without ReverseHeb. Physical
                    // printers reverse the label in both orders.
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.sText = _mdb.Translate("business No.", _Token.eLang) + ": " + sHPNumber;
                    }
                    else if (bPosDemo)
                    {
                        if (_Token.eLang == eLang_t._e_ENG)
                        {
                            oPosPrintLine.sText = sHPNumber + " :" + _mdb.Translate("business No.", _Token.eLang);
                        }
                        else
                        {
                            oPosPrintLine.sText = _mdb.Translate("business No.", _Token.eLang) + ": " + sHPNumber;
                        }
                    }
                    else
                    {
                        if (_Token.eLang == eLang_t._e_ENG)
                        {
                            oPosPrintLine.sText = sHPNumber + " :" + CStr.ReverseHeb(_mdb.Translate("business No.", _Token.eLang));
                        }
                        else
                        {
                            oPosPrintLine.sText = CStr.ReverseHeb(_mdb.Translate("business No.", _Token.eLang)) + ": " + sHPNumber; ;
                        }
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.eAlign = (_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);
                    // The register line prints only when the iCashRegistrNo parameter parses to a
                    // positive number; a missing or bad value leaves 0 and skips it.
                    int iCashRegistrNo = 0;

                    try
                    {
                        iCashRegistrNo = Convert.ToInt32(_mdb.GetParam("iCashRegistrNo"));
                    }
                    catch { }

                    if (iCashRegistrNo > 0)
                    {
                        // The register name comes from CMisc.sCashRegistrName. The number is
                        // narrowed to Int16, so a value above 32767 throws and ends the slip
                        // through the logged catch.
                        String sCashRegistrName = EZResMgr.CMisc.sCashRegistrName(_Token.Item, _mdb, Convert.ToInt16(iCashRegistrNo));

                        sTmp = _mdb.Translate("cashregister", _Token.eLang) + " " + _mdb.Translate("No.", _Token.eLang);
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + iCashRegistrNo.ToString() + " " + sCashRegistrName;
                        }
                        else
                        {
                            // Label and value pairs on this slip use _e_NameDescription2, where
                            // the vouchers use _e_NameDescription.
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                            oPosPrintLine.sDesc = sTmp;
                            oPosPrintLine.sDesc2 = iCashRegistrNo.ToString() + " " + sCashRegistrName;
                        }
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    }

                    Int32 iClerkId = 0;
                    String sClerkName = "";

                    // A clerk id of 0 or less prints the "admin" translation instead of a name.
                    // Otherwise the name is looked up for the item found from _Token.iItemId, with
                    // the id narrowed to Int16, so an id above 32767 throws and ends the slip
                    // through the logged catch.
                    try
                    {
                        iClerkId = _Token.iCurrUserId;
                    }
                    catch { }
                    if (iClerkId > 0)
                    {
                        sClerkName = _mdb.sClerkName2(_Token.GetItem(_Token.iItemId), Convert.ToInt16(iClerkId));
                    }
                    else
                    {
                        sClerkName = _mdb.Translate("admin", _Token.eLang);
                    }

                    sTmp = _mdb.Translate("Clerk", _Token.eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + sClerkName;
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                        oPosPrintLine.sDesc = sTmp;
                        sTmp = sClerkName;
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc2 = sTmp;
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    // The date is the local clock at print time, in the current culture's short
                    // formats.
                    sTmp = _mdb.Translate("date", _Token.eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.sDesc2 = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    // sData lists amounts separated by "~", each either a bare amount taken as
                    // currency 0 or "currency^amount". For example "150.5~1^20" prints 150.50 for
                    // currency 0 and 20.00 for currency 1. An empty entry, such as one left by a
                    // trailing "~", makes Convert.ToDecimal throw, and the logged catch ends the
                    // slip without feed or cut.
                    String[] sLines = CashRegHis.sData.Split(Convert.ToChar("~"));

                    for (int iLine = 0; iLine < sLines.Length; iLine++)
                    {
                        Int16 iCurrency = 0;
                        Decimal cAmont = 0;
                        // Parts after the second "^" are ignored, since only indexes 0 and 1 are
                        // read.
                        String[] sPart = sLines[iLine].Split(Convert.ToChar("^"));
                        if (sPart.Length == 1)
                        {
                            iCurrency = 0;
                            cAmont = Convert.ToDecimal(sPart[0]);
                        }
                        else
                        {
                            iCurrency = Convert.ToInt16(sPart[0]);
                            cAmont = Convert.ToDecimal(sPart[1]);
                        }

                        // The currency symbol comes from the token, except for currency 0, whose
                        // symbol is replaced by one of two fixed texts chosen by language.
                        String sCurrencyDesc = _Token.GetCurrencyShortDesc(iCurrency);
                        String sCurrencySymbol = _Token.GetCurrencySymbol(iCurrency);
                        if (iCurrency == 0)
                            sCurrencySymbol = (_Token.eLang == eLang_t._e_ENG ? "שח" : "ILS");
                        // Every cash line is bold. The same object is reused, so all lines keep
                        // the alignment it was created with.
                        oPosPrintLine.bBold = true;

                        sTmp = _mdb.Translate("Cash", _Token.eLang) + " " + sCurrencySymbol;
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + cAmont.ToString("N2");
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                            oPosPrintLine.sDesc = sTmp;
                            oPosPrintLine.sDesc2 = cAmont.ToString("N2");
                        }
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    }

                    // The dashed rule ends the list of amounts before feed and cut, whose
                    // exceptions are swallowed.
                    _BCMyPosPrinter.PrintLine(oPosPrintLine2);

                    try
                    {
                        _BCMyPosPrinter.FeedLines(5);
                    }
                    catch
                    {

                    }
                    try
                    {
                        _BCMyPosPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                    }
                    catch
                    {

                    }
                }

                return;
            }
            catch (Exception oex) { CLogger.LogErr("PosPrint.PaidOut", oex.Message); }
            finally
            {
                if (_BCMyPosPrinter != null)
                    _BCMyPosPrinter.Release();
            }
        }


        /// <summary>
        /// Prints a cash slip titled by the "BOD" translation for one CashRegHis record. It carries
        /// the business header, the register number, the clerk, the record's creation time and one
        /// bold cash line for cCashAmount in the token's country currency, then a rule, feed and
        /// cut. Errors after the printer is built are logged under "PosPrint.PaidOut" and the
        /// printer released.
        /// </summary>
        public static void PosPrint_BOD000(CInfoToken _Token, CMdb _mdb, CCashRegHistory_sValue1Int1Decimal CashRegHis)
        {
            BCMyPosPrinter _BCMyPosPrinter;
            eLang_t eLang = _Token.eLang;
            int iCharsPerLine = 0;
            string sPosPrinterName = _Token.PrintSettings.sPosPrinterName;

            // OPOS uses the character-set value and all other kinds the page width; a null printer
            // name throws at ToLower below, outside the try.
            iCharsPerLine = (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY ? _Token.PrintSettings.iCharSet_OposOnly : _Token.PrintSettings.iPageWidth_EposOnly);

            bool bPosDemo = false;
            Boolean bReverseHeb = true;

            bPosDemo = (sPosPrinterName.ToLower() == "demo");

            bool bNoPrint = (_mdb.GetParam("bNoPrint") == true.ToString());

            if (bPosDemo)
            {
                // As on the "PaidOut" slip, a demo SERVICE_NONE setting gets CEPosPrinter and uses
                // the EPSON layout.
                if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE)) // we need this for the test process , only option is EPOS
                {
                    _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                }
                else
                {
                    _BCMyPosPrinter = new CMyPosPrinterSimulator((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token, _mdb);
                }
            }
            else
            {
                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                {
                    _BCMyPosPrinter = new CMyPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right));
                    bReverseHeb = false;
                }
                else
                {
                    _BCMyPosPrinter = new CEPosPrinter((eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token.PrintSettings.iCharsPerLine, bNoPrint);
                }
            }
            int iISOffset = 0;

            try
            {
                if (_BCMyPosPrinter.Claim(sPosPrinterName, iCharsPerLine, iISOffset))
                {
                    String sTmp;
                    // Width comes from the printer, falling back to 32; the dashed rule is built
                    // to the same width.
                    int iRecLineChars = 32;
                    try
                    {
                        iRecLineChars = _BCMyPosPrinter.iRecLineChars();
                    }
                    catch { }
                    CPosPrintLine oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    CPosPrintLine oPosPrintLine2 = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine2.sText = new String('-', iRecLineChars);

                    oPosPrintLine.eAlign = (_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);

                    _BCMyPosPrinter.PrintLine_Simple("\n");

                    oPosPrintLine.eAlign = eAlign_t._e_center;
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_DoubleSize;
                    // Unlike the "PaidOut" title, this title is reversed on OPOS and printed
                    // through PrintLine_BoldDoubleSize, not through the prepared line object.
                    sTmp = _mdb.Translate("BOD", _Token.eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    oPosPrintLine.sText = sTmp;
                    _BCMyPosPrinter.PrintLine_BoldDoubleSize(sTmp);
                    oPosPrintLine.eFontSize = ePosPrinterFontSize_t._e_Normal;

                    //*****************************************************
                    //Index
                    //*****************************************************
                    short iHPIndex = 0;
                    try
                    {
                        iHPIndex = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex"));
                    }
                    catch { }

                    //*****************************************************
                    //Business Name
                    //*****************************************************
                    String sBusinessName;
                    sBusinessName = _mdb.GetParam(_Token.iInvoiceItemId, "InvoiceBusinessName" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));

                    //*****************************************************
                    //Address
                    //*****************************************************
                    String sCompAddress;
                    sCompAddress = _mdb.GetParam(_Token.iInvoiceItemId, "InvoiceSelfAddress" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));

                    //*****************************************************
                    //HP Number
                    //*****************************************************
                    String sHPNumber = "";
                    try
                    {
                        sHPNumber = _mdb.GetParam(_Token.iInvoiceItemId, "sHPNumber" + (iHPIndex > 0 ? iHPIndex.ToString() : ""));
                    }
                    catch { }

                    // Unlike the "PaidOut" slip, the business name prints as a bold, centered,
                    // normal-size line.
                    sTmp = sBusinessName;
                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.bBold = true;
                    oPosPrintLine.eAlign = eAlign_t._e_center;
                    oPosPrintLine.sText = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    sTmp = sCompAddress;
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    // we don't want to quit on missing address.
                    if (sTmp.Length > 0)
                    {
                        oPosPrintLine = new CPosPrintLine(iRecLineChars);
                        oPosPrintLine.eAlign = eAlign_t._e_center;
                        oPosPrintLine.sText = sTmp;
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    }

                    oPosPrintLine = new CPosPrintLine(iRecLineChars);
                    oPosPrintLine.eAlign = (_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);
                    // EPSON and SERVICE_NONE give "label: number". For English, other printers
                    // print "number :label", reversing the label unless in demo mode. For other
                    // languages the label is always reversed and printed as "label: number", demo
                    // included.
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.sText = _mdb.Translate("business No.", _Token.eLang) + ": " + sHPNumber;
                    }
                    else if (_Token.eLang == eLang_t._e_ENG)
                    {
                        if (bPosDemo == false)
                        {
                            oPosPrintLine.sText = sHPNumber + " :" + CStr.ReverseHeb(_mdb.Translate("business No.", _Token.eLang));
                        }
                        else
                        {
                            oPosPrintLine.sText = sHPNumber + " :" + _mdb.Translate("business No.", _Token.eLang);
                        }
                    }
                    else
                    {
                        oPosPrintLine.sText = CStr.ReverseHeb(_mdb.Translate("business No.", _Token.eLang)) + ": " + sHPNumber; ;
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    oPosPrintLine = new CPosPrintLine(iRecLineChars);

                    int iCashRegistrNo = 0;

                    // The register number comes from the record first. Only a zero there falls
                    // back to the iCashRegistrNo parameter, and the line is skipped unless the
                    // result is positive.
                    iCashRegistrNo = CashRegHis._iCasgRegNo;
                    if (iCashRegistrNo == 0)
                    {
                        try
                        {
                            // A missing or non-numeric parameter leaves the number at 0, which
                            // skips the register line.
                            iCashRegistrNo = Convert.ToInt32(_mdb.GetParam("iCashRegistrNo"));
                        }
                        catch { }
                    }

                    if (iCashRegistrNo > 0)
                    {
                        String sCashRegistrName = EZResMgr.CMisc.sCashRegistrName(_Token.Item, _mdb, Convert.ToInt16(iCashRegistrNo));

                        // Here the register name joins the label and only the number is the value,
                        // the reverse of the "PaidOut" slip, which puts the name after the number.
                        sTmp = _mdb.Translate("cashregister", _Token.eLang) + " " + _mdb.Translate("No.", _Token.eLang) + " " + sCashRegistrName;
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                            oPosPrintLine.sDesc = sTmp + ": " + iCashRegistrNo.ToString();
                        }
                        else
                        {
                            oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                            oPosPrintLine.sDesc = sTmp;
                            oPosPrintLine.sDesc2 = iCashRegistrNo.ToString();
                        }
                        _BCMyPosPrinter.PrintLine(oPosPrintLine);
                    }

                    Int32 iClerkId = 0;
                    String sClerkName = "";

                    try
                    {
                        iClerkId = _Token.iCurrUserId;
                    }
                    catch { }
                    if (iClerkId > 0)
                    {
                        // The clerk lookup uses _Token.Item here, where the "PaidOut" slip finds
                        // the item through _Token.GetItem; a non-positive id prints the "admin"
                        // translation.
                        sClerkName = _mdb.sClerkName2(_Token.Item, Convert.ToInt16(iClerkId));
                    }
                    else
                    {
                        sClerkName = _mdb.Translate("admin", _Token.eLang);
                    }

                    sTmp = _mdb.Translate("Clerk", _Token.eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        oPosPrintLine.sDesc = sTmp + ": " + sClerkName;
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                        oPosPrintLine.sDesc = sTmp;
                        sTmp = sClerkName;
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc2 = sTmp;
                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    sTmp = _mdb.Translate("date", _Token.eLang);
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        // The date is the record's _dtCreated, not the print time. In the
                        // NameDescription2 layout the formatted date is also reversed on OPOS.
                        oPosPrintLine.sDesc = sTmp + ": " + CashRegHis._dtCreated.ToShortDateString() + " " + CashRegHis._dtCreated.ToShortTimeString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                        oPosPrintLine.sDesc = sTmp;
                        sTmp = CashRegHis._dtCreated.ToShortDateString() + " " + CashRegHis._dtCreated.ToShortTimeString();
                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                        oPosPrintLine.sDesc2 = sTmp;
                    }

                    _BCMyPosPrinter.PrintLine(oPosPrintLine);

                    Int16 iCurrency = 0;
                    Decimal cAmont = 0;
                    // The amount's currency is _Token.iCountryCurrency; currency 0 gets the same
                    // fixed language-dependent text as on the "PaidOut" slip.
                    iCurrency = _Token.iCountryCurrency;
                    cAmont = CashRegHis.cCashAmount;
                    String sCurrencyDesc = _Token.GetCurrencyShortDesc(iCurrency);
                    String sCurrencySymbol = _Token.GetCurrencySymbol(iCurrency);
                    if (iCurrency == 0)
                        sCurrencySymbol = (_Token.eLang == eLang_t._e_ENG ? "שח" : "ILS");
                    oPosPrintLine.bBold = true;

                    sTmp = _mdb.Translate("Cash", _Token.eLang) + " " + sCurrencySymbol;
                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                    if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY) || (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_SERVICE_NONE))
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                        // The Window layout prints the decimal with its plain ToString, so 150.5
                        // stays 150.5, while the other layout uses N2 and prints 150.50.
                        oPosPrintLine.sDesc = sTmp + ": " + cAmont.ToString();
                    }
                    else
                    {
                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                        oPosPrintLine.sDesc = sTmp;
                        oPosPrintLine.sDesc2 = cAmont.ToString("N2");

                    }
                    _BCMyPosPrinter.PrintLine(oPosPrintLine);


                    // The dashed rule follows the single cash line, then feed and cut, whose
                    // failures are swallowed.
                    _BCMyPosPrinter.PrintLine(oPosPrintLine2);

                    try
                    {
                        _BCMyPosPrinter.FeedLines(5);
                    }
                    catch
                    {

                    }
                    try
                    {
                        _BCMyPosPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                    }
                    catch
                    {

                    }
                }

                return;
            }
            catch (Exception oex) { CLogger.LogErr("PosPrint.PaidOut", oex.Message); }
            finally
            {
                if (_BCMyPosPrinter != null)
                    _BCMyPosPrinter.Release();
            }
        }



        /// <summary>
        /// Prints a Z report described by an XML document. Header fields come from the root's
        /// children. Each tender then gets its title, per-currency headings, card-type or cheque
        /// detail rows and totals, and the report ends with a grand total. Loading the XML is
        /// outside the try, so malformed XML throws to the caller; errors during printing are
        /// logged under "PosPrint.RptZ".
        /// </summary>
        public static void PosPrint_RptZ000(CInfoToken _Token, CMdb _mdb, String sXML)
        {
            XmlDocument oDoc = new XmlDocument();
            oDoc.LoadXml(sXML);

            XmlNode o1Node, o2Node, o3Node, o4Node, o5Node, o6Node;

            // Tender type, tender label, currency label and sum persist across elements. Each
            // Currency and Table reads the values set by the most recent iTenderId and sTenderId,
            // so those must come first inside a Tender.
            eTenderType_t eTenderType = eTenderType_t._e_CashIls;

            String sTenderId = "";
            String sCurrency = "";
            Decimal cSum = 0.00M;

            String sCompName = "";
            String sCompAddress = "";
            String sRptName = "";
            String sRptName2 = "";
            Int32 iCashRegNo = 0;
            String sCashRegistrName = "";
            String sdtCreated = "";

            String sHPNumber = "";

            // The header is printed lazily, once, at the first Tender or cSumTotal element, so
            // header fields must come before those elements in document order.
            Boolean bHeader = true;

            // Processing starts at the document's first node, which must be the report root. If an
            // XML declaration or comment comes first, that node has no children and nothing is
            // claimed or printed.
            o1Node = oDoc.FirstChild;
            if (o1Node.HasChildNodes)
            {
                string sPosPrinterName = "";
                int iCharSetId = 0;
                int iOffsetFromPaperLeft = 0;
                String sTmp = "";

                Boolean bReverseHeb = true;
                // OPOS printers are claimed with the character-set value and have their texts
                // reversed; every other setting is claimed with the EPOS page width and keeps
                // texts unchanged.
                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                {
                    sPosPrinterName = _Token.PrintSettings.sPosPrinterName;
                    iCharSetId = _Token.PrintSettings.iCharSet_OposOnly;
                    bReverseHeb = false;
                }
                else
                {
                    // it activates EPOS implicitly 
                    sPosPrinterName = _Token.PrintSettings.sPosPrinterName;
                    iCharSetId = _Token.PrintSettings.iPageWidth_EposOnly;
                }


                BCMyPosPrinter oPrinter;

                // Here the simulator applies only to OPOS_ONLY. It is chosen for a "demo" name, an
                // empty name, or an existing C:\NoPrint.txt file. With OPOS_ONLY, a null name
                // throws at ToLower before the try.
                if ((_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY) && ((sPosPrinterName.ToLower() == "demo") || (sPosPrinterName == "") || File.Exists(@"C:\NoPrint.txt")))
                {
                    oPrinter = new CMyPosPrinterSimulator((_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right), _Token, _mdb);
                }
                else if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_OPOS_ONLY)
                    oPrinter = new CMyPosPrinter((_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right));
                else
                {
                    // it activates EPOS implicitly 
                    bool bNoPrint = (_mdb.GetParam("bNoPrint") == true.ToString());
                    oPrinter = new CEPosPrinter(_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right, _Token.PrintSettings.iCharsPerLine, bNoPrint);
                }

                try
                {
                    // Claim gets the character set or page width chosen above and a left offset of
                    // 0.
                    if (oPrinter.Claim(sPosPrinterName, iCharSetId, iOffsetFromPaperLeft))
                    {
                        // Width comes from the printer, falling back to 32; the rule object below
                        // uses the same width.
                        int iRecLineChars = 32;
                        try {
                            iRecLineChars = oPrinter.iRecLineChars();
                        }
                        catch { }

                        // One working line object serves the whole report, so bold, line type and
                        // alignment carry from one print to the next unless changed.
                        CPosPrintLine oPosPrintLine = new CPosPrintLine(iRecLineChars);
                        CPosPrintLine oPosPrintLine2 = new CPosPrintLine(iRecLineChars);

                        oPosPrintLine2.sText = new String('-', iRecLineChars);
                        oPosPrintLine.eAlign = (_Token.eLang == eLang_t._e_ENG ? eAlign_t._e_left : eAlign_t._e_right);

                        // Root children are handled in document order, and element names not
                        // listed are ignored.
                        for (o2Node = o1Node.FirstChild; o2Node != null; o2Node = o2Node.NextSibling)
                        {
                            if (o2Node.Name == "InvoiceBusinessName")
                            {
                                sCompName = o2Node.InnerText;
                            }
                            else if (o2Node.Name == "InvoiceSelfAddress")
                            {
                                sCompAddress = o2Node.InnerText;
                            }
                            else if (o2Node.Name == "sRptName")
                            {
                                sRptName = o2Node.InnerText;
                            }
                            else if (o2Node.Name == "sRptName2")
                            {
                                sRptName2 = o2Node.InnerText;
                            }
                            else if (o2Node.Name == "iCashRegNo")
                            {
                                // iCashRegNo must parse as Int32; a bad value throws, is logged,
                                // and ends the report without feed or cut.
                                iCashRegNo = Convert.ToInt32(o2Node.InnerText);
                            }
                            else if (o2Node.Name == "sCashRegistrName")
                            {
                                sCashRegistrName = o2Node.InnerText;
                            }

                            else if (o2Node.Name == "dtCreated")
                            {
                                sdtCreated = o2Node.InnerText;
                            }
                            else if (o2Node.Name == "HPNumber")
                            {
                                sHPNumber = o2Node.InnerText;
                            }

                            else if (o2Node.Name == "Tender")
                            {
                                // The first Tender prints the header: report name, company name,
                                // address, business number, optional second report name, register
                                // number with name, and creation text. bHeader then stays false,
                                // so later Tender and cSumTotal elements skip it.
                                if (bHeader)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    sTmp = sRptName;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.bBold = true;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    sTmp = sCompName;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.bBold = true;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    sTmp = sCompAddress;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.bBold = false;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    sTmp = _mdb.Translate("business No.", _Token.eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = sTmp + ": " + sHPNumber;
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.sDesc2 = sHPNumber;
                                    }
                                    oPrinter.PrintLine(oPosPrintLine);

                                    if (sRptName2.Length > 0)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        sTmp = sRptName2;
                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.bBold = true;
                                        oPrinter.PrintLine(oPosPrintLine);
                                    }

                                    oPosPrintLine.bBold = false;
                                    sTmp = _mdb.Translate("CashRegister", _Token.eLang) + " " + _mdb.Translate("No.", _Token.eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = sTmp + ": " + iCashRegNo.ToString() + " " + sCashRegistrName;
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.sDesc2 = iCashRegNo.ToString() + " " + sCashRegistrName;
                                    }
                                    oPrinter.PrintLine(oPosPrintLine);

                                    sTmp = _mdb.Translate("dtCreated", _Token.eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        oPosPrintLine.sDesc = sTmp + ": " + sdtCreated;
                                    }
                                    else
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.sDesc2 = sdtCreated;
                                    }
                                    oPrinter.PrintLine(oPosPrintLine);

                                    bHeader = false;
                                }


                                for (o3Node = o2Node.FirstChild; o3Node != null; o3Node = o3Node.NextSibling)
                                {
                                    // The cast has no range check. Any integer becomes an
                                    // eTenderType_t value, and only _e_Check and _e_CreditCard
                                    // change the detail formatting below.
                                    if (o3Node.Name == "iTenderId")
                                        eTenderType = (eTenderType_t)Convert.ToInt32(o3Node.InnerText);
                                    else if (o3Node.Name == "sTenderId")
                                    {
                                        // Each tender title block is a blank line, a rule, the
                                        // bold title and a rule.
                                        sTenderId = o3Node.InnerText;

                                        oPrinter.PrintLine_Simple("\n");
                                        oPrinter.PrintLine(oPosPrintLine2);
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        sTmp = sTenderId;
                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.bBold = true;
                                        oPrinter.PrintLine(oPosPrintLine);
                                        oPrinter.PrintLine(oPosPrintLine2);
                                    }
                                    else if (o3Node.Name == "Currency")
                                    {
                                        // sCurrency is cleared for each Currency element, so a
                                        // block without sCurrency labels its total with an empty
                                        // currency.
                                        int iCurrency = 0;
                                        sCurrency = "";
                                        for (o4Node = o3Node.FirstChild; o4Node != null; o4Node = o4Node.NextSibling)
                                        {
                                            if (o4Node.Name == "iCurrency")
                                            {
                                                iCurrency = Convert.ToInt32(o4Node.InnerText);
                                            }
                                            else if (o4Node.Name == "sCurrency")
                                            {
                                                // The currency heading shows the tender label and
                                                // currency name between rules: one Window line
                                                // "tender: currency" for EPSON, otherwise a
                                                // NameDescription2 pair.
                                                sCurrency = o4Node.InnerText;
                                                oPrinter.PrintLine(oPosPrintLine2);
                                                oPosPrintLine.eLineType = eLineType_t._e_Window;
                                                sTmp = sTenderId;
                                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                                {
                                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                                    oPosPrintLine.sDesc = sTmp + ": " + sCurrency;
                                                }
                                                else
                                                {
                                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                                    oPosPrintLine.sDesc = sTmp;
                                                    sTmp = sCurrency;
                                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                    oPosPrintLine.sDesc2 = sTmp;
                                                }
                                                oPosPrintLine.bBold = true;
                                                oPrinter.PrintLine(oPosPrintLine);
                                                oPrinter.PrintLine(oPosPrintLine2);
                                            }
                                            else if (o4Node.Name == "CCType")
                                            {
                                                // sCCType keeps the card-type name across this
                                                // CCType element so its total can name it. The
                                                // per-row fields below are declared again for each
                                                // child node, so a Table never sees values from an
                                                // earlier Table.
                                                string sCCType = "";
                                                for (o5Node = o4Node.FirstChild; o5Node != null; o5Node = o5Node.NextSibling)
                                                {
                                                    DateTime dtCreated = DateTime.Now;
                                                    Decimal cAmount = 0;
                                                    string sCheckNo = "";
                                                    string sBk = "";
                                                    string sBranch = "";
                                                    string sAcc = "";
                                                    string sCCNo = "";

                                                    if (o5Node.Name == "iCCardId")
                                                    {
                                                        Convert.ToInt32(o5Node.InnerText);
                                                    }
                                                    else if (o5Node.Name == "sCCardId")
                                                    {
                                                        sCCType = o5Node.InnerText;
                                                        // Card-type names print only for credit-card
                                                        // tenders; for other tenders the name is only
                                                        // stored.
                                                        if (eTenderType == eTenderType_t._e_CreditCard)
                                                        {
                                                            oPosPrintLine.eLineType = eLineType_t._e_Window;
                                                            sTmp = sCCType;
                                                            sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                            oPosPrintLine.sDesc = sTmp;
                                                            oPosPrintLine.bBold = true;
                                                            oPrinter.PrintLine(oPosPrintLine);
                                                        }
                                                    }
                                                    else if (o5Node.Name == "Table")
                                                    {
                                                        for (o6Node = o5Node.FirstChild; o6Node != null; o6Node = o6Node.NextSibling)
                                                        {
                                                            // Detail fields are read from the Table's children,
                                                            // and the printed amount comes from cAmount2.
                                                            if (o6Node.Name == "dtCreated")
                                                                dtCreated = Convert.ToDateTime(o6Node.InnerText);
                                                            else if (o6Node.Name == "cAmount")
                                                                Convert.ToDecimal(o6Node.InnerText);
                                                            else if (o6Node.Name == "cAmount2")
                                                                cAmount = Convert.ToDecimal(o6Node.InnerText);
                                                            else if (o6Node.Name == "CheckNo")
                                                                sCheckNo = o6Node.InnerText;
                                                            else if (o6Node.Name == "Bk")
                                                                sBk = o6Node.InnerText;
                                                            else if (o6Node.Name == "Branch")
                                                                sBranch = o6Node.InnerText;
                                                            else if (o6Node.Name == "Acc")
                                                                sAcc = o6Node.InnerText;
                                                            else if (o6Node.Name == "CCNo")
                                                                sCCNo = o6Node.InnerText;
                                                        }
                                                        // The detail row is a NamePrice line: the short
                                                        // date, then " - number-bank-branch-account" for
                                                        // cheques or " - card number" for credit cards, with
                                                        // cAmount2 as the price. For example CheckNo 123, Bk
                                                        // 12, Branch 600 and Acc 4567 give " -
                                                        // 123-12-600-4567". Missing children leave empty
                                                        // parts, and a missing dtCreated uses the time the
                                                        // row was read.
                                                        oPosPrintLine.eLineType = eLineType_t._e_NamePrice;
                                                        sTmp = dtCreated.ToShortDateString();
                                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                        oPosPrintLine.sDesc = sTmp;
                                                        if (eTenderType == eTenderType_t._e_Check)
                                                        {
                                                            oPosPrintLine.sDesc += " - " + sCheckNo + "-" + sBk + "-" + sBranch + "-" + sAcc;
                                                        }
                                                        else if (eTenderType == eTenderType_t._e_CreditCard)
                                                        {
                                                            oPosPrintLine.sDesc += " - " + sCCNo;
                                                        }
                                                        oPosPrintLine.cPrice = cAmount;
                                                        oPosPrintLine.bBold = false;
                                                        oPrinter.PrintLine(oPosPrintLine);
                                                    }
                                                    else if ((o5Node.Name == "cSum") && (eTenderType == eTenderType_t._e_CreditCard))
                                                    {
                                                        // The card-type total prints only for credit-card
                                                        // tenders, as a bold NamePrice line labelled Total
                                                        // plus the card-type name; for other tenders this
                                                        // cSum is ignored.
                                                        oPosPrintLine.eLineType = eLineType_t._e_NamePrice;
                                                        cSum = Convert.ToDecimal(o5Node.InnerText);
                                                        sTmp = _mdb.Translate("Total", _Token.eLang) + " " + sCCType;
                                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                        oPosPrintLine.sDesc = sTmp;
                                                        oPosPrintLine.cPrice = cSum;
                                                        oPosPrintLine.bBold = true;
                                                        oPrinter.PrintLine(oPosPrintLine);
                                                    }
                                                }
                                            }
                                            else if (o4Node.Name == "cSum")
                                            {
                                                // The currency total is a rule, then a bold
                                                // NamePrice line labelled Total plus tender label
                                                // and currency name.
                                                oPrinter.PrintLine(oPosPrintLine2);
                                                oPosPrintLine.eLineType = eLineType_t._e_NamePrice;
                                                cSum = Convert.ToDecimal(o4Node.InnerText);
                                                sTmp = _mdb.Translate("Total", _Token.eLang) + " " + sTenderId + " " + sCurrency;
                                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                oPosPrintLine.sDesc = sTmp;
                                                oPosPrintLine.cPrice = cSum;
                                                oPosPrintLine.bBold = true;
                                                oPrinter.PrintLine(oPosPrintLine);
                                            }
                                            else if (o4Node.Name == "iCountTotal")
                                            {
                                                // The line count is parsed as a decimal and cast to
                                                // Int32, which truncates toward zero, so "12" prints
                                                // 12 and "12.9" prints 12. It also overwrites the
                                                // shared cSum.
                                                cSum = Convert.ToDecimal(o4Node.InnerText);
                                                sTmp = _mdb.Translate("Total", _Token.eLang) + " " + _mdb.Translate("Lines", _Token.eLang);
                                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                                if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t._e_EPSON_ONLY)
                                                {
                                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                                    oPosPrintLine.sDesc = sTmp + ": " + ((Int32)cSum).ToString();
                                                }
                                                else
                                                {
                                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription;
                                                    oPosPrintLine.sDesc = sTmp;
                                                    oPosPrintLine.sDesc2 = ((Int32)cSum).ToString();
                                                }

                                                oPosPrintLine.bBold = true;
                                                oPrinter.PrintLine(oPosPrintLine);
                                                oPrinter.PrintLine(oPosPrintLine2);
                                            }
                                        }
                                    }
                                    else if (o3Node.Name == "cSum")
                                    {
                                        // The tender total after all its currencies is a rule, a
                                        // bold Total line with the tender label, and a rule.
                                        oPrinter.PrintLine(oPosPrintLine2);
                                        oPosPrintLine.eLineType = eLineType_t._e_NamePrice;
                                        cSum = Convert.ToDecimal(o3Node.InnerText);
                                        sTmp = _mdb.Translate("Total", _Token.eLang) + " " + sTenderId;
                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.cPrice = cSum;
                                        oPosPrintLine.bBold = true;
                                        oPrinter.PrintLine(oPosPrintLine);
                                        oPrinter.PrintLine(oPosPrintLine2);
                                    }
                                }
                            }
                            else if (o2Node.Name == "cSumTotal")
                            {
                                // cSumTotal prints the header if no Tender came first. That header
                                // uses NameDescription2 pairs for the business number and register
                                // whatever the printer kind, with the register name inside the
                                // label. The grand total then prints framed by two rules above and
                                // two below.
                                if (bHeader)
                                {
                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    sTmp = sRptName;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.bBold = true;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    oPosPrintLine.eLineType = eLineType_t._e_Window;
                                    sTmp = sCompName;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.bBold = true;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    sTmp = sCompAddress;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.bBold = false;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                    sTmp = _mdb.Translate("business No.", _Token.eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.sDesc2 = sHPNumber;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    if (sRptName2.Length > 0)
                                    {
                                        oPosPrintLine.eLineType = eLineType_t._e_Window;
                                        sTmp = sRptName2;
                                        sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                        oPosPrintLine.sDesc = sTmp;
                                        oPosPrintLine.bBold = true;
                                        oPrinter.PrintLine(oPosPrintLine);
                                    }

                                    oPosPrintLine.bBold = false;
                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                    sTmp = _mdb.Translate("CashRegister", _Token.eLang) + " " + _mdb.Translate("No.", _Token.eLang) + " " + sCashRegistrName;
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.sDesc2 = iCashRegNo.ToString();
                                    oPrinter.PrintLine(oPosPrintLine);

                                    oPosPrintLine.eLineType = eLineType_t._e_NameDescription2;
                                    sTmp = _mdb.Translate("dtCreated", _Token.eLang);
                                    sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                    oPosPrintLine.sDesc = sTmp;
                                    oPosPrintLine.sDesc2 = sdtCreated;
                                    oPrinter.PrintLine(oPosPrintLine);

                                    bHeader = false;
                                }

                                // The two rules above and below set the grand total apart; the
                                // same rule object is printed each time.
                                oPrinter.PrintLine(oPosPrintLine2);
                                oPrinter.PrintLine(oPosPrintLine2);
                                oPosPrintLine.eLineType = eLineType_t._e_NamePrice;
                                cSum = Convert.ToDecimal(o2Node.InnerText);
                                sTmp = _mdb.Translate("Total", _Token.eLang);
                                sTmp = (bReverseHeb ? sTmp : CStr.ReverseHeb(sTmp));
                                oPosPrintLine.sDesc = sTmp;
                                oPosPrintLine.cPrice = cSum;
                                oPosPrintLine.bBold = true;
                                oPrinter.PrintLine(oPosPrintLine);
                                oPrinter.PrintLine(oPosPrintLine2);
                                oPrinter.PrintLine(oPosPrintLine2);
                            }
                        }

                        // Feed and cut follow the whole report; exceptions from either are
                        // swallowed.
                        try
                        {
                            oPrinter.FeedLines(5);
                        }
                        catch
                        {

                        }
                        try
                        {
                            oPrinter.CutPaper(eCutPaper_t.CUT_NO_FEED);
                        }
                        catch
                        {

                        }
                    }

                    return;
                }
                catch (Exception oex)
                {
                    CLogger.LogErr("PosPrint.RptZ", oex.Message);
                }
                finally
                {
                    if (oPrinter != null)
                        oPrinter.Release();
                }
            }
        }


        /// <summary>
        /// Copies reservation-terms settings stored as item parameters into CResTermsSettings
        /// records, one Upsert per non-empty setting. It covers each item of the token, or its
        /// single item, each branch, and language indexes 0 to 5. For each language it copies up to
        /// 18 term texts with their flags, three bottom lines, ten attachment paths, the web site
        /// (index 0 only) and a logo. Returns false if anything throws.
        /// </summary>
        public static bool Old_Way_To_New_Way_Fill_tblResTerms(CInfoToken _Token, CMdb _mdb, CWebService _Service)
        {
            bool bDirectPrint = false;

            // A missing service is built from the token, and the same instance goes to the
            // settings object and to every Upsert.
            if (_Service == null)
            {
                _Service = new CWebService(_Token);
            }

            String sSql = "";
            // The settings object is built once and reused for every record the loops produce.
            CResTermsSettings oSet = new CResTermsSettings(_Token, _mdb, _Service);
            BCResTermsSetting oR;

            String sParamName;
            String sParamValue;
            String sHeader = "";
            String sLines = "";
            Int32 iFlag;
            Boolean bOk = true;
            Int16 iItemId;
            String sPrefix = "";
            Int16 iSort = 0;
            // Sales segments are read once from tblStatus for the parent item and reused for every
            // item, branch, language and term. The query runs before the try, so a failure there
            // throws to the caller.
            sSql = @"select iStatusId as iSaleSegment, sDesc from tblStatus where sTblName = 'SalesSegment' and iItemId = @iItemId order by iStatusId";
            sSql = sSql.Replace("@iItemId", _Token.iParentItemId.ToString());
            DataSet oSegmentds = _mdb.ds(sSql);
            try
            {
                // bKeepConnOpen stays set for the many GetParam and Upsert calls and is cleared in
                // finally, even after an exception.
                _mdb.bKeepConnOpen = true;

                // With no item list the loop runs once for _Token.iItemId; otherwise it runs once
                // per list entry, each cast to CItem.
                for (int j = 0; j < (_Token.lstItems == null ? 1 : _Token.lstItems.Count); j++)
                {
                    if (_Token.lstItems == null)
                        iItemId = _Token.iItemId;
                    else
                    {
                        iItemId = ((CItem)_Token.lstItems[j]).iItemId;
                    }

                    Int32 iCntrBranches;
                    // Branches run from 0 through the highest iItemBranchId inclusive. Branch 0
                    // reads unprefixed parameter names and branch k adds "BR.k_", so k = 2 and
                    // term 5 read ResForm_sTermHeader_BR.2_5.
                    iCntrBranches = _mdb.ExecuteIntScalar("select max(iItemBranchId) from ItemBranches where iItemId = " + (iItemId));

                    for (int k = 0; k <= iCntrBranches; k++)
                    {
                        sPrefix = (k > 0 ? "BR." + k.ToString() + "_" : "");

                        // Header (final + text + Heb+Arab+Rus+Eng+Thr)
                        for (int i = 0; i < 6; i++)
                        {
                            // A term slot becomes a text record when its header or body parameter
                            // for this language is non-empty.
                            for (int t = 0; t < 18; t++)
                            {
                                sHeader = sLines = "";
                                sParamName = "ResForm_sTermHeader_" + sPrefix + t.ToString();
                                // Header and body are read per language through GetParamLong; a
                                // null from either counts as empty.
                                sHeader = _mdb.GetParamLong(iItemId, sParamName, (eLang_t)i);
                                sParamName = "ResForm_sTermLines_" + sPrefix + t.ToString();
                                sLines = _mdb.GetParamLong(iItemId, sParamName, (eLang_t)i);

                                if (sHeader == null)
                                    sHeader = "";
                                if (sLines == null)
                                    sLines = "";

                                if ((sHeader.Length > 0) || (sLines.Length > 0))
                                {
                                    // Each record is active, tied to the item, the branch number k
                                    // and the language index i, with line id 0.
                                    oR = new CResTermsSetting_ResTermText();
                                    ((CResTermsSetting_ResTermText)oR).sHeader = sHeader;
                                    ((CResTermsSetting_ResTermText)oR).sBody = sLines;
                                    oR.iItemId = iItemId;
                                    oR.iItemBranchId = Convert.ToInt16(k);
                                    oR.bActive = true;
                                    oR.iLang = Convert.ToInt16(i);
                                    oR.iLineId = 0;
                                    // iSort is shared by term and bottom-line records and goes up
                                    // by one per record, so records are numbered in creation order
                                    // across slots.
                                    oR.iSort = Convert.ToInt16(iSort++);
                                    iFlag = 0;

                                    // The order-line-type flag is a bit set: each enabled type
                                    // adds 2 to the power of its enum value, so a type whose value
                                    // is 3 adds 8.
                                    sParamName = "ResForm_bTermHeader_" + sPrefix + "Lng_" + i.ToString() + "_0_" + t.ToString();
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_Reservation));
                                    sParamName = "ResForm_bTermHeader_" + sPrefix + "Lng_" + i.ToString() + "_0_" + t.ToString();
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_GuestOrder));
                                    sParamName = "ResForm_bTermHeader_" + sPrefix + "Lng_" + i.ToString() + "_0_" + t.ToString();
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_Registration));

                                    oR.iFlag_eOrderLineType = iFlag;

                                    iFlag = 0;
                                    // Order-type flags use bits 1 to 6 from the
                                    // ResForm_bTermHeader2_ parameters, so iTmp 1 and 3 give 2 + 8
                                    // = 10.
                                    for (int iTmp = 1; iTmp < 7; iTmp++)
                                    {
                                        sParamName = "ResForm_bTermHeader2_" + sPrefix + "Lng_" + i.ToString() + "_" + iTmp.ToString() + "_" + t.ToString();
                                        if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                            iFlag += Convert.ToInt32(Math.Pow(2, (Int32)iTmp));
                                    }

                                    oR.iFlag_eOrderType2 = iFlag;

                                    iFlag = 0;
                                    // Sales-segment flags use each segment's iStatusId as the bit
                                    // number, so segments 2 and 5 give 4 + 32 = 36. An id of 31 or
                                    // more overflows Convert.ToInt32, which ends the migration
                                    // with false.
                                    for (int l = 0; l < oSegmentds.Tables[0].Rows.Count; l++)
                                    {
                                        Int16 iValue = Convert.ToInt16(oSegmentds.Tables[0].Rows[l]["iSaleSegment"]);
                                        sParamName = "ResForm_SaleSegment_" + sPrefix + i.ToString() + "_" + iValue.ToString() + "_" + t.ToString();
                                        if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                            iFlag += Convert.ToInt32(Math.Pow(2, (Int32)iValue));
                                    }
                                    oR.iSalesSegment = iFlag;
                                    iFlag = 0;
                                    // Custom field 0 is read as an integer and defaults to 0 when
                                    // missing or not numeric.
                                    sParamName = "ResForm_CustField0_" + sPrefix + i.ToString() + "_" + t.ToString();
                                    try
                                    {
                                        iFlag = Convert.ToInt32(_mdb.GetParam(iItemId, sParamName));
                                    }
                                    catch
                                    {
                                    }
                                    oR.iSelfCustField_0 = iFlag;
                                    // lstSIs takes the per-language ResForm_BySI_ text, or an
                                    // empty string when it is not set.
                                    sParamName = "ResForm_BySI_" + sPrefix + t.ToString();
                                    sParamValue = _mdb.GetParamLong(iItemId, sParamName, (eLang_t)i);
                                    oR.lstSIs = (sParamValue == null ? "" : sParamValue);
                                    // bOk holds the result of the latest Upsert, so the method
                                    // returns the last result written, not an aggregate.
                                    bOk = oSet.Upsert(_Token, _mdb, _Service, oR);
                                }
                            }

                            // Three bottom lines are read from ResForm_BottomLine,
                            // ResForm_BottomLine2 and ResForm_BottomLine3 for l = 0, 1, 2. The
                            // text names carry no branch prefix while the flag names do, so every
                            // branch reads the same texts with its own flags.
                            for (int l = 0; l < 3; l++)
                            {
                                iFlag = 0;
                                sParamName = "ResForm_BottomLine" + (l > 0 ? (l + 1).ToString() : "");
                                sParamValue = _mdb.GetParamLong(iItemId, sParamName, (eLang_t)i);
                                if ((sParamValue != null) && (sParamValue.Length > 0))
                                {
                                    oR = new CResTermsSetting_BottomText();
                                    oR.iItemId = iItemId;
                                    oR.iItemBranchId = Convert.ToInt16(k);
                                    oR.bActive = true;
                                    oR.iLang = Convert.ToInt16(i);
                                    oR.iLineId = 0;
                                    oR.iSort = Convert.ToInt16(iSort++);
                                    ((CResTermsSetting_BottomText)oR).sValue = sParamValue;
                                    // The flag parameters end in ";0", ";1" and ";2" and set the
                                    // reservation, guest-order and registration line-type bits in
                                    // that order.
                                    sParamName = "bResForm_bBottomLine_" + sPrefix + l.ToString() + ";0"; //eor
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_Reservation));
                                    sParamName = "bResForm_bBottomLine_" + sPrefix + l.ToString() + ";1"; //debit
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_GuestOrder));
                                    sParamName = "bResForm_bBottomLine_" + sPrefix + l.ToString() + ";2"; //reg
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_Registration));
                                    oR.iFlag_eOrderLineType = iFlag;

                                    bOk = oSet.Upsert(_Token, _mdb, _Service, oR);

                                }
                            }

                            for (int l = 0; l < 10; l++)
                            {
                                iFlag = 0;
                                // iSort is reset to 0 in every slot, so each attachment gets sort
                                // 0, and the counter leaves this loop at 1 only if slot 9 had a
                                // file. The next language's terms are numbered from there.
                                iSort = 0;
                                // Attachment paths are read from sAttachFile;0 to sAttachFile;9
                                // without branch prefix; their flags use bResForm_AttachFile_
                                // names with the prefix and the same ;0/;1/;2 endings.
                                sParamName = "sAttachFile;" + l.ToString();
                                sParamValue = _mdb.GetParamLong(iItemId, sParamName, (eLang_t)i);
                                if ((sParamValue != null) && (sParamValue.Length > 0))
                                {
                                    oR = new CResTermsSetting_AttachFile();
                                    oR.iItemId = iItemId;
                                    oR.iItemBranchId = Convert.ToInt16(k);
                                    oR.bActive = true;
                                    oR.iLang = Convert.ToInt16(i);
                                    oR.iLineId = 0;
                                    oR.iSort = Convert.ToInt16(iSort++);
                                    ((CResTermsSetting_AttachFile)oR).sPath = sParamValue;
                                    sParamName = "bResForm_AttachFile_" + sPrefix + l.ToString() + ";0"; //eor
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_Reservation));
                                    sParamName = "bResForm_AttachFile_" + sPrefix + l.ToString() + ";1"; //debit
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_GuestOrder));
                                    sParamName = "bResForm_AttachFile_" + sPrefix + l.ToString() + ";2"; //reg
                                    if (_mdb.GetParam(iItemId, sParamName) == true.ToString())
                                        iFlag += Convert.ToInt32(Math.Pow(2, (Int32)eOrderLineType_t._e_Registration));
                                    oR.iFlag_eOrderLineType = iFlag;

                                    bOk = oSet.Upsert(_Token, _mdb, _Service, oR);
                                }
                            }

                            if (i == 0) // only for english
                            {
                                // The web site is read without a language, through GetParam rather
                                // than GetParamLong, and stored once per branch under language
                                // index 0 with sort 0.
                                sParamName = "WebSite" + sPrefix;
                                sParamValue = _mdb.GetParam(iItemId, sParamName);
                                if ((sParamValue != null) && (sParamValue.Length > 0))
                                {
                                    oR = new CResTermsSetting_WebSiteAddress();
                                    oR.iItemId = iItemId;
                                    oR.iItemBranchId = Convert.ToInt16(k);
                                    oR.bActive = true;
                                    oR.iLang = Convert.ToInt16(i);
                                    oR.iLineId = 0;
                                    oR.iSort = Convert.ToInt16(0);
                                    ((CResTermsSetting_WebSiteAddress)oR).sValue = sParamValue;

                                    bOk = oSet.Upsert(_Token, _mdb, _Service, oR);
                                }
                            }

                            // The logo path is read per language and branch, and the record gets
                            // sort 0.
                            sParamName = "sLogoPath" + sPrefix;
                            sParamValue = _mdb.GetParamLong(iItemId, sParamName, (eLang_t)i);
                            if ((sParamValue != null) && (sParamValue.Length > 0))
                            {
                                oR = new CResTermsSetting_Logo();
                                oR.iItemId = iItemId;
                                oR.iItemBranchId = Convert.ToInt16(k);
                                oR.bActive = true;
                                oR.iLang = Convert.ToInt16(i);
                                oR.iLineId = 0;
                                oR.iSort = Convert.ToInt16(0);
                                ((CResTermsSetting_Logo)oR).LocalPath = sParamValue;
                                sParamName = "iLogoWidth" + sPrefix;
                                sParamValue = _mdb.GetParam(iItemId, sParamName);
                                if ((sParamValue == null) || (sParamValue == ""))
                                    sParamValue = "100";
                                // The width comes from iLogoWidth plus the prefix and defaults to
                                // 100 when empty or not numeric.
                                try
                                {
                                    ((CResTermsSetting_Logo)oR).Width = Convert.ToInt32(sParamValue);
                                }
                                catch
                                {
                                    ((CResTermsSetting_Logo)oR).Width = 100;
                                }

                                // Header style: bHotelHeader_HideItemName chooses HeaderUS,
                                // otherwise bLogoRightTextLeft chooses HeaderLeftIL, otherwise
                                // HeaderDWN.
                                sParamName = "bHotelHeader_HideItemName" + sPrefix;
                                Boolean bUsePicHeder = _mdb.GetParam(iItemId, sParamName) == true.ToString();

                                sParamName = "bLogoRightTextLeft" + sPrefix;
                                Boolean bLogoRightTextLeft = _mdb.GetParam(iItemId, sParamName) == true.ToString();

                                sParamName = "bLogoCenter" + sPrefix;
                                Boolean bLogoCenter = _mdb.GetParam(iItemId, sParamName) == true.ToString();

                                if (bDirectPrint)
                                {
                                    ((CResTermsSetting_Logo)oR).Style = eResTermsSettings_Style_t.HeaderUS;
                                }
                                else if (bUsePicHeder)
                                {
                                    ((CResTermsSetting_Logo)oR).Style = eResTermsSettings_Style_t.HeaderUS;
                                }
                                else if (bLogoRightTextLeft)
                                {
                                    ((CResTermsSetting_Logo)oR).Style = eResTermsSettings_Style_t.HeaderLeftIL;
                                }
                                else
                                {
                                    ((CResTermsSetting_Logo)oR).Style = eResTermsSettings_Style_t.HeaderDWN;
                                }

                                bOk = oSet.Upsert(_Token, _mdb, _Service, oR);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception stops the migration where it happened; records already upserted
                // remain, and the method returns false.
                bOk = false;
            }
            finally
            {
                _mdb.bKeepConnOpen = false;
            }
            return bOk;
        }
    }
}
