/*
 * Shows the export folder and, after the export, gathers whether and where to mail the files; the
 * caller reads the three public fields once OK is pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>
    /// The book keeping export's folder: before the export (iStage 0) OK goes on with it; after it (iStage 1) the
    /// user may have the files sent by mail (bSendHashFilesByMail, to sSendHashFilesByMail) and to the property's
    /// own address (bSendHashFilesToMyself).
    /// </summary>
    public class HashExportEnd : Form
    {
        public bool bSendHashFilesByMail = false;
        public bool bSendHashFilesToMyself = false;
        public string sSendHashFilesByMail = "";

        private CInfoToken _Token;
        private CMdb _mdb;
        private Label lblDir = new Label();
        private CheckBox chkSendByMail = new CheckBox();
        private TextBox txtMail = new TextBox();
        private CheckBox chkSendToMyself = new CheckBox();
        private Button btOK = new Button();

        /// <summary>
        /// Any iStage other than 1 behaves like stage 0 here, and the mail controls stay hidden.
        /// </summary>
        public HashExportEnd(CInfoToken a_Token, CMdb a_mdb, string sDirPath, int iStage)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("HashExport");
            ClientSize = new Size(300, 150);
            lblDir.Name = "lblDir";
            lblDir.Text = sDirPath;
            lblDir.SetBounds(5, 5, 290, 20);
            chkSendByMail.Name = "chkSendByMail";
            chkSendByMail.Text = _Token.Dictionary.Translate("Send") + " " + _Token.Dictionary.Translate("Email");
            chkSendByMail.SetBounds(5, 30, 290, 20);
            txtMail.Name = "txtMail";
            txtMail.SetBounds(5, 55, 290, 24);
            chkSendToMyself.Name = "chkSendToMyself";
            chkSendToMyself.Text = _Token.Dictionary.Translate("SendToMyself");
            chkSendToMyself.SetBounds(5, 85, 290, 20);
            // Hidden mail controls are still read on OK; left untouched they are unchecked and
            // empty, so both flags come out false.
            chkSendByMail.Visible = txtMail.Visible = chkSendToMyself.Visible = (iStage == 1);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 115, 100, 28);
            btOK.Click += delegate
            {
                sSendHashFilesByMail = txtMail.Text.Trim();
                // Mailing needs both the tick and a non-blank address: a ticked box with only
                // spaces in the text gives an empty address and false.
                bSendHashFilesByMail = chkSendByMail.Checked && sSendHashFilesByMail.Length > 0;
                // Sending to the property's own address does not depend on the typed address.
                bSendHashFilesToMyself = chkSendToMyself.Checked;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { lblDir, chkSendByMail, txtMail, chkSendToMyself, btOK });
        }
    }
}
