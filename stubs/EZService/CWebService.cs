// Stand-in for the maker's online service (EZdb.CWebService), which can't be had: no network. It keeps what is sent to it
// in a store of its own, in memory (the reservation lines that a client station moves, splits and joins); sign-in and the
// licence always refuse. README: "Stand-ins".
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

        private CInfoToken _Token;

        public CWebService(CInfoToken a_Token)
        {
            _Token = a_Token;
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
                return oFirst.iLineId;
            }
        }
    
        private static readonly object _oLock = new object();
        private static readonly System.Data.DataSet _dsStore = new System.Data.DataSet("Service");

        #region the store of the boards' rows: a table a kind of row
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
                DataRow dr = null;
                foreach (DataRow drRow in tbl.Rows)
                    if (Same(drRow, asCols, aValues, iKeys))
                        dr = drRow;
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

        private static bool Same(DataRow dr, string[] asCols, object[] aValues, int iKeys)
        {
            for (int i = 0; i < iKeys; i++)
                if (!dr.Table.Columns.Contains(asCols[i]) ||
                    Convert.ToString(dr[asCols[i]], CultureInfo.InvariantCulture) != Convert.ToString(aValues[i], CultureInfo.InvariantCulture))
                    return false;
            return true;
        }

        /// <summary>The greatest value of sCol in the rows of sTable of iItemId; 0 where there is none.</summary>
        private static int Max(string sTable, string sCol, short iItemId)
        {
            int iMax = 0;
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTable];
                for (int i = 0; tbl != null && i < tbl.Rows.Count; i++)
                    if (Convert.ToString(tbl.Rows[i]["iItemId"], CultureInfo.InvariantCulture) == iItemId.ToString() && !tbl.Rows[i].IsNull(sCol))
                        iMax = Math.Max(iMax, Convert.ToInt32(tbl.Rows[i][sCol]));
            }
            return iMax;
        }
        #endregion
        #region boards: currencies, price levels by dates, the workers' shifts (a new line takes the next number)
        public int InsUpdCurrency(short iItemId, short iCurrencyId, string sShortDesc, string sCountryName, string sCurrencySymbol)
        {
            if (iCurrencyId == 0)
                iCurrencyId = (short)Math.Max(11, Max("Currencies", "iCurrencyId", iItemId) + 1);
            return Put("Currencies", 2, "iItemId,iCurrencyId,sShortDesc,sCountryName,sCurrencySymbol", iItemId, iCurrencyId, sShortDesc, sCountryName, sCurrencySymbol);
        }

        public int InsUpdPriceLevels_BetweenDates(short iItemId, int iLineId, short iPriceLevel, DateTime dtStart, DateTime dtEnd, bool bActive)
        {
            if (iLineId == 0)
                iLineId = Max("PriceLevels_BetweenDates", "iLineId", iItemId) + 1;
            return Put("PriceLevels_BetweenDates", 2, "iItemId,iLineId,iPriceLevel,dtStart,dtEnd,bActive", iItemId, iLineId, iPriceLevel, dtStart, dtEnd, bActive);
        }

        public int InsUpdWorkersScheduler(short iItemId, int iLineId, int iWorkerId, bool bActive, DateTime dtStart, DateTime dtEnd)
        {
            if (iLineId == 0)
                iLineId = Max("WorkersScheduler", "iLineId", iItemId) + 1;
            return Put("WorkersScheduler", 2, "iItemId,iLineId,iWorkerId,bActive,dtStart,dtEnd", iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd);
        }

        /// <summary>A text of an entity (tblTexts), kept by iItemId, iRefType and iRefId.</summary>
        public int InsUpdTblText(short iItemId, short iRefType, int iRefId, string sText)
        {
            return Put("tblTexts", 3, "iItemId,iRefType,iRefId,sText", iItemId, iRefType, iRefId, sText) > 0 ? 1 : 0;
        }

        /// <summary>The rows of sTblName that the store holds, changed since sdtStart; no table where it holds none.</summary>
        public DataSet dstblRepl(string sTblName, string sdtStart, int iClientVer)
        {
            DataSet dsRes = new DataSet();
            DateTime dtSince;
            if (!DateTime.TryParse(sdtStart, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtSince))
                dtSince = DateTime.MinValue;
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTblName];
                if (tbl != null)
                {
                    DataTable tblRes = tbl.Clone();
                    foreach (DataRow dr in tbl.Rows)
                        if ((DateTime)dr["dtRepl"] >= dtSince)
                            tblRes.ImportRow(dr);
                    dsRes.Tables.Add(tblRes);
                }
            }
            return dsRes;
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
