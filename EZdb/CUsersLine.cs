using EZCommon;

namespace EZdb
{
    /// <summary>A user of the program (Users), sent to the online service; without it (mdb), kept in the local Users.</summary>
    public class CUsersLine
    {
        public CWebService Service;
        public CMdb mdb;
        public int iUserId;
        public string sFullName = "";
        public string sUserName = "";
        public string sUserPwd = "";
        public eUserPermission_t ePermission;
        public bool bActive = true;
        public string sEMaillAdd = "";
        public short iBranchItemId;
        public string sTel1 = "";
        public bool bMidaliaNewsLetter;

        public int InsUpd(short iItemId)
        {
            if (Service == null && mdb != null)
                return InsUpdLocal(iItemId);
            return Service.InsUpdUsers(iItemId, iUserId, sFullName, sUserName, sUserPwd, (short)ePermission, bActive, sEMaillAdd, iBranchItemId, sTel1, bMidaliaNewsLetter);
        }

        /// <summary>The local row of the user: the names given (those left empty stay), and when it was last changed (dtUpdate: the password's age).</summary>
        private int InsUpdLocal(short iItemId)
        {
            EzSqlParam[] aParams = new EzSqlParam[] {
                new EzSqlParam(System.Data.SqlDbType.NVarChar, sUserName ?? "", "@sUserName"),
                new EzSqlParam(System.Data.SqlDbType.NVarChar, sFullName ?? "", "@sFullName"),
                new EzSqlParam(System.Data.SqlDbType.DateTime, dt.Now(), "@dtUpdate") };
            if (mdb.ExecuteIntScalar("SELECT count(*) FROM Users WHERE iUserId = " + iUserId.ToString()) == 0)
                return mdb.ExecuteNonQuery("INSERT INTO Users (iUserId, iItemId, sUserName, sFullName, dtUpdate) VALUES (" + iUserId.ToString() + ", " + iItemId.ToString() +
                    ", @sUserName, @sFullName, @dtUpdate)", aParams) ? iUserId : 0;
            return mdb.ExecuteNonQuery("UPDATE Users SET dtUpdate = @dtUpdate" + (string.IsNullOrEmpty(sUserName) ? "" : ", sUserName = @sUserName") +
                (string.IsNullOrEmpty(sFullName) ? "" : ", sFullName = @sFullName") + " WHERE iUserId = " + iUserId.ToString(), aParams) ? iUserId : 0;
        }
    }
}
