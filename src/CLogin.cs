using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>
    /// The sign-in to the maker's service (CSettings.GetUserNmePwd_LoginForm): access code, user name and password,
    /// and whether to go through a proxy. The form is shown once, when the caller first reads what the user gave.
    /// </summary>
    public class CLogin
    {
        private CSettings _Settings;
        private Form _frm = new Form();
        private TextBox txtAccessCode = new TextBox();
        private TextBox txtUsrName = new TextBox();
        private TextBox txtUsrPwd = new TextBox();
        private CheckBox chkUsingProxy = new CheckBox();
        private bool _bShown = false;
        private bool _bQuit = false;

        public CLogin(CSettings a_Settings)
        {
            _Settings = a_Settings;
            _frm.Name = "CLogin";
            _frm.Text = "MidaLia";
            _frm.ClientSize = new Size(300, 150);
            _frm.StartPosition = FormStartPosition.CenterScreen;
            AddRow("Access code", txtAccessCode, 5);
            AddRow("User", txtUsrName, 33);
            AddRow("Password", txtUsrPwd, 61);
            txtUsrPwd.UseSystemPasswordChar = true;
            chkUsingProxy.Text = "Proxy";
            chkUsingProxy.SetBounds(5, 91, 150, 22);
            Button btOK = new Button(), btQuit = new Button();
            btOK.Name = "btOK"; btOK.Text = "OK"; btOK.DialogResult = DialogResult.OK; btOK.SetBounds(140, 119, 75, 25);
            btQuit.Name = "btQuit"; btQuit.Text = "Quit"; btQuit.DialogResult = DialogResult.Cancel; btQuit.SetBounds(220, 119, 75, 25);
            _frm.Controls.AddRange(new Control[] { chkUsingProxy, btOK, btQuit });
            _frm.AcceptButton = btOK;
            _frm.CancelButton = btQuit;
        }

        private void AddRow(string sLabel, Control ctrl, int iTop)
        {
            Label lbl = new Label();
            lbl.Text = sLabel;
            lbl.SetBounds(5, iTop + 3, 80, 20);
            ctrl.Name = "txt" + sLabel.Replace(" ", "");
            ctrl.SetBounds(90, iTop, 205, 22);
            _frm.Controls.AddRange(new Control[] { lbl, ctrl });
        }

        private void Show()
        {
            if (_bShown) return;
            _bShown = true;
            try
            {
                _bQuit = _frm.ShowDialog() != DialogResult.OK;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CLogin.Show", ex);
                _bQuit = true;
            }
        }

        public string sAccessCode { get { Show(); return txtAccessCode.Text; } }
        public string sUsrName { get { Show(); return txtUsrName.Text; } }
        public string sUsrPwd { get { Show(); return txtUsrPwd.Text; } }
        public bool bQuit { get { Show(); return _bQuit; } }
        public bool bUsingProxy
        {
            get { Show(); return chkUsingProxy.Checked; }
            set { chkUsingProxy.Checked = value; }
        }
    }
}
