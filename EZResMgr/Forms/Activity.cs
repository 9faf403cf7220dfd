using System.Windows.Forms;

namespace EZResMgr.Forms
{
    /// <summary>The activity screen from which a timing view may be opened; the main window opens the views without it (null).</summary>
    public class Activity : Form
    {
    }
}
