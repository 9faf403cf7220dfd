/*
 * Static helpers that move an order between the station's database, in-memory objects and the
 * online service's form. AddExtrasToReservation writes cash register items as rows of Adds, and
 * FillClientDetails loads a client. FillReservation reads one order's Orders row, its active
 * Reservations lines and its active Adds, hanging each extra on its line where one matches. Copy
 * flattens a COnLineEditReservation, with the extras nested under its lines and the ids it marks
 * for deletion, into one wsZimClientReservation. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr.Forms;

namespace EZResMgr
{
    public static class CMakeRes
    {
        /// <summary>Adds the cash register's lines to the order (to line iReservationsLineId where it is one) as extras (Adds), valued today.</summary>
        public static bool AddExtrasToReservation(eCallerOrigion_t eCaller, CInfoToken _Token, CWebService WS, CMdb _mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType,
            int iReservationsLineId, ref List<CCashRegItem> lstItems)
        {
            // Starts true, so an empty list writes nothing and answers true.
            bool bRetVal = true;
            try
            {
                foreach (CCashRegItem oItem in lstItems)
                {
                    // A zero or negative line id is stored as 0. FillReservation later files an
                    // extra whose line id matches none of the lines it reads under the order
                    // itself. dtValue is today's date with the time cut off.
                    EzSqlParam[] aParams = new EzSqlParam[] {
                        new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                        new EzSqlParam(SqlDbType.Int, iOrderId, "@iOrderId"),
                        new EzSqlParam(SqlDbType.SmallInt, (short)eLineType, "@iLineType"),
                        new EzSqlParam(SqlDbType.Int, Math.Max(0, iReservationsLineId), "@iReservationLineId"),
                        new EzSqlParam(SqlDbType.SmallInt, oItem.iExtraId, "@iExtraId"),
                        new EzSqlParam(SqlDbType.SmallInt, oItem.iQty, "@iQty"),
                        new EzSqlParam(SqlDbType.Money, oItem.cPrice, "@cPrice"),
                        new EzSqlParam(SqlDbType.DateTime, EZCommon.dt.Now().Date, "@dtValue") };
                    // The && short-circuits, so after the first insert that fails the later items
                    // are not written, while rows already inserted stay. iLineStatus is written as
                    // 1, the value FillReservation reads as active.
                    bRetVal = bRetVal && _mdb.ExecuteNonQuery("INSERT INTO Adds (iItemId, iOrderId, iLineType, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus, dtValue) " +
                        "VALUES (@iItemId, @iOrderId, @iLineType, @iReservationLineId, @iExtraId, @iQty, @cPrice, 1, @dtValue)", aParams);
                }
            }
            catch (Exception ex)
            {
                // An exception also answers false; the rows inserted before it remain.
                CLogger.LogErr("CMakeRes.AddExtrasToReservation", ex);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>The details of client iClientId of iItemId into Client; false where there is no such client.</summary>
        public static bool FillClientDetails(BCDBInterface DBInterface, short iItemId, int iClientId, ref CClient Client)
        {
            // A null Client is replaced, through ref, by one built on the mdb of DBInterface.
            // DBInterface must therefore be a CDBInterface, or the cast throws. The caller keeps
            // the new object even when Fill answers false.
            if (Client == null)
                Client = new CClient(((CDBInterface)DBInterface).mdb);
            return Client.Fill(DBInterface, iItemId, iClientId);
        }

        /// <summary>
        /// The order iOrderId of iItemId as it stands in the station's database into Res: its header (for an online one),
        /// its active lines (lstSubItems, each with its extras) and the extras of the whole order (lstAdds); iClientId
        /// gets its client. False where there is no such order.
        /// </summary>
        public static bool FillReservation(CInfoToken _Token, CMdb _mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType, ref CReservation Res, ref int iClientId)
        {
            try
            {
                // One key text serves all three queries. For item 3, order 1205 and line type 0 it
                // reads " WHERE iItemId = 3 AND iOrderId = 1205 AND iLineType = 0".
                string sOrder = " WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((short)eLineType).ToString();
                DataSet ds = _mdb.ds("SELECT * FROM Orders" + sOrder);
                // A missing header answers false before Res or its lists are touched.
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    return false;
                DataRow dr = ds.Tables[0].Rows[0];
                // A null client becomes 0. It is set for every kind of Res, not only online ones.
                iClientId = Convert.ToInt32(dr["iClientId"] is DBNull ? 0 : dr["iClientId"]);
                Res.iOrderId = iOrderId;
                Res.sRemark = dr["sRemark"].ToString();
                // Only a COnLineReservation gets the header's date, counts, money and remarks. A
                // null night count, room count or currency falls back to 1.
                COnLineReservation OnLine = Res as COnLineReservation;
                if (OnLine != null)
                {
                    OnLine.iItemId = iItemId;
                    OnLine.eLineType = eLineType;
                    OnLine.iClientId = iClientId;
                    OnLine.sDate = dr["dtStart"] is DBNull ? "" : Convert.ToDateTime(dr["dtStart"]).ToString("yyyy-MM-dd");
                    OnLine.iNights = Convert.ToInt16(dr["iNights"] is DBNull ? 1 : dr["iNights"]);
                    OnLine.iRooms = Convert.ToInt16(dr["iRooms"] is DBNull ? 1 : dr["iRooms"]);
                    OnLine.iCurrency = Convert.ToInt16(dr["iCurrency"] is DBNull ? 1 : dr["iCurrency"]);
                    OnLine.cPrice = Convert.ToDecimal(dr["cPrice"] is DBNull ? 0 : dr["cPrice"]);
                    OnLine.cVat = Convert.ToDecimal(dr["cVat"] is DBNull ? 0 : dr["cVat"]);
                    OnLine.bPriceWithNoVat = Convert.ToBoolean(dr["bPriceWithNoVat"] is DBNull ? false : dr["bPriceWithNoVat"]);
                    OnLine.iBoardBase = Convert.ToInt16(dr["iBoardBase"] is DBNull ? 0 : dr["iBoardBase"]);
                    OnLine.sAgentOrderId = dr["sAgentOrderId"].ToString();
                    OnLine.sPrivateRemark = dr["sPrivateRemark"].ToString();
                }
                // The lists are cleared first, so filling the same Res twice does not double its
                // lines.
                Res.lstSubItems.Clear();
                Res.lstAdds.Clear();
                // Only lines with iStatus not 0 and iLineStatus 1 are taken, ordered by
                // iResLineId, then iLineId.
                foreach (DataRow drLine in _mdb.ds("SELECT * FROM Reservations" + sOrder + " AND iStatus <> 0 AND iLineStatus = 1 ORDER BY iResLineId, iLineId").Tables[0].Rows)
                {
                    CSubItem oLine = new CSubItem();
                    oLine.iItemId = iItemId;
                    oLine.iOrderId = iOrderId;
                    oLine.iLineId = Convert.ToInt32(drLine["iLineId"]);
                    oLine.iResLineId = Convert.ToInt16(drLine["iResLineId"] is DBNull ? 0 : drLine["iResLineId"]);
                    oLine.iSubItemId = Convert.ToInt32(drLine["iSubItemId"] is DBNull ? 0 : drLine["iSubItemId"]);
                    oLine.iRoomId = Convert.ToInt16(drLine["iRoomId"] is DBNull ? 0 : drLine["iRoomId"]);
                    // The dates have no DBNull fallback. A null date throws, and the catch answers
                    // false with Res already partly filled.
                    oLine.dtStart = Convert.ToDateTime(drLine["dtStart"]);
                    oLine.dtEnd = Convert.ToDateTime(drLine["dtEnd"]);
                    oLine.iAdults = Convert.ToInt16(drLine["iAdults"] is DBNull ? 0 : drLine["iAdults"]);
                    oLine.iChilds = Convert.ToInt16(drLine["iChilds"] is DBNull ? 0 : drLine["iChilds"]);
                    oLine.iInfants = Convert.ToInt16(drLine["iInfants"] is DBNull ? 0 : drLine["iInfants"]);
                    oLine.cPrice = Convert.ToDecimal(drLine["cPrice"] is DBNull ? 0 : drLine["cPrice"]);
                    oLine.sRemark = drLine["sRemark"].ToString();
                    Res.lstSubItems.Add(oLine);
                }
                foreach (DataRow drAdd in _mdb.ds("SELECT * FROM Adds" + sOrder + " AND iLineStatus = 1 ORDER BY iLineId").Tables[0].Rows)
                {
                    CAdd oAdd = new CAdd();
                    oAdd.iItemId = iItemId;
                    oAdd.iLineId = Convert.ToInt32(drAdd["iLineId"]);
                    oAdd.iReservationLineId = Convert.ToInt32(drAdd["iReservationLineId"] is DBNull ? 0 : drAdd["iReservationLineId"]);
                    oAdd.iExtraId = Convert.ToInt16(drAdd["iExtraId"] is DBNull ? 0 : drAdd["iExtraId"]);
                    // A null quantity counts as 1 here.
                    oAdd.iQty = Convert.ToInt16(drAdd["iQty"] is DBNull ? 1 : drAdd["iQty"]);
                    oAdd.cPrice = Convert.ToDecimal(drAdd["cPrice"] is DBNull ? 0 : drAdd["cPrice"]);
                    oAdd.sRemark = drAdd["sRemark"].ToString();
                    // Extras are matched against the lines just read. An extra whose
                    // iReservationLineId is 0, or points to a line left out above (for example one
                    // with iStatus 0), goes to the order's own Res.lstAdds.
                    CSubItem oLine = Res.lstSubItems.Find(x => x.iLineId == oAdd.iReservationLineId);
                    if (oLine != null)
                        oLine.lstAdds.Add(oAdd);
                    else
                        Res.lstAdds.Add(oAdd);
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMakeRes.FillReservation " + iOrderId.ToString(), ex);
                return false;
            }
        }

        /// <summary>The order as the online service takes it: its header, its lines and extras, and what is to be cancelled.</summary>
        public static wsZimClientReservation Copy(COnLineEditReservation Res, bool bQuotation, FormMode_t eFormMode, bool bFillActivities, bool bMonthlyPayments)
        {
            wsZimClientReservation wsRes = new wsZimClientReservation();
            wsRes.Header.iItemId = Res.iItemId;
            wsRes.Header.iOrderId = Res.iOrderId;
            wsRes.Header.iLineType = (short)Res.eLineType;
            wsRes.Header.iClientId = Res.iClientId;
            wsRes.Header.iPriceLevel = Res.iPriceLevel;
            wsRes.Header.dtStart = Res.dtStart;
            wsRes.Header.cPrice = Res.cPrice;
            // Lines go over as they are, and the order-level extras come first in lstAdds.
            wsRes.lstLines.AddRange(Res.lstSubItems);
            wsRes.lstAdds.AddRange(Res.lstAdds);
            // The extras nested under each line are then appended. Two order extras and lines
            // carrying 1 and 3 give 6 extras in all.
            foreach (CSubItem sub in Res.lstSubItems)
                wsRes.lstAdds.AddRange(sub.lstAdds);
            // Null delete lists are skipped. Only each item's iLineId is sent, and every element
            // must be a CSubItem (or a CAdd below), or the foreach cast throws.
            if (Res.lstLinesToDelete != null)
                foreach (CSubItem sub in Res.lstLinesToDelete)
                    wsRes.lstLinesToDelete.Add(sub.iLineId);
            if (Res.lstExtrasToDelete != null)
                foreach (CAdd add in Res.lstExtrasToDelete)
                    wsRes.lstExtrasToDelete.Add(add.iLineId);
            return wsRes;
        }
    }
}
