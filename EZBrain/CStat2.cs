/*
 * Reads a property's income lines from Adds (the extras) and, for some reports, from Reservations
 * (the room lines), through SQL unions built as strings. The full dsIncomeDetails overload and
 * FillStatLines each replace lstDataAsIs with the rows they read, through AddStatLines. The short
 * overload forwards to the full one. The owner overload forwards there for other reports, but for
 * the owner report returns its own dataset without touching lstDataAsIs. Both halves of each union
 * list matching columns, so a column added to one half must go in the same place in the other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>The income of a property in a period, line by line: the extras of the active orders (Adds) on their day, and,
    /// for the reports that take the rooms, the room lines (Reservations, iExtraId 0) on their first night.</summary>
    public class CStat2
    {
        private CMdb _mdb;
        private eLang_t _eLang;
        /// <summary>
        /// Filled by the full dsIncomeDetails and by FillStatLines, each clearing it first.
        /// </summary>
        public List<CStatLine> lstDataAsIs = new List<CStatLine>();

        public CStat2(BCDBInterface dbi, eLang_t eLang)
        {
            // The explicit cast throws where dbi is not a CDBInterface.
            _mdb = ((CDBInterface)dbi).mdb;
            _eLang = eLang;
        }

        public DataSet dsIncomeDetails(eFillSource_t eFillSource, short iItemId, short iItemBranchId, string sRptName, DateTime dtStart, DateTime dtEnd,
            cStat2_ReportType_e eReportType, bool b1, bool b2, bool b3, bool b4)
        {
            // An iExtraId of -99, like any value not above zero, applies no extra filter.
            return dsIncomeDetails(eFillSource, iItemId, iItemBranchId, sRptName, dtStart, dtEnd, eReportType, b1, b2, b3, b4, 0, -99);
        }

        /// <summary>The property owner report (PropertyOwnerReport): the room lines of the rooms that have an owner (tblJoins 8) whose first night
        /// is in [dtStart, dtEnd) (iLineSource 0, their price in the country currency cLina) and the extras of those rooms that give the owner
        /// a part (iLineSource 1, cExtras_PropertyOwner); other reports: as the full overload.</summary>
        public DataSet dsIncomeDetails(eFillSource_t eFillSource, short iItemId, short iItemBranchId, string sPropIds, DateTime dtStart, DateTime dtEnd,
            cStat2_ReportType_e eReportType, bool b1)
        {
            // sPropIds is passed on in the place of sRptName, and b2 to b4 as false.
            if (eReportType != cStat2_ReportType_e.PropertyOwnerReport)
                return dsIncomeDetails(eFillSource, iItemId, iItemBranchId, sPropIds, dtStart, dtEnd, eReportType, b1, false, false, false, 0, -99);
            string sStart = dtStart.ToString("yyyy-MM-dd"), sEnd = dtEnd.ToString("yyyy-MM-dd");
            // Currency 1 takes a rate of 1, and other currencies take the order's rate. The 1.0
            // keeps the arithmetic non-integer: a price of 400 at rate 3.5 gives 1400.0.
            string sRate = "CASE WHEN O.iCurrency = 1 THEN 1.0 ELSE 1.0 * O.cExchangeRate END";
            // Both cAgentFixed and cAgent carry the order's commission.
            string sOrder = "O.iCurrency, " + sRate + " AS cExchangeRate, isnull(O.iAgentId, 0) AS iAgentId, O.iClientId, isnull(C.sFullName, '') AS sClientName, " +
                "1.0 * isnull(O.cCommission, 0) AS cAgentFixed, 1.0 * isnull(O.cCommission, 0) AS cAgent";
            // The inner join on tblJoins type 8 keeps only lines whose room is the right side of
            // an active join. A room with several active joins yields each line once per join.
            string sJoins = "INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId LEFT JOIN Clients C ON C.iClientId = O.iClientId " +
                "INNER JOIN tblJoins J ON J.iJoinType = 8 AND J.iRightId = R.iRoomId AND isnull(J.bActive, 1) = 1 ";
            // Only status 1 counts here, on both the line and the order.
            string sWhere = "R.iItemId = " + iItemId.ToString() + " AND R.iLineType = 0 AND R.iStatus = 1 AND O.iStatus = 1 ";
            // Room lines (iLineSource 0) bring their whole price as cLina. Extras (iLineSource 1)
            // bring only the owner's part: 2 at 50 with a 20 percent share at rate 1 gives 20. An
            // extra without dtValue falls on its room line's first night. ORDER BY 4, 9 sorts by
            // room and then by date.
            return _mdb.ds("SELECT R.iItemId, R.iSubItemId, R.iLineId AS iReservationLineId, R.iRoomId, R.iOrderId, 0 AS iLineSource, 0 AS iAddsLineId, 0 AS iExtraId, " +
                "R.dtStart, R.dtEnd, " + sOrder + ", 1.0 * R.cPrice * " + sRate + " AS cLina, 0.0 AS cExtras_PropertyOwner, 1.0 * isnull(R.cPropertyOwnerFixed, 0) AS cPropertyOwnerFixed " +
                "FROM Reservations R " + sJoins + "WHERE " + sWhere + "AND R.dtStart >= '" + sStart + "' AND R.dtStart < '" + sEnd + "' " +
                "UNION ALL SELECT R.iItemId, R.iSubItemId, R.iLineId, R.iRoomId, R.iOrderId, 1, A.iLineId, A.iExtraId, isnull(A.dtValue, R.dtStart), isnull(A.dtValue, R.dtStart), " + sOrder + ", " +
                "0.0, 1.0 * A.iQty * A.cPrice * " + sRate + " * X.cPropertyOwnerPercent / 100, 0.0 " +
                "FROM Adds A INNER JOIN Reservations R ON R.iItemId = A.iItemId AND R.iLineId = A.iReservationLineId " + sJoins +
                "INNER JOIN ItemExtrasPriceList X ON X.iItemId = A.iItemId AND X.iExtraId = A.iExtraId " +
                "WHERE " + sWhere + "AND isnull(X.cPropertyOwnerPercent, 0) > 0 AND isnull(A.iLineStatus, 0) <> 2 " +
                "AND isnull(A.dtValue, R.dtStart) >= '" + sStart + "' AND isnull(A.dtValue, R.dtStart) < '" + sEnd + "' ORDER BY 4, 9");
        }

        /// <summary>The lines from dtStart up to dtEnd (dtEnd itself excluded where it is a later day); of extra iExtraId only where iExtraId > 0.</summary>
        public DataSet dsIncomeDetails(eFillSource_t eFillSource, short iItemId, short iItemBranchId, string sRptName, DateTime dtStart, DateTime dtEnd,
            cStat2_ReportType_e eReportType, bool b1, bool b2, bool b3, bool b4, int iMinutes, int iExtraId)
        {
            // A start and end on the same day give that day alone; Monday to Thursday gives Monday
            // to Wednesday.
            string sStart = dtStart.ToString("yyyy-MM-dd"), sEnd = (dtEnd.Date > dtStart.Date ? dtEnd.Date : dtStart.Date.AddDays(1)).ToString("yyyy-MM-dd");
            // These fourteen order columns open both halves of the union.
            string sOrderCols = "O.iItemId, O.iOrderId, O.iStatus, O.iClientId, isnull(O.iAgentId, 0) AS iAgentId, isnull(O.iCompanyId, 0) AS iCompanyId, O.iCurrency, O.cExchangeRate, O.cDiscount, " +
                "isnull(O.iSalesSegment, 0) AS iSalesSegment, isnull(O.iAdvertiserId, 0) AS iAdvertiserId, isnull(O.iSelfCustFld_0, 0) AS iSelfCustFld_0, " +
                "isnull(O.iSelfCustFld_1, 0) AS iSelfCustFld_1, isnull(O.iSelfCustFld_2, 0) AS iSelfCustFld_2";
            // Extras are dated by dtValue, else by the order's start, and lines with status 2 are
            // left out. The department is read under the parent property where the property has
            // one.
            string sSQL = "SELECT " + sOrderCols + ", D.iExtraId, isnull(R.iSubItemId, 0) AS iSubItemId, isnull(R.iRoomId, 0) AS iRoomId, isnull(R.iRoomStatus, 0) AS iRoomStatus, " +
                "D.iQty, isnull(D.iQty_Child, 0) AS iQty_Childs, D.iQty * D.cPrice AS cExtras, isnull(X.cCost, 0) AS cCost, isnull(X.iDeptId, 0) AS iDeptId, isnull(X.iSubDeptId, 0) AS iSubDeptId, " +
                "isnull(DP.sDesc, '') AS sDeptDesc, isnull(D.sRemark, '') AS sAddsRemark, isnull(D.dtValue, O.dtStart) AS dtValue, isnull(D.dtValue, O.dtStart) AS dtStart " +
                "FROM Adds D INNER JOIN Orders O ON O.iItemId = D.iItemId AND O.iOrderId = D.iOrderId " +
                "LEFT JOIN Reservations R ON R.iItemId = D.iItemId AND R.iLineId = D.iReservationLineId " +
                "LEFT JOIN ItemExtrasPriceList X ON X.iItemId = D.iItemId AND X.iExtraId = D.iExtraId " +
                "LEFT JOIN ExtrasDepartments DP ON DP.iItemId = (SELECT CASE WHEN isnull(iParentItemId, 0) > 0 THEN iParentItemId ELSE iItemId END FROM Items WHERE iItemId = D.iItemId) AND DP.iDeptId = X.iDeptId " +
                "WHERE D.iItemId = " + iItemId.ToString() + " AND O.iLineType = 0 AND O.iStatus = 1 AND isnull(D.iLineStatus, 0) <> 2 " +
                "AND isnull(D.dtValue, O.dtStart) >= '" + sStart + "' AND isnull(D.dtValue, O.dtStart) < '" + sEnd + "'" +
                (iExtraId > 0 ? " AND D.iExtraId = " + iExtraId.ToString() : "");
            // Room lines are added only for these report types and only with no extra filter,
            // since a room line has no extra. They appear as iExtraId 0 and quantity 1, with the
            // children as iQty_Childs and the whole price as cExtras.
            if (eReportType == cStat2_ReportType_e.All || eReportType == cStat2_ReportType_e.Reservations || eReportType == cStat2_ReportType_e.PropertyOwnerReport)
                if (iExtraId <= 0)
                    sSQL += " UNION ALL SELECT " + sOrderCols + ", 0, R.iSubItemId, R.iRoomId, isnull(R.iRoomStatus, 0), 1, R.iChilds, R.cPrice, 0, 0, 0, '', isnull(R.sRemark, ''), R.dtStart, R.dtStart " +
                        "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId " +
                        "WHERE R.iItemId = " + iItemId.ToString() + " AND R.iLineType = 0 AND R.iStatus = 1 AND O.iStatus = 1 " +
                        "AND R.dtStart >= '" + sStart + "' AND R.dtStart < '" + sEnd + "'";
            // ORDER BY 2 sorts by order id. The list is cleared after the query, so a null result
            // returns null with an empty list.
            DataSet ds = _mdb.ds(sSQL + " ORDER BY 2");
            lstDataAsIs.Clear();
            if (ds == null)
                return ds;
            // This dataset has no iResMode column, so its lines keep the default.
            AddStatLines(ds);
            return ds;
        }

        /// <summary>The lines of the period [dtStart, dtEnd) in lstDataAsIs: the extras of the active orders on their day (iExtraId, iDeptId, iQty)
        /// and, for the forecast (bForForcast), the room lines that arrive in the period (iResMode Stay, their first night, their room status).</summary>
        public bool FillStatLines(eFillSource_t eFillSource, short iItemId, short iItemBranchId, DateTime dtStart, DateTime dtEnd,
            cStat2_ReportType_e eReportType, bool bWithCoupons, bool bForForcast)
        {
            lstDataAsIs.Clear();
            string sStart = dtStart.ToString("yyyy-MM-dd"), sEnd = dtEnd.ToString("yyyy-MM-dd");
            // A branch id above zero is read in place of the property id.
            string sItem = (iItemBranchId > 0 ? iItemBranchId : iItemId).ToString();
            // An extra's day is its dtValue, else its room line's first night, else the order's
            // start.
            string sSQL = "SELECT D.iItemId, D.iOrderId, D.iExtraId, isnull(X.iDeptId, 0) AS iDeptId, D.iQty, 1.0 * D.iQty * D.cPrice AS cExtras, 0 AS iResMode, 0 AS iRoomStatus, " +
                "isnull(D.dtValue, isnull(R.dtStart, O.dtStart)) AS dtStart " +
                "FROM Adds D INNER JOIN Orders O ON O.iItemId = D.iItemId AND O.iOrderId = D.iOrderId " +
                "LEFT JOIN Reservations R ON R.iItemId = D.iItemId AND R.iLineId = D.iReservationLineId " +
                "LEFT JOIN ItemExtrasPriceList X ON X.iItemId = D.iItemId AND X.iExtraId = D.iExtraId " +
                "WHERE D.iItemId = " + sItem + " AND O.iStatus = 1 AND isnull(D.iLineStatus, 0) <> 2 " +
                "AND isnull(D.dtValue, isnull(R.dtStart, O.dtStart)) >= '" + sStart + "' AND isnull(D.dtValue, isnull(R.dtStart, O.dtStart)) < '" + sEnd + "'";
            // Forecast room lines come as iResMode Stay, extra 0 and quantity 1, on their first
            // night.
            if (bForForcast)
                sSQL += " UNION ALL SELECT R.iItemId, R.iOrderId, 0, 0, 1, 1.0 * R.cPrice, " + ((short)eResMode_t.Stay).ToString() + ", isnull(R.iRoomStatus, 0), R.dtStart " +
                    "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId " +
                    "WHERE R.iItemId = " + sItem + " AND R.iLineType = 0 AND R.iStatus = 1 AND O.iStatus = 1 AND R.dtStart >= '" + sStart + "' AND R.dtStart < '" + sEnd + "'";
            // Sorted by day, then by order id.
            DataSet ds = _mdb.ds(sSQL + " ORDER BY 9, 2");
            if (ds == null)
                return false;
            AddStatLines(ds);
            return true;
        }

        /// <summary>Adds the lines of ds to lstDataAsIs, each on its day, with its iResMode where ds has one.</summary>
        private void AddStatLines(DataSet ds)
        {
            // Appends without clearing, since each caller clears the list first; dtStart keeps the
            // day only.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CStatLine oLine = new CStatLine();
                oLine.iItemId = Convert.ToInt16(dr["iItemId"]);
                oLine.iOrderId = Convert.ToInt32(dr["iOrderId"]);
                oLine.iExtraId = Convert.ToInt32(dr["iExtraId"]);
                oLine.iDeptId = Convert.ToInt16(dr["iDeptId"]);
                oLine.iQty = Convert.ToInt32(dr["iQty"]);
                oLine.cExtras = CMisc.ToDecimal(dr["cExtras"]);
                oLine.dtStart = Convert.ToDateTime(dr["dtStart"]).Date;
                if (ds.Tables[0].Columns.Contains("iResMode"))
                    oLine.iResMode = Convert.ToInt16(dr["iResMode"]);
                oLine.iRoomStatus = Convert.ToInt16(dr["iRoomStatus"]);
                lstDataAsIs.Add(oLine);
            }
        }
    }
}
