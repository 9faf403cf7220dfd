using System;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>
    /// A reservation read from the station's database to be changed there (e.g. brought back after a cancel): Fill reads the order's
    /// lines, CheckVacancy finds whether their rooms are still free on their nights (bVacancy).
    /// </summary>
    public class COffLineEditReservation
    {
        private short _iItemId;
        private CInfoToken _Token;
        private CMdb _mdb;
        public int iOrderId;
        public eOrderLineType_t eLineType;
        public DataSet dsLines;
        public bool bVacancy = true;

        public COffLineEditReservation(short a_iItemId, CInfoToken a_Token, CMdb a_mdb)
        {
            _iItemId = a_iItemId;
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public bool Fill(short iParentItemId, short iItemId, eOrderLineType_t a_eLineType, int a_iOrderId, short iLang, ref DataSet ds, bool bCoordinatePayments, eResFill_t eFill)
        {
            _iItemId = iItemId;
            iOrderId = a_iOrderId;
            eLineType = a_eLineType;
            dsLines = _mdb.ds("SELECT iLineId, iSubItemId, iRoomId, dtStart, dtEnd, iStatus FROM Reservations WHERE iItemId = " + iItemId + " AND iOrderId = " + iOrderId +
                " AND iLineType = " + (int)eLineType);
            ds = dsLines;
            return dsLines != null;
        }

        /// <summary>False (bVacancy) where another active line holds a room of these lines on one of their nights (dtStart to dtEnd, both included).</summary>
        public bool CheckVacancy(CMdb mdb)
        {
            bVacancy = true;
            if (dsLines == null) return bVacancy;
            foreach (DataRow dr in dsLines.Tables[0].Rows)
            {
                if (dr["iRoomId"] == DBNull.Value || Convert.ToInt32(dr["iRoomId"]) <= 0) continue;
                string sStart = Convert.ToDateTime(dr["dtStart"]).ToString("yyyy-MM-dd"), sEnd = Convert.ToDateTime(dr["dtEnd"]).ToString("yyyy-MM-dd");
                if (mdb.ExecuteIntScalar("SELECT count(*) FROM Reservations WHERE iItemId = " + _iItemId + " AND iRoomId = " + dr["iRoomId"] +
                    " AND iStatus = 1 AND NOT (iOrderId = " + iOrderId + " AND iLineType = " + (int)eLineType + ")" +
                    " AND dtStart <= '" + sEnd + "' AND dtEnd >= '" + sStart + "'") > 0)
                    bVacancy = false;
            }
            return bVacancy;
        }
    }
}
