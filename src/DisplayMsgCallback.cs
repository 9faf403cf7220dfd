using System.Windows.Forms;

namespace MidaLia
{
    /// <summary>Shows a message on the main window, from another thread.</summary>
    public delegate void DisplayMsgCallback(string sMsg, MessageBoxButtons a_MessageBoxButtons, MessageBoxIcon a_MessageBoxIcon);
}
