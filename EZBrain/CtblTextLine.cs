using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>A text that belongs to an entity (tblTexts): to the online service where the interface has one, else to the local database.</summary>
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

        public bool InsUpd()
        {
            if (_DB.Service != null)
                return _DB.Service.InsUpdTblText(iItemId, (short)etblTextRefType, iRefId, sText) > 0;
            return _DB.mdb.InsUpdRow("tblTexts", 3, "iItemId,iRefType,iRefId,sText,dtRepl", iItemId, (short)etblTextRefType, iRefId, sText, dt.Now());
        }
    }
}
