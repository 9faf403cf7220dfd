/*
 * Shows the pool activities' board, filled anew from the present time and iActvInterval at each
 * refresh, so it has no date picker and follows the clock rather than a chosen day. The page's
 * clicks change the pool through the board object and then redraw it through
 * BCBoardForm.RefreshDisplay, which calls sXml again.
 */
using System;
using System.Runtime.InteropServices;
using EZCommon;
using EZdb;
using EZMisc;

namespace MidaLia.Forms
{
    /// <summary>
    /// The airport board's screen: the pool activities (CActvAirPortBoard) as XmlXsl\ActvAirPortBoard.xsl shows them (BCBoardForm).
    /// </summary>
    [ComVisible(true)]
    public class ActvAirPortBoard : BCBoardForm
    {
        private CActvAirPortBoard _Board = new CActvAirPortBoard();
        public int iWalkInCustomer;
        public int iActvInterval = 15;

        public ActvAirPortBoard(CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, "ActvAirPortBoard", false)
        {
            Text = _mdb.Translate("ActvAirPortBoard", _Token.eLang);
            _Board.Init(_Token, _mdb, 0);
        }

        /// <summary>The board now.</summary>
        protected override string sXml(bool bForce)
        {
            // Fill runs again with DateTime.Now on every call, so each redraw, forced or not,
            // shows the pool at that moment.
            _Board.Fill(iWalkInCustomer, DateTime.Now, iActvInterval, true);
            return _Board.GetXml(eDisplayMode_t.Normal, eActvBoard_List_Mode_t.BOTH);
        }

        protected override string sXslName { get { return "ActvAirPortBoard.xsl"; } }

        #region window.external: the page's clicks
        /// <summary>A resource is back: it leaves the in-use list and the late ones.</summary>
        public void ReturnResource(int iActivityId, int iResourceId)
        {
            CAP_Activity Activity = _Board.GetActivity(Convert.ToInt16(iActivityId));
            CAP_Resource Resource = Activity == null ? null : Activity.GetResource(iResourceId);
            // An unknown activity, or a resource the activity does not hold, leaves the pool
            // untouched and skips the redraw.
            if (Resource == null)
                return;
            Resource.eManualStatus = EZResMgr.MyClasses.ePoolResourceStatus_t.NOT_ASSIGNED;
            Resource.iAddsLineId = 0;
            Resource.iAddsLineIdIndex = 0;
            // A failed save is only logged; the page is still redrawn from the board.
            if (!_Board.SavePoolStatus())
                CLogger.LogErr("ActvAirPortBoard.ReturnResource " + iActivityId.ToString() + " " + iResourceId.ToString());
            RefreshDisplay();
        }

        public void ClearAll()
        {
            _Board.ClearAll(DateTime.Now, iActvInterval);
            RefreshDisplay();
        }
        #endregion
    }
}
