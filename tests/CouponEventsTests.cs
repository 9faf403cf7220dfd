#if MAINWINDOW
using System;
using System.Windows.Forms;
using EZResMgr;
using EZResMgr.Forms;
using Xunit;
using static MidaLia.Tests.EventsTests;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>The coupons' names on the program's bus (issue 22): the coupon lines report's links and a sold coupon changed on the sale screen.</summary>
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
    }
}
#endif
