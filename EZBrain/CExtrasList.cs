using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>The extras of a property (ItemExtrasPriceList), with their descriptions.</summary>
    public class CExtrasList
    {
        private CDBInterface _DB;
        public List<CExtra> lstExtras = new List<CExtra>();

        public CExtrasList(CDBInterface a_DB)
        {
            _DB = a_DB;
        }

        /// <summary>Reads the extras of iItemId; false where the database failed.</summary>
        public bool LoadFromDB(short iItemId, eLang_t eLang)
        {
            lstExtras.Clear();
            DataSet ds = _DB.mdb.ds("SELECT iItemId, iExtraId, sDesc, cPrice FROM ItemExtrasPriceList WHERE iItemId = " + iItemId.ToString() + " ORDER BY iExtraId");
            if (ds == null)
                return false;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CExtra oExtra = new CExtra(_DB);
                oExtra.iItemId = Convert.ToInt16(dr["iItemId"]);
                oExtra.iExtraId = Convert.ToInt16(dr["iExtraId"]);
                oExtra.sDesc = dr["sDesc"].ToString();
                oExtra.cPrice = CMisc.ToDecimal(dr["cPrice"]);
                lstExtras.Add(oExtra);
            }
            return true;
        }

        /// <summary>The extra of that number; null where the list lacks it.</summary>
        public CExtra GetExtraBy_iExtraId(short iExtraId)
        {
            return lstExtras.Find(x => x.iExtraId == iExtraId);
        }
    }
}
