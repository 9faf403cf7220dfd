using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The names of the rooms of each room type; the main window opens it while rooms have no name.</summary>
    public class frmSIRoomsNames : Form
    {
        private CSettings _Settings;

        public frmSIRoomsNames(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmSIRoomsNames";
            Text = _Settings.mdb.Translate("frmSIRoomsNames", _Settings.Token.eLang);
        }
    }
}
