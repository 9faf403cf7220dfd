using System;
using System.Data;
using EZMisc;

namespace EZdb
{
    /// <summary>
    /// Replication of a client station with the online service: sends the reservation lines changed since the last
    /// replication (Reservations.dtUpdate) to the service's store. bStatus tells whether it went through.
    /// </summary>
    public class CReplicator
    {
        private CInfoToken _Token;
        public bool bStatus;

        public CReplicator(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        public void Replicate()
        {
            Replicate("Reservations", _Token.dtLastRepl_LocalTime);
        }

        public void Replicate(string sTable, DateTime dtFrom)
        {
            DateTime dtNow = DateTime.Now;
            bStatus = false;
            try
            {
                if (sTable != "Reservations")
                    return;
                using (CMdb mdb = new CMdb(_Token, _Token.sDataDir + "ErrLog.txt"))
                {
                    DataSet ds = mdb.ds("SELECT iItemId, iLineId, iOrderId, iSubItemId, iRoomId, dtStart, dtEnd, iLineStatus FROM Reservations WHERE iLineType = 0 AND dtUpdate >= '" +
                        dtFrom.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    if (ds == null)
                        return;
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
                _Token.dtLastRepl_LocalTime = dtNow;
                bStatus = true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CReplicator.Replicate " + sTable, ex);
            }
        }
    }
}
