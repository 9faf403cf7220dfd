#if MAINWINDOW
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using EZResMgr;
using Xunit;
using static MidaLia.Tests.ReservationTests;

namespace MidaLia.Tests
{
    /// <summary>A report sent by mail to the addresses of its screen (SendMailRetVal, LogMailSend), on the main window behind the licence check.</summary>
    public class ReportMailTests
    {
        /// <summary>The text of the message that fnClick brings up, once taken.</summary>
        private static string Msg(Action fnClick)
        {
            string sMsg = null;
            WhenShown<Form>(frm => { sMsg = frm.Controls.OfType<Label>().Single().Text; Ctl<Button>(frm, "bt1").PerformClick(); }, "frmMsg");
            fnClick();
            return sMsg;
        }

        [Fact]
        public void ReservationForm_SentToTheClientWithItsCopy_Logged_AndAFailingServerIsTold()
        {
            using (CTestDb db = Hotel())
            using (GreetingsTests.CSmtpSink Sink = new GreetingsTests.CSmtpSink())
            {
                db.Exec("UPDATE Items SET sEmailAdd = 'hotel@mail.example'");
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sEmailAdd) VALUES (1, 1, 'Dana Levi', 'dana@mail.example')");
                Booking(db, 7, 101, 1, 3, 450);
                db.mdb.SetParam(1, "SMTPServer", "127.0.0.1");
                db.mdb.SetParam(1, "iSmtpPort", Sink.iPort);
                db.mdb.SetParam(1, "sMailUsrName", "hotel");
                db.mdb.SetParam(1, "sMailPwd", "secret");
                BoardScreensTests.OnMainWindow<frmReservations>(db, "frmReservations", (frmMain, s) =>
                {
                    db.Token.GeneralEvent.GeneralEvent_Event += (sDesc, sParam) => Form1Ext.GeneralEvent_Event(frmMain, s, db.Token, db.mdb, sDesc, sParam);
                    frmMain.bt_Click("frmReservations");
                }, frm =>
                {
                    DataGridView gv = Ctl<DataGridView>(frm, "gvReservations");
                    gv.CurrentCell = gv.Rows[0].Cells[1];
                    frm.OnOrder("btShowReservationForm_WithShowPaid");
                    using (frmSimpleHtml frmForm = Application.OpenForms.OfType<frmSimpleHtml>().Single())
                    {
                        frmForm.sCC = "owner@mail.example";
                        Assert.Equal("Sent successfully.", Msg(() => Ctl<Button>(frmForm, "btSendMail").PerformClick()));
                        Assert.Equal(new[] { "dana@mail.example", "owner@mail.example" }, Sink.lstRecipients.Single());

                        TcpListener Closed = new TcpListener(IPAddress.Loopback, 0);
                        Closed.Start();
                        db.mdb.SetParam(1, "iSmtpPort", ((IPEndPoint)Closed.LocalEndpoint).Port);
                        Closed.Stop();
                        Assert.Equal("The message could not be sent now; try again later.", Msg(() => Ctl<Button>(frmForm, "btSendMail").PerformClick()));
                    }
                    Assert.Equal(new[] { "dana@mail.example 0", "owner@mail.example 0", "dana@mail.example 1", "owner@mail.example 1" },
                        db.mdb.ds("SELECT sEmailTo || ' ' || iStatus FROM MailsLog ORDER BY iLineId").Tables[0].Rows.Cast<DataRow>().Select(dr => dr[0].ToString()));
                });
            }
        }
    }
}
#endif
