/*
 * A dialog of four labelled fields for a proxy's host, port, user name and password, laid out in
 * code. The constructor builds each row through AddRow and adds OK and Cancel buttons that close
 * the dialog with their DialogResult. The four properties read and write the fields directly, so
 * what the caller sets before showing it is what the user sees and edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The proxy through which the sign-in reaches the service (CSettings.Load): host, port, user and password, read back on OK.</summary>
    public class ProxyDetails : Form
    {
        private CSettings _Settings;
        private TextBox txtHostAddress = new TextBox();
        private NumericUpDown numPort = new NumericUpDown();
        private TextBox txtUsrName = new TextBox();
        private TextBox txtUsrPwd = new TextBox();

        public ProxyDetails(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "ProxyDetails";
            Text = "Proxy";
            ClientSize = new Size(300, 150);
            StartPosition = FormStartPosition.CenterScreen;
            // The port box allows 0 to 65535 (Minimum stays at its default of 0), which is the
            // range of a TCP/UDP port.
            numPort.Maximum = 65535;
            // The rows are 28 pixels apart (5, 33, 61, 89), which leaves room for the buttons at
            // 119 in the 150-pixel-high client area.
            AddRow("Host", txtHostAddress, 5);
            AddRow("Port", numPort, 33);
            AddRow("User", txtUsrName, 61);
            AddRow("Password", txtUsrPwd, 89);
            // The password is shown masked with the system's password character.
            txtUsrPwd.UseSystemPasswordChar = true;
            Button btOK = new Button(), btCancel = new Button();
            btOK.Text = "OK"; btOK.DialogResult = DialogResult.OK; btOK.SetBounds(140, 119, 75, 25);
            btCancel.Text = "Cancel"; btCancel.DialogResult = DialogResult.Cancel; btCancel.SetBounds(220, 119, 75, 25);
            Controls.AddRange(new Control[] { btOK, btCancel });
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = btOK;
            CancelButton = btCancel;
        }

        /// <summary>
        /// Puts a label and its control on one row at iTop. The label sits at x 5, 3 pixels lower
        /// so its text lines up with the box. The control sits at x 90 and is 205 wide, so it ends
        /// at 295, inside the 300-pixel client width.
        /// </summary>
        private void AddRow(string sLabel, Control ctrl, int iTop)
        {
            Label lbl = new Label();
            lbl.Text = sLabel;
            lbl.SetBounds(5, iTop + 3, 80, 20);
            ctrl.SetBounds(90, iTop, 205, 22);
            Controls.AddRange(new Control[] { lbl, ctrl });
        }

        /// <summary>
        /// A null value is stored as an empty text, so the getter gives "" rather than null.
        /// </summary>
        public string sHostAddress { get { return txtHostAddress.Text; } set { txtHostAddress.Text = value ?? ""; } }
        /// <summary>
        /// The getter truncates the decimal Value. The setter clamps first, because NumericUpDown
        /// throws on a value outside Minimum..Maximum: 70000 becomes 65535 and -5 becomes 0.
        /// </summary>
        public int iPort { get { return (int)numPort.Value; } set { numPort.Value = Math.Max(0, Math.Min(65535, value)); } }
        public string sUsrName { get { return txtUsrName.Text; } set { txtUsrName.Text = value ?? ""; } }
        public string sUsrPwd { get { return txtUsrPwd.Text; } set { txtUsrPwd.Text = value ?? ""; } }
    }
}
