using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The reservations screen of the main window (an MDI child); the main window marks its activation as a false alarm.</summary>
    public class frmReservations : Form
    {
        private CSettings _Settings;

        public frmReservations(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmReservations";
            Text = _Settings.mdb.Translate("Calendar", _Settings.Token.eLang);
        }

        public bool bFalseAlarm;

        /// <summary>A replication brought data: the screen shows it afresh.</summary>
        public void RefreshDisplay()
        {
            Refresh();
        }
    }
}
