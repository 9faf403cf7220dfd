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

namespace MidaLia.Forms
{
    /// <summary>
    /// The workers board's screen: a day's activities by worker, within their shifts (CWorkersBoard), as XmlXsl\WorkersBoard.xsl shows
    /// them in a WebBrowser; the page calls back through window.external (ObjectForScripting). sHtml keeps the page last made.
    /// </summary>
    [ComVisible(true)]
    public class WorkersBoard : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private bool _bDialog;
        private CWorkersBoard _Board;
        private DateTime _dtDate;
        private WebBrowser webBrowser1;
        public short iDeptId = -1;
        public string sHtml = "";

        public WorkersBoard(CSettings a_Settings, CMdb a_mdb, bool a_bDialog)
        {
            _Settings = a_Settings;
            _Token = a_Settings.Token;
            _mdb = a_mdb;
            _bDialog = a_bDialog;
            _Board = new CWorkersBoard(_Token, _mdb);
            Name = "WorkersBoard";
            Text = _mdb.Translate("WorkersBoard", _Token.eLang);
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.ObjectForScripting = this;
            Controls.Add(webBrowser1);
            dtDate = dt.Now();
            Load += delegate { RefreshDisplay(); };
        }

        public DateTime dtDate
        {
            get { return _dtDate; }
            set
            {
                _dtDate = value.Date;
                _Board.dtDate = _dtDate;
            }
        }

        /// <summary>Asks the board for the day again and shows it.</summary>
        public void RefreshDisplay()
        {
            try
            {
                sHtml = XslFactory.Transform(_Board.sXml(iDeptId, false, 27, true), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "WorkersBoard.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("WorkersBoard.RefreshDisplay", ex);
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
            RefreshDisplay();
        }
        #endregion
    }
}
