/*
 * A small centred window with a message and a progress bar, and no control box, so the user cannot
 * close it. Step moves the bar on and starts it over when it is full, so the bar shows activity
 * rather than a fraction done.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>A modeless progress note (Form1.DisplayProgressMsg): the message and a bar that each Step() moves on.</summary>
    public class frmSimpleProgressMsg : Form
    {
        private CSettings _Settings;
        private Label lblMessage = new Label();
        private ProgressBar pbProgress = new ProgressBar();

        public frmSimpleProgressMsg(string a_sMessage, CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmSimpleProgressMsg";
            ClientSize = new Size(360, 70);
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            // Hebrew lays the window out right to left, and every other language left to right.
            RightToLeft = _Settings.Token.eLang == EZCommon.eLang_t.Heb ? RightToLeft.Yes : RightToLeft.No;
            lblMessage.SetBounds(5, 5, 350, 30);
            pbProgress.SetBounds(5, 40, 350, 20);
            pbProgress.Maximum = 100;
            // Steps of 5 up to 100 fill the bar in 20 calls.
            pbProgress.Step = 5;
            Controls.AddRange(new Control[] { lblMessage, pbProgress });
            sMessage = a_sMessage;
        }

        public string sMessage
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value ?? ""; }
        }

        public void Step()
        {
            // The bar wraps: after 20 steps it stands at 100, so the 21st call resets it to 0 and
            // then steps it to 5.
            if (pbProgress.Value >= pbProgress.Maximum) pbProgress.Value = 0;
            pbProgress.PerformStep();
        }
    }
}
