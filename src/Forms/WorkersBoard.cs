using System;
using System.Runtime.InteropServices;
using EZCommon;
using EZdb;

namespace MidaLia.Forms
{
    /// <summary>
    /// The workers board's screen: a day's activities by worker, within their shifts (CWorkersBoard), as XmlXsl\WorkersBoard.xsl shows
    /// them (BCBoardForm); the day is the one the main window asks for.
    /// </summary>
    [ComVisible(true)]
    public class WorkersBoard : BCBoardForm
    {
        private CWorkersBoard _Board;
        private DateTime _dtDate;
        public short iDeptId = -1;

        public WorkersBoard(CSettings a_Settings, CMdb a_mdb, bool a_bDialog)
            : base(a_Settings.Token, a_mdb, "WorkersBoard", false)
        {
            _Board = new CWorkersBoard(_Token, _mdb);
            Text = _mdb.Translate("WorkersBoard", _Token.eLang);
            dtDate = dt.Now();
        }

        public override DateTime dtDate
        {
            get { return _dtDate; }
            set
            {
                _dtDate = value.Date;
                _Board.dtDate = _dtDate;
            }
        }

        protected override string sXml(bool bForce)
        {
            return _Board.sXml(iDeptId, false, 27, true);
        }

        protected override string sXslName { get { return "WorkersBoard.xsl"; } }

        protected override string sActivityTimingEvent { get { return "btActivityTiming_ByAttendant"; } }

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
