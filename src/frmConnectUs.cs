/*
 * Shows a translated "Contact us" title, the contact message and a line with the station's
 * property number and the program version, closed by an OK button that Enter also presses.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>"Contact us" (Form1's button): how to reach the maker, and the station's details to give them.</summary>
    public class frmConnectUs : Form
    {
        private CSettings _Settings;

        public frmConnectUs(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmConnectUs";
            Text = _Settings.mdb.Translate("ContactUs", _Settings.Token.eLang);
            ClientSize = new Size(360, 110);
            StartPosition = FormStartPosition.CenterScreen;
            Label lblMsg = new Label();
            lblMsg.Name = "lblMsg";
            lblMsg.SetBounds(5, 5, 350, 65);
            lblMsg.Text = _Settings.mdb.Msg(68, _Settings.Token.eLang) + "\n"
                + _Settings.mdb.Translate("Station", _Settings.Token.eLang) + ": " + _Settings.Token.iItemId.ToString() + " / " + Application.ProductVersion;
            Button btOK = new Button();
            btOK.Text = "OK";
            btOK.DialogResult = DialogResult.OK;
            btOK.SetBounds(280, 78, 75, 25);
            Controls.AddRange(new Control[] { lblMsg, btOK });
            AcceptButton = btOK;
        }
    }
}
