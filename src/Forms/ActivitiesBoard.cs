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
    /// The activities board's screen: a day's activities (CActivitiesBoard) as XmlXsl\ActivitiesBoard.xsl shows them in a WebBrowser;
    /// the page calls back through window.external (ObjectForScripting). sHtml keeps the page last made.
    /// </summary>
    [ComVisible(true)]
    public class ActivitiesBoard : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private Form1 _Form1;
        private CActivitiesBoard _Board;
        private DateTimePicker dtpDate;
        private WebBrowser webBrowser1;
        public short iDeptId = -1;
        public string sHtml = "";

        public ActivitiesBoard(CSettings a_Settings, CMdb a_mdb, Form1 a_Form1)
        {
            _Settings = a_Settings;
            _Token = a_Settings.Token;
            _mdb = a_mdb;
            _Form1 = a_Form1;
            _Board = new CActivitiesBoard(_Token, _mdb);
            Name = "ActivitiesBoard";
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
                if (_Token.MyPages.ActivityBoard.bNeedRefreshDisply)
                {
                    _Token.MyPages.ActivityBoard.bNeedRefreshDisply = false;
                    RefreshDisplay(true);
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

        public void RefreshDisplay()
        {
            RefreshDisplay(false);
        }

        /// <summary>Asks the board for the day again (bForce: reads the activities anew) and shows it.</summary>
        public void RefreshDisplay(bool bForce)
        {
            try
            {
                sHtml = XslFactory.Transform(_Board.sXml(iDeptId, true, 27, false, 0, eActvBoardDisplay_t.Draft, bForce), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "ActivitiesBoard.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("ActivitiesBoard.RefreshDisplay", ex);
            }
        }

        #region window.external: the page's clicks
        /// <summary>A booked cell: its order's reservation form (Form1's general event).</summary>
        public void ShowOrder(int iItemId, int iOrderId)
        {
            _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((int)eOrderLineType_t.eReservation).ToString());
        }

        public void ChangeDate(int iDays)
        {
            dtDate = dtDate.AddDays(iDays);
            RefreshDisplay(true);
        }
        #endregion
    }
}
