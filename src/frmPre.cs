/*
 * A small centred window with the name in large bold type and the product version below it. The
 * one-argument constructor gives the plain splash. With bAbout, the window gets an OK button and
 * is kept off the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The splash shown while the program starts (Program.Main) and, with bAbout, the About box (Form1's menu): the name and version.</summary>
    public class frmPre : Form
    {
        private CSettings _Settings;
        private Label lblName = new Label();
        private Label lblVer = new Label();

        public frmPre(CSettings a_Settings) : this(a_Settings, false)
        {
        }

        public frmPre(CSettings a_Settings, bool bAbout)
        {
            _Settings = a_Settings;
            Name = "frmPre";
            Text = "MidaLia";
            ClientSize = new Size(360, 90);
            StartPosition = FormStartPosition.CenterScreen;
            // Only the splash shows in the taskbar, since at start-up it may be the only window.
            ShowInTaskbar = !bAbout;
            lblName.SetBounds(5, 10, 350, 30);
            lblName.Font = new Font(lblName.Font.FontFamily, 16f, FontStyle.Bold);
            lblName.Text = "MidaLia";
            lblVer.SetBounds(5, 50, 350, 25);
            lblVer.Text = Application.ProductVersion;
            Controls.AddRange(new Control[] { lblName, lblVer });
            if (bAbout)
            {
                Button btOK = new Button();
                btOK.Text = "OK";
                btOK.SetBounds(280, 50, 75, 25);
                // The OK button's DialogResult closes the box when it is shown with ShowDialog,
                // and AcceptButton lets Enter do the same.
                btOK.DialogResult = DialogResult.OK;
                Controls.Add(btOK);
                AcceptButton = btOK;
            }
        }
    }
}
