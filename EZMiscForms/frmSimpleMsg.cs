/*
 * Shows a message in one of two forms, and both constructors call Init. Init lays out three
 * labels, a hidden check box and a flow panel for buttons, and sets the main message. The first
 * form adds buttons that match eButtons, and each click sets DialogResult, which closes the form
 * when it is shown modally. The second form has no buttons and no control box, and its
 * right-to-left layout follows the language. The message properties read and write the labels
 * directly, so a caller changes the shown text by setting them while the form is open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZCommon;
using EZMisc;

namespace EZMiscForms
{
    /// <summary>
    /// A message: with buttons (OK gives DialogResult.OK) and, where sChkBoxText is set, a check box whose state
    /// comes back in bChecked; or, made from a message and a language, a modeless progress note whose
    /// sMessage, sSubMessage and sSubMessage2 the caller changes while it works.
    /// </summary>
    public class frmSimpleMsg : Form
    {
        private Label lblMessage = new Label();
        private Label lblSubMessage = new Label();
        private Label lblSubMessage2 = new Label();
        private CheckBox chkBox = new CheckBox();
        private FlowLayoutPanel pnlButtons = new FlowLayoutPanel();

        public string sMessage { get { return lblMessage.Text; } set { lblMessage.Text = value; } }
        public string sSubMessage { get { return lblSubMessage.Text; } set { lblSubMessage.Text = value; } }
        public string sSubMessage2 { get { return lblSubMessage2.Text; } set { lblSubMessage2.Text = value; } }
        /// <summary>
        /// A non-empty text shows the check box; null or "" hides it.
        /// </summary>
        public string sChkBoxText { get { return chkBox.Text; } set { chkBox.Text = value; chkBox.Visible = value != null && value.Length > 0; } }
        public bool bChecked { get { return chkBox.Checked; } set { chkBox.Checked = value; } }

        public frmSimpleMsg(CInfoToken a_Token, string a_sMessage, MessageBoxButtons eButtons, MessageBoxIcon eIcon)
        {
            Init(a_sMessage);
            // Buttons are added only for OK, OKCancel, YesNo and YesNoCancel; any other value
            // leaves the panel empty.
            if (eButtons == MessageBoxButtons.OK || eButtons == MessageBoxButtons.OKCancel)
                AddButton(a_Token.Dictionary.Translate("OK"), DialogResult.OK);
            if (eButtons == MessageBoxButtons.YesNo || eButtons == MessageBoxButtons.YesNoCancel)
            {
                // The Yes button returns DialogResult.OK, not Yes, so callers check for OK with
                // both kinds of buttons.
                AddButton(a_Token.Dictionary.Translate("Yes"), DialogResult.OK);
                AddButton(a_Token.Dictionary.Translate("No"), DialogResult.No);
            }
            // Cancel is added last, after OK or after Yes and No.
            if (eButtons == MessageBoxButtons.OKCancel || eButtons == MessageBoxButtons.YesNoCancel)
                AddButton(a_Token.Dictionary.Translate("Cancel"), DialogResult.Cancel);
        }

        public frmSimpleMsg(string a_sMessage, eLang_t eLang)
        {
            Init(a_sMessage);
            RightToLeft = eLang == eLang_t.Heb ? RightToLeft.Yes : RightToLeft.No;
            // Without a control box the title bar has no close button, so the caller closes the
            // note itself when the work ends.
            ControlBox = false;
        }

        private void Init(string a_sMessage)
        {
            ClientSize = new Size(360, 150);
            StartPosition = FormStartPosition.CenterScreen;
            lblMessage.Name = "lblMessage";
            lblMessage.SetBounds(5, 5, 350, 45);
            lblSubMessage.Name = "lblSubMessage";
            lblSubMessage.SetBounds(5, 50, 350, 20);
            lblSubMessage2.Name = "lblSubMessage2";
            lblSubMessage2.SetBounds(5, 70, 350, 20);
            chkBox.Name = "chkBox";
            chkBox.Visible = false;
            chkBox.SetBounds(5, 92, 350, 20);
            pnlButtons.Name = "pnlButtons";
            pnlButtons.SetBounds(5, 115, 350, 32);
            Controls.AddRange(new Control[] { lblMessage, lblSubMessage, lblSubMessage2, chkBox, pnlButtons });
            // Set through the sMessage property, which writes lblMessage.Text.
            sMessage = a_sMessage;
        }

        private void AddButton(string sText, DialogResult eResult)
        {
            Button bt = new Button();
            bt.Text = sText;
            // Each button captures its own eResult for its click.
            bt.Click += delegate { DialogResult = eResult; };
            pnlButtons.Controls.Add(bt);
        }
    }
}
