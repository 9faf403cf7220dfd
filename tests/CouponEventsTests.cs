#if MAINWINDOW
using System;
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using EZResMgr;
using EZResMgr.Forms;
using Xunit;
using static MidaLia.Tests.EventsTests;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>The coupons' names on the program's bus: the coupon lines report's links and a sold coupon changed on the sale screen;
    /// the coupons' menus of a hotel, the coupon found by its number and the sale from the coupons report.</summary>
    public class CouponEventsTests
    {
        [Fact]
        public void CouponLinesReport_ARowsLinks_TheOrdersThatUsedItsNumber_AndItsCouponToPrint()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO CouponTypes (iItemId, iCouponId, sDesc) VALUES (1, 4, 'Spa voucher')");
                db.Exec("INSERT INTO CouponLines (iItemId, iCouponId, iSeriesId, sCouponNo, cValue, iStatus, iClientId, dtCreated, dtValidEnd, iCreatedBy) VALUES " +
                    "(1, 4, 1, 'C-17', 300, 1, 1, '" + Day(0) + "', '" + Day(30) + "', 0), (1, 4, 2, 'C-17', 300, 1, 1, '" + Day(0) + "', '" + Day(30) + "', 0), (1, 4, 1, 'D-18', 100, 1, 1, '" + Day(0) + "', '" + Day(30) + "', 0)");
                for (int i = 1; i <= 3; i++)
                    db.Exec("INSERT INTO ResLinesLines (iItemId, iReservationLineId, iCouponInvoiceId) VALUES (1, " + Booking(db, 6 + i, 101, i, i + 1, 450) + ", " + i + ")");
                OnScreen(db, null, frmMain => db.Token.GeneralEvent.RaiseEvent("RptCouponLines_ByCouponNo", "C-17"), frm =>
                {
                    Assert.Contains("Spa voucher C-17", DrillDown((frmSimpleHtml)frm, "btPrintDynamicCoupon", ";1;2"));

                    string sOrders = null;
                    Assert.Contains("window.external.RaiseEvent('btCouponDuplicates', ';4;C-17;1')", ((frmSimpleHtml)frm).sHtml);
                    MainWindowJobsTests.WhenShown(frmDup => frmDup.Modal && frmDup is frmSimpleHtml, frmDup => { sOrders = ((frmSimpleHtml)frmDup).sHtml; frmDup.Close(); });
                    ((frmSimpleHtml)frm).RaiseEvent("btCouponDuplicates", ";4;C-17;1");
                    Assert.Contains("'btRptResSummary', ';1;7'", sOrders);
                    Assert.Contains("'btRptResSummary', ';1;8'", sOrders);
                    Assert.DoesNotContain("';1;9'", sOrders);
                });
            }
        }

        [Fact]
        public void Coupon_SoldOne_ItsNumberAndEndDateChangedOnTheSaleScreen()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO CouponLines (iItemId, iCouponId, iSeriesId, sCouponNo, iStatus, iClientId, dtValidEnd) VALUES (1, 4, 1, '5001', 1, 1, '" + Day(30) + "'), (1, 4, 1, '5002', 1, 1, '" + Day(30) + "')");
                OnScreen(db, "Coupons_SaleSeries", frmMain =>
                {
                    WhenShown<Coupons_SaleSeries>(frm =>
                    {
                        Ctl<TextBox>(frm, "txtCouponNo").Text = "5002";
                        Ctl<TextBox>(frm, "txtNewCouponNo").Text = "5012";
                        Ctl<DateTimePicker>(frm, "dtpValidEnd").Value = new DateTime(2030, 1, 31);
                        Ctl<DateTimePicker>(frm, "dtpValidEnd").Checked = true;
                        Ctl<Button>(frm, "btUpdCoupon").PerformClick();
                        frm.Close();
                    });
                    db.Token.GeneralEvent.RaiseEvent("CouponsSaleSeries", "");
                }, frm => { });
                Assert.Equal("5001 " + Day(30) + ";5012 2030-01-31", db.mdb.ExecuteScaler("SELECT group_concat(sCouponNo || ' ' || substr(dtValidEnd, 1, 10), ';') FROM CouponLines"));
            }
        }

        [Fact]
        public void CouponMenus_AHotelInItems_EnabledAtStart()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("UPDATE Items SET iItemType = " + (int)eItemType_t.Hotel);
                OnScreen(db, "Coupons_SaleSeries", frmMain =>
                {
                    // as Form1_Shown sets them: the properties read, then the menus
                    db.mdb.RefreshTokenItemsList(db.Token);
                    frmMain.Translate();
                    foreach (string sMenu in new[] { "myCouponTypesToolStripMenuItem", "couponsCreateSeriesToolStripMenuItem", "planningBoardToolStripMenuItem" })
                        Assert.True(SettingsJobsTests.MenuItem(frmMain, sMenu).Enabled, sMenu);
                }, frm => { });
            }
        }

        [Fact]
        public void FindCoupon_ASoldCouponsNumber_ShowsItsLine_ANumberNotMadeNone()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO CouponLines (iItemId, iCouponId, iSeriesId, sCouponNo, cValue, iStatus, iClientId) VALUES (1, 4, 1, '5001', 300, 1, 1), (1, 4, 1, '7001', 300, 1, 1)");
                foreach (string sCouponNo in new[] { "5001", "6001" })
                    OnScreen(db, null, frmMain =>
                    {
                        WhenShown<FindRes>(frm => { Ctl<TextBox>(frm, "txtFind").Text = sCouponNo; Ctl<Button>(frm, "btOK").PerformClick(); });
                        SettingsJobsTests.Menu(frmMain, "toolStripMenuItem_FindCoupon");
                    }, frm =>
                    {
                        string sHtml = ((frmSimpleHtml)frm).sHtml;
                        Assert.Equal(sCouponNo == "5001" ? 1 : 0, OpenRptsTests.Lines(sHtml));
                        Assert.DoesNotContain("7001", sHtml);
                    });
            }
        }

        [Fact]
        public void CouponsReport_ListsASeriesCoupons_ItsSaleLink_OpensTheSaleScreen_WhereASaleIsKept()
        {
            using (CTestDb db = Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana Levi')");
                // a series as Coupons > create series makes it: its date, value and validity on its header only
                CCouponHeaderLine oSeries = new CCouponHeaderLine { mdb = db.mdb, iCouponId = 4, sCouponSerialNoStart = "5001", iQty = 2, cValue = 150, dtValidStart = DateTime.Today, dtValidEnd = new DateTime(2030, 1, 31) };
                oSeries.InsUpd(1, 0, 0);
                OnScreen(db, "frmReports", frmMain => frmMain.bt_Click("frmReports"), frm =>
                {
                    using (frmSimpleHtml frmRpt = Report(frm, db, "Coupons", DateTime.Today, DateTime.Today))
                    {
                        string sHtml = System.Text.RegularExpressions.Regex.Replace(frmRpt.sHtml, ">\\s+<", "><");
                        Assert.Equal(2, OpenRptsTests.Lines(sHtml));
                        Assert.Contains("<td>5002</td><td>1</td><td>150</td><td>0</td><td>2030-01-31</td>", sHtml);
                        Assert.Contains("window.external.RaiseEvent('CouponsSaleSeries', '')", frmRpt.sHtml);
                        WhenShown<Coupons_SaleSeries>(frmSale =>
                        {
                            Ctl<ComboBox>(frmSale, "cbClient").SelectedValue = 1;
                            Ctl<Button>(frmSale, "btSale").PerformClick();
                        });
                        frmRpt.RaiseEvent("CouponsSaleSeries", "");
                    }
                });
                Assert.Equal("5001 1 1;5002 0 0", db.mdb.ExecuteScaler("SELECT group_concat(sCouponNo || ' ' || iStatus || ' ' || isnull(iClientId, ''), ';') FROM CouponLines"));
            }
        }
    }
}
#endif
