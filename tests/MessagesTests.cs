#if MAINWINDOW
using System.Linq;
using System.Windows.Forms;
using EZCommon;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>The program's messages (Msgs of Blank.sql, in English where the user's language has none) and the progress box of the first start.</summary>
    public class MessagesTests
    {
        [Fact]
        public void SignInRefused_TheMessageSaysSoInWords()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
                string sMsg = null;
                Timer tm = new Timer();
                tm.Interval = 50;
                tm.Tick += delegate
                {
                    foreach (Form frm in Application.OpenForms)
                        if (frm.Visible && frm.Modal)
                        {
                            if (frm.Name == "CLogin" && sMsg == null)
                            {
                                frm.Controls.Find("txtUser", true)[0].Text = "user";
                                frm.Controls.Find("txtPassword", true)[0].Text = "pwd";
                                foreach (CheckBox chk in frm.Controls.OfType<CheckBox>()) chk.Checked = false;
                                frm.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                if (frm.Name == "frmMsg") sMsg = frm.Controls.OfType<Label>().First().Text;
                                frm.DialogResult = DialogResult.Cancel;
                            }
                            return;
                        }
                };
                tm.Start();
                try { Assert.False(oSettings.Load(false)); }
                finally { tm.Stop(); tm.Dispose(); }

                Assert.Equal(eLang_t.Heb, db.Token.eLang);
                Assert.Contains("sign-in was refused", sMsg);
            }
        }

        [Fact]
        public void Msg_InTheUsersLanguage_ElseInEnglish_ElseItsNumber()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO Msgs (iMsgId, iLang, sMsg) VALUES (45, 0, 'הפעולה נכשלה')");

                Assert.Equal("הפעולה נכשלה", db.mdb.Msg(45, eLang_t.Heb));
                Assert.Equal("The action failed.", new EZResMgr.CMsgs(db.mdb, eLang_t.Russian).Msg(45));
                Assert.Equal("Msg 9999", db.mdb.Msg(9999, eLang_t.English));
            }
        }

        [Fact]
        public void FirstStartMaintenance_ClosesItsProgressBox()
        {
            using (CTestDb db = new CTestDb())
            {
                CSettings oSettings = new CSettings { Token = db.Token, mdb = db.mdb };
                using (Form1 frmMain = new Form1(oSettings, null))
                {
                    Assert.True(new CMaintenance(db.mdb, oSettings).AddCol("1", frmMain));

                    Assert.Equal(12, db.Count("Months WHERE iLang = 1"));
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), frm => frm is frmSimpleProgressMsg && frm.Visible);
                }
            }
        }
    }
}
#endif
