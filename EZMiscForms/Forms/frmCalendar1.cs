/*
 * Shows a calendar at (X, Y), and clicking a day closes the form at once with DialogResult.OK;
 * there is no button. The day goes into dt without its time of day. Callers set dt and MinDt
 * before showing the form, and OnLoad applies them to the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>A calendar shown at (X, Y): a click on a day (not before MinDt) gives it in dt, with OK.</summary>
    public class frmCalendar1 : Form
    {
        public DateTime dt = DateTime.Today;
        public DateTime MinDt = DateTime.MinValue;

        private CInfoToken _Token;
        private CMdb _mdb;
        private MonthCalendar calDate = new MonthCalendar();

        public frmCalendar1(CInfoToken a_Token, CMdb a_mdb, int X, int Y)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(X, Y);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            calDate.Name = "calDate";
            calDate.MaxSelectionCount = 1;
            calDate.DateSelected += delegate(object sender, DateRangeEventArgs e)
            {
                dt = e.Start.Date;
                DialogResult = DialogResult.OK;
            };
            Controls.Add(calDate);
            ClientSize = calDate.Size;
        }

        protected override void OnLoad(EventArgs e)
        {
            // MinDt is applied only when it lies strictly inside the control's own range, so the
            // default DateTime.MinValue leaves the lower bound as it is.
            if (MinDt > calDate.MinDate && MinDt < calDate.MaxDate)
                calDate.MinDate = MinDt;
            // A preset dt outside the allowed range is not passed to SetDate, and the calendar
            // keeps its own selection.
            if (dt >= calDate.MinDate && dt <= calDate.MaxDate)
                calDate.SetDate(dt);
            base.OnLoad(e);
        }
    }
}
