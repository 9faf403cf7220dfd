/*
 * A login dialog with a user-name box, a password box and a new-password row that stays hidden
 * unless IsChangePwd is set. The caller sets IsChangePwd and any starting values, shows the
 * dialog, and reads sUserName, sPwd and sPwdNew after it closes with OK. Enter presses OK and
 * Escape presses Cancel, and each closes the dialog with its own DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia.Forms
{
    /// <summary>A clerk's login (Form1, when bUserMustLogin) and, with IsChangePwd, the change of a password: read back on OK.</summary>
    public class LoginUser : Form
    {
        private CSettings _Settings;
        private TextBox txtUserName = new TextBox();
        private TextBox txtPwd = new TextBox();
        private TextBox txtPwdNew = new TextBox();
        private Label lblPwdNew = new Label();
        private Button btOK = new Button();
        private Button btCancel = new Button();

        public LoginUser(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "LoginUser";
            Text = _Settings.mdb.Translate("Login", _Settings.Token.eLang);
            ClientSize = new Size(300, 125);
            StartPosition = FormStartPosition.CenterScreen;
            // The rows sit at tops 5, 33 and 61, which is 28 pixels apart, so all three fit above
            // the buttons at 94 in the 125-pixel client area.
            AddRow(new Label(), _Settings.mdb.Translate("UserName", _Settings.Token.eLang), txtUserName, 5);
            AddRow(new Label(), _Settings.mdb.Translate("Password", _Settings.Token.eLang), txtPwd, 33);
            // lblPwdNew is a field rather than a new Label so that IsChangePwd can hide and show
            // it together with its text box.
            AddRow(lblPwdNew, _Settings.mdb.Translate("NewPassword", _Settings.Token.eLang), txtPwdNew, 61);
            txtPwd.UseSystemPasswordChar = true;
            txtPwdNew.UseSystemPasswordChar = true;
            // The dialog starts in plain login mode.
            IsChangePwd = false;
            btOK.Name = "btOK"; btOK.Text = "OK"; btOK.DialogResult = DialogResult.OK; btOK.SetBounds(140, 94, 75, 25);
            btCancel.Name = "btCancel"; btCancel.Text = "Cancel"; btCancel.DialogResult = DialogResult.Cancel; btCancel.SetBounds(220, 94, 75, 25);
            Controls.AddRange(new Control[] { btOK, btCancel });
            AcceptButton = btOK;
            CancelButton = btCancel;
        }

        /// <summary>
        /// Each label is placed 3 pixels lower than its box. For iTop 33, the label is at y 36 and
        /// the box is at y 33.
        /// </summary>
        private void AddRow(Label lbl, string sLabel, TextBox txt, int iTop)
        {
            lbl.Text = sLabel;
            lbl.SetBounds(5, iTop + 3, 80, 20);
            txt.SetBounds(90, iTop, 205, 22);
            Controls.AddRange(new Control[] { lbl, txt });
        }

        public bool IsChangePwd
        {
            get { return txtPwdNew.Visible; }
            set { txtPwdNew.Visible = value; lblPwdNew.Visible = value; }
        }

        /// <summary>
        /// Each setter turns null into an empty string, so the boxes never receive a null Text.
        /// </summary>
        public string sUserName { get { return txtUserName.Text; } set { txtUserName.Text = value ?? ""; } }
        public string sPwd { get { return txtPwd.Text; } set { txtPwd.Text = value ?? ""; } }
        public string sPwdNew { get { return txtPwdNew.Text; } set { txtPwdNew.Text = value ?? ""; } }
    }
}
