/*
 * Builds a live board of activities, the pooled resources (workers) each one uses, the customers
 * waiting for them, the resources in use and the late returns, and renders it as XML. Init must
 * run first. It loads the activities and attaches their workers, then merges in the saved pool
 * state. Fill reloads that pool state and can recompute which resources are in use through
 * Refresh_ResourcesStatus. It can also rebuild each waiting list with estimated start times.
 * GetXml only reads the state these calls leave behind, while SavePoolStatus and
 * GetPoolStatusFromServer write and read the pool state as one ^-separated string.
 */
using EZCommon;
using EZdb;
using EZResMgr.MyClasses;
using EZMiscForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using System.Linq;
using EZInvoice;
using EZMisc;
using EZBrain;
namespace MidaLia
{
    /// <summary>
    /// Holds the board state for one item (_Token.iItemId); every public method reads or mutates
    /// the same activity and resource objects.
    /// </summary>
    public class CActvAirPortBoard
    {
        /// <summary>
        /// Supplies the item id, language, translation dictionary and app mode used by every query
        /// and message.
        /// </summary>
        CInfoToken _Token;
        CMdb _mdb;
        /// <summary>
        /// Built in Init and passed to CtblTextLine when the pool status is saved.
        /// </summary>
        CDBInterface _DBInterface;
        /// <summary>
        /// Parallel to _lstActivitiesIndex: position n of both lists refers to the same activity,
        /// so IndexOf on the id list gives the activity's position here.
        /// </summary>
        List<CAP_Activity> _lstActivities;
        /// <summary>
        /// Holds each activity's iId in the same order as _lstActivities; both lists are cleared
        /// and filled together in Init so the positions stay aligned.
        /// </summary>
        List<int> _lstActivitiesIndex;

        string[] _sSQLs;
        /// <summary>
        /// Created lazily by SavePoolStatus and GetPoolStatusFromServer when still null, so those
        /// methods work even if Init did not assign it.
        /// </summary>
        CWebService _Service;
        /// <summary>
        /// Finds the activity by a linear search of the parallel id list; the short id widens to
        /// int for IndexOf, and an unknown id returns null, which callers must check.
        /// </summary>
        public CAP_Activity GetActivity(Int16 iActivityId)
        {
            var iIndex = _lstActivitiesIndex.IndexOf(iActivityId);
            if (iIndex > -1) return _lstActivities[iIndex];
            return null;
        }
        /// <summary>
        /// Returns true whenever it completes; query failures are not caught here and propagate to
        /// the caller.
        /// </summary>
        public bool Init(CInfoToken a_Token, CMdb a_mdb, Int16 iDeptId)
        {
            bool bRetVal = true;
            _Token = a_Token;
            _mdb = a_mdb;
            // _DBInterface receives a service object only in mobile mode and null otherwise;
            // _Service then gets a fresh instance in every mode right after.
            if (_Token.eAppMode == AppMode.MOBILE)
                _Service = new CWebService(_Token);
            _DBInterface = new CDBInterface(_mdb, _Service);
            _Service = new CWebService(_Token);
            iDeptId = 0;
            // With the department value 0, the ({1} = 0 or ...) test is true, so every active
            // activity of the item whose iType has the bit with value 8 set is loaded, sorted by
            // sDesc.
            string sSql = string.Format(@"select iActivityId, sDesc from ActivitiesTypes where iItemId = {0} and bActive = 1 and ((iType & 8) > 0) and ({1} = 0 or ({1} > 0 and iDeptId = {1})) ORDER BY sDesc", _Token.iItemId, iDeptId);
            DataSet ds = _mdb.ds(sSql);
            // Clearing rather than replacing lets Init be called again on the same board; both
            // lists are reset together so they stay parallel.
            if (_lstActivities == null)
                _lstActivities = new List<CAP_Activity>();
            else
                _lstActivities.Clear();
            if (_lstActivitiesIndex == null)
                _lstActivitiesIndex = new List<int>();
            else
                _lstActivitiesIndex.Clear();
            // Each row adds one activity and its id at the same position in both lists.
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                var row = ds.Tables[0].Rows[iRow];
                var Activity = new CAP_Activity();
                Activity.iId = Convert.ToInt32(row["iActivityId"]);
                Activity.sDesc = row["sDesc"].ToString();
                _lstActivities.Add(Activity);
                _lstActivitiesIndex.Add(Activity.iId);
            }
            var iResType = 9;
            // Workers of type 9 are read with iTreats aliased as iActivityId, so each worker is
            // attached to at most one activity, the one named in its iTreats column.
            sSql = string.Format(@"select iWorkerId, sName, bActive, iTreats as iActivityId from ServiceWorkers where iItemId = {0} and iWorkerType = {1} ORDER BY sName", _Token.iItemId, iResType);
            ds = _mdb.ds(sSql);
            // iSort counts only workers that were attached, following the by-name order across all
            // activities; workers A (activity 1), B (no known activity), C (activity 2) get 0 and
            // 1.
            var iSort = 0;
            var dv = ds.Tables[0].DefaultView;
            for (int iRow = 0; iRow < dv.Count; iRow++)
            {
                var row = dv[iRow];
                var iActivateIdTreats = Convert.ToInt32(row["iActivityId"]);
                // A worker whose iTreats value matches no loaded activity is skipped.
                var iIndex = _lstActivitiesIndex.IndexOf(iActivateIdTreats);
                if (iIndex > -1)
                {
                    var Activity = _lstActivities[iIndex];
                    var Resource = new CAP_Resource();
                    Resource.iId = Convert.ToInt32(row["iWorkerId"]);
                    Resource.sDesc = row["sName"].ToString();
                    Resource.bActive = Convert.ToBoolean(row["bActive"]);
                    Resource.iSort = iSort++;
                    // The list is created on first use, so an activity with no workers keeps
                    // lstResources null; every later loop over resources tests for null because of
                    // this.
                    if (Activity.lstResources == null)
                        Activity.lstResources = new List<CAP_Resource>();
                    Activity.lstResources.Add(Resource);
                }
            }
            // Runs after the resources are attached because the saved pool string is applied to
            // those resource objects; its result is not checked.
            GetPoolStatusFromServer();

