/*
 * Wraps a given ActivityTimingView in a dialog with an OK/Cancel bar docked at the bottom; the
 * caller shows it and, on OK, reads TimingsAsString, which passes straight through to the view.
 */
using System.Windows.Forms;

namespace EZResMgr.Forms
{
    /// <summary>The dialog of an activity's timings: its view (ActivityTimingView) and OK / Cancel; TimingsAsString, the view's, once OK.</summary>
    public class ActivityTimingNew : Form
    {
        private ActivityTimingView _View;

        public ActivityTimingNew(ActivityTimingView a_View)
        {
            _View = a_View;
            Controls.Add(_View);
            FlowLayoutPanel pnl = new FlowLayoutPanel();
            pnl.Dock = DockStyle.Bottom;
            pnl.Height = 36;
            Button btOk = new Button();
            btOk.Text = "OK";
            btOk.DialogResult = DialogResult.OK;
            Button btCancel = new Button();
            btCancel.Text = "Cancel";
            btCancel.DialogResult = DialogResult.Cancel;
            pnl.Controls.Add(btOk);
            pnl.Controls.Add(btCancel);
            Controls.Add(pnl);
            // Enter presses OK and Esc presses Cancel; each button's DialogResult closes a modal
            // dialog with that result.
            AcceptButton = btOk;
            CancelButton = btCancel;
        }

        public string TimingsAsString
        {
            get { return _View.TimingsAsString; }
        }
    }
}
