using System;
using System.Collections.Generic;
using EZCommon;
using EZdb;

namespace EZResMgr
{
    /// <summary>
    /// The program's words in the user's language: the Dictionary table (sKey, iLang, sValue), read once by Init().
    /// A word that the table lacks is shown as its key.
    /// </summary>
    public class CDictionary
    {
        private CMdb _mdb;
        private eLang_t _eLang;
        private Dictionary<string, string> _lstWords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CDictionary(CMdb a_mdb, eLang_t a_eLang)
        {
            _mdb = a_mdb;
            _eLang = a_eLang;
        }

        /// <summary>The words read again (after a replication brought new ones).</summary>
        public void ReInit()
        {
            Init();
        }

        public void Init()
        {
            _lstWords.Clear();
            try
            {
                System.Data.DataSet ds = _mdb.ds("SELECT sKey, sValue FROM Dictionary WHERE iLang = " + ((int)_eLang).ToString());
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    _lstWords[dr["sKey"].ToString()] = dr["sValue"].ToString();
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CDictionary.Init", ex);
            }
        }

        public string Translate(string sKey)
        {
            string sValue;
            if (sKey != null && _lstWords.TryGetValue(sKey, out sValue))
                return sValue;
            return sKey;
        }

        public string Translate(string sKey, eLang_t eLang)
        {
            if (eLang == _eLang)
                return Translate(sKey);
            return _mdb.Translate(sKey, eLang);
        }
    }
}
