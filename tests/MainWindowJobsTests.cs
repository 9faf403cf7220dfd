#if MAINWINDOW
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;
using Mono.Data.Sqlite;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The jobs of the main window's menus: the export to Excel, the tax authority's open format, the start-up settings,
    /// the replication agent and the version maintenance, each through the program's own classes on a database that the test fills.
    /// Compiled with the main window (-p:MainWindow=true), whose CSettings and Form1 they need.
    /// </summary>
    public class MainWindowJobsTests
    {
        /// <summary>Property iItemId (its own parent and invoicing property) on a fresh database, with the settings the main window hands on.</summary>
        private static CSettings NewSettings(CTestDb db, short iItemId)
        {
            db.Token.iItemId = iItemId;
            db.Token.iParentItemId = iItemId;
            db.Token.iInvoiceItemId = iItemId;
            db.Token.AddItem(new CItem { iItemId = iItemId, iParentItemId = iItemId, iInvoiceItemId = iItemId, iMailItemId = iItemId });
            return new CSettings { Token = db.Token, mdb = db.mdb };
        }

        /// <summary>When a window that fnMatch takes opens (the program's own ShowDialog), does what a user would do on it.</summary>
        internal static void WhenShown(Func<Form, bool> fnMatch, Action<Form> fnUser)
        {
            Timer tm = new Timer();
            tm.Interval = 50;
            tm.Tick += delegate
            {
                foreach (Form frm in Application.OpenForms)
                    if (frm.Visible && fnMatch(frm))
                    {
                        tm.Stop();
                        tm.Dispose();
                        fnUser(frm);
                        return;
                    }
            };
            tm.Start();
        }

        /// <summary>Picks sDir in the next folder dialog and takes OK (Mono's dialog keeps the folder in selectedPath).</summary>
        internal static void PickFolder(string sDir)
        {
            WhenShown(frm => frm.GetType().Name == "DialogForm", frm =>
            {
                object oDlg = frm.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oDlg, sDir);
                frm.DialogResult = DialogResult.OK;
            });
        }

        private static void AnswerFirst()
        {
            WhenShown(frm => frm.Name == "frmMsg", frm => ((Button)frm.Controls.Find("bt1", true)[0]).PerformClick());
        }

        [Fact]
        public void ExportToExcel_WritesALineForEachRowOfTheTableAndDatesAsked()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings Settings = NewSettings(db, 1);
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice) VALUES (1, 11, 5, '2026-03-05', 600)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice) VALUES (1, 12, 6, '2026-03-31', 450)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice) VALUES (1, 13, 7, '2026-04-01', 100)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice) VALUES (2, 14, 8, '2026-03-10', 900)");
                string sDir = Path.Combine(db.sDataDir, "Export");
                Directory.CreateDirectory(sDir);

                using (frmExport frm = new frmExport(Settings))
                {
                    WhenShown(f => f is frmExport, f =>
                    {
                        ((ComboBox)f.Controls.Find("cbTable", true)[0]).SelectedItem = "Orders";
                        DateTimePicker[] aDates = f.Controls.OfType<DateTimePicker>().ToArray();
                        aDates[0].Value = new DateTime(2026, 3, 1);
                        aDates[1].Value = new DateTime(2026, 3, 31);
                        PickFolder(sDir);
                        AnswerFirst();
                        ((Button)f.Controls.Find("btExport", true)[0]).PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, frm.ShowDialog());
                }

                int iOrderCol = db.mdb.ds("SELECT * FROM Orders").Tables[0].Columns.IndexOf("iOrderId");
                string[] aLines = File.ReadAllLines(Path.Combine(sDir, "Orders_20260301_20260331.txt"));
                Assert.Equal(new[] { "11", "12" }, aLines.Select(s => s.Split(';')[iOrderCol]).OrderBy(s => s).ToArray());
            }
        }

        [Fact]
        public void OpenFormat_ForTheBusinessNumberOfThePropertiesList_WritesARecordAMovement_AndTheIniCountsThem()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Token.iInvoiceItemId = 1;
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 5, 'Dana Levi')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, iClientId, dtDate, dtCreated, cTotal, cVat, cVatPercent) VALUES (1, 1, 2, 7001, 5, '2026-03-05', '2026-03-05', 1170, 170, 17)");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iExtraId, sDesc, iQty, cPrice) VALUES (1, 1, 7, 'Massage', 2, 1170)");
                db.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iTenderId, cAmount, sDetails) VALUES (1, 1, 1, 1170, '')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, iClientId, dtDate, dtCreated, cTotal, cVat, cVatPercent) VALUES (1, 2, 2, 7002, 5, '2026-03-20', '2026-03-20', 585, 85, 17)");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iExtraId, sDesc, iQty, cPrice) VALUES (1, 2, 8, 'Dinner', 1, 351)");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iExtraId, sDesc, iQty, cPrice) VALUES (1, 2, 9, 'Wine', 1, 234)");
                // after the period
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, iClientId, dtDate, dtCreated, cTotal, cVat, cVatPercent) VALUES (1, 3, 2, 7003, 5, '2026-04-02', '2026-04-02', 117, 17, 17)");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iExtraId, sDesc, iQty, cPrice) VALUES (1, 3, 7, 'Massage', 1, 117)");
                db.mdb.SetParam(1, "InvoiceBusinessName", "Hotel");

                // the business number set on the properties' list; Export > openFrmt, its dates range (the year, in the users' culture)
                // set to March, into the data folder (CMofGovTaxes.CreateOpenFrmtFiles); the other windows (no rar here, the summary) closed
                DateTime[] aYear = null;
                SettingsScreensTests.OnMainWindow(db, (frmMain, oSettings) =>
                {
                    SettingsScreensTests.Edit(frmMain, "itemsListToolStripMenuItem", (frm, dt) =>
                    {
                        dt.Rows[0]["sHPNumber"] = "512345678";
                        ((Button)frm.Controls["btSave"]).PerformClick();
                    });
                    SettingsScreensTests.Modal(() => SettingsScreensTests.Click(frmMain, "openFrmtToolStripMenuItem2"), frm =>
                    {
                        EZMiscForms.Forms.frmChooseDatesRange frmDates = frm as EZMiscForms.Forms.frmChooseDatesRange;
                        if (frmDates != null)
                        {
                            aYear = new[] { frmDates.dtStart, frmDates.dtEnd };
                            frmDates.dtStart = new DateTime(2026, 3, 1);
                            frmDates.dtEnd = new DateTime(2026, 3, 31);
                            frm.Controls["tbDrive"].Text = db.Token.sDataDir;
                            frm.DialogResult = DialogResult.OK;
                        }
                        else
                            frm.DialogResult = DialogResult.Cancel;
                    });
                });
                Assert.Equal(new[] { new DateTime(DateTime.Today.Year, 1, 1), new DateTime(DateTime.Today.Year, 12, 31) }, aYear);
                string sPath = Path.GetDirectoryName(Directory.GetFiles(Path.Combine(db.sDataDir, "OPENFRMT"), "BKMVDATA.txt", SearchOption.AllDirectories).Single());

                string[] aData = File.ReadAllLines(Path.Combine(sPath, "BKMVDATA.txt"));
                string[] aIni = File.ReadAllLines(Path.Combine(sPath, "INI.txt"));
                Func<string, int> fnCount = sRec => aData.Count(s => s.StartsWith(sRec));
                Assert.Equal(new[] { 1, 2, 3, 1, 1, 1 }, new[] { fnCount("A100"), fnCount("C100"), fnCount("D110"), fnCount("D120"), fnCount("B110"), fnCount("Z900") });
                Assert.StartsWith("A100", aData[0]);
                Assert.Equal("512345678", aData[0].Substring(13, 9));
                Assert.StartsWith("Z900", aData[aData.Length - 1]);
                // the closing record and the INI count every record, the opening and closing ones too
                Assert.Contains((aData.Length).ToString().PadLeft(15, '0'), aData[aData.Length - 1].Substring(45));
                Assert.Equal(aData.Length.ToString().PadLeft(15, '0'), aIni[0].Substring(9, 15));
                Assert.Equal(new[] { "C100000000000000002", "D110000000000000003", "D120000000000000001", "B110000000000000001", "M100000000000000000" }, aIni.Skip(1).ToArray());
                // the documents' totals with VAT: 1,170.00 and 585.00
                string[] aC100 = aData.Where(s => s.StartsWith("C100")).ToArray();
                Assert.Contains("+00000000117000", aC100[0]);
                Assert.Contains("+00000000058500", aC100[1]);
            }
        }

        [Fact]
        public void BookKeepingExport_AsksForItsAccounts_AndWritesTheMovementsOnceTheyAreSetOnItsSettingsScreen_TheNextOneOnlyTheNewDeposits()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                db.Token.iInvoiceItemId = 1;
                db.Token.sScriptsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts") + Path.DirectorySeparatorChar;
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 5, 'Dana Levi')");
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceId, iInvoiceType, iClientId, dtDate, cTotal, cVat) VALUES (1, 1, 11, 0, 5, '2026-03-02', 1170, 170)");
                db.Exec("INSERT INTO Deposits (iItemId, iDepositId, dtDate) VALUES (1, 1, '2026-03-06')");
                db.Exec("INSERT INTO DepositLines (iItemId, iDepositId, iLineId, cAmount) VALUES (1, 1, 1, 500)");
                string sMovements = Path.Combine(db.sDataDir, "Hash", "MOVEIN.DOC");
                List<string> lstSecond = null;
                SettingsScreensTests.OnMainWindow(db, (frmMain, oSettings) =>
                {
                    // Export > Hashavshevet, its folder's OK (and after it, no mail)
                    Func<List<string>> fnExport = () => SettingsScreensTests.Modal(() => SettingsScreensTests.Click(frmMain, "exportHashavshevetToolStripMenuItem1"),
                        frm => ((Button)frm.Controls["btOK"]).PerformClick());
                    Assert.Equal(db.mdb.Msg(97, db.Token.eLang), fnExport().Single());
                    Assert.False(File.Exists(sMovements));

                    SettingsScreensTests.Modal(() => SettingsScreensTests.Click(frmMain, "hashExportSettingsToolStripMenuItem"), frm =>
                    {
                        DataTable dt = (DataTable)((DataGridView)frm.Controls["gvRows"]).DataSource;
                        foreach (string sAcc in new[] { "sAccDebit1=1000", "sAccDebit2=1100", "sAccCredit2=4000", "bExportBankDeposits=True", "sAccBank=1200" })
                            dt.Rows.Cast<DataRow>().Single(dr => dr["sParam"].ToString() == sAcc.Split('=')[0])["sValue"] = sAcc.Split('=')[1];
                        ((Button)frm.Controls["btSave"]).PerformClick();
                        frm.DialogResult = DialogResult.Cancel;
                    });
                    Assert.Empty(fnExport());
                    string[] aLines = File.ReadAllLines(sMovements);
                    Assert.Equal(new[] { "000000011", "000000001" }, aLines.Select(s => s.Substring(3, 9)).ToArray());
                    Assert.Equal(new[] { "1000", "4000" }, ExportsTests.Accounts(aLines[0]));

                    // the next export: only the deposit made since
                    db.Exec("INSERT INTO Deposits (iItemId, iDepositId, dtDate) VALUES (1, 2, '2026-03-09')");
                    db.Exec("INSERT INTO DepositLines (iItemId, iDepositId, iLineId, cAmount) VALUES (1, 2, 1, 300)");
                    Assert.Equal(db.mdb.Msg(397, db.Token.eLang) + "?", fnExport().Single());
                    lstSecond = File.ReadAllLines(sMovements).ToList();
                });
                Assert.Equal("000000002", lstSecond.Single().Substring(3, 9));
                Assert.Equal(new[] { "1200", "1100" }, ExportsTests.Accounts(lstSecond[0]));
            }
        }

        [Fact]
        public void Init_OnAnEmptyDataFolder_MakesTheDatabaseAndFolders_AndLoadIsRefusedByTheService()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "MidaLiaInit_" + Guid.NewGuid().ToString("N"));
            string sProgramDir = Path.Combine(sRoot, "Program");
            string sConfig = Path.Combine(sRoot, "config");
            string sOldDir = Environment.CurrentDirectory;
            string sOldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                // the program's folder as the build leaves it (Blank.sdf from db/Blank.sql, the queries), and a user's roaming folder that names MidaLia's
                Directory.CreateDirectory(sProgramDir);
                string sBin = AppDomain.CurrentDomain.BaseDirectory;
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(sProgramDir, "Blank.sdf") + ";Version=3"))
                {
                    conn.Open();
                    using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.Combine(sBin, "Blank.sql")), conn))
                        cmd.ExecuteNonQuery();
                }
                Directory.CreateDirectory(Path.Combine(sProgramDir, "Queries"));
                foreach (string sFile in Directory.GetFiles(Path.Combine(sBin, "Queries")))
                    File.Copy(sFile, Path.Combine(sProgramDir, "Queries", Path.GetFileName(sFile)));
                Directory.CreateDirectory(Path.Combine(sConfig, "MidaLia"));
                File.WriteAllText(Path.Combine(sConfig, "MidaLia", "ForceHere.txt"), "");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sConfig);
                Environment.CurrentDirectory = sProgramDir;

                CSettings Settings = new CSettings();
                Assert.True(Settings.Init());

                string sDataDir = Path.Combine(sConfig, "MidaLia");
                Assert.True(File.Exists(Settings.Token.sMdbPath));
                Assert.StartsWith(sDataDir, Path.GetFullPath(Settings.Token.sMdbPath.Replace('\\', '/')));
                Assert.True(Directory.Exists(Path.Combine(sDataDir, "XmlXsl")));
                Assert.True(Directory.Exists(Path.Combine(sDataDir, "Css")));
                Assert.NotNull(Settings.mdb.ds("SELECT * FROM Items WHERE 1 = 2"));

                // a station that was signed in, whose licence is over: the service gives no new date, so it says so and asks to sign in again
                Settings.mdb.ExecuteSQL("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 1, 'Hotel')");
                Settings.mdb.ExecuteSQL("INSERT INTO SubItems (iItemId, iSubItemId, sName) VALUES (1, 1, 'Double')");
                Settings.mdb.SetParam("FirstTimeSuccess", true.ToString());
                Settings.Token.iLoginItemId = 1;
                Settings.Token.AddItem(new CItem { iItemId = 1, iParentItemId = 1 });
                Settings.Token.sUsrName = "desk";
                Settings.Token.sPwd = "pwd";
                Settings.Token.eAppMode = AppMode.eClientOnLine;
                Settings.dtLicense = DateTime.Today.AddDays(-1);
                Settings.aLicenseLst = new System.Collections.ArrayList();
                Settings.SerializeToFile();
                bool bMsgShown = false;
                WhenShown(frm => frm.Name == "frmMsg", frm => { bMsgShown = true; ((Button)frm.Controls.Find("bt1", true)[0]).PerformClick(); });
                WhenShown(frm => frm.GetType().Name == "CLogin", frm => frm.DialogResult = DialogResult.Cancel);

                Assert.False(Settings.Load());
                Assert.True(bMsgShown);
                Assert.True(Settings.dtLicense < DateTime.Today);
            }
            finally
            {
                Environment.CurrentDirectory = sOldDir;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sOldConfig);
                try { Directory.Delete(sRoot, true); }
                catch { }
            }
        }

        [Fact]
        public void Agent_SendsANewReservationToTheService()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings Settings = NewSettings(db, 91);
                db.Token.eAppMode = AppMode.OnLine;
                string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string sStart = DateTime.Today.AddDays(5).ToString("yyyy-MM-dd");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, dtStart, cPrice, dtCreated, dtUpdate, dtRepl) VALUES (91, 12, 5, '" + sStart + "', 600, '" + sNow + "', '" + sNow + "', '" + sNow + "')");
                db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iAdults, cPrice, iLineStatus, iClientId, dtCreated, dtUpdate, dtRepl) VALUES (91, 30, 12, 2, 4, '"
                    + sStart + "', '" + DateTime.Today.AddDays(7).ToString("yyyy-MM-dd") + "', 2, 600, 1, 5, '" + sNow + "', '" + sNow + "', '" + sNow + "')");

                using (Form1 Frm = new Form1(Settings, null))
                {
                    CAgent Agent = new CAgent(Frm, Settings);
                    Agent.Repl();
                    Assert.True(Agent.Status);
                }

                CWebService.CStoreResLine oLine;
                lock (CWebService.lstResLines)
                    oLine = CWebService.lstResLines.Single(x => x.iItemId == 91);
                Assert.Equal(new object[] { 30, 12, (short)4, DateTime.Today.AddDays(5), DateTime.Today.AddDays(7), true },
                    new object[] { oLine.iLineId, oLine.iOrderId, oLine.iRoomId, oLine.dtStart, oLine.dtEnd, oLine.bActive });
            }
        }

        [Fact]
        public void Maintenance_OnAFreshDatabase_FillsTheFixedDataOnce()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings Settings = NewSettings(db, 1);
                using (Form1 Frm = new Form1(Settings, null))
                {
                    Func<int[]> fnCounts = () => new[] { db.Count("Months WHERE iLang = 0"), db.Count("Months WHERE iLang = 1"), db.Count("Countries"), db.Count("ExpensesTypes") };
                    Assert.Equal(new[] { 0, 0, 0, 0 }, fnCounts());

                    Assert.True(new CMaintenance(db.mdb, Settings).AddCol("1", Frm));
                    int[] aFirst = fnCounts();
                    Assert.True(new CMaintenance(db.mdb, Settings).AddCol("1", Frm));

                    Assert.Equal(new[] { 12, 12 }, aFirst.Take(2).ToArray());
                    Assert.True(aFirst[2] > 0 && aFirst[3] > 0);
                    Assert.Equal(aFirst, fnCounts());
                    Assert.Equal("31", db.mdb.ExecuteScaler("SELECT iDays FROM Months WHERE iLang = 1 AND iMonth = 12"));
                }
            }
        }
    }
}
#endif
