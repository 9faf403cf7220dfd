/*
 * Loads room type ids and their descriptions from SubItems into a dictionary, for one property
 * when iItemId is above 0 and for every property otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EZMisc;

namespace EZCommon
{
    /// <summary>The kinds of room (SubItems) of a property, or of all the station's properties (iItemId 0): iSubItemId to its name.</summary>
    public class CSubItemList
    {
        public Dictionary<int, string> lstSubItems = new Dictionary<int, string>();

        public bool LoadFromDB(BCDBInterface oDBInterface, short iItemId)
        {
            // Cleared first, so after a failure the dictionary holds only the rows read before it.
            lstSubItems.Clear();
            try
            {
                // The interface must be a CDBInterface; any other kind throws here and LoadFromDB
                // returns false.
                EZdb.CMdb mdb = ((EZdb.CDBInterface)oDBInterface).mdb;
                DataSet ds = mdb.ds("SELECT iSubItemId, sDesc FROM SubItems" + (iItemId > 0 ? " WHERE iItemId = " + iItemId.ToString() : "") + " ORDER BY iSubItemId");
                foreach (DataRow dr in ds.Tables[0].Rows)
                    lstSubItems[Convert.ToInt32(dr["iSubItemId"])] = Convert.ToString(dr["sDesc"]);
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CSubItemList.LoadFromDB", ex);
                return false;
            }
        }
    }
}
