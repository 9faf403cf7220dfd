using System;
using System.Data;
using EZCommon;

namespace EZdb
{
    /// <summary>A client's details: a row of Clients.</summary>
    public class CClient : BCClient
    {
        private CMdb _mdb;

        public string sFullName = "";
        public string sID = "";
        public string sTel1 = "";
        public string sTel2 = "";
        public string sEmailAdd = "";
        public string sAddress = "";
        public string sRemark = "";
        public DateTime dtBirth = new DateTime(2001, 1, 1);

        public CClient(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        /// <summary>Reads the client iClientId of iItemId from the database of DBInterface (or of this client); false where there is no such client.</summary>
        public bool Fill(BCDBInterface DBInterface, short a_iItemId, int a_iClientId)
        {
            try
            {
                CMdb mdb = DBInterface is CDBInterface && ((CDBInterface)DBInterface).mdb != null ? ((CDBInterface)DBInterface).mdb : _mdb;
                DataSet ds = mdb.ds("SELECT * FROM Clients WHERE iItemId = " + a_iItemId.ToString() + " AND iClientId = " + a_iClientId.ToString());
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    return false;
                DataRow dr = ds.Tables[0].Rows[0];
                iItemId = a_iItemId;
                iClientId = a_iClientId;
                sFullName = Text(dr, "sFullName");
                sID = Text(dr, "sID");
                sTel1 = Text(dr, "sTel1");
                sTel2 = Text(dr, "sTel2");
                sEmailAdd = Text(dr, "sEmailAdd");
                sAddress = Text(dr, "sAddress");
                sRemark = Text(dr, "sRemark");
                if (dr.Table.Columns.Contains("dtBirth") && !dr.IsNull("dtBirth"))
                    dtBirth = Convert.ToDateTime(dr["dtBirth"]);
                return true;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CClient.Fill", ex);
                return false;
            }
        }

        private static string Text(DataRow dr, string sCol)
        {
            return dr.Table.Columns.Contains(sCol) ? dr[sCol].ToString() : "";
        }
    }
}
