using System;
using System.Data;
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
    /// The workers scheduler's screen: a worker's shifts over a week by day and hour (CWorkersSchedulerBoard), as
    /// XmlXsl\WorkersSchedulerBoard.xsl shows them in a WebBrowser. A click on an hour adds a shift of that hour, on a shift cancels it
    /// (window.external, ObjectForScripting). sHtml keeps the page last made.
    /// </summary>
    [ComVisible(true)]
    public class WorkersSchedulerBoard : Form
    {
        private CSettings _Settings;
        private CInfoToken _Token;
        private CMdb _mdb;
        private CWorkersSchedulerBoard _Board;
        private ComboBox cmbWorkers;
        private DateTimePicker dtpDate;
        private WebBrowser webBrowser1;
        private DataTable _dtWorkers;
        public int iDays = 7;
        public int iActvInterval = 60;
        public string sHtml = "";

        public WorkersSchedulerBoard(CSettings a_Settings, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _Token = a_Settings.Token;
            _mdb = a_mdb;
            _Board = new CWorkersSchedulerBoard(_Token, _mdb);
            Name = "WorkersSchedulerBoard";
            Text = _mdb.Translate("WorkersScheduler", _Token.eLang);
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.ObjectForScripting = this;
            dtpDate = new DateTimePicker();
            dtpDate.Dock = DockStyle.Top;
            dtpDate.Format = DateTimePickerFormat.Short;
            dtpDate.Value = dt.Now().Date;
            cmbWorkers = new ComboBox();
            cmbWorkers.Dock = DockStyle.Top;
            cmbWorkers.DropDownStyle = ComboBoxStyle.DropDownList;
            DataSet ds = _mdb.ds("SELECT iItemId, iWorkerId, sName FROM ServiceWorkers WHERE iItemId = " + _Token.iItemId.ToString() + " ORDER BY sName");
            _dtWorkers = ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            foreach (DataRow dr in _dtWorkers.Rows)
                cmbWorkers.Items.Add(dr["sName"].ToString());
            Controls.Add(webBrowser1);
            Controls.Add(dtpDate);
            Controls.Add(cmbWorkers);
            dtpDate.ValueChanged += delegate { RefreshDisplay(); };
            cmbWorkers.SelectedIndexChanged += delegate { RefreshDisplay(); };
            Load += delegate { RefreshDisplay(); };
        }

        /// <summary>The first day shown.</summary>
        public DateTime dtDate
        {
            get { return dtpDate.Value.Date; }
            set { dtpDate.Value = value.Date; }
        }

        /// <summary>The worker whose shifts are shown (0: none chosen).</summary>
        public int iWorkerId
        {
            get { return cmbWorkers.SelectedIndex < 0 ? 0 : Convert.ToInt32(_dtWorkers.Rows[cmbWorkers.SelectedIndex]["iWorkerId"]); }
            set
            {
                for (int i = 0; i < _dtWorkers.Rows.Count; i++)
                {
                    if (Convert.ToInt32(_dtWorkers.Rows[i]["iWorkerId"]) == value)
                        cmbWorkers.SelectedIndex = i;
                }
            }
        }

        /// <summary>Asks the board for the worker's shifts again and shows them.</summary>
        public void RefreshDisplay()
        {
            try
            {
                _Board.dtStart = dtDate;
                _Board.dtEnd = dtDate.AddDays(iDays - 1);
                _Board.iActvInterval = iActvInterval;
                _Board.iWorkerItemId = _Token.iItemId;
                _Board.iWorkerId = iWorkerId;
                sHtml = XslFactory.Transform(_Board.sXml(), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "WorkersSchedulerBoard.xsl"));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("WorkersSchedulerBoard.RefreshDisplay", ex);
            }
        }

        #region window.external: the page's clicks
        /// <summary>An hour of the iDay-th day shown: with no shift (iLineId 0) the worker gets a shift of that hour; on a shift, it is cancelled.</summary>
        public void HourClick(int iDay, int iHour, int iLineId)
        {
            CWorkerSchudelerLine Line = new CWorkerSchudelerLine { _mdb = _mdb, iItemId = _Token.iItemId, iWorkerId = iWorkerId, iLineId = iLineId };
            if (iLineId > 0)
            {
                Line.bActive = false;
            }
            else
            {
                if (Line.iWorkerId == 0)
                    return;
                Line.dtStart = dtDate.AddDays(iDay).AddHours(iHour);
                Line.dtEnd = Line.dtStart.AddMinutes(iActvInterval);
            }
            if (!Line.InsUpd())
                CLogger.LogErr("WorkersSchedulerBoard.HourClick " + iDay.ToString() + " " + iHour.ToString() + " " + iLineId.ToString());
            RefreshDisplay();
        }
        #endregion
    }
}
