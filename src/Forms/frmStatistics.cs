using System;
using System.Windows.Forms;
using EZCommon;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    /// <summary>
    /// The statistics screen of the main window (an MDI child); the main window refreshes it when it comes back to it.
    /// Shows the occupancy and the income of the property month by month over its period (from dtpStart up to dtpEnd, excluded: this year),
    /// each through its sheet (Occupancy.xsl, Income.xsl); sHtml keeps the page.
    /// </summary>
    public class frmStatistics : Form
    {
        private CSettings _Settings;
        private DateTimePicker dtpStart, dtpEnd;
        private WebBrowser webBrowser1;
        public string sHtml = "";

        public frmStatistics(CSettings a_Settings)
        {
            _Settings = a_Settings;
            Name = "frmStatistics";
            Text = _Settings.mdb.Translate("Statistics", _Settings.Token.eLang);

            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            FlowLayoutPanel pnlTop = new FlowLayoutPanel();
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 30;
            dtpStart = new DateTimePicker();
            dtpStart.Name = "dtpStart";
            dtpStart.Format = DateTimePickerFormat.Short;
            dtpStart.Value = new DateTime(dt.Now().Year, 1, 1);
            dtpEnd = new DateTimePicker();
            dtpEnd.Name = "dtpEnd";
            dtpEnd.Format = DateTimePickerFormat.Short;
            dtpEnd.Value = dtpStart.Value.AddYears(1);
            pnlTop.Controls.AddRange(new Control[] { dtpStart, dtpEnd });
            dtpStart.ValueChanged += delegate { RefreshDisplay(); };
            dtpEnd.ValueChanged += delegate { RefreshDisplay(); };
            Controls.Add(webBrowser1);
            Controls.Add(pnlTop);
        }

        public bool bFalseAlarm;

        /// <summary>Computes the period's occupancy and income again and shows them.</summary>
        public void RefreshDisplay()
        {
            CInfoToken _Token = _Settings.Token;
            EZdb.CMdb _mdb = _Settings.mdb;
            try
            {
                DateTime dtStart = dtpStart.Value.Date, dtEnd = dtpEnd.Value.Date;
                string sOcc = CStatRpts.xmlOccupancyRptGroupBy(_Token.bHeadOffice, _mdb, _Token.iItemId, CStatRpts.eGroupBy_t.eBySubItemId,
                    _mdb.Translate("Occupancy", _Token.eLang), dtStart, dtEnd, _Token.eLang);
                string sIncome = CStatRpts.xmlIncomeRptGroupBy(_Token.bHeadOffice, _mdb, _Token.iItemId, CStatRpts.eGroupBy_t.SubItem,
                    _mdb.Translate("Income", _Token.eLang), dtStart, dtEnd, _Token.eLang);
                sHtml = XslFactory.Transform(sOcc, XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Occupancy.xsl")) +
                    XslFactory.Transform(sIncome, XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Income.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("frmStatistics.RefreshDisplay", ex);
            }
            Refresh();
        }
    }
}
