/*
 * Holds the timings of one Adds line in lst, filled either by FromString from '~'-joined text or
 * by LoadFromDB from Activities, and written back line by line through InsUpd. Both fill paths set
 * iItemId and iAddsLineId and then call ReadExtraId, which queries through DBInterface.mdb, so the
 * object needs a working interface before either is called.
 */
using System;
using System.Collections.Generic;
using EZdb;

namespace EZResMgr
{
    /// <summary>The timings of one activity extra (CActivityLine), as a text of its lines split by '~'; its extra (Adds.iExtraId).</summary>
    public class ClstActivities
    {
        public CDBInterface DBInterface;
        public List<CActivityLine> lst = new List<CActivityLine>();
        public short iItemId;
        public int iAddsLineId;
        public short iExtraId;

        public ClstActivities(CDBInterface a_DBInterface)
        {
            DBInterface = a_DBInterface;
        }

        public void FromString(string sLines)
        {
            lst.Clear();
            // Null text counts as empty, and empty pieces between separators are dropped.
            foreach (string sLine in (sLines ?? "").Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries))
                lst.Add(CActivityLine.FromString(sLine));
            // With no lines, the ids and iExtraId keep their previous values and no query runs.
            if (lst.Count == 0) return;
            // The ids are taken from the first line only.
            iItemId = lst[0].iItemId;
            iAddsLineId = lst[0].iAddsLineId;
            ReadExtraId();
        }

        public override string ToString()
        {
            // Joins with '~', the separator that FromString splits on.
            return string.Join("~", lst.ConvertAll(x => x.ToString()).ToArray());
        }

        private void ReadExtraId()
        {
            iExtraId = (short)DBInterface.mdb.ExecuteIntScalar("SELECT isnull(iExtraId, 0) FROM Adds WHERE iItemId = " + iItemId + " AND iLineId = " + iAddsLineId);
        }

        /// <summary>Reads the extra's active timings (Activities) in their order.</summary>
        public bool LoadFromDB(short a_iItemId, int a_iAddsLineId)
        {
            iItemId = a_iItemId;
            iAddsLineId = a_iAddsLineId;
            ReadExtraId();
            // Cleared before the query, so a failed query returns false with an empty list.
            lst.Clear();
            System.Data.DataSet ds = DBInterface.mdb.ds("SELECT iIndex, dtStart, dtEnd, iQty, iWorkerId, iRoomStatus FROM Activities WHERE iItemId = " + iItemId +
                " AND iAddsLineId = " + iAddsLineId + " AND iStatus = 1 ORDER BY iIndex");
            if (ds == null) return false;
            // A missing dtEnd takes dtStart, and a missing worker or room status becomes 0; each
            // line gets this object's DBInterface.
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                lst.Add(new CActivityLine
                {
                    iItemId = iItemId, iAddsLineId = iAddsLineId, iIndex = Convert.ToInt16(dr["iIndex"]),
                    dtStart = Convert.ToDateTime(dr["dtStart"]), dtEnd = dr["dtEnd"] == DBNull.Value ? Convert.ToDateTime(dr["dtStart"]) : Convert.ToDateTime(dr["dtEnd"]),
                    iQty = Convert.ToInt16(dr["iQty"]), iWorkerId = dr["iWorkerId"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iWorkerId"]),
                    iRoomStatus = dr["iRoomStatus"] == DBNull.Value ? (short)0 : Convert.ToInt16(dr["iRoomStatus"]), DBInterface = DBInterface
                });
            return true;
        }

        /// <summary>Writes each timing (CActivityLine.InsUpdActivity).</summary>
        public bool InsUpd()
        {
            bool bOk = true;
            foreach (CActivityLine oLine in lst)
            {
                oLine.DBInterface = DBInterface;
                // &= keeps writing the remaining lines after a failure and returns false if any of
                // them failed; an empty list returns true.
                bOk &= oLine.InsUpdActivity();
            }
            return bOk;
        }
    }
}
