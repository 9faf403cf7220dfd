using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>A text that belongs to an entity (tblTexts, keyed by iItemId, iRefType, iRefId): to the online service where the interface has one, else to the local database.</summary>
    public class CtblTextLine
    {
        private CDBInterface _DB;
        public short iItemId;
        public etblTextRefType_t etblTextRefType;
        public int iRefId;
        public string sText = "";

        public CtblTextLine(BCDBInterface a_DB)
        {
            _DB = (CDBInterface)a_DB;
        }

        /// <summary>The text kept in the local database (sText; "" where there is none).</summary>
        public bool LoadFromDB()
        {
            sText = _DB.mdb.ExecuteScaler("SELECT sText FROM tblTexts WHERE iItemId = " + iItemId.ToString() + " AND iRefType = " +
                ((short)etblTextRefType).ToString() + " AND iRefId = " + iRefId.ToString()) ?? "";
            return sText.Length > 0;
        }

        public bool InsUpd()
        {
            if (_DB.Service != null)
                return _DB.Service.InsUpdTblText(iItemId, (short)etblTextRefType, iRefId, sText) > 0;
            string sWhere = " WHERE iItemId = " + iItemId.ToString() + " AND iRefType = " + ((short)etblTextRefType).ToString() + " AND iRefId = " + iRefId.ToString();
            EzSqlParam[] aParams = new EzSqlParam[] {
                new EzSqlParam(System.Data.SqlDbType.NText, sText ?? "", "@sText"),
                new EzSqlParam(System.Data.SqlDbType.DateTime, dt.Now(), "@dtRepl") };
            if (_DB.mdb.ExecuteIntScalar("SELECT count(*) FROM tblTexts" + sWhere) > 0)
                return _DB.mdb.ExecuteNonQuery("UPDATE tblTexts SET sText = @sText, dtRepl = @dtRepl" + sWhere, aParams);
            return _DB.mdb.ExecuteNonQuery("INSERT INTO tblTexts (iItemId, iRefType, iRefId, sText, dtRepl) VALUES (" + iItemId.ToString() + ", " +
                ((short)etblTextRefType).ToString() + ", " + iRefId.ToString() + ", @sText, @dtRepl)", aParams);
        }
    }
}
