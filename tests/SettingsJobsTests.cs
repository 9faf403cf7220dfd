#if MAINWINDOW
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using EZMisc;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The settings screens that do more than a list, each opened from the main window's menus behind the licence check:
    /// the merge of two clients, a series of coupons made and sold, a file imported, the stock kept in, out and counted.
    /// Compiled with the main window (-p:MainWindow=true).
    /// </summary>
    public class SettingsJobsTests
    {
        /// <summary>Form1 behind the licence check on the test's database of property 1 (Hotel), with Dana Levi (1) and her double (2).</summary>
        private static void OnMainWindow(CTestDb db, Action<Form1, CSettings> fnTest)
        {
            db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 1, 'Hotel')");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (1, 1, 'Dana Levi', '050-1111111')");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (1, 2, 'Dana Levy', '050-1111111')");
            db.mdb.RefreshTokenItemsList(db.Token);
            db.Token.iInvoiceItemId = 1;
            db.Token.eUserPermission = eUserPermission_t.Admin;
            db.Token.iLicenseType = (int)eLicenseType_t.bStocks;
            db.Token.CashRipo = new EZdb.CCashRipo(db.Token, db.mdb, db.Token.eLang);
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
                fnTest(frmMain, oSettings);
        }

        /// <summary>The main window's menu item sName, however deep.</summary>
        internal static ToolStripItem MenuItem(Form1 frmMain, string sName)
        {
            Func<ToolStripItemCollection, ToolStripItem> fnFind = null;
            fnFind = items => items.OfType<ToolStripMenuItem>().Select(mi => mi.Name == sName ? mi : fnFind(mi.DropDownItems)).FirstOrDefault(mi => mi != null);
            return fnFind(((MenuStrip)frmMain.Controls.Find("menuStrip1", true)[0]).Items);
        }

        /// <summary>A click on the main window's menu item sName, however deep.</summary>
        internal static void Menu(Form1 frmMain, string sName)
        {
            ToolStripItem oItem = MenuItem(frmMain, sName);
            oItem.Enabled = true;
            oItem.PerformClick();
        }

        /// <summary>Takes the message that shows next and keeps its text.</summary>
        private static Func<string> AnswerMsg()
        {
            string sMsg = null;
            MainWindowJobsTests.WhenShown(frm => frm.Name == "frmMsg", frm => { sMsg = frm.Controls.OfType<Label>().First().Text; ((Button)frm.Controls.Find("bt1", true)[0]).PerformClick(); });
            return () => sMsg;
        }

        private static T Ctl<T>(Form frm, string sName) where T : Control
        {
            return (T)frm.Controls.Find(sName, true)[0];
        }

        [Fact]
        public void MergeClients_GivesTheRemovedClientsOrdersToTheKeptOne_AndDeletesIt()
        {
            using (CTestDb db = new CTestDb())
                OnMainWindow(db, (frmMain, s) =>
                {
                    db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart) VALUES (1, 11, 2, '2026-03-05')");
                    db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iClientId, dtStart) VALUES (1, 11, 2, '2026-03-05')");
                    MainWindowJobsTests.WhenShown(f => f is MergeClients, f =>
                    {
                        Ctl<ComboBox>(f, "cbFrom").SelectedValue = 2;
                        Ctl<ComboBox>(f, "cbTo").SelectedValue = 1;
                        Ctl<Button>(f, "btMerge").PerformClick();
                    });
                    Menu(frmMain, "mergeClientsToolStripMenuItem1");

                    Assert.Equal(1, db.mdb.iClientIdByOrderId(1, 11, eOrderLineType_t.LT_DEFAULT));
                    Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT iClientId FROM Reservations WHERE iOrderId = 11"));
                    Assert.Equal("Dana Levi", db.mdb.ExecuteScaler("SELECT sFullName FROM Clients"));
                });
        }

        [Fact]
        public void CouponSeries_MadeWithItsFirstNumber_AndSold_IsFoundAmongTheClientsCoupons()
        {
            using (CTestDb db = new CTestDb())
                OnMainWindow(db, (frmMain, s) =>
                {
                    db.Exec("INSERT INTO CouponTypes (iItemId, iCouponId, sDesc) VALUES (1, 4, 'Spa voucher')");
                    Func<string> fnMsg = null;
                    MainWindowJobsTests.WhenShown(f => f is EZResMgr.Forms.Coupons_CreateSeries, f =>
                    {
                        // with no first number the series is refused
                        fnMsg = AnswerMsg();
                        Ctl<Button>(f, "btCreate").PerformClick();
                        Ctl<TextBox>(f, "txtSerialNoStart").Text = "5001";
                        Ctl<NumericUpDown>(f, "nudQty").Value = 3;
                        Ctl<Button>(f, "btCreate").PerformClick();
                    });
                    Menu(frmMain, "couponsCreateSeriesToolStripMenuItem");
                    Assert.Equal(s.Token.Dictionary.Translate("ActionFailed"), fnMsg());

                    MainWindowJobsTests.WhenShown(f => f is EZResMgr.Forms.Coupons_SaleSeries, f =>
                    {
                        Ctl<ComboBox>(f, "cbClient").SelectedValue = 2;
                        Assert.Equal(3, Ctl<NumericUpDown>(f, "nudQty").Maximum);
                        Ctl<NumericUpDown>(f, "nudQty").Value = 2;
                        Ctl<Button>(f, "btSale").PerformClick();
                    });
                    Form1Ext.GeneralEvent_Event(frmMain, s, s.Token, s.mdb, "CouponsSaleSeries", "");

                    // as the main window's report of a client's coupons finds them
                    string sXml = EZReports.xmlRptCouponLines(false, s.Token, s.mdb, 1, 0, "", 0, 2);
                    Assert.Contains("<sCouponNo>5001</sCouponNo>", sXml);
                    Assert.Contains("<sCouponNo>5002</sCouponNo>", sXml);
                    Assert.DoesNotContain("5003", sXml);
                });
        }

        [Fact]
        public void ImportFile_BringsItsBookingsIn_AndAFileThatCantBeReadIsRefused()
        {
            using (CTestDb db = new CTestDb())
                OnMainWindow(db, (frmMain, s) =>
                {
                    string sFile = ImportTests.WriteSheet(db, new[] { "501", "2", "Dana Levi", "050-1111111", "", "", "", "2026-05-01", "2026-05-04", "BB", "2", "1", "3" });
                    Menu(frmMain, "importExtrasToolStripMenuItem");
                    Form frm = frmMain.IsFormOpen("frmImportElectrictyFile");
                    Func<string> fnMsg = AnswerMsg();
                    Ctl<TextBox>(frm, "txtFile").Text = sFile + ".none";
                    Ctl<Button>(frm, "btImport").PerformClick();
                    Assert.Equal(s.Token.Dictionary.Translate("ActionFailed"), fnMsg());

                    Ctl<TextBox>(frm, "txtFile").Text = sFile;
                    Ctl<Button>(frm, "btImport").PerformClick();
                    Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT count(*) FROM Orders WHERE iItemId = 1 AND sAgentOrderId = '501'"));
                    Assert.Equal(1, db.Count("Reservations"));
                });
        }

        [Fact]
        public void Inventory_StockInOutAndCounted_IsTheStockOfTheReport()
        {
            using (CTestDb db = new CTestDb())
                OnMainWindow(db, (frmMain, s) =>
                {
                    db.Exec("INSERT INTO ExtrasDepartments (iItemId, iDeptId, sDesc) VALUES (1, 3, 'Bar')");
                    db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, iDeptId, cCost, iStock, bInventory) VALUES (1, 7, 'Cola', 3, 2, 10, 1)");
                    Func<string, Form> fnOpen = sMenu => { Menu(frmMain, sMenu); Form f = frmMain.IsFormOpen("frmInventory"); f.Name = sMenu; return f; };
                    Func<string> fnRptQty = () =>
                    {
                        Form f = fnOpen("rptInventoryToolStripMenuItem");
                        string sHtml = ((frmInventory)f).sHtml;
                        f.Close();
                        return System.Xml.Linq.XDocument.Parse(sHtml).Descendants("td").Single(td => (string)td.Attribute("class") == "iQty").Value;
                    };

                    Form frm = fnOpen("inventoryInToolStripMenuItem");
                    Ctl<NumericUpDown>(frm, "nudQty").Value = 5;
                    Ctl<Button>(frm, "btSave").PerformClick();
                    frm.Close();
                    frm = fnOpen("inventoryOutToolStripMenuItem");
                    Ctl<NumericUpDown>(frm, "nudQty").Value = 3;
                    Ctl<Button>(frm, "btSave").PerformClick();
                    frm.Close();
                    Assert.Equal("12", fnRptQty());
                    // the stock-in is a stock document, as the stock-in report reads it
                    DataRow dr = CLocalMdb.dsRptInventoryIn(s.Token, s.mdb, false, 1, "", "", DateTime.Today, DateTime.Today.AddDays(1)).Tables[0].Rows.Cast<DataRow>().Single();
                    Assert.Equal(new object[] { "Cola", 5 }, new object[] { dr["sExtraDesc"], Convert.ToInt32(dr["iQty"]) });

                    frm = fnOpen("inventoryStocktakingToolStripMenuItem");
                    DataGridView gv = Ctl<DataGridView>(frm, "gvStock");
                    gv.CurrentCell = gv.Rows[0].Cells["iStock"];
                    gv.BeginEdit(true);
                    gv.EditingControl.Text = "20";
                    Ctl<Button>(frm, "btSave").PerformClick();
                    frm.Close();
                    Assert.Equal("20", fnRptQty());
                });
        }
    }
}
#endif
