/*
 * Routes named UI events to their handlers. A caller passes an event name (sDesc) and one
 * parameter string (sParam). GeneralEvent_Event splits sParam on ';' and uses a large switch on
 * sDesc. Each case parses the fields it needs by position and then opens a report, shows a form or
 * dialog, prints to a POS printer or cash drawer, or writes to the local database or the web
 * service. Cases read and change state held on the shared CInfoToken (mode, permissions, license,
 * page refresh flags) and on CSettings. In tablet-local mode many cases call CDoRepl replication
 * after a write so the local copy catches up with the server. Any exception that escapes a case is
 * logged by the outer catch and never reaches the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using EZCommon;
using EZdb;
using EZMisc;
using EZInvoice;
using EZMiscForms;
using EZMiscForms.Forms;
using EZResMgr;
using EZResMgr.MyClasses;
using EZBrain;
using EZBrain.Cash;
using MidaLia.MyClasses;

namespace MidaLia
{
    /// <summary>
    /// Holds the single static dispatcher below. It keeps no state of its own: the form, settings,
    /// token and database handle it works on all come in as arguments on each call.
    /// </summary>
    public static class Form1Ext
    {
    //-------------------------------------------------
    //
    // procGeneralEvent_Event
    //
    //-------------------------------------------------
    public static void GeneralEvent_Event(Form1 _Form1, CSettings _Settings, CInfoToken _Token, CMdb _mdb, string sDesc, string sParam)
    { // procGeneralEvent_Event

        // The outer try covers every case. An exception that no inner catch handles is logged with
        // sDesc, its message and stack trace, and then swallowed. This includes unguarded Convert
        // calls and asParam index-out-of-range errors. The case stops at the failing step, and any
        // SQL update, web call or form shown before that step stays in place.
        try
        {
            // RevDB carries a CWebService only in eTablet_Local mode; in every other mode it wraps
            // the local database alone. The activity timing, delete and room-status cases hand it
            // to ClstActivities and CActivityLine, so their writes go through the service only on
            // a tablet.
            CDBInterface RevDB = new CDBInterface(_mdb, _Token.eAppMode == AppMode.eTablet_Local ? new CWebService(_Token) : null);

            DateTime dtStart;
            DateTime dtEnd;
            string sDesc0;
            int iInt1;

            // Split always returns at least one element, so asParam[0] exists even for an empty
            // sParam (it is then ""). Higher indexes may not exist; each case either guards them
            // with try/catch or lets the outer catch log the IndexOutOfRangeException.
            string[] asParam = sParam.Split(Convert.ToChar(";"));

            // All case sections of this switch share one declaration scope. That is why each case
            // gives its locals a unique suffix (_RptZ, _Slip, _ActvTiming and so on); declaring
            // the same name in two cases would not compile. A 'return' inside a case leaves the
            // whole method, and a 'break' only leaves the switch.
            switch (sDesc)
            {
                // Field [1] is the group key for the group-timing report. If it is missing or not
                // numeric, the report opens with 0.
                case "btPrintGroupTiming":

                    iInt1 = 0;
                    try { iInt1 = Convert.ToInt32(asParam[1]); }
                    catch { }

                    // COpenRpts.OpenRpt is given the report name and the parsed key only; no date
                    // range is passed for this report.
                    COpenRpts.OpenRpt(_Settings, "RptActivities_GroupTiming", iInt1);
                    break;

                // The replication-suspend setting changed, so the main form redraws its
                // replication-stopped label. No parameters are read.
                case "SuspendRepl_Changed":

                    _Form1.Display_lblRelpStop();
                    break;

                // Layout is [1] register number and [2] check-in date. When [2] is missing or
                // unparsable, the label date stays at the current time.
                case "btCheckInLabels":

                    short iMashov=0;
                    DateTime dtIn = DateTime.Now;
                    try { iMashov = Convert.ToInt16(asParam[1]); }
                    catch { }

                    try { dtIn = Convert.ToDateTime(asParam[2]); }
                    catch { }


                    // The one check-in date is used as both the start and the end of the range,
                    // and the register number goes in as the report's string argument.
                    COpenRpts.OpenRpt(_Settings, "CheckInLabes", dtIn, dtIn, iMashov.ToString());
                    break;

                // Layout is [1] department id, [2] item id, [3] start date and [4] end date.
                // Without a positive item id the case does nothing.
                case "btDrillDown_RestStatItem":

                    short iDeptId0 = 0;
                    short iItemId0 = 0;
                    try { iDeptId0 = Convert.ToInt16(asParam[1]); }
                    catch { }
                    try { iItemId0 = Convert.ToInt16(asParam[2]); }
                    catch { }
                    if (iItemId0 <= 0) break;

                    // Both dates start at the same fixed early default. If [3] parses but [4] does
                    // not, dtStart keeps its parsed value and dtEnd keeps the default, because the
                    // catch sits after both assignments.
                    dtStart = Convert.ToDateTime("01/01/2001");
                    dtEnd = Convert.ToDateTime("01/01/2001");
                    try
                    {
                        dtStart = Convert.ToDateTime(asParam[3]);
                        dtEnd = Convert.ToDateTime(asParam[4]);
                    }
                    catch { }

                    // The report receives "dept;item" as its filter string; for example dept 4 and
                    // item 17 give "4;17".
                    COpenRpts.OpenRpt(_Settings, "btDrillDown_RestStatItem", dtStart, dtEnd, iDeptId0.ToString() + ";" + iItemId0.ToString());
                    break;

                // Same field layout and rules as the item drill-down above; only the report name
                // differs.
                case "btDrillDown_RestStatSubDept":

                    short iDeptId1 = 0;
                    short iItemId1 = 0;
                    try { iDeptId1 = Convert.ToInt16(asParam[1]); }
                    catch { }
                    try { iItemId1 = Convert.ToInt16(asParam[2]); }
                    catch { }
                    // A missing or non-positive id in field [2] ends the case before any report
                    // opens.
                    if (iItemId1 <= 0) break;

                    dtStart = Convert.ToDateTime("01/01/2001");
                    dtEnd = Convert.ToDateTime("01/01/2001");
                    try
                    {
                        dtStart = Convert.ToDateTime(asParam[3]);
                        dtEnd = Convert.ToDateTime(asParam[4]);
                    }
                    catch { }

                    // The filter string has the same "dept;item" form as the item drill-down, sent
                    // to the sub-department report.
                    COpenRpts.OpenRpt(_Settings, "btDrillDown_RestStatSubDept", dtStart, dtEnd, iDeptId1.ToString() + ";" + iItemId1.ToString());
                    break;

                // Layout is [1] client id and [2] order id. The report gets the current time as
                // both dates and "client;order" as its filter, for example "55;1200".
                case "btRptResSummary":

                    int iIntClient, iIntOrder;

                    iIntClient = 0; ;
                    iIntOrder = 0;
                    // The client id is parsed with ToInt16, so a value above 32767 fails and
                    // leaves 0 even though the variable is an int.
                    try { iIntClient = Convert.ToInt16(asParam[1]); }
                    catch { }
                    try { iIntOrder = Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { Convert.ToInt32(asParam[2]); }
                    catch { }


                    COpenRpts.OpenRpt(_Settings, "RptResSummary", DateTime.Now, DateTime.Now, iIntClient.ToString() + ";" + iIntOrder.ToString());
                    break;

                // Opens the restaurant exceptions report with no arguments.
                case "RestRptExceptions":

                    COpenRpts.OpenRpt(_Settings, "RestRptExceptions");
                    break;

                // Limited head-reception users get an "Access denied" message, and the method
                // returns before anything is parsed.
                case "btAddExtras":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                        short iBtAdd_ItemId = 0;
                        int iBtAdd_OrderId = 0;
                        int iBtAdd_ActivitiesLineId = -1;
                        eOrderLineType_t eBtAdd_LineType = eOrderLineType_t.eReservation;
                        DateTime dBtAdd_Now = dt.Now();

                        try { iBtAdd_ItemId = Convert.ToInt16(asParam[0]); }
                        catch { }
                        try { iBtAdd_OrderId = Convert.ToInt32(asParam[1]); }
                        catch { }
                        try { eBtAdd_LineType = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                        catch { }
                        try { Convert.ToInt16(asParam[3]); }
                        catch { }
                        try { iBtAdd_ActivitiesLineId = Convert.ToInt32(asParam[5]); }
                        catch { }


                        //   Don't allow adding extras for pulished orders (Possibly cancelled) 
                        try
                        {
                            // The room-or-reservation question is asked only when a specific
                            // activities line came in and the order's main line (iLineType = 0)
                            // has iResMode 0.
                            if (iBtAdd_ActivitiesLineId > 0)
                            {
                                sDesc0 = string.Format("select iResMode from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0", iBtAdd_ItemId, iBtAdd_OrderId);
                                // ExecuteIntScalar's result is compared to 0, so a missing order
                                // row is treated the same as one whose iResMode is 0.
                                if (_mdb.ExecuteIntScalar(sDesc0) == 0)
                                {
                                    // Builds two choices for the touch picker: key "1" assigns the
                                    // service to the room line, and key "2" assigns it to the
                                    // whole reservation. In English the word before "Room" or
                                    // "Reservation" is joined with no extra space; other languages
                                    // get one space.
                                    System.Collections.ArrayList arLst = new System.Collections.ArrayList();
                                    CListItem item = new CListItem();
                                    item.sKey = "1";
                                    item.sText = _Token.Dictionary.Translate("Service", _Token.eLang) + " " + _Token.Dictionary.Translate("to", _Token.eLang) + (_Token.eLang == eLang_t.eLang_English ? "" : " ") + _Token.Dictionary.Translate("Room", _Token.eLang);
                                    arLst.Add(item);

                                    item = new CListItem();
                                    item.sKey = "2";
                                    item.sText = _Token.Dictionary.Translate("Service", _Token.eLang) + " " + _Token.Dictionary.Translate("to", _Token.eLang) + (_Token.eLang == eLang_t.eLang_English ? "" : " ") + _Token.Dictionary.Translate("Reservation", _Token.eLang);
                                    arLst.Add(item);

                                    Point ptAddExtras = Cursor.Position;
                                    // The picker opens 5 pixels up and left of the mouse pointer
                                    // and is modal to the main form.
                                    DlgTouchScreen_SelectItemFromList dlgAddExtras = new DlgTouchScreen_SelectItemFromList(_Token, _mdb, ptAddExtras.X - 5, ptAddExtras.Y - 5);
                                    dlgAddExtras.sCaption = _Token.Dictionary.Translate("Service", _Token.eLang);
                                    dlgAddExtras.Lst = arLst;
                                    dlgAddExtras.ShowDialog((IWin32Window)_Form1);

                                    int iCont = 0;
                                    if (dlgAddExtras.DialogResult == DialogResult.OK)
                                    {
                                        // The chosen item's sKey is converted back to an int. A
                                        // non-numeric key leaves iCont at 0, which keeps the
                                        // specific activities line.
                                        try { iCont = Convert.ToInt32(((CListItem)dlgAddExtras.RetVal).sKey); }
                                        catch { }

                                        // Choice 2 resets the activities line id to 0.
                                        // CResActions.btAddExtras then receives 0 instead of the
                                        // room line id.
                                        if (iCont == 2)
                                        {
                                            // Don't assign activity to a specifick room
                                            iBtAdd_ActivitiesLineId = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Cancelling the picker leaves the method, so no extra is
                                        // added.
                                        return;
                                    }
                                }
                            }
                        }
                        catch { }

                        // Always reached unless the picker was cancelled. Any error in the check
                        // above is swallowed by the empty catch, so the add still goes ahead with
                        // the ids parsed so far.
                        CResActions.btAddExtras(_Form1, eFlowType_t.eFront, _Token, _mdb, iBtAdd_ItemId, iBtAdd_OrderId, eBtAdd_LineType, iBtAdd_ActivitiesLineId);
                    break;

                // Field [0] is the new license bit set. Values of 0 or less, or an unparsable
                // value, are ignored.
                case "ItemLicense_Changed":

                    int iLicenseType = 0;
                    try
                    {
                        iLicenseType = Convert.ToInt32(asParam[0]);
                    }
                    catch { }

                    if (iLicenseType <= 0) break;

                    // The new license goes into the token first and is written to disk through
                    // _Settings.SerializeToFile. The toolbar is then rebuilt, and Translate runs
                    // last so the rebuilt buttons also get translated text.
                    _Token.iLicenseType = iLicenseType;
                    _Settings.SerializeToFile();
                    _Form1.LoadMainToolBar();

                    _Form1.Translate();

                    break;

                // Opens the cash drawer. When the current item id is one of the two values tested
                // here, or safe mode is on, each step is written to the error log as a trace.
                // These traces do not change behaviour.
                case "OpenDrawer":

                    if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                    {
                        CLogger.LogErr("OpenDrawer");
                    }

                        // GetParam returns a string and true.ToString() is "True", so the drawer
                        // path runs only when bCashDrawer is stored exactly as "True". This
                        // comparison is case-sensitive.
                        if(_mdb.GetParam("bCashDrawer") == true.ToString())
                        {
                            if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                            {
                                CLogger.LogErr("bCashDrawer");
                            }

                            DateTime dStart = DateTime.Now;
                            string sCashDrawerParam = "";
                            // sCashDrawer is the device setting handed as-is to
                            // CMyCachDrawer.Open; this method does not read or change it.
                            sCashDrawerParam = _mdb.GetParam("sCashDrawer");

                            EZResMgr.CMyCachDrawer cashDrawer = new EZResMgr.CMyCachDrawer();
                            try
                            {
                                // The inner try logs an Open failure under "OpenDevice" and an
                                // OpenDrawer failure under "CashDrawer" as separate entries. The
                                // finally still closes the device in both cases.
                                try
                                {
                                    if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                                    {
                                        CLogger.LogErr(string.Format("Before open {0}", sCashDrawerParam));
                                    }

                                    cashDrawer.Open(sCashDrawerParam);

                                    if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                                    {
                                        CLogger.LogErr(string.Format("After open {0}", sCashDrawerParam));
                                    }

                                    try
                                    {
                                        cashDrawer.OpenDrawer();
                                    }
                                    catch (Exception ex) { CLogger.LogErr("btCashDrawerTest.CashDrawer", ex); }
                                }
                                catch (Exception ex) { CLogger.LogErr("btCashDrawerTest.OpenDevice", ex); }
                            }
                            finally
                            {
                                // cashDrawer is assigned before the try, so Close runs after every
                                // open attempt, including ones that threw.
                                if (cashDrawer != null) cashDrawer.Close();                            
                            }

                            if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                            {
                                CLogger.LogErr(string.Format("After close"));
                            }

                            // Only the Seconds and Milliseconds parts are logged. For example a
                            // 1.25 s operation logs "1:250", and a 61.2 s one would log "1:200"
                            // because whole minutes are dropped.
                            TimeSpan ts = DateTime.Now - dStart;
                            CLogger.LogErr("CashReg SpeedCheck Open OpenDrawer, " + ts.Seconds + ":" + ts.Milliseconds);
                        }
                        else
                        {
                            // Without a cash drawer, a drawer wired to the POS printer is kicked
                            // by feeding one line, but only when the configured ePosPrinter equals
                            // the value tested here.
                            if (_Token.PrintSettings.ePosPrinter == ePosPrinter_t.eNirvana_SocketSrv)
                            {
                                if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                                {
                                    CLogger.LogErr(string.Format("Start EPOS"));
                                }
                                try
                                {
                                    // Printing is skipped when the bNoPrint parameter is "True" or
                                    // when the flag file checked here exists on disk.
                                    bool bNoPrint = _mdb.GetParam("bNoPrint") == true.ToString() || System.IO.File.Exists(@"C:\MyFlags\NoPrint.txt");
                                    if (!bNoPrint)
                                    {
                                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                                        {
                                            CLogger.LogErr(string.Format("EPOS start"));
                                        }

                                        // Alignment is left for English and right for every other
                                        // language. Characters per line come from the print
                                        // settings.
                                        EZResMgr.CEPosPrinter myPrinter = new EZResMgr.CEPosPrinter(_Token.eLang == eLang_t.eLang_English ? eAlign_t.eAlignLeft : eAlign_t.eAlignRight, _Token.PrintSettings.iCharsPerLine, bNoPrint);
                                        // Claim, FeedLines(1) and Release run in that order. Any
                                        // exception, including one from Claim, is swallowed by the
                                        // empty catch below, so a printer failure is silent here.
                                        myPrinter.Claim(_Token.PrintSettings.sPosPrinterName, _Token.PrintSettings.iPageWidth_EposOnly, _Token.PrintSettings.iLeftOffset);

                                        myPrinter.FeedLines(1);
                                        myPrinter.Release();

                                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                                        {
                                            CLogger.LogErr(string.Format("EPOS done"));
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    break;

                // Field [0] is a '~'-separated sub-command with its own arguments; token [0]
                // selects the action. Sub-commands not listed do nothing.
                case "PosPrint":
                    {

                        string[] asParams = asParam[0].Split(Convert.ToChar("~"));

                        string sParam1 = asParams[0];

                        switch (sParam1)
                        {
                            
                            // Token [1] is the invoice item id and token [2] the invoice internal
                            // key; both are unguarded, so a bad value is logged by the outer
                            // catch.
                            case "Invoice":

                                short iItemId_Invoice = Convert.ToInt16(asParams[1]); // iItemId for invoice
                                short iItemId_Res = 0; // iItemId for Res

                                // The invoice item's iInvoiceItemId, not the passed id, is used to
                                // find the InvoiceHeader row.
                                CItem myInvoice_Item = _mdb.GetItem(iItemId_Invoice);

                                int iInvoiceInternalKey;
                                int iClientId_Invoice;

                                iInvoiceInternalKey = Convert.ToInt32(asParams[2]); // iInvoiceInternalKey

                                sDesc0 = "SELECT iClientId, iResItemId FROM InvoiceHeader WHERE iItemId = " + myInvoice_Item.iInvoiceItemId + " AND iInvoiceInternalKey = " + iInvoiceInternalKey;
                                try
                                {
                                    // Reads the client and the reservation item of the invoice's
                                    // first header row. A null or zero iResItemId falls back to
                                    // the invoice item id. If no row exists at all, the client
                                    // becomes 0 and iItemId_Res stays 0.
                                    DataRow dr = _mdb.ds(sDesc0).Tables[0].Rows[0];
                                    iClientId_Invoice = Convert.ToInt32(dr["iClientId"]);

                                    try { iItemId_Res = Convert.ToInt16(dr["iResItemId"]); }
                                    catch { iItemId_Res = 0; }
                                    if (iItemId_Res == 0) iItemId_Res = iItemId_Invoice;
                                }
                                catch
                                {
                                    iClientId_Invoice = 0;
                                }


                                CItem myRes_Item = _mdb.GetItem(iItemId_Res);
                                short iLang_Invoice = 0;
                                // The client's language is looked up under the reservation item's
                                // parent item. Any failure, such as a null result, prints in
                                // language 0.
                                sDesc0 = "SELECT C.iLang FROM Clients as C WHERE C.iItemId = " + myRes_Item.iParentItemId + " AND C.iClientId = " + iClientId_Invoice;
                                try { 
                                    iLang_Invoice = Convert.ToInt16(_mdb.ExecuteScaler(sDesc0)); 
                                } 
                                catch { iLang_Invoice = 0; }

                                CInvoiceOffLine invoice = new CInvoiceOffLine(_Token, _mdb);
                                // The token's dictionary is cast to EZResMgr.CDictionary and the
                                // invoice is printed on the POS printer in the client's language,
                                // not the station's.
                                invoice.PosPrinterPrint((EZResMgr.CDictionary)_Token.Dictionary, _Token.GetItem(myRes_Item.iItemId), iInvoiceInternalKey, (eLang_t)iLang_Invoice);

                                break;

                            // Unlike the other sub-commands, the slip XML is taken from the second
                            // ';' field, asParam[1]. This matches the "EZCCSlip;" + xml layout
                            // that CCSlipDefaultPrint below stores in sPosPrintParams.
                            case "EZCCSlip":

                                string xmlCCSlip = asParam[1];

                                CPrintingProcs.PosPrint_CCSlip(_Token, _mdb, xmlCCSlip);

                                break;

                            // All report variants share one print path: the XML is token [1] of
                            // the '~' split of field [0]. This matches the sDesc + "~" + xml
                            // string that the cash-register Z case stores in sPosPrintParams.
                            case "RptX":

                            case "CashRegRptX":
                            case "CashRegRptZ":
                            case "CashRegRptZ_SpecificLine":
                            case "RptZ":
                            case "RptZ_SummaryOnly":

                                // Re-splitting field [0] gives the same tokens as before.
                                // Everything after a second '~' would be dropped, because only
                                // token [1] is read.
                                asParams = asParam[0].Split(Convert.ToChar("~"));
                                string xmlRpt = asParams[1];

                                CPrintingProcs.PosPrint_RptZ(_Token, _mdb, xmlRpt);

                        break;


                        }

                    // Leaves the outer switch once the nested PosPrint switch is done.
                    break;


                }

                // Field [1] is the credit-card slip XML. It is shown as a non-modal HTML print
                // window through the EZCredit slip XSL.
                case "CCSlipDefaultPrint":

                    string xmlCCSlip0 = asParam[1];

                    frmSimpleHtml zHtmCCSlip = new frmSimpleHtml(_Token);
                    zHtmCCSlip.sTitle = _mdb.Translate("EZCredit", _Token.eLang);
                    zHtmCCSlip.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "EZCredit_Slip.xsl");
                    zHtmCCSlip.sXML = xmlCCSlip0;
                    zHtmCCSlip.bPosPrinter = true;
                    // Stores the same XML behind "EZCCSlip;", the layout the PosPrint EZCCSlip
                    // branch above reads back from asParam[1].
                    zHtmCCSlip.sPosPrintParams = "EZCCSlip;" + xmlCCSlip0;
                    // LoadHtml runs before bIsNotDialog and eType are set, and the window is shown
                    // with Show, not ShowDialog.
                    zHtmCCSlip.LoadHtml(500, 360, _mdb);
                    zHtmCCSlip.bIsNotDialog = true;
                    zHtmCCSlip.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    zHtmCCSlip.Show();

                    break;

                // Opens the EZCredit report with no date range or filter.
                case "RptEZCredit":

                    COpenRpts.OpenRpt(_Settings, "EZCredit");
                    
                    break;    

                // The paid-out receipt is reprinted from cash-register history. The plain event
                // reads [0] as the register number. _SpecificLine reads [2] line id and [3]
                // register. _SpecificLine2 reads [0] line id and [1] register.
                case "CashRegPaidOut":
                case "CashRegPaidOut_SpecificLine":
                case "CashRegPaidOut_SpecificLine2":

                    //
                    // Paid-out
                    //

        
                    short iMashov_CRPO = 0;
                    int iLineTbl_CRPO = 0;

                    if (sDesc == "CashRegPaidOut_SpecificLine")
                    {
                        // These conversions are not guarded, so a missing or bad field aborts the
                        // case through the outer catch.
                        iLineTbl_CRPO = Convert.ToInt16(asParam[2]);
                        iMashov_CRPO = Convert.ToInt16(asParam[3]);
                    }
                    else if (sDesc == "CashRegPaidOut_SpecificLine2")
                    {
                        iLineTbl_CRPO = Convert.ToInt16(asParam[0]);
                        iMashov_CRPO = Convert.ToInt16(asParam[1]);
                    }
                    else
                        iMashov_CRPO = Convert.ToInt16(asParam[0]);


                    CCashRegHistory_sValue1Int1String oCashRegHistory_POPrn = new CCashRegHistory_sValue1Int1String();
                    // Line id 0 means "the most recent paid-out action" for this register; any
                    // other value loads that exact history line.
                    if(iLineTbl_CRPO == 0)
                        oCashRegHistory_POPrn.FillLastAction(_mdb, _Token.iInvoiceItemId, iMashov_CRPO, eCashRegHistory_ActionType_t.PaidOut);
                    else
                        oCashRegHistory_POPrn.FillByLineId(_mdb, _Token.iInvoiceItemId, iMashov_CRPO, iLineTbl_CRPO);


                    // The filled history object is the only input to the paid-out receipt print.
                    CPrintingProcs.PosPrint_PaidOut(_Token, _mdb, oCashRegHistory_POPrn);

                    break;


                // Begin-of-day reprint. The plain event reads [0] as the register number;
                // _SpecificLine reads [2] as the history line id and [3] as the register.
                case "CashRegBOD":

                //
                // Begin Of Day - Sync DB with CashReg.
                //

                case "CashRegBOD_SpecificLine":

                    short iMashov_BOD = 0;
                    int iLineTbl_BOD = 0;

                    // Unlike the paid-out case, parsing, filling and printing sit in their own
                    // try, so a failure is logged under "CashRegBOD_SpecificLine" whichever event
                    // was raised.
                    try
                    {

                        if (sDesc == "CashRegBOD_SpecificLine")
                        {
                            iLineTbl_BOD = Convert.ToInt16(asParam[2]);
                            iMashov_BOD = Convert.ToInt16(asParam[3]);
                        }
                        else
                        {
                            iMashov_BOD = Convert.ToInt16(asParam[0]);
                        }


                        CCashRegHistory_sValue1Int1Decimal oCashRegHistory_BODPrn = new CCashRegHistory_sValue1Int1Decimal();
                        // Line id 0 loads the most recent BOD action for the register; any other
                        // value loads that exact history line.
                        if (iLineTbl_BOD == 0)
                            oCashRegHistory_BODPrn.FillLastAction(_mdb, _Token.iInvoiceItemId, iMashov_BOD, eCashRegHistory_ActionType_t.BOD);
                        else
                            oCashRegHistory_BODPrn.FillByLineId(_mdb, _Token.iInvoiceItemId, iMashov_BOD, iLineTbl_BOD);


                        CPrintingProcs.PosPrint_BOD(_Token, _mdb, oCashRegHistory_BODPrn);

                    }
                    catch (Exception exc) { CLogger.LogErr("CashRegBOD_SpecificLine", exc); }

                    break;


                // X/Z report for a cash register. _SpecificLine reads [2] history line id and [3]
                // register number. The other two events read [0] register and the optional flags
                // [1] "bNarrow", [2] "PosPrinter" and [3] "PrintOnly", each compared exactly. For
                // example "3;bNarrow;PosPrinter;PrintOnly" sets all three flags for register 3.
                case "CashRegRptZ_SpecificLine":
                case "CashRegRptX":
                case "CashRegRptZ":

                    //
                    // RptZ for cash reg's
                    //

                    short iMashov_RptZ = 0;
                    int iLineTbl_RptZ = 0;
                    short iHPIndex_RptZ = 0;

                    string sSP_RptZ = "RptZ";
                    string sXmlRpt_RptZ = "";
                    string sRptName_RptZ = "RptZ";

                    bool bNarrow_RptZ = false;
                    bool bPosPrinter_RptZ = false;
                    bool bPrintOnly_RptZ = false;

                    if (sDesc == "CashRegRptZ_SpecificLine")
                    {
                        iLineTbl_RptZ = Convert.ToInt16(asParam[2]);
                        iMashov_RptZ = Convert.ToInt16(asParam[3]);
                    }
                    else
                    {
                        iMashov_RptZ = Convert.ToInt16(asParam[0]);
                        // asParam.Length is never 0, so the guard always passes. A missing field
                        // throws IndexOutOfRange, which the catch turns into false for that flag.
                        try
                        { bNarrow_RptZ = false; if (asParam.Length > 0) bNarrow_RptZ = asParam[1] == "bNarrow"; }
                        catch { }
                        try
                        { bPosPrinter_RptZ = false; if (asParam.Length > 0) bPosPrinter_RptZ = asParam[2] == "PosPrinter"; }
                        catch { }
                        try
                        { bPrintOnly_RptZ = false; if (asParam.Length > 0) bPrintOnly_RptZ = asParam[3] == "PrintOnly"; }
                        catch { }
                    }



                    bool REMOVE_bReplKeyExists = true;

                    // On a tablet, replication must report success before any report is produced.
                    // In other modes the flag stays true.
                    if (_Token.eAppMode == AppMode.eTablet_Local)
                        REMOVE_bReplKeyExists = CDoRepl.ReplOnDiferentThread(_Token);

                    if (!REMOVE_bReplKeyExists)
                    {
                        // Message 4 is shown and the case ends without building the report.
                        CMsg.Show(_Token, _mdb.Msg(4, _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        break;
                    }

                    // The history record supplies the invoice key range, the cashier declaration
                    // and the history line id used below. Line id 0 loads the latest action, any
                    // other value that exact history line.
                    CCashRegHistory_sValue2Ints_1Decimal oCashRegHistory_RptZPrn = new CCashRegHistory_sValue2Ints_1Decimal();
                    if (iLineTbl_RptZ == 0)
                    {
                        if (sDesc == "CashRegPaidOut")
                            oCashRegHistory_RptZPrn.FillLastAction(_mdb, _Token.iInvoiceItemId, iMashov_RptZ, eCashRegHistory_ActionType_t.PaidOut);
                        else
                            oCashRegHistory_RptZPrn.FillLastAction(_mdb, _Token.iInvoiceItemId, iMashov_RptZ, eCashRegHistory_ActionType_t.RptZ);
                    }
                    else
                        oCashRegHistory_RptZPrn.FillByLineId(_mdb, _Token.iInvoiceItemId, iMashov_RptZ, iLineTbl_RptZ);


                    DateTime dtStart_RptZ = Convert.ToDateTime("01/01/2001");
                    DateTime dtEnd_RptZ = Convert.ToDateTime("01/01/2001");
                    bool bSrc_RptZ;

                    // bSrc_RptZ is true only when the invoice license bit is absent from
                    // iLicenseType.
                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0) bSrc_RptZ = false;
                    else bSrc_RptZ = true;


                    // The invoice numbering index comes from the iHPIndex parameter of the invoice
                    // item; a missing or bad value leaves 0.
                    try { iHPIndex_RptZ = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex")); }
                    catch { }

                    // EOD_CashierDeclaration
                    int iInvKey_Start_RptZ = 0;
                    int iInvKey_End_RptZ = 0;
                    // -1 means "no cashier declaration". Any value of 0 or more is passed on to
                    // the report and printed.
                    decimal fRepToPrintDeclaration = -1;
                    eCashRegHistory_ActionType_t eCashReg_Action = eCashRegHistory_ActionType_t.Unknown;
                    // A Z report covers the invoice keys stored in the history record. It carries
                    // the cashier declaration only when bEOD_CashierDeclaration is "True".
                    if (sDesc.IndexOf("CashRegRptZ") > -1)
                    {
                        iInvKey_Start_RptZ = oCashRegHistory_RptZPrn.iInvoiceInternalKey_Start;
                        iInvKey_End_RptZ = oCashRegHistory_RptZPrn.iInvoiceInternalKey_End;
                        if (_mdb.GetParam(_Token.iInvoiceItemId, "bEOD_CashierDeclaration") == true.ToString())
                        {
                            fRepToPrintDeclaration = oCashRegHistory_RptZPrn.cCashierDeclaration;
                        }
                        eCashReg_Action = eCashRegHistory_ActionType_t.RptZ;
                    }
                    else if (sDesc.IndexOf("CashRegRptX") > -1)
                    {
                        // An X report starts one key after the last Z ended and has no upper key
                        // (0). For example, if the last Z covered keys 100 to 250, the X report
                        // starts at 251.
                        iInvKey_Start_RptZ = oCashRegHistory_RptZPrn.iInvoiceInternalKey_End + 1;
                        eCashReg_Action = eCashRegHistory_ActionType_t.PaidOut;
                    }
                    else
                    {
                        // Only CashRegRptZ_SpecificLine reaches this branch, so it reuses the
                        // exact key range of the selected history line.
                        iInvKey_Start_RptZ = oCashRegHistory_RptZPrn.iInvoiceInternalKey_Start;
                        iInvKey_End_RptZ = oCashRegHistory_RptZPrn.iInvoiceInternalKey_End;
                        eCashReg_Action = eCashRegHistory_ActionType_t.PaidOut;
                    }


                    // The touch picker asks for total-only (key "1") or detailed (key "2"). Only
                    // key 2 sets bDetailedList.
                    bool bDetailedList = false;

                    //
                    // Detailed/Total Radio Buttons
                    //

                    System.Collections.ArrayList lstFilter = new System.Collections.ArrayList();
                    CListItem oFilterItem;

                    oFilterItem = new CListItem();
                    oFilterItem.sKey = "1";
                    oFilterItem.sText = _Token.Dictionary.Translate("total", _Token.eLang) + " " + _Token.Dictionary.Translate("only");
                    lstFilter.Add(oFilterItem);

                    oFilterItem = new CListItem();
                    oFilterItem.sKey = "2";
                    oFilterItem.sText = _Token.Dictionary.Translate("detailed", _Token.eLang);
                    lstFilter.Add(oFilterItem);

                    Point pt = Cursor.Position;
                    DlgTouchScreen_SelectItemFromList dlg = new DlgTouchScreen_SelectItemFromList(_Token, _mdb, pt.X - 5, pt.Y - 5);
                    dlg.sCaption = _Token.Dictionary.Translate("select");
                    dlg.Lst = lstFilter;
                    dlg.ShowDialog((IWin32Window)_Form1);

                    if (dlg.DialogResult == DialogResult.OK)
                    {
                        oFilterItem = (CListItem)dlg.RetVal;
                        int iInt = 0;
                        try
                        {
                            iInt = Convert.ToInt32(oFilterItem.sKey);
                        }
                        catch { }

                        bDetailedList = iInt == 2;
                    }
                    else
                    {
                        // Cancelling the picker leaves the method, so no report is built or
                        // printed.
                        return;
                    }


                    // With a POS printer and a detailed list, CRptZ2 fills and prints directly,
                    // and no HTML window is shown.
                    if (_Token.PrintSettings.bPosPrinter && bDetailedList)
                    {
                        CRptZ2 rptZ2 = new CRptZ2(_Token, _mdb);

                        // The range, register number, action and history line id computed above
                        // are all passed to Fill. The dates are the fixed defaults, so the invoice
                        // keys define the report range.
                        rptZ2.Fill(_Token.bHeadOffice,
                            _Token.Item.iInvoiceItemId,
                            _Token.Item.iItemId,
                            iHPIndex_RptZ,
                            "",
                            dtStart_RptZ, dtEnd_RptZ, bSrc_RptZ, eLocation_t.eFront,
                            iInvKey_Start_RptZ,
                            iInvKey_End_RptZ,
                            iMashov_RptZ,
                            eCashReg_Action,
                            oCashRegHistory_RptZPrn._iLineId, bDetailedList);

                        // The declaration is set after Fill and before Print, so Print sees it.
                        if (fRepToPrintDeclaration >= 0)
                        {
                            rptZ2.cCashierDeclaration = fRepToPrintDeclaration;
                        }

                        rptZ2.Print();
                    }
                    else
                    {
                        // Without POS detailed printing, the report is built as XML and then
                        // either shown in a window or printed as XML.
                        sXmlRpt_RptZ = EZInvoice.CData.sXmlRptZ(_Token, _mdb, _Token.bHeadOffice,
                            _Token.Item.iInvoiceItemId,
                            _Token.Item.iItemId,
                            iHPIndex_RptZ,
                            sSP_RptZ,
                            dtStart_RptZ, dtEnd_RptZ,
                            bSrc_RptZ, eLocation_t.eFront,
                            iInvKey_Start_RptZ,
                            iInvKey_End_RptZ,
                            iMashov_RptZ,
                            eCashReg_Action,
                            oCashRegHistory_RptZPrn._iLineId, bDetailedList);

                        sRptName_RptZ = "RptZ";
                        if (_Token.eUserPermission == eUserPermission_t.eAdministrator)
                        {
                            // Replace inserts the flag right after every "<NewDataSet>" tag in the
                            // string.
                            sXmlRpt_RptZ = sXmlRpt_RptZ.Replace("<NewDataSet>", "<NewDataSet><bUserPermissionAdmin>1</bUserPermissionAdmin>");
                        }
                        if (fRepToPrintDeclaration >= 0)
                        {
                            // Both the raw value and an "N2" string are injected; for example
                            // 1234.5 becomes "1,234.50" under an English culture. Because each
                            // Replace inserts right after the tag, blocks inserted later appear
                            // before earlier ones.
                            sXmlRpt_RptZ = sXmlRpt_RptZ.Replace("<NewDataSet>", "<NewDataSet><bCashierDeclaration>1</bCashierDeclaration>" +
                                "<cCashierDeclaration>" + fRepToPrintDeclaration + "</cCashierDeclaration>"+
                                "<fcCashierDeclaration>" + fRepToPrintDeclaration.ToString("N2") + "</fcCashierDeclaration>");
                        }


                        // The window is skipped only when both the PosPrinter and PrintOnly flags
                        // were passed; in that case the XML goes straight to PosPrint_RptZ.
                        if (!bPosPrinter_RptZ || !bPrintOnly_RptZ)
                        {
                            BCXmlRptFactory rep_RptZ = null;

                            frmSimpleHtml frmRptZ = new frmSimpleHtml(_Token);

                            frmRptZ.sTitle = _mdb.Translate(sRptName_RptZ, _Token.eLang);
                            // The XSL is "RptZ.xsl", or "RptZ_Narrow.xsl" when the bNarrow flag
                            // was passed.
                            frmRptZ.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sSP_RptZ + (bNarrow_RptZ ? "_Narrow" : "") + ".xsl");
                            if (_Token.PrintSettings.bPosPrinter)
                            {
                                frmRptZ.bPosPrinter = _Token.PrintSettings.bPosPrinter;
                                // The print parameters are sDesc + "~" + xml. The PosPrint case
                                // above parses this format when the window prints to the POS
                                // printer.
                                frmRptZ.sPosPrintParams = sDesc + "~" + sXmlRpt_RptZ;
                            }
                            // The site/head-office filter is added only for a plain CashRegRptZ on
                            // a slave item whose id differs from its parent.
                            if (sDesc == "CashRegRptZ" && _Token.iItemId != _Token.iParentItemId && _Token.Item.bSlave)
                            {
                                frmRptZ.sFilterName = "SimpleFilter";
                                frmRptZ.bUseFilter = true;
                                frmRptZ.AddFilterOption = "0," + _mdb.Translate(true, "All", _Token.eLang);
                                frmRptZ.AddFilterOption = "1," + _mdb.Translate(true, "Site", _Token.eLang) + " " + _mdb.Translate(true, "Only", _Token.eLang);
                                frmRptZ.AddFilterOption = "2," + _mdb.Translate(true, "HeadOffice", _Token.eLang) + " " + _mdb.Translate(true, "Only", _Token.eLang);

                                // Stations other than head office are locked to option 1. A
                                // head-office station defaults to option 2 and may change it.
                                if (!_Token.bHeadOfficeStation)
                                {
                                    frmRptZ.iDefaultValue = 1;
                                    frmRptZ.bDisabled = true;
                                }
                                else
                                {
                                    frmRptZ.iDefaultValue = 2;
                                }
                            }
                            frmRptZ.XmlRptFactory = rep_RptZ;
                            frmRptZ.eType = eSimpleHtml_t.eSimpleHtml_Print;
                            frmRptZ.sXML = sXmlRpt_RptZ;
                            frmRptZ.LoadHtml(0, 0, _mdb);
                            frmRptZ.bIsNotDialog = true;
                            frmRptZ.Show();

                        }
                        else
                        {
                            CPrintingProcs.PosPrint_RptZ(_Token, _mdb, sXmlRpt_RptZ);
                        }
                    }

                    break;

                // Layout is [0] invoice item id, [1] invoice internal key, [2] e-mail address and
                // [3] print type. These four conversions are unguarded.
                case "SendInvoice_DigitalSignature":

                    short iItemId_Invoice_SendInv = 0;
                    int iInvoiceInternalKey_SendInv = 0;
                    string sEmailAdd_SendInv = "";
                    string sPrintType_SendInv = "";

                    iItemId_Invoice_SendInv = Convert.ToInt16(asParam[0]); // iItemId for invoice
                    iInvoiceInternalKey_SendInv = Convert.ToInt32(asParam[1]); // iInvoiceInternalKey
                    sEmailAdd_SendInv = asParam[2];
                    sPrintType_SendInv = asParam[3];

                    sDesc0 = string.Format("select iInvoiceType from InvoiceHeader where iItemId = {0} and iInvoiceInternalKey={1}", iItemId_Invoice_SendInv, iInvoiceInternalKey_SendInv);

                    // Only documents of type eInvoice continue; every other type, or a missing
                    // header (0), ends the case.
                    if (_mdb.ExecuteIntScalar(sDesc0) != (int)eInvoiceType_t.eInvoice) break;

                    // Check that is has baseInv - Credit or Diliever or Activity
                    sDesc0 = string.Format("select iBaseInvInternalKey from InvoiceJoin where iItemId = {0} and iInvInternalKey = {1}", iItemId_Invoice_SendInv, iInvoiceInternalKey_SendInv);
                    // ExecuteIntScalar returns 0 when the invoice has no InvoiceJoin row, which
                    // triggers the manual lookup below.
                    int iBaseInv = _mdb.ExecuteIntScalar(sDesc0);

                    if (iBaseInv == 0)
                    {
                        // Not based on an invoce ...
                        SimpleInput oBaseInvInput = new SimpleInput(_Token, _mdb, _Token.Dictionary.Translate("EntrInvoiceNo"));
                        // Asks the user for an invoice number; any input that does not parse to a
                        // positive number ends the lookup.
                        oBaseInvInput.ShowDialog();

                        if (oBaseInvInput.DialogResult == DialogResult.OK)
                        {
                            int iBaseInvInput = 0;

                            try { iBaseInvInput = Convert.ToInt32(oBaseInvInput.sInput_0); }
                            catch { }

                            if (iBaseInvInput > 0)
                            {
                                short iParamHP = 0;
                                try { iParamHP = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex")); }
                                catch { }

                                // Candidate base documents are invoice numbers whose type is 0 or
                                // 2 under the station's iHPIndex, so one number can match several
                                // document types.
                                sDesc0 = string.Format("select iInvoiceType, iInvoiceInternalKey from InvoiceHeader where iItemId = {0} and iInvoiceId={1} and (iInvoiceType = 0 or iInvoiceType = 2) and iHPIndex = {2}",
                                    iItemId_Invoice_SendInv, iBaseInvInput, iParamHP);
                                DataSet zTemp = _mdb.ds(sDesc0);

                                if (zTemp.Tables[0].Rows.Count > 0)
                                {
                                    // A single match is taken directly. Several matches are listed
                                    // in a picker labelled by the translated invoice type name,
                                    // with the internal key as each item's sKey.
                                    if (zTemp.Tables[0].Rows.Count == 1)
                                    {
                                        iBaseInv = Convert.ToInt32(zTemp.Tables[0].Rows[0]["iInvoiceInternalKey"]);
                                    }
                                    else
                                    {
                                        System.Collections.ArrayList arLst = new System.Collections.ArrayList();
                                        for (int i = 0; i < zTemp.Tables[0].Rows.Count; i++)
                                        {
                                            CListItem item = new CListItem();
                                            item.sKey = zTemp.Tables[0].Rows[i]["iInvoiceInternalKey"].ToString();
                                            item.sText = _Token.Dictionary.Translate(((eInvoiceType_t)Convert.ToInt32(zTemp.Tables[0].Rows[i]["iInvoiceType"])).ToString());
                                            arLst.Add(item);
                                        }

                                        Point ptInv = Cursor.Position;
                                        DlgTouchScreen_SelectItemFromList dlgInv = new DlgTouchScreen_SelectItemFromList(_Token, _mdb, ptInv.X - 5, ptInv.Y - 5);
                                        string sCaption = _Token.Dictionary.Translate("select", _Token.eLang);
                                        dlgInv.sCaption = sCaption;
                                        dlgInv.Lst = arLst;
                                        dlgInv.ShowDialog((IWin32Window)_Form1);

                                        if (dlgInv.DialogResult == DialogResult.OK)
                                        {
                                            try { iBaseInv = Convert.ToInt32(((CListItem)dlgInv.RetVal).sKey); }
                                            catch { }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    break;

                case "btMoreRptServices":

                    // Layout is [1] item id, [2] monthly-payment flag, [3] start date and [4] end
                    // date. All are unguarded, so a bad field aborts the case through the outer
                    // catch.
                    short iItemId_MoreSer = Convert.ToInt16(asParam[1]);
                    short iMonthlyPayment_MoreSer = Convert.ToInt16(asParam[2]);
                    dtStart = Convert.ToDateTime(asParam[3]);
                    dtEnd = Convert.ToDateTime(asParam[4]);

                    // The report filter string is "item;monthlyPayment".
                    COpenRpts.OpenRpt(_Settings, "RptExtraOrders", dtStart, dtEnd, iItemId_MoreSer.ToString() + ";" + iMonthlyPayment_MoreSer.ToString());

                    break;

                // Opens a non-modal invoice form that creates a credit invoice. Field [0] is the
                // item and [1] is the source line stored in iInvoiceCreditBasedOn.
                case "MakeCreditInvoice":

                    //
                    // Credit Invoice
                    //

                    short iItemId_CreditInv = 0;
                    int iLineTbl_CreditInv = 0;

                    try { iItemId_CreditInv = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_CreditInv = 0; }

                    try { iLineTbl_CreditInv = Convert.ToInt32(asParam[1]); }
                    catch { }


                    // The invoice form is built the same way in all three cases here; only the
                    // property set afterwards picks the mode.
                    frmInvoice frmCreditInv = new frmInvoice(false, _Token, _mdb, false, iItemId_CreditInv, eAttribution_t.eNone);
                    frmCreditInv.iInvoiceCreditBasedOn = iLineTbl_CreditInv;
                    frmCreditInv.Show();

                    break;

                // Same layout as MakeCreditInvoice. The line id goes into iServiceInvoiceBasedOn,
                // so the new invoice is based on a service invoice.
                case "MakeInvoiceByServiceInvoice":

                    //
                    // Invoice Based On a Service Invoice
                    //

                    short iItemId_BodInv = 0;
                    int iLineTbl_BodInv = 0;

                    try { iItemId_BodInv = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_BodInv = 0; }

                    try { iLineTbl_BodInv = Convert.ToInt32(asParam[1]); }
                    catch { }


                    frmInvoice frmCancelServiceInvInvoice = new frmInvoice(false, _Token, _mdb, false, iItemId_BodInv, eAttribution_t.eNone);
                    frmCancelServiceInvInvoice.iServiceInvoiceBasedOn = iLineTbl_BodInv;
                    frmCancelServiceInvInvoice.Show();

                    break;

                // Same form and line as MakeInvoiceByServiceInvoice, but with
                // bCancelServiceInvoice set, so the form cancels that service invoice.
                case "CancelServiceInvoice":

                    short iItemId_CanBodInv = 0;
                    int iLineTbl_CanBodInv = 0;

                    try { iItemId_CanBodInv = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_CanBodInv = 0; }

                    try { iLineTbl_CanBodInv = Convert.ToInt32(asParam[1]); }
                    catch { }


                    frmInvoice frmCanBodInv = new frmInvoice(false, _Token, _mdb, false, iItemId_CanBodInv, eAttribution_t.eNone);
                    frmCanBodInv.iServiceInvoiceBasedOn = iLineTbl_CanBodInv;
                    frmCanBodInv.bCancelServiceInvoice = true;
                    frmCanBodInv.Show();

                        break;

                    // Resets cash-register Z numbering. Layout is [2] iHPIndex, [3] item id, [4]
                    // starting invoice key and [5] reset limit.
                    case "btRptZReset_Reset":

                        if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                        {
                            CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            return;
                        }

                        short  iItemId_RptZReset = 0; 
                        short iHp_RptZReset = 0;
                        int iStartInvoice_RptZReset = 0;
                        int iResetLimit_RptZReset = 0;

                        try { Convert.ToInt16(asParam[1]); }
                        catch { }

                        try { iHp_RptZReset = Convert.ToInt16(asParam[2]); }
                        catch { iHp_RptZReset = 0; }

                        try { iItemId_RptZReset = Convert.ToInt16(asParam[3]); }
                        catch { }

                        try { iStartInvoice_RptZReset = Convert.ToInt32(asParam[4]); }
                        catch { }

                        try { iResetLimit_RptZReset = Convert.ToInt32(asParam[5]); }
                        catch { }

                        // The limit must be greater than the start; otherwise nothing happens.
                        if (iResetLimit_RptZReset <= iStartInvoice_RptZReset) break;


                        CRptZResetList zInvoices = new CRptZResetList(_mdb, iHp_RptZReset, iItemId_RptZReset);
                        // The limit must also be above the highest invoice internal key already in
                        // the list, so a reset can never go below existing keys.
                        if (iResetLimit_RptZReset <= zInvoices.getiMaxInvoiceInternalKey()) break;

                        // Message 235 asks for confirmation; anything but OK ends the case.
                        if (CMsg.Show(_Token, _mdb.Msg(235, _Token.eLang), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) != DialogResult.OK)
                        {
                            break;
                        }

                        CWebService oWebService_RptZReset = null;
                        if (_Token.eAppMode == AppMode.eTablet_Local) oWebService_RptZReset = new CWebService(_Token);


                        // ResetBy receives a web service only in tablet-local mode and a null
                        // service otherwise.
                        zInvoices.ResetBy(oWebService_RptZReset, iResetLimit_RptZReset);

                        if (_Token.eAppMode != AppMode.eTablet_Local) break;
                        CDoRepl.ReplOnDiferentThread(_Token);

                        break;


                // Marks monthly-payment lines as paid or unpaid. Field [0] holds '~'-separated
                // records, each '^'-separated: [0] item, [1] reservation line id, [2] type flag (1
                // = reservation line, else extras line; -1 if bad), [3] line id (-1 if bad), [4]
                // extras line id and [5] "1" to mark paid.
                case "btMonthlyPayment_MarkPaid":

                CWebService oWebC = null;
                int iItemId_MonthlyPayment_MarkPaid = 0;

                string[] asMonthlyPayment_MarkPaid = asParam[0].Split(Convert.ToChar("~"));
                for (int i = 0; i < asMonthlyPayment_MarkPaid.Length; i++)
                {
                    string[] asParam1 = asMonthlyPayment_MarkPaid[i].Split(Convert.ToChar("^"));

                    short iItemId_MonthlyPayment_MarkPaid_ = 0;
                    try { iItemId_MonthlyPayment_MarkPaid_ = Convert.ToInt16(asParam1[0]); }
                    catch { }

                    // This variable is declared outside the loop, so a record whose field [1]
                    // fails to parse reuses the previous record's value.
                    try { iItemId_MonthlyPayment_MarkPaid = Convert.ToInt32(asParam1[1]); }
                    catch { }

                    short iOrder_MonthlyPayment_MarkPaid = 0;
                    try { iOrder_MonthlyPayment_MarkPaid = Convert.ToInt16(asParam1[2]); }
                    catch 
                    { 
                        iOrder_MonthlyPayment_MarkPaid = -1; 
                    }

                    short iItemId_MonthlyPayment_MarkPaid_2 = 0;
                    try { iItemId_MonthlyPayment_MarkPaid_2 = Convert.ToInt16(asParam1[3]); }
                    catch
                    {
                        iItemId_MonthlyPayment_MarkPaid_2 = -1;
                    }

                    int iInvoiceInternalKey_MonthlyPayment_MarkPaid = 0;

                    try { iInvoiceInternalKey_MonthlyPayment_MarkPaid = Convert.ToInt32(asParam1[4]); }
                    catch { }

                    // Field [5] is read without a guard, so a record with fewer than six fields
                    // aborts the case through the outer catch.
                    bool bValue_MonthlyPayment_MarkPaid = asParam1[5] == "1";

                    // Every mode except eClient writes through the web service. It is created once
                    // on first use and reused for all records.
                    if (_Token.eAppMode != AppMode.eClient)
                    {
                        if( oWebC == null) oWebC = new CWebService(_Token);
                        // Marked paid writes -1 and unpaid writes 0, to the reservation-line table
                        // when the type flag is 1 and to the extras-line table otherwise.
                        if (iOrder_MonthlyPayment_MarkPaid == 1)
                            oWebC.UpdResLinesLines_MonthlyPaymentInvoice(iItemId_MonthlyPayment_MarkPaid_, iItemId_MonthlyPayment_MarkPaid, iItemId_MonthlyPayment_MarkPaid_2, bValue_MonthlyPayment_MarkPaid == true ? -1 : 0);
                        else
                            oWebC.UpdAddsLinesLines_MonthlyPaymentInvoice(iItemId_MonthlyPayment_MarkPaid_, iInvoiceInternalKey_MonthlyPayment_MarkPaid, iItemId_MonthlyPayment_MarkPaid_2, bValue_MonthlyPayment_MarkPaid == true ? -1 : 0);

                    }
                    else
                    {
                        // In client mode the SQL changes a line only when it is null or still
                        // holds the opposite value. Marking paid sets -1 where the value is null
                        // or 0; unmarking sets 0 where it is null or -1, so other invoice ids are
                        // left alone.
                        if(iOrder_MonthlyPayment_MarkPaid == 1)
                            sDesc0 = string.Format("update ResLinesLines set iCouponInvoiceId = {3} where iItemId={0} and iReservationLineId = {1} and iLineId = {2} and (iCouponInvoiceId is null or iCouponInvoiceId = {4})",
                                iItemId_MonthlyPayment_MarkPaid_, iItemId_MonthlyPayment_MarkPaid, iItemId_MonthlyPayment_MarkPaid_2, bValue_MonthlyPayment_MarkPaid ? -1 : 0, bValue_MonthlyPayment_MarkPaid ? 0 : -1);
                        else
                            sDesc0 = string.Format("update AddsLinesLines set iInvoiceId = {3} where iItemId={0} and iAddsLineId = {1} and iLineId = {2} and (iInvoiceId is null or iInvoiceId = {4})",
                                iItemId_MonthlyPayment_MarkPaid_, iInvoiceInternalKey_MonthlyPayment_MarkPaid, iItemId_MonthlyPayment_MarkPaid_2, bValue_MonthlyPayment_MarkPaid ? -1 : 0, bValue_MonthlyPayment_MarkPaid ? 0 : -1);
                        _mdb.ExecuteSQL(sDesc0);
                    }
                }

                // Only tablet-local mode replicates after the loop, and it does so once for all
                // records.
                if (_Token.eAppMode != AppMode.eTablet_Local) break;
                CDoRepl.ReplOnDiferentThread(_Token);

                break;


                // Field [0] is the employee type, sent as the filter of the service-workers report
                // with the current time as both dates.
                case "RptServiceWorkers":
                    short iEmployeeType_SW = 0;
                    try { iEmployeeType_SW = Convert.ToInt16(asParam[0]); }
                    catch { iEmployeeType_SW = 0; }

                    COpenRpts.OpenRpt(_Settings, "RptServiceWorkers", DateTime.Now, DateTime.Now, iEmployeeType_SW.ToString());
                    break;

                // Layout is [1] item id, [2] order id and [3] line type. The filter string is
                // "item;order;type", for example "12;345;0".
                case "btMoreExceptionalOrders":

                    int iItemId_MoreExcOrders = 0;
                    int iOrderId_MoreExcOrders = 0;
                    eOrderLineType_t eLineType_MoreExcOrders = eOrderLineType_t.eReservation;

                    try { iItemId_MoreExcOrders = Convert.ToInt16(asParam[1]); }
                    catch { iItemId_MoreExcOrders = 0; }
                    try { iOrderId_MoreExcOrders = Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { eLineType_MoreExcOrders = (eOrderLineType_t)Convert.ToInt32(asParam[3]); }
                    catch { }

                    COpenRpts.OpenRpt(_Settings, "RptResLines_AsIs", DateTime.Now, DateTime.Now, iItemId_MoreExcOrders.ToString() + ";" + iOrderId_MoreExcOrders.ToString() + ";" + Convert.ToInt32(eLineType_MoreExcOrders).ToString());
                    break;

                // Same three values as the exceptional-orders report but starting at field [0];
                // the rooming-list report gets "item;order;type".
                case "RptRoomingList":

                    int iItemId_Rom = 0;
                    int iOrderId_Rom = 0;
                    eOrderLineType_t eLineType_Rom = eOrderLineType_t.eReservation;

                    try { iItemId_Rom = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_Rom = 0; }
                    try { iOrderId_Rom = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLineType_Rom = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }

                    COpenRpts.OpenRpt(_Settings, "RoomingList", DateTime.Now, DateTime.Now, iItemId_Rom.ToString() + ";" + iOrderId_Rom.ToString() + ";" + Convert.ToInt32(eLineType_Rom).ToString());
                    break;

                // Limited head-reception users are refused before anything is parsed.
                case "btRoomingList":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    int iOrderId_RomeList = 0;
                    eOrderLineType_t eLineType_RomeList = eOrderLineType_t.eReservation;
                    short iItemId_RomeList = 0;

                    try { iItemId_RomeList = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_RomeList = 0; }

                    // When field [0] holds a positive item id, the layout is [0] item, [1] order,
                    // [2] type. Otherwise every field is shifted by one: "0;12;345;0" reads item
                    // 12, order 345, type 0.
                    if (iItemId_RomeList > 0)
                    {
                        try { iOrderId_RomeList = Convert.ToInt32(asParam[1]); }
                        catch { }
                        try { eLineType_RomeList = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                        catch { }
                    }
                    else
                    {
                        try { iItemId_RomeList = Convert.ToInt16(asParam[1]); }
                        catch { iItemId_RomeList = 0; }
                        try { iOrderId_RomeList = Convert.ToInt32(asParam[2]); }
                        catch { }
                        try { eLineType_RomeList = (eOrderLineType_t)Convert.ToInt32(asParam[3]); }
                        catch { }
                    }

                    // The rooming-list form is opened non-modally with the parsed item, order and
                    // line type.
                    EZResMgr.Forms.RoomingList frmRoomingList = new EZResMgr.Forms.RoomingList(_Token, iItemId_RomeList, iOrderId_RomeList, eLineType_RomeList, _mdb);
                    frmRoomingList.Show();

                    break;


                // Layout is [0] item, [1] order, [2] line, [3] slip data, [4] passed through
                // unchanged, [5] client and [6] action text. Fields [3], [4] and [6] are
                // unguarded, so fewer than seven fields aborts the case.
                case "Print_ExtraSlip":

                    int iOrderId_Slip = 0;
                    int iLineId_Slip = 0;

                    short iItemId_Slip = 0;

                    short iClientId_Slip = 0;
                    string sActionDesc_Slip = "";
                    string sData_Slip = "";

                    try { iItemId_Slip = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_Slip = 0; }

                    try { iOrderId_Slip = Convert.ToInt32(asParam[1]); }
                    catch { iOrderId_Slip = 0; }
                    try { iLineId_Slip = Convert.ToInt32(asParam[2]); }
                    catch { }

                    sData_Slip = asParam[3];

                    try { iClientId_Slip = Convert.ToInt16(asParam[5]); }
                    catch { iClientId_Slip = 0; }

                    sActionDesc_Slip = asParam[6];

                    // The item comes from the token's item cache; the result is passed to the
                    // print routine as-is.
                    CItem oItem_Slip = _Token.GetItem(iItemId_Slip);

                    CPrintingProcs.PosPrint_ExtraSlip(_Token, _mdb, oItem_Slip, iOrderId_Slip, iLineId_Slip, sData_Slip, asParam[4], iClientId_Slip, sActionDesc_Slip, _Token.eLang);
                    
                    break;

                // Prints a service voucher. Note the order differs from most cases: [0] item, [1]
                // line id, [2] order id and [3] line type.
                case "PrintBon":

                    int iOrderId_Ser = 0;
                    int iLineId_Ser = 0;
                    eOrderLineType_t eLType_Ser = eOrderLineType_t.eReservation;

                    short iItemId_Ser = 0;

                    try { iItemId_Ser = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_Ser = 0; }

                    try { iLineId_Ser = Convert.ToInt32(asParam[1]); }
                    catch { iLineId_Ser = 0; }
                    try { iOrderId_Ser = Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { eLType_Ser = (eOrderLineType_t)Convert.ToInt32(asParam[3]); }
                    catch { }

                    // The client is found from the order, and its language decides the voucher
                    // language on both print paths.
                    int iClientId_Ser = _Settings.mdb.iClientIdByOrderId(iItemId_Ser, iOrderId_Ser, eLType_Ser);


                    CItem oItem = _Token.GetItem(iItemId_Ser);

                    short iLang_Bon = _mdb.iClientLang(iItemId_Ser, iClientId_Ser);

                    bool bPosPrinter = false;
                    // A failure reading the print settings counts as "no POS printer", so the HTML
                    // path is used.
                    try { bPosPrinter = _Token.PrintSettings.bPosPrinter; }
                    catch { }
                    if (bPosPrinter)
                    {
                        CPrintingProcs.PosPrint_ExtraBon(_Token, _mdb, oItem, iOrderId_Ser, iLineId_Ser, eLType_Ser, (eLang_t)iLang_Bon);
                    }
                    else
                    {


                        string sXmlRpt_Bon = EZResMgr.CData.xmlBon(_Token, _mdb, oItem, iLineId_Ser, (eLang_t)iLang_Bon);
                        string sRptName = _mdb.Translate("Bon", _Token.eLang);

                        // Both tags are inserted right after "<NewDataSet>", so the iLang element
                        // inserted second ends up before sRptName in the XML.
                        sXmlRpt_Bon = sXmlRpt_Bon.Replace("<NewDataSet>", "<NewDataSet><sRptName>" + sRptName + "</sRptName>");
                        sXmlRpt_Bon = sXmlRpt_Bon.Replace("<NewDataSet>", "<NewDataSet><iLang>" + iLang_Bon + "</iLang>");

                        frmSimpleHtml frmBon = new frmSimpleHtml(_Token);

                        frmBon.sTitle = _mdb.Translate("Bon", _Token.eLang);
                        frmBon.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Bon.xsl");
                        frmBon.sXML = sXmlRpt_Bon;
                        frmBon.LoadHtml(500, 360, _Settings.mdb);
                        frmBon.eType = eSimpleHtml_t.eSimpleHtml_Print;
                        frmBon.bIsNotDialog = true;
                        frmBon.Show();
                        frmBon.Activate();
                    }

                    // On a tablet the voucher is marked printed on the server as well. The local
                    // Adds row is always updated with bBonPrinted = 1 and a "yyyy-MM-dd HH:mm"
                    // dtRepl stamp.
                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        CWebService oWebService_Bon = new CWebService(_Token);
                        oWebService_Bon.SetExtraBonPrinted(iItemId_Ser, iLineId_Ser);
                    }
                    sDesc0 = "update Adds set bBonPrinted = 1, dtRepl = '{2}' where iItemId = {0} and iLineId = {1}";
                    sDesc0 = string.Format(sDesc0, iItemId_Ser, iLineId_Ser, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    _mdb.ExecuteSQL(sDesc0);

                    break;

                // Layout is [0] item, [1] line id, [2] order id and [3] line type, the same order
                // as PrintBon.
                case "PrintTicket":

                    int iOrderId = 0;
                    int iLineId = 0;
                    eOrderLineType_t eLType = eOrderLineType_t.eReservation;

                    short iItemId = 0;

                    try { iItemId = Convert.ToInt16(asParam[0]); }
                    catch { iItemId = 0; }

                    try { iLineId = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { iOrderId = Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { eLType = (eOrderLineType_t)Convert.ToInt32(asParam[3]); }
                    catch { }

                    _Settings.mdb.iClientIdByOrderId(iItemId, iOrderId, eLType);

                    CItem oItemTicket = _Token.GetItem(iItemId);

                    // Tickets are printed only when the data layer returns a non-empty list. The
                    // web service is passed to the ticket printer only on a tablet.
                    List<EZResMgr.CBon_PrnFlightTicket> lstTickets = EZResMgr.CData.lstFlightTicket(_Token, _mdb, oItemTicket, iLineId, _Token.eLang);
                    if (lstTickets != null && lstTickets.Count > 0) 
                    {
                        CWebService oWebService = null;
                        if (_Token.eAppMode == AppMode.eTablet_Local) oWebService = new CWebService(_Token);
                        new CEPosTicketPrinter(_Token, _mdb, oWebService, oItemTicket.iItemId, _Token.eLang, lstTickets).PrnFlightTicket();
                    }
                    // The line is marked printed on the server (tablet only) and locally in Adds
                    // even when there were no tickets to print.
                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        CWebService oWebService_Ticket = new CWebService(_Token);
                        oWebService_Ticket.SetExtraBonPrinted(iItemId, iLineId);
                    }
                    sDesc0 = "update Adds set bBonPrinted = 1, dtRepl = '{2}' where iItemId = {0} and iLineId = {1}";
                    sDesc0 = string.Format(sDesc0, iItemId, iLineId, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    _mdb.ExecuteSQL(sDesc0);

                    break;

                // Layout is [1] item, [2] order id and [3] client id. The item is taken from the
                // token cache and loaded from the database when the cache has none.
                case "btMoreMarketingLines":

                    short iItemId_Mrk = 0;
                    int iOrderId_Mrk = 0;
                    int iClientId_Mrk = 0;

                    try { iItemId_Mrk = Convert.ToInt16(asParam[1]); }
                    catch { iItemId_Mrk = 0; }
                    try { iOrderId_Mrk = Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { iClientId_Mrk = Convert.ToInt32(asParam[3]); }
                    catch { }

                    CItem oItem_Mrk = _Token.GetItem(iItemId_Mrk);
                    if (oItem_Mrk == null)
                    {
                        oItem_Mrk = _mdb.GetItem(iItemId_Mrk);
                    }


                    // The marketing form is opened under the item's parent item.
                    EZResMgr.Forms.Marketing frmMrk = new EZResMgr.Forms.Marketing(_Token, _mdb, oItem_Mrk.iParentItemId);
                    // The client id is used when positive; otherwise the order id field is passed
                    // in its place.
                    frmMrk.iClientId = iClientId_Mrk > 0 ? iClientId_Mrk : iOrderId_Mrk;
                    frmMrk.ShowDialog();
                    break;

                // Deletes a report header. Field [0] is the item and [1] the internal key, both
                // unguarded; ToInt16 limits the key to 32767 even though it is stored in an int.
                case "DelKupaRpt":
                    int iInternalKey = 0;
                    short iSerItemId = Convert.ToInt16(asParam[0]);
                    iInternalKey = Convert.ToInt16(asParam[1]);

                    CKupaRptHeader zKR = new CKupaRptHeader();
                    zKR._mdb = _Settings.mdb;
                    zKR.LoadFromDB(iSerItemId, iInternalKey);
                    // The web service is attached before Del only on a tablet, so the delete also
                    // goes through it there.
                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        zKR._Service = new CWebService(_Token);
                    }
                    zKR.Del();

                    if (_Token.eAppMode != AppMode.eTablet_Local) break;
                    CDoRepl.ReplOnDiferentThread(_Token);

                    break;

                // Same key fields as DelKupaRpt. The report XML gets a translated sRptName element
                // and is shown non-modally.
                case "btShowKupaRpt":

                    int iInternalKey_KR = 0;
                    short iSerItemId_KR = Convert.ToInt16(asParam[0]);
                    iInternalKey_KR = Convert.ToInt16(asParam[1]);

                    CKupaRptHeader zKR_KR = new CKupaRptHeader();
                    zKR_KR._mdb = _Settings.mdb;
                    zKR_KR.LoadFromDB(iSerItemId_KR, iInternalKey_KR);
                    string sXmlRpt_KR = zKR_KR.sXML(_Token);
                    string sRptName_KR = _mdb.Translate("KupaRpt", _Token.eLang);
                    sXmlRpt_KR = sXmlRpt_KR.Replace("<NewDataSet>", "<NewDataSet><sRptName>" + sRptName_KR + "</sRptName>");

                    frmSimpleHtml frm_KR = new frmSimpleHtml(_Token);
                    frm_KR.sTitle = _mdb.Translate("KupaRpt", _Token.eLang);
                    frm_KR.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "KupaRpt.xsl");
                    frm_KR.sXML = sXmlRpt_KR;

                    frm_KR.LoadHtml(500, 360, _Settings.mdb);
                    frm_KR.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    frm_KR.bIsNotDialog = true;
                    frm_KR.Show();
                    // The window is shown, and after a 200 ms pause on this UI thread it is
                    // activated so it comes to the front.
                    System.Threading.Thread.Sleep(200);
                    frm_KR.Activate();
                    break;

                // Field [0] is the deposit invoice id (0 if missing). The deposit lines are loaded
                // under the station's invoice item and iHPIndex.
                case "btShowDeposit":

                    int iInvoiceId_Dep = 0;
                    try { iInvoiceId_Dep = Convert.ToInt32(asParam[0]); }
                    catch { iInvoiceId_Dep = 0; }

                    frmSimpleHtml frmDeposit_ = new frmSimpleHtml(_Token);

                    frmDeposit_.sTitle = _mdb.Translate("Deposit2", _Token.eLang);
                    frmDeposit_.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Deposit.xsl");

                    short iParamHP_Dep = 0;
                    try { iParamHP_Dep = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex")); }
                    catch { }

                    DataSet zDep_Temp = CLocalMdb.dsDeposit(_Token, _mdb, _Token.bHeadOffice, _Token.iInvoiceItemId, _Token.iItemId, iInvoiceId_Dep, iParamHP_Dep);
                    // The window title plus " - " and the deposit number become the heading inside
                    // the XML.
                    string sTemp = CXmls.xmlDepositLines(_Token.Item.iInvoiceItemId, _mdb, zDep_Temp, true, frmDeposit_.sTitle + " - " + iInvoiceId_Dep);
                    
                    string sAccountDetails = _mdb.GetParam(_Token.iInvoiceItemId, "BankAccount");
                    // Each injected element goes right after "<NewDataSet>", so the currency
                    // element inserted last appears first, then iLang, then sAccountDetails.
                    sTemp = sTemp.Replace("<NewDataSet>", "<NewDataSet><sAccountDetails>" + sAccountDetails + "</sAccountDetails>");

                    sTemp = sTemp.Replace("<NewDataSet>", "<NewDataSet><iLang>" + ((int)_Token.eLang) + "</iLang>");

                    // The currency short name is added only when the country currency id is above
                    // 10.
                    if (_Token.iCountryCurrency > 10)
                    {
                        string sCyrrency = "";
                        sDesc0 = "select sShortDesc from Currencies where iItemId = " + _Token.iItemId + " and iCurrencyId = " + _Token.iCountryCurrency;
                        sCyrrency = _mdb.ExecuteScaler(sDesc0);
                        sTemp = sTemp.Replace("<NewDataSet>", "<NewDataSet><sCurrencyShortDesc>" + sCyrrency + "</sCurrencyShortDesc>");
                    }
                    
                    frmDeposit_.sXML = sTemp;
                    frmDeposit_.LoadHtml(500, 360, _mdb);

                    ((System.Windows.Forms.Form)frmDeposit_).ShowDialog((IWin32Window)_Form1);
                    break;


                // Field [1] is the coupon item and [2] the coupon key, both unguarded. The coupon
                // is loaded before its XML and guest client are read.
                case "btPrintDynamicCoupon":


                    short iItemId_PrnDynCpn = 0;
                    int iInternalKey_PrnDynCpn = 0;

                    iItemId_PrnDynCpn = Convert.ToInt16(asParam[1]);
                    iInternalKey_PrnDynCpn = Convert.ToInt32(asParam[2]);


                    CDynamicCoupon oDynamicCoupon = new CDynamicCoupon();
                    oDynamicCoupon._mdb = _mdb;
                    oDynamicCoupon.iCouponItemId = iItemId_PrnDynCpn;
                    oDynamicCoupon.iCouponInternalKey = iInternalKey_PrnDynCpn;
                    oDynamicCoupon.LoadFromDB(); 
                    
                    string sXmlRptDynamicCouponv = oDynamicCoupon.sXML(_Token);
                    int iGuestClientId = oDynamicCoupon.iGuestClientId;
                    // The guest client's language sets both the window title and the XSL, not the
                    // station language.
                    short iLang = _mdb.iClientLang(iItemId_PrnDynCpn, iGuestClientId);
                    frmSimpleHtml htmCoupon = new frmSimpleHtml(_Token);
                    htmCoupon.sTitle = _mdb.Translate("Coupon", (eLang_t)iLang);
                    htmCoupon.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, (eLang_t)iLang, "Coupon.xsl");

                    string sCouponEmailAdd = "";
                    // A failure looking up the guest's address leaves the recipient empty rather
                    // than ending the case.
                    try
                    {
                        sCouponEmailAdd = _mdb.sEmailAdd(iItemId_PrnDynCpn, iGuestClientId);
                    }
                    catch
                    {

                    }
                    htmCoupon.sEmailAdd = sCouponEmailAdd;
                    htmCoupon.sXML = sXmlRptDynamicCouponv;
                    htmCoupon.LoadHtml(500, 360, _Settings.mdb);

                    string sBCC = null;
                    // When the coupon has a guest, that guest's address is also placed in sCC, but
                    // only if it is non-empty.
                    if (oDynamicCoupon.iGuestClientId > 0)
                    {
                        sBCC = _mdb.sEmailAdd(iItemId_PrnDynCpn, oDynamicCoupon.iGuestClientId);
                    }
                    if (sBCC != null && sBCC.Length > 0)
                    {
                        htmCoupon.sCC = sBCC;
                    }

                    htmCoupon.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    htmCoupon.bIsNotDialog = true;
                    htmCoupon.Show();

                    // Restores the main form cursor after the coupon window is shown.
                    _Form1.Cursor = Cursors.Default;

                    break;

                // Here the whole sParam, not a split field, is the printer name. Failures are
                // logged and the case ends quietly.
                case "SetDefalutPrinter":

                    try
                    {
                        CMisc2.SetDefaultPrinter(sParam);
                    }
                    catch(Exception exc)
                    {
                        CLogger.LogErr("Form1.SetDefalutPrinter", exc);
                    }

                    break;

                // Layout is [0] '~'-separated To addresses, [1] '~'-separated BCC addresses, [2]
                // mail type, [3] item, [4] guest client, [5] send status and [6] optional CC-only
                // flag. Fields [0] to [5] are unguarded.
                case "LogMailSend":

                    string[] asToAdds = asParam[0].Split(Convert.ToChar("~"));
                    string[] asBCC = asParam[1].Split(Convert.ToChar("~"));

                    eMailType_t eTypeMail = (eMailType_t)Convert.ToInt32(asParam[2]);
                    short iItemId_Used = Convert.ToInt16( asParam[3]);
                    int iGuestClientId_Used = Convert.ToInt32(asParam[4]);
                    eSendMailStatus_t oEnumSendMailStatus = (eSendMailStatus_t)Convert.ToInt32( asParam[5]);
                    bool bIsCCOnly = false;

                    try { bIsCCOnly = Convert.ToBoolean(asParam[6]); }
                    catch { }

                    // Splitting an empty field gives one empty entry, which is skipped, so an
                    // empty list logs nothing. To addresses are logged under the passed item.
                    for (int i = 0; i < asToAdds.Length; i++)
                    {
                        string sToAdd = asToAdds[i];
                        if (sToAdd != null && sToAdd.Length > 0)
                        {
                            _mdb.LogMailSend(_Token, iItemId_Used, 0, sToAdd, eTypeMail, iGuestClientId_Used, oEnumSendMailStatus, bIsCCOnly);
                        }
                    }
                    // BCC addresses are logged under the token's parent item instead of the passed
                    // item.
                    for (int i = 0; i < asBCC.Length; i++)
                    {
                        string sBBcc = asBCC[i];
                        if (sBBcc != null && sBBcc.Length > 0)
                        {
                            _mdb.LogMailSend(_Token, _Token.iParentItemId, 0, sBBcc, eTypeMail, iGuestClientId_Used, oEnumSendMailStatus, bIsCCOnly);
                        }
                    }
                    break;


                // Shows the outcome of a mail send. Field [0] is the status; field [1], when
                // present, is extra error text placed above the standard message with a blank line
                // between them.
                case "SendMailRetVal":

                    if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                    {
                        CLogger.LogErr(string.Format("6699 SendMailRetVal"));
                    }


                    eSendMailStatus_t eSendMailStatus = (eSendMailStatus_t)Convert.ToInt32(asParam[0]);
                    string sEmailError_Extended = "";
                    if (asParam.Length > 1)
                    {
                        try
                        {
                            sEmailError_Extended = asParam[1];
                        }
                        catch
                        {
                        }
                    }
                    // Success shows message 22, retry-later 56 and date-limit 66; every other
                    // status shows message 19. The numbered trace logs run only for the two item
                    // ids tested or in safe mode.
                    if (eSendMailStatus == eSendMailStatus_t.eSendMailStatus_Success)
                    {
                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 1"));
                        }

                        CMsg.Show(_Form1, _Token, (sEmailError_Extended.Length > 0 ? sEmailError_Extended + "\n\n" : "") + _mdb.Msg(22, _Token.eLang),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 2"));
                        }
                    }
                    else if (eSendMailStatus == eSendMailStatus_t.eSendMailStatus_Fail_RetryLater)
                    {

                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 3"));
                        }

                        CMsg.Show(_Form1, _Token, (sEmailError_Extended.Length > 0 ? sEmailError_Extended + "\n\n" : "") + _mdb.Msg(56, _Token.eLang),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);


                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 4"));
                        }

                    }
                    else if (eSendMailStatus == eSendMailStatus_t.eSendMailStatus_DateLimit)
                    {

                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 5"));
                        }


                        CMsg.Show(_Form1, _Token, (sEmailError_Extended.Length > 0 ? sEmailError_Extended + "\n\n" : "") + _mdb.Msg(66, _Token.eLang),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);

                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 6"));
                        }

                    }
                    else
                    {

                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 7"));
                        }

                        CMsg.Show(_Form1, _Token, (sEmailError_Extended.Length > 0 ? sEmailError_Extended + "\n\n" : "") + _mdb.Msg(19, _Token.eLang),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);

                        if (_Token.iItemId == 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                        {
                            CLogger.LogErr(string.Format("6699 SendMailRetVal 8"));
                        }

                    }

                    break;


                // Field [0] is the serialized coupon selection and [1] the chosen client. The
                // invoice form opens modally, so the code below waits for it to close.
                case "btCoupons_CreateInvoice":
                    {

                        CCouponInvoiceList lstSelected = new CCouponInvoiceList(_Token, _mdb, (CWebService)null);
                        lstSelected.FromString(asParam[0]);
                        int iChoosenClientId = 0;
                        try
                        {
                            iChoosenClientId = Convert.ToInt32(asParam[1]);
                        }
                        catch { }
                        EZInvoice.frmInvoice frmCoupons_CreateInvoice = new EZInvoice.frmInvoice(true, _Token, _mdb, _Token.iInvoiceItemId, EZInvoice.eFrmInvoice_LoadingType_t.eCouponsList, lstSelected.lst, iChoosenClientId, eAttribution_t.eClientCoupon);
                        frmCoupons_CreateInvoice.ShowDialog();

                        // Replication is started after an OK result in every app mode, not only on
                        // a tablet.
                        if (frmCoupons_CreateInvoice.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            CDoRepl.ReplOnDiferentThread(_Token);
                        }
                        // The coupons report reopens only when field [2] parsed to a date later
                        // than the fixed default. If [3] fails, the end date keeps the default
                        // value.
                        DateTime dAsOfDate = Convert.ToDateTime("2001-01-01");
                        DateTime dtCouponUsedEnd = dAsOfDate;
                        try
                        {
                            dAsOfDate = Convert.ToDateTime(asParam[2]);
                            dtCouponUsedEnd = Convert.ToDateTime(asParam[3]);
                        }
                        catch { }
                        if (dAsOfDate > Convert.ToDateTime("2001-01-01"))
                        {
                            COpenRpts.OpenRpt(_Token, _mdb, "Coupons", dAsOfDate, dtCouponUsedEnd);
                        }

                    }
                    break;

                // Field [0] lists '~'-separated owner invoice lines. Each is parsed by
                // CPropertyOwner_ForInvoice_Line.FromString, and [1] is the chosen client.
                case "btMonthlyPropertyOwner_CreateInvoice":
                {
                    string[] asAddLines = asParam[0].Split(Convert.ToChar("~"));
                    ArrayList arLst = new ArrayList();
                    for (int i = 0; i < asAddLines.Length; i++)
                    {
                        CPropertyOwner_ForInvoice_Line item = new CPropertyOwner_ForInvoice_Line();
                        
                        item.FromString(asAddLines[i]);

                        arLst.Add(item);
                    }

                    int iChoosenClientId = 0;
                    try
                    {
                        iChoosenClientId = Convert.ToInt32(asParam[1]);
                    }
                    catch { }


                    // Unlike the coupons case, this invoice form is non-modal and nothing runs
                    // after it closes.
                    EZInvoice.frmInvoice frmMonthlyPropertyOwner_CreateInvoice = new EZInvoice.frmInvoice(false, _Token, _mdb, _Token.iInvoiceItemId, EZInvoice.eFrmInvoice_LoadingType_t.ePropertyOwnerInvoice, arLst, iChoosenClientId, eAttribution_t.eMonthlyPropertyOwner);
                    frmMonthlyPropertyOwner_CreateInvoice.Show();
                    break;
                }

                // Field [0] is passed to DataSet.ReadXml(string), which treats it as a file path
                // or URL of the XML, not the XML text. Field [1] plus ".csv" is the output file
                // name.
                case "ExportToExcel":

                    try
                    {
                        string sSrcXML = asParam[0];
                        string sFileName = asParam[1] + ".csv";
                        DataSet dsSrc = new DataSet();
                        dsSrc.ReadXml(sSrcXML);

                        CFileIO fileIO = new CFileIO();
                        string sPath2Destination = fileIO.DsToFileRPT(_Token, _mdb, sFileName, dsSrc);
                        // An empty path from DsToFileRPT means nothing was written. Otherwise
                        // message 88 is shown with @DirPath replaced by the output folder.
                        if (sPath2Destination != "")
                        {
                            CMsg.Show(_Token, _mdb.Msg(88, _Token.eLang).Replace("@DirPath", sPath2Destination), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                        }
                    }
                    catch (Exception exc)
                    {
                        CLogger.LogErr("form1.ExportToExcel", exc);
                    }
                    break;

                // Layout is [0] item, [1] order, [2] line type and [3] callback key. The order row
                // supplies the client used for phone numbers, language and name.
                case "SendSMS":
                    short iItemId_SendSMS = 0;
                    int iOrderId_SendSMS = 0;
                    int iClientId_SendSMS = 0;
                    eOrderLineType_t eLineType_SendSMS = eOrderLineType_t.eReservation;
                    int iCallBackInternalKey_SendSMS = 0;

                    try { iItemId_SendSMS = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_SendSMS = 0; }

                    try { iOrderId_SendSMS = Convert.ToInt32(asParam[1]); }
                    catch { }

                    try { eLineType_SendSMS = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }

                    try { iCallBackInternalKey_SendSMS = Convert.ToInt32(asParam[3]); }
                    catch { }

                    sDesc0 = String.Format(@"select iClientId, iCurrency, dtStart, cPrice, sCheckInTime, iResMode from Orders where iItemId = {0} and iOrderId = {1} and iLineType = {2}", iItemId_SendSMS, iOrderId_SendSMS, (int)eLineType_SendSMS);
                    DataSet zOrder = _mdb.ds(sDesc0);

                    // Only iClientId_SendSMS is used after this block; if the order row is missing
                    // it stays 0.
                    try
                    {
                        iClientId_SendSMS = Convert.ToInt32(zOrder.Tables[0].Rows[0]["iClientId"]);
                        short iCurrency = Convert.ToInt16(zOrder.Tables[0].Rows[0]["iCurrency"]);
                        DateTime dtStart_SendSMS = Convert.ToDateTime(zOrder.Tables[0].Rows[0]["dtStart"]);
                        decimal cPrice_SendSMS = Convert.ToDecimal(zOrder.Tables[0].Rows[0]["cPrice"]);
                        string sCheckInTime = zOrder.Tables[0].Rows[0]["sCheckInTime"].ToString();
                        int iResMode_SendSMS = Convert.ToInt32(zOrder.Tables[0].Rows[0]["iResMode"]);
                    }
                    catch
                    {
                        DateTime dtStart_SendSMS = Convert.ToDateTime("2001-01-01");
                    }

                    // InputForm
                    SimpleInput htmSendSMS = new SimpleInput(_Token, _mdb, _mdb.Translate("Tel", _Token.eLang) + ":");
                    htmSendSMS.Text = htmSendSMS.Name = "SMS";

                    // The client's phone numbers come back '~'-separated; null is treated as an
                    // empty list.
                    string sTels = CLocalMdb.sTelNums(_Token.Item.iParentItemId, iClientId_SendSMS, _mdb);

                    if (sTels == null) sTels = "";
                    string[] asTels = sTels.Split(Convert.ToChar("~"));
                    CSMS oSMS = null;
                    oSMS = new CSMS();
                    htmSendSMS.sInput_0 = "";
                    // The input is prefilled with the first number that passes CheckCellNo, trying
                    // entry 0 and then entry 1; otherwise it starts empty.
                    if (oSMS.CheckCellNo(asTels[0]))
                    {
                        htmSendSMS.sInput_0 = asTels[0];
                    }
                    else if (asTels.Length > 1 && oSMS.CheckCellNo(asTels[1]))
                    {
                        htmSendSMS.sInput_0 = asTels[1];
                    }

                    htmSendSMS.ShowDialog();

                    if (htmSendSMS.DialogResult != DialogResult.OK) break;

                    // Whatever the user typed becomes the only recipient.
                    asTels = new string[1];
                    asTels.SetValue(htmSendSMS.sInput_0, 0);

                    sDesc0 = "select iSMSCredit from Items where iItemId = " + _Token.iParentItemId;
                    // With fewer than 1 SMS credit on the parent item, message 383 is shown with
                    // @1 replaced by "0" and the method returns.
                    int iSMSCredits_Item = _mdb.ExecuteIntScalar(sDesc0);
                    if (iSMSCredits_Item < 1)
                    {
                        CMsg.Show(_Token, _mdb.Msg(383, _Token.eLang).Replace("@1", "0"), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Stop);
                        return;
                    }

                    // The typed number must also pass CheckCellNo before anything is sent.
                    if (!oSMS.CheckCellNo(asTels[0]))
                    {
                        CMsg.Show(_Token, _mdb.Translate("No.", _Token.eLang) + " " + _mdb.Translate("Not Valid", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Stop);
                        return;
                    }

                    string sCallBack = CLocalMdb.sGetCallBack(_mdb, _Token.iItemId);
                    if (sCallBack == null) sCallBack = "";

                    string sMessage = "";
                    eLang_t eLang__ = _Token.eLang;
                    try
                    {
                        // The SMS language is the client's, with the station language as fallback
                        // when the lookup throws.
                        eLang__ = (eLang_t)CLocalMdb.iClientLang(_Token.iItemId, iClientId_SendSMS, _mdb);
                    }
                    catch
                    {                        
                        eLang__ = _Token.eLang;
                    }

                    if(iSMSCredits_Item <= 0) break;

                    short iItemId_Branch_SMS = 0;
                    try
                    {
                        // The site is found from the lowest sub-item among the order's active
                        // lines (iLineStatus = 1), then that sub-item's branch. Any failure leaves
                        // branch 0, meaning "use the item name".
                        sDesc0 = "select min(iSubItemId) from Reservations  where iItemId = " + iItemId_SendSMS + " and iOrderId = " + iOrderId_SendSMS + " and iLineType = " + (int)eLineType_SendSMS + " and iLineStatus = 1";
                        int iAppSub_SMS = 0;
                        iAppSub_SMS = _mdb.ExecuteIntScalar(sDesc0);

                        sDesc0 = "select iItemBranchId from SubItems where iItemId = " + iItemId_SendSMS + " and iSubItemId = " + iAppSub_SMS;
                        iItemId_Branch_SMS = Convert.ToInt16(_mdb.ExecuteIntScalar(sDesc0));
                    }
                    catch { iItemId_Branch_SMS = 0; }


                    if (iItemId_Branch_SMS > 0)
                    {
                        int iItemBranchFlag = 0;
                        string sDesc2 = "select iFlag from ItemBranches where iItemId = " + iItemId_SendSMS + " and iItemBranchId = " + iItemId_Branch_SMS;
                        iItemBranchFlag = _mdb.ExecuteIntScalar(sDesc2);
                    }
                    sMessage = _mdb.Translate("hello", eLang__) + " ";
                    sMessage = sMessage + "@CLIENTNAME@,";
                    sMessage = sMessage + "<br />";
                    sMessage = sMessage + _mdb.Translate("received2", eLang__) + " ";
                    sMessage = sMessage + _mdb.Translate("Reservation", eLang__) + ": ";
                    sMessage = sMessage + "@RESID@ ";
                    sMessage = sMessage + _mdb.Translate("from", eLang__);
                    sMessage = sMessage + "@SITENAME@.";
                    sMessage = sMessage + "<br />";
                    sMessage = sMessage + _mdb.Translate("ViewOrder", eLang__) + ":";
                    sMessage = sMessage + "<br />";

                    // The SMS template is message 1163 in the client's language; its placeholders
                    // are filled below.
                    sMessage = _mdb.Msg(1163, eLang__);

                    CClientLight oClient_SMS = new CClientLight(_Token.GetItem(iItemId_SendSMS).iParentItemId, new CDBInterface(_mdb));
                    oClient_SMS.iClientId = iClientId_SendSMS;
                    // The client's full name replaces @CLIENTNAME@, with "&amp;" turned back into
                    // "&".
                    sMessage = sMessage.Replace("@CLIENTNAME@", oClient_SMS.sFullName.Replace("&amp;", "&"));

                    string sSiteName_SMS = "";
                    if (iItemId_Branch_SMS > 0)
                    {
                        sDesc0 = "select sName from ItemBranches where iItemId = " + iItemId_SendSMS + " and iItemBranchId = " + iItemId_Branch_SMS;
                        sSiteName_SMS = _mdb.ExecuteScaler(sDesc0);
                    }
                    // With no branch, or a branch with an empty name, the item name in the
                    // client's language is used.
                    if (string.IsNullOrEmpty(sSiteName_SMS)) sSiteName_SMS = _mdb.ItemName(iItemId_SendSMS, eLang__);
                    sMessage = sMessage.Replace("@SITENAME@", sSiteName_SMS);
                    sMessage = sMessage.Replace("@RESID@", iOrderId_SendSMS.ToString());
                    try
                    {
                        if (sMessage.Contains("@ITEMID@"))
                        {
                            sMessage = sMessage.Replace("@ITEMID@", iItemId_SendSMS.ToString());
                        }
                    }
                    catch
                    {
                    }

                    // The order link is appended last, after a "<br />" separator.
                    string sOrderUrl_SMS = new CSmsFriendlyLinkParams().OrderUrl(iItemId_SendSMS, iOrderId_SendSMS, (short)eLineType_SendSMS, iCallBackInternalKey_SendSMS);
                    sMessage = sMessage + "<br />";
                    sMessage = sMessage + sOrderUrl_SMS;

                    // A positive return from SendSMS counts as sent (message 22); zero or less
                    // shows message 19.
                    if (oSMS.SendSMS(_Token, _mdb, asTels, sCallBack, sMessage, _Token.Item.iParentItemId) > 0)
                    {
                        CMsg.Show(_Token, _mdb.Msg(22, _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        CMsg.Show(_Token, _mdb.Msg(19, _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Stop);
                    }

                    break;

                case "LoadMainToolBar":

                    _Form1.LoadMainToolBar();

                    break;

                    // Field [0] is cast straight to eWorkerType_t; an unparsable value gives type
                    // 0.
                    case "ServiceWorkersList":

                    short iEmployeeType_ServiceWorkersList = 0;

                    try { iEmployeeType_ServiceWorkersList = Convert.ToInt16(asParam[0]); }
                    catch { }

                    EZResMgr.Forms.ServiceWorkers serWor = new EZResMgr.Forms.ServiceWorkers(_Token, _mdb);
                    serWor.eWorkerType = (EZResMgr.Forms.eWorkerType_t)iEmployeeType_ServiceWorkersList;
                    serWor.ShowDialog();

                    break;


                // Field [0] is the item. Every active reservation line (iLineType 0, iStatus 1,
                // iLineStatus 1) ending today or later gets its automatic room cleanings
                // rescheduled.
                case "ReSchedCleanings":

                    short iItemId_ReSch = 0;

                    try { iItemId_ReSch = Convert.ToInt16(asParam[0]); }
                    catch { }

                    sDesc0 = "select iLineId from Reservations where iItemId = @iItemId and dtEnd >= '@dtNow' and iLineType = 0 and iStatus = 1 and iLineStatus = 1";
                    sDesc0 = sDesc0.Replace("@iItemId", iItemId_ReSch.ToString());
                    // Only the date part is used, so lines ending earlier today still count.
                    sDesc0 = sDesc0.Replace("@dtNow", dt.Now().ToString("yyyy-MM-dd"));
                    DataSet oResLines = _mdb.ds(sDesc0);

                    CSchedCleaningLines oSchedCleaningLines = new CSchedCleaningLines(_mdb);
                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        oSchedCleaningLines.Service = new CWebService(_Token);
                    }

                    // Lines are processed one by one; on a tablet each write also goes through the
                    // attached web service.
                    for (int i = 0; i < oResLines.Tables[0].Rows.Count; i++)
                    {
                        int iLineId_ = Convert.ToInt32(oResLines.Tables[0].Rows[i]["iLineId"]);
                        oSchedCleaningLines.SchedAutoRoomCleanings(iItemId_ReSch, iLineId_);
                    }
                    if (_Token.eAppMode != AppMode.eTablet_Local) break;
                    CDoRepl.ReplOnDiferentThread(_Token);

                    break;

                // Field [2] is the campaign. Field [3] is the channel only when there are exactly
                // six fields. The dates are always the last two fields, so five-field and
                // six-field layouts both work.
                case "btMoreMarketingMgr":

                    short iCampainId_Mrk = 0;
                    int iChanelId_Mrk = 0;

                    try { iCampainId_Mrk = Convert.ToInt16(asParam[2]); }
                    catch { }

                    if (asParam.Length == 6)
                    {
                        try { iChanelId_Mrk = Convert.ToInt32(asParam[3]); }
                        catch { }
                    }

                    // Bad or missing dates fall back to a fixed early start and a fixed late end,
                    // so the report is effectively unbounded.
                    try { dtStart = Convert.ToDateTime(asParam[asParam.Length - 2]); }
                    catch { dtStart = Convert.ToDateTime("2001-01-01"); }

                    try { dtEnd = Convert.ToDateTime(asParam[asParam.Length - 1]); }
                    catch { dtEnd = Convert.ToDateTime("2101-01-01"); }

                    COpenRpts.OpenRpt(_Settings, "RptMarketingLines", dtStart, dtEnd, iCampainId_Mrk.ToString() + ";" + iChanelId_Mrk.ToString());
                    break;


                // Field [2] is a status code; 90 and 91 mean reservations, and any other value is
                // cast directly to a line type. Dates come from the last two fields, like
                // btMoreMarketingMgr.
                case "btMoreOrdersMarketingMgr":

                    short iStatus = 0;

                    try { iStatus = Convert.ToInt16(asParam[2]); }
                    catch { }

                    if (asParam.Length == 6)
                    {
                        try { Convert.ToInt32(asParam[3]); }
                        catch { }
                    }
                   
                    try { dtStart = Convert.ToDateTime(asParam[asParam.Length - 2]); }
                    catch { dtStart = Convert.ToDateTime("2001-01-01"); }

                    try { dtEnd = Convert.ToDateTime(asParam[asParam.Length - 1]); }
                    catch { dtEnd = Convert.ToDateTime("2101-01-01"); }

                    string sRptName_MoreOrders = "RptOrders";
                    string sRptTitle_MoreOrders = (_mdb.Translate("RptOrders", _Token.eLang)) + " - " + _mdb.Translate("ByDtStart", _Token.eLang);
                    eOrderLineType_t eLineType_MoreOrders = eOrderLineType_t.eUnknown;

                    if (iStatus == 90 || iStatus == 91)
                    {
                        eLineType_MoreOrders = eOrderLineType_t.eReservation;
                    }
                    else
                    {
                        eLineType_MoreOrders = (eOrderLineType_t)iStatus;
                    }


                    // Orders are reported by start date for the token's item and branch, grouped
                    // by order.
                    DataSet dsOrders_MoreOrders = _mdb.dsOrdersRpt(_Token.bHeadOffice, _Token.iItemId, _Token.iItemBranchId, sRptName_MoreOrders, sRptTitle_MoreOrders, (int)eDateType_t.eByStart, dtStart, dtEnd, 0, 0, 0, RptOrders_ByWhat_e.ByOrder, eLineType_MoreOrders, "", "");

                    frmSimpleHtml htmSimpleRptOrders = new frmSimpleHtml(_Token);
                    htmSimpleRptOrders.sTitle = _mdb.Translate(sRptName_MoreOrders, _Token.eLang);
                    htmSimpleRptOrders.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sRptName_MoreOrders + ".xsl");

                    CXmlRpt_RptOrders myReport = new CXmlRpt_RptOrders();
                    myReport.iItemId = _Token.iItemId;
                    myReport.iInvoiceItemId = _Token.iInvoiceItemId;
                    myReport.dtStart = dtStart;
                    myReport.dtEnd = dtEnd;
                    myReport.mdb = _mdb;

                    htmSimpleRptOrders.dsData = dsOrders_MoreOrders;
                    htmSimpleRptOrders.XmlRptFactory = myReport;

                    htmSimpleRptOrders.bUseFilter3 = true;

                    htmSimpleRptOrders.sFilterName3 = "iClerkId";
                    htmSimpleRptOrders.AddFilterOption3 = "0," + _mdb.Translate("Clerk", _Token.eLang) + " " + _mdb.Translate("All", _Token.eLang);

                    // Adds one clerk filter option per active user of the real parent item, sorted
                    // by name.
                    DataSet oDSUsers = _mdb.ds("select iUserId, sFullName from Users as A where iItemId = " + _Token.iRealParentItemId + " and bActive = 1 Order By sFullName");
                    for (int i = 0; i < oDSUsers.Tables[0].Rows.Count; i++)
                    {
                        string sFilterOption = oDSUsers.Tables[0].Rows[i]["iUserId"].ToString() + ";" + oDSUsers.Tables[0].Rows[i]["sFullName"].ToString();
                        htmSimpleRptOrders.AddFilterOption3 = sFilterOption;
                    }

                    htmSimpleRptOrders.LoadHtml(500, 360, _mdb);
                    htmSimpleRptOrders.bIsNotDialog = true;

                    htmSimpleRptOrders.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    htmSimpleRptOrders.Show();
                    break;


                case "frmAddsPriceList":

                    COpenForms.OpenFrm(_Form1, _Settings, "frmAddsPriceList");
                    break;


                // The whole sParam is parsed as a boolean ("True"/"False", case-insensitive).
                // Anything else means a normal, non-forced refresh.
                case "OnReplBroughtData":

                    
                    bool bReset = false;
                    try
                    {
                        bReset = Convert.ToBoolean(sParam);
                    }
                    catch 
                    { 
                        bReset = false;
                    }

                    _Form1.OnReplBroughtData(new OnReplBroughtData() { Force = bReset });
                    break;

                // Field [1] is the board date (default now) and [2] whether to open it as a
                // dialog. The dialog variant uses a different form name so it can be open at the
                // same time as the normal one.
                case "btWorkersBoard":

                    DateTime dtDate_WorkersBoard;
                    bool bDialog_WorkersBoard;

                    try { Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { dtDate_WorkersBoard = Convert.ToDateTime(asParam[1]); }
                    catch { dtDate_WorkersBoard = dt.Now(); }
                    try { bDialog_WorkersBoard = Convert.ToBoolean(asParam[2]); }
                    catch { bDialog_WorkersBoard = false; }

                    string sFormName_WorkersBoard = bDialog_WorkersBoard ? "WorkersBoard_" : "WorkersBoard";

                    System.Windows.Forms.Form frmOpen_WorkersBoard = _Token.Forms.IsFormOpen(sFormName_WorkersBoard);
                    Forms.WorkersBoard frmWorkersBoard;
                    // A new board is shown modally or non-modally. An existing one just gets the
                    // new date, a refresh and focus.
                    if (frmOpen_WorkersBoard == null)
                    {
                        frmWorkersBoard = new Forms.WorkersBoard(_Settings, _mdb, bDialog_WorkersBoard);
                        frmWorkersBoard.Name = sFormName_WorkersBoard;
                        frmWorkersBoard.dtDate = dtDate_WorkersBoard;
                        if (bDialog_WorkersBoard)
                            frmWorkersBoard.ShowDialog();
                        else
                            frmWorkersBoard.Show();
                        break;
                    }

                    frmWorkersBoard = (Forms.WorkersBoard)frmOpen_WorkersBoard;
                    frmWorkersBoard.dtDate = dtDate_WorkersBoard;
                    frmWorkersBoard.RefreshDisplay();
                    frmWorkersBoard.Activate();
                    break;

                // Fields [0] item and [1] line id identify the notice passed to UpdNoticeJumped.
                case "UpdNoticeJumped":

                    short iItemId_NoticeJumped = 0;
                    int iLineId_NoticeJumped = 0;

                    try { iItemId_NoticeJumped = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iLineId_NoticeJumped = Convert.ToInt32(asParam[1]); }
                    catch { }

                    new CNotices(_Token, _Settings.mdb).UpdNoticeJumped(iItemId_NoticeJumped, iLineId_NoticeJumped);
                    break;

                case "UpdNoticeTiming":

                    short iItemId_NoticeTiming = 0;
                    int iLineId_NoticeTiming = 0;

                    try { iItemId_NoticeTiming = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iLineId_NoticeTiming = Convert.ToInt32(asParam[1]); }
                    catch { }

                    // The notice is postponed by 10 minutes and the time is written as zero-padded
                    // "HH:mm". For example 9:55 gives "10:05" and 8:03 gives "08:13".
                    DateTime dtNext_NoticeTiming = dt.Now();
                    dtNext_NoticeTiming = dtNext_NoticeTiming.AddMinutes(10);

                    string sHour_NoticeTiming = dtNext_NoticeTiming.Hour.ToString();
                    if (sHour_NoticeTiming.Length < 2) sHour_NoticeTiming = "0" + sHour_NoticeTiming;
                    string sMinute_NoticeTiming = dtNext_NoticeTiming.Minute.ToString();
                    if (sMinute_NoticeTiming.Length < 2) sMinute_NoticeTiming = "0" + sMinute_NoticeTiming;

                    new CNotices(_Token, _Settings.mdb).UpdNoticeTiming(iItemId_NoticeTiming, iLineId_NoticeTiming, dtNext_NoticeTiming, sHour_NoticeTiming + ":" + sMinute_NoticeTiming);
                    break;

                // Edits activity timings. Field [0] is the serialized activity list, [1]
                // attendant, [2] and [3] range dates (default now) and [4] order id (unguarded).
                // The _ByAttendant variant opens the attendant view instead of the activity view.
                case "btActivityTiming":
                case "btActivityTiming_ByAttendant":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    int iAttendantId_ActvTiming = 0;
                    DateTime dtStart_ActvTiming;
                    DateTime dtEnd_ActvTiming;

                    string sTimings_ActvTiming = asParam[0];
                    ClstActivities lstActivities_ActvTiming = new ClstActivities(RevDB);
                    lstActivities_ActvTiming.FromString(sTimings_ActvTiming);

                    try { iAttendantId_ActvTiming = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { dtStart_ActvTiming = Convert.ToDateTime(asParam[2]); }
                    catch { dtStart_ActvTiming = dt.Now(); }
                    try { dtEnd_ActvTiming = Convert.ToDateTime(asParam[3]); }
                    catch { dtEnd_ActvTiming = dt.Now(); }

                    eActvBooard_ViewType_t eViewType_ActvTiming = eActvBooard_ViewType_t.eByActivity;
                    if (sDesc == "btActivityTiming_ByAttendant") eViewType_ActvTiming = eActvBooard_ViewType_t.eByAttendant;

                    int iOrderId_ActvTiming = Convert.ToInt32(asParam[4]);
                    // iResMode is read by order id alone and from the first returned row. A
                    // missing order throws, and the outer catch logs it.
                    short iResMode_ActvTiming = Convert.ToInt16(_mdb.ds(string.Format("select iResMode from Orders where iOrderId = {0}", iOrderId_ActvTiming)).Tables[0].Rows[0]["iResMode"]);

                    // The extra's department, sub-department, description and default duration
                    // come from an English-language extras list of the list's item.
                    CExtra oExtra_ActvTiming = new CExtrasList(new CDBInterface(_mdb), lstActivities_ActvTiming.iItemId, 0, eLang_t.eLang_English).GetExtraBy_iExtraId((int)lstActivities_ActvTiming.iExtraId);

                    EZResMgr.Forms.ActivityTimingNew frmActivityTiming = null;
                    // Both views take the first line's start time, so an empty activity list
                    // throws. Res mode 7 widens the range to DateTime.MinValue through MaxValue
                    // instead of the passed dates.
                    if (eViewType_ActvTiming == eActvBooard_ViewType_t.eByAttendant)
                    {
                        EZResMgr.Forms.ActivityTimingWorkersView oWorkersView = new EZResMgr.Forms.ActivityTimingWorkersView(_mdb, _Token, lstActivities_ActvTiming.iItemId, iOrderId_ActvTiming,
                            lstActivities_ActvTiming.lst[0].dtStart, (short)iAttendantId_ActvTiming, lstActivities_ActvTiming.iAddsLineId, 0, lstActivities_ActvTiming.iExtraId,
                            oExtra_ActvTiming.iDeptId, oExtra_ActvTiming.iSubDeptId, oExtra_ActvTiming.sDesc, oExtra_ActvTiming.iActivityDefaultDuiration,
                            iResMode_ActvTiming == 7 ? DateTime.MinValue : dtStart_ActvTiming, iResMode_ActvTiming == 7 ? DateTime.MaxValue : dtEnd_ActvTiming,
                            iResMode_ActvTiming, (EZResMgr.Forms.Activity)null);
                        frmActivityTiming = new EZResMgr.Forms.ActivityTimingNew(oWorkersView);
                        oWorkersView.Parent = frmActivityTiming;
                    }
                    else
                    {
                        EZResMgr.Forms.ActivityTimingView oTimingView = new EZResMgr.Forms.ActivityTimingView(_mdb, _Token, lstActivities_ActvTiming.iItemId, iOrderId_ActvTiming,
                            lstActivities_ActvTiming.lst[0].dtStart, (short)iAttendantId_ActvTiming, lstActivities_ActvTiming.iAddsLineId, 0, lstActivities_ActvTiming.iExtraId,
                            oExtra_ActvTiming.iDeptId, oExtra_ActvTiming.iSubDeptId, oExtra_ActvTiming.sDesc, oExtra_ActvTiming.iActivityDefaultDuiration,
                            iResMode_ActvTiming == 7 ? DateTime.MinValue : dtStart_ActvTiming, iResMode_ActvTiming == 7 ? DateTime.MaxValue : dtEnd_ActvTiming,
                            iResMode_ActvTiming, (EZResMgr.Forms.Activity)null);
                        frmActivityTiming = new EZResMgr.Forms.ActivityTimingNew(oTimingView);
                        oTimingView.Parent = frmActivityTiming;
                    }

                    frmActivityTiming.ShowDialog((IWin32Window)_Form1);
                    if (frmActivityTiming.DialogResult != DialogResult.OK) break;

                    string sNewTimings_ActvTiming = frmActivityTiming.TimingsAsString;
                    // Cancelling, or returning the same serialized string, leaves without writing
                    // anything.
                    if (sNewTimings_ActvTiming == sTimings_ActvTiming) break;

                    lstActivities_ActvTiming.FromString(sNewTimings_ActvTiming);
                    lstActivities_ActvTiming.DBInterface = RevDB;
                    // The edited list is reparsed and saved through RevDB, which goes through the
                    // web service on a tablet.
                    lstActivities_ActvTiming.InsUpd();

                    for (int i = 0; i < lstActivities_ActvTiming.lst.Count; i++)
                    {
                        CActivityLine oLine_ActvTiming = (CActivityLine)lstActivities_ActvTiming.lst[i];
                        // In client mode each saved line is marked dirty in the local activity
                        // cache under its position in the list.
                        if (_Token.eAppMode == AppMode.eClient)
                        {
                            ((CCash)_Token.Cash).Activities.MarkDirty(oLine_ActvTiming.iItemId, oLine_ActvTiming.iAddsLineId, (short)i, oLine_ActvTiming.dtStart);
                        }
                    }

                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        // On a tablet only the Activities table is replicated, from one minute
                        // before now.
                        CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Activities", DateTime.Now.AddMinutes(-1));
                    }

                    // Both boards are flagged for refresh, and a forced data-changed notice is
                    // sent so open views reload.
                    _Token.MyPages.ActvAirPortBoard.bNeedRefreshDisply = true;
                    _Token.MyPages.ActivityBoard.bNeedRefreshDisply = true;
                    _Form1.OnReplBroughtData(new OnReplBroughtData() { Force = true });
                    break;

                // Deletes activity timings by setting quantity to 0. The _ThisOneOnly variant
                // never asks about the rest of the series.
                case "btDeleteActivityTiming":
                case "btDeleteActivityTiming_ThisOneOnly":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    bool bThisOneOnly_DelActv = sDesc.IndexOf("ThisOneOnly") > -1;
                    string sTimings_DelActv = asParam[0];

                    ClstActivities lstActivities_DelActv = new ClstActivities(RevDB);
                    lstActivities_DelActv.FromString(sTimings_DelActv);
                    // The first parsed line is captured before LoadFromDB, so it stays the line
                    // from the parameter however the list is reloaded.
                    CActivityLine oLine_DelActv = (CActivityLine)lstActivities_DelActv.lst[0];
                    lstActivities_DelActv.LoadFromDB(lstActivities_DelActv.iItemId, lstActivities_DelActv.iAddsLineId);

                    // For a series of more than one line, message 199 asks whether to cancel the
                    // whole series.
                    if (lstActivities_DelActv.lst.Count > 1 && !bThisOneOnly_DelActv)
                    {
                        bool bPastLines_DelActv = false;
                        if (CMsg.Show(_Token, _mdb.Msg(199, _Token.eLang), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            foreach (CActivityLine oLine_DelAll in lstActivities_DelActv.lst)
                            {
                                // Only lines starting today or later are zeroed. Earlier lines are
                                // left as they are, and message 338 reports that some were kept.
                                if (oLine_DelAll.dtStart >= Convert.ToDateTime(DateTime.Now.ToShortDateString()))
                                {
                                    oLine_DelAll.iQty = 0;
                                }
                                else
                                {
                                    bPastLines_DelActv = true;
                                }
                            }
                            lstActivities_DelActv.InsUpd();

                            if (bPastLines_DelActv)
                            {
                                CMsg.Show(_Token, _mdb.Msg(338, _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            }
                        }
                        else
                        {
                            // When the series is not cancelled, only the captured line is zeroed
                            // and saved on its own.
                            oLine_DelActv.iQty = 0;
                            oLine_DelActv.DBInterface = RevDB;
                            oLine_DelActv.InsUpdActivity();
                            if (_Token.eAppMode == AppMode.eClient)
                            {
                                ((CCash)_Token.Cash).Activities.MarkDirty(oLine_DelActv.iItemId, oLine_DelActv.iAddsLineId, oLine_DelActv.iIndex, oLine_DelActv.dtStart);
                            }
                        }
                    }
                    else
                    {
                        oLine_DelActv.iQty = 0;
                        oLine_DelActv.DBInterface = RevDB;
                        oLine_DelActv.InsUpdActivity();
                        if (_Token.eAppMode == AppMode.eClient)
                        {
                            ((CCash)_Token.Cash).Activities.MarkDirty(oLine_DelActv.iItemId, oLine_DelActv.iAddsLineId, oLine_DelActv.iIndex, oLine_DelActv.dtStart);
                        }
                    }

                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        CDoRepl.ReplOnDiferentThread(_Token);
                    }

                    // Open boards are redrawn at once; closed ones still get their refresh flag
                    // for when they open.
                    System.Windows.Forms.Form frmActivitiesBoard_DelActv = _Form1.IsFormOpen("ActivitiesBoard");
                    _Token.MyPages.ActivityBoard.bNeedRefreshDisply = true;
                    _Token.MyPages.ActvAirPortBoard.bNeedRefreshDisply = true;
                    System.Windows.Forms.Form frmActvAirPortBoard_DelActv = _Form1.IsFormOpen("ActvAirPortBoard");
                    if (frmActivitiesBoard_DelActv != null)
                    {
                        ((ActivitiesBoard)frmActivitiesBoard_DelActv).RefreshDisplay();
                    }
                    if (frmActvAirPortBoard_DelActv != null)
                    {
                        ((Forms.ActvAirPortBoard)frmActvAirPortBoard_DelActv).RefreshDisplay();
                    }
                    break;

                // Clerks cannot change room status when bClerkCanNotChngRoomStatus is "True" for
                // the parent item; the case then ends silently.
                case "btActivityLine_ChangeRoomStatus":

                    bool bNoPermission_RoomStatus = false;
                    if (_Token.eUserPermission == eUserPermission_t.eClerk)
                    {
                        if (_Settings.mdb.GetParam(_Token.iParentItemId, "bClerkCanNotChngRoomStatus") == true.ToString())
                        {
                            bNoPermission_RoomStatus = true;
                        }
                    }
                    if (bNoPermission_RoomStatus) break;

                    string sTimings_RoomStatus = asParam[0];
                    ClstActivities lstActivities_RoomStatus = new ClstActivities(RevDB);
                    lstActivities_RoomStatus.FromString(sTimings_RoomStatus);
                    CActivityLine oLine_RoomStatus = (CActivityLine)lstActivities_RoomStatus.lst[0];

                    // On a tablet the line gets a fresh interface with its own web service;
                    // otherwise it uses RevDB.
                    if (_Token.eAppMode == AppMode.eTablet_Local)
                    {
                        oLine_RoomStatus.DBInterface = new CDBInterface(_mdb, new CWebService(_Token));
                    }
                    else
                    {
                        oLine_RoomStatus.DBInterface = RevDB;
                    }
                    oLine_RoomStatus.UpdActivity_RoomStatus();

                    ((CCash)_Token.Cash).Activities.MarkDirty(oLine_RoomStatus.iItemId, oLine_RoomStatus.iAddsLineId, oLine_RoomStatus.iIndex, oLine_RoomStatus.dtStart);

                    System.Windows.Forms.Form frmActivitiesBoard_RoomStatus = _Form1.IsFormOpen("ActivitiesBoard");
                    _Token.MyPages.ActivityBoard.bNeedRefreshDisply = true;
                    if (frmActivitiesBoard_RoomStatus != null)
                    {
                        ((ActivitiesBoard)frmActivitiesBoard_RoomStatus).RefreshDisplay();
                    }
                    break;

                // Field [0] is the invoice item, [1] the internal key, and an optional [2]
                // "POSPRINT" sends it to the POS printer instead of showing it.
                case "btPrintInvoice":

                    short iItemId_PrnInv = 0;
                    int iInvoiceInternalKey_PrnInv = 0;

                    try { iItemId_PrnInv = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iInvoiceInternalKey_PrnInv = Convert.ToInt32(asParam[1]); }
                    catch { }

                    bool bPosPrint_PrnInv = false;
                    if (asParam.Length > 2 && asParam[2] == "POSPRINT")
                    {
                        bPosPrint_PrnInv = true;
                    }

                    BCInvoice oInvoice_PrnInv;
                    // With the invoice license, client mode uses the offline invoice and other
                    // modes the online one. Without the license a demo invoice is used.
                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0)
                    {
                        if (_Token.eAppMode == AppMode.eClient)
                            oInvoice_PrnInv = new CInvoiceOffLine(_Token, _Settings.mdb);
                        else
                            oInvoice_PrnInv = new CInvoiceOnLine(_Token, _Settings.mdb);
                    }
                    else
                    {
                        oInvoice_PrnInv = new CDemoInvoice(_Token, _Settings.mdb);
                    }

                    oInvoice_PrnInv.iInvoiceInternalKey = iInvoiceInternalKey_PrnInv;
                    oInvoice_PrnInv.iItemId = iItemId_PrnInv;

                    CItem oItem_PrnInv = _Token.GetItem(iItemId_PrnInv);
                    // When the item is not in the token cache, the station's own item is used.
                    if (oItem_PrnInv == null)
                    {
                        oItem_PrnInv = _Token.GetItem(_Token.iItemId);
                    }

                    if (bPosPrint_PrnInv)
                    {
                        // POS printing builds and initializes its own dictionary in the station
                        // language instead of using the token's.
                        EZResMgr.CDictionary oDictionary_PrnInv = new EZResMgr.CDictionary(_mdb, _Token.eLang);
                        oDictionary_PrnInv.Init();
                        oInvoice_PrnInv.PosPrinterPrint(oDictionary_PrnInv, oItem_PrnInv, iInvoiceInternalKey_PrnInv, _Token.eLang);
                        break;
                    }

                    oInvoice_PrnInv.Show((IWin32Window)_Form1, oItem_PrnInv, iInvoiceInternalKey_PrnInv);
                    break;

                // Fields [0] and [1] are parallel '~' lists of item ids and internal keys; the
                // keys list must be at least as long as the ids list. One invoice object is
                // reused, its keys reset on each pass.
                case "btPrintInvoice_All":

                    string[] asItemIds_PrnAll = asParam[0].Split(Convert.ToChar("~"));
                    string[] asKeys_PrnAll = asParam[1].Split(Convert.ToChar("~"));

                    BCInvoice oInvoice_PrnAll;
                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0)
                    {
                        if (_Token.eAppMode == AppMode.eClient)
                            oInvoice_PrnAll = new CInvoiceOffLine(_Token, _Settings.mdb);
                        else
                            oInvoice_PrnAll = new CInvoiceOnLine(_Token, _Settings.mdb);
                    }
                    else
                    {
                        oInvoice_PrnAll = new CDemoInvoice(_Token, _Settings.mdb);
                    }

                    for (int i = 0; i < asItemIds_PrnAll.Length; i++)
                    {
                        int iInvoiceInternalKey_PrnAll = Convert.ToInt32(asKeys_PrnAll[i]);
                        oInvoice_PrnAll.iInvoiceInternalKey = iInvoiceInternalKey_PrnAll;
                        short iItemId_PrnAll = Convert.ToInt16(asItemIds_PrnAll[i]);
                        oInvoice_PrnAll.iItemId = iItemId_PrnAll;

                        CItem oItem_PrnAll = _Token.GetItem(iItemId_PrnAll);
                        if (oItem_PrnAll == null)
                        {
                            oItem_PrnAll = _Token.GetItem(_Token.iItemId);
                        }

                        // Each invoice is printed with the final flag true, with no preview step.
                        oInvoice_PrnAll.Print((IWin32Window)_Form1, oItem_PrnAll, iInvoiceInternalKey_PrnAll, true);
                    }
                    break;

                // Field [0] lists '~'-separated cards, each '^'-separated: [0] item, [1] order and
                // [3] reservation line. Records without a positive line id are skipped.
                case "btPrintAll_GuestRegCard":

                    string[] asLines_GRC = asParam[0].Split(Convert.ToChar("~"));
                    _Form1.Cursor = Cursors.WaitCursor;

                    for (int i = 0; i < asLines_GRC.Length; i++)
                    {
                        string[] asLine_GRC = asLines_GRC.GetValue(i).ToString().Split(Convert.ToChar("^"));

                        short iItemId_GRC = 0;
                        int iOrderId_GRC = 0;
                        int iLineId_GRC = 0;
                        int iClientId_GRC = 0;

                        try
                        {
                            iItemId_GRC = Convert.ToInt16(asLine_GRC[0]);
                            iOrderId_GRC = Convert.ToInt32(asLine_GRC[1]);
                            iLineId_GRC = Convert.ToInt32(asLine_GRC[3]);
                        }
                        catch { }

                        if (iLineId_GRC > 0)
                        {
                            sDesc0 = "select iClientId from Reservations where iItemId = " + iItemId_GRC + " and iLineId = " + iLineId_GRC;
                            try
                            {
                                iClientId_GRC = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                            }
                            catch
                            {
                                iClientId_GRC = 0;
                            }

                            // When the reservation line has no client, the order's main line
                            // (iLineType 0) supplies it.
                            if (iClientId_GRC == 0)
                            {
                                sDesc0 = "select iClientId from Orders where iItemId = " + iItemId_GRC + " and iLineType = 0 AND iOrderId = " + iOrderId_GRC;
                                iClientId_GRC = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                            }

                            short iLang_GRC = _mdb.iClientLang(iItemId_GRC, iClientId_GRC);

                            frmSimpleHtml frmGRC = new frmSimpleHtml(_Token);
                            frmGRC.sTitle = _mdb.Translate("GuestRegCard", (eLang_t)iLang_GRC);
                            frmGRC.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, (eLang_t)iLang_GRC, "GuestRegCard.xsl");

                            string sXml_GRC = EZResMgr.CData.xmlGuestRegCard(_Token, _mdb, _Token.GetItem(iItemId_GRC), iOrderId_GRC, iLineId_GRC, iClientId_GRC, iLang_GRC, 0);
                            if (sXml_GRC.Length > 0)
                            {
                                frmGRC.sXML = sXml_GRC;
                                // Print is called before LoadHtml, and a modal window then opens
                                // for each card, so the loop waits on every card.
                                frmGRC.Print();
                                frmGRC.LoadHtml(500, 500, _mdb);
                                frmGRC.ShowDialog();
                            }
                        }
                    }

                    _Form1.Cursor = Cursors.Default;
                    break;

                // Layout is [0] item, [1] order, [2] copy type and an optional [3] reservation
                // line.
                case "GuestRegCard":

                    short iItemId_GuestRegCard = 0;
                    int iOrderId_GuestRegCard = 0;
                    int iClientId_GuestRegCard = 0;
                    int iLineId_GuestRegCard = 0;
                    short iCopyType_GuestRegCard = 0;

                    try { iItemId_GuestRegCard = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iOrderId_GuestRegCard = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { iCopyType_GuestRegCard = Convert.ToInt16(asParam[2]); }
                    catch { }
                    if (asParam.Length > 3)
                    {
                        try { iLineId_GuestRegCard = Convert.ToInt32(asParam[3]); }
                        catch { }
                    }

                    if (iLineId_GuestRegCard == -1) iLineId_GuestRegCard = 0;
                    if (iOrderId_GuestRegCard == 0) return;
                    if (iLineId_GuestRegCard <= 0) break;

                    _Form1.Cursor = Cursors.WaitCursor;

                    // The client comes from the reservation line (null read as 0), with the
                    // order's main line as fallback.
                    sDesc0 = "SELECT case when iClientId is null then 0 else iClientId end from Reservations WHERE iItemId = @iItemId and iLineId = @iLineId";
                    sDesc0 = sDesc0.Replace("@iItemId", iItemId_GuestRegCard.ToString());
                    sDesc0 = sDesc0.Replace("@iLineId", iLineId_GuestRegCard.ToString());
                    try
                    {
                        iClientId_GuestRegCard = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                    }
                    catch
                    {
                        iClientId_GuestRegCard = 0;
                    }

                    if (iClientId_GuestRegCard == 0)
                    {
                        sDesc0 = "SELECT case when iClientId is null then 0 else iClientId end from Orders WHERE iItemId = @iItemId AND iOrderId = @iOrderId AND iLineType = 0";
                        sDesc0 = sDesc0.Replace("@iItemId", iItemId_GuestRegCard.ToString());
                        sDesc0 = sDesc0.Replace("@iOrderId", iOrderId_GuestRegCard.ToString());
                        try
                        {
                            iClientId_GuestRegCard = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                        }
                        catch
                        {
                            iClientId_GuestRegCard = 0;
                        }
                    }

                    short iLang_GuestRegCard = _mdb.iClientLang(iItemId_GuestRegCard, iClientId_GuestRegCard);

                    frmSimpleHtml frmGuestRegCard = new frmSimpleHtml(_Token);
                    frmGuestRegCard.sTitle = _mdb.Translate("GuestRegCard", (eLang_t)iLang_GuestRegCard);
                    // Language 0 is shown left to right and every other language right to left.
                    frmGuestRegCard.eDir = iLang_GuestRegCard == 0 ? eDir_t.eDir_left2right : eDir_t.eDir_right2left;
                    frmGuestRegCard.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, (eLang_t)iLang_GuestRegCard, "GuestRegCard.xsl");
                    frmGuestRegCard.sEmailAdd = _Settings.mdb.sEmailAdd(iItemId_GuestRegCard, iClientId_GuestRegCard);

                    CItem oItem_GuestRegCard = _Token.GetItem(iItemId_GuestRegCard);
                    GuestRegCardData oCardData_GuestRegCard = EZResMgr.CData.GetGuestRegCardData(_Token, _mdb, oItem_GuestRegCard, iOrderId_GuestRegCard, iLineId_GuestRegCard, iClientId_GuestRegCard, iLang_GuestRegCard, iCopyType_GuestRegCard);

                    // Card data for digital signing is attached only with the digital-sign
                    // license, in tablet-local mode and when bSendDoc2Sign is "true"
                    // (case-insensitive).
                    if ((_Token.GetItem(_Token.iItemId).iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseDigitalSign)) > 0 && _Token.eAppMode == AppMode.eTablet_Local)
                    {
                        string sSendDoc2Sign = _mdb.GetParam(_Token.iItemId, "bSendDoc2Sign");
                        if (sSendDoc2Sign != null && sSendDoc2Sign.ToLower() == "true")
                        {
                            frmGuestRegCard.GuestCard = oCardData_GuestRegCard;
                        }
                    }

                    string sXml_GuestRegCard = EZResMgr.CData.xmlGuestRegCard(oCardData_GuestRegCard, _Token, _mdb, _Token.GetItem(iItemId_GuestRegCard), iLang_GuestRegCard);
                    // An empty XML result shows nothing, but the cursor is still reset.
                    if (sXml_GuestRegCard.Length > 0)
                    {
                        frmGuestRegCard.sXML = sXml_GuestRegCard;
                        frmGuestRegCard.sEmailAdd = _mdb.sEmailAdd(iItemId_GuestRegCard, iClientId_GuestRegCard);
                        frmGuestRegCard.LoadHtml(500, 500, _mdb);
                        frmGuestRegCard.ShowDialog();
                    }

                    _Form1.Cursor = Cursors.Default;
                    break;

                // Four events share one path to CGlobalClicks.btShowResConfirmation. Layout is [0]
                // item, [1] order, [2] line type and optional [3] reservation line (-1 treated as
                // 0). Order 0 leaves the method.
                case "ReservationConfirmation":
                case "btShowReservationForm_WithShowPaid":
                case "btShowReservationForm":
                case "btReservationFormPrn":

                    short iItemId_ResConf = 0;
                    int iOrderId_ResConf = 0;
                    int iResLineId_ResConf = 0;
                    eOrderLineType_t eLType_ResConf = eOrderLineType_t.eReservation;
                    bool bShowPaid_ResConf = false;

                    try { iItemId_ResConf = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iOrderId_ResConf = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLType_ResConf = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }
                    if (asParam.Length > 3)
                    {
                        try { iResLineId_ResConf = Convert.ToInt32(asParam[3]); }
                        catch { }
                    }

                    if (iResLineId_ResConf == -1) iResLineId_ResConf = 0;
                    if (iOrderId_ResConf == 0) return;

                    // Paid amounts are shown only for the _WithShowPaid event, and only when
                    // bRecieptsOnly is not "True" for the reservation item's invoice item.
                    if (sDesc == "btShowReservationForm_WithShowPaid")
                    {
                        if (_mdb.GetParam(_Token.GetItem(iItemId_ResConf).iInvoiceItemId, "bRecieptsOnly") != true.ToString())
                        {
                            bShowPaid_ResConf = true;
                        }
                    }

                    CGlobalClicks.btShowResConfirmation(_Form1, _Token, _mdb, iItemId_ResConf, iOrderId_ResConf, eLType_ResConf, iResLineId_ResConf, bShowPaid_ResConf);
                    break;

                // Builds the reservation form here instead of delegating. Field [3], when present,
                // is a reservation number (default -1) rather than a line id.
                case "btShowReservationForm_WithShowPaid000":
                case "btShowReservationForm000":

                    _Form1.Cursor = Cursors.WaitCursor;

                    short iItemId_ResForm = 0;
                    int iOrderId_ResForm = 0;
                    short iResNumber_ResForm = -1;
                    int iResLineId_ResForm = 0;
                    eOrderLineType_t eLType_ResForm = eOrderLineType_t.eReservation;
                    bool bShowPaid_ResForm = false;

                    try { iItemId_ResForm = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iOrderId_ResForm = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLType_ResForm = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }
                    if (asParam.Length > 3)
                    {
                        try { iResNumber_ResForm = Convert.ToInt16(asParam[3]); }
                        catch { }
                    }

                    if (sDesc == "btShowReservationForm_WithShowPaid000")
                    {
                        if (_mdb.GetParam(_Token.GetItem(iItemId_ResForm).iInvoiceItemId, "bRecieptsOnly") != true.ToString())
                        {
                            bShowPaid_ResForm = true;
                        }
                    }

                    if (iOrderId_ResForm > 0)
                    {
                        COrderSomeInfo oResInfo_ResForm = new COrderSomeInfo();
                        oResInfo_ResForm.Fill(_mdb, iItemId_ResForm, iOrderId_ResForm, eLType_ResForm);

                        // The recipient is the order contact if any, else the client. A full agent
                        // order uses the agent contact, or the paying client when there is none.
                        int iClientId_ResForm = oResInfo_ResForm.iContactId > 0 ? oResInfo_ResForm.iContactId : oResInfo_ResForm.iClientId;
                        if (oResInfo_ResForm.iAgentId > 0 && oResInfo_ResForm.eAgentType == eAgentType_t.eAgentType_Full)
                        {
                            iClientId_ResForm = oResInfo_ResForm.iAgentContactId > 0 ? oResInfo_ResForm.iAgentContactId : oResInfo_ResForm.iPayClientId;
                        }

                        short iLang_ResForm = _mdb.iClientLang(iItemId_ResForm, iClientId_ResForm);

                        frmSimpleHtml frm_ResForm = new frmSimpleHtml(_Token);
                        if (eLType_ResForm == eOrderLineType_t.eReservation)
                        {
                            // A reservation whose status is 0 gets the cancelled title; other line
                            // types use their translated type name.
                            if (_mdb.iResStatus(iItemId_ResForm, iOrderId_ResForm, eLType_ResForm) == 0)
                                frm_ResForm.sTitle = _mdb.Translate("ResCancelled", (eLang_t)iLang_ResForm);
                            else
                                frm_ResForm.sTitle = _mdb.Translate("ReservationForm", (eLang_t)iLang_ResForm);
                        }
                        else
                        {
                            frm_ResForm.sTitle = _mdb.Translate(eLType_ResForm.ToString(), (eLang_t)iLang_ResForm);
                        }

                        frm_ResForm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, (eLang_t)iLang_ResForm, "ReservationForm.xsl");

                        string sEmailAdd_ResForm = "";
                        try
                        {
                            sEmailAdd_ResForm = _mdb.sEmailAdd(iItemId_ResForm, iClientId_ResForm);
                        }
                        catch
                        {
                        }
                        // When the recipient has no e-mail, the address is taken from the order
                        // instead.
                        if (sEmailAdd_ResForm == null || sEmailAdd_ResForm.Length == 0)
                        {
                            sEmailAdd_ResForm = _mdb.sEmailAddByOrderId(iItemId_ResForm, iOrderId_ResForm, eLType_ResForm);
                        }
                        frm_ResForm.sEmailAdd = sEmailAdd_ResForm;
                        frm_ResForm.SetOrder(iOrderId_ResForm, iItemId_ResForm, _Token.Item.iRealParentItemId, eLType_ResForm, oResInfo_ResForm.iResMode == (int)eResMode_t.eReservation);

                        sDesc0 = "select iAgentId from Orders where iItemId = " + iItemId_ResForm + " AND iOrderId = " + iOrderId_ResForm + " AND iLineType = " + (int)eLType_ResForm;
                        if (_mdb.ExecuteIntScalar(sDesc0) > 0)
                        {
                            frm_ResForm.eType = eSimpleHtml_t.eSimpleHtml_Print;
                        }

                        // With no reservation number (-1), the form is built from the reservation
                        // line id, here always 0; otherwise from the given number.
                        if (iResNumber_ResForm == -1)
                            frm_ResForm.sXML = CData2.xmlReservationForm(_Token, _mdb, iItemId_ResForm, iOrderId_ResForm, eLType_ResForm, iResLineId_ResForm, bShowPaid_ResForm);
                        else
                            frm_ResForm.sXML = CData2.xmlReservationForm(_Token, _mdb, iItemId_ResForm, iOrderId_ResForm, eLType_ResForm, iResNumber_ResForm, bShowPaid_ResForm);

                        frm_ResForm.LoadHtml(500, 360, _Settings.mdb);
                        frm_ResForm.bUseFilter = true;
                        frm_ResForm.sFilterName = "SimpleFilter";
                        try
                        {
                            // bKeepConnOpen is held true during the two filter translations and
                            // reset in finally even if a translation throws.
                            _Settings.mdb.bKeepConnOpen = true;
                            frm_ResForm.AddFilterOption = "0;" + (_Settings.mdb.Translate("ClientCopy", _Token.eLang));
                            frm_ResForm.AddFilterOption = "1;" + (_Settings.mdb.Translate("HU-Long", _Token.eLang));
                        }
                        finally
                        {
                            _Settings.mdb.bKeepConnOpen = false;
                        }

                        string sEmailCCAdd_ResForm = "";
                        // The CC goes to the item's property owner if one is set, otherwise to the
                        // owner found for this order.
                        if (_Token.GetItem(iItemId_ResForm).iPropertyOwnerId > 0)
                        {
                            sEmailCCAdd_ResForm = _mdb.sEmailAdd(iItemId_ResForm, _Token.GetItem(iItemId_ResForm).iPropertyOwnerId);
                        }
                        else
                        {
                            sEmailCCAdd_ResForm = EZResMgr.CMisc.GetPropertyOwner_EMailAdd(_mdb, _Token.Item, iItemId_ResForm, iOrderId_ResForm, eLType_ResForm);
                        }

                        CItem oResItem_ResForm = _Token.GetItem(iItemId_ResForm);
                        // A head-office station with SendConfirmationCopyToHotel "True" also
                        // copies the hotel, appending with ';' when a CC already exists.
                        if (_Token.bHeadOfficeStation && _mdb.GetParam(oResItem_ResForm.iRealParentItemId, "SendConfirmationCopyToHotel") == true.ToString())
                        {
                            if (sEmailCCAdd_ResForm == null) sEmailCCAdd_ResForm = "";
                            if (sEmailCCAdd_ResForm.Length > 0)
                            {
                                sEmailCCAdd_ResForm = sEmailCCAdd_ResForm + ";" + _mdb.sEmailAdd(iItemId_ResForm);
                            }
                            else
                            {
                                sEmailCCAdd_ResForm = _mdb.sEmailAdd(iItemId_ResForm);
                            }
                        }

                        if (sEmailCCAdd_ResForm != null && sEmailCCAdd_ResForm.Length > 0)
                        {
                            frm_ResForm.sCC = sEmailCCAdd_ResForm;
                        }

                        frm_ResForm.eType = eSimpleHtml_t.eSimpleHtml_Print;
                        frm_ResForm.bIsNotDialog = true;
                        frm_ResForm.Show();
                    }

                    _Form1.Cursor = Cursors.Default;
                    break;

                // Layout is [1] item, [2] order, [3] room (unguarded) and [4] client. Order 0
                // creates a new reservation tied to the owner's room; otherwise the existing order
                // opens non-modally.
                case "btEdtReservation_AptMng":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    short iItemId_AptMng = 0;
                    int iOrderId_AptMng = 0;
                    int iClientId_AptMng = 0;
                    eOrderLineType_t eLType_AptMng = eOrderLineType_t.eReservation;

                    try { iItemId_AptMng = Convert.ToInt16(asParam[1]); }
                    catch { }
                    try { iOrderId_AptMng = Convert.ToInt32(asParam[2]); }
                    catch { }

                    short iRoomId_AptMng = Convert.ToInt16(asParam[3]);

                    try { iClientId_AptMng = Convert.ToInt32(asParam[4]); }
                    catch { }

                    if (iOrderId_AptMng == 0)
                    {
                        DateTime dtNow_AptMng = dt.Now();
                        frmOrder frmNewOrder_AptMng = new frmOrder(iItemId_AptMng, 0, dtNow_AptMng, _Token, _mdb);
                        frmNewOrder_AptMng.iPropertyOwner_ConnectedRoomId = iRoomId_AptMng;
                        frmNewOrder_AptMng.iOpenArgs_ClientId = iClientId_AptMng;
                        frmNewOrder_AptMng.bIsNotDialog = false;
                        frmNewOrder_AptMng.ShowDialog();

                        // Joining continues only when the new-order dialog ended with OK or Yes
                        // and produced a reservation line.
                        if ((frmNewOrder_AptMng.DialogResult != DialogResult.OK && frmNewOrder_AptMng.DialogResult != DialogResult.Yes) || frmNewOrder_AptMng.eLineType != eOrderLineType_t.eReservation) break;

                        CWebService oWebService_AptMng = null;
                        if (_Token.eAppMode == AppMode.eTablet_Local) oWebService_AptMng = new CWebService(_Token);

                        CtblJoinLine oJoinLine_AptMng = new CtblJoinLine(new CDBInterface(_mdb, oWebService_AptMng));
                        oJoinLine_AptMng.iItemId = iItemId_AptMng;
                        oJoinLine_AptMng.eJoinType = eJoinType_t.ePropertyOwnerRoom;
                        oJoinLine_AptMng.iRightId = frmNewOrder_AptMng.iOrderId;
                        // The join row is first saved inactive with only the order set. Only if
                        // that save succeeds is the room filled in and the row saved again as
                        // active.
                        oJoinLine_AptMng.bActive = false;
                        if (oJoinLine_AptMng.InsUpd())
                        {
                            oJoinLine_AptMng.iLeftId = iRoomId_AptMng;
                            oJoinLine_AptMng.bActive = true;
                            oJoinLine_AptMng.InsUpd();
                        }

                        if (_Token.eAppMode != AppMode.eTablet_Local) break;

                        // On a tablet the tblJoins table is replicated from two minutes before the
                        // server's time.
                        DateTime dtServerNow_AptMng = Convert.ToDateTime("2001-01-01");
                        oWebService_AptMng.Now(ref dtServerNow_AptMng);
                        CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "tblJoins", dtServerNow_AptMng.AddMinutes(-2));
                        break;
                    }

                    frmOrder frmOrder_AptMng = new frmOrder(iItemId_AptMng, eLType_AptMng, iOrderId_AptMng, _Token, _Settings.mdb);
                    frmOrder_AptMng.bIsNotDialog = true;
                    frmOrder_AptMng.Show();
                    break;

                // Limited head-reception users are refused. Otherwise [0] item, [1] order and [2]
                // line type open the order non-modally when the order id is positive.
                case "btEdtReservation":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    _Form1.Cursor = Cursors.WaitCursor;

                    short iItemId_EdtRes = 0;
                    int iOrderId_EdtRes = 0;
                    eOrderLineType_t eLType_EdtRes = eOrderLineType_t.eReservation;

                    try { iItemId_EdtRes = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iOrderId_EdtRes = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLType_EdtRes = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }

                    if (iOrderId_EdtRes > 0)
                    {
                        frmOrder frmOrder_EdtRes = new frmOrder(iItemId_EdtRes, eLType_EdtRes, iOrderId_EdtRes, _Token, _Settings.mdb);
                        frmOrder_EdtRes.bIsNotDialog = true;
                        frmOrder_EdtRes.Show();
                    }

                    _Form1.Cursor = Cursors.Default;
                    break;

                // Layout is [0] item, [1] order, [2] line type and [3] reservation line (default
                // -1).
                case "btCheckIn":

                    short iItemId_CheckIn = 0;
                    int iOrderId_CheckIn = 0;
                    int iClientId_CheckIn = 0;
                    eOrderLineType_t eLineType_CheckIn = eOrderLineType_t.eReservation;
                    short iResLineId_CheckIn = -1;

                    try { iItemId_CheckIn = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iOrderId_CheckIn = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLineType_CheckIn = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { iResLineId_CheckIn = Convert.ToInt16(asParam[3]); }
                    catch { }

                    sDesc0 = "select iClientId from Reservations where iItemId = @iItemId and iOrderId = @iOrderId and iLineType = 0 and iResLineId = @iResLineId";
                    sDesc0 = sDesc0.Replace("@iItemId", iItemId_CheckIn.ToString());
                    sDesc0 = sDesc0.Replace("@iOrderId", iOrderId_CheckIn.ToString());
                    sDesc0 = sDesc0.Replace("@iResLineId", iResLineId_CheckIn.ToString());
                    // The client comes from that reservation line, with the order's main line as
                    // fallback when the result is 0.
                    iClientId_CheckIn = _mdb.ExecuteIntScalar(sDesc0);

                    if (iClientId_CheckIn == 0)
                    {
                        sDesc0 = "select iClientId from Orders where iItemId = @iItemId and iOrderId = @iOrderId and iLineType = 0";
                        sDesc0 = sDesc0.Replace("@iItemId", iItemId_CheckIn.ToString());
                        sDesc0 = sDesc0.Replace("@iOrderId", iOrderId_CheckIn.ToString());

                        iClientId_CheckIn = _mdb.ExecuteIntScalar(sDesc0);
                    }

                    // With a known client, the client editor opens modally first; the order form
                    // then opens modally for check-in of the given line.
                    if (iClientId_CheckIn > 0)
                    {
                        frmEdtClient frmEdtClient_CI = new frmEdtClient(iItemId_CheckIn, iClientId_CheckIn, _Token, _mdb);
                        frmEdtClient_CI.ShowDialog();
                    }
                    frmOrder frmCheckIn_CR = new frmOrder(iItemId_CheckIn, eLineType_CheckIn, iOrderId_CheckIn, _Token, _Settings.mdb);
                    frmCheckIn_CR.iRoomCheckIn_ResLineId = iResLineId_CheckIn;
                    frmCheckIn_CR.ShowDialog();

                break;

                // Layout is [0] item, [1] order, [2] line type, [3] reservation number and [5]
                // reservation line; field [4] is not read.
                case "btBlockRoom":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    short iItemId_BlockRoom = 0;
                    int iOrderId_BlockRoom = 0;
                    short iResNumber_BlockRoom = -1;
                    int iResLineId_BlockRoom = -1;

                    eOrderLineType_t eLineType_BlockRoom = eOrderLineType_t.eReservation;

                    try { iItemId_BlockRoom = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iOrderId_BlockRoom = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLineType_BlockRoom = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { iResNumber_BlockRoom = Convert.ToInt16(asParam[3]); }
                    catch { }
                    try { iResLineId_BlockRoom = Convert.ToInt32(asParam[5]); }
                    catch { }

                    short iClientId_BlockRoom_FromAttraction = 0;
                    int iResLineId_BlockRoom_FromAttraction = 0;

                    // The out values are not used here. A true result triggers a data refresh of
                    // the main form.
                    if (CResActions.btBlockRoom(_Token, _mdb, iItemId_BlockRoom, iOrderId_BlockRoom, iResNumber_BlockRoom, iResLineId_BlockRoom, eLineType_BlockRoom,
                        out iClientId_BlockRoom_FromAttraction,
                        out iResLineId_BlockRoom_FromAttraction
                        ))
                    {
                         _Form1.OnReplBroughtData(null);
                    }

                    break;

                // Same field layout as btBlockRoom; key coding is handed entirely to CResActions.
                case "btKeyCoding":

                    short iItemId_KeyCoding = 0;
                    int iOrderId_KeyCoding = 0;
                    short iResNumber_KeyCoding = -1;
                    int iResLineId_KeyCoding = -1;

                    eOrderLineType_t eLineType_KeyCoding = eOrderLineType_t.eReservation;

                    try { iItemId_KeyCoding = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iOrderId_KeyCoding = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLineType_KeyCoding = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }
                    try { iResNumber_KeyCoding = Convert.ToInt16(asParam[3]); }
                    catch { }
                    try { iResLineId_KeyCoding = Convert.ToInt32(asParam[5]); }
                    catch { }

                    CResActions.btKeyCoding(_Form1, _Token, _mdb, iItemId_KeyCoding, iOrderId_KeyCoding, iResNumber_KeyCoding, iResLineId_KeyCoding, eLineType_KeyCoding);

                    break;

                case "btShowResHistory":

                    short iItemId_ResHistory = 0;
                    int iOrderId_ResHistory = 0;
                    eOrderLineType_t eLineType_ResHistory = eOrderLineType_t.eReservation;
                    int iResLineId_ResHistory = 0;

                    // Exactly three fields give item, order and type. Any other count also reads
                    // [3] as the reservation line.
                    if (asParam.Length == 3)
                    {
                        try { iItemId_ResHistory = Convert.ToInt16(asParam[0]); }
                        catch { }

                        try { iOrderId_ResHistory = Convert.ToInt32(asParam[1]); }
                        catch { }
                        try { eLineType_ResHistory = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                        catch { }

                    }
                    else
                    {
                        try { iItemId_ResHistory = Convert.ToInt16(asParam[0]); }
                        catch { }

                        try { iOrderId_ResHistory = Convert.ToInt32(asParam[1]); }
                        catch { }
                        try { eLineType_ResHistory = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                        catch { }

                        try { iResLineId_ResHistory = Convert.ToInt32(asParam[3]); }
                        catch { }

                    }

                    // History is shown only with the invoice license; otherwise message 306 is
                    // shown.
                    if ((_Token.iLicenseType & (int)eLicenseType_t.eLicenseInvoice) > 0)
                    {
                        string sTitle = "ResHistory";
                        string sTitle2 = _mdb.Translate("ResHistory", _Token.eLang);

                        // Update CacheTable first
                            if (_Settings.eAppMode == AppMode.eTablet_Local)
                            {
                                // On a tablet, ResLinesHistory is replicated from the last stored
                                // time. The server time is saved as the new mark only when both
                                // the time call and the replication succeeded.
                                DateTime dtLastRepl_History = Convert.ToDateTime("2001-01-01");
                                DateTime dtNow_History = Convert.ToDateTime("2001-01-01");
                                CWebService oWebService = new CWebService(_Token);
                                bool bReplNow_History = oWebService.Now(ref dtNow_History);

                                try
                                {
                                    dtLastRepl_History = _mdb.GetdtParam("dtLastRepl_History");
                                }
                                catch
                                {
                                }
                                bool bReplOneTbl = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "ResLinesHistory", dtLastRepl_History);
                                if (bReplNow_History && bReplOneTbl) _mdb.SetParam("dtLastRepl_History", dtNow_History);

                            }
                            string sXmlRpt_ResHistory = EZResMgr.CData.xmlResHistory(_mdb, _Token, iItemId_ResHistory, iOrderId_ResHistory, (short)eLineType_ResHistory, iResLineId_ResHistory);

                            // The head-office flag and a dir flag for non left-to-right languages
                            // are injected after "<NewDataSet>".
                            if (_Token.bHeadOffice) sXmlRpt_ResHistory = sXmlRpt_ResHistory.Replace("<NewDataSet>", "<NewDataSet><bHeadOffice>1</bHeadOffice>");
                            if (_Token.eLangDir != eDir_t.eDir_left2right) sXmlRpt_ResHistory = sXmlRpt_ResHistory.Replace("<NewDataSet>", "<NewDataSet><dir>1</dir>");

                            frmSimpleHtml frameworks_ResHistory = new frmSimpleHtml(_Token);
                            frameworks_ResHistory.sTitle = _mdb.Translate(sTitle, _Token.eLang);
                            frameworks_ResHistory.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sTitle + ".xsl");
                            frameworks_ResHistory.sXML = sXmlRpt_ResHistory;
                            frameworks_ResHistory.eType = eSimpleHtml_t.eSimpleHtml_Print;

                            frameworks_ResHistory.LoadHtml(500, 360, _mdb);
                            frameworks_ResHistory.bIsNotDialog = true;
                            frameworks_ResHistory.Show();
                    }
                    else
                    {
                        CMsg.Show(_Token, _mdb.Msg(306, _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK,
System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }

                    break;

                // Layout is [0] item, [1] order and [2] line type. Message 301 asks for
                // confirmation before reviving.
                case "btRevivedReservation":

                    short iItemId_RevRes = 0;
                    int iOrderId_RevRes = 0;
                    eOrderLineType_t eLineType_RevRes = eOrderLineType_t.eReservation;

                    try { iItemId_RevRes = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iOrderId_RevRes = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLineType_RevRes = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }

                    if (CMsg.Show(_Token, _mdb.Msg(301, _Token.eLang), System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        CItem myItem_RevRes = _Token.GetItem(iItemId_RevRes);

                        COffLineEditReservation oRevRes_Res = new COffLineEditReservation(iItemId_RevRes, _Token, _mdb);

                        DataSet ds = null;
                        // The reservation is loaded in full with the station language. Payments
                        // are coordinated unless MnthlyPay_CoordinatePayments is "0".
                        oRevRes_Res.Fill(myItem_RevRes.iParentItemId, iItemId_RevRes, eLineType_RevRes, iOrderId_RevRes, (short)_Token.eLang, ref ds, _mdb.GetParam(iItemId_RevRes, "MnthlyPay_CoordinatePayments") != "0", eResFill_t.eAll);
                        oRevRes_Res.CheckVacancy(_mdb);


                        bool bCreateRes = true;
                        // When the rooms are no longer vacant, message 305 asks whether to revive
                        // anyway.
                        if (!oRevRes_Res.bVacancy)
                        {
                            if (CMsg.Show(_Token, _mdb.Msg(305, _Token.eLang), System.Windows.Forms.MessageBoxButtons.YesNo,
                                System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.OK)
                            {
                                bCreateRes = true;
                            }
                            else
                            {
                                bCreateRes = false;
                            }
                        }


                        if (bCreateRes)
                        {
                            _Form1.Cursor = Cursors.WaitCursor;
                            CReservationMgr.RevivedReservation(iItemId_RevRes, _Token, _Settings.mdb, eLineType_RevRes, iOrderId_RevRes);


                            _Form1.OnReplBroughtData(null);
                            _Form1.Cursor = Cursors.Default;
                        }
                    }

                    break;

                case "btCancelReservation":

                    short iItemId_DelRes = 0;
                    int iOrderId_DelRes = 0;
                    eOrderLineType_t eLineType_DelRes = eOrderLineType_t.eReservation;

                    try { iItemId_DelRes = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iOrderId_DelRes = Convert.ToInt32(asParam[1]); }
                    catch { }
                    try { eLineType_DelRes = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }

                    // Nothing else happens unless the cancellation succeeds.
                    if (!CResActions.btCancelReservation(_Token, _mdb, iItemId_DelRes, iOrderId_DelRes, eLineType_DelRes)) break;

                    _Form1.OnReplBroughtData(null);
                    // After the refresh, btShowReservationForm is raised with "item;order;type",
                    // the layout the confirmation case above parses.
                    _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId_DelRes + ";" + iOrderId_DelRes + ";" + Convert.ToInt32(eLineType_DelRes));

                    break;

                // Builds the reservation form for printing. Layout is [0] item, [1] order, [2]
                // line type and optional [3] reservation line.
                case "btReservationFormPrn000":

                    short iItemId_ResForm000 = 0;
                    int iOrderId_ResForm000 = 0;
                    eOrderLineType_t eLType_ResForm000 = eOrderLineType_t.eReservation;
                    int iClientId_ResForm000 = 0;
                    int iResLineId_ResForm000 = 0;

                    try
                    {
                        iItemId_ResForm000 = Convert.ToInt16(asParam[0]);
                    }
                    catch
                    {
                    }

                    try
                    {
                        iOrderId_ResForm000 = Convert.ToInt32(asParam[1]);
                    }
                    catch
                    {
                    }

                    try { eLType_ResForm000 = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                    catch { }

                    if (asParam.Length > 3)
                    {
                        try
                        {
                            iResLineId_ResForm000 = Convert.ToInt32(asParam[3]);
                        }
                        catch
                        {
                        }

                    }

                    COrderSomeInfo oResQuickInfo = new COrderSomeInfo();
                    oResQuickInfo.Fill(_mdb, iItemId_ResForm000, iOrderId_ResForm000, eLType_ResForm000);
                    
                    // With a line id, the client comes from that reservation line.
                    if (iResLineId_ResForm000 > 0)
                    {
                        sDesc0 = string.Format("select iClientId from Reservations where iItemId = {0} and iLineId = {1}", iItemId_ResForm000, iResLineId_ResForm000);
                        try
                        {
                            iClientId_ResForm000 = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                        }
                        catch
                        {
                            iClientId_ResForm000 = 0;
                        }
                    }

                    // Without a line id, or with no client on the line, the recipient falls back
                    // to contact/client and then to the agent contact or paying client for full
                    // agents.
                    if (iResLineId_ResForm000 == 0 || iClientId_ResForm000 == 0)
                    {
                        iClientId_ResForm000 = oResQuickInfo.iContactId > 0 ? oResQuickInfo.iContactId : oResQuickInfo.iClientId;

                        if (oResQuickInfo.iAgentId > 0 && oResQuickInfo.eAgentType == eAgentType_t.eAgentType_Full)
                        {
                            iClientId_ResForm000 = oResQuickInfo.iAgentContactId > 0 ? oResQuickInfo.iAgentContactId : oResQuickInfo.iPayClientId;
                        }
                    }

                    short iLang_ResForm000 = _mdb.iClientLang(iItemId_ResForm000, iClientId_ResForm000);

                    frmSimpleHtml frm_ResForm000 = new frmSimpleHtml(_Token);

                    if (eLType_ResForm000 == eOrderLineType_t.eReservation)
                    {
                        frm_ResForm000.sTitle = _mdb.Translate("ReservationForm", (eLang_t)iLang_ResForm000);
                    }
                    else
                    {
                        frm_ResForm000.sTitle = _mdb.Translate(eLType_ResForm000.ToString(), (eLang_t)iLang_ResForm000);
                    }

                    frm_ResForm000.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, (eLang_t)iLang_ResForm000, "ReservationForm.xsl");

                    string xml = CData2.xmlReservationForm(_Token, _mdb, iItemId_ResForm000, iOrderId_ResForm000, eLType_ResForm000, iResLineId_ResForm000);
                    sDesc0 = "select iAgentId from Orders where iItemId = " + iItemId_ResForm000 + " AND iOrderId = " + iOrderId_ResForm000 + " AND iLineType = " + (int)eLType_ResForm000;
                    // Agent orders get a bIsAgent flag. Note this XML is patched after "<root>",
                    // not "<NewDataSet>".
                    if (_mdb.ExecuteIntScalar(sDesc0) > 0)
                    {
                        xml = xml.Replace("<root>", "<root><bIsAgent>1</bIsAgent>");
                        frm_ResForm000.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    }
                    frm_ResForm000.sXML = xml;

                    // The form is forced to the client's language when it differs from the station
                    // language.
                    if (iLang_ResForm000 != _Token.iLang)
                    {
                        frm_ResForm000.eForceLang = (eLang_t)iLang_ResForm000;
                    }

                    string sEmailAdd_000 = _mdb.sEmailAdd(iItemId_ResForm000, iClientId_ResForm000);
                    frm_ResForm000.sEmailAdd = sEmailAdd_000;

                    bool bSendMailToPropertyOwner = false;
                    // For a foreign item, the copy-to-owner setting is read from the call-center
                    // item under a key suffixed with ";" and the item id.
                    if (!_Token.GetItem(iItemId_ResForm000).bForeignItem)
                    {
                        bSendMailToPropertyOwner = _mdb.GetParam(iItemId_ResForm000, "bSendResConfCopyToPropertyOwner") == true.ToString();
                    }
                    else
                    {
                        bSendMailToPropertyOwner = _mdb.GetParam(_Token.GetItem(iItemId_ResForm000).iCallCntrItemId, "bSendResConfCopyToPropertyOwner" + ";" + iItemId_ResForm000) == true.ToString();
                    }

                    string sEmailCCAdd_000 = null;
                    CItem myResItem_ResForm000 = _Token.GetItem(iItemId_ResForm000);


                    // When that setting is on, the CC goes to the item's property owner (address
                    // looked up under the call-center item for foreign items) or to the owner
                    // found for the order.
                    if (bSendMailToPropertyOwner)
                    {
                        if (myResItem_ResForm000.iPropertyOwnerId > 0)
                        {
                            if (!myResItem_ResForm000.bForeignItem)
                            {
                                sEmailCCAdd_000 = _mdb.sEmailAdd(iItemId_ResForm000, _Token.GetItem(iItemId_ResForm000).iPropertyOwnerId);
                            }
                            else
                            {
                                sEmailCCAdd_000 = _mdb.sEmailAdd(myResItem_ResForm000.iCallCntrItemId, _Token.GetItem(iItemId_ResForm000).iPropertyOwnerId);
                            }
                        }
                        else
                        {
                            sEmailCCAdd_000 = EZResMgr.CMisc.GetPropertyOwner_EMailAdd(_mdb, _Token.Item, iItemId_ResForm000, iOrderId_ResForm000, eOrderLineType_t.eReservation);
                        }
                    }
                    // A head-office station with SendConfirmationCopyToHotel "True" also copies
                    // the hotel, appending with ';' when a CC already exists.
                    if (_Token.bHeadOfficeStation && _mdb.GetParam(myResItem_ResForm000.iRealParentItemId, "SendConfirmationCopyToHotel") == true.ToString())
                    {
                        if (sEmailCCAdd_000 == null) sEmailCCAdd_000 = "";
                        if (sEmailCCAdd_000.Length > 0)
                        {
                            sEmailCCAdd_000 = sEmailCCAdd_000 + ";" + _mdb.sEmailAdd(iItemId_ResForm000);
                        }
                        else
                        {
                            sEmailCCAdd_000 = _mdb.sEmailAdd(iItemId_ResForm000);
                        }
                    }

                    if (sEmailCCAdd_000 != null && sEmailCCAdd_000.Length > 0)
                    {
                        frm_ResForm000.sCC = sEmailCCAdd_000;
                    }

                    frm_ResForm000.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    frm_ResForm000.SetOrder(iOrderId_ResForm000, iItemId_ResForm000, _Token.Item.iRealParentItemId, eLType_ResForm000, oResQuickInfo.iResMode == (int)eResMode_t.eReservation);
                    frm_ResForm000.LoadHtml(500, 360, _mdb);
                    frm_ResForm000.bUseFilter = true;
                    frm_ResForm000.sFilterName = "SimpleFilter";
                    try
                    {
                        // Keeps the connection open across the two filter translations and always
                        // closes it again in finally.
                        _mdb.bKeepConnOpen = true;
                        frm_ResForm000.AddFilterOption = "0;" + (_mdb.Translate("ClientCopy", _Token.eLang));
                        frm_ResForm000.AddFilterOption = "1;" + (_mdb.Translate("HU-Long", _Token.eLang));
                    }
                    finally
                    {
                        _mdb.bKeepConnOpen = false;
                    }
                    frm_ResForm000.bIsNotDialog = true;                    
                    frm_ResForm000.Show();


                    break;

                // Limited head-reception users are refused. Outside client mode a full replication
                // runs first, and check-out proceeds only if it reports success.
                case "btCheckOut_MultiLine":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    _Form1.Cursor = Cursors.WaitCursor;

                    bool bReplDone_CheckOut_Multi = false;
                    if (_Token.eAppMode != AppMode.eClient)
                    {
                        CReplicator oGoLiveReplicator_Multi = new CReplicator(_Token);
                        oGoLiveReplicator_Multi.Replicate();
                        bReplDone_CheckOut_Multi = oGoLiveReplicator_Multi.bStatus;
                    }
                    else
                    {
                        //
                        // Client
                        // 

                        bReplDone_CheckOut_Multi = true;
                    }



                    if (bReplDone_CheckOut_Multi)
                    {

                        short iItemId_CheckOut_Multi = 0;
                        int iOrderId_CheckOut_Multi = 0;
                        eOrderLineType_t eLType_CheckOut_Multi = eOrderLineType_t.eReservation;

                        try { iItemId_CheckOut_Multi = Convert.ToInt16(asParam[0]); }
                        catch { }

                        try { iOrderId_CheckOut_Multi = Convert.ToInt32(asParam[1]); }
                        catch { }
                        try { eLType_CheckOut_Multi = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                        catch { }

                        CLstReservationLines lstSelectetedLines_CheckOut_Multi = new CLstReservationLines();
                        // Field [3] is the serialized set of selected reservation lines to check
                        // out.
                        lstSelectetedLines_CheckOut_Multi.FromString(asParam[3]);

                        CResActions.btCheckOut(_Form1, eFlowType_t.eFront, _Token, _mdb, iItemId_CheckOut_Multi, iOrderId_CheckOut_Multi, eLType_CheckOut_Multi, lstSelectetedLines_CheckOut_Multi);
                    }
                    else
                    {
                        // When replication fails, "Action Failed" is shown and nothing is checked
                        // out.
                        CMsg.Show(_Token, _Token.Dictionary.Translate("Action Failed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    _Form1.Cursor = Cursors.Default;

                    break;

                // Same replication gate as the multi-line check-out. Outside client mode, checking
                // out runs only after the local data has been synchronized.
                case "btCheckOut":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    _Form1.Cursor = Cursors.WaitCursor;

                    bool bReplDone_CheckOut = false;
                    if (_Token.eAppMode != AppMode.eClient)
                    {
                        CReplicator oGoLiveReplicator = new CReplicator(_Token);
                        oGoLiveReplicator.Replicate();
                        bReplDone_CheckOut = oGoLiveReplicator.bStatus;
                    }
                    else
                    {
                        //
                        // Client
                        // 

                        bReplDone_CheckOut = true;
                    }

                    if (bReplDone_CheckOut)
                    {

                        short iItemId_CheckOut = 0;
                        int iOrderId_CheckOut = 0;
                        int iResLineId_CheckOut = 0;
                        bool bSecWarning = false;
                        bool bHasCoupons = false;
                        eOrderLineType_t eLType_CheckOut = eOrderLineType_t.eReservation;

                        try { iItemId_CheckOut = Convert.ToInt16(asParam[0]); }
                        catch { }

                        try { iOrderId_CheckOut = Convert.ToInt32(asParam[1]); }
                        catch { }
                        try { eLType_CheckOut = (eOrderLineType_t)Convert.ToInt32(asParam[2]); }
                        catch { }

                        // Once a fourth field is present, fields [4] and [5] must exist too; they
                        // are unguarded "1" flags for the security warning and coupons.
                        if (asParam.Length > 3)
                        {
                            try { iResLineId_CheckOut = Convert.ToInt32(asParam[3]); }
                            catch { }

                            bSecWarning = asParam[4] == "1";
                            bHasCoupons = asParam[5] == "1";
                        }

                        // Only reservation lines are checked out; other line types do nothing.
                        if (eLType_CheckOut == eOrderLineType_t.eReservation)
                        {
                            CResActions.btCheckOut(_Form1, eFlowType_t.eFront, _Token, _mdb, iItemId_CheckOut, iOrderId_CheckOut, eLType_CheckOut, iResLineId_CheckOut,
                                bSecWarning, bHasCoupons);
                        }
                    }
                    else
                    {
                        CMsg.Show(_Token, _Token.Dictionary.Translate("Action Failed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    _Form1.Cursor = Cursors.Default;

                    break;

                // Opens a settlement invoice for an agent, with [0] item and [1] reservation line,
                // only when the invoice license is present.
                case "btCheckOut_Agent":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    short iItemId_Agent = 0;
                    int iResLineId_Agent = 0;

                    try { iItemId_Agent = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iResLineId_Agent = Convert.ToInt32(asParam[1]); }
                    catch { }

                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0)
                    {
                        frmInvoice frmAgent = new frmInvoice(false, _Token, _mdb, iItemId_Agent, iResLineId_Agent, eAttribution_t.eAgent);
                        frmAgent.iReservationsLineId = 0;
                        frmAgent.eBillType = eBill_Type_t.eSettlement;

                        frmAgent.Show();
                    }
                    break;

                // Layout is [0] invoice item, [1] agent id and [2] a '~' list of "item*order"
                // pairs, for example "12*345~12*346".
                case "btCheckOut_Agent_Merakezet":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    short iItemId_Agent_Merakezet = 0;
                    short iItemIdSer_Agent_Merakezet = 0;

                    try { iItemId_Agent_Merakezet = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iItemIdSer_Agent_Merakezet = Convert.ToInt16(asParam[1]); }
                    catch { }

                    string sOrdersIds_Agent_Merakezet;
                    try { sOrdersIds_Agent_Merakezet = asParam[2]; }
                    catch { sOrdersIds_Agent_Merakezet = ""; }
                    string[] asOrdersIds_Agent_Merakezet = sOrdersIds_Agent_Merakezet.Split(Convert.ToChar("~"));



                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0)
                    {
                        frmInvoice frmAgentMerakezet = new frmInvoice(false, _Token, _mdb, false, _Token.iItemId, eAttribution_t.eAgent);


                        // The agent's client is looked up under the parent item of the station's
                        // item. No client (0 or less) ends the case before the form is shown.
                        string sSqlForGettngAgentClient = "select iClientId from Items as I inner join Agents as A on I.iParentItemId = A.iItemId where I.iItemId = " + _Token.iItemId + " and iAgentId = " + iItemIdSer_Agent_Merakezet;
                        int iClientId_Agent_Merakezet = 0;
                        try
                        {
                            iClientId_Agent_Merakezet = Convert.ToInt32(_mdb.ExecuteScaler(sSqlForGettngAgentClient));
                        }
                        catch
                        {
                            iClientId_Agent_Merakezet = 0;
                        }

                        if (iClientId_Agent_Merakezet <= 0) break;



                        frmAgentMerakezet.eBillType = eBill_Type_t.eSettlement;
                        frmAgentMerakezet.iClientId = iClientId_Agent_Merakezet;

                        ArrayList lstOrders = new ArrayList();
                        for (int i = 0; i < asOrdersIds_Agent_Merakezet.Length; i++)
                        {
                            string[] asOrderId = asOrdersIds_Agent_Merakezet[i].Split("*".ToCharArray());

                            COrderKey zNewComer = new COrderKey();
                            // These conversions are unguarded, so a pair without '*' aborts the
                            // case through the outer catch.
                            zNewComer.iItemId = Convert.ToInt16(asOrderId[0]);
                            zNewComer.iOrderId = Convert.ToInt32(asOrderId[1]);

                            lstOrders.Add(zNewComer);
                        }
                        frmAgentMerakezet.lstOrderIds = lstOrders;
                        frmAgentMerakezet.iInvoiceItemId = iItemId_Agent_Merakezet;
                        frmAgentMerakezet.Show();
                    }
                    break;

                // Opens the client editor modally for [0] item and [1] client. The dialog result
                // does not change what happens next.
                case "btFrmClient":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    short iItemId_Client = 0;
                    int iClientId_Client = 0;
                    try { iItemId_Client = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iClientId_Client = Convert.ToInt32(asParam[1]); }
                    catch { }
                    frmEdtClient frmClient_Client = new frmEdtClient(iItemId_Client, iClientId_Client, _Token, _mdb);
                    if (frmClient_Client.ShowDialog() != System.Windows.Forms.DialogResult.OK) break;
                    break;
                // Both events open the invoices report. IndexOf("Order") > 0 separates them:
                // "btInvoices_ByOrder" matches and "btClientInvoices" gives -1.
                case "btInvoices_ByOrder":
                case "btClientInvoices":

                    bool bFilterByOrder_Inv = false;
                    bool bIsFromFrmEdtClient = false;
                    string sIsRptPropertyOwner = "";
                    bool bDoFilter0 = false;
                    eInvoiceType_t enumInvoiceType = eInvoiceType_t.eUnknown; // if bDoFilter0 == true

                    short iItemId_Inv = 0;

                    int iOrderId_Inv = 0;
                    int iClientId_Inv = 0;


                    bFilterByOrder_Inv = sDesc.IndexOf("Order") > 0;
                    bIsFromFrmEdtClient = !bFilterByOrder_Inv;

                    // The client variant reads [0] item and [1] client; the order variant reads
                    // [1] item and [2] order.
                    if (bIsFromFrmEdtClient)
                    {
                        try { iItemId_Inv = Convert.ToInt16(asParam[0]); }
                        catch { }

                        try { iClientId_Inv = Convert.ToInt32(asParam[1]); }
                        catch { }
                    }

                    if (bFilterByOrder_Inv)
                    {
                        try { iItemId_Inv = Convert.ToInt16(asParam[1]); }
                        catch { }

                        try { iOrderId_Inv = Convert.ToInt32(asParam[2]); }
                        catch { }

                    }

                    // Field [2] is also read as the caller tag in both variants; in the order
                    // variant it holds the order id text.
                    if(asParam.Length > 2)
                    {
                        sIsRptPropertyOwner = asParam[2];
                    }
                    // A field [3] other than "-1" preselects an invoice type; the filter value is
                    // the type number plus one.
                    if(asParam.Length > 3 && asParam[3] != "-1")
                    {
                        bDoFilter0 = true;
                        enumInvoiceType = (eInvoiceType_t)Convert.ToInt32(asParam[3]);
                    }
                    

                    short iHP_Inv = 0;
                    try { iHP_Inv = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex")); }
                    catch { }

                    string sSqlArguments_Inv = "";

                    string sRptName_Inv = "Invoices";
                    string sReportTitle_Inv = _mdb.Translate("RptInvoices", _Token.eLang);

                    bool bIsDraft_Inv = false;

                    int iCountryCurrency_Inv = -1; // Default
                    DateTime dtStart_Inv = Convert.ToDateTime("01/01/2001");
                    DateTime dtEnd_Inv = dt.Now().AddYears(5);

                    bool bCancelFilter_Inv = false;

                    if (bIsFromFrmEdtClient)
                    {
                        if (sIsRptPropertyOwner == "FromFrmEdtClient" || sIsRptPropertyOwner == "RptPropertyOwner")
                        {
                            sDesc0 =
                                string.Format("select count(*) from InvoiceHeader where iItemId = {0} and iClientId = {1}", iItemId_Inv, iClientId_Inv);
                            // A client with more than 10 invoices must choose a range first, but
                            // only for the FromFrmEdtClient or RptPropertyOwner tags. Cancelling
                            // ends the method.
                            if (_mdb.ExecuteIntScalar(sDesc0) > 10)
                            {
                                frmChooseRange frmInv = new frmChooseRange(_Token, _mdb);
                                if (sRptName_Inv == "RptZ" && (int)_Token.eUserPermission <= 5 && _Token.eUserPermission != eUserPermission_t.eHeadReceptionLimited)
                                {
                                    frmInv.bOneDateOnly = true;
                                }
                                frmInv.ShowDialog();

                                bool bUserChose = false;
                                int iYear_Inv = 0;
                                string sMonth_Inv = "";
                                if (frmInv.DialogResult == DialogResult.OK)
                                {
                                    iYear_Inv = frmInv.iYear;
                                    frmInv.iMonth.ToString();
                                    sMonth_Inv = frmInv.sMonth;
                                    dtStart_Inv = frmInv.dtStart;
                                    dtEnd_Inv = frmInv.dtEnd;
                                    bUserChose = true;
                                }
                                else
                                {
                                    bCancelFilter_Inv = true;
                                }

                                if (bUserChose)
                                {
                                    // The title gets "month year" when a month was chosen, one
                                    // date when the range spans one day (end minus one day equals
                                    // start), or otherwise both ends.
                                    if (sMonth_Inv != null && iYear_Inv > 0)
                                    {
                                        sReportTitle_Inv = sReportTitle_Inv + " - " + sMonth_Inv + " " + iYear_Inv;
                                    }
                                    else if (dtEnd_Inv.AddDays(-1) == dtStart_Inv)
                                    {
                                        sReportTitle_Inv = sReportTitle_Inv + " - " + dtStart_Inv.ToShortDateString();
                                    }
                                    else
                                    {
                                        sReportTitle_Inv = sReportTitle_Inv + " - " + dtEnd_Inv.AddDays(-1).ToShortDateString() + " - " +
                                            dtStart_Inv.ToShortDateString();
                                    }
                                }
                            }
                        }
                    }

                    if (bCancelFilter_Inv)
                    {
                        return;
                    }

                    // Without the invoice license the report is a draft, and the title gets a
                    // fixed suffix.
                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0)
                    {
                        bIsDraft_Inv = false;
                    }
                    else
                    {
                        bIsDraft_Inv = true;
                    }
                    if (bIsDraft_Inv)
                    {
                        sReportTitle_Inv = sReportTitle_Inv + " " + "טיוטא";
                    }

                    // Calc_bHasTenderLines runs before the dataset is built.
                    EZInvoice.CData.Calc_bHasTenderLines(_mdb);

                    // The order variant reports only the given item (no head-office scope); the
                    // client variant reports the station's item with head-office scope.
                    DataSet oInvoiceRptData = bFilterByOrder_Inv ? EZResMgr.CData.dsInvoiceRpt(_Token, _mdb, false, _Token.iInvoiceItemId, iItemId_Inv, iHP_Inv, sRptName_Inv, sReportTitle_Inv, iCountryCurrency_Inv, dtStart_Inv, dtEnd_Inv, bIsDraft_Inv, iClientId_Inv, iOrderId_Inv, 0) :
                        EZResMgr.CData.dsInvoiceRpt(_Token, _mdb, _Token.bHeadOffice, _Token.iInvoiceItemId, _Token.iItemId, iHP_Inv, sRptName_Inv, sReportTitle_Inv, iCountryCurrency_Inv, dtStart_Inv, dtEnd_Inv, bIsDraft_Inv, iClientId_Inv, iOrderId_Inv, 0);

                    BCXmlRptFactory rep = null;

                    frmSimpleHtml frm = new frmSimpleHtml(_Token);
                    frm.sTitle = _mdb.Translate(sRptName_Inv, _Token.eLang);
                    frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Invoices.xsl");
                    rep = new CXmlRpt_Invoices();
                    rep.eRptHeader = EZMiscForms.eRptHeader_t.eHeader_Full;
                    rep.iItemId = _Token.iItemId;
                    rep.iInvoiceItemId = _Token.iInvoiceItemId;
                    rep.mdb = _mdb;
                    frm.dsData = oInvoiceRptData;
                    frm.sFilterName = "iInvoiceType";
                    frm.bUseFilter = true;
                    frm.sRptName = sReportTitle_Inv;
                    frm.bInvoiceHeader = true;
                    frm.bZeroExists1 = true;


                    if (bDoFilter0)
                    {
                        frm.iDefaultValue = (int)enumInvoiceType + 1;
                    }
                    // Filter values are invoice type codes, plus 0 for all types and 99 for
                    // invoices together with receipts.
                    frm.AddFilterOption = "0," + _mdb.Translate(true, "All types", _Token.eLang);

                    frm.AddFilterOption = "99," + _mdb.Translate("Invoices", _Token.eLang) + " " + _mdb.Translate("and", _Token.eLang) + (_Token.eLang == eLang_t.eLang_English ? "" : " ") + _mdb.Translate("Reciepts", _Token.eLang);

                    frm.AddFilterOption = "1," + _mdb.Translate(true, "Invoice", _Token.eLang);
                    frm.AddFilterOption = "3," + _mdb.Translate(true, "Invoice", _Token.eLang) + " " + _mdb.Translate(true, "Receipt", _Token.eLang);
                    frm.AddFilterOption = "2," + _mdb.Translate(true, "Receipt", _Token.eLang);
                    frm.AddFilterOption = "4," + _mdb.Translate(true, "Credit Invoice", _Token.eLang);
                    frm.AddFilterOption = "7," + _mdb.Translate(true, "ServiceInvoice", _Token.eLang);
                    frm.AddFilterOption = "8," + _mdb.Translate(true, "ServiceInvoice", _Token.eLang) + " " + _mdb.Translate(true, "Credit", _Token.eLang);
                    frm.AddFilterOption = "10," + _mdb.Translate(true, "RoomCharge", _Token.eLang);
                    frm.AddFilterOption = "9," + _mdb.Translate(true, "Delivery", _Token.eLang);
                    frm.AddFilterOption = "11," + _mdb.Translate(true, "Delivery", _Token.eLang) + " " + _mdb.Translate(true, "Returns", _Token.eLang);
                    frm.AddFilterOption = "12," + _mdb.Translate(true, "VendorPayments", _Token.eLang);

                    frm.bUseFilter2 = true;
                    frm.sFilterName2 = "iStatus";
                    frm.bZeroExists2 = true;
                    frm.AddFilterOption2 = "0," + _mdb.Translate(true, "Status", _Token.eLang) + "-" + _mdb.Translate(true, "All", _Token.eLang);

                    frm.AddFilterOption2 = "1," + _mdb.Translate(true, "Status", _Token.eLang) + "-" + _mdb.Translate(true, "Open", _Token.eLang);

                    // Only head office gets the chain-versus-head-office filter; its second value
                    // is the station's item id.
                    if (_Token.bHeadOffice)
                    {
                        frm.bUseFilter3 = true;
                        frm.sFilterName3 = "bHeadOfficeOnly";
                        frm.AddFilterOption3 = "0," + _mdb.Translate(true, "all", _Token.eLang) + "-" + _mdb.Translate(true, "Chain", _Token.eLang);
                        frm.AddFilterOption3 = _Token.iItemId + "," + _mdb.Translate(true, "HeadOffice", _Token.eLang) + "-" + _mdb.Translate(true, "only", _Token.eLang);
                    }
                    frm.bUseFilter4 = true;
                    frm.sFilterName4 = "eVatForceFree";
                    frm.AddFilterOption4 = "0," + _mdb.Translate(true, "all", _Token.eLang);
                    frm.AddFilterOption4 = "1," + _mdb.Translate(true, "With", _Token.eLang) + " " + _mdb.Translate(true, "Vat", _Token.eLang) + "-" + _mdb.Translate(true, "only", _Token.eLang);
                    frm.AddFilterOption4 = "2," + _mdb.Translate(true, "vat free", _Token.eLang) + "-" + _mdb.Translate(true, "only", _Token.eLang);
                    frm.bUseFilter5 = true;
                    frm.sFilterName5 = "iClerkId";
                    frm.AddFilterOption5 = "0," + _mdb.Translate(true, "all", _Token.eLang) + "-" + _mdb.Translate(true, "Clerk", _Token.eLang);

                    // The clerk list query is entry 23 of the '~'-separated "Misc" query set.
                    // Dates use "yyy-MM-dd", which prints the full year for four-digit years (2024
                    // stays 2024).
                    string sDesc07 = _mdb.SQLQuery("Misc").Split(Convert.ToChar("~"))[23];
                    sDesc07 = sDesc07.Replace("@iItemId", _Token.iInvoiceItemId.ToString());
                    sDesc07 = sDesc07.Replace("@dtStart", dtStart_Inv.ToString("yyy-MM-dd"));
                    sDesc07 = sDesc07.Replace("@dtEnd", dtEnd_Inv.ToString("yyy-MM-dd"));

                    DataSet users = _mdb.ds(sDesc07);

                    bool bUserCondition = true;

                    for (int i = 0; bUserCondition && i < users.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = users.Tables[0].Rows[i];
                        frm.AddFilterOption5 = dr["iUserId"].ToString() + "," + dr["sFullName"].ToString();
                    }

                    // Unless opened from a client, owner or debits report, users at permission
                    // level 10 or below (other than limited head reception) are locked to their
                    // own clerk id.
                    if (!(sIsRptPropertyOwner == "FromFrmEdtClient" || sIsRptPropertyOwner == "RptPropertyOwner" || sIsRptPropertyOwner == "RptClientsDebits") && sRptName_Inv == "Invoices" && (int)_Token.eUserPermission <= 10 && _Token.eUserPermission != eUserPermission_t.eHeadReceptionLimited)
                    {
                        frm.iDefaultValue5 = _Token.iCurrUserId;
                        frm.bDisabled5 = true;
                    }
                    

                    frm.bXlsExport = true;
                    frm.XmlRptFactory = rep;

                    frm.eType = eSimpleHtml_t.eSimpleHtml_Print;
                    frm.LoadHtml(0, 0, _mdb);
                    frm.sXML = sSqlArguments_Inv;
                    frm.bIsNotDialog = true;
                    frm.Show();



                    break;

                // Field [0] is the item and [1] the order whose payments are listed; the title is
                // fixed text plus the draft suffix when unlicensed.
                case "btOrderInvoices":

                    short iItemId_OrderInv = 0;


                    int iRegistration = 0;
                    try { iItemId_OrderInv = Convert.ToInt16(asParam[0]); }
                    catch { }

                    try { iRegistration = Convert.ToInt32(asParam[1]); }
                    catch { }

                    bool bRecieptsOnly = _mdb.GetParam(_Token.iInvoiceItemId, "bRecieptsOnly") == true.ToString();

                    string sRptName_OrderInv = "RptOrderInvoices";
                    string sTitle_OrderInv = "פירוט תשלומים להזמנה";

                    string xmlRpt_OrderInv;
                    bool bIsDraft_OrderInv;

                    if ((_Token.iLicenseType & Convert.ToInt32(eLicenseType_t.eLicenseInvoice)) > 0)
                    {
                        bIsDraft_OrderInv = false;
                    }
                    else
                    {
                        bIsDraft_OrderInv = true;
                    }

                    int iRegistration_OrderInv = -1;
                    DateTime dtStart_OrderInv = Convert.ToDateTime("01/01/2001");
                    DateTime dtEnd_OrderInv = dt.Now().AddYears(5);

                    if (bIsDraft_OrderInv)
                    { sTitle_OrderInv = sTitle_OrderInv + " " + "טיוטא"; }

                    short iHP_OrderInv = 0;
                    try { iHP_OrderInv = Convert.ToInt16(_mdb.GetParam(_Token.iInvoiceItemId, "iHPIndex")); }
                    catch { }
                    // With bRecieptsOnly "True" the receipts report is used instead, and a column
                    // flag is injected after "<NewDataSet>".
                    if (!bRecieptsOnly)
                    {
                        xmlRpt_OrderInv = EZResMgr.CData.xmlInvoiceRpt(_Token, _mdb, _Token.bHeadOffice, _Token.iInvoiceItemId, iItemId_OrderInv, iHP_OrderInv, sRptName_OrderInv, sTitle_OrderInv, iRegistration_OrderInv, dtStart_OrderInv, dtEnd_OrderInv, false, 0, iRegistration, 0);
                    }
                    else
                    {
                        xmlRpt_OrderInv = EZResMgr.CData.xmlInvoiceRpt(_Token, _mdb, _Token.bHeadOffice, _Token.iInvoiceItemId, iItemId_OrderInv, iHP_OrderInv, "RptOrderReciepts", sTitle_OrderInv, iRegistration_OrderInv, dtStart_OrderInv, dtEnd_OrderInv, false, 0, iRegistration, 0);
                        xmlRpt_OrderInv = xmlRpt_OrderInv.Replace("<NewDataSet>", "<NewDataSet><bShowRecieptsColumn>1</bShowRecieptsColumn>");
                    }

                    frmSimpleHtml frmOrderInv = new frmSimpleHtml(_Token);
                    frmOrderInv.sTitle = _mdb.Translate(sRptName_OrderInv, _Token.eLang);
                    frmOrderInv.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sRptName_OrderInv + ".xsl");
                    frmOrderInv.sXML = xmlRpt_OrderInv;
                    frmOrderInv.LoadHtml(0, 0, _mdb);
                    frmOrderInv.ShowDialog();
                    break;


                // Cancels an invoice join. Field [1] is the invoice internal key and is unguarded.
                case "btDelJoin":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    short iItemId_DelJoin = 0;
                    try
                    {
                        iItemId_DelJoin = Convert.ToInt16(asParam[0]);
                    }
                    catch
                    {
                    }

                    int iInvoiceInternalKey_DelJoin = Convert.ToInt32(asParam[1]);

                    if (_Token.eAppMode == AppMode.eClient)
                    {
                        int iBaseInvInternalKey_DelJoin = 0;
                        int iBaseInvInternalKey = 0;

                        // In client mode the base invoice of this invoice is found first, then how
                        // many invoices are joined to that base.
                        sDesc0 = "select iBaseInvInternalKey from InvoiceJoin WHERE iItemId = @iItemId AND iInvInternalKey = @iInvInternalKey";
                        sDesc0 = sDesc0.Replace("@iItemId", _Token.iInvoiceItemId.ToString());
                        sDesc0 = sDesc0.Replace("@iInvInternalKey", iInvoiceInternalKey_DelJoin.ToString());
                        try
                        {
                            iBaseInvInternalKey = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                        }
                        catch
                        {
                        }

                        if (iBaseInvInternalKey > 0)
                        {
                            sDesc0 = "select count(iLineId) from InvoiceJoin WHERE iItemId = @iItemId AND iBaseInvInternalKey = @iInvoiceInternalKey";
                            sDesc0 = sDesc0.Replace("@iItemId", _Token.iInvoiceItemId.ToString());
                            sDesc0 = sDesc0.Replace("@iInvoiceInternalKey", iBaseInvInternalKey.ToString());
                            try
                            {
                                iBaseInvInternalKey_DelJoin = Convert.ToInt32(_mdb.ExecuteScaler(sDesc0));
                            }
                            catch
                            {
                            }
                        }

                        // If more than one invoice shares the base, every join to that base is
                        // deactivated; otherwise only rows for this invoice's key are deactivated.
                        if (iBaseInvInternalKey_DelJoin > 1)
                        {
                            sDesc0 = "update InvoiceJoin set iLineStatus = 0 where iItemId = @iItemId and iBaseInvInternalKey = " + iBaseInvInternalKey;
                            sDesc0 = sDesc0.Replace("@iItemId", _Token.iInvoiceItemId.ToString());
                            sDesc0 = sDesc0.Replace("@iInvoiceInternalKey", iBaseInvInternalKey.ToString());
                        }
                        else
                        {
                            sDesc0 = "update InvoiceJoin set iLineStatus = 0 where iInvInternalKey = " + iInvoiceInternalKey_DelJoin;
                        }
                        _mdb.ExecuteSQL(sDesc0);
                    }
                    else
                    {

                        CWebService client = new CWebService(_Token);
                        // Outside client mode the web service cancels the join, and replication
                        // runs only when it succeeds.
                        if (!client.InvoiceJoin_CancelJoin(iItemId_DelJoin, iInvoiceInternalKey_DelJoin)) break;
                        CDoRepl.ReplOnDiferentThread(_Token);
                    }

                    break;

                case "CouponsCreateSeries":

                    COpenForms.OpenFrm(_Form1, _Settings, "CouponsCreateSeries");

                    break;

                // Limited head-reception users cannot open the coupon sale form.
                case "CouponsSaleSeries":

                    if (_Token.eUserPermission == eUserPermission_t.eHeadReceptionLimited)
                    {
                        CMsg.Show(_Token, _mdb.Translate("Access denied", _Token.eLang), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    COpenForms.OpenFrm(_Form1, _Settings, "CouponsSaleSeries");


                    break;

                // The _ByCouponNo variant searches the parent item by serial number from [0]. The
                // other reads [1] coupon type (unguarded) and [2] item, defaulting to the parent
                // item.
                case "RptCouponLines":
                case "RptCouponLines_ByCouponNo":

                    short iItemId_CpnLines = 0;

                    short iType_CpnLines = 0;


                    string sSerialNum_CpnLines = "";
                    if (sDesc == "RptCouponLines_ByCouponNo")
                    {
                        iItemId_CpnLines = _Token.iParentItemId;

                        sSerialNum_CpnLines = asParam[0];
                    }
                    else
                    {
                        iType_CpnLines = Convert.ToInt16(asParam[1]);

                        try { iItemId_CpnLines = Convert.ToInt16(asParam[2]); }
                        catch { iItemId_CpnLines = _Token.iParentItemId; }
                    }

                    string sReportTitle_CpnLines;

                    string sRptName_CpnLines = "RptCouponsLines";

                    sReportTitle_CpnLines = "";
                    if (sDesc == "RptCouponLines_ByCouponNo")
                    {
                        sReportTitle_CpnLines = sReportTitle_CpnLines + _Token.Dictionary.Translate("Search") + " " + _Token.Dictionary.Translate("Coupon");
                    }
                    else
                    {
                        sReportTitle_CpnLines = sReportTitle_CpnLines + _Token.Dictionary.Translate("MyCoupons", _Token.eLang) + " " + _Token.Dictionary.Translate("Statistics", _Token.eLang);
                    }

                    dtStart = Convert.ToDateTime("01/01/2001");
                    dtEnd = dt.Now().AddYears(5);

                    string sReportDesc = sReportTitle_CpnLines;
                    string sResultFile = EZReports.xmlRptCouponLines(_Token.bHeadOffice, _Token, _mdb,
                        iItemId_CpnLines, _Token.iLang, sReportDesc,
                        iType_CpnLines, 0, sSerialNum_CpnLines);

                    // The report is marked as not grouped by client.
                    sResultFile = sResultFile.Replace("<NewDataSet>", "<NewDataSet><bByClient>0</bByClient>");


                    frmSimpleHtml frmCpnLines = new frmSimpleHtml(_Token);
                    frmCpnLines.sTitle = _mdb.Translate(sRptName_CpnLines, _Token.eLang);
                    frmCpnLines.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, (sRptName_CpnLines + ".xsl"));
                    frmCpnLines.sXML = sResultFile;
                    frmCpnLines.LoadHtml(0, 0, _mdb);
                    frmCpnLines.bIsNotDialog = true;
                    frmCpnLines.Show();


                    break;

                // Field [1] is the client (unguarded) and [0] the item, defaulting to the parent
                // item. The XML is stored in the title variable from here on.
                case "RptCouponLines_Client":

                    short iItemId_CpnLines_Client = 0;

                    short iType_CpnLines_Client = 0;

                    int iClientId_CpnLines_Client = Convert.ToInt32(asParam[1]);

                    try { iItemId_CpnLines_Client = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_CpnLines_Client = _Token.iParentItemId; }

                    string sReportTitle_CpnLines_Client;

                    string sRptName_CpnLines_Client = "RptCouponsLines";

                    sReportTitle_CpnLines_Client = _Token.Dictionary.Translate("Coupons");


                    dtStart = Convert.ToDateTime("01/01/2001");
                    dtEnd = dt.Now().AddYears(5);

                    int iDetailFilter_Client = 1;




                    sReportTitle_CpnLines_Client = EZReports.xmlRptCouponLines(_Token.bHeadOffice, _Token, _mdb,
                        iItemId_CpnLines_Client, _Token.iLang, sReportTitle_CpnLines_Client,
                        iType_CpnLines_Client, iClientId_CpnLines_Client);

                    // iDetailFilter_Client is 1, so the dynamic-series flag is always added. The
                    // bByClient flag, inserted next, ends up before it.
                    if (iDetailFilter_Client != 0)
                    {
                        sReportTitle_CpnLines_Client = sReportTitle_CpnLines_Client.Replace("<NewDataSet>", "<NewDataSet><bDynamicSeries>1</bDynamicSeries>");
                    }
                    sReportTitle_CpnLines_Client = sReportTitle_CpnLines_Client.Replace("<NewDataSet>", "<NewDataSet><bByClient>1</bByClient>");

                    frmSimpleHtml frmCpnLines_Client = new frmSimpleHtml(_Token);
                    frmCpnLines_Client.sTitle = _mdb.Translate(sRptName_CpnLines_Client, _Token.eLang);
                    frmCpnLines_Client.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, (sRptName_CpnLines_Client + ".xsl"));
                    frmCpnLines_Client.sXML = sReportTitle_CpnLines_Client;
                    frmCpnLines_Client.LoadHtml(0, 0, _mdb);
                    frmCpnLines_Client.bIsNotDialog = true;
                    frmCpnLines_Client.Show();


                    break;

                // Field [1] is the client (unguarded) and [0] the item, defaulting to the parent
                // item. All the client's activities within the wide default range are reported.
                case "RptClientActivitiesHistory":

                    int iClientId_ClientActiHis = Convert.ToInt32(asParam[1]);

                    short iItemId_ClientActiHis;
                    try { iItemId_ClientActiHis = Convert.ToInt16(asParam[0]); }
                    catch { iItemId_ClientActiHis = _Token.iParentItemId; }

                    string sReportTitle_ClientActiHis;

                    string sRptName_ClientActiHis = "RptActivities";

                    sReportTitle_ClientActiHis = _mdb.Translate("Activities", _Token.eLang);


                    dtStart = Convert.ToDateTime("01/01/2001");
                    dtEnd = dt.Now().AddYears(5);

                    sReportTitle_ClientActiHis = CStatRpts.xmlRptActivitiesByLines(_Token.bHeadOffice, _Token, _mdb, iItemId_ClientActiHis, sReportTitle_ClientActiHis, dtStart, dtEnd, _Token.eLang, iClientId_ClientActiHis);

                    frmSimpleHtml frmClientActiHis = new frmSimpleHtml(_Token);
                    frmClientActiHis.sTitle = _mdb.Translate(sRptName_ClientActiHis, _Token.eLang);
                    frmClientActiHis.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "RptActivitiesByLines.xsl");
                    frmClientActiHis.sXML = sReportTitle_ClientActiHis;
                    frmClientActiHis.LoadHtml(0, 0, _mdb);
                    frmClientActiHis.bIsNotDialog = true;
                    frmClientActiHis.Show();


                    break;

                // Field [1] is the coupon type (unguarded), [2] the serial and [3] the item,
                // defaulting to the parent item. The XML result is stored in sRptName_CpnDup.
                case "btCouponDuplicates":

                    short iItemId_CpnDup = 0;

                    short iType_CpnDup0 = 0;

                    iType_CpnDup0 = Convert.ToInt16(asParam[1]);

                    string sSerialNum_CpnDup = asParam[2];

                    try { iItemId_CpnDup = Convert.ToInt16(asParam[3]); }
                    catch { iItemId_CpnDup = _Token.iParentItemId; }

                    string sReportTitle_CpnDup;

                    string sRptName_CpnDup = "RptCouponDuplicates";

                    sReportTitle_CpnDup = "RptOrders";
                    string sType_CpnDup = "";

                    sRptName_CpnDup = _mdb.xmlOrdersRpt(_Token.bHeadOffice, _Token.iItemId, sReportTitle_CpnDup, sType_CpnDup, iItemId_CpnDup, iType_CpnDup0, sSerialNum_CpnDup);

                    if (_Token.bHeadOffice)
                        sRptName_CpnDup = sRptName_CpnDup.Replace("<NewDataSet>", "<NewDataSet><bHeadOffice>1</bHeadOffice>");

                    // A result of 100 characters or fewer opens no window.
                    if (sRptName_CpnDup.Length <= 100)
                        break;

                    frmSimpleHtml frmCpnDup = new frmSimpleHtml(_Token);
                    frmCpnDup.sTitle = _mdb.Translate(sReportTitle_CpnDup, _Token.eLang);
                    frmCpnDup.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sReportTitle_CpnDup + ".xsl");
                    frmCpnDup.sXML = sRptName_CpnDup;
                    frmCpnDup.LoadHtml(500, 360, _mdb);
                    frmCpnDup.ShowDialog();



                    break;

                // Field [0] is the item and [1] the coupon line (unguarded). A missing or bad
                // validity date in [3] passes the fixed early default.
                case "UpdDelCouponLine":

                    short itembId_CpnLin_0 = 0;

                    try { itembId_CpnLin_0 = Convert.ToInt16(asParam[0]); }
                    catch { }

                    int iCouponLineId_CpnLin_0 = Convert.ToInt32(asParam[1]);
                    string SerialNum_CpnLin_0 = asParam[2];
                    DateTime dtValidityEnd_CpnLin_0 = Convert.ToDateTime("2001-01-01");
                    try { dtValidityEnd_CpnLin_0 = Convert.ToDateTime(asParam[3]); }
                    catch { }

                    CLocalMdb.UpdCouponLine(_Token, _mdb, itembId_CpnLin_0, iCouponLineId_CpnLin_0, SerialNum_CpnLin_0, dtValidityEnd_CpnLin_0);

                    break;

                // Field [1] is the coupon line (unguarded). Message 98 asks for confirmation
                // before the delete.
                case "DelCouponLine":

                    short itembId_CpnLin_0_Del = 0;

                    try { itembId_CpnLin_0_Del = Convert.ToInt16(asParam[0]); }
                    catch { }

                    int iCouponLineId_CpnLin_0_Darrel = Convert.ToInt32(asParam[1]);
                    if (CMsg.Show(_Token, _mdb.Msg(98, _Token.eLang),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.OK) break;

                    CLocalMdb.DelCouponLine(_Token, _mdb, itembId_CpnLin_0_Del, iCouponLineId_CpnLin_0_Darrel);

                    break;

                // Field [1] is the item and [2] and [3] the dates, all unguarded. The report
                // receives the item id as its filter.
                case "btClosedInquiries":

                    int iItemId_Inquiries = Convert.ToInt32(asParam[1]);

                    dtStart = Convert.ToDateTime(asParam[2]);
                    dtEnd = Convert.ToDateTime(asParam[3]);

                    COpenRpts.OpenRpt(_Settings, "ActionsInquiriesToNextStatus", dtStart, dtEnd, iItemId_Inquiries.ToString());

                    break;

                // Fields [0] item, [1] locker print type and [2] data value go unchanged to
                // PosPrint_Locker, defaulting to 0.
                case "PrintLocker":
                    short iItemId_Locker = 0;
                    short iType_Locker = 0;

                    int iData_Locker = 0;

                    try { iItemId_Locker = Convert.ToInt16(asParam[0]); }
                    catch { }
                    try { iType_Locker = Convert.ToInt16(asParam[1]); }
                    catch { }

                    try { iData_Locker = Convert.ToInt32(asParam[2]); }
                    catch { }

                    CItem myItem_Locker = _Token.GetItem(iItemId_Locker);

                    CPrintingProcs.PosPrint_Locker(_Token, myItem_Locker, _mdb, iType_Locker, iData_Locker);

                    break;

                // Field [2] is the order and [3] and [4] the dates. The dates are parsed outside
                // the inner try, so a bad date aborts through the outer catch.
                case "btRptIncome_OrderId":
                    short iOrId_Ser = 0;
                    try { iOrId_Ser = Convert.ToInt16(asParam[1]); }
                    catch { }
                    int iOrderId_Income = 0;
                    try { iOrderId_Income = Convert.ToInt32(asParam[2]); }
                    catch { }

                    DateTime dtStart_Profit = Convert.ToDateTime(asParam[3]);
                    DateTime dtEnd_Profit = Convert.ToDateTime(asParam[4]);

                    string sReportTitle_Profit = "IncomeFactory";
                    // Report errors are swallowed here. The finally always restores the cursor set
                    // to wait just before.
                    try
                    {
                        _Form1.Cursor = Cursors.WaitCursor;

                        // The report filter is a SQL condition on the order id, for example
                        // "iOrderId=1200".
                        string sSqlCondition_Profit = "iOrderId=" + iOrderId_Income;

                        COpenRpts.OpenRpt(_Settings,
                                     sReportTitle_Profit,
                                     dtStart_Profit,
                                     dtEnd_Profit,
                                     sSqlCondition_Profit);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        _Form1.Cursor = Cursors.Default;
                    }
                    break;
                
                // Event names not listed are ignored without logging.
                default:

                    break;


            }
        }
        catch(Exception exc)
        {
            // The log line carries the event name, the exception message and the stack trace on
            // the following lines.
            CLogger.LogErr(string.Format("GeneralEvent_Event {0} failed: {1}\n{2}", sDesc, exc.Message, exc.StackTrace));
        }
    } // procGeneralEvent_Event
    }

}
