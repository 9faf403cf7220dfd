/*
 * Collects the rooms board's filter and hands it back through public fields once OK is pressed.
 * The vacancy dates are copied only when the check box is ticked, so the caller can tell that no
 * dates were asked for when dtStart is still 2001-01-01; the categories number is copied on every
 * OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>
    /// The rooms board's filter: OK gives the vacancy dates dtStart-dtEnd (dtStart stays 2001-01-01 where the
    /// dates are not asked for) and iCategories, the rooms' categories (bits) that a room must have (0: any).
    /// </summary>
    public class DialogFilter : Form
    {
        public DateTime dtStart = new DateTime(2001, 1, 1);
        public DateTime dtEnd = new DateTime(2001, 1, 1);
        public int iCategories = 0;

        private CInfoToken _Token;
        private CMdb _mdb;
        private CheckBox chkVacancy = new CheckBox();
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private NumericUpDown numCategories = new NumericUpDown();
        private Button btOK = new Button();

        public DialogFilter(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Text = _Token.Dictionary.Translate("Filter");
            ClientSize = new Size(260, 160);
            chkVacancy.Name = "chkVacancy";
            chkVacancy.Text = _Token.Dictionary.Translate("Vacancy");
            chkVacancy.SetBounds(5, 5, 250, 20);
            dtpStart.Name = "dtpStart";
            dtpStart.Format = DateTimePickerFormat.Short;
            dtpStart.SetBounds(5, 30, 250, 24);
            dtpEnd.Name = "dtpEnd";
            dtpEnd.Format = DateTimePickerFormat.Short;
            // The end picker starts a day after today; the start picker keeps its default of the
            // current date.
            dtpEnd.Value = DateTime.Today.AddDays(1);
            dtpEnd.SetBounds(5, 60, 250, 24);
            numCategories.Name = "numCategories";
            numCategories.Maximum = int.MaxValue;
            numCategories.SetBounds(5, 90, 250, 24);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 125, 100, 28);
            btOK.Click += delegate
            {
                // When the box is unticked, the date fields keep whatever they held before, which
                // on a fresh dialog are the 2001-01-01 defaults.
                if (chkVacancy.Checked)
                {
                    dtStart = dtpStart.Value.Date;
                    dtEnd = dtpEnd.Value.Date;
                }
                // Maximum is int.MaxValue and the minimum stays at the control's default of 0, so
                // the conversion fits an int.
                iCategories = Convert.ToInt32(numCategories.Value);
                // Setting DialogResult closes a dialog shown with ShowDialog.
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { chkVacancy, dtpStart, dtpEnd, numCategories, btOK });
        }
    }
}
