using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>The program's messages (Msgs) in the station's language, read once at the start.</summary>
    public class CMsgs
    {
        private Dictionary<int, string> _dicMsgs = new Dictionary<int, string>();
        private CMdb _mdb;
        private eLang_t _eLang;

        public CMsgs(CMdb a_mdb, eLang_t a_eLang)
        {
            _mdb = a_mdb;
            _eLang = a_eLang;
            try
            {
                DataSet ds = _mdb.ds("SELECT iMsgId, sMsg FROM Msgs WHERE iLang = " + ((int)_eLang).ToString());
                foreach (DataRow dr in ds.Tables[0].Rows)
                    _dicMsgs[Convert.ToInt32(dr["iMsgId"])] = Convert.ToString(dr["sMsg"]);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMsgs", ex);
            }
        }

        /// <summary>The message iMsgId; read from the database where it was not there at the start.</summary>
        public string Msg(int iMsgId)
        {
            string sMsg;
            if (_dicMsgs.TryGetValue(iMsgId, out sMsg))
                return sMsg;
            return _mdb.Msg(iMsgId, _eLang);
        }
    }
}
