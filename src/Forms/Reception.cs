using System;
using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>The reception screen of the main window (an MDI child); the main window refreshes its lists when it comes back to it.</summary>
    public class Reception : Form
    {
        private CSettings _Settings;

        public Reception(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "Reception";
            Text = _Settings.mdb.Translate("Reception", _Settings.Token.eLang);
        }

        public bool bFalseAlarm;
        public DateTime dtDate = DateTime.Today;   // the day it shows (the main window: today, while the user isn't on it)

        public void RefreshLists()
        {
            Refresh();
        }
    }
}
