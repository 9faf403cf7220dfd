#if MAINWINDOW
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EZCommon;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The start (CSettings on a fresh database, the sign-in that the service stand-in refuses) and the real
    /// main window (Form1) under Xvfb, opened behind the licence check.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>CSettings as Program.Main makes it, on the test's fresh data directory and database.</summary>
        private static CSettings Settings(CTestDb db)
        {
            CSettings oSettings = new CSettings();
            oSettings.Token = db.Token;
            oSettings.mdb = db.mdb;
            return oSettings;
        }

        /// <summary>While the test runs, answers each dialog the program shows, by its name (fnUser gets the form and how many of that name came before).</summary>
        private static Timer User(Dictionary<string, int> dicSeen, Action<Form, int> fnUser)
        {
            Timer tm = new Timer();
            tm.Interval = 50;
            tm.Tick += delegate
            {
                foreach (Form frm in Application.OpenForms)
                    if (frm.Visible && frm.Modal)
                    {
                        int iSeen;
                        dicSeen.TryGetValue(frm.Name, out iSeen);
                        dicSeen[frm.Name] = iSeen + 1;
                        fnUser(frm, iSeen);
                        return;
                    }
            };
            tm.Start();
            return tm;
        }

        private static int Seen(Dictionary<string, int> dicSeen, string sName)
        {
            int i;
            return dicSeen.TryGetValue(sName, out i) ? i : 0;
        }

        [Fact]
        public void FirstRun_SignInRefusedByService_StartStops()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings oSettings = Settings(db);
                Dictionary<string, int> dicSeen = new Dictionary<string, int>();
                // the user signs in once (no proxy), reads the refusal, then quits the second sign-in
                Timer tm = User(dicSeen, (frm, iSeen) =>
                {
                    if (frm.Name == "CLogin")
                    {
                        frm.Controls.Find("txtUser", true)[0].Text = "user";
                        frm.Controls.Find("txtPassword", true)[0].Text = "pwd";
                        foreach (Control c in frm.Controls)
                            if (c is CheckBox) ((CheckBox)c).Checked = false;
                        frm.DialogResult = iSeen == 0 ? DialogResult.OK : DialogResult.Cancel;
                    }
                    else
                        frm.DialogResult = DialogResult.Cancel;
                });
                bool bLoaded;
                try { bLoaded = oSettings.Load(false); }
                finally { tm.Stop(); tm.Dispose(); }

                Assert.False(bLoaded);
                Assert.Equal(2, Seen(dicSeen, "CLogin"));
                Assert.Equal(1, Seen(dicSeen, "frmMsg"));   // mdb.Msg(5): the sign-in was refused
                Assert.Equal("", oSettings.Token.sUsrName);
                Assert.False(File.Exists(oSettings.Token.sSettingsDatPath));
            }
        }

        [Fact]
        public void KeptLicenceExpired_ServiceRefusesRenewal_BackToSignIn()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings oSettings = Settings(db);
                // a station that ran before: a property, a room type, a successful first run, and a licence kept until yesterday
                db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName) VALUES (1, 1, 'Hotel')");
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, sName) VALUES (1, 10, 'Double')");
                db.mdb.SetParam("FirstTimeSuccess", true.ToString());
                oSettings.aLicenseLst = new System.Collections.ArrayList();
                oSettings.dtLicense = DateTime.Today.AddDays(-1);
                oSettings.Token.sUsrName = "user";
                oSettings.Token.AddItem(new CItem { iItemId = 1, iParentItemId = 1 });
                oSettings.SerializeToFile();

                Dictionary<string, int> dicSeen = new Dictionary<string, int>();
                Timer tm = User(dicSeen, (frm, iSeen) => frm.DialogResult = DialogResult.Cancel);
                bool bLoaded;
                try { bLoaded = oSettings.Load(false); }
                finally { tm.Stop(); tm.Dispose(); }

                Assert.False(bLoaded);
                Assert.True(oSettings.dtLicense < DateTime.Today);
                Assert.Equal(1, Seen(dicSeen, "frmMsg"));   // mdb.Msg(14): the licence ran out
                Assert.Equal(1, Seen(dicSeen, "CLogin"));
            }
        }

        [Fact]
        public void MainWindow_OpensScreens_RefusesByPermission()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings oSettings = Settings(db);
                oSettings.dtLicense = DateTime.Today.AddYears(1);
                Form1 frmMain = new Form1(oSettings, new frmPre(oSettings));
                try
                {
                    Assert.Same(frmMain, oSettings.Frm);
                    Dictionary<string, int> dicSeen = new Dictionary<string, int>();
                    Timer tm = User(dicSeen, (frm, iSeen) => frm.DialogResult = DialogResult.Cancel);
                    try
                    {
                        // a clerk may not see the statistics: "Access denied", no screen opens
                        oSettings.Token.eUserPermission = eUserPermission_t.Clerk;
                        frmMain.bt_Click("frmStatistics");
                        Assert.Equal(1, Seen(dicSeen, "frmMsg"));
                        Assert.Empty(frmMain.MdiChildren);

                        // anyone may reach the maker
                        frmMain.bt_Click("ContactUs");
                        Assert.Equal(1, Seen(dicSeen, "frmConnectUs"));
                    }
                    finally { tm.Stop(); tm.Dispose(); }
                }
                finally { frmMain.Dispose(); }
            }
        }
    }
}
#endif
