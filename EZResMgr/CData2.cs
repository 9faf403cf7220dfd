/*
 * Builds the XML of the reservation confirmation form from three queries on one order. The order
 * with its client, the order's active reservation lines and the order's extras each become a table
 * named Order, Line and Adds. The property name and the bShowPaid flag are then spliced in after
 * the root tag.
 */
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    public static class CData2
    {
        /// <summary>
        /// The reservation form (confirmation) as XML for ReservationForm.xsl: the property, the order with its client (Order),
        /// its active lines (Line; iResLineId > 0: that line only), its extras (Adds), and bShowPaid where the paid amounts show.
        /// </summary>
        public static string xmlReservationForm(CInfoToken _Token, CMdb _mdb, short iItemId, int iOrderId, eOrderLineType_t eLineType, int iResLineId, bool bShowPaid = false)
        {
            // Every query joins Orders under alias O, so this one WHERE clause limits all three
            // tables to the same order and line type.
            string sKey = " WHERE O.iItemId = " + iItemId + " AND O.iOrderId = " + iOrderId + " AND O.iLineType = " + (int)eLineType;
            DataSet ds = new DataSet("NewDataSet");
            Add(ds, "Order", _mdb.ds("SELECT O.*, isnull(C.sFullName, '') AS sFullName, C.sTel1, C.sEmailAdd, C.sAddress FROM Orders O LEFT JOIN Clients C ON C.iClientId = O.iClientId" + sKey));
            Add(ds, "Line", _mdb.ds("SELECT R.* FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId AND O.iLineType = R.iLineType" + sKey +
                " AND R.iStatus = 1" + (iResLineId > 0 ? " AND R.iResLineId = " + iResLineId : "") + " ORDER BY R.iResLineId"));
            Add(ds, "Adds", _mdb.ds("SELECT A.*, X.sDesc FROM Adds A INNER JOIN Orders O ON O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId AND O.iLineType = A.iLineType" +
                " LEFT JOIN ItemExtrasPriceList X ON X.iItemId = A.iItemId AND X.iExtraId = A.iExtraId" + sKey));
            CItem Item = _Token.GetItem(iItemId);
            return ds.GetXml().Replace("<NewDataSet>", "<NewDataSet><sItemName>" + System.Security.SecurityElement.Escape(Item == null ? "" : Item.sName) +
                "</sItemName><bShowPaid>" + (bShowPaid ? 1 : 0) + "</bShowPaid>");
        }

        private static void Add(DataSet ds, string sName, DataSet dsPart)
        {
            // A DataTable can belong to only one DataSet, so the query's table is copied before it
            // is renamed and added.
            DataTable tbl = dsPart.Tables[0].Copy();
            tbl.TableName = sName;
            ds.Tables.Add(tbl);
        }
    }
}
