/*
 * A window of three stacked labels whose texts are set and read through sMessage, sSubMessage and
 * sSubMessage2. The constructor sets only the first, and the other two start empty.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>Shows the mails being sent (Form1.DisplaySendMailMonitor): the kind of greeting, to whom, and what else the sending says.</summary>
    public class frmSendGreetingsMonitor : Form
    {
        private CSettings _Settings;
        private Label lblMessage = new Label();
        private Label lblSubMessage = new Label();
        private Label lblSubMessage2 = new Label();

        public frmSendGreetingsMonitor(CSettings a_Settings, string a_sMessage)
        {
            _Settings = a_Settings;
            Name = "frmSendGreetingsMonitor";
            // The title is the translated "SendMails", whatever message is shown below it.
            Text = _Settings.mdb.Translate("SendMails", _Settings.Token.eLang);
            ClientSize = new Size(400, 90);
            lblMessage.SetBounds(5, 5, 390, 25);
            lblSubMessage.SetBounds(5, 32, 390, 25);
            lblSubMessage2.SetBounds(5, 59, 390, 25);
            Controls.AddRange(new Control[] { lblMessage, lblSubMessage, lblSubMessage2 });
            // The message is set through the property, so a null message shows as an empty label.
            sMessage = a_sMessage;
        }

        public string sMessage
        {
            get { return lblMessage.Text; }
            // Each of the three setters turns null into "", so the getters never hand back null.
            set { lblMessage.Text = value ?? ""; }
        }

        public string sSubMessage
        {
            get { return lblSubMessage.Text; }
            set { lblSubMessage.Text = value ?? ""; }
        }

        public string sSubMessage2
        {
            get { return lblSubMessage2.Text; }
            set { lblSubMessage2.Text = value ?? ""; }
        }
    }
}
