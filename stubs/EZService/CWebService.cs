// Stand-in for EZdb.CWebService, the client of the maker's online service (sign-in, licence, replication),
// which can't be had here. In-process, no network: sign-in and every licence call always refuse; the calls
// that store or return replicated rows keep them in the stand-in's own store, one for the whole process, so
// that what one station uploads another downloads. Each stored row carries dtRepl, the service's time of its
// last change, by which dstblRepl hands a station the rows changed since its last replication.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EZCommon;
using EZMisc;

namespace EZdb
{
    public partial class CWebService
    {
        /// <summary>A reservation line as the service keeps it: its nights from dtStart to dtEnd, both included.</summary>
        public class CStoreResLine
        {
            public short iItemId;
            public int iLineId;
            public int iOrderId;
            public int iSubItemId;
            public short iRoomId;
            public DateTime dtStart;
            public DateTime dtEnd;
            public bool bActive = true;
        }

        /// <summary>The service's own store.</summary>
        public static readonly List<CStoreResLine> lstResLines = new List<CStoreResLine>();

        private static readonly object _oLock = new object();
        private static readonly DataSet _dsStore = new DataSet("Service");

        private CInfoToken _Token;
        public AppMode AppMode;

        public CWebService(CInfoToken a_Token)
        {
            _Token = a_Token;
            AppMode = a_Token.eAppMode;
        }

        #region the reservation lines that a client station moves, splits and joins
        /// <summary>The line as the service now holds it, into its store of replicated rows, so that the stations bring the change.</summary>
        private static void Mirror(CStoreResLine oLine)
        {
            Put("Reservations", 2, "iItemId,iLineId,iOrderId,iSubItemId,iRoomId,dtStart,dtEnd,iStatus,iLineStatus",
                oLine.iItemId, oLine.iLineId, oLine.iOrderId, oLine.iSubItemId, oLine.iRoomId, oLine.dtStart, oLine.dtEnd, (short)1, (short)(oLine.bActive ? 1 : 0));
        }

        private static CStoreResLine Line(short iItemId, int iLineId)
        {
            return lstResLines.Find(x => x.iItemId == iItemId && x.iLineId == iLineId && x.bActive);
        }

        private static bool bRoomFree(short iItemId, short iRoomId, DateTime dtFirst, DateTime dtLast, int iExceptLineId)
        {
            return iRoomId == 0 || !lstResLines.Exists(x => x.bActive && x.iItemId == iItemId && x.iRoomId == iRoomId && x.iLineId != iExceptLineId
                && x.dtStart <= dtLast && (x.dtEnd < x.dtStart ? x.dtStart : x.dtEnd) >= dtFirst);
        }

        /// <summary>Moves iNights nights from dtStart of the line to the room; the line's id, 0 where it is unknown or the room is held.</summary>
        public int MoveRoom_ByLineId(short iItemId, int iUserId, int iLineId, int iSubItemId, short iRoomId, DateTime dtStart, short iNights, bool bBronze)
        {
            return MoveRoom_ByLineId2(iItemId, iUserId, iLineId, iSubItemId, iRoomId, dtStart, dtStart.Date.AddDays(Math.Max(1, (int)iNights)), bBronze);
        }

