using System.Windows.Forms;
using EZCommon;

namespace MidaLia
{
    /// <summary>The SMS settings screen; the caller opens it and reads nothing back.</summary>
    public class frmSMSSettings : Form
    {
        private CSettings _Settings;

        public frmSMSSettings(CSettings a_Settings, eLang_t a_eLang)
        {
            _Settings = a_Settings;
            Name = "frmSMSSettings";
            Text = _Settings.mdb.Translate("SMSSettings", _Settings.Token.eLang);
        }
    }
}
