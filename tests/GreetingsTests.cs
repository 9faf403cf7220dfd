#if MAINWINDOW
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EZCommon;
using EZdb;
using EZMisc;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The greetings of the day (CGreetings, CMailing), as the CRM screen and the scheduler run them: the mails go to a local
    /// SMTP sink that the test starts (the property's settings point at it), the SMS to the service's stand-in.
    /// Compiled with the main window (-p:MainWindow=true), whose CSettings they need.
    /// </summary>
    public class GreetingsTests
    {
        /// <summary>An SMTP server on 127.0.0.1 that takes every mail and keeps the recipients of each.</summary>
        internal sealed class CSmtpSink : IDisposable
        {
            private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string[]> lstRecipients = new List<string[]>();
            public int iPort;

            public CSmtpSink()
            {
                _Listener.Start();
                iPort = ((IPEndPoint)_Listener.LocalEndpoint).Port;
                new Thread(Run) { IsBackground = true }.Start();
            }

            private void Run()
            {
                try
                {
                    while (true)
                        using (TcpClient client = _Listener.AcceptTcpClient())
                            Serve(client.GetStream());
                }
                catch { }
            }

            private void Serve(Stream s)
            {
                StreamReader r = new StreamReader(s);
                StreamWriter w = new StreamWriter(s) { AutoFlush = true, NewLine = "\r\n" };
                List<string> lstTo = new List<string>();
                w.WriteLine("220 sink");
                for (string sLine = r.ReadLine(); sLine != null; sLine = r.ReadLine())
                {
                    string sCmd = sLine.ToUpperInvariant();
                    if (sCmd.StartsWith("EHLO")) { w.WriteLine("250-sink"); w.WriteLine("250 AUTH LOGIN PLAIN"); }
                    else if (sCmd.StartsWith("AUTH LOGIN")) { w.WriteLine("334 VXNlcm5hbWU6"); r.ReadLine(); w.WriteLine("334 UGFzc3dvcmQ6"); r.ReadLine(); w.WriteLine("235 ok"); }
                    else if (sCmd.StartsWith("AUTH")) w.WriteLine("235 ok");
                    else if (sCmd.StartsWith("RCPT")) { lstTo.Add(sLine.Substring(sLine.IndexOf('<') + 1).TrimEnd('>')); w.WriteLine("250 ok"); }
                    else if (sCmd.StartsWith("DATA"))
                    {
                        w.WriteLine("354 go");
                        while ((sLine = r.ReadLine()) != null && sLine != ".") { }
                        lock (lstRecipients) lstRecipients.Add(lstTo.ToArray());
                        lstTo.Clear();
                        w.WriteLine("250 ok");
                    }
                    else if (sCmd.StartsWith("QUIT")) { w.WriteLine("221 bye"); return; }
                    else w.WriteLine("250 ok");
                }
            }

            public void Dispose()
            {
                _Listener.Stop();
            }
        }

        /// <summary>Property iItemId (its own parent), its settings sending mails through the sink, on a fresh database.</summary>
        private static CSettings NewSettings(CTestDb db, short iItemId, CSmtpSink Sink)
        {
            db.Token.iItemId = iItemId;
            db.Token.iParentItemId = iItemId;
            db.Token.AddItem(new CItem { iItemId = iItemId, iParentItemId = iItemId, iInvoiceItemId = iItemId, iMailItemId = iItemId });
            db.Exec("INSERT INTO Items (iItemId, iParentItemId, sName, sEmailAdd, sSMSCallBack, iSMSCredit) VALUES (" + iItemId + ", " + iItemId + ", 'Hotel', 'hotel@mail.example', '0501234567', 10)");
            if (Sink != null)
            {
                db.mdb.SetParam(iItemId, "SMTPServer", "127.0.0.1");
                db.mdb.SetParam(iItemId, "iSmtpPort", Sink.iPort);
                db.mdb.SetParam(iItemId, "sMailUsrName", "hotel");
                db.mdb.SetParam(iItemId, "sMailPwd", "secret");
            }
            return new CSettings { Token = db.Token, mdb = db.mdb };
        }

        private static void AddClient(CTestDb db, short iItemId, string sName, string sEmailAdd, string sTel, DateTime dtBirth)
        {
            db.Exec("INSERT INTO Clients (iItemId, sFullName, sEmailAdd, sTel1, dtBirth) VALUES (" + iItemId + ", '" + sName + "', '" + sEmailAdd + "', '" + sTel + "', '" + dtBirth.ToString("yyyy-MM-dd") + "')");
        }

        /// <summary>The greetings run of the day: the list of mails, then the scheduler's sending until none is left.</summary>
        private static void RunGreetings(CSettings Settings)
        {
            new CGreetings(null, Settings.mdb, Settings).SendMails();
            CMailing Mailing = new CMailing(Settings, null, Settings.mdb);
            for (int i = 0; i < 10 && Settings.bSendGreetingMails; i++)
                Mailing.SendOneMail(null);
        }

        [Fact]
        public void BirthdayMails_GoToEachClientWhoseBirthdayItIs_Once_SkippingThoseWithoutAnAddress()
        {
            using (CTestDb db = new CTestDb())
            using (CSmtpSink Sink = new CSmtpSink())
            {
                CSettings Settings = NewSettings(db, 1, Sink);
                db.Exec("UPDATE Items SET bGreet_2 = 1");
                DateTime dtToday = DateTime.Today;
                AddClient(db, 1, "Dana", "dana@mail.example", "", dtToday.AddYears(-30));
                AddClient(db, 1, "Avi", "avi@mail.example", "", dtToday.AddYears(-41));
                AddClient(db, 1, "Moshe", "", "054-7654321", dtToday.AddYears(-20));
                AddClient(db, 1, "Ruth", "ruth@mail.example", "", dtToday.AddYears(-20).AddDays(3));

                RunGreetings(Settings);
                int iMails = Sink.lstRecipients.Count;
                RunGreetings(Settings);

                Assert.Equal(1, iMails);
                Assert.Equal(1, Sink.lstRecipients.Count);
                Assert.Equal(new[] { "avi@mail.example", "dana@mail.example" }, Sink.lstRecipients[0].Where(x => x != "hotel@mail.example").OrderBy(x => x).ToArray());
                Assert.Equal(new[] { "Avi", "Dana" }, db.mdb.ds("SELECT sFullName FROM Clients WHERE dtBirthMail IS NOT NULL ORDER BY sFullName").Tables[0].Rows
                    .Cast<DataRow>().Select(dr => dr[0].ToString()).ToArray());
                Assert.Equal(2, db.mdb.ExecuteIntScalar("SELECT count(*) FROM MailsLog WHERE iMailType = 2 AND iStatus = 0"));
            }
        }

        [Fact]
        public void WelcomeSms_ReachesTheService_AndMarksTheOrder()
        {
            using (CTestDb db = new CTestDb())
            {
                const short iItemId = 1202;
                CSettings Settings = NewSettings(db, iItemId, null);
                db.Exec("UPDATE Items SET bGreetSMS_0 = 1");
                db.mdb.SetParamLong(iItemId, "SMS_Regards_Line_0", "See you soon");
                AddClient(db, iItemId, "Moshe", "", "054-7654321", DateTime.Today.AddYears(-20));
                db.Exec("INSERT INTO Orders (iItemId, iLineType, iClientId, iStatus, dtStart, dtEnd) VALUES (" + iItemId + ", 0, 1, 1, '" +
                    DateTime.Today.AddDays(5).ToString("yyyy-MM-dd") + "', '" + DateTime.Today.AddDays(6).ToString("yyyy-MM-dd") + "')");

                int iSent = new CGreetings(null, db.mdb, Settings).SendSMS(CLocalMdb.eSendSmsEMailType_t.All_But_Activity, true);

                CWebService.CStoreSms[] aSms;
                lock (CWebService.lstSms)
                    aSms = CWebService.lstSms.Where(x => x.iItemId == iItemId).ToArray();
                Assert.Equal(1, iSent);
                Assert.Equal("054-7654321", Assert.Single(aSms).sTel);
                Assert.Equal("See you soon", aSms[0].sMessage);
                Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT count(*) FROM Orders WHERE bWelcomeSMS = 1"));
            }
        }
    }
}
#endif
