#if MAINWINDOW
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EZResMgr;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The parts of the named queries (Queries/) that the main window reads: the client search of the Actions menu
    /// (ClientList_Like [0]) and the clerks of the invoices report's filter (Misc [23]), each through Form1 behind the licence check.
    /// </summary>
    public class QueriesTests
    {
        [Fact]
        public void FindClient_ListsTheClientsWhoseNameHoldsTheWord_WithTheirPhones_AndOpensTheChosenOne()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1, sTel2) VALUES (1, 5, 'Dana Levi', '050-1234567', '03-7654321')");
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (1, 6, 'Jordan Tal', '052-1111111')");
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (1, 7, 'Avi Cohen', '053-3333333')");
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (3, 8, 'Dana Other', '054-2222222')"); // another chain's
                object oEmpty = "none";
                DataTable tblFound = null;
                string sOpened = null;
                ReservationTests.WhenShown<frmList>(frm =>
                {
                    DataGridView gvList = ReservationTests.Ctl<DataGridView>(frm, "gvList");
                    Button btFind = ReservationTests.Ctl<Button>(frm, "btFind");
                    btFind.PerformClick();
                    oEmpty = gvList.DataSource;
                    ReservationTests.Ctl<TextBox>(frm, "txtFind").Text = "dan";
                    btFind.PerformClick();
                    tblFound = (DataTable)gvList.DataSource;
                    ReservationTests.WhenShown<frmEdtClient>(f =>
                    {
                        sOpened = ReservationTests.Ctl<TextBox>(f, "txtFullName").Text + " " + ReservationTests.Ctl<TextBox>(f, "txtTel1").Text;
                        f.Close();
                    });
                    gvList.CurrentCell = gvList.Rows[0].Cells[0];
                    ReservationTests.Ctl<Button>(frm, "btOK").PerformClick();
                });

                CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
                oSettings.dtLicense = DateTime.Today.AddYears(1);
                using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
                    BoardScreensTests.Menu(frmMain, "findClientToolStripMenuItem");

                Assert.Null(oEmpty);
                Assert.Equal(new[] { "5 Dana Levi 050-1234567 03-7654321", "6 Jordan Tal 052-1111111 " },
                    tblFound.Rows.Cast<DataRow>().Select(dr => dr["iClientId"] + " " + dr["sFullName"] + " " + dr["sTel1"] + " " + dr["sTel2"]));
                Assert.Equal("Dana Levi 050-1234567", sOpened);
            }
        }

        [Fact]
        public void InvoicesReport_OffersThePropertysActiveClerksInItsClerkFilter()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Token.iInvoiceItemId = 1;
                db.Exec("INSERT INTO Users (iUserId, iItemId, sUserName, sFullName) VALUES (7, 1, 'ruth', 'Ruth Clerk')");
                db.Exec("INSERT INTO Users (iUserId, iItemId, sUserName, sFullName) VALUES (6, 1, 'avi', 'Avi Clerk')");
                db.Exec("INSERT INTO Users (iUserId, iItemId, sUserName, sFullName, bActive) VALUES (8, 1, 'old', 'Old Clerk', 0)");
                db.Exec("INSERT INTO Users (iUserId, iItemId, sUserName, sFullName) VALUES (9, 3, 'other', 'Other Clerk')");

                ReservationTests.Raise(db, "btClientInvoices", "1;5");

                using (frmSimpleHtml frm = Application.OpenForms.OfType<frmSimpleHtml>().Last())
                {
                    List<string>[] alOptions = (List<string>[])typeof(frmSimpleHtml).GetField("_alFilterOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
                    Assert.Equal("iClerkId", frm.sFilterName5);
                    Assert.Equal(new[] { "6,Avi Clerk", "7,Ruth Clerk" }, alOptions[4].Skip(1));
                }
            }
        }
    }
}
#endif
