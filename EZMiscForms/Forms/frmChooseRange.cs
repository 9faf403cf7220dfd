/*
 * Picks the period of a report from one picker. The caller sets bEveryTwoMonth or bOneDateOnly and
 * may preset dtStart before showing the form. The Load handler then chooses the format: month and
 * year, or a short date. When the form closes with OK, SetRange works out iYear, iMonth, sMonth
 * and dtEnd from the chosen date. It also moves the picker to the first day of the period, so
 * dtStart then reads that day.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>
    /// Picks a period of reports: a month of a year (two months, from an odd one, with bEveryTwoMonth; a single day with
    /// bOneDateOnly). OK gives the year, the month, its name and the period's first and last days (dtStart, dtEnd).
    /// </summary>
    public class frmChooseRange : Form
    {
        public bool bEveryTwoMonth;
        public bool bOneDateOnly;
        public int iYear;
        public int iMonth;
        public string sMonth = "";
        public DateTime dtEnd;

        private DateTimePicker dtpDate = new DateTimePicker();
        private Button btOK = new Button();
        private Button btCancel = new Button();

        public frmChooseRange(CInfoToken a_Token, CMdb a_mdb)
        {
            ClientSize = new Size(260, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            dtpDate.Name = "dtpDate";
            dtpDate.SetBounds(10, 10, 240, 24);
            btOK.Text = a_mdb != null && a_Token != null ? a_mdb.Translate("OK", a_Token.eLang) : "OK";
            btOK.SetBounds(10, 50, 100, 28);
            btOK.DialogResult = DialogResult.OK;
            btCancel.Text = a_mdb != null && a_Token != null ? a_mdb.Translate("Cancel", a_Token.eLang) : "Cancel";
            btCancel.SetBounds(150, 50, 100, 28);
            btCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btOK;
            CancelButton = btCancel;
            Controls.AddRange(new Control[] { dtpDate, btOK, btCancel });
            Load += delegate
            {
                dtpDate.Format = bOneDateOnly ? DateTimePickerFormat.Short : DateTimePickerFormat.Custom;
                // CustomFormat is always set, but the picker uses it only when Format is Custom.
                dtpDate.CustomFormat = "MM/yyyy";
            };
            FormClosing += delegate
            {
                if (DialogResult == DialogResult.OK)
                    SetRange(dtpDate.Value);
            };
        }

        public DateTime dtStart
        {
            get { return dtpDate.Value.Date; }
            set { dtpDate.Value = value; }
        }

        private void SetRange(DateTime dtDate)
        {
            iYear = dtDate.Year;
            iMonth = dtDate.Month;
            // The month name comes from the current culture of the thread, not from the token's
            // language.
            sMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth);
            if (bOneDateOnly)
            {
                // A single day is both the start and the end, with the time of day dropped.
                dtpDate.Value = dtDate.Date;
                dtEnd = dtDate.Date;
                return;
            }
            // An odd month stays and an even month steps back by one. For month 4, (4+1)%2 = 1
            // gives 3; for month 3, (3+1)%2 = 0 gives 3; month 12 gives 11.
            int iFirstMonth = bEveryTwoMonth ? iMonth - (iMonth + 1) % 2 : iMonth;
            DateTime dtFirst = new DateTime(iYear, iFirstMonth, 1);
            dtpDate.Value = dtFirst;
            // The end is the last day of the period. Day 1 of month 3 plus two months minus one
            // day is the last day of month 4, day 30; a single month adds one month instead.
            dtEnd = dtFirst.AddMonths(bEveryTwoMonth ? 2 : 1).AddDays(-1);
        }
    }
}
