using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>A remark that belongs to an entity (tblRemarks): to the online service where the interface has one, else to the local database.</summary>
    public class CtblRemarkLine
    {
        private CDBInterface _DB;
        public short iItemId;
        public etblTextRefType_t etblTextRefType;
        public int iRefId;
        public string sRemark = "";

        public CtblRemarkLine(BCDBInterface a_DB)
        {
            _DB = (CDBInterface)a_DB;
        }

        /// <summary>Reads the remark of (iItemId, etblTextRefType, iRefId); sRemark is null where there is none.</summary>
        public bool LoadFromDB()
        {
            sRemark = _DB.mdb.ExecuteScaler("SELECT sRemark FROM tblRemarks WHERE iItemId = " + iItemId.ToString() +
                " AND iRefType = " + ((short)etblTextRefType).ToString() + " AND iRefId = " + iRefId.ToString());
            return sRemark != null;
        }

        public bool InsUpd()
        {
            if (_DB.Service != null)
                return _DB.Service.InsUpdTblRemark(iItemId, (short)etblTextRefType, iRefId, sRemark) > 0;
            return _DB.mdb.InsUpdRow("tblRemarks", 3, "iItemId,iRefType,iRefId,sRemark,dtRepl", iItemId, (short)etblTextRefType, iRefId, sRemark, dt.Now());
        }
    }
}
