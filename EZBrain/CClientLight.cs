/*
 * Holds one client's display details and fills them from the database each time iClientId is set,
 * as long as a database interface was given. The parameterless constructor yields an object whose
 * fields are only set by hand.
 */
using System;
using System.Data;
using EZdb;

namespace EZBrain
{
    /// <summary>The few details of a client that lists and slips show; setting iClientId reads them from Clients of the parent property.</summary>
    public class CClientLight
    {
        private short _iParentItemId;
        private CDBInterface _DB;
        private int _iClientId;
        public string sFullName = "";
        public string sID = "";
        public string sTel1 = "";
        public string sAddress = "";
        public bool bClientNoVat;

        public CClientLight()
        {
        }

        public CClientLight(short iParentItemId, EZCommon.BCDBInterface DB)
        {
            _iParentItemId = iParentItemId;
            // A DB that is not a CDBInterface leaves _DB null, and then setting iClientId stores
            // the id without reading anything.
            _DB = DB as CDBInterface;
        }

        public int iClientId
        {
            get { return _iClientId; }
            set
            {
                _iClientId = value;
                if (_DB != null)
                    Load();
            }
        }

        private void Load()
        {
            // Blanked first so that a client not found, or a failed read, leaves empty details
            // rather than those of the previous client.
            sFullName = sID = sTel1 = sAddress = "";
            bClientNoVat = false;
            try
            {
                DataSet ds = _DB.mdb.ds("SELECT sFullName, sID, sTel1, sAddress, bNoVat FROM Clients WHERE iItemId = " + _iParentItemId.ToString() + " AND iClientId = " + _iClientId.ToString());
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    return;
                DataRow dr = ds.Tables[0].Rows[0];
                sFullName = dr["sFullName"].ToString();
                sID = dr["sID"].ToString();
                sTel1 = dr["sTel1"].ToString();
                sAddress = dr["sAddress"].ToString();
                // A null bNoVat counts as false.
                bClientNoVat = dr["bNoVat"] != DBNull.Value && Convert.ToBoolean(dr["bNoVat"]);
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CClientLight.Load", ex);
            }
        }
    }
}