            return bRetVal;
        }
        /// <summary>
        /// Serialises every activity's pool as "id#pool" joined by ^; activities 3 and 5 with pool
        /// strings x and y give "3#x^5#y", and an empty list gives an empty string.
        /// </summary>
        public bool SavePoolStatus()
        {
            bool bRetVal = true;
            var sStatus = "";
            for (int iRow = 0; iRow < _lstActivities.Count; iRow++)
            {
                var Activity = _lstActivities[iRow];
                // The separator goes before every entry but the first, so the string never starts
                // or ends with ^.
                if (iRow > 0)
                    sStatus += "^";
                sStatus += Activity.iId + "#" + Activity.PoolToString();
            }
            if (_Service == null)
                _Service = new CWebService(_Token);
            // The same string is stored as a text line of type brnSysParams with ref id 1 for the
            // item.
            var bi = new EZBrain.CtblTextLine(_DBInterface);
            bi.etblTextRefType = etblTextRefType_t.brnSysParams;
            bi.iItemId = _Token.iItemId;
            bi.iRefId = 1;
            bi.sText = sStatus;
            var i = sStatus.Length;
            bRetVal = bi.InsUpd();
            if (bRetVal)
                bRetVal = _mdb.SetParamLong(_Token.iItemId, "sResourcesPool", sStatus);
            return bRetVal;
        }
        /// <summary>
        /// Reads the pool string that SavePoolStatus writes and applies each entry to its activity;
        /// returns false only when an exception escapes the per-entry handling.
        /// </summary>
        public bool GetPoolStatusFromServer()
        {
            bool bRetVal = true;
            var sStatus = "";
            try
            {
                if (_Service == null)
                    _Service = new CWebService(_Token);

                if (bRetVal)
                {
                    var sTableNames = "PipeValue";
                    // Requests the PipeValue table from the web service and asks a second time if
                    // the first call returns null; the first cell of the first row is taken as the
                    // status string.
                    var ds = _Service.dstblRepl(sTableNames, "2010-01-01", 1);
                    if (ds == null)
                        ds = _Service.dstblRepl(sTableNames, "2010-01-01", 1);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        sStatus = ds.Tables[0].Rows[0][0].ToString();


                }
                // If the service gave nothing, the locally stored sResourcesPool parameter is used
                // instead; a null result becomes empty so the length test below is safe.
                if ((sStatus == null) || (sStatus.Length == 0))
                    sStatus = _mdb.GetParamLong(_Token.iItemId, "sResourcesPool");
                if (sStatus == null)
                    sStatus = "";

                if (sStatus.Length > 0)
                {
                    // Splitting "3#x^5#y" yields "3#x" and "5#y", and each of these is split at #
                    // into an activity id and that activity's pool string.
                    var Activites = sStatus.Split(Convert.ToChar("^"));
                    foreach (var Activity in Activites)
                    {
                        var ActivityVals = Activity.Split(Convert.ToChar("#"));
                        Int16 iActivityId = 0;
                        // Each entry fails on its own: a non-numeric or out-of-range id, a missing
                        // # or an id with no loaded activity (null from GetActivity) throws and is
                        // swallowed, and the next entries still apply.
                        try
                        {
                            iActivityId = Convert.ToInt16(ActivityVals[0]);
                            GetActivity(iActivityId).SetPoolStatus(ActivityVals[1]);
                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only for errors outside the per-entry handling, such as a service
                // failure.
                bRetVal = false;
            }
            return bRetVal;
        }
        /// <summary>
        /// Recomputes eStatus for every resource: all are first reset to NOT_ASSIGNED, then those
        /// named in the active-activities query for dtNow are marked IN_USE with their end time and
        /// order line. It always returns true.
        /// </summary>
        public bool Refresh_ResourcesStatus(DateTime dtNow, int iActvInterval)
        {
            bool bRetVal = true;
            var sSql = "";
            DataSet ds;


            #region "Fill From Actv"
            // The reset makes any resource not returned by the query count as free; without it a
            // finished resource would stay IN_USE.
            for (int ActivityRows = 0; ActivityRows < _lstActivities.Count; ActivityRows++)
            {
                var Activity = _lstActivities[ActivityRows];
                for (int ResourcesRows = 0; (Activity.lstResources != null) && ResourcesRows < Activity.lstResources.Count; ResourcesRows++)
                {
                    var Resource = Activity.lstResources[ResourcesRows];
                    Resource.eStatus = ePoolResourceStatus_t.NOT_ASSIGNED;

                }


            }
            // The stored ActivityMgr text holds several statements separated by ~, and statement
            // 19 is used here with its placeholders replaced by plain text.
            sSql = _mdb.SQLQuery("ActivityMgr");
            sSql = sSql.Split('~')[19];
            sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());
            // Minutes are the finest unit passed, so seconds in dtNow do not affect the result.
            sSql = sSql.Replace("@dtDate", dtNow.ToString("yyyy-MM-dd HH:mm"));
            ds = _mdb.ds(sSql);

            // Rows whose activity or worker is not on the board are ignored; ids above the Int16
            // range make Convert.ToInt16 throw, and that exception is not caught here.
            for (int ActivityRows = 0; ActivityRows < ds.Tables[0].Rows.Count; ActivityRows++)
            {
                var row = ds.Tables[0].Rows[ActivityRows];
                Int16 iActivityId = Convert.ToInt16(row["iActivityId"]);
                Int16 iWorkerId = Convert.ToInt16(row["iWorkerId"]);
                var Activity = GetActivity(iActivityId);
                if (Activity != null)
                {
                    var Resource = Activity.GetResource(iWorkerId);
                    if (Resource != null)
                    {
                        Resource.eStatus = ePoolResourceStatus_t.IN_USE;
                        Resource.dtCurrEnd = Convert.ToDateTime(row["dtEnd"]);
                        int iAddsLineId = 0;
                        // A DBNull or unconvertible iAddsLineId or iIndex is swallowed and leaves
                        // 0, so the resource still counts as in use but without an order line.
                        try
                        {
                            iAddsLineId = Convert.ToInt32(row["iAddsLineId"]);
                        }
                        catch { }
                        int iIndex = 0;
                        try
                        {
                            iIndex = Convert.ToInt32(row["iIndex"]);
                        }
                        catch { }
                        Resource.iAddsLineId = iAddsLineId;
                        Resource.iAddsLineIdIndex = iIndex;

                    }
                }

            }
            //Show in use from next interval + 1 
            if (DateTime.Now < dtNow)
            {
                // When dtNow lies ahead of the clock, the same query runs again for dtNow plus the
                // interval minus one minute (dtNow 10:00 with interval 15 queries 10:14). Only
                // resources the first pass left free are marked, so the end times from the first
                // pass are kept.
                sSql = _mdb.SQLQuery("ActivityMgr");
                sSql = sSql.Split('~')[19];
                sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());
                sSql = sSql.Replace("@dtDate", dtNow.AddMinutes(iActvInterval - 1).ToString("yyyy-MM-dd HH:mm"));
                ds = _mdb.ds(sSql);

                for (int ActivityRows = 0; ActivityRows < ds.Tables[0].Rows.Count; ActivityRows++)
                {
                    var row = ds.Tables[0].Rows[ActivityRows];
                    Int16 iActivityId = Convert.ToInt16(row["iActivityId"]);
                    Int16 iWorkerId = Convert.ToInt16(row["iWorkerId"]);
                    var Activity = GetActivity(iActivityId);
                    if (Activity != null)
                    {
                        var Resource = Activity.GetResource(iWorkerId);
                        if ((Resource != null) && (Resource.eStatus == ePoolResourceStatus_t.NOT_ASSIGNED))
                        {
                            Resource.eStatus = ePoolResourceStatus_t.IN_USE;
                            Resource.dtCurrEnd = Convert.ToDateTime(row["dtEnd"]);
                            int iAddsLineId = 0;
                            try
                            {
                                iAddsLineId = Convert.ToInt32(row["iAddsLineId"]);
                            }
                            catch { }
                            int iIndex = 0;
                            try
                            {
                                iIndex = Convert.ToInt32(row["iIndex"]);
                            }
                            catch { }
                            Resource.iAddsLineId = iAddsLineId;
                            Resource.iAddsLineIdIndex = iIndex;

                        }
                    }
                }
            }
            #endregion
            return bRetVal;
        }
        /// <summary>
        /// Rebuilds the board. It reloads the pool state, and when bWithFill is set it refreshes
        /// resource status and rebuilds each waiting list from today's unscheduled order lines. It
        /// then estimates start times and collects late returns. Always returns true.
        /// </summary>
        public bool Fill(int a_iWalkInCustomer, DateTime dtNow, int iActvInterval, bool bWithFill)
        {
            bool bRetVal = true;
            var sSql = "";
            DataSet ds;
            // Captured once so the date range placeholders below use the same moment.
            DateTime Now = DateTime.Now;


            // Substituted into the @iDeptId placeholder of the waiting-list query.
            Int16 iDeptId = -1;
            #region "Fill Waiting List"
            DataView dv;
            DataRowView row;
            // lstOrdersPrec holds each order id seen; the matching count is 1 on first sight and
            // set to 2 when the order appears again.
            List<Int32> lstOrdersPrec = new List<Int32>();
            List<Int32> lstOrderPrecCount = new List<Int32>();


            CClientLight ClientLight = null;
            // Reloading on every call keeps each resource's pool flag in line with the last saved
            // state before free resources are counted.
            GetPoolStatusFromServer();
            if (bWithFill)
                Refresh_ResourcesStatus(dtNow, iActvInterval);
            for (int ActivityRows = 0; ActivityRows < _lstActivities.Count; ActivityRows++)
            {
                var Activity = _lstActivities[ActivityRows];
                // Without bWithFill the previous waiting lists and order counts are kept, and only
                // the late-to-return lists are rebuilt; lstOrdersIds and lstLateToReturn are used
                // here with no null check.
                if (bWithFill)
                {
                    if (Activity.lstNonSchedualed == null)
                        Activity.lstNonSchedualed = new List<CAP_LineNode>();
                    else
                        Activity.lstNonSchedualed.Clear();
                    Activity.lstOrdersIds.Clear();
                }
                Activity.lstLateToReturn.Clear();


            }

            if (bWithFill)
            {
                sSql = _mdb.SQLQuery("ActivityMgr");
                // Statement 2 of the ActivityMgr text supplies the order lines. @dtNow gets
                // yesterday's date from EZCommon.dt.Now(), while @dtStart and @dtEnd get today and
                // tomorrow from the local clock.
                sSql = sSql.Split('~')[2];
                sSql = sSql.Replace("@bHeadOffice", _Token.bHeadOffice ? "1" : "0");
                sSql = sSql.Replace("@iItemId", _Token.iItemId.ToString());
                sSql = sSql.Replace("@dtNow", EZCommon.dt.Now().AddDays(-1).ToString("yyyy-MM-dd"));
                sSql = sSql.Replace("@dtStart", Now.ToString("yyyy-MM-dd"));
                sSql = sSql.Replace("@dtEnd", Now.AddDays(1).ToString("yyyy-MM-dd"));
                sSql = sSql.Replace("@iDeptId", iDeptId.ToString());
                sSql = sSql.Replace("@iWalkInCustomer", a_iWalkInCustomer.ToString());


                ds = _mdb.ds(sSql);
                dv = ds.Tables[0].DefaultView;
                // Sorting by iOrderId keeps the lines of one order together in the waiting list.
                dv.Sort = "iOrderId";
                for (int iRow = 0; iRow < dv.Count; iRow++)
                {
                    row = dv[iRow];
                    var dtItemDate = Convert.ToDateTime(row["dtStart"]);
                    // Only lines whose dtStart falls on today's date are used; comparing short
                    // date strings drops the time part.
                    if (dtItemDate.ToShortDateString() == DateTime.Now.ToShortDateString())
                    {
                        int iQty = 0;
                        int iActivitiesQty = 0;
                        int iActvId = 0;
                        iQty = Convert.ToInt32(row["iQty"]);
                        iActivitiesQty = Convert.ToInt32(row["iActivitiesQty"]);
                        int iExtraId = Convert.ToInt32(row["iExtraId"]);
                        int iOrderId = Convert.ToInt32(row["iOrderId"]);
                        var iIndex = lstOrdersPrec.IndexOf(iOrderId);
                        if (iIndex == -1)
                        {
                            lstOrdersPrec.Add(iOrderId);
                            lstOrderPrecCount.Add(1);
                        }
                        else
                            lstOrderPrecCount[iIndex] = 2;
                        // Maps the line's extra to an activity through ActivitiesJoinExtras; if
                        // the lookup throws, iActvId stays 0 and the nodes are dropped below
                        // unless an activity with id 0 is loaded.
                        sSql = string.Format("select iActivityId from ActivitiesJoinExtras where iExtraItemId = {0} and iExtraId = {1} and bStatus = 1 and iActivityItemId = {0}", _Token.iItemId, iExtraId);
                        try
                        {
                            iActvId = _mdb.ExecuteIntScalar(sSql);
                        }
                        catch { }

                        // One node is made for each unit not yet scheduled: iQty 3 with
                        // iActivitiesQty 1 gives two nodes, and zero or negative differences give
                        // none.
                        for (int ActiveQtyRows = 0; ActiveQtyRows < (iQty - iActivitiesQty); ActiveQtyRows++)
                        {
                            CAP_LineNode LineNode = new CAP_LineNode();
                            LineNode.iItemId = Convert.ToInt16(row["iItemId"]);
                            LineNode.iOrderId = Convert.ToInt32(row["iOrderId"]);
                            LineNode.iAddsLineId = Convert.ToInt32(row["iAddsLineId"]);
                            LineNode.iAddsQty = iQty;
                            // When some units are scheduled, numbering continues after the highest
                            // active iIndex (max 1 gives nodes 2 and 3). If that query fails,
                            // iActivitiesQty is used as the highest index instead. With nothing
                            // scheduled, the nodes are numbered 0, 1, 2.
                            if (iActivitiesQty > 0)
                            {
                                short iSqlIndex = 0;
                                sSql = string.Format("select max(iIndex) from Activities where iItemId = {0} and iAddsLineId = {1} and iStatus = 1", LineNode.iItemId, LineNode.iAddsLineId);
                                try
                                {
                                    iSqlIndex = Convert.ToInt16(_mdb.ExecuteIntScalar(sSql));
                                }
                                catch
                                {

                                    iSqlIndex = Convert.ToInt16(iActivitiesQty);
                                }
                                LineNode.iIndex = ActiveQtyRows + iSqlIndex + 1;
                            }
                            else
                                LineNode.iIndex = ActiveQtyRows + iActivitiesQty;
                            // The column name is read as spelled in the query; a duration of 0
                            // becomes 60 minutes, which the start estimates below add on.
                            LineNode.iActivityDefaultDuration = Convert.ToInt32(row["iActivityDefaultDuiration"]);
                            if (LineNode.iActivityDefaultDuration == 0)
                                LineNode.iActivityDefaultDuration = 60;
                            LineNode.iActvLineId = 0;

                            // An empty client name on the row means the name and phone come from
                            // the client record; one CClientLight is reused across rows, and its
                            // iClientId is set only when the client changes.
                            if (row["sClientName"].ToString() == "")
                            {
                                LineNode.iClientId = Convert.ToInt32(row["iClientId"]);
                                if (ClientLight == null)
                                    ClientLight = new CClientLight(LineNode.iItemId, new CDBInterface(_mdb));
                                if (LineNode.iClientId != ClientLight.iClientId)
                                    ClientLight.iClientId = LineNode.iClientId;
                                LineNode.sClientName = ClientLight.sFullName;
                                LineNode.sClientTel1 = ClientLight.sTel1;

                            }
                            else
                            {
                                LineNode.sClientName = row["sClientName"].ToString();
                                LineNode.sClientTel1 = row["sTels"].ToString();
                            }

                            // Nodes whose activity is not on the board are dropped; otherwise the
                            // activity's per-order counter in lstOrdersIds grows by one for each
                            // node of that order.
                            var iActvIndex = _lstActivitiesIndex.IndexOf(iActvId);
                            if (iActvIndex > -1)
                            {
                                var Activity = _lstActivities[iActvIndex];
                                Activity.lstNonSchedualed.Add(LineNode);
                                var lstValueCount = Activity.lstOrdersIds.Find(x => x.iValue == LineNode.iOrderId);
                                if (lstValueCount == null)
                                {
                                    lstValueCount = new TValueAndCount(LineNode.iOrderId, 1);
                                    Activity.lstOrdersIds.Add(lstValueCount);
                                }
                                else
                                    lstValueCount.iCount++;
                            }


                        }
                    }
                }
            }
            // Second pass: each node gets how many nodes its order has on its own activity and on
            // another activity. When several other activities hold the order, the last one in list
            // order overwrites the count rather than adding to it.
            for (int ActivityRows = 0; ActivityRows < _lstActivities.Count; ActivityRows++)
            {
                var Activity = _lstActivities[ActivityRows];
                for (int LineRows = 0; LineRows < Activity.lstNonSchedualed.Count; LineRows++)
                {
                    var LineNode = Activity.lstNonSchedualed[LineRows];
                    var lstValueCount = Activity.lstOrdersIds.Find(x => x.iValue == LineNode.iOrderId);
                    LineNode.iNodesCountOnSameRes_OnthisActv = lstValueCount.iCount;
                    for (int ActivityRows1 = 0; ActivityRows1 < _lstActivities.Count; ActivityRows1++)
                    {
                        if (ActivityRows1 != ActivityRows)
                        {
                            var lstValueCount1 = _lstActivities[ActivityRows1].lstOrdersIds.Find(x => x.iValue == LineNode.iOrderId);
                            if (lstValueCount1 != null)
                                LineNode.iNodesCountOnSameRes_OnOtherActv = lstValueCount1.iCount;
                        }
                    }


                }
            }
            // Estimates start times per activity from three sources, used in order. First come
            // pool resources that are free now, then in-use resources by end time, then the ends
            // of nodes already estimated in this list.
            for (int ActivityRows = 0; ActivityRows < _lstActivities.Count; ActivityRows++)
            {
                var Activity = _lstActivities[ActivityRows];
                var lstResEndTime = new List<DateTime>();
                var lstFreeResIds = new List<int>();
                for (int ResourcesRows = 0; (Activity.lstResources != null) && ResourcesRows < Activity.lstResources.Count; ResourcesRows++)
                {
                    var Resource = Activity.lstResources[ResourcesRows];
                    if (Resource.eStatus == ePoolResourceStatus_t.IN_USE)
                    {
                        lstResEndTime.Add(Resource.dtCurrEnd);
                    }
                    else
                    if ((Resource.eStatus == ePoolResourceStatus_t.NOT_ASSIGNED) && (Resource.bPool))
                    {
                        lstFreeResIds.Add(Resource.iId);
                    }

                }
                // Ascending order makes the earliest-finishing resource serve the next waiting
                // node first.
                lstResEndTime.Sort();
                int jFreeResIds = 0;
                int jResEndTime = 0;
                int jLines = 0;
                // Example: one free resource, one in use until 10:30, three nodes of 60 minutes.
                // Node 0 starts now and node 1 at 10:30. Node 2 starts at node 0's start plus 60
                // minutes.
                for (int LineRows = 0; LineRows < Activity.lstNonSchedualed.Count; LineRows++)
                {
                    var LineNode = Activity.lstNonSchedualed[LineRows];
                    if (jFreeResIds < lstFreeResIds.Count)
                    {
                        LineNode.dtEstimateStart = System.DateTime.Now;
                        jFreeResIds++;
                        continue;
                    }
                    if (jResEndTime < lstResEndTime.Count)
                    {
                        LineNode.dtEstimateStart = lstResEndTime[jResEndTime];
                        jResEndTime++;
                        continue;
                    }
                    // jLines never passes the current node, so the node it points to already has
                    // its estimate when it is chained.
                    LineNode.dtEstimateStart = Activity.lstNonSchedualed[jLines].dtEstimateStart.AddMinutes(Activity.lstNonSchedualed[jLines].iActivityDefaultDuration);
                    jLines++;
                }
                // The next start is chosen the same way for one more, imaginary node; if all three
                // sources are used up it stays at the current time.
                var dt = DateTime.Now;
                try
                {
                    if (jFreeResIds < lstFreeResIds.Count)
                    {
                        dt = System.DateTime.Now;
                        jFreeResIds++;
                    }
                    else
                    if (jResEndTime < lstResEndTime.Count)
                    {
                        dt = lstResEndTime[jResEndTime];
                        jResEndTime++;
                    }
                    else
                    if (jLines < Activity.lstNonSchedualed.Count)
                    {
                        dt = Activity.lstNonSchedualed[jLines].dtEstimateStart.AddMinutes(Activity.lstNonSchedualed[jLines].iActivityDefaultDuration);
                        jLines++;
                    }

                }
                catch (Exception ex)
                {
                }
                Activity.dtNextEstimateStart = dt;
            }

            // Collects late returns: resources marked IN_USE by hand whose order line the query no
            // longer finds in use.
            for (int ActivityRows = 0; ActivityRows < _lstActivities.Count; ActivityRows++)
            {
                var Activity = _lstActivities[ActivityRows];
                for (int ResourcesRows = 0; (Activity.lstResources != null) && ResourcesRows < Activity.lstResources.Count; ResourcesRows++)
                {
                    var Resource = Activity.lstResources[ResourcesRows];
                    if (Resource.eManualStatus == ePoolResourceStatus_t.IN_USE && Resource.eStatus == ePoolResourceStatus_t.NOT_ASSIGNED)
                    {
                        // The fixed early value stays if the query fails or finds nothing; it is
                        // before now but not today, so such a resource is skipped.
                        var dtSql = Convert.ToDateTime("2001-01-01");
                        sSql = string.Format(@"select dtEnd from Activities where iItemId = {0} and iAddsLineId = {1} and iIndex = {2}", _Token.iItemId, Resource.iAddsLineId, Resource.iAddsLineIdIndex);
                        try
                        {
                            dtSql = Convert.ToDateTime(_mdb.ExecuteScaler(sSql));
                        }
                        catch { }
                        // Only lines that ended earlier today are listed; ones that ended on a
                        // previous day are left out.
                        if (dtSql < DateTime.Now)
                        {
                            if (dtSql.ToShortDateString() == DateTime.Now.ToShortDateString())
                            {
                                sSql = string.Format(@"select iOrderId from Adds where iItemId = {0} and iLineId = {1}", _Token.iItemId, Resource.iAddsLineId);
                                var iOrderId = _mdb.ExecuteIntScalar(sSql);
                                // The order header is the row with iLineType 0; the client id is
                                // read from it.
                                sSql = string.Format(@"select iClientId, sRemark, sPrivateRemark from Orders where iItemId = {0} and iOrderId = {1} and iLineType = 0", _Token.iItemId, iOrderId);
                                ds = _mdb.ds(sSql);
                                CAP_LineNode_LateToReturn LateToReturn = new CAP_LineNode_LateToReturn();
                                LateToReturn.iAddsLineId = Resource.iAddsLineId;
                                LateToReturn.iIndex = Resource.iAddsLineIdIndex;
                                LateToReturn.dtEstimateStart = dtSql;
                                LateToReturn.iItemId = _Token.iItemId;
                                LateToReturn.iOrderId = iOrderId;
                                try
                                {
                                    int iClientId = Convert.ToInt32(ds.Tables[0].Rows[0]["iClientId"]);
                                    // For the walk-in customer the name and phone come from the
                                    // order's sRemark and sPrivateRemark; any other client's name
                                    // is looked up under the parent item, with no phone.
                                    if (iClientId == a_iWalkInCustomer)
                                    {
                                        LateToReturn.sClientName = ds.Tables[0].Rows[0]["sRemark"].ToString();
                                        LateToReturn.sClientTel1 = ds.Tables[0].Rows[0]["sPrivateRemark"].ToString();
                                    }
                                    else
                                    {
                                        LateToReturn.sClientName = _mdb.sClientName(_Token.iParentItemId, iClientId);
                                        LateToReturn.sClientTel1 = "";
                                    }
                                }
                                catch
                                {

                                }
                                LateToReturn.iResourceId = Resource.iId;
                                LateToReturn.sResourceDesc = Resource.sDesc;
                                Activity.lstLateToReturn.Add(LateToReturn);
                            }
                        }

                    }
                }
            }


            #endregion
            return bRetVal;
        }
        /// <summary>
        /// Compares each activity's configured iQty with the number of workers attached to it and
        /// shows one warning that lists every mismatch. Returns false on any mismatch or error.
        /// </summary>
        public bool CheckSettingsIntegrity()
        {
            var bRetVal = true;
            string sSql;
            int iQtyFromDB = 0;
            var sErrorMsg = "";
            CAP_Activity Activity2 = null;
            try
            {
                for (int iRow = 0; iRow < _lstActivities.Count; iRow++)
                {
                    var Activity = _lstActivities[iRow];
                    Activity2 = Activity;
                    sSql = string.Format(@"select iQty from ActivitiesTypes where iItemId = {0} and iActivityId = {1}", _Token.iItemId, Activity.iId);
                    iQtyFromDB = _mdb.ExecuteIntScalar(sSql);
                    // An activity with no workers counts as 0, so an iQty of 2 there is reported
                    // as Qty 2, Resources 0.
                    var iResCount = Activity.lstResources == null ? 0 : Activity.lstResources.Count;
                    if (iResCount != iQtyFromDB)
                    {
                        bRetVal = false;
                        sErrorMsg += "\n" + Activity2.sDesc + ": " + _Token.Dictionary.Translate("Qty") + ": " + iQtyFromDB + ", " + _Token.Dictionary.Translate("Resources") + ": " + iResCount;
                    }
                }

            }
            catch (Exception ex)
            {
                bRetVal = false;
            }
            if (sErrorMsg.Length > 0)
            {
                // Message 416 in the user's language becomes the header line above the list of
                // mismatches.
                sErrorMsg = _mdb.Msg(416, _Token.eLang) + "\n" + sErrorMsg;
                CMsg.Show(_Token, sErrorMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bRetVal;
        }
        /// <summary>
        /// Renders the board as an XML string: a NewDataSet root with today's date and one Activity
        /// element per activity. The list mode decides whether waiting and late lists, in-use lists
        /// or both are added. Any exception returns an empty string.
        /// </summary>
        public string GetXml(eDisplayMode_t eDisplayMode, eActvBoard_List_Mode_t eListMode)
        {
            XmlDocument Doc = new XmlDocument();
            XmlDeclaration xmldecl = Doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement ds = Doc.CreateElement("NewDataSet");
            Doc.AppendChild(ds);
            try
            {
                var dt = Doc.CreateElement("dtNow");
                var dt2 = Doc.CreateTextNode(DateTime.Now.ToShortDateString());
                dt.AppendChild(dt2);
                ds.AppendChild(dt);

                for (int iRow = 0; iRow < _lstActivities.Count; iRow++)
                {
                    var Activity = _lstActivities[iRow];
                    var xTableAct = Doc.CreateElement("Activity");
                    ds.AppendChild(xTableAct);
                    XmlElement xTable;
                    XmlElement xListFuture;
                    XmlElement xListLateToReturn;
                    XmlElement xInfo;
                    var xActivityId = Doc.CreateElement("iActivityId");
                    var xActivityId0 = Doc.CreateTextNode(Activity.iId.ToString());
                    xActivityId.AppendChild(xActivityId0);
                    xTableAct.AppendChild(xActivityId);

                    var xActivityDesc = Doc.CreateElement("sActivityDesc");
                    var xActivityDesc0 = Doc.CreateTextNode(Activity.sDesc);
                    xActivityDesc.AppendChild(xActivityDesc0);
                    xTableAct.AppendChild(xActivityDesc);

                    var xCountResources = Doc.CreateElement("iCountResources");
                    // The resource counts come from the activity's own properties and fall back to
                    // 0 when it has no workers.
                    var xCountResources0 = Doc.CreateTextNode(Activity.lstResources == null ? "0" : Activity.iCountResources.ToString());
                    xCountResources.AppendChild(xCountResources0);
                    xTableAct.AppendChild(xCountResources);

                    var xiCountResourcesInUse = Doc.CreateElement("iCountResourcesInUse");
                    var xiCountResourcesInUse0 = Doc.CreateTextNode(Activity.lstResources == null ? "0" : Activity.iCountResourcesInUse.ToString());
                    xiCountResourcesInUse.AppendChild(xiCountResourcesInUse0);
                    xTableAct.AppendChild(xiCountResourcesInUse);

                    var xiCountResourcesNotInPool = Doc.CreateElement("iCountResourcesNotInPool");
                    var xiCountResourcesNotInPool0 = Doc.CreateTextNode(Activity.lstResources == null ? "0" : Activity.iCountResourcesNotInPool.ToString());
                    xiCountResourcesNotInPool.AppendChild(xiCountResourcesNotInPool0);
                    xTableAct.AppendChild(xiCountResourcesNotInPool);

                    var xiCountWaitingList = Doc.CreateElement("iCountWaitingList");
                    var xiCountWaitingList0 = Doc.CreateTextNode(Activity.lstNonSchedualed.Count.ToString());
                    xiCountWaitingList.AppendChild(xiCountWaitingList0);
                    xTableAct.AppendChild(xiCountWaitingList);

                    var xdtNextEstimateStart = Doc.CreateElement("dtNextEstimateStart");
                    // A next start less than two minutes away shows the translated word "now"
                    // instead of a time.
                    var xdtNextEstimateStart0 = Doc.CreateTextNode(Activity.dtNextEstimateStart < DateTime.Now.AddMinutes(2) ? _Token.Dictionary.Translate("now", _Token.eLang) : Activity.dtNextEstimateStart.ToString("HH:mm"));
                    xdtNextEstimateStart.AppendChild(xdtNextEstimateStart0);
                    xTableAct.AppendChild(xdtNextEstimateStart);





                    // Late returns are written only in the waiting-list modes, inside the same
                    // branch as the waiting list.
                    if (eListMode == eActvBoard_List_Mode_t.WAITING_LIST || eListMode == eActvBoard_List_Mode_t.BOTH)
                    {

                        for (int LineNodeRow = 0; (Activity.lstNonSchedualed != null) && LineNodeRow < Activity.lstNonSchedualed.Count; LineNodeRow++)
                        {
                            var LineNode = Activity.lstNonSchedualed[LineNodeRow];

                            xTable = Doc.CreateElement("TableNode");
                            xTableAct.AppendChild(xTable);
                            var sTimeStr = "";
                            var bReady = false;

                            // An estimate earlier than the fixed cutoff shows dashes; one within
                            // two minutes shows the translated "Now" with bReady 1, and later ones
                            // show HH:mm.
                            if (LineNode.dtEstimateStart < Convert.ToDateTime("2001-01-01"))
                            {
                                sTimeStr = "- - -";
                            }
                            else
                            if (LineNode.dtEstimateStart < DateTime.Now.AddMinutes(2))
                            {
                                // A null translation becomes an empty string so the text node
                                // always gets a value.
                                sTimeStr = _Token.Dictionary.Translate("Now", _Token.eLang) ?? "";
                                bReady = true;
                            }
                            else
                                sTimeStr = LineNode.dtEstimateStart.ToString("HH:mm");

                            xInfo = Doc.CreateElement("dtEstimateStart");
                            var xdtEstimateStart0 = Doc.CreateTextNode(sTimeStr);
                            xInfo.AppendChild(xdtEstimateStart0);
                            xTable.AppendChild(xInfo);

                            xInfo = Doc.CreateElement("bReady");
                            var xbReady0 = Doc.CreateTextNode(bReady ? "1" : "0");
                            xInfo.AppendChild(xbReady0);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iAddsLineId");
                            var xiAddsLineId = Doc.CreateTextNode(LineNode.iAddsLineId.ToString());
                            xInfo.AppendChild(xiAddsLineId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iAddsQty");
                            var xiAddsQty = Doc.CreateTextNode(LineNode.iAddsQty.ToString());
                            xInfo.AppendChild(xiAddsQty);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("bHasMoreLinesToThisRes_OnThisActv");
                            // The this-activity flag comes from the node's own property, while the
                            // other-activity flag is 1 whenever the count set in Fill is above
                            // zero.
                            var xbHasMoreLinesToThisRes_OnThisActv = Doc.CreateTextNode(LineNode.bHasMoreLinesToThisRes ? "1" : "0");
                            xInfo.AppendChild(xbHasMoreLinesToThisRes_OnThisActv);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("bHasMoreLinesToThisRes_OnOtherActv");
                            var xbHasMoreLinesToThisRes_OnOtherActv = Doc.CreateTextNode(LineNode.iNodesCountOnSameRes_OnOtherActv > 0 ? "1" : "0");
                            xInfo.AppendChild(xbHasMoreLinesToThisRes_OnOtherActv);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iIndex");
                            var xiIndex = Doc.CreateTextNode(LineNode.iIndex.ToString());
                            xInfo.AppendChild(xiIndex);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iClientId");
                            var xiClientId = Doc.CreateTextNode(LineNode.iClientId.ToString());
                            xInfo.AppendChild(xiClientId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iItemId");
                            var xiItemId = Doc.CreateTextNode(LineNode.iItemId.ToString());
                            xInfo.AppendChild(xiItemId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iOrderId");
                            var xiOrderId = Doc.CreateTextNode(LineNode.iOrderId.ToString());
                            xInfo.AppendChild(xiOrderId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("sClientName");
                            // A null client name or phone throws here, and the outer catch then
                            // makes the whole result an empty string.
                            var xsClientName = Doc.CreateTextNode(LineNode.sClientName.ToString());
                            xInfo.AppendChild(xsClientName);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("sClientTel1");
                            var xsClientTel1 = Doc.CreateTextNode(LineNode.sClientTel1.ToString());
                            xInfo.AppendChild(xsClientTel1);
                            xTable.AppendChild(xInfo);



                        }
                        #region "Late To Return"
                        // The LateToReturn element is added even when the list is empty.
                        xListLateToReturn = Doc.CreateElement("LateToReturn");
                        xTableAct.AppendChild(xListLateToReturn);
                        for (int LineNodeRow = 0; (Activity.lstLateToReturn != null) && LineNodeRow < Activity.lstLateToReturn.Count; LineNodeRow++)
                        {
                            var LineNode = Activity.lstLateToReturn[LineNodeRow];

                            xTable = Doc.CreateElement("TableNode");
                            xListLateToReturn.AppendChild(xTable);
                            var sTimeStr = LineNode.dtEstimateStart.ToString("HH:mm");
                            xInfo = Doc.CreateElement("dtEstimateStart");
                            var xdtEstimateStart0 = Doc.CreateTextNode(sTimeStr);
                            xInfo.AppendChild(xdtEstimateStart0);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iAddsLineId");
                            var xiAddsLineId = Doc.CreateTextNode(LineNode.iAddsLineId.ToString());
                            xInfo.AppendChild(xiAddsLineId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iIndex");
                            var xiIndex = Doc.CreateTextNode(LineNode.iIndex.ToString());
                            xInfo.AppendChild(xiIndex);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iItemId");
                            var xiItemId = Doc.CreateTextNode(LineNode.iItemId.ToString());
                            xInfo.AppendChild(xiItemId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iOrderId");
                            var xiOrderId = Doc.CreateTextNode(LineNode.iOrderId.ToString());
                            xInfo.AppendChild(xiOrderId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("sClientName");
                            var xsClientName = Doc.CreateTextNode(LineNode.sClientName.ToString());
                            xInfo.AppendChild(xsClientName);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("sClientTel1");
                            var xsClientTel1 = Doc.CreateTextNode(LineNode.sClientTel1.ToString());
                            xInfo.AppendChild(xsClientTel1);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iResourceId");
                            var xiClientId = Doc.CreateTextNode(LineNode.iResourceId.ToString());
                            xInfo.AppendChild(xiClientId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("sResourceDesc");
                            var xsResourceDesc = Doc.CreateTextNode(LineNode.sResourceDesc.ToString());
                            xInfo.AppendChild(xsResourceDesc);
                            xTable.AppendChild(xInfo);



                        }
                        #endregion
                    }
                    // The in-use list holds resources marked IN_USE by hand, sorted so the
                    // earliest end time comes first.
                    if (eListMode == eActvBoard_List_Mode_t.INUSE_LIST || eListMode == eActvBoard_List_Mode_t.BOTH)
                    {
                        List<CAP_Resource> lstInUse = new List<CAP_Resource>();
                        xListFuture = Doc.CreateElement("CurrInUse");
                        xTableAct.AppendChild(xListFuture);
                        for (int ResourcesRows = 0; (Activity.lstResources != null) && ResourcesRows < Activity.lstResources.Count; ResourcesRows++)
                        {
                            var Resource = Activity.lstResources[ResourcesRows];
                            if (Resource.eManualStatus == ePoolResourceStatus_t.IN_USE)
                            {
                                lstInUse.Add(Resource);
                            }
                        }
                        lstInUse.Sort((x, y) => x.dtCurrEnd.CompareTo(y.dtCurrEnd));
                        for (int iInUseRow = 0; iInUseRow < lstInUse.Count; iInUseRow++)
                        {
                            var Resource = lstInUse[iInUseRow];
                            xTable = Doc.CreateElement("TableNode");
                            xListFuture.AppendChild(xTable);
                            var sTimeStr = "";
                            var bLate = false;
                            // AddDays(0) leaves the time unchanged, so bLate is 1 whenever the end
                            // time is already past.
                            bLate = Resource.dtCurrEnd < DateTime.Now.AddDays(0);

                            sTimeStr = Resource.dtCurrEnd.ToString("HH:mm");
                            xInfo = Doc.CreateElement("dtEstimateStart");
                            var xdtEstimateStart0 = Doc.CreateTextNode(sTimeStr);
                            xInfo.AppendChild(xdtEstimateStart0);
                            xTable.AppendChild(xInfo);

                            xInfo = Doc.CreateElement("bLate");
                            var xbLate0 = Doc.CreateTextNode((bLate ? 1 : 0).ToString());
                            xInfo.AppendChild(xbLate0);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iAddsLineId");
                            var xiAddsLineId = Doc.CreateTextNode(Resource.iAddsLineId.ToString());
                            xInfo.AppendChild(xiAddsLineId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iIndex");
                            var xiAddsQty = Doc.CreateTextNode(Resource.iAddsLineIdIndex.ToString());
                            xInfo.AppendChild(xiAddsQty);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("iResourceId");
                            var xiResourceId = Doc.CreateTextNode(Resource.iId.ToString());
                            xInfo.AppendChild(xiResourceId);
                            xTable.AppendChild(xInfo);
                            xInfo = Doc.CreateElement("sResourceDesc");
                            var xsResourceDesc = Doc.CreateTextNode(Resource.sDesc.ToString());
                            xInfo.AppendChild(xsResourceDesc);
                            xTable.AppendChild(xInfo);
                        }
                    }
                }
                return Doc.OuterXml;
            }
            catch (Exception ex)
            {
                // Any failure while building discards the partial document, so callers get an
                // empty string.
                return "";
            }
        }
        /// <summary>
        /// Does nothing else and always returns false.
        /// </summary>
        public bool bClearLatesFromYesturday()
        {
            return false;

        }
        /// <summary>
        /// Resets every resource's computed and manual status and its order line, then runs
        /// Refresh_ResourcesStatus to mark again the ones the query finds in use, and saves. Only
        /// eStatus is set again, so the manual status stays cleared.
        /// </summary>
        public bool ClearAll(DateTime dtNow, int iActvInterval)
        {
            bool bRetVal = true;
            try
            {
                for (int i = 0; i < _lstActivities.Count; i++)
                {
                    var Activity = _lstActivities[i];
                    for (int j = 0; (Activity.lstResources != null) && j < Activity.lstResources.Count; j++)
                    {
                        var Resource = Activity.lstResources[j];
                        Resource.eStatus = ePoolResourceStatus_t.NOT_ASSIGNED;
                        Resource.eManualStatus = ePoolResourceStatus_t.NOT_ASSIGNED;
                        Resource.iAddsLineId = 0;
                        Resource.iAddsLineIdIndex = 0;
                    }

                }
            }
            catch (Exception ex)
            {
                // A failed reset is logged, and the refresh and save are skipped so no partial
                // state is written.
                CLogger.LogErr("CActvAirPortBoard.ClearAll", ex);
                bRetVal = false;
            }
            if (bRetVal)
            {
                Refresh_ResourcesStatus(dtNow, iActvInterval);
                bRetVal = SavePoolStatus();
            }
            return bRetVal;
        }

    }
}
