using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>
    /// Replication of a station with the online service: sends the reservation lines changed since the last
    /// replication (Reservations.dtUpdate) to the service's store of lines, and brings into the station's database
    /// what the service holds of its properties: the rows of each replicated table changed since the station's last
    /// replication (Params dtLastRepl), inserted or updated by key. bStatus tells whether it went through.
    /// </summary>
    public class CReplicator
    {
        private CInfoToken _Token;
        private Form _Frm;
        private int _iOrderId;

        /// <summary>Whether the last replication succeeded.</summary>
        public bool bStatus;
        /// <summary>Whether it brought rows.</summary>
        public bool bNeedRepl;

        // the tables that stations replicate, with the columns that key a row
        private static readonly string[,] _aTables = {
            { "Clients", "iItemId,iClientId" }, { "Orders", "iItemId,iOrderId,iLineType" }, { "Reservations", "iItemId,iLineId" },
            { "ResLinesLines", "iItemId,iReservationLineId,iLineType,iLineId" }, { "Adds", "iItemId,iLineId" },
            { "AddsLinesLines", "iItemId,iAddsLineId,iLineType,iLineId" }, { "AddsMealsTiming", "iItemId,iAddsLineId,dtDate" },
            { "Activities", "iItemId,iAddsLineId,iIndex" }, { "ActivitiesTypes", "iItemId,iActivityId" },
            { "ActivitiesJoinExtras", "iActivityItemId,iActivityId,iExtraItemId,iExtraId" }, { "ActvTreatTypes", "iItemId,iTreatId" },
            { "ServiceWorkers", "iItemId,iWorkerId" }, { "InvoiceHeader", "iItemId,iInvoiceInternalKey" },
            { "InvoiceLines", "iItemId,iInvoiceInternalKey,iIndex" }, { "InvoiceTender", "iItemId,iInvoiceInternalKey,iIndex" },
            { "InvoiceJoin", "iItemId,iLineId" }, { "MemberEntriesLog", "iItemId,iPK" },
            { "ResNightPrice", "iItemId,iReservationsLineId,dtDate" }, { "ResLinesHistory", "iItemId,iLineId,dtUpdate" },
            { "tblJoins", "iItemId,iJoinType,iLeftId,iRightId" }, { "tblTexts", "iItemId,iRefType,iRefId" }, { "tblRemarks", "iItemId,iRefType,iRefId" },
            { "ResTerms", "iItemId,iLang,iLineId" }, { "ClientStatusTypes", "iItemId,iStatusId" }, { "Agents", "iItemId,iAgentId" },
            { "Advertisers", "iItemId,iAdvertiserId" }, { "Currencies", "iItemId,iCurrencyId" }, { "ItemExtrasPriceList", "iItemId,iExtraId" }, { "PriceLevels", "iItemId,iPriceLevel" },
            { "PriceLevels_BetweenDates", "iItemId,iLineId" }, { "RoomingList", "iItemId,iReservationsLineId,sClientName" }, { "WorkersScheduler", "iItemId,iLineId" } };
        // the system tables, the same for every station
        private static readonly string[,] _aSysTables = { { "Msgs", "iMsgId,iLang" }, { "Dictionary", "sKey,iLang" } };

        public CReplicator(CInfoToken a_Token)
            : this(a_Token, null)
        {
        }

        public CReplicator(CInfoToken a_Token, Form a_Frm)
        {
            _Token = a_Token;
            _Frm = a_Frm;
        }

        /// <summary>Every replicated table since the last replication; on success the service's time of the start becomes dtLastRepl.</summary>
        public void Replicate()
        {
            DateTime dtNow = DateTime.Now;
            bStatus = SendResLines(_Token.dtLastRepl_LocalTime);
            if (bStatus)
                Run(_aTables, null, DateTime.MinValue, true);
            if (bStatus)
                _Token.dtLastRepl_LocalTime = dtNow;
        }

        /// <summary>The reservation lines changed since dtFrom into the service's store of lines (CWebService.lstResLines).</summary>
        private bool SendResLines(DateTime dtFrom)
        {
            try
            {
                using (CMdb mdb = new CMdb(_Token, _Token.sDataDir + "ErrLog.txt"))
                {
                    DataSet ds = mdb.ds("SELECT iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus FROM Reservations WHERE iLineType = 0 AND dtUpdate >= '" +
                        dtFrom.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    if (ds == null)
                        return false;
                    lock (CWebService.lstResLines)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            short iItemId = Convert.ToInt16(dr["iItemId"]);
                            int iLineId = Convert.ToInt32(dr["iLineId"]);
                            CWebService.lstResLines.RemoveAll(x => x.iItemId == iItemId && x.iLineId == iLineId);
                            CWebService.CStoreResLine oLine = new CWebService.CStoreResLine();
                            oLine.iItemId = iItemId;
                            oLine.iLineId = iLineId;
                            oLine.iOrderId = Convert.ToInt32(dr["iOrderId"]);
                            oLine.iSubItemId = Convert.ToInt32(dr["iSubItemId"]);
                            oLine.iRoomId = Convert.ToInt16(dr["iRoomId"]);
                            oLine.dtStart = Convert.ToDateTime(dr["dtStart"]);
                            oLine.dtEnd = Convert.ToDateTime(dr["dtEnd"]);
                            oLine.bActive = Convert.ToInt32(dr["iLineStatus"]) == 1;
                            CWebService.lstResLines.Add(oLine);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CReplicator.SendResLines", ex);
                return false;
            }
        }

        /// <summary>One table, the rows changed since dtStart (of order iOrderId alone where it is given).</summary>
        public void ReplOneTbl(string sTblName, DateTime dtStart, int iOrderId = 0)
        {
            _iOrderId = iOrderId;
            if (Keys(_aTables, sTblName) == null && Keys(_aSysTables, sTblName) == null)
                bStatus = NothingToBring(sTblName, dtStart);
            else
                Run(Keys(_aTables, sTblName) != null ? _aTables : _aSysTables, sTblName, dtStart, false);
            _iOrderId = 0;
        }

        /// <summary>The system tables, the rows changed since dtLastSysTblsRepl.</summary>
        public void ReplSysTbls()
        {
            Run(_aSysTables, null, DateTime.MinValue, true);
        }

        /// <summary>A table that no station replicates here: fine where the service holds none of its rows since dtStart, else (it can't be keyed) a failure.</summary>
        private bool NothingToBring(string sTblName, DateTime dtStart)
        {
            DataSet ds = new CWebService(_Token).dstblRepl(sTblName, dtStart.ToString("yyyy-MM-dd HH:mm:ss"), _Token.iVer);
            if (ds != null && ds.Tables.Count == 1 && ds.Tables[0].Rows.Count == 0)
                return true;
            CLogger.LogErr("CReplicator: no such replicated table " + sTblName);
            return false;
        }

        private static string Keys(string[,] aTables, string sTblName)
        {
            for (int i = 0; i < aTables.GetLength(0); i++)
                if (string.Equals(aTables[i, 0], sTblName, StringComparison.OrdinalIgnoreCase))
                    return aTables[i, 1];
            return null;
        }

        private void Run(string[,] aTables, string sOneTbl, DateTime dtStart, bool bSinceLast)
        {
            bStatus = true;
            bNeedRepl = false;
            string sParam = aTables == _aSysTables ? "dtLastSysTblsRepl" : "dtLastRepl";
            CMdb mdb = new CMdb(_Token, _Token.sDataDir + "ErrLog.txt");
            try
            {
                CWebService Service = new CWebService(_Token);
                DateTime dtServer = dt.Now();
                bStatus = Service.Now(ref dtServer);
                if (bSinceLast)
                    dtStart = mdb.GetdtParam(_Token.iItemId, sParam);
                for (int i = 0; bStatus && i < aTables.GetLength(0); i++)
                    if (sOneTbl == null || string.Equals(aTables[i, 0], sOneTbl, StringComparison.OrdinalIgnoreCase))
                    {
                        DataSet ds = Service.dstblRepl(aTables[i, 0], dtStart.ToString("yyyy-MM-dd HH:mm:ss"), _Token.iVer);
                        bStatus = ds != null && ds.Tables.Count == 1 && InsUpd(mdb, aTables[i, 0], aTables[i, 1].Split(','), ds.Tables[0]);
                    }
                if (bStatus && bSinceLast)
                    mdb.SetParam(_Token.iItemId, sParam, dtServer);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CReplicator", ex);
                bStatus = false;
            }
            finally
            {
                mdb.Dispose();
            }
        }

        /// <summary>Each row of tbl into the station's table sTable, by its keys (CMdb.InsUpdRow); only the columns that both have.</summary>
        private bool InsUpd(CMdb mdb, string sTable, string[] asKeys, DataTable tbl)
        {
            if (tbl.Rows.Count == 0)
                return true;
            DataSet dsLocal = mdb.ds("SELECT * FROM " + sTable + " WHERE 1 = 0");
            if (dsLocal == null)
                return false;
            List<string> lstCols = new List<string>(asKeys);
            foreach (DataColumn col in tbl.Columns)
                if (col.ColumnName != "dtRepl" && !lstCols.Contains(col.ColumnName) && dsLocal.Tables[0].Columns.Contains(col.ColumnName))
                    lstCols.Add(col.ColumnName);
            string sCols = string.Join(",", lstCols.ToArray());
            foreach (DataRow dr in tbl.Rows)
            {
                if (_iOrderId > 0 && tbl.Columns.Contains("iOrderId") && Convert.ToInt32(dr["iOrderId"]) != _iOrderId)
                    continue;
                object[] aValues = new object[lstCols.Count];
                for (int i = 0; i < aValues.Length; i++)
                    aValues[i] = dr[lstCols[i]];
                if (!mdb.InsUpdRow(sTable, asKeys.Length, sCols, aValues))
                    return false;
                bNeedRepl = true;
            }
            return true;
        }
    }
}
