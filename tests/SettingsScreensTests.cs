#if MAINWINDOW
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using EZCommon;
using EZdb;
using EZMiscForms;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The list and parameters screens of the settings menus (BCTblGridForm, BCParamsForm), opened over the main window behind
    /// the licence check as its menus open them: each shows its rows, and what is saved there is what the program's own code reads.
    /// </summary>
    public class SettingsScreensTests
    {
        /// <summary>Runs fnOpen (a click on the main window); fnOnShown works on each modal window as it shows, out of the timer's tick
        /// so that a message it brings is seen (a re-shown window is cancelled).
        /// Answers the texts of the messages (CMsg) shown meanwhile, each closed.</summary>
        internal static List<string> Modal(Action fnOpen, Action<Form> fnOnShown)
        {
            List<string> lstMsgs = new List<string>();
            HashSet<Form> setDone = new HashSet<Form>();
            Timer tm = new Timer { Interval = 30 };
            tm.Tick += delegate
            {
                Form[] aModal = Application.OpenForms.Cast<Form>().Where(frm => frm.Visible && frm.Modal).ToArray();
                Form frmMsg = aModal.FirstOrDefault(frm => frm.Name == "frmMsg");
                Form frmNew = aModal.LastOrDefault();
                if (frmMsg != null)
                {
                    lstMsgs.Add(frmMsg.Controls.OfType<Label>().First().Text);
                    frmMsg.DialogResult = DialogResult.Cancel;
                }
                else if (frmNew != null && !setDone.Add(frmNew))
                    frmNew.DialogResult = DialogResult.Cancel;
                else if (frmNew != null)
                    frmNew.BeginInvoke((Action)(() => fnOnShown(frmNew)));
            };
            tm.Start();
            try { fnOpen(); }
            finally { tm.Stop(); tm.Dispose(); }
            return lstMsgs;
        }

        /// <summary>A click on the main window's menu item sItem.</summary>
        internal static void Click(Form1 frmMain, string sItem)
        {
            Find(((MenuStrip)frmMain.Controls.Find("menuStrip1", true)[0]).Items, sItem).PerformClick();
        }

        private static ToolStripItem Find(ToolStripItemCollection Items, string sItem)
        {
            return Items[sItem] ?? Items.OfType<ToolStripMenuItem>().Select(mi => Find(mi.DropDownItems, sItem)).FirstOrDefault(mi => mi != null);
        }

        /// <summary>The screen that the menu item sItem opens; fnEdit works on its rows as it shows, then it is closed.</summary>
        internal static List<string> Edit(Form1 frmMain, string sItem, Action<BCTblGridForm, DataTable> fnEdit)
        {
            return Modal(() => Click(frmMain, sItem), frm =>
            {
                fnEdit((BCTblGridForm)frm, (DataTable)((DataGridView)frm.Controls["gvRows"]).DataSource);
                frm.DialogResult = DialogResult.Cancel;
            });
        }

        /// <summary>A row of the column-value pairs, added by Add and typed into the grid's current row, then saved, as the user does.</summary>
        private static void AddAndSave(BCTblGridForm frm, params object[] aValues)
        {
            ((Button)frm.Controls["btAdd"]).PerformClick();
            DataRowView drv = (DataRowView)((DataGridView)frm.Controls["gvRows"]).CurrentRow.DataBoundItem;
            for (int i = 0; i < aValues.Length; i += 2)
                drv[(string)aValues[i]] = aValues[i + 1];
            ((Button)frm.Controls["btSave"]).PerformClick();
        }

        internal static void OnMainWindow(CTestDb db, Action<Form1, CSettings> fnTest)
        {
            db.Token.eUserPermission = eUserPermission_t.Admin;
            db.Token.GetItem(1).eItemType = eItemType_t.Hotel;
            CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
            oSettings.dtLicense = DateTime.Today.AddYears(1);
            using (Form1 frmMain = new Form1(oSettings, new frmPre(oSettings)))
                fnTest(frmMain, oSettings);
        }

        [Fact]
        public void ListScreens_ShowTheirRows_AndARowSavedThereIsReadByTheProgram_ButOneLackingARequiredFieldIsRefused()
        {
            using (CTestDb db = ReservationTests.Hotel())
                OnMainWindow(db, (frmMain, oSettings) =>
                {
                    // the rooms: the hotel's three are shown; room 202 added there is on the room calendar's week
                    string[] asRooms = null;
                    Edit(frmMain, "mngRoomsToolStripMenuItem", (frm, dt) =>
                    {
                        asRooms = dt.Rows.Cast<DataRow>().Select(dr => dr["sRoomName"].ToString()).ToArray();
                        AddAndSave(frm, "iSubItemId", 20, "sRoomName", "202");
                    });
                    Assert.Equal(new[] { "101", "102", "201" }, asRooms);
                    CRoomCalendar RoomCal = new CRoomCalendar(db.Token, db.mdb, eRoomCalMode_t.Attendance);
                    RoomCal.Init(DateTime.Today, ePeriod_t.Week, eRoomCalMode_t.Attendance);
                    RoomCal.Fill(DateTime.Today);
                    Assert.Contains("202", XDocument.Parse(RoomCal.GetXml(ePeriod_t.Week)).Descendants("iRoomId").Select(x => x.Value));

                    // a room without its name is refused, with the name of what it lacks
                    List<string> lstMsgs = Edit(frmMain, "mngRoomsToolStripMenuItem", (frm, dt) => AddAndSave(frm, "iSubItemId", 20));
                    Assert.Contains("sRoomName", Assert.Single(lstMsgs));
                    Assert.Equal(4, db.Count("tblSIRoomsNames"));

                    // a clerk added in Users signs in through the main window's login
                    Edit(frmMain, "usersToolStripMenuItem", (frm, dt) => AddAndSave(frm, "sUserName", "dana", "sFullName", "Dana Levi", "iPermission", 3, "sPwd", "1234"));
                    db.mdb.SetParam(db.Token.iRealParentItemId, "bUserMustLogin", true);
                    Modal(() => Click(frmMain, "logOffToolStripMenuItem"), frm =>
                    {
                        MidaLia.Forms.LoginUser frmLogin = (MidaLia.Forms.LoginUser)frm;
                        frmLogin.sUserName = "dana";
                        frmLogin.sPwd = "1234";
                        frmLogin.DialogResult = DialogResult.OK;
                    });
                    Assert.Equal(1, oSettings.iCurrUserId);
                    Assert.Equal(eUserPermission_t.Manager, oSettings.Token.eUserPermission);

                    // a holiday (on the boards) and a price are among the rows that the replication sends
                    Edit(frmMain, "holidaysEventsToolStripMenuItem", (frm, dt) => AddAndSave(frm, "sDesc", "Sukkot 19", "dtStart", DateTime.Today, "dtEnd", DateTime.Today.AddDays(7)));
                    Assert.Equal("Sukkot 19", db.mdb.HolidayName(false, 1, DateTime.Today));   // a holiday by the table's default (bHoliday)
                    Edit(frmMain, "frmItemPriceToolStripMenuItem1", (frm, dt) => AddAndSave(frm, "iSubItemId", 10, "iPriceLevel", 1, "cMidWeek", 519m, "cWeekEnd", 619m));
                    CReplByLocal.ReplByLocal_OtherTables(db.Token, db.mdb, new DateTime(2000, 1, 1));
                    CWebService Service = new CWebService(db.Token);
                    Assert.Contains("Sukkot 19", Service.dstblRepl("Holidays", "2000-01-01", 0).Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sDesc"].ToString()));
                    Assert.Contains(619m, Service.dstblRepl("ItemPrice", "2000-01-01", 0).Tables[0].Rows.Cast<DataRow>().Where(dr => Convert.ToDecimal(dr["cMidWeek"]) == 519m)
                        .Select(dr => Convert.ToDecimal(dr["cWeekEnd"])));
                });
        }

        [Fact]
        public void ParamsScreen_ShowsItsSettings_AndTheSmtpServerSetThereIsTheOneCMailingSendsThrough()
        {
            using (CTestDb db = ReservationTests.Hotel())
            using (GreetingsTests.CSmtpSink Sink = new GreetingsTests.CSmtpSink())
                OnMainWindow(db, (frmMain, oSettings) =>
                {
                    db.Exec("UPDATE Items SET sEmailAdd = 'hotel@mail.example'");
                    db.mdb.SetParam(1, "sMailUsrName", "hotel");
                    string sUser = null;
                    Modal(() => Click(frmMain, "paramsToolStripMenuItem"), frm =>
                    {
                        DataTable dt = (DataTable)((DataGridView)frm.Controls["gvRows"]).DataSource;
                        Func<string, DataRow> fnRow = sParam => dt.Rows.Cast<DataRow>().Single(dr => dr["sParam"].ToString() == sParam);
                        sUser = fnRow("sMailUsrName")["sValue"].ToString();
                        fnRow("SMTPServer")["sValue"] = "127.0.0.1";
                        fnRow("iSmtpPort")["sValue"] = Sink.iPort.ToString();
                        fnRow("sMailPwd")["sValue"] = "secret";
                        ((Button)frm.Controls["btSave"]).PerformClick();
                        frm.DialogResult = DialogResult.Cancel;
                    });
                    Assert.Equal("hotel", sUser);

                    Assert.Equal(eSendMailStatus_t.SENT, new CMailing(oSettings).SendMail("dana@mail.example", eLang_t.English, "Welcome", "<p>Welcome</p>", eMailType_t.Welcome));
                    Assert.Contains("dana@mail.example", Sink.lstRecipients.Single());
                });
        }
    }
}
#endif
