/*
 * A small sign-in dialog laid out in code, with three text boxes, a proxy check box and OK and
 * Quit buttons. It is shown lazily: the first read of any public getter runs ShowDialog once, and
 * every later read returns what the boxes hold from then on. bQuit reports whether the user left
 * without OK or the dialog failed. The bUsingProxy setter does not show the dialog, so a caller
 * can preset the check box before the first read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>
    /// The sign-in to the maker's service (CSettings.GetUserNmePwd_LoginForm): access code, user name and password,
    /// and whether to go through a proxy. It shows itself once, when the caller first reads what the user gave.
    /// </summary>
    public class CLogin : Form
    {
        private CSettings _Settings;
        private TextBox txtAccessCode = new TextBox();
        private TextBox txtUsrName = new TextBox();
        private TextBox txtUsrPwd = new TextBox();
        private CheckBox chkUsingProxy = new CheckBox();
        /// <summary>
        /// _bShown guards the single showing, and _bQuit keeps its outcome for bQuit to return.
        /// </summary>
        private bool _bShown = false;
        private bool _bQuit = false;

        public CLogin(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "CLogin";
            Text = "MidaLia";
            ClientSize = new Size(300, 150);
            StartPosition = FormStartPosition.CenterScreen;
            // The rows sit 28 pixels apart (5, 33, 61), with the check box below them at 91 and
            // the buttons at 119.
            AddRow("Access code", txtAccessCode, 5);
            AddRow("User", txtUsrName, 33);
            AddRow("Password", txtUsrPwd, 61);
            txtUsrPwd.UseSystemPasswordChar = true;
            chkUsingProxy.Text = "Proxy";
            chkUsingProxy.SetBounds(5, 91, 150, 22);
            Button btOK = new Button(), btQuit = new Button();
            // A button's DialogResult closes the modal dialog with that result. AcceptButton and
            // CancelButton then let Enter and Esc press OK and Quit.
            btOK.Name = "btOK"; btOK.Text = "OK"; btOK.DialogResult = DialogResult.OK; btOK.SetBounds(140, 119, 75, 25);
            btQuit.Name = "btQuit"; btQuit.Text = "Quit"; btQuit.DialogResult = DialogResult.Cancel; btQuit.SetBounds(220, 119, 75, 25);
            Controls.AddRange(new Control[] { chkUsingProxy, btOK, btQuit });
            AcceptButton = btOK;
            CancelButton = btQuit;
        }

        private void AddRow(string sLabel, Control ctrl, int iTop)
        {
            Label lbl = new Label();
            lbl.Text = sLabel;
            lbl.SetBounds(5, iTop + 3, 80, 20);
            // The control is named from its label with the spaces removed, so "Access code" gives
            // "txtAccesscode". The label sits 3 pixels lower to line up with the box.
            ctrl.Name = "txt" + sLabel.Replace(" ", "");
            ctrl.SetBounds(90, iTop, 205, 22);
            Controls.AddRange(new Control[] { lbl, ctrl });
        }

        private void ShowOnce()
        {
            // The flag is set before ShowDialog, so a getter read during the dialog, or after it
            // failed, never opens it a second time.
            if (_bShown) return;
            _bShown = true;
            try
            {
                // Any result other than OK counts as quitting, including Quit, Esc and closing the
                // window.
                _bQuit = ShowDialog() != DialogResult.OK;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CLogin.Show", ex);
                // On an exception the boxes keep whatever they held, and the caller sees bQuit
                // true.
                _bQuit = true;
            }
        }

        /// <summary>
        /// Each getter calls ShowOnce first, so the first property read blocks until the dialog
        /// closes.
        /// </summary>
        public string sAccessCode { get { ShowOnce(); return txtAccessCode.Text; } }
        public string sUsrName { get { ShowOnce(); return txtUsrName.Text; } }
        public string sUsrPwd { get { ShowOnce(); return txtUsrPwd.Text; } }
        public bool bQuit { get { ShowOnce(); return _bQuit; } }
        public bool bUsingProxy
        {
            get { ShowOnce(); return chkUsingProxy.Checked; }
            // No ShowOnce call here, so setting the value presets the box without showing the
            // dialog.
            set { chkUsingProxy.Checked = value; }
        }
    }
}
