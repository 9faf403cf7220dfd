#if MAINWINDOW
using System;
using System.Linq;
using System.Windows.Forms;
using EZResMgr.Forms;
using Xunit;
using static MidaLia.Tests.EventsTests;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>The cash register's restart of the invoices' numbering, and an order's extras' tickets, from their screens.</summary>
    public class CashRegTicketsTests
    {
        private static void Reset(Form frm, int iLimit)
        {
            WhenShown<DlgCalculator>(frmCalc => { Ctl<NumericUpDown>(frmCalc, "numValue").Value = iLimit; Ctl<Button>(frmCalc, "btOK").PerformClick(); });
            Ctl<Button>(frm, "btRptZReset").PerformClick();
        }

        [Fact]
        public void CashRegister_RptZReset_RefusesALimitNotAboveTheIssuedKeys_AndRestartsTheInvoicesAtTheOneGiven()
        {
            using (CTestDb db = Hotel())
            {
                db.Token.eLang = EZCommon.eLang_t.English;
                db.Token.iInvoiceItemId = 1;
                db.mdb.SetParam("bCashRegSaparateWindow", true.ToString());
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey) VALUES (1, 40)");
                OnScreen(db, "CashRegister", frmMain => frmMain.bt_Click("CashRegister"), frm =>
                {
                    Func<string> fnMsg = NextMsg();
                    Reset(frm, 40);
                    Assert.Null(fnMsg());
                    Reset(frm, 100);
                    Assert.Equal("Do you want to continue?", fnMsg());
                    frm.Close();
                });
                db.Exec("INSERT INTO InvoiceHeader (iItemId) VALUES (1)");
                Assert.Equal(100, db.mdb.ExecuteIntScalar("SELECT max(iInvoiceInternalKey) FROM InvoiceHeader"));
            }
        }

        [Fact]
        public void OrdersExtras_TheirTicketsPrintedFromTheOrder_OneAPerson_OnceEach()
        {
            string[] aPrinted = OrdersExtraPrinted("btTickets");
            Assert.Equal(2, aPrinted.Count(s => s.Trim() == "Massage"));
            Assert.Contains(aPrinted, s => s.Trim() == "2/2  7");
        }
    }
}
#endif
