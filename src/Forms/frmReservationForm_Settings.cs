using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The settings of the reservation form (its term lines); the main window opens it when they are empty.</summary>
    public class frmReservationForm_Settings : Form
    {
        private CSettings _Settings;

        public frmReservationForm_Settings(CSettings a_Settings, bool a_bFromMenu)
        {
            _Settings = a_Settings;
            Name = "frmReservationForm_Settings";
            Text = _Settings.mdb.Translate("ResFormSettings", _Settings.Token.eLang);
        }
    }
}
