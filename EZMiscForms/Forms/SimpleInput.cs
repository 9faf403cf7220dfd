/*
 * Asks for one value under the prompt passed in. The caller may preset sInput_0, and OnLoad copies
 * it into the text box as the starting text. OK, clicked or reached with Enter through
 * AcceptButton, stores the trimmed text back in sInput_0 and closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>Asks for one value under the caller's prompt: OK gives what was typed in sInput_0 (which the caller may fill first).</summary>
    public class SimpleInput : Form
    {
        public string sInput_0 = "";

        private CInfoToken _Token;
        private CMdb _mdb;
        private Label lblPrompt = new Label();
        private TextBox txtInput_0 = new TextBox();
        private Button btOK = new Button();

        public SimpleInput(CInfoToken a_Token, CMdb a_mdb, string sPrompt)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            ClientSize = new Size(260, 95);
            lblPrompt.Name = "lblPrompt";
            lblPrompt.Text = sPrompt;
            lblPrompt.SetBounds(5, 5, 250, 20);
            txtInput_0.Name = "txtInput_0";
            txtInput_0.SetBounds(5, 30, 250, 24);
            btOK.Name = "btOK";
            // Reads the token's dictionary without a null check, so a_Token and its Dictionary
            // must be set.
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 60, 100, 28);
            btOK.Click += delegate
            {
                // The text is trimmed, so "  12 " comes back as "12" and text of only spaces gives
                // "".
                sInput_0 = txtInput_0.Text.Trim();
                DialogResult = DialogResult.OK;
            };
            AcceptButton = btOK;
            Controls.AddRange(new Control[] { lblPrompt, txtInput_0, btOK });
        }

        protected override void OnLoad(EventArgs e)
        {
            txtInput_0.Text = sInput_0;
            base.OnLoad(e);
        }
    }
}
