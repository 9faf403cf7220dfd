using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    /// <summary>
    /// The day use board's screen: a day's guests in their rooms and hours (CDayUseBoard) as XmlXsl\DayUseBoard.xsl shows them in a
    /// WebBrowser; the page calls back through window.external (ObjectForScripting). sHtml keeps the page last made.
    /// </summary>
    [ComVisible(true)]
    public class DayUseBoard : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private CDayUseBoard _Board;
        private DateTimePicker dtpDate;
        private WebBrowser webBrowser1;
        public string sHtml = "";

        public DayUseBoard(CSettings a_Settings, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _Token = a_Settings.Token;
            _mdb = a_mdb;
            _Board = new CDayUseBoard(_Token, _mdb);
            Name = "DayUseBoard";
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.ObjectForScripting = this;
            dtpDate = new DateTimePicker();
            dtpDate.Dock = DockStyle.Top;
            dtpDate.Format = DateTimePickerFormat.Short;
            dtpDate.Value = dt.Now().Date;
            Controls.Add(webBrowser1);
            Controls.Add(dtpDate);
            _Board.dtDate = dtpDate.Value;
            dtpDate.ValueChanged += delegate { dtDate = dtpDate.Value; RefreshDisplay(); };
            Load += delegate { RefreshDisplay(); };
            Activated += delegate
            {
                // marked by the main window when the board's data changed (a timing, a replication)
                if (_Token.MyPages.DayUseBoard.bNeedRefreshDisply)
                {
                    _Token.MyPages.DayUseBoard.bNeedRefreshDisply = false;
                    RefreshDisplay();
                }
            };
        }

        public DateTime dtDate
        {
            get { return dtpDate.Value.Date; }
            set
            {
                if (dtpDate.Value.Date != value.Date)
                    dtpDate.Value = value.Date;
                _Board.dtDate = value.Date;
            }
        }

        /// <summary>Asks the board for the day again and shows it.</summary>
        public void RefreshDisplay()
        {
            try
            {
                sHtml = XslFactory.Transform(_Board.sXml(), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "DayUseBoard.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("DayUseBoard.RefreshDisplay", ex);
            }
        }

        #region window.external: the page's clicks
        /// <summary>A booked cell: its order's reservation form, at its room line (Form1's general event).</summary>
        public void ShowOrder(int iItemId, int iOrderId, int iReservationsLineId)
        {
            _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((int)eOrderLineType_t.eReservation).ToString() + ";" + iReservationsLineId.ToString());
        }

        public void ChangeDate(int iDays)
        {
            dtDate = dtDate.AddDays(iDays);
            RefreshDisplay();
        }
        #endregion
    }
}
