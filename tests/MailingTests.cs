/*
 * Tests sending SMS greetings through CSMS, searching clients by part of a phone number, and
 * draining the mail queue (tmpMailingList) one mail type at a time. Sent SMS are read back from
 * CWebService.lstSms, a static list that is locked while read and filtered by the test's item id.
 * The mail test calls GetNextEmailDetailsBulk repeatedly, because each call returns one type's
 * batch and marks it sent until none remain.
 */
using System;
using System.Data;
using System.Linq;
using EZCommon;
using EZdb;
using EZResMgr;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>The clients' search, and the sending of greetings: the SMS through the maker's service (its stand-in keeps them), the queue of mails.</summary>
    public class MailingTests
    {
        [Fact]
        public void SendSMS_ReachesTheServiceForTheMobileNumbersOnly()
        {
            using (CTestDb db = new CTestDb())
            {
                // This item id is used to pick out this test's messages from the static list.
                const short iItemId = 1201;
                CSmsPackage[] aPackages = new CSmsPackage[] {
                    new CSmsPackage { aList = new string[] { "054-7654321", "03-5551234", "+972 52-1234567" }, sSMSMessage = "Happy birthday" },
                    new CSmsPackage { aList = new string[] { "050-1111111" }, sSMSMessage = "" } };

                // Two messages are expected, one to each mobile number of the first package,
                // including the +972 form. The 03- landline is skipped, and the second package,
                // with an empty message, sends nothing.
                int iSent = new CSMS().SendSMS(db.Token, db.mdb, aPackages, "0509999999", iItemId);

                CWebService.CStoreSms[] aSms;
                lock (CWebService.lstSms)
                    aSms = CWebService.lstSms.Where(x => x.iItemId == iItemId).ToArray();
                Assert.Equal(2, iSent);
                Assert.Equal(new[] { "054-7654321", "+972 52-1234567" }, aSms.Select(x => x.sTel).ToArray());
                Assert.All(aSms, x => { Assert.Equal("Happy birthday", x.sMessage); Assert.Equal("0509999999", x.sCallBack); });
            }
        }

        [Fact]
        public void ClientSearch_ByPartOfAPhone_FindsItsClient_AndNothingForAnUnknownNumber()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO Clients (iItemId, sFullName, sTel1, sTel2) VALUES (1, 'Dana', '054-7654321', ''), (1, 'Avi', '03-5551234', '052-1112233')");

                // "765" is found inside sTel1.
                Assert.Equal(new[] { "1:Dana" }, db.mdb.dsClientList(1, "765").Tables[0].Rows.Cast<DataRow>().Select(dr => dr["iItemId"] + ":" + dr["sFullName"]).ToArray());
                // "111" is found inside sTel2.
                Assert.Equal(new[] { "Avi" }, db.mdb.dsClientList(1, "111").Tables[0].Rows.Cast<DataRow>().Select(dr => dr["sFullName"].ToString()).ToArray());
                Assert.Equal(0, db.mdb.dsClientList(1, "999").Tables[0].Rows.Count);
            }
        }

        [Fact]
        public void NextEmailDetailsBulk_HandsTheMailsOfOneKindOnce_WithWhatEachIsAbout()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO tmpMailingList (iItemId, iId, sFullName, sEmailAdd, iLang, iEmailType, iSubItemId, iAgentId) VALUES (1, 9, 'Dana', 'dana@mail.example', 0, 2, 0, 0)");
                db.Exec("INSERT INTO tmpMailingList (iItemId, iId, sFullName, sEmailAdd, iLang, iEmailType, iSubItemId, iAgentId) VALUES (1, 5, 'Avi', 'avi@mail.example', 1, 0, 7, 3)");
                db.Exec("INSERT INTO tmpMailingList (iItemId, iId, sFullName, sEmailAdd, iLang, iEmailType, iSubItemId, iAgentId) VALUES (1, 6, 'Moshe', 'moshe@mail.example', 0, 0, 8, 3)");
                db.Exec("INSERT INTO tmpMailingList (iItemId, iId, sFullName, sEmailAdd, iLang, iEmailType, iSubItemId, iAgentId) VALUES (2, 4, 'Other', 'other@mail.example', 0, 0, 8, 3)");

                DataTable tblWelcome = db.mdb.GetNextEmailDetailsBulk(1).Tables[0];
                DataTable tblBirthday = db.mdb.GetNextEmailDetailsBulk(1).Tables[0];

                // the welcome mails first: the order (iId) and the room type (iEntityId) of each
                Assert.Equal(new[] { "5:7", "6:8" }, tblWelcome.Rows.Cast<DataRow>().Select(dr => dr["iId"] + ":" + dr["iEntityId"]).ToArray());
                Assert.All(tblWelcome.Rows.Cast<DataRow>(), dr => Assert.Equal(1, Convert.ToInt32(dr["iItemId"])));
                // then the birthday: the client
                Assert.Equal(new[] { "9:9" }, tblBirthday.Rows.Cast<DataRow>().Select(dr => dr["iId"] + ":" + dr["iEntityId"]).ToArray());
                // With item 1's queue used up, the call returns null rather than an empty set.
                Assert.Null(db.mdb.GetNextEmailDetailsBulk(1));
                // Only item 2's row is still unsent, so each batch handed out was marked as sent.
                Assert.Equal(1, db.mdb.ExecuteIntScalar("SELECT count(*) FROM tmpMailingList WHERE isnull(bSend, 0) = 0"));
            }
        }
    }
}
