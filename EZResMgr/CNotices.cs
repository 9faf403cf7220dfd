using System;
using System.Data;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>The notices that pop up on the main window at their date and time (Notices with bJumping).</summary>
    public class CNotices
    {
        private CInfoToken _Token;
        private CMdb _mdb;

        public CNotices(CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>The user saw the notice: it pops up no more.</summary>
        public bool UpdNoticeJumped(short iItemId, int iNoticeId)
        {
            return _mdb.ExecuteNonQuery("UPDATE Notices SET bJumping = 0 WHERE iItemId = @iItemId AND iNoticeId = @iNoticeId",
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                new EzSqlParam(SqlDbType.Int, iNoticeId, "@iNoticeId"));
        }

        /// <summary>The notice pops up again on dtNext's day at sTime (HH:mm).</summary>
        public bool UpdNoticeTiming(short iItemId, int iNoticeId, DateTime dtNext, string sTime)
        {
            return _mdb.ExecuteNonQuery("UPDATE Notices SET dtDate = @dtDate, sTime = @sTime, bJumping = 1 WHERE iItemId = @iItemId AND iNoticeId = @iNoticeId",
                new EzSqlParam(SqlDbType.DateTime, dtNext.Date, "@dtDate"),
                new EzSqlParam(SqlDbType.NVarChar, sTime, "@sTime"),
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                new EzSqlParam(SqlDbType.Int, iNoticeId, "@iNoticeId"));
        }
    }
}
