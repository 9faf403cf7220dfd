using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZMisc;

namespace MidaLia
{
    /// <summary>
    /// The workers scheduler's screen: a worker's shifts over a week by day and hour (CWorkersSchedulerBoard), as
    /// XmlXsl\WorkersSchedulerBoard.xsl shows them (BCBoardForm); dtDate is the first day shown. A click on an hour adds a shift of that
    /// hour, on a shift cancels it.
    /// </summary>
    [ComVisible(true)]
    public class WorkersSchedulerBoard : BCBoardForm
    {
        private CWorkersSchedulerBoard _Board;
        private ComboBox cmbWorkers;
        private DataTable _dtWorkers;
        public int iDays = 7;
        public int iActvInterval = 60;

        public WorkersSchedulerBoard(CSettings a_Settings, CMdb a_mdb)
            : base(a_Settings.Token, a_mdb, "WorkersSchedulerBoard", true)
        {
            _Board = new CWorkersSchedulerBoard(_Token, _mdb);
            Text = _mdb.Translate("WorkersScheduler", _Token.eLang);
            cmbWorkers = new ComboBox();
            cmbWorkers.Dock = DockStyle.Top;
            cmbWorkers.DropDownStyle = ComboBoxStyle.DropDownList;
            DataSet ds = _mdb.ds("SELECT iItemId, iWorkerId, sName FROM ServiceWorkers WHERE iItemId = " + _Token.iItemId.ToString() + " ORDER BY sName");
            _dtWorkers = ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            foreach (DataRow dr in _dtWorkers.Rows)
                cmbWorkers.Items.Add(dr["sName"].ToString());
            Controls.Add(cmbWorkers);
            cmbWorkers.SelectedIndexChanged += delegate { RefreshDisplay(); };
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

        /// <summary>The worker's shifts over iDays days from dtDate.</summary>
        protected override string sXml(bool bForce)
        {
            _Board.dtStart = dtDate;
            _Board.dtEnd = dtDate.AddDays(iDays - 1);
            _Board.iActvInterval = iActvInterval;
            _Board.iWorkerItemId = _Token.iItemId;
            _Board.iWorkerId = iWorkerId;
            return _Board.sXml();
        }

        protected override string sXslName { get { return "WorkersSchedulerBoard.xsl"; } }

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
