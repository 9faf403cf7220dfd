using System;
using System.Runtime.InteropServices;
using EZCommon;
using EZdb;

namespace MidaLia
{
    /// <summary>
    /// The day use board's screen: a day's guests in their rooms and hours (CDayUseBoard) as XmlXsl\DayUseBoard.xsl shows them (BCBoardForm).
    /// </summary>
    [ComVisible(true)]
    public class DayUseBoard : BCBoardForm
    {
        private CDayUseBoard _Board;

        public DayUseBoard(CSettings a_Settings, CMdb a_mdb)
            : base(a_Settings.Token, a_mdb, "DayUseBoard", true)
        {
            _Board = new CDayUseBoard(_Token, _mdb);
            _Board.dtDate = dtDate;
            RefreshWhenActivated(_Token.MyPages.DayUseBoard);
        }

        protected override void OnDateChanged()
        {
            _Board.dtDate = dtDate;
        }

        protected override string sXml(bool bForce)
        {
            return _Board.sXml();
        }

        protected override string sXslName { get { return "DayUseBoard.xsl"; } }

        #region window.external: the page's clicks
        /// <summary>A booked cell: its order's reservation form, at its room line (Form1's general event).</summary>
        public void ShowOrder(int iItemId, int iOrderId, int iReservationsLineId)
        {
            _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + ((int)eOrderLineType_t.eReservation).ToString() + ";" + iReservationsLineId.ToString());
        }

        public void ChangeDate(int iDays)
        {
            dtDate = dtDate.AddDays(iDays);
        }
        #endregion
    }
}
