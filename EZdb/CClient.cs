/*
 * Holds one client's details and fills them from a Clients row. Fill looks the client up under the
 * given property or its parent property. Str, Num and Date turn database nulls into "", 0 and the
 * date CMisc.dt20000101 gives. TurnOnSetFlags only sets bAllSet.
 */
using System;
using System.Data;
using EZCommon;

namespace EZdb
{
    /// <summary>A client (a line of Clients, kept under the parent property).</summary>
    public class CClient : BCClient
    {
        private CMdb _mdb;
        public string sFullName = "", sTitle = "", sID = "", sTel1 = "", sTel2 = "", sFax = "", sEmailAdd = "";
        public string sAddress = "", sAddress2 = "", sZipCode = "", sCarPlateNo = "", sRemark = "", sRemark2 = "", sHashClientId = "";
        public short iLang, iCountryId;
        public int iStatus;
        public int iFlag;
        public bool bActive = true, bBlackList, bNoNewsLetter, bNoVat, bVIP;
        public DateTime dtBirth, dtBirth2, dtMarriage, dtNoNewsLetter;

        /// <summary>Whether every detail is to be sent (TurnOnSetFlags), not only those set since the client was read.</summary>
        public bool bAllSet;

        public void TurnOnSetFlags()
        {
            bAllSet = true;
        }

        public CClient(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        /// <summary>Reads client iClientId of property iItemId (or of its parent property, which keeps the clients); false where there is none.</summary>
        public bool Fill(EZCommon.BCDBInterface dbi, short a_iItemId, int a_iClientId)
        {
            // The IN list matches a row kept under a_iItemId or under that property's parent. dbi
            // must be a CDBInterface, or the cast throws.
            DataSet ds = ((CDBInterface)dbi).mdb.ds("SELECT * FROM Clients WHERE iClientId = " + a_iClientId.ToString() +
                " AND iItemId IN (" + a_iItemId.ToString() + ", (SELECT iParentItemId FROM Items WHERE iItemId = " + a_iItemId.ToString() + "))");
            if (ds == null || ds.Tables[0].Rows.Count == 0)
                return false;
            // Where both properties hold this iClientId, only the first row returned is read.
            DataRow dr = ds.Tables[0].Rows[0];
            // iItemId is taken from the row, so it names the property that actually keeps the
            // client, which may be the parent rather than a_iItemId.
            iItemId = Convert.ToInt16(dr["iItemId"]);
            iClientId = Convert.ToInt32(dr["iClientId"]);
            sFullName = Str(dr, "sFullName"); sTitle = Str(dr, "sTitle"); sID = Str(dr, "sID");
            sTel1 = Str(dr, "sTel1"); sTel2 = Str(dr, "sTel2"); sFax = Str(dr, "sFax"); sEmailAdd = Str(dr, "sEmailAdd");
            sAddress = Str(dr, "sAddress"); sAddress2 = Str(dr, "sAddress2"); sZipCode = Str(dr, "sZipCode");
            sCarPlateNo = Str(dr, "sCarPlateNo"); sRemark = Str(dr, "sRemark"); sRemark2 = Str(dr, "sRemark2"); sHashClientId = Str(dr, "sHashClientId");
            iLang = (short)Num(dr, "iLang"); iStatus = Num(dr, "iStatus"); iCountryId = (short)Num(dr, "iCountryId"); iFlag = Num(dr, "iFlag");
            // Flag columns are read as numbers: any nonzero value is true. A null bActive reads as
            // false, unlike the field's default of true.
            bActive = Num(dr, "bActive") != 0; bBlackList = Num(dr, "bBlackList") != 0; bNoNewsLetter = Num(dr, "bNoNewsLetter") != 0;
            bNoVat = Num(dr, "bNoVat") != 0; bVIP = Num(dr, "bVIP") != 0;
            dtBirth = Date(dr, "dtBirth"); dtBirth2 = Date(dr, "dtBirth2"); dtMarriage = Date(dr, "dtMarriage"); dtNoNewsLetter = Date(dr, "dtNoNewsLetter");
            return true;
        }

        /// <summary>
        /// Null becomes ""; any other value goes through ToString.
        /// </summary>
        private static string Str(DataRow dr, string sCol)
        {
            return dr[sCol] == DBNull.Value ? "" : dr[sCol].ToString();
        }

        /// <summary>
        /// Null becomes 0; other values go through Convert.ToInt32, which throws on text that isn't
        /// a number.
        /// </summary>
        private static int Num(DataRow dr, string sCol)
        {
            return dr[sCol] == DBNull.Value ? 0 : Convert.ToInt32(dr[sCol]);
        }

        private static DateTime Date(DataRow dr, string sCol)
        {
            // A null date becomes the value CMisc.dt20000101 returns, not DateTime.MinValue, so a
            // date that was never set can be told apart by that value.
            return dr[sCol] == DBNull.Value ? EZMisc.CMisc.dt20000101() : Convert.ToDateTime(dr[sCol]);
        }
    }
}
