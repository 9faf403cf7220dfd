using System;
using System.Data;
using EZMisc;
using EZdb;

namespace EZCommon.Common
{
    /// <summary>Fills the descriptive columns of a report's rows from the codes that they hold.</summary>
    public class CFill_MetaData
    {
        private CDBInterface _DBInterface;

        public CFill_MetaData(CDBInterface a_DBInterface)
        {
            _DBInterface = a_DBInterface;
        }

        /// <summary>Writes the client's name and telephone (Clients) into the sClientName / sTel1 columns of each row by its iClientId;
        /// bAddCols adds the columns where the rows lack them.</summary>
        public void FillUp_ClientDetails(ref DataView dv, CInfoToken _Token, bool bAddCols)
        {
            DataTable tbl = dv.Table;
            if (!tbl.Columns.Contains("iClientId")) return;
            foreach (string sCol in new string[] { "sClientName", "sTel1" })
            {
                if (!tbl.Columns.Contains(sCol))
                {
                    if (!bAddCols) continue;
                    tbl.Columns.Add(sCol, typeof(string));
                }
                tbl.Columns[sCol].ReadOnly = false;
            }
            foreach (DataRow dr in tbl.Rows)
            {
                if (dr["iClientId"] == DBNull.Value) continue;
                DataSet ds = _DBInterface.mdb.ds("SELECT sFullName, sTel1 FROM Clients WHERE iClientId = " + Convert.ToInt32(dr["iClientId"]).ToString());
                if (ds == null || ds.Tables[0].Rows.Count == 0) continue;
                if (tbl.Columns.Contains("sClientName")) dr["sClientName"] = ds.Tables[0].Rows[0]["sFullName"].ToString();
                if (tbl.Columns.Contains("sTel1")) dr["sTel1"] = ds.Tables[0].Rows[0]["sTel1"].ToString();
            }
        }
    }
}
