/*
 * Turns a day's orders and their extras into one XML document, with root element root and one
 * Order or Extra element per row, and lets XmlXsl\AttractionsBoard.xsl draw it. Blank client and
 * extra names are filled in on the way from the client records and the price list. The day is read
 * from the date picker each time sXml runs, so a date change needs no board-side update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using EZBrain;
using EZCommon;
using EZdb;
using EZMisc;
using MidaLia.MyClasses;

namespace MidaLia
{
    /// <summary>
    /// The attractions board's screen: a day's orders with their persons and their tickets and sessions (CAttravtionsBoard_InMemoryList),
    /// as XmlXsl\AttractionsBoard.xsl shows them (BCBoardForm).
    /// </summary>
    [ComVisible(true)]
    public class AttractionsBoard : BCBoardForm
    {
        private CAttravtionsBoard_InMemoryList _Board;
        public short iDeptId = -1;
        public eAttrBoard_CalcPersonsToOrderBy_t eCalcPersons = eAttrBoard_CalcPersonsToOrderBy_t.Count;

        public AttractionsBoard(CSettings a_Settings, CInfoToken a_Token, CMdb a_mdb)
            : base(a_Token, a_mdb, "AttractionsBoard", true)
        {
            _Board = new CAttravtionsBoard_InMemoryList(_Token, _mdb, dtDate);
            RefreshWhenActivated(_Token.MyPages.AttractionsBoard);
        }

        /// <summary>The day's orders (Order) and their tickets and sessions (Extra), as XML.</summary>
        protected override string sXml(bool bForce)
        {
            // ToTable("Order") names the table, and with it the XML element of each order row.
            DataTable dtOrders = _Board.dvOneDay(_Token.bHeadOffice, _Token.iItemId, dtDate, iDeptId, "", "", eCalcPersons).ToTable("Order");
            foreach (DataRow dr in dtOrders.Rows)
            {
                // Only rows with no name but a client id are looked up, with one client read per
                // such row.
                if (dr["sFullName"].ToString() == "" && dr["iClientId"] != DBNull.Value)
                {
                    CClientLight Client = new CClientLight(_Token.iParentItemId, new CDBInterface(_mdb));
                    Client.iClientId = Convert.ToInt32(dr["iClientId"]);
                    dr["sFullName"] = Client.sFullName;
                }
            }
            DataSet ds = new DataSet("root");
            ds.Tables.Add(dtOrders);
            DataTable dtExtras = _Board.dvOneDay_ExtrasView(_Token.bHeadOffice, _Token.iItemId, dtDate, iDeptId, new Dictionary<short, short>()).ToTable("Extra");
            foreach (DataRow dr in dtExtras.Rows)
            {
                EZCommon.Cash_Interface.bxItemExtrasPriceList Extra = _Token.Cash.ItemExtrasPriceList.Get(Convert.ToInt16(dr["iItemId"]), Convert.ToInt32(dr["iExtraId"]));
                // A name already present is kept; an extra missing from the price list keeps its
                // blank name.
                if (dr["sExtraName"].ToString() == "" && Extra != null)
                    dr["sExtraName"] = Extra.sDesc;
            }
            ds.Tables.Add(dtExtras);
            return ds.GetXml();
        }

        protected override string sXslName { get { return "AttractionsBoard.xsl"; } }

        #region window.external: the page's clicks
        /// <summary>An order's line: its reservation form (Form1's general event).</summary>
        public void ShowOrder(int iItemId, int iOrderId, int iLineType)
        {
            _Token.GeneralEvent.RaiseEvent("btShowReservationForm", iItemId.ToString() + ";" + iOrderId.ToString() + ";" + iLineType.ToString());
        }

        public void ChangeDate(int iDays)
        {
            // Setting dtDate moves the date picker, whose ValueChanged handler redraws the board;
            // an iDays of 0 leaves the value unchanged, so nothing is redrawn.
            dtDate = dtDate.AddDays(iDays);
        }
        #endregion
    }
}
