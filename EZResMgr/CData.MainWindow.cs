/*
 * Builds the XML and the data behind the slips and forms printed from the main window: an extra's
 * slip, an extra's tickets, a reservation's change history and the guest registration card. Most
 * methods run one joined query and turn its DataSet into XML through sXmlOf. The registration card
 * is built in two steps: GetGuestRegCardData reads the order, line and client rows, and
 * xmlGuestRegCard copies them through AddRow into one DataSet named Order, Line and Client. The
 * ticket list returns objects instead of XML, one object for each ticket.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static partial class CData
    {
        /// <summary>
        /// Runs the query and returns its rows as XML under a root named NewDataSet, so the XSL
        /// sheets always find the same root element.
        /// </summary>
        private static string sXmlOf(CMdb _mdb, string sSQL)
        {
            DataSet ds = _mdb.ds(sSQL);
            ds.DataSetName = "NewDataSet";
            string sXml = ds.GetXml();
            // When the query returns no rows, GetXml gives the self-closing "<NewDataSet />". It
            // is replaced by an open and close pair, so callers that splice text after
            // "<NewDataSet>" still find that tag.
            return sXml == "<NewDataSet />" ? "<NewDataSet></NewDataSet>" : sXml;
        }

        /// <summary>The slip of an extra (Adds line iLineId of the property): the extra, its quantities, date and remark, its order's client and room.</summary>
        public static string xmlBon(CInfoToken _Token, CMdb _mdb, CItem Item, int iLineId, eLang_t eLang)
        {
            // All joins are LEFT joins, so the extra's own Adds row is returned even without a
            // price-list entry, order, client or reservation; isnull then fills in '' or 0. With
            // no Item, the token's property is used and the item name is empty. Quotes in the name
            // are doubled to keep the SQL literal valid.
            return sXmlOf(_mdb, "SELECT A.iItemId, A.iOrderId, A.iLineId, A.iExtraId, isnull(X.sDesc, '') AS sDesc, A.iQty, A.iQty_Adult, A.iQty_Child, A.dtValue, A.sTiming," +
                " isnull(A.sRemark, '') AS sRemark, isnull(C.sFullName, '') AS sClientName, isnull(R.iRoomId, 0) AS iRoomId, '" + (Item == null ? "" : Item.sName.Replace("'", "''")) + "' AS sItemName" +
                " FROM Adds A LEFT JOIN ItemExtrasPriceList X ON X.iItemId = A.iItemId AND X.iExtraId = A.iExtraId" +
                " LEFT JOIN Orders O ON O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId AND O.iLineType = A.iLineType LEFT JOIN Clients C ON C.iClientId = O.iClientId" +
                " LEFT JOIN Reservations R ON R.iItemId = A.iItemId AND R.iLineId = A.iReservationLineId" +
                " WHERE A.iItemId = " + (Item == null ? _Token.iItemId : Item.iItemId) + " AND A.iLineId = " + iLineId);
        }

        /// <summary>The tickets of an extra (one a person of the Adds line iLineId), as the ticket printer prints them.</summary>
        public static List<CBon_PrnFlightTicket> lstFlightTicket(CInfoToken _Token, CMdb _mdb, CItem Item, int iLineId, eLang_t eLang)
        {
            // Unlike xmlBon, Item is dereferenced directly here, so a null Item throws.
            List<CBon_PrnFlightTicket> lst = new List<CBon_PrnFlightTicket>();
            DataSet ds = _mdb.ds("SELECT A.iOrderId, isnull(X.sDesc, '') AS sDesc, isnull(A.iQty, 0) AS iQty, A.dtValue, A.sTiming, isnull(C.sFullName, '') AS sClientName" +
                " FROM Adds A LEFT JOIN ItemExtrasPriceList X ON X.iItemId = A.iItemId AND X.iExtraId = A.iExtraId" +
                " LEFT JOIN Orders O ON O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId AND O.iLineType = A.iLineType LEFT JOIN Clients C ON C.iClientId = O.iClientId" +
                " WHERE A.iItemId = " + Item.iItemId + " AND A.iLineId = " + iLineId);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // A null quantity reaches this point as 0 through isnull, so such a line gives no
                // tickets.
                int iQty = Convert.ToInt32(dr["iQty"]);
                // One ticket for each unit, numbered from 1. For example, iQty 3 gives tickets
                // 1/3, 2/3 and 3/3, and all of them share the order, description, client and
                // timing.
                for (int i = 1; i <= iQty; i++)
                    lst.Add(new CBon_PrnFlightTicket
                    {
                        iItemId = Item.iItemId, iOrderId = Convert.ToInt32(dr["iOrderId"]), iLineId = iLineId, iTicketNo = i, iTickets = iQty,
                        sDesc = dr["sDesc"].ToString(), sClientName = dr["sClientName"].ToString(), sTiming = dr["sTiming"].ToString(),
                        dtValue = dr["dtValue"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["dtValue"])
                    });
            }
            return lst;
        }

        /// <summary>The changes of a reservation (ResLinesHistory) of the order's lines (iResLineId > 0: that line), the latest first, with the lines as they are now.</summary>
        public static string xmlResHistory(CMdb _mdb, CInfoToken _Token, short iItemId, int iOrderId, short iLineType, int iResLineId)
        {
            // The INNER JOIN drops history rows whose reservation line no longer exists. Every R
            // column shows the line as it is now, not as it was at dtUpdate. Only H.dtUpdate
            // differs between the rows of one line.
            return sXmlOf(_mdb, "SELECT H.iItemId, H.iLineId, H.dtUpdate, R.iOrderId, R.iResLineId, R.iSubItemId, R.iRoomId, R.dtStart, R.dtEnd, R.iStatus, R.iAdults, R.iChilds, R.cPrice" +
                " FROM ResLinesHistory H INNER JOIN Reservations R ON R.iItemId = H.iItemId AND R.iLineId = H.iLineId" +
                " WHERE H.iItemId = " + iItemId + " AND R.iOrderId = " + iOrderId + " AND R.iLineType = " + iLineType +
                (iResLineId > 0 ? " AND R.iResLineId = " + iResLineId : "") + " ORDER BY H.dtUpdate DESC");
        }

        /// <summary>The registration card's data: the order, the reservation line (iLineId; 0: the order's first) and the client.</summary>
        public static GuestRegCardData GetGuestRegCardData(CInfoToken _Token, CMdb _mdb, CItem Item, int iOrderId, int iLineId, int iClientId, short iLang, short iCopyType)
        {
            GuestRegCardData oData = new GuestRegCardData();
            oData.iItemId = Item.iItemId;
            oData.iOrderId = iOrderId;
            oData.iLineId = iLineId;
            oData.iClientId = iClientId;
            oData.iLang = iLang;
            oData.iCopyType = iCopyType;
            oData.sItemName = Item.sName;
            // The three reads are independent of one another. A missing order, line or client just
            // leaves its DataRow field null, and the method still returns the object.
            DataSet ds = _mdb.ds("SELECT * FROM Orders WHERE iItemId = " + Item.iItemId + " AND iOrderId = " + iOrderId);
            if (ds.Tables[0].Rows.Count > 0) oData.drOrder = ds.Tables[0].Rows[0];
            // Only active lines (iStatus 1) are read. With iLineId 0, every active line of the
            // order matches, and ordering by iLineId makes the first row the lowest line.
            ds = _mdb.ds("SELECT * FROM Reservations WHERE iItemId = " + Item.iItemId + " AND iOrderId = " + iOrderId +
                (iLineId > 0 ? " AND iLineId = " + iLineId : "") + " AND iStatus = 1 ORDER BY iLineId");
            if (ds.Tables[0].Rows.Count > 0) oData.drLine = ds.Tables[0].Rows[0];
            ds = _mdb.ds("SELECT * FROM Clients WHERE iClientId = " + iClientId);
            if (ds.Tables[0].Rows.Count > 0) oData.drClient = ds.Tables[0].Rows[0];
            return oData;
        }

        /// <summary>The registration card as XML (NewDataSet: the property, the copy, then Order, Line and Client with their columns); "" where the order is not there.</summary>
        public static string xmlGuestRegCard(GuestRegCardData oData, CInfoToken _Token, CMdb _mdb, CItem Item, short iLang)
        {
            // Without an order row there is no card. A missing line or client only leaves its
            // element out, because AddRow skips null rows.
            if (oData == null || oData.drOrder == null) return "";
            DataSet ds = new DataSet("NewDataSet");
            AddRow(ds, "Order", oData.drOrder);
            AddRow(ds, "Line", oData.drLine);
            AddRow(ds, "Client", oData.drClient);
            // The property name, language and copy type are spliced in as plain elements right
            // after the root tag, and the name is XML-escaped.
            return ds.GetXml().Replace("<NewDataSet>", "<NewDataSet><sItemName>" + System.Security.SecurityElement.Escape(Item.sName) + "</sItemName><iLang>" + iLang +
                "</iLang><iCopyType>" + oData.iCopyType + "</iCopyType>");
        }

        /// <summary>The registration card of the order's line and client, read and made at once (GetGuestRegCardData, then the XML above).</summary>
        public static string xmlGuestRegCard(CInfoToken _Token, CMdb _mdb, CItem Item, int iOrderId, int iLineId, int iClientId, short iLang, short iCopyType)
        {
            return xmlGuestRegCard(GetGuestRegCardData(_Token, _mdb, Item, iOrderId, iLineId, iClientId, iLang, iCopyType), _Token, _mdb, Item, iLang);
        }

        /// <summary>
        /// Copies one row into a new table called sName, so it shows up as that element in the XML.
        /// </summary>
        private static void AddRow(DataSet ds, string sName, DataRow dr)
        {
            if (dr == null) return;
            // Clone copies only the schema, and ImportRow then copies the row's values. A DataRow
            // that already belongs to a table cannot be added to another table directly.
            DataTable tbl = dr.Table.Clone();
            tbl.TableName = sName;
            tbl.ImportRow(dr);
            ds.Tables.Add(tbl);
        }
    }
}
