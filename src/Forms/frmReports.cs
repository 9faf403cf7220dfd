using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The reports screen of the main window (an MDI child); the caller opens it and reads nothing back.</summary>
    public class frmReports : Form
    {
        private CSettings _Settings;

        public frmReports(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmReports";
            Text = _Settings.mdb.Translate("Reports", _Settings.Token.eLang);
        }
    }
}
