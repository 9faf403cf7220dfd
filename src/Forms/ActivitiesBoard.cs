using System;
using System.Runtime.InteropServices;
using EZCommon;
using EZdb;

namespace MidaLia
{
    /// <summary>
    /// The activities board's screen: a day's activities (CActivitiesBoard) as XmlXsl\ActivitiesBoard.xsl shows them (BCBoardForm).
    /// </summary>
    [ComVisible(true)]
    public class ActivitiesBoard : BCBoardForm
    {
        private CActivitiesBoard _Board;
        public short iDeptId = -1;

        public ActivitiesBoard(CSettings a_Settings, CMdb a_mdb, Form1 a_Form1)
            : base(a_Settings.Token, a_mdb, "ActivitiesBoard", true)
        {
            _Board = new CActivitiesBoard(_Token, _mdb);
            _Board.dtDate = dtDate;
            RefreshWhenActivated(_Token.MyPages.ActivityBoard);
        }

        protected override void OnDateChanged()
        {
            _Board.dtDate = dtDate;
        }

        protected override string sXml(bool bForce)
        {
            return _Board.sXml(iDeptId, true, 27, false, 0, eActvBoardDisplay_t.Draft, bForce);
        }

        protected override string sXslName { get { return "ActivitiesBoard.xsl"; } }

        #region window.external: the page's clicks
        /// <summary>A booked cell: its order's reservation form (Form1's general event).</summary>
        public void ShowOrder(int iItemId, int iOrderId)
        {
            _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((int)eOrderLineType_t.eReservation).ToString());
        }

        /// <summary>A booked cell's right click: the timing of its activity line's group, printed by the main window (btPrintGroupTiming).</summary>
        public void PrintGroupTiming(int iAddsLineId)
        {
            _Token.GeneralEvent.RaiseEvent("btPrintGroupTiming", ";" + iAddsLineId.ToString());
        }

        /// <summary>The workers board of the day (btWorkersBoard).</summary>
        public void WorkersBoard()
        {
            _Token.GeneralEvent.RaiseEvent("btWorkersBoard", iDeptId.ToString() + ";" + dtDate.ToString("yyyy-MM-dd") + ";false");
        }

        public void ChangeDate(int iDays)
        {
            dtDate = dtDate.AddDays(iDays);
            RefreshDisplay(true);
        }
        #endregion
    }
}
