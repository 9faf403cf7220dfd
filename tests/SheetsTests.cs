#if MAINWINDOW
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using EZResMgr;
using Xunit;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>
    /// The XSL sheets of the print and report screens that Form1Ext's events open, behind the licence check: each screen's
    /// sHtml holds what its event computed, and ErrLog.txt names no sheet. Compiled with the main window.
    /// </summary>
    public class SheetsTests
    {
        /// <summary>Raises sDesc with sParam on Form1Ext from the main window; the HTML of the report screen that it opened (shown or as a dialog).</summary>
        private static string Html(CTestDb db, string sDesc, string sParam)
        {
            string sHtml = null;
            WhenShown<frmSimpleHtml>(frm => { sHtml = frm.sHtml; frm.Close(); });
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
            {
                Form1Ext.GeneralEvent_Event(frmMain, oSettings, db.Token, db.mdb, sDesc, sParam);
                for (int i = 0; i < 200 && sHtml == null; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            Assert.NotNull(sHtml);
            return System.Text.RegularExpressions.Regex.Replace(sHtml, ">\\s+<", "><");
        }

        private static string sErrLog = EZMisc.CLogger.GetDefaultDataDir() + "ErrLog.txt";

        private static int ErrLogLength()
        {
            return File.Exists(sErrLog) ? File.ReadAllText(sErrLog).Length : 0;
        }

        private static void NoSheetMissing(int iErrLog)
        {
            Assert.DoesNotContain(".xsl", ErrLogLength() > iErrLog ? File.ReadAllText(sErrLog).Substring(iErrLog) : "");
        }

        [Fact]
        public void InvoiceSheets_TheFullPageInvoice_AndTheInvoicesOfTheOrderAndOfTheClient()
        {
            using (CTestDb db = Hotel())
            {
                int iErrLog = ErrLogLength();
                db.Token.iInvoiceItemId = 1;
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iInvoiceType, iOrderId, iClientId, dtCreated, cAmount, cVat, cTotal) VALUES (1, 8001, 0, 7, 1, '" + Day(0) + "', 450, 76.5, 526.5)");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, iInvoiceType, iOrderId, iClientId, dtCreated, cAmount, cVat, cTotal) VALUES (1, 8002, 0, 9, 2, '" + Day(0) + "', 100, 17, 117)");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iIndex, sDesc, iQty, cUnitPrice, cPrice) VALUES (1, 1, 1, 'Room 101', 1, 450, 450)");
                db.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iIndex, iTenderId, sDetails, cAmount) VALUES (1, 1, 1, 3, 'Visa 4580', 526.5)");

                string sInvoice = Html(db, "btPrintInvoice", "1;1");
                Assert.Contains("8001", sInvoice);
                Assert.Contains("<td>Room 101</td><td>1</td><td>450.00</td><td>450.00</td>", sInvoice);
                Assert.Contains("<td>cTotal</td><td>526.50</td>", sInvoice);
                Assert.Contains("<td>Visa 4580</td><td>526.50</td>", sInvoice);
                foreach (string sByOrder in new[] { Html(db, "btInvoices_ByOrder", "0;1;7"), Html(db, "btOrderInvoices", "1;7") })
                {
                    Assert.Contains("<td>8001</td>", sByOrder);
                    Assert.Contains("<td>Dana Levi</td><td>7</td><td>450.00</td><td>76.50</td><td>526.50</td>", sByOrder);
                    Assert.DoesNotContain("8002", sByOrder);
                }
                string sClient = Html(db, "btClientInvoices", "1;1");
                Assert.Contains("<td>8001</td>", sClient);
                Assert.DoesNotContain("8002", sClient);
                NoSheetMissing(iErrLog);
            }
        }

        [Fact]
        public void CashRegisterSheets_TheZReportsTendersAndTotal_TheCashCount_AnExtrasSlip_AndACardSlip()
        {
            using (CTestDb db = Hotel())
            {
                int iErrLog = ErrLogLength();
                db.Token.iInvoiceItemId = 1;
                db.Token.iLoginItemId = 1;
                db.Token.PrintSettings = new CPrintSettings();
                db.Token.PrintSettings.Init(db.mdb);
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceId, bCashReg, dtCreated, cAmount) VALUES (1, 8001, 1, '" + Day(0) + "', 350.5), (1, 8002, 1, '" + Day(0) + "', 1200)");
                db.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iIndex, iTenderId, iCurrency, cAmount) VALUES (1, 1, 1, 1, 1, 350.5), (1, 2, 1, 3, 1, 1200)");
                WhenShown<EZMiscForms.Forms.DlgTouchScreen_SelectItemFromList>(dlg =>
                {
                    Ctl<ListBox>(dlg, "lstItems").SelectedIndex = 0;
                    Ctl<Button>(dlg, "btOK").PerformClick();
                });
                string sRptZ = Html(db, "CashRegRptZ", "0;bNarrow");
                Assert.Contains("350.50", sRptZ);
                Assert.Contains("1,200.00", sRptZ);
                Assert.Contains("<td>cSumTotal</td><td>1,550.50</td>", sRptZ);

                db.Exec("INSERT INTO KupaRpt (iItemId, iCashRegNo, dtCreated, cAmount, sDetails) VALUES (1, 2, '" + Day(0) + "', 730, 'Evening count')");
                string sKupa = Html(db, "btShowKupaRpt", "1;1");
                Assert.Contains("<td>Evening count</td>", sKupa);

                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc) VALUES (1, 7, 'Massage')");
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iExtraId, iQty, sRemark) VALUES (1, 40, 7, 3, 'at noon')");
                string sBon = Html(db, "PrintBon", "1;1;40;0");
                Assert.Contains("<td>sDesc</td><td>Massage</td>", sBon);
                Assert.Contains("<td>sRemark</td><td>at noon</td>", sBon);
                string sSlip = Html(db, "CCSlipDefaultPrint", "x;<root><Slip><sBussinessName>Hotel Dan Ltd</sBussinessName><sCCNumber>****4580</sCCNumber><cAmount>1200</cAmount></Slip></root>");
                Assert.Contains("<td>sCCNumber</td><td>****4580</td>", sSlip);
                Assert.Contains("<td>cAmount</td><td>1,200.00</td>", sSlip);
                NoSheetMissing(iErrLog);
            }
        }

        [Fact]
        public void CouponsSheets_TheCouponsLines_AClientsCoupons_AndACouponToPrint()
        {
            using (CTestDb db = Hotel())
            {
                int iErrLog = ErrLogLength();
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 5, 'Dana Levi')");
                db.Exec("INSERT INTO CouponTypes (iItemId, iCouponId, sDesc) VALUES (1, 4, 'Spa voucher')");
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc) VALUES (1, 7, 'Massage')");
                db.Exec("INSERT INTO CouponLines (iItemId, iCouponId, iSeriesId, sCouponNo, cValue, iStatus, iClientId, dtCreated, dtValidEnd, iCreatedBy) VALUES " +
                    "(1, 4, 1, 'C-17', 300, 1, 5, '" + Day(0) + "', '" + Day(30) + "', 0), (1, 4, 1, 'D-18', 100, 1, 0, '" + Day(0) + "', '" + Day(30) + "', 0)");
                db.Exec("INSERT INTO CouponLinesLines (iItemId, iCouponInternalKey, iIndex, iExtraItemId, iExtraId, iQty) VALUES (1, 1, 0, 1, 7, 2)");

                string sLines = Html(db, "RptCouponLines_ByCouponNo", "C-");
                Assert.Contains("<td>C-17</td>", sLines);
                Assert.DoesNotContain("D-18", sLines);
                string sClient = Html(db, "RptCouponLines_Client", "1;5");
                Assert.Contains("<td>Dana Levi</td>", sClient);
                Assert.DoesNotContain("D-18", sClient);
                string sCoupon = Html(db, "btPrintDynamicCoupon", "x;1;1");
                Assert.Contains("Spa voucher C-17", sCoupon);
                Assert.Contains("<td>Massage</td><td>2</td>", sCoupon);
                Assert.Contains("Dana Levi", sCoupon);
                NoSheetMissing(iErrLog);
            }
        }

        [Fact]
        public void ReservationSheets_TheRegistrationCard_TheLinesHistory_AndTheOrdersOfAStatus()
        {
            using (CTestDb db = Hotel())
            {
                int iErrLog = ErrLogLength();
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (1, 1, 'Dana Levi', '050-1234567')");
                int iLineId = Booking(db, 7, 101, 0, 2, 450);
                db.Exec("UPDATE Reservations SET iStatus = 1");
                db.Exec("INSERT INTO ResLinesHistory (iItemId, iLineId, dtUpdate) VALUES (1, " + iLineId + ", '" + Day(-1) + "')");
                db.Token.iLicenseType = (int)eLicenseType_t.eLicenseInvoice;

                string sCard = Html(db, "GuestRegCard", "1;7;0;" + iLineId);
                Assert.Contains("<td>sFullName</td><td>Dana Levi</td>", sCard);
                Assert.Contains("<td>iRoomId</td><td>101</td>", sCard);
                Assert.Contains("<td>7</td><td>1</td><td>10</td><td>101</td>", Html(db, "btShowResHistory", "1;7;0;1"));
                Assert.Contains("<td>7</td><td>0</td><td>1</td><td>1</td><td>Dana Levi</td>", Html(db, "btMoreOrdersMarketingMgr", "x;1;90;" + Day(-1) + ";" + Day(3)));
                NoSheetMissing(iErrLog);
            }
        }
    }
}
#endif
