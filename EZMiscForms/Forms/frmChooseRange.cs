using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using EZdb;
using EZMisc;

namespace EZMiscForms.Forms
{
    /// <summary>
    /// Picks a period: OK gives dtStart and dtEnd, and the start's iYear, iMonth and sMonth (the month's name).
    /// bOneDateOnly takes one day; bEveryTwoMonth makes the period two months long.
    /// </summary>
    public class frmChooseRange : Form
    {
        public DateTime dtStart = DateTime.Today;
        public DateTime dtEnd = DateTime.Today;
        public bool bOneDateOnly = false;
        public bool bEveryTwoMonth = false;
        public int iYear;
        public int iMonth;
        public string sMonth = "";

        private CInfoToken _Token;
        private CMdb _mdb;
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private Button btOK = new Button();

        public frmChooseRange(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            ClientSize = new Size(220, 100);
            dtpStart.Name = "dtpStart";
            dtpStart.Format = DateTimePickerFormat.Short;
            dtpStart.SetBounds(5, 5, 210, 24);
            dtpEnd.Name = "dtpEnd";
            dtpEnd.Format = DateTimePickerFormat.Short;
            dtpEnd.SetBounds(5, 35, 210, 24);
            btOK.Name = "btOK";
            btOK.Text = _Token.Dictionary.Translate("OK");
            btOK.SetBounds(5, 65, 100, 28);
            btOK.Click += delegate
            {
                dtStart = dtpStart.Value.Date;
                if (bOneDateOnly)
                    dtEnd = dtStart;
                else if (bEveryTwoMonth)
                    dtEnd = new DateTime(dtStart.Year, dtStart.Month, 1).AddMonths(2).AddDays(-1);
                else
                    dtEnd = dtpEnd.Value.Date < dtStart ? dtStart : dtpEnd.Value.Date;
                iYear = dtStart.Year;
                iMonth = dtStart.Month;
                sMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth);
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { dtpStart, dtpEnd, btOK });
        }

        protected override void OnLoad(EventArgs e)
        {
            dtpStart.Value = dtStart;
            dtpEnd.Value = dtEnd < dtStart ? dtStart : dtEnd;
            dtpEnd.Visible = !bOneDateOnly && !bEveryTwoMonth;
            base.OnLoad(e);
        }
    }
}