        /// <summary>As MoveRoom_ByLineId, for the stay from dtStart to the check-out day dtEnd.</summary>
        public int MoveRoom_ByLineId2(short iItemId, int iUserId, int iLineId, int iSubItemId, short iRoomId, DateTime dtStart, DateTime dtEnd, bool bBronze)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                DateTime dtLast = dtEnd.Date.AddDays(-1) < dtStart.Date ? dtStart.Date : dtEnd.Date.AddDays(-1);
                if (oLine == null || !bRoomFree(iItemId, iRoomId, dtStart.Date, dtLast, iLineId))
                    return 0;
                oLine.iSubItemId = iSubItemId;
                oLine.iRoomId = iRoomId;
                oLine.dtStart = dtStart.Date;
                oLine.dtEnd = dtLast;
                Mirror(oLine);
                return iLineId;
            }
        }

        public int MoveDayUseRoom_RoomOnly(short iItemId, int iLineId, int iSubItemId, short iRoomId, bool bBronze, int iUserId)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null || !bRoomFree(iItemId, iRoomId, oLine.dtStart, oLine.dtStart, iLineId))
                    return 0;
                oLine.iSubItemId = iSubItemId;
                oLine.iRoomId = iRoomId;
                Mirror(oLine);
                return iLineId;
            }
        }

        /// <summary>Takes the line out of its room (room 0: its room type only).</summary>
        public int RemRoomBlock(short iItemId, int iUserId, int iLineId, bool bBronze)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null)
                    return 0;
                oLine.iRoomId = 0;
                Mirror(oLine);
                return iLineId;
            }
        }

        /// <summary>Splits the line at dtSplit: a new line takes iNights nights from dtSplit; its id, 0 where the line doesn't hold nights on both sides.</summary>
        public int UpdReservation_SplitRoom(short iItemId, int iLineId, int iUserId, int iFlags, int iOrderId, int iSubItemId, short iResLineId, DateTime dtStart,
            short iRoomId, short iNights, DateTime dtSplit)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null || dtSplit.Date <= oLine.dtStart || dtSplit.Date > oLine.dtEnd)
                    return 0;
                CStoreResLine oNew = new CStoreResLine();
                oNew.iItemId = iItemId;
                oNew.iLineId = 1;
                foreach (CStoreResLine x in lstResLines)
                    oNew.iLineId = Math.Max(oNew.iLineId, x.iLineId + 1);
                oNew.iOrderId = oLine.iOrderId;
                oNew.iSubItemId = oLine.iSubItemId;
                oNew.iRoomId = oLine.iRoomId;
                oNew.dtStart = dtSplit.Date;
                oNew.dtEnd = oLine.dtEnd;
                oLine.dtEnd = dtSplit.Date.AddDays(-1);
                lstResLines.Add(oNew);
                Mirror(oLine);
                Mirror(oNew);
                return oNew.iLineId;
            }
        }

        /// <summary>Joins the line with a line of its order in the same room whose nights run on from it; the kept line's id, 0 where there is none.</summary>
        public int UpdReservation_TryMergeRoom(short iItemId, int iUserId, int iFlags, int iLineId)
        {
            lock (lstResLines)
            {
                CStoreResLine oLine = Line(iItemId, iLineId);
                if (oLine == null || oLine.iRoomId == 0)
                    return 0;
                CStoreResLine oOther = lstResLines.Find(x => x.bActive && x.iItemId == iItemId && x.iOrderId == oLine.iOrderId && x.iLineId != iLineId
                    && x.iRoomId == oLine.iRoomId && x.iSubItemId == oLine.iSubItemId && (x.dtEnd == oLine.dtStart.AddDays(-1) || x.dtStart == oLine.dtEnd.AddDays(1)));
                if (oOther == null)
                    return 0;
                CStoreResLine oFirst = oOther.dtStart < oLine.dtStart ? oOther : oLine, oLast = oFirst == oLine ? oOther : oLine;
                oFirst.dtEnd = oLast.dtEnd;
                oLast.bActive = false;
                Mirror(oFirst);
                Mirror(oLast);
                return oFirst.iLineId;
            }
        }
        #endregion

        /// <summary>The service is in this process: it is always reachable.</summary>
        public bool IsOnLine { get { return true; } }
        public bool IsConnectedToInternet { get { return true; } }

        #region the store
        /// <summary>
        /// Inserts or updates the row of sTable whose first iKeys columns (of sCols, split by ',') hold those values;
        /// answers the last key's value where it is a number, else 1.
        /// </summary>
        private static int Put(string sTable, int iKeys, string sCols, params object[] aValues)
        {
            string[] asCols = sCols.Split(',');
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTable] ?? _dsStore.Tables.Add(sTable);
                if (!tbl.Columns.Contains("dtRepl"))
                    tbl.Columns.Add("dtRepl", typeof(DateTime));
                for (int i = 0; i < asCols.Length; i++)
                    if (!tbl.Columns.Contains(asCols[i]))
                        tbl.Columns.Add(asCols[i], aValues[i] == null || aValues[i] == DBNull.Value ? typeof(string) : aValues[i].GetType());
                DataRow dr = Find(tbl, asCols, aValues, iKeys);
                if (dr == null)
                {
                    dr = tbl.NewRow();
                    tbl.Rows.Add(dr);
                }
                for (int i = 0; i < asCols.Length; i++)
                    dr[asCols[i]] = aValues[i] ?? DBNull.Value;
                dr["dtRepl"] = dt.Now();
                object oKey = aValues[iKeys - 1];
                return (oKey is int || oKey is short) ? Convert.ToInt32(oKey) : 1;
            }
        }

        private static DataRow Find(DataTable tbl, string[] asCols, object[] aValues, int iKeys)
        {
            foreach (DataRow dr in tbl.Rows)
                if (Same(dr, asCols, aValues, iKeys))
                    return dr;
            return null;
        }

        private static bool Same(DataRow dr, string[] asCols, object[] aValues, int iKeys)
        {
            for (int i = 0; i < iKeys; i++)
                if (!dr.Table.Columns.Contains(asCols[i]) ||
                    Convert.ToString(dr[asCols[i]], CultureInfo.InvariantCulture) != Convert.ToString(aValues[i], CultureInfo.InvariantCulture))
                    return false;
            return true;
        }

        /// <summary>The store's rows of sTable with those values in sCols (split by ','); none where the table is not there.</summary>
        private static List<DataRow> Rows(string sTable, string sCols, params object[] aValues)
        {
            List<DataRow> lst = new List<DataRow>();
            DataTable tbl = _dsStore.Tables[sTable];
            string[] asCols = sCols.Split(',');
            for (int i = 0; tbl != null && i < tbl.Rows.Count; i++)
                if (Same(tbl.Rows[i], asCols, aValues, asCols.Length))
                    lst.Add(tbl.Rows[i]);
            return lst;
        }

        /// <summary>The greatest value of sCol in the rows of sTable of iItemId; 0 where there is none.</summary>
        private static int Max(string sTable, string sCol, short iItemId)
        {
            int iMax = 0;
            foreach (DataRow dr in Rows(sTable, "iItemId", iItemId))
                if (!dr.IsNull(sCol))
                    iMax = Math.Max(iMax, Convert.ToInt32(dr[sCol]));
            return iMax;
        }

        /// <summary>Whether iItemId is one of this station's properties (items).</summary>
        private bool IsMyItem(object oItemId)
        {
            short iItemId = Convert.ToInt16(oItemId);
            return iItemId == _Token.iItemId || iItemId == _Token.iParentItemId || _Token.GetItem(iItemId) != null;
        }

        private static DateTime ToDate(string sDate)
        {
            DateTime dtDate;
            if (DateTime.TryParse(sDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate))
                return dtDate;
            return new DateTime(2001, 1, 1);
        }
        #endregion

        #region sign-in, licence, the service's clock
        /// <summary>Sign-in: always refused (no details).</summary>
        public DataSet dsClientDetails(string sAccessCode, string sUsrName, string sPwd)
        {
            return null;
        }

        /// <summary>The licence: always refused (no licence).</summary>
        public DataSet dsClientLicense(string sAccessCode, string sUsrName, string sPwd)
        {
            return null;
        }

        public bool Now(ref DateTime dtNow)
        {
            dtNow = dt.Now();
            return true;
        }

        public bool SetVer(int iVer)
        {
            return Put("ClientVer", 1, "iItemId,iVer", _Token.iItemId, iVer) >= 0;
        }

        public bool Spy(string sValue)
        {
            return Put("Spy", 1, "iItemId,sValue", _Token.iItemId, sValue) >= 0;
        }

        /// <summary>Sets the number from which the service counts the orders of iItemId.</summary>
        public int Init_iOrderId(short iItemId, int iOrderId)
        {
            return Put("OrderIds", 1, "iItemId,iOrderId", iItemId, iOrderId);
        }
        #endregion

        #region what a station downloads
        /// <summary>
        /// The rows of sTblName of this station's properties changed since sdtStart; null (refused) for the licence
        /// tables. "IntegrityCheck" and "CheckDbIntegrity" are the service's totals and counts of what it holds.
        /// </summary>
        public DataSet dstblRepl(string sTblName, string sdtStart, int iClientVer)
        {
            if (sTblName == "dtLicense" || sTblName == "ItemLicense")
                return null;
            if (sTblName == "IntegrityCheck")
                return dsIntegrityCheck(ToDate(sdtStart));
            if (sTblName == "CheckDbIntegrity")
                return dsCheckDbIntegrity();
            return dsRows(sTblName, ToDate(sdtStart));
        }

        public DataSet dstblRepl_Params(string sTblName, int iPrevClientVer, int iClientVer)
        {
            return dsRows(sTblName, DateTime.MinValue);
        }

        private DataSet dsRows(string sTblName, DateTime dtStart)
        {
            DataSet ds = new DataSet();
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTblName];
                if (tbl == null)
                {
                    ds.Tables.Add(sTblName);
                    return ds;
                }
                DataTable tblRes = tbl.Clone();
                foreach (DataRow dr in tbl.Rows)
                    if (Convert.ToDateTime(dr["dtRepl"]) >= dtStart && (!tbl.Columns.Contains("iItemId") || IsMyItem(dr["iItemId"])))
                        tblRes.ImportRow(dr);
                ds.Tables.Add(tblRes);
            }
            return ds;
        }

        /// <summary>
        /// The totals of the month of dtDate by property: [0] the orders' prices, [1] the invoices' amounts,
        /// [2] the prices of the reservation lines that are not cancelled; each row iItemId, dtStart (the month), the total.
        /// </summary>
        private DataSet dsIntegrityCheck(DateTime dtDate)
        {
            DateTime dtFirst = new DateTime(dtDate.Year, dtDate.Month, 1);
            DataSet ds = new DataSet();
            lock (_oLock)
            {
                ds.Tables.Add(Totals("Orders", "dtStart", "cPrice", "cRes", dtFirst, dr => Flag(dr, "iStatus") == 1));
                ds.Tables.Add(Totals("InvoiceHeader", "dtCreated", "cAmount", "cInv", dtFirst, dr => true));
                ds.Tables.Add(Totals("Reservations", "dtStart", "cPrice", "cRes", dtFirst,
                    dr => Flag(dr, "iStatus") == 1 && Flag(dr, "iLineStatus") == 1));
            }
            return ds;
        }

        /// <summary>A number column of a stored row; 0 where the row has none.</summary>
        private static int Flag(DataRow dr, string sCol)
        {
            return !dr.Table.Columns.Contains(sCol) || dr.IsNull(sCol) ? 0 : Convert.ToInt32(dr[sCol]);
        }

        private DataTable Totals(string sTable, string sDateCol, string sSumCol, string sResCol, DateTime dtFirst, Predicate<DataRow> bTake)
        {
            SortedDictionary<short, decimal> lstSums = new SortedDictionary<short, decimal>();
            DataTable tbl = _dsStore.Tables[sTable];
            for (int i = 0; tbl != null && i < tbl.Rows.Count; i++)
            {
                DataRow dr = tbl.Rows[i];
                if (dr.IsNull(sDateCol) || dr.IsNull(sSumCol))
                    continue;
                DateTime dtRow = Convert.ToDateTime(dr[sDateCol]);
                if (dtRow >= dtFirst && dtRow < dtFirst.AddMonths(1) && IsMyItem(dr["iItemId"]) && bTake(dr))
                {
                    short iItemId = Convert.ToInt16(dr["iItemId"]);
                    decimal cSum;
                    lstSums.TryGetValue(iItemId, out cSum);
                    lstSums[iItemId] = cSum + Convert.ToDecimal(dr[sSumCol]);
                }
            }
            DataTable tblRes = new DataTable(sTable);
            tblRes.Columns.Add("iItemId", typeof(short));
            tblRes.Columns.Add("dtStart", typeof(DateTime));
            tblRes.Columns.Add(sResCol, typeof(decimal));
            foreach (KeyValuePair<short, decimal> kv in lstSums)
                tblRes.Rows.Add(kv.Key, dtFirst, kv.Value);
            return tblRes;
        }

        /// <summary>How many rows of each table the service holds for the station's property.</summary>
        private DataSet dsCheckDbIntegrity()
        {
            string[] asTables = { "Orders", "Reservations", "Adds", "Clients", "InvoiceHeader", "InvoiceLines", "InvoiceTender", "InvoiceJoin" };
            DataTable tblRes = new DataTable("CheckDbIntegrity");
            lock (_oLock)
            {
                foreach (string sTable in asTables)
                    tblRes.Columns.Add("i" + sTable, typeof(int));
                DataRow drRes = tblRes.Rows.Add();
                foreach (string sTable in asTables)
                    drRes["i" + sTable] = Rows(sTable, "iItemId", _Token.iItemId).Count;
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(tblRes);
            return ds;
        }
        #endregion

        #region what a station uploads
        /// <summary>Stores the client; a client without a number gets the next of its property. Answers the client's number.</summary>
        public int InsUpdClientDetails(short iItemId, CClient C)
        {
            int iClientId = C.iClientId;
            lock (_oLock)
            {
                if (iClientId <= 0)
                    C.iClientId = iClientId = Max("Clients", "iClientId", iItemId) + 1;
                return Put("Clients", 2, "iItemId,iClientId,sFullName,sID,sTel1,sTel2,sEmailAdd,sAddress,sRemark,dtBirth",
                    iItemId, iClientId, C.sFullName, C.sID, C.sTel1, C.sTel2, C.sEmailAdd, C.sAddress, C.sRemark, C.dtBirth);
            }
        }

        /// <summary>Stores an order as the station's row holds it; answers its number.</summary>
        public int ReplByLocal_Orders(DataRow dr)
        {
            List<string> lstCols = new List<string>();
            List<object> lstValues = new List<object>();
            foreach (string sKey in new string[] { "iItemId", "iOrderId", "iLineType" })
            {
                lstCols.Add(sKey);
                lstValues.Add(dr[sKey]);
            }
            foreach (DataColumn col in dr.Table.Columns)
                if (!lstCols.Contains(col.ColumnName) && col.ColumnName != "dtRepl")
                {
                    lstCols.Add(col.ColumnName);
                    lstValues.Add(dr[col]);
                }
            Put("Orders", 3, string.Join(",", lstCols.ToArray()), lstValues.ToArray());
            return Convert.ToInt32(dr["iOrderId"]);
        }

        public int ReplByLocal_Reservations(short iItemId, int iLineId, int iOrderId, short iLineType, short iStatus, int iSubItemId,
            DateTime dtStart, DateTime dtEnd, short iAdults, short iChilds, short iInfants, decimal cPrice, decimal cMidaliaCommission,
            bool bCoupon, short iResLineId, int iClientId, decimal cUnitPrice, decimal cDiscount, string sRemark, short iRoomId,
            short iRoomStatus, short iUpdateBy, short iLineStatus, DateTime dtCreated, string sCheckInTime, string sCheckOutTime)
        {
            return Put("Reservations", 2, "iItemId,iLineId,iOrderId,iLineType,iStatus,iSubItemId,dtStart,dtEnd,iAdults,iChilds,iInfants,cPrice,cMidaliaCommission,bCoupon,iResLineId,iClientId,cUnitPrice,cDiscount,sRemark,iRoomId,iRoomStatus,iUpdateBy,iLineStatus,dtCreated,sCheckInTime,sCheckOutTime",
                iItemId, iLineId, iOrderId, iLineType, iStatus, iSubItemId, dtStart, dtEnd, iAdults, iChilds, iInfants, cPrice, cMidaliaCommission,
                bCoupon, iResLineId, iClientId, cUnitPrice, cDiscount, sRemark, iRoomId, iRoomStatus, iUpdateBy, iLineStatus, dtCreated, sCheckInTime, sCheckOutTime);
        }

        public int UpdReservationLinesExt(short iItemId, int iLineId, int iOrderId, short iLineType, short iResLineId, short iPackageId, bool bBlock, short iBoardBase)
        {
            return Put("Reservations", 2, "iItemId,iLineId,iPackageId,bBlock,iBoardBase", iItemId, iLineId, iPackageId, bBlock, iBoardBase);
        }

        public int ReplByLocal_ResLinesLines(short iItemId, int iReservationLineId, int iOrderId, short iLineType, short iLineId, int iValue, string sValue,
            bool bCouponRecieved, int iCouponRecievedBy, DateTime dtCouponRecieved, int iCouponInvoiceId, string sValue2)
        {
            return Put("ResLinesLines", 4, "iItemId,iReservationLineId,iLineType,iLineId,iValue,sValue,bCouponRecieved,iCouponRecievedBy,dtCouponRecieved,iCouponInvoiceId,sValue2",
                iItemId, iReservationLineId, iLineType, iLineId, iValue, sValue, bCouponRecieved, iCouponRecievedBy, dtCouponRecieved, iCouponInvoiceId, sValue2);
        }

        /// <summary>Stores an extra (a line of Adds); answers its line number.</summary>
        public int ReplByLocal_Extras(short iItemId, int iOrderId, short iLineType, short iResLineId, int iReservationLineId, short iExtraId, int iLineId,
            string sAdds, decimal cAdds, decimal cMidaliaCommission, short iQty, decimal cUnitPrice, decimal cDiscount, short iLineStatus,
            short iQty_Adult, decimal cUnitPrice_Adult, short iQty_Child, decimal cUnitPrice_Child, short iDebitType, short iCurrency,
            DateTime dtValue, string sRemark, int iUpdateBy, bool bCoupon, short iCouponId, string sCouponNo, int iCouponInvoiceId)
        {
            return Put("Adds", 2, "iItemId,iLineId,iOrderId,iLineType,iResLineId,iReservationLineId,iExtraId,sAdds,cAdds,cMidaliaCommission,iQty,cUnitPrice,cDiscount,iLineStatus,iQty_Adult,cUnitPrice_Adult,iQty_Child,cUnitPrice_Child,iDebitType,iCurrency,dtValue,sRemark,iUpdateBy,bCoupon,iCouponId,sCouponNo,iCouponInvoiceId",
                iItemId, iLineId, iOrderId, iLineType, iResLineId, iReservationLineId, iExtraId, sAdds, cAdds, cMidaliaCommission, iQty, cUnitPrice, cDiscount, iLineStatus,
                iQty_Adult, cUnitPrice_Adult, iQty_Child, cUnitPrice_Child, iDebitType, iCurrency, dtValue, sRemark, iUpdateBy, bCoupon, iCouponId, sCouponNo, iCouponInvoiceId);
        }

        /// <summary>
        /// Stores an order with its lines and extras: an order, line or extra without a number gets the next of its
        /// property; the lines and extras to delete are cancelled (iLineStatus 0). Answers the order's number.
        /// </summary>
        public wsInsUpdRes_response InsUpdRes_NewWay(wsZimClientReservation wsRes, bool bQuotation, bool bFillActivities, bool bMonthlyPayments)
        {
            wsInsUpdRes_response Response = new wsInsUpdRes_response();
            wsZimClientReservation.CHeader H = wsRes.Header;
            lock (_oLock)
            {
                int iOrderId = H.iOrderId > 0 ? H.iOrderId : Max("Orders", "iOrderId", H.iItemId) + 1;
                Put("Orders", 3, "iItemId,iOrderId,iLineType,iClientId,iPriceLevel,dtStart,cPrice,iStatus", H.iItemId, iOrderId, H.iLineType, H.iClientId, H.iPriceLevel, H.dtStart, H.cPrice, (short)1);
                foreach (CSubItem sub in wsRes.lstLines)
                {
                    int iLineId = sub.iLineId > 0 ? sub.iLineId : Max("Reservations", "iLineId", H.iItemId) + 1;
                    Put("Reservations", 2, "iItemId,iLineId,iOrderId,iLineType,iSubItemId,iRoomId,dtStart,dtEnd,iAdults,iChilds,cPrice,iClientId,sRemark,iStatus,iLineStatus",
                        H.iItemId, iLineId, iOrderId, H.iLineType, sub.iSubItemId, sub.iRoomId, sub.dtStart, sub.dtEnd, sub.iAdults, sub.iChilds, sub.cPrice, sub.iClientId, sub.sRemark, (short)1, (short)1);
                    foreach (CAdd add in sub.lstAdds)
                        add.iReservationLineId = iLineId;
                }
                foreach (CAdd add in wsRes.lstAdds)
                {
                    int iLineId = add.iLineId > 0 ? add.iLineId : Max("Adds", "iLineId", H.iItemId) + 1;
                    Put("Adds", 2, "iItemId,iLineId,iOrderId,iLineType,iReservationLineId,iExtraId,iQty,cPrice,iLineStatus,sRemark",
                        H.iItemId, iLineId, iOrderId, H.iLineType, add.iReservationLineId, add.iExtraId, add.iQty, add.cPrice, add.iLineStatus, add.sRemark);
                }
                foreach (int iLineId in wsRes.lstLinesToDelete)
                    Put("Reservations", 2, "iItemId,iLineId,iLineStatus", H.iItemId, iLineId, (short)0);
                foreach (int iLineId in wsRes.lstExtrasToDelete)
                    Put("Adds", 2, "iItemId,iLineId,iLineStatus", H.iItemId, iLineId, (short)0);
                Response.iOrderId = iOrderId;
            }
            return Response;
        }

        public int InsUpd_AddsLinesLines(short iItemId, int iAddsLineId, short iLineType, short iLineId, int iValue, string sValue, int iInvoiceId)
        {
            return Put("AddsLinesLines", 4, "iItemId,iAddsLineId,iLineType,iLineId,iValue,sValue,iInvoiceId", iItemId, iAddsLineId, iLineType, iLineId, iValue, sValue, iInvoiceId);
        }

        public int InsUpdAddsMealsTiming(short iItemId, int iAddsLineId, DateTime dtDate, short iAdults, short iChilds)
        {
            return Put("AddsMealsTiming", 3, "iItemId,iAddsLineId,dtDate,iAdults,iChilds", iItemId, iAddsLineId, dtDate, iAdults, iChilds);
        }

        public int ReplByLocal_Activity(short iItemId, int iAddsLineId, short iIndex, short iActivityItemId, short iActivityId, DateTime dtStart, DateTime dtEnd,
            short iQty, short iStatus, int iTreatId, short iWorkerId, short iRoomStatus)
        {
            return Put("Activities", 3, "iItemId,iAddsLineId,iIndex,iActivityItemId,iActivityId,dtStart,dtEnd,iQty,iStatus,iTreatId,iWorkerId,iRoomStatus",
                iItemId, iAddsLineId, iIndex, iActivityItemId, iActivityId, dtStart, dtEnd, iQty, iStatus, iTreatId, iWorkerId, iRoomStatus);
        }

        public int InsUpdActivityType(short iItemId, short iActivityId, string sDesc, short iDeptId, bool bActive, short iType, short iQty, short iSort, short iDefaultCleanId)
        {
            return Put("ActivitiesTypes", 2, "iItemId,iActivityId,sDesc,iDeptId,bActive,iType,iQty,iSort,iDefaultCleanId",
                iItemId, iActivityId, sDesc, iDeptId, bActive, iType, iQty, iSort, iDefaultCleanId);
        }

        public int InsUpdActivitiesJoinExtras(short iItemId, short iActivityItemId, short iActivityId, short iExtraItemId, short iExtraId, bool bStatus)
        {
            return Put("ActivitiesJoinExtras", 4, "iActivityItemId,iActivityId,iExtraItemId,iExtraId,iItemId,bStatus",
                iActivityItemId, iActivityId, iExtraItemId, iExtraId, iItemId, bStatus);
        }

        public int InsUpdActvTreatTypes(short iItemId, int iTreatId, short iDeptId, string sDesc, bool bActive, string sColor)
        {
            return Put("ActvTreatTypes", 2, "iItemId,iTreatId,iDeptId,sDesc,bActive,sColor", iItemId, iTreatId, iDeptId, sDesc, bActive, sColor);
        }

        public int InsUpdServiceWorkers(short iItemId, short iWorkerId, string sName, string sEMailAdd, string sTel1, short iWorkerType, int iTreats,
            bool bActive, string sColor, string sUniqeBarcode)
        {
            return Put("ServiceWorkers", 2, "iItemId,iWorkerId,sName,sEMailAdd,sTel1,iWorkerType,iTreats,bActive,sColor,sUniqeBarcode",
                iItemId, iWorkerId, sName, sEMailAdd, sTel1, iWorkerType, iTreats, bActive, sColor, sUniqeBarcode);
        }

        /// <summary>Sets the paid mark of the lines aLineIds of the order (all its lines where none are named): paid where sMark is "HasInvoices".</summary>
        public int Res_Mark_Paid(short iItemId, string sMark, int iOrderId, int iReservationsLineId, int[] aLineIds)
        {
            int iCount = 0;
            lock (_oLock)
            {
                foreach (DataRow dr in Rows("Reservations", "iItemId,iOrderId", iItemId, iOrderId))
                    if ((aLineIds == null || aLineIds.Length == 0) ? (iReservationsLineId <= 0 || Convert.ToInt32(dr["iLineId"]) == iReservationsLineId)
                        : Array.IndexOf(aLineIds, Convert.ToInt32(dr["iLineId"])) >= 0)
                    {
                        Put("Reservations", 2, "iItemId,iLineId,bPaid", iItemId, Convert.ToInt32(dr["iLineId"]), sMark == "HasInvoices");
                        iCount++;
                    }
            }
            return iCount + 1;
        }
        #endregion

        #region invoices
        /// <summary>How many invoices of iItemId the service holds.</summary>
        public int InvoiceCount(short iItemId)
        {
            lock (_oLock)
                return Rows("InvoiceHeader", "iItemId", iItemId).Count;
        }

        /// <summary>Stores the header of an invoice made off line; answers the number that the service gives it.</summary>
        public int InsInvoiceHeader(short iItemId, short iResItemId, short iHPIndex, short iInvoiceType, int iClientId, decimal cAmount, decimal cVat,
            decimal cDiscount, decimal cAdvance, int iOrderId, short iRoomId, string sRemark, short iCurrency, decimal cExchangeRate, short iTenderCurrency,
            bool bClientNoVat, DateTime dtCreated, bool bPriceWithNoVat, bool bLocationHeadOffice, decimal cNikuyMasBaMakor, DateTime dtPayment,
            DateTime dtValue, string sInvFixedDetails, int iReservationsLineId, short iCashRegistrNo, short iAttribution)
        {
            lock (_oLock)
            {
                int iInvoiceInternalKey = Max("InvoiceHeader", "iInvoiceInternalKey", iItemId) + 1;
                return Put("InvoiceHeader", 2, "iItemId,iInvoiceInternalKey,iResItemId,iHPIndex,iInvoiceType,iClientId,cAmount,cVat,cDiscount,cAdvance,iOrderId,iRoomId,sRemark,iCurrency,cExchangeRate,iTenderCurrency,bClientNoVat,dtCreated,bPriceWithNoVat,bLocationHeadOffice,cNikuyMasBaMakor,dtPayment,dtValue,sInvFixedDetails,iReservationsLineId,iCashRegistrNo,iAttribution",
                    iItemId, iInvoiceInternalKey, iResItemId, iHPIndex, iInvoiceType, iClientId, cAmount, cVat, cDiscount, cAdvance, iOrderId, iRoomId, sRemark,
                    iCurrency, cExchangeRate, iTenderCurrency, bClientNoVat, dtCreated, bPriceWithNoVat, bLocationHeadOffice, cNikuyMasBaMakor, dtPayment,
                    dtValue, sInvFixedDetails, iReservationsLineId, iCashRegistrNo, iAttribution);
            }
        }

        public bool InsInvoiceLines(short iItemId, short iResItemId, int iInvoiceInternalKey, int iIndex, string sDesc, decimal cAmount, short iQty,
            decimal cUnitPrice, decimal cDiscount, int iRefId, int iRefId2, short iRefType, short iBaseDocType, int iBaseDocId, short iTaxDealType,
            short iRefRoomId, int iItemInternalKey, short iCurrency, decimal cExchangeRate, decimal cVat)
        {
            return Put("InvoiceLines", 3, "iItemId,iInvoiceInternalKey,iIndex,iResItemId,sDesc,cAmount,iQty,cUnitPrice,cDiscount,iRefId,iRefId2,iRefType,iBaseDocType,iBaseDocId,iTaxDealType,iRefRoomId,iItemInternalKey,iCurrency,cExchangeRate,cVat",
                iItemId, iInvoiceInternalKey, iIndex, iResItemId, sDesc, cAmount, iQty, cUnitPrice, cDiscount, iRefId, iRefId2, iRefType, iBaseDocType, iBaseDocId,
                iTaxDealType, iRefRoomId, iItemInternalKey, iCurrency, cExchangeRate, cVat) >= 0;
        }

        public bool InsInvoiceTender(short iItemId, int iInvoiceInternalKey, int iIndex, short iTenderId, decimal cAmount, string sDetails, short iCurrency, decimal cExchangeRate)
        {
            return Put("InvoiceTender", 3, "iItemId,iInvoiceInternalKey,iIndex,iTenderId,cAmount,sDetails,iCurrency,cExchangeRate",
                iItemId, iInvoiceInternalKey, iIndex, iTenderId, cAmount, sDetails, iCurrency, cExchangeRate) >= 0;
        }

        /// <summary>
        /// Closes the transfer of an invoice made off line: its number and marks; -99 where the service did not get
        /// as many lines and tenders as the station sent.
        /// </summary>
        public int InsInvoice_OffLineToOnLine(short iItemId, short iInvoiceType, int iInvoiceId, int iOffLineInternalKey, bool bStatus, bool bPrint,
            int iInvoiceInternalKey, short iLines, short iTenders)
        {
            lock (_oLock)
            {
                if (Rows("InvoiceLines", "iItemId,iInvoiceInternalKey", iItemId, iInvoiceInternalKey).Count != iLines
                    || Rows("InvoiceTender", "iItemId,iInvoiceInternalKey", iItemId, iInvoiceInternalKey).Count != iTenders)
                    return -99;
                return Put("InvoiceHeader", 2, "iItemId,iInvoiceInternalKey,iInvoiceType,iInvoiceId,bStatus,bPrint",
                    iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, bStatus, bPrint);
            }
        }

        public bool InvoiceJoin_InsUpdLine(short iItemId, int iLineId, int iBaseInvInternalKey, int iInvInternalKey, decimal cAmount)
        {
            return Put("InvoiceJoin", 2, "iItemId,iLineId,iBaseInvInternalKey,iInvInternalKey,cInvAmount", iItemId, iLineId, iBaseInvInternalKey, iInvInternalKey, cAmount) >= 0;
        }
        #endregion

        #region a property's settings and lists
        public bool InsUpdItemParam(short iItemId, string sParam, string sValue)
        {
            return Put("Params", 2, "iItemId,sParam,sValue", iItemId, sParam, sValue) > 0;
        }

        public bool InsUpdItemParamLong(short iItemId, short iLang, string sParam, string sValue)
        {
            return Put("ParamsLong", 3, "iItemId,iLang,sParam,sValue", iItemId, iLang, sParam, sValue) > 0;
        }

        public int SetLangName(short iItemId, short iLangQt, short iLang, int iRefId, string sName)
        {
            return Put("LangNames", 4, "iItemId,iLangQt,iLang,iRefId,sName", iItemId, iLangQt, iLang, iRefId, sName);
        }

        public int InsUpdItemPrice(short iItemId, int iLineId, int iSubItemId, short iPriceLevel, decimal cWeekEnd, decimal cMidWeek, decimal cOneNightMidWeek,
            decimal cOneNightWeekend, short iAdultsIncInPrice, decimal cAddAdult, decimal cAddAdult_Weekend, decimal cChild, decimal cChild_Weekend, decimal cInfant,
            decimal cSingle_MidWeek, decimal cSingle_WeekEnd, decimal cSingle_MidWeek_OneNight, decimal cSingle_WeekEnd_OneNight, decimal cDailyRes_Single,
            decimal cDailyRes, int iUpdateBy, DateTime dtStart, DateTime dtEnd, bool bActive, bool bHolidayPriceList, short iCurrency, short iBoardBase,
            decimal cSecondExtraAdult_MidWeek, decimal cSecondExtraAdult_Weekend, decimal cSaparateRoom_3Childs, decimal cSaparateRoom_3Childs_Weekend)
        {
            return Put("ItemPrice", 2, "iItemId,iLineId,iSubItemId,iPriceLevel,cWeekEnd,cMidWeek,cOneNightMidWeek,cOneNightWeekend,iAdultsIncInPrice,cAddAdult,cAddAdult_Weekend,cChild,cChild_Weekend,cInfant,cSingle_MidWeek,cSingle_WeekEnd,cSingle_MidWeek_OneNight,cSingle_WeekEnd_OneNight,cDailyRes_Single,cDailyRes,iUpdateBy,dtStart,dtEnd,bActive,bHolidayPriceList,iCurrency,iBoardBase,cSecondExtraAdult_MidWeek,cSecondExtraAdult_Weekend,cSaparateRoom_3Childs,cSaparateRoom_3Childs_Weekend",
                iItemId, iLineId, iSubItemId, iPriceLevel, cWeekEnd, cMidWeek, cOneNightMidWeek, cOneNightWeekend, iAdultsIncInPrice, cAddAdult, cAddAdult_Weekend,
                cChild, cChild_Weekend, cInfant, cSingle_MidWeek, cSingle_WeekEnd, cSingle_MidWeek_OneNight, cSingle_WeekEnd_OneNight, cDailyRes_Single, cDailyRes,
                iUpdateBy, dtStart, dtEnd, bActive, bHolidayPriceList, iCurrency, iBoardBase, cSecondExtraAdult_MidWeek, cSecondExtraAdult_Weekend,
                cSaparateRoom_3Childs, cSaparateRoom_3Childs_Weekend);
        }

        public int InsUpdPriceLevels(short iItemId, short iPriceLevel, bool bActive, string sDesc, bool bBreakFastInclude, bool bLunchInclude, bool bDinnerInclude,
            int iBoardBases, bool bVirtual, string sParams)
        {
            return Put("PriceLevels", 2, "iItemId,iPriceLevel,bActive,sDesc,bBreakFastInclude,bLunchInclude,bDinnerInclude,iBoardBases,bVirtual,sParams",
                iItemId, iPriceLevel, bActive, sDesc, bBreakFastInclude, bLunchInclude, bDinnerInclude, iBoardBases, bVirtual, sParams);
        }

        public int InsUpdPriceLevels_BetweenDates(short iItemId, int iLineId, short iPriceLevel, DateTime dtStart, DateTime dtEnd, bool bActive)
        {
            lock (_oLock)
            {
                if (iLineId <= 0)
                    iLineId = Max("PriceLevels_BetweenDates", "iLineId", iItemId) + 1;
                return Put("PriceLevels_BetweenDates", 2, "iItemId,iLineId,iPriceLevel,dtStart,dtEnd,bActive", iItemId, iLineId, iPriceLevel, dtStart, dtEnd, bActive);
            }
        }

        public int InsUpdAgents(short iItemId, short iAgentId, short iAgentType, int iClientId, decimal cAgent, short iPriceLevel)
        {
            return Put("Agents", 2, "iItemId,iAgentId,iAgentType,iClientId,cAgent,iPriceLevel", iItemId, iAgentId, iAgentType, iClientId, cAgent, iPriceLevel);
        }

        public int InsUpdExtra(short iItemId, short iExtraId, short iExtraType, string sDesc, short iDebitType, decimal cPrice, decimal cChildPrice, bool bActive,
            decimal cCost, bool bCostOnly, decimal cPropertyOwnerPercent, short iActivityDefaultDuiration, bool bCPI, bool bTuristNoVat, string sCookOptions)
        {
            return Put("ItemExtrasPriceList", 2, "iItemId,iExtraId,iExtraType,sDesc,iDebitType,cPrice,cChildPrice,bActive,cCost,bCostOnly,cPropertyOwnerPercent,iActivityDefaultDuiration,bCPI,bTuristNoVat,sCookOptions",
                iItemId, iExtraId, iExtraType, sDesc, iDebitType, cPrice, cChildPrice, bActive, cCost, bCostOnly, cPropertyOwnerPercent, iActivityDefaultDuiration, bCPI, bTuristNoVat, sCookOptions);
        }

        public int InsUpdItemBarcode(short iItemId, string sItemInternalCode, string sCode, string sCode2)
        {
            return Put("ItemBarcodes", 2, "iItemId,sItemInternalCode,sCode,sCode2", iItemId, sItemInternalCode, sCode, sCode2);
        }

        public int InsUpdSIRoom(short iItemId, int iSubItemId, short iRoomId, string sRoomName, short iSort, short iBlockSort, decimal cPropertyOwnerPercent,
            decimal cManagementFee, DateTime dtCreated, DateTime dtEnd)
        {
            return Put("tblSIRoomsNames", 3, "iItemId,iSubItemId,iRoomId,sRoomName,iSort,iBlockSort,cPropertyOwnerPercent,cManagementFee,dtCreated,dtEnd",
                iItemId, iSubItemId, iRoomId, sRoomName, iSort, iBlockSort, cPropertyOwnerPercent, cManagementFee, dtCreated, dtEnd);
        }

        public int InsUpdResTerm(short iItemId, short iLang, short iLineId, string sText)
        {
            return Put("ResTerms", 3, "iItemId,iLang,iLineId,sText", iItemId, iLang, iLineId, sText);
        }

        /// <summary>Stores a line that belongs to a property; a line without a number gets the next of its property. Answers its number.</summary>
        private int PutLine(string sTable, short iItemId, int iLineId, string sCols, params object[] aValues)
        {
            lock (_oLock)
            {
                if (iLineId <= 0)
                    iLineId = Max(sTable, "iLineId", iItemId) + 1;
                object[] aAll = new object[aValues.Length + 2];
                aAll[0] = iItemId;
                aAll[1] = iLineId;
                aValues.CopyTo(aAll, 2);
                return Put(sTable, 2, "iItemId,iLineId," + sCols, aAll);
            }
        }

        public int InsUpdRoomMaintenance(short iItemId, int iLineId, short iRoomId, string sDesc, int iOrderId, DateTime dtStart, DateTime dtEnd, DateTime dtCreated,
            bool bStatus, bool bDeleted)
        {
            return PutLine("RoomMaintenance", iItemId, iLineId, "iRoomId,sDesc,iOrderId,dtStart,dtEnd,dtCreated,bStatus,bDeleted",
                iRoomId, sDesc, iOrderId, dtStart, dtEnd, dtCreated, bStatus, bDeleted);
        }

        public int InsUpdRoomInfo(short iItemId, int iLineId, short iRoomId, short iLineType, string sValue, bool bBold, bool bDeleted)
        {
            return PutLine("RoomInfo", iItemId, iLineId, "iRoomId,iLineType,sValue,bBold,bDeleted", iRoomId, iLineType, sValue, bBold, bDeleted);
        }

        public int InsUpdCleanType(short iItemId, int iCleanId, string sDesc, string sShortDesc, bool bCheckIn, bool bCheckOut, bool bDaily)
        {
            return Put("CleanTypes", 2, "iItemId,iCleanId,sDesc,sShortDesc,bCheckIn,bCheckOut,bDaily", iItemId, iCleanId, sDesc, sShortDesc, bCheckIn, bCheckOut, bDaily);
        }

        public int InsUpdRoomsCleanTime(short iItemId, short iRefType, int iSubItemId, short iRoomId, int iCleanId, decimal dTime)
        {
            return Put("RoomsCleanTime", 5, "iItemId,iRefType,iSubItemId,iRoomId,iCleanId,dTime", iItemId, iRefType, iSubItemId, iRoomId, iCleanId, dTime);
        }

        public int InsUpdCleaning(short iItemId, int iCleaningId, short iCleanId, int iOrderId, short iRoomId, int iTimingType, int iTimingTypeValue, DateTime dtDate, short iLineStatus)
        {
            return Put("Cleanings", 2, "iItemId,iCleaningId,iCleanId,iOrderId,iRoomId,iTimingType,iTimingTypeValue,dtDate,iLineStatus",
                iItemId, iCleaningId, iCleanId, iOrderId, iRoomId, iTimingType, iTimingTypeValue, dtDate, iLineStatus);
        }

        public int ReplByLocalCleaningsLines(short iItemId, int iLineId, short iRefType, bool bManualSched, short iRoomId, int iRefLineId, DateTime dtDate,
            short iCleanId, int iServiceWorker, short iLineStatus)
        {
            return Put("CleaningsLines", 2, "iItemId,iLineId,iRefType,bManualSched,iRoomId,iRefLineId,dtDate,iCleanId,iServiceWorker,iLineStatus",
                iItemId, iLineId, iRefType, bManualSched, iRoomId, iRefLineId, dtDate, iCleanId, iServiceWorker, iLineStatus);
        }

        public int InsDeposit(short iItemId, short iResItemId, short iDepositId, short iLineStatus, DateTime dtDate, int iUpdateBy, short iHPIndex)
        {
            return Put("Deposits", 2, "iItemId,iDepositId,iResItemId,iLineStatus,dtDate,iUpdateBy,iHPIndex", iItemId, iDepositId, iResItemId, iLineStatus, dtDate, iUpdateBy, iHPIndex);
        }

        public int UpdDepositLine(short iItemId, short iDepositId, int iLineId, int iInvoiceTenderLineId)
        {
            return Put("DepositsLines", 3, "iItemId,iDepositId,iLineId,iInvoiceTenderLineId", iItemId, iDepositId, iLineId, iInvoiceTenderLineId);
        }

        public int InsUpdHoliday(short iItemId, short iLineId, string sDesc, DateTime dtStart, DateTime dtEnd)
        {
            return Put("Holidays", 2, "iItemId,iLineId,sDesc,dtStart,dtEnd", iItemId, iLineId, sDesc, dtStart, dtEnd);
        }

        public int InsUpdCouponTypes(short iItemId, short iCouponId, int iCouponCompanyId, string sDesc, decimal cCouponValue, bool bMyCoupon, bool bActive,
            short iCouponType, int iFlag, string sCouponCode, DateTime dtStart, DateTime dtEnd)
        {
            return Put("CouponTypes", 2, "iItemId,iCouponId,iCouponCompanyId,sDesc,cCouponValue,bMyCoupon,bActive,iCouponType,iFlag,sCouponCode,dtStart,dtEnd",
                iItemId, iCouponId, iCouponCompanyId, sDesc, cCouponValue, bMyCoupon, bActive, iCouponType, iFlag, sCouponCode, dtStart, dtEnd);
        }

        public int InsUpdUsers(short iItemId, int iUserId, string sFullName, string sUserName, string sUserPwd, short iPermission, bool bActive,
            string sEMaillAdd, short iBranchItemId, string sTel1, bool bMidaliaNewsLetter)
        {
            return Put("Users", 2, "iItemId,iUserId,sFullName,sUserName,sUserPwd,iPermission,bActive,sEMaillAdd,iBranchItemId,sTel1,bMidaliaNewsLetter",
                iItemId, iUserId, sFullName, sUserName, sUserPwd, iPermission, bActive, sEMaillAdd, iBranchItemId, sTel1, bMidaliaNewsLetter);
        }

        public int InsUpdExpenseType(short iItemId, short iExpenseId, string sDesc, short iExpenseType, decimal cPartiality, decimal cDepreciation, decimal cVatPartiality)
        {
            return Put("ExpensesTypes", 2, "iItemId,iExpenseId,sDesc,iExpenseType,cPartiality,cDepreciation,cVatPartiality",
                iItemId, iExpenseId, sDesc, iExpenseType, cPartiality, cDepreciation, cVatPartiality);
        }

        public int InsUpdExpense(short iItemId, int iLineId, int iSubItemId, short iRoomId, int iParentLineId, bool bHasChilds, short iExpenseId, DateTime dtCreated,
            DateTime dtValue, decimal cInputAmount, decimal cAmountNoVat, decimal cVat, decimal cAmount)
        {
            return PutLine("tblExpenses", iItemId, iLineId, "iSubItemId,iRoomId,iParentLineId,bHasChilds,iExpenseId,dtCreated,dtValue,cInputAmount,cAmountNoVat,cVat,cAmount",
                iSubItemId, iRoomId, iParentLineId, bHasChilds, iExpenseId, dtCreated, dtValue, cInputAmount, cAmountNoVat, cVat, cAmount);
        }

        /// <summary>Stores a client status; one without a number gets the next of its property. Answers its number.</summary>
        public int InsUpdClientStatusType(short iItemId, int iStatusId, string sDesc)
        {
            lock (_oLock)
            {
                if (iStatusId <= 0)
                    iStatusId = Max("ClientStatusTypes", "iStatusId", iItemId) + 1;
                return Put("ClientStatusTypes", 2, "iItemId,iStatusId,sDesc", iItemId, iStatusId, sDesc);
            }
        }

        public int InsUpdTblStatus(short iItemId, string sTblName, short iStatusId, string sDesc)
        {
            return Put("tblStatus", 3, "iItemId,sTblName,iStatusId,sDesc", iItemId, sTblName, iStatusId, sDesc);
        }

        public int InsUpdMarketingHeader(short iItemId, int iLineId, bool bDeleted, short iAdvertiserId, int iClientId, int iContactId, short iMarketingStatus,
            string sDesc, short iClerkId)
        {
            return PutLine("MarketingHeader", iItemId, iLineId, "bDeleted,iAdvertiserId,iClientId,iContactId,iMarketingStatus,sDesc,iClerkId",
                bDeleted, iAdvertiserId, iClientId, iContactId, iMarketingStatus, sDesc, iClerkId);
        }

        public int InsUpdMarketingLines(short iItemId, int iLineId, int iHeaderLineId, int iClerkId, short iStatus, short iNextStatus, string sSummary,
            DateTime dtStatus, DateTime dtNextStatus, short iLineType)
        {
            return PutLine("MarketingLines", iItemId, iLineId, "iHeaderLineId,iClerkId,iStatus,iNextStatus,sSummary,dtStatus,dtNextStatus,iLineType",
                iHeaderLineId, iClerkId, iStatus, iNextStatus, sSummary, dtStatus, dtNextStatus, iLineType);
        }

        public int InsUpdTaxSettings(short iItemId, short iLineId, string sDesc, decimal cTax, bool bIncInPrice, bool bRoomRate, bool bServicies)
        {
            return PutLine("TaxSettings", iItemId, iLineId, "sDesc,cTax,bIncInPrice,bRoomRate,bServicies", sDesc, cTax, bIncInPrice, bRoomRate, bServicies);
        }

        /// <summary>Stores a currency; one without a number gets the next of its property, from 11 on. Answers its number.</summary>
        public int InsUpdCurrency(short iItemId, short iCurrencyId, string sShortDesc, string sCountryName, string sCurrencySymbol)
        {
            lock (_oLock)
            {
                if (iCurrencyId <= 0)
                    iCurrencyId = (short)(Math.Max(Max("Currencies", "iCurrencyId", iItemId), 10) + 1);
                return Put("Currencies", 2, "iItemId,iCurrencyId,sShortDesc,sCountryName,sCurrencySymbol", iItemId, iCurrencyId, sShortDesc, sCountryName, sCurrencySymbol);
            }
        }

        public int InsUpdTblJoin(short iItemId, short iJoinType, int iLeftId, int iRightId, bool bActive, string sText)
        {
            return Put("tblJoins", 4, "iItemId,iJoinType,iLeftId,iRightId,bActive,sText", iItemId, iJoinType, iLeftId, iRightId, bActive, sText);
        }

        public int InsUpdTblText(short iItemId, short iRefType, int iRefId, string sText)
        {
            return Put("tblTexts", 3, "iItemId,iRefType,iRefId,sText", iItemId, iRefType, iRefId, sText);
        }

        public int InsUpdTblRemark(short iItemId, short iRefType, int iRefId, string sRemark)
        {
            return Put("tblRemarks", 3, "iItemId,iRefType,iRefId,sRemark", iItemId, iRefType, iRefId, sRemark);
        }

        public int InsUpdWorkersScheduler(short iItemId, int iLineId, int iWorkerId, bool bActive, DateTime dtStart, DateTime dtEnd)
        {
            return PutLine("WorkersScheduler", iItemId, iLineId, "iWorkerId,bActive,dtStart,dtEnd", iWorkerId, bActive, dtStart, dtEnd);
        }

        public int InsUpdPackageHeader(short iItemId, short iPackageId, short iExtraId, bool bWithLina, bool bActive, decimal cRoomPrice, bool bDynamic, bool bVirtual)
        {
            return Put("PackageHeader", 2, "iItemId,iPackageId,iExtraId,bWithLina,bActive,cRoomPrice,bDynamic,bVirtual",
                iItemId, iPackageId, iExtraId, bWithLina, bActive, cRoomPrice, bDynamic, bVirtual);
        }

        public int InsUpdPackageLine(short iItemId, short iPackageId, short iIndex, short iExtraId, short iQty, decimal cPrice, bool bActive)
        {
            return Put("PackageLines", 3, "iItemId,iPackageId,iIndex,iExtraId,iQty,cPrice,bActive", iItemId, iPackageId, iIndex, iExtraId, iQty, cPrice, bActive);
        }

        public int InsUpdRoomingList(short iItemId, int iReservationsLineId, string sClientName, bool bStaff, short iNoVat)
        {
            return Put("RoomingList", 3, "iItemId,iReservationsLineId,sClientName,bStaff,iNoVat", iItemId, iReservationsLineId, sClientName, bStaff, iNoVat);
        }

        public int InsUpdRestTable(short iItemId, short iTableId, string sValue)
        {
            return Put("RestaurantTblsStatus", 2, "iItemId,iTableId,sValue", iItemId, iTableId, sValue);
        }
        #endregion
        #region coupons: the series (header), its coupons (lines, a new one takes the next internal key) and what each gives (lines lines)
        public int InsUpdCouponHeader(short iItemId, short iSeriesId, short iCouponId, string sCouponSerialNoStart, short iQty, DateTime dtValidStart, DateTime dtValidEnd,
            decimal cValue, short iStatus, int iUpdateBy, int iClientId, bool bRandomCouponNumbers, bool bDynamicSeries)
        {
            if (iSeriesId == 0)
                iSeriesId = (short)(Max("CouponHeader", "iSeriesId", iItemId) + 1);
            Put("CouponHeader", 2, "iItemId,iSeriesId,iCouponId,sCouponSerialNoStart,iQty,dtValidStart,dtValidEnd,cValue,iUpdateBy,bDynamicSeries",
                iItemId, iSeriesId, iCouponId, sCouponSerialNoStart, iQty, dtValidStart, dtValidEnd, cValue, iUpdateBy, bDynamicSeries);
            if (!bRandomCouponNumbers && !bDynamicSeries)
            {
                int iFirstNo = 0;
                int.TryParse(sCouponSerialNoStart, out iFirstNo);
                for (int i = 0; i < iQty; i++)
                    InsUpdCouponLines(iItemId, iSeriesId, iCouponId, 0, (iFirstNo + i).ToString(), iStatus, cValue, iClientId, dtValidEnd, dt.Now(), iUpdateBy);
            }
            return iSeriesId;
        }

        public int InsUpdCouponLines(short iItemId, short iSeriesId, short iCouponId, int iCouponInternalKey, string sCouponNo, short iStatus, decimal cValue,
            int iGuestClientId, DateTime dtValidEnd, DateTime dtCreated, int iCreatedBy)
        {
            if (iCouponInternalKey == 0)
                iCouponInternalKey = Max("CouponLines", "iCouponInternalKey", iItemId) + 1;
            return Put("CouponLines", 2, "iItemId,iCouponInternalKey,iSeriesId,iCouponId,sCouponNo,iStatus,cValue,iGuestClientId,dtValidEnd,dtCreated,iCreatedBy",
                iItemId, iCouponInternalKey, iSeriesId, iCouponId, sCouponNo, iStatus, cValue, iGuestClientId, dtValidEnd, dtCreated, iCreatedBy);
        }

        public int InsUpdCouponLinesLines(short iItemId, int iCouponInternalKey, short iIndex, short iExtraItemId, short iExtraId, short iQty,
            bool bIsPackageHeader, bool bPackageWithLina, bool bIsPackageLine)
        {
            return Put("CouponLinesLines", 3, "iItemId,iCouponInternalKey,iIndex,iExtraItemId,iExtraId,iQty,bIsPackageHeader,bPackageWithLina,bIsPackageLine",
                iItemId, iCouponInternalKey, iIndex, iExtraItemId, iExtraId, iQty, bIsPackageHeader, bPackageWithLina, bIsPackageLine) >= 0 ? 1 : 0;
        }

        /// <summary>Gives the coupon to its client (iStatus 1); 0 where the store has no such coupon.</summary>
        public int ActivateDynamicCoupon(short iItemId, int iCouponInternalKey, int iClientId, int iInvoiceInternalKey)
        {
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables["CouponLines"];
                for (int i = 0; tbl != null && i < tbl.Rows.Count; i++)
                    if (Convert.ToString(tbl.Rows[i]["iItemId"], CultureInfo.InvariantCulture) == iItemId.ToString() && Convert.ToInt32(tbl.Rows[i]["iCouponInternalKey"]) == iCouponInternalKey)
                    {
                        if (!tbl.Columns.Contains("iClientId"))
                            tbl.Columns.Add("iClientId", typeof(int));
                        tbl.Rows[i]["iStatus"] = (short)1;
                        tbl.Rows[i]["iClientId"] = iClientId;
                        tbl.Rows[i]["dtRepl"] = dt.Now();
                        return 1;
                    }
            }
            return 0;
        }
        #endregion
        #region advertisers (a new one takes the next number of its property)
        public short InsUpdAdvertiser(short iItemId, short iAdvertiserId, string sDesc, bool bActive)
        {
            lock (_oLock)
            {
                if (iAdvertiserId <= 0)
                    iAdvertiserId = (short)(Max("Advertisers", "iAdvertiserId", iItemId) + 1);
                return (short)Put("Advertisers", 2, "iItemId,iAdvertiserId,sDesc,bActive", iItemId, iAdvertiserId, sDesc, bActive);
            }
        }
        #endregion
    }
}
