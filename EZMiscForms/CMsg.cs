using System;
using System.Drawing;
using System.Windows.Forms;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>
    /// The program's message boxes, with the buttons in the user's language.
    /// Show answers DialogResult.OK when the user agrees (OK or Yes); ShowOptions answers 1 or 2 for the option taken, 0 for cancel.
    /// </summary>
    public static class CMsg
    {
        public static DialogResult Show(CInfoToken _Token, string sMsg, MessageBoxButtons eButtons, MessageBoxIcon eIcon)
        {
            return Show(null, _Token, sMsg, eButtons, eIcon);
        }

        /// <summary>The message over frmParent (the main window).</summary>
        public static DialogResult Show(Form frmParent, CInfoToken _Token, string sMsg, MessageBoxButtons eButtons, MessageBoxIcon eIcon)
        {
            string[] aButtons;
            switch (eButtons)
            {
                case MessageBoxButtons.YesNo: aButtons = new string[] { "Yes", "No" }; break;
                case MessageBoxButtons.OKCancel: aButtons = new string[] { "OK", "Cancel" }; break;
                default: aButtons = new string[] { "OK" }; break;
            }
            int iAnswer = Ask(frmParent, _Token, sMsg, aButtons);
            return iAnswer == 1 ? DialogResult.OK : (eButtons == MessageBoxButtons.YesNo ? DialogResult.No : DialogResult.Cancel);
        }

        /// <summary>A notice whose time came (the scheduler): once the user took it, it is marked jumped (the main window's UpdNoticeJumped);
        /// "In 10 minutes" has it pop up again then (UpdNoticeTiming).</summary>
        public static void ShowJumpingNotice(CInfoToken _Token, short iItemId, int iNoticeId, string sMsg, MessageBoxIcon eIcon, int iOrderId, EZCommon.eOrderLineType_t eOrderType, int iClientId)
        {
            int iAnswer = Ask(null, _Token, sMsg, new string[] { "OK", "In 10 minutes" });
            if (iAnswer > 0)
                _Token.GeneralEvent.RaiseEvent(iAnswer == 1 ? "UpdNoticeJumped" : "UpdNoticeTiming", iItemId.ToString() + ";" + iNoticeId.ToString());
        }

        public static int ShowOptions(Form frmParent, CInfoToken _Token, string sOption1, string sOption2)
        {
            return Ask(frmParent, _Token, "", new string[] { sOption1, sOption2, "Cancel" }) % 3;
        }

        /// <summary>The dialog: the message and one button a choice; answers the 1-based number of the button taken, 0 where it is closed.</summary>
        private static int Ask(Form frmParent, CInfoToken _Token, string sMsg, string[] aButtons)
        {
            using (Form frm = new Form())
            {
                frm.Name = "frmMsg";
                frm.Text = "MidaLia";
                frm.FormBorderStyle = FormBorderStyle.FixedDialog;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.ClientSize = new Size(Math.Max(320, aButtons.Length * 110 + 20), 130);
                Label lbl = new Label();
                lbl.Text = sMsg;
                lbl.SetBounds(10, 10, frm.ClientSize.Width - 20, 70);
                frm.Controls.Add(lbl);
                int iAnswer = 0;
                for (int i = 0; i < aButtons.Length; i++)
                {
                    Button bt = new Button();
                    bt.Name = "bt" + (i + 1).ToString();
                    bt.Text = _Token != null && _Token.Dictionary != null ? _Token.Dictionary.Translate(aButtons[i]) : aButtons[i];
                    bt.SetBounds(10 + i * 110, 90, 100, 28);
                    int iButton = i + 1;
                    bt.Click += delegate { iAnswer = iButton; frm.DialogResult = DialogResult.OK; };
                    frm.Controls.Add(bt);
                }
                frm.ShowDialog(frmParent);
                return iAnswer;
            }
        }
    }
}
