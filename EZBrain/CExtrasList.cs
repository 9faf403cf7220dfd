using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>The extras of a property's price list (ItemExtrasPriceList), read from the database.</summary>
    public class CExtrasList
    {
        private CDBInterface _dbi;
        private short _iItemId;
        public List<CExtra> lstExtras = new List<CExtra>();

        public CExtrasList(CDBInterface a_dbi)
        {
            _dbi = a_dbi;
        }

        public CExtrasList(CDBInterface a_dbi, short iItemId, short iParentItemId, eLang_t eLang)
        {
            _dbi = a_dbi;
            _iItemId = iItemId;
            LoadFromDB();
        }

        /// <summary>The extras of property iItemId (an apartment property sells the same price list).</summary>
        public bool LoadFromDB(short iItemId, eItemsType_t eItemsType, eLang_t eLang)
        {
            return LoadFromDB(iItemId, eLang);
        }

        public bool LoadFromDB()
        {
            lstExtras.Clear();
            DataSet ds = _dbi.mdb.ds("SELECT * FROM ItemExtrasPriceList WHERE iItemId = " + _iItemId.ToString() + " ORDER BY iExtraId");
            if (ds == null)
                return false;
            foreach (DataRow dr in ds.Tables[0].Rows)
                lstExtras.Add(new CExtra(_dbi, dr));
            return true;
        }

        /// <summary>Reads the list of property iItemId.</summary>
        public bool LoadFromDB(short iItemId, eLang_t eLang)
        {
            _iItemId = iItemId;
            return LoadFromDB();
        }

        /// <summary>Reads the one extra iExtraId of property iItemId into the list (the list of a property that lacked it).</summary>
        public bool LoadFromDB(short iItemId, short iExtraId, eLang_t eLang)
        {
            DataSet ds = _dbi.mdb.ds("SELECT * FROM ItemExtrasPriceList WHERE iItemId = " + iItemId.ToString() + " AND iExtraId = " + iExtraId.ToString());
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            lstExtras.RemoveAll(x => x.iExtraId == iExtraId);
            lstExtras.Add(new CExtra(_dbi, ds.Tables[0].Rows[0]));
            return true;
        }

        /// <summary>Reads the list again (the price list may have changed).</summary>
        public void Refresh()
        {
            LoadFromDB();
        }

        /// <summary>The extra iExtraId; null where the list lacks it.</summary>
        public CExtra GetExtraBy_iExtraId(int iExtraId)
        {
            return lstExtras.Find(x => x.iExtraId == iExtraId);
        }
    }
}
