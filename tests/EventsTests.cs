#if MAINWINDOW
using System;
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using EZMiscForms.Forms;
using EZResMgr;
using EZResMgr.Forms;
using Xunit;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>
    /// The names that Form1Ext handles, raised from the screens where a user does what they name, with the main window
    /// behind the licence check listening on the program's bus.
    /// </summary>
    public class EventsTests
    {
        /// <summary>Form1 behind the licence check (kept till next year) on the test's database, listening on the program's bus as its Load
        /// does, opening the screen sName (null: the report screen) as fnOpen does.</summary>
        internal static void OnScreen(CTestDb db, string sName, Action<Form1> fnOpen, Action<Form> fnUser)
        {
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
            {
                CGeneralEvent.GeneralEvent_Delegate fnListen = (sDesc, sParam) => Form1Ext.GeneralEvent_Event(frmMain, oSettings, db.Token, db.mdb, sDesc, sParam);
                db.Token.GeneralEvent.GeneralEvent_Event += fnListen;
                fnOpen(frmMain);
                using (Form frm = sName == null ? Application.OpenForms.OfType<frmSimpleHtml>().Last() : frmMain.IsFormOpen(sName))
                    fnUser(frm);
                db.Token.GeneralEvent.GeneralEvent_Event -= fnListen;
            }
        }

        /// <summary>The text of the next message box, once taken.</summary>
        internal static Func<string> NextMsg()
        {
            string sMsg = null;
            WhenShown<Form>(frm => { sMsg = frm.Controls.OfType<Label>().First().Text; Ctl<Button>(frm, "bt1").PerformClick(); }, "frmMsg");
            return () => sMsg;
        }

        /// <summary>The row iRow of the grid sGrid is made current (the screen's buttons act on it; a screen not shown takes no click).</summary>
        private static void Select(Form frm, string sGrid, int iRow)
        {
            DataGridView gv = Ctl<DataGridView>(frm, sGrid);
            gv.CurrentCell = gv.Rows[iRow].Cells[1];
        }

        private static string Status(CTestDb db, int iOrderId)
        {
            return db.mdb.ExecuteScaler("SELECT iStatus FROM Orders WHERE iOrderId = " + iOrderId) + ";" +
                db.mdb.ExecuteScaler("SELECT iStatus || ';' || isnull(iRoomStatus, 0) FROM Reservations WHERE iOrderId = " + iOrderId);
        }

        [Fact]
        public void Reservation_CheckedInFromTheReception_OnceOnly()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                Booking(db, 7, 101, 0, 1, 450);
                db.Exec("UPDATE Orders SET iStatus = 1");
                OnScreen(db, "Reception", frmMain => frmMain.bt_Click("Reception"), frm =>
                {
                    WhenShown<EZResMgr.frmEdtClient>(frmClient =>
                    {
                        frmClient.DialogResult = DialogResult.Cancel;
                        WhenShown<EZResMgr.frmOrder>(frmOrder => ((Button)frmOrder.AcceptButton).PerformClick());
                    });
                    Select(frm, "gvCheckIn", 0);
                    ((Reception)frm).CheckIn();
                    Assert.Equal("1;1;" + (int)eRoomReceptionStatus_t.CHECKIN, Status(db, 7));

                    Func<string> fnMsg = NextMsg();
                    Select(frm, "gvCheckIn", 0);
                    ((Reception)frm).CheckIn();
                    Assert.Equal("Already checked in", fnMsg());
                });
            }
        }

        /// <summary>The report opened last by its row's link, as a click on it raises (window.external.RaiseEvent sDesc, sParam): its HTML.</summary>
        internal static string DrillDown(frmSimpleHtml frm, string sDesc, string sParam)
        {
            Assert.Contains("window.external.RaiseEvent('" + sDesc + "', '" + sParam + "')", frm.sHtml);
            frm.RaiseEvent(sDesc, sParam);
            using (frmSimpleHtml frmRpt = Application.OpenForms.OfType<frmSimpleHtml>().Last())
            {
                Assert.NotSame(frm, frmRpt);
                return frmRpt.sHtml;
            }
        }

        /// <summary>The report sRpt chosen on the reports screen for dtStart..dtEnd and opened: its report screen.</summary>
        internal static frmSimpleHtml Report(Form frmReports, CTestDb db, string sRpt, DateTime dtStart, DateTime dtEnd)
        {
            ListBox lst = Ctl<ListBox>(frmReports, "lstReports");
            lst.SelectedIndex = lst.Items.IndexOf(db.mdb.Translate(sRpt, db.Token.eLang));
            Ctl<DateTimePicker>(frmReports, "dtpStart").Value = dtStart;
            Ctl<DateTimePicker>(frmReports, "dtpEnd").Value = dtEnd;
            ((frmReports)frmReports).OpenRpt();
            return Application.OpenForms.OfType<frmSimpleHtml>().Last();
        }

        [Fact]
        public void Reports_TheirRowsLinks_OpenTheReportTheyNameComputedForThatRow()
        {
            using (CTestDb db = new CTestDb())
            {
                OpenRptsTests.Orders(db);
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, iDeptId, iSubDeptId, cPrice) VALUES (1, 30, 'Wine', 4, 41, 80), (1, 31, 'Cake', 4, 42, 20)");
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus) VALUES (1, 1, 1, 30, 2, 80, 1), (1, 2, 2, 31, 1, 20, 1)");
                DateTime D = new DateTime(2026, 3, 10);
                // the services report's "more" on an extra: its orders
                OnScreen(db, null, frmMain => MidaLia.MyClasses.COpenRpts.OpenRpt(db.Token, db.mdb, "RptServices", D, D), frm =>
                {
                    string sOrders = DrillDown((frmSimpleHtml)frm, "btMoreRptServices", ";30;0;2026-03-10;2026-03-10");
                    Assert.Contains("<td>Wine</td>", sOrders);
                    Assert.DoesNotContain("Cake", sOrders);
                    // its extra: that extra's sales
                    string sSales = DrillDown((frmSimpleHtml)frm, "btDrillDown_RestStatItem", ";4;30;2026-03-10;2026-03-10");
                    Assert.Contains("<td>Wine</td>", sSales);
                    Assert.DoesNotContain("Cake", sSales);
                });
                // the income report's order: its income
                OnScreen(db, "frmReports", frmMain => frmMain.bt_Click("frmReports"), frm =>
                {
                    using (frmSimpleHtml frmIncome = Report(frm, db, "xmlIncome_Detailed_GroupByOrder", D, D))
                    {
                        string sIncome = DrillDown(frmIncome, "btRptIncome_OrderId", ";1;1;2026-03-10;2026-03-11");
                        Assert.Contains("<td>500</td>", sIncome);
                        Assert.Contains("<td>160</td>", sIncome);
                        Assert.DoesNotContain("<td>300</td>", sIncome);
                    }
                });
                // a plain report's "Excel": its rows in a CSV file of the folder chosen
                OnScreen(db, null, frmMain => MidaLia.MyClasses.COpenRpts.OpenRpt(db.Token, db.mdb, "Bills", D, D), frm =>
                {
                    Assert.Contains("window.external.ExportToExcel('Bills')", ((frmSimpleHtml)frm).sHtml);
                    MainWindowJobsTests.PickFolder(db.sDataDir);
                    Func<string> fnMsg = NextMsg();
                    ((frmSimpleHtml)frm).ExportToExcel("Bills");
                    Assert.Contains(db.sDataDir, fnMsg());
                    string sCsv = System.IO.File.ReadAllText(System.IO.Path.Combine(db.sDataDir, "Bills.csv"));
                    Assert.Contains("Dana Levi", sCsv);
                    Assert.DoesNotContain("sRptName", sCsv);
                });
                // the orders report's summary of an order
                OnScreen(db, null, frmMain =>
                {
                    frmSimpleHtml frmOrders = new frmSimpleHtml(db.Token);
                    frmOrders.sXslPath = EZMiscForms.XslFactory.XmlXslPath(db.Token, db.mdb, db.Token.eLang, "RptOrders.xsl");
                    frmOrders.sXML = db.mdb.xmlOrdersRpt(false, 1, 1, "RptOrders", "RptOrders", 2, 1, eOrderLineType_t.All);
                    frmOrders.LoadHtml(0, 0, db.mdb);
                    frmOrders.Show();
                }, frm =>
                {
                    string sSummary = DrillDown((frmSimpleHtml)frm, "btRptResSummary", ";2;2");
                    Assert.Contains("2 - Avi Cohen", sSummary);
                    Assert.DoesNotContain("Dana Levi", sSummary);
                });
            }
        }

        [Fact]
        public void Reports_TheirInvoiceAndReservationLinks_OpenTheInvoiceOrOrderOfThatRow()
        {
            using (CTestDb db = Hotel())
            {
                db.Token.iLicenseType = (int)eLicenseType_t.eLicenseInvoice;
                Booking(db, 9, 102, -3, -1, 800);
                db.Exec("INSERT INTO Agents (iItemId, iAgentId, sDesc, iClientId) VALUES (1, 4, 'Tours', 6)");
                db.Exec("INSERT INTO tblJoins (iItemId, iJoinType, iLeftId, iRightId) VALUES (1, 8, 6, 102)");
                db.Exec("UPDATE Orders SET iAgentId = 4 WHERE iOrderId = 9");
                // the agents report: the agent's invoice of an order
                OnScreen(db, null, frmMain => MidaLia.MyClasses.COpenRpts.OpenRpt(db.Token, db.mdb, "Agents", DateTime.Today.AddDays(-5), DateTime.Today), frm =>
                {
                    Assert.Contains("window.external.RaiseEvent('btCheckOut_Agent_Merakezet', '1;4;1*9')", ((frmSimpleHtml)frm).sHtml);
                    Assert.Contains("window.external.RaiseEvent('btCheckOut_Agent', '1;9')", ((frmSimpleHtml)frm).sHtml);
                    ((frmSimpleHtml)frm).RaiseEvent("btCheckOut_Agent", "1;9");
                    using (EZInvoice.frmInvoice frmInvoice = Application.OpenForms.OfType<EZInvoice.frmInvoice>().Single())
                        Assert.Equal("Total 800.00", Ctl<Label>(frmInvoice, "lblTotal").Text);
                });
                // the coupons report: a coupon's invoice
                db.Exec("INSERT INTO CouponLines (iItemId, sCouponNo, cValue, iClientId, dtCreated) VALUES (1, 'C-17', 100, 6, '" + Day(0) + "')");
                OnScreen(db, null, frmMain => MidaLia.MyClasses.COpenRpts.OpenRpt(db.Token, db.mdb, "Coupons", DateTime.Today, DateTime.Today), frm =>
                {
                    string sParam = "1^1;6;" + Day(0) + ";" + Day(0), sTotal = null;
                    Assert.Contains("window.external.RaiseEvent('btCoupons_CreateInvoice', '" + sParam + "')", ((frmSimpleHtml)frm).sHtml);
                    WhenShown<EZInvoice.frmInvoice>(frmInvoice => { sTotal = Ctl<Label>(frmInvoice, "lblTotal").Text; frmInvoice.DialogResult = DialogResult.Cancel; });
                    ((frmSimpleHtml)frm).RaiseEvent("btCoupons_CreateInvoice", sParam);
                    Assert.Equal("Total 100.00", sTotal);
                    using (frmSimpleHtml frmCoupons = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                        Assert.NotSame(frm, frmCoupons);
                });
                // the owners' report: the owner's invoice of his room's line
                OnScreen(db, "frmReports", frmMain => frmMain.bt_Click("frmReports"), frm =>
                {
                    using (frmSimpleHtml frmRpt = Report(frm, db, "xmlIncome_Detailed_PropertyOwner2", DateTime.Today.AddDays(-5), DateTime.Today))
                    {
                        Assert.Contains("window.external.RaiseEvent('btMonthlyPropertyOwner_CreateInvoice', '1^9^1^800^102;6')", frmRpt.sHtml);
                        frmRpt.RaiseEvent("btMonthlyPropertyOwner_CreateInvoice", "1^9^1^800^102;6");
                    }
                    using (EZInvoice.frmInvoice frmInvoice = Application.OpenForms.OfType<EZInvoice.frmInvoice>().Single())
                        Assert.Equal("Total 800.00", Ctl<Label>(frmInvoice, "lblTotal").Text);
                });
                // the apartments' report: a new reservation of the owner's room
                OnScreen(db, null, frmMain => MidaLia.MyClasses.COpenRpts.OpenRpt(db.Token, db.mdb, "AptMng"), frm =>
                {
                    Assert.Contains("window.external.RaiseEvent('btEdtReservation_AptMng', ';1;0;102;6')", ((frmSimpleHtml)frm).sHtml);
                    string sOrder = null;
                    WhenShown<EZResMgr.frmOrder>(frmOrder => { sOrder = frmOrder.iPropertyOwner_ConnectedRoomId + ";" + frmOrder.iOpenArgs_ClientId; frmOrder.DialogResult = DialogResult.Cancel; });
                    ((frmSimpleHtml)frm).RaiseEvent("btEdtReservation_AptMng", ";1;0;102;6");
                    Assert.Equal("102;6", sOrder);
                });
            }
        }

        [Fact]
        public void ActivitiesBoard_ABookedCellsRightClick_PrintsItsGroupsTiming()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, DateTime.Today);
                OnScreen(db, "ActivitiesBoard", frmMain => frmMain.bt_Click("ActivitiesBoard"), frm =>
                {
                    ((ActivitiesBoard)frm).RefreshDisplay();
                    Assert.Contains("window.external.PrintGroupTiming(1)", ((ActivitiesBoard)frm).sHtml);
                    ((ActivitiesBoard)frm).PrintGroupTiming(1);
                    using (frmSimpleHtml frmTiming = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                        Assert.Contains("Dana Levi", frmTiming.sHtml);
                });
            }
        }

        [Fact]
        public void ActivitiesBoard_AnActivitysTimingsOpen_AndItsDeletionKeepsItsPastRepeat_WithItsMessage()
        {
            using (CTestDb db = new CTestDb())
            {
                BoardsTests.Activities(db, DateTime.Today);
                db.Exec("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iWorkerId, iRoomStatus) VALUES (1, 1, 1, 1, 1, '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 12:00:00', '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 13:00:00', 1, 7, 2)");
                OnScreen(db, "ActivitiesBoard", frmMain => frmMain.bt_Click("ActivitiesBoard"), frm =>
                {
                    ActivitiesBoard frmBoard = (ActivitiesBoard)frm;
                    frmBoard.RefreshDisplay();
                    Assert.Contains("window.external.ActivityTiming(1, 1, 1)", frmBoard.sHtml);
                    Assert.Contains("window.external.DeleteActivityTiming(1, 1, 0, event.shiftKey)", frmBoard.sHtml);
                    int iTimings = 0;
                    string sRepeat = null;
                    WhenShown<ActivityTimingNew>(frmTiming => { iTimings = frmTiming.TimingsAsString.Split('~').Length; sRepeat = frmTiming.TimingsAsString.Split('~')[1]; frmTiming.DialogResult = DialogResult.Cancel; });
                    frmBoard.ActivityTiming(1, 1, 1);
                    Assert.Equal(2, iTimings);
                    // the repeat keeps its own worker and room status
                    Assert.EndsWith("^7^2", sRepeat);

                    Func<string> fnMsg = null;
                    WhenShown<Form>(frmAsk => { fnMsg = NextMsg(); Ctl<Button>(frmAsk, "bt1").PerformClick(); }, "frmMsg");
                    frmBoard.DeleteActivityTiming(1, 1, 0, false);
                    Assert.Equal("Activities that took place in the past were not deleted.", fnMsg());
                    Assert.Equal("0;1", db.mdb.ExecuteScaler("SELECT group_concat(iStatus, ';') FROM (SELECT iStatus FROM Activities WHERE iAddsLineId = 1 ORDER BY iIndex)"));
                });
            }
        }

        /// <summary>The hotel, its station cash register 2 of invoice book 1 in a window of its own, with a slip printer.</summary>
        private static CTestDb CashRegisterHotel()
        {
            CTestDb db = Hotel();
            CashRegisterTests.UseDemoPosPrinter(db);
            db.Token.eLang = eLang_t.English;
            db.Token.iInvoiceItemId = 1;
            db.mdb.SetParam("iCashRegistrNo", "2");
            db.mdb.SetParam("bCashRegSaparateWindow", true.ToString());
            return db;
        }

        [Fact]
        public void CashRegister_TakesAPaidOut_RefusesAZReportWithNoSales_AndClosesItsSalesWithOne()
        {
            using (CTestDb db = CashRegisterHotel())
            {
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, cPrice) VALUES (1, 5, 'Wine', 175.25)");
                db.mdb.SetParam(1, "InvoiceBusinessName", "Hotel Dan Ltd");
                db.mdb.SetParam(1, "InvoiceSelfAddress", "1 Sea Road");
                OnScreen(db, "CashRegister", frmMain => frmMain.bt_Click("CashRegister"), frm =>
                {
                    Assert.True(db.Token.bCashRegOpen);
                    Func<string> fnMsg = NextMsg();
                    Ctl<Button>(frm, "btRptZ").PerformClick();
                    Assert.Equal("No sales since the last Z report", fnMsg());

                    WhenShown<DlgCalculator>(frmCalc => { Ctl<NumericUpDown>(frmCalc, "numValue").Value = 150; Ctl<Button>(frmCalc, "btOK").PerformClick(); });
                    Ctl<Button>(frm, "btPaidOut").PerformClick();
                    Assert.Contains(CashRegisterTests.Printed(db), s => s.StartsWith("Cash ") && s.EndsWith(" " + 150m.ToString("N2")));
                    // printed again from the register's history
                    Ctl<ComboBox>(frm, "cmbHistory").SelectedIndex = 0;
                    Ctl<Button>(frm, "btReprint").PerformClick();
                    Assert.Equal(2, CashRegisterTests.Printed(db).Count(s => s.Trim() == "PaidOut"));

                    // a sale: invoiced through the invoice screen, its slip printed
                    Ctl<ListBox>(frm, "lstExtras").SelectedIndex = 0;
                    Ctl<NumericUpDown>(frm, "numQty").Value = 2;
                    Ctl<Button>(frm, "btAdd").PerformClick();
                    WhenShown<EZInvoice.frmInvoice>(frmInvoice => Ctl<Button>(frmInvoice, "btSave").PerformClick());
                    Ctl<Button>(frm, "btOK").PerformClick();
                    Assert.Contains(CashRegisterTests.Printed(db), s => s.Contains("Total " + 350.5m.ToString("N2")));
                    WhenShown<DlgTouchScreen_SelectItemFromList>(frmDlg => { Ctl<ListBox>(frmDlg, "lstItems").SelectedIndex = 0; Ctl<Button>(frmDlg, "btOK").PerformClick(); });
                    Ctl<Button>(frm, "btRptZ").PerformClick();
                    // the Z report's screen prints it on the slip printer
                    using (frmSimpleHtml frmRptZ = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                        Ctl<Button>(frmRptZ, "btPosPrint").PerformClick();
                    frm.Close();
                });
                Assert.False(db.Token.bCashRegOpen);

                Assert.Equal("2;3;1;1", string.Join(";", db.mdb.ds("SELECT iCashRegNo, iActionType, iInvoiceInternalKey_Start, iInvoiceInternalKey_End FROM CashRegHistory WHERE iActionType = 3")
                    .Tables[0].Rows[0].ItemArray));
                string[] aPrinted = CashRegisterTests.Printed(db);
                Assert.Contains(aPrinted.Skip(Array.FindLastIndex(aPrinted, s => s.Trim() == "RptZ")), s => s.EndsWith(" " + 350.5m.ToString("N2")));
            }
        }

        [Fact]
        public void CashRegister_XReport_DetailedPrintsTheSalesLines_TotalOnlyShowsTheirTotal()
        {
            using (CTestDb db = CashRegisterHotel())
            {
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, dtCreated, iCashRegistrNo, bCashReg) VALUES (1, 1, '2026-03-05 10:00', 2, 1)");
                db.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iTenderId, iCurrency, cAmount) VALUES (1, 1, 1, 1, 388)");
                OnScreen(db, "CashRegister", frmMain => frmMain.bt_Click("CashRegister"), frm =>
                {
                    // the choices: "total only", then "detailed"
                    WhenShown<DlgTouchScreen_SelectItemFromList>(frmDlg => { Ctl<ListBox>(frmDlg, "lstItems").SelectedIndex = 1; Ctl<Button>(frmDlg, "btOK").PerformClick(); });
                    Ctl<Button>(frm, "btRptX").PerformClick();
                    Assert.Contains(CashRegisterTests.Printed(db), s => s.StartsWith("05/03/2026") && s.EndsWith(" " + 388m.ToString("N2")));

                    WhenShown<DlgTouchScreen_SelectItemFromList>(frmDlg => { Ctl<ListBox>(frmDlg, "lstItems").SelectedIndex = 0; Ctl<Button>(frmDlg, "btOK").PerformClick(); });
                    Ctl<Button>(frm, "btRptX").PerformClick();
                    using (frmSimpleHtml frmRptX = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                    {
                        Assert.Contains("388.00", frmRptX.sHtml);
                        Assert.DoesNotContain("class=\"Line\"", frmRptX.sHtml);
                    }
                    frm.Close();
                });
            }
        }

        [Fact]
        public void OrdersExtras_TheirBonsPrintedFromTheOrder_OnceEach()
        {
            Assert.Equal(1, OrdersExtraPrinted("btBon").Count(s => s.Trim() == "Massage"));
        }

        /// <summary>What the slip printer printed when the order's button sBt was pressed twice for its extra (a massage for two).</summary>
        internal static string[] OrdersExtraPrinted(string sBt)
        {
            using (CTestDb db = Hotel())
            {
                CashRegisterTests.UseDemoPosPrinter(db);
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                Booking(db, 7, 101, 0, 1, 450);
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc) VALUES (1, 30, 'Massage')");
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iExtraId, iQty, cPrice) VALUES (1, 7, 30, 2, 250)");
                OnScreen(db, "frmReservations", frmMain => frmMain.bt_Click("frmReservations"), frm =>
                {
                    Select(frm, "gvReservations", 0);
                    ((frmReservations)frm).OpenOrder();
                    using (EZResMgr.frmOrder frmOrder = Application.OpenForms.OfType<EZResMgr.frmOrder>().Single())
                    {
                        Ctl<Button>(frmOrder, sBt).PerformClick();
                        Ctl<Button>(frmOrder, sBt).PerformClick();
                    }
                });
                return CashRegisterTests.Printed(db);
            }
        }

        [Fact]
        public void Coupon_SoldThenDeletedByItsNumber_IsNoLongerAmongTheSoldOnes()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO CouponLines (iItemId, iCouponId, iSeriesId, sCouponNo, iStatus, iClientId) VALUES (1, 4, 1, '5001', 1, 1), (1, 4, 1, '5002', 1, 1)");
                Func<string> fnMsg = null;
                OnScreen(db, "Coupons_SaleSeries", frmMain =>
                {
                    WhenShown<Coupons_SaleSeries>(frm =>
                    {
                        Ctl<TextBox>(frm, "txtCouponNo").Text = "5002";
                        fnMsg = NextMsg();
                        Ctl<Button>(frm, "btDelCoupon").PerformClick();
                        frm.Close();
                    });
                    db.Token.GeneralEvent.RaiseEvent("CouponsSaleSeries", "");
                }, frm => { });
                Assert.Equal("Delete this coupon line?", fnMsg());
                string sSold = EZMisc.EZReports.xmlRptCouponLines(false, db.Token, db.mdb, 1, 0, "", 1, 0);
                Assert.Contains("<sCouponNo>5001</sCouponNo>", sSold);
                Assert.DoesNotContain("5002", sSold);
            }
        }
    }
}
#endif
