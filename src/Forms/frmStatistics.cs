using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The statistics screen of the main window (an MDI child); the main window refreshes it when it comes back to it.</summary>
    public class frmStatistics : Form
    {
        private CSettings _Settings;

        public frmStatistics(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmStatistics";
            Text = _Settings.mdb.Translate("Statistics", _Settings.Token.eLang);
        }

        public bool bFalseAlarm;

        public void RefreshDisplay()
        {
            Refresh();
        }
    }
}
