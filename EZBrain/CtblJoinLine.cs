using EZCommon;
using EZdb;
using EZMisc;

namespace EZBrain
{
    /// <summary>A link between two entities (tblJoins): to the online service where the interface has one, else to the local database.</summary>
    public class CtblJoinLine
    {
        private CDBInterface _DB;
        public short iItemId;
        public eJoinType_t eJoinType;
        public int iLeftId;
        public int iRightId;
        public bool bActive = true;
        public string sText = "";

        public CtblJoinLine(BCDBInterface a_DB)
        {
            _DB = (CDBInterface)a_DB;
        }

        public bool InsUpd()
        {
            if (_DB.Service != null)
                return _DB.Service.InsUpdTblJoin(iItemId, (short)eJoinType, iLeftId, iRightId, bActive, sText) > 0;
            return _DB.mdb.InsUpdRow("tblJoins", 4, "iItemId,iJoinType,iLeftId,iRightId,bActive,sText,dtRepl",
                iItemId, (short)eJoinType, iLeftId, iRightId, bActive, sText, dt.Now());
        }
    }
}
