using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EZCommon;
using EZdb;
using EZResMgr;
using EZMisc;
using EZMiscForms;

namespace MidaLia
{
    /// <summary>
    /// What the board screens share: the board's XML (sXml) shown through its XSL sheet (sXslName) in a WebBrowser whose page calls back
    /// through window.external (ObjectForScripting); the day shown (dtDate), on a date picker at the top where the screen has one;
    /// sHtml keeps the page last made.
    /// </summary>
    [ComVisible(true)]
    public abstract class BCBoardForm : Form
    {
        protected CInfoToken _Token;
        protected CMdb _mdb;
        protected DateTimePicker dtpDate;
        protected WebBrowser webBrowser1;
        public string sHtml = "";

        protected BCBoardForm(CInfoToken a_Token, CMdb a_mdb, string sName, bool bDatePicker)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            Name = sName;
            webBrowser1 = new WebBrowser();
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.ObjectForScripting = this;
            Controls.Add(webBrowser1);
            if (bDatePicker)
            {
                dtpDate = new DateTimePicker();
                dtpDate.Dock = DockStyle.Top;
                dtpDate.Format = DateTimePickerFormat.Short;
                dtpDate.Value = dt.Now().Date;
                Controls.Add(dtpDate);
                dtpDate.ValueChanged += delegate { OnDateChanged(); RefreshDisplay(); };
            }
            Load += delegate { RefreshDisplay(); };
        }

        /// <summary>The board is shown anew when its window comes back after the main window marked its page (a timing, a replication).</summary>
        protected void RefreshWhenActivated(CMyPage oPage)
        {
            Activated += delegate
            {
                if (oPage.bNeedRefreshDisply)
                {
                    oPage.bNeedRefreshDisply = false;
                    RefreshDisplay(true);
                }
            };
        }

        public virtual DateTime dtDate
        {
            get { return dtpDate.Value.Date; }
            set { dtpDate.Value = value.Date; }
        }

        /// <summary>The board takes the day of the date picker.</summary>
        protected virtual void OnDateChanged()
        {
        }

        /// <summary>The board's data as XML (bForce: read anew where the board keeps it).</summary>
        protected abstract string sXml(bool bForce);

        protected abstract string sXslName { get; }

        /// <summary>What a booked cell's double click raises: its timings (the workers board: by attendant).</summary>
        protected virtual string sActivityTimingEvent { get { return "btActivityTiming"; } }

        public void RefreshDisplay()
        {
            RefreshDisplay(false);
        }

        /// <summary>Asks the board for its data again and shows it.</summary>
        public void RefreshDisplay(bool bForce)
        {
            try
            {
                sHtml = XslFactory.Transform(sXml(bForce), XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sXslName));
                webBrowser1.DocumentText = sHtml;
            }
            catch (Exception ex)
            {
                CLogger.LogErr(GetType().Name + ".RefreshDisplay", ex);
            }
        }

        /// <summary>A link of the board (window.external): its name and the row's keys (sParam) on the program's bus, for the main window to open.</summary>
        public void RaiseEvent(string sDesc, string sParam)
        {
            _Token.GeneralEvent.RaiseEvent(sDesc, sParam);
        }

        #region window.external: a booked activity's cell (the activities and workers boards)
        /// <summary>Its timings' dialog, by attendant on the workers board (btActivityTiming: the timings, the attendant, the order's days, the order).</summary>
        public void ActivityTiming(int iItemId, int iAddsLineId, int iOrderId)
        {
            ClstActivities lstActivities = Timings(iItemId, iAddsLineId);
            System.Data.DataRow drOrder = _mdb.ds("SELECT dtStart, iNights FROM Orders WHERE iItemId = " + iItemId + " AND iOrderId = " + iOrderId).Tables[0].Rows[0];
            DateTime dtOrderStart = Convert.ToDateTime(drOrder["dtStart"]);
            _Token.GeneralEvent.RaiseEvent(sActivityTimingEvent, lstActivities.ToString() + ";" + lstActivities.lst[0].iWorkerId + ";" +
                dtOrderStart.ToString("yyyy-MM-dd") + ";" + dtOrderStart.AddDays(Convert.ToInt32(drOrder["iNights"])).ToString("yyyy-MM-dd") + ";" + iOrderId);
        }

        /// <summary>Takes its timing off (btDeleteActivityTiming: its group's others too where the user agrees; bThisOneOnly: it alone).</summary>
        public void DeleteActivityTiming(int iItemId, int iAddsLineId, int iIndex, bool bThisOneOnly)
        {
            _Token.GeneralEvent.RaiseEvent(bThisOneOnly ? "btDeleteActivityTiming_ThisOneOnly" : "btDeleteActivityTiming", Timings(iItemId, iAddsLineId).lst.Find(x => x.iIndex == iIndex).ToString());
        }

        /// <summary>Its room to the next status (btActivityLine_ChangeRoomStatus).</summary>
        public void ChangeRoomStatus(int iItemId, int iAddsLineId, int iIndex)
        {
            _Token.GeneralEvent.RaiseEvent("btActivityLine_ChangeRoomStatus", Timings(iItemId, iAddsLineId).lst.Find(x => x.iIndex == iIndex).ToString());
        }

        private ClstActivities Timings(int iItemId, int iAddsLineId)
        {
            ClstActivities lstActivities = new ClstActivities(new CDBInterface(_mdb));
            lstActivities.LoadFromDB((short)iItemId, iAddsLineId);
            return lstActivities;
        }
        #endregion
    }
}
