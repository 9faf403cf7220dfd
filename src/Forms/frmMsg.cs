/*
 * Shows a message written as HTML as plain text in a label, under a title, with translated
 * buttons. Each button carries a DialogResult, so a click closes the dialog with that result when
 * it is shown modally.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MidaLia.Forms
{
    /// <summary>A message of the program (Form1's licence notes), written as HTML (sMsg): shown as its text, with the buttons asked for.</summary>
    public class frmMsg : Form
    {
        private CSettings _Settings;
        private Label lblMsg = new Label();
        private FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
        public string sMsg;

        public frmMsg(CSettings a_Settings, string sTitle, string a_sMsg, MessageBoxButtons eButtons)
        {
            _Settings = a_Settings;
            // A null message becomes empty, so the regular expressions below always get a string.
            sMsg = a_sMsg ?? "";
            Name = "frmMsg";
            Text = sTitle;
            ClientSize = new Size(400, 180);
            StartPosition = FormStartPosition.CenterScreen;
            lblMsg.Name = "lblMsg";
            lblMsg.SetBounds(5, 5, 390, 135);
            // Line breaks (<br>, <br/>, <br />, in any case) become newlines before every other
            // tag is removed. Reversing the order would lose the breaks. For example
            // "Hi<br/><b>you</b>" shows as "Hi", a newline, then "you".
            lblMsg.Text = Regex.Replace(Regex.Replace(sMsg, "<br */?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "");
            pnlButtons.SetBounds(5, 145, 390, 32);
            Controls.AddRange(new Control[] { lblMsg, pnlButtons });
            // The Yes/No kinds get Yes and No, and every other kind gets OK. The Cancel kinds then
            // add Cancel last, so YesNoCancel shows Yes, No, Cancel and OKCancel shows OK, Cancel.
            if (eButtons == MessageBoxButtons.YesNo || eButtons == MessageBoxButtons.YesNoCancel)
            {
                AddButton("Yes", DialogResult.Yes);
                AddButton("No", DialogResult.No);
            }
            else
                AddButton("OK", DialogResult.OK);
            if (eButtons == MessageBoxButtons.OKCancel || eButtons == MessageBoxButtons.YesNoCancel)
                AddButton("Cancel", DialogResult.Cancel);
        }

        private void AddButton(string sKey, DialogResult eResult)
        {
            Button bt = new Button();
            // sKey is a translation key, so the text follows the token's language while the
            // DialogResult stays fixed.
            bt.Text = _Settings.mdb.Translate(sKey, _Settings.Token.eLang);
            bt.DialogResult = eResult;
            pnlButtons.Controls.Add(bt);
        }
    }
}
