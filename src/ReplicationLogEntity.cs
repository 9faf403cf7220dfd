/*
 * Writes old-to-new key mappings for one transaction to the OffLineToOnLineLog table through a
 * CMdb connection, and reads them back. The constructor fixes the connection and transaction id
 * that both queries use.
 */
namespace MidaLia
{
    using System;
    using EZdb;

    public class ReplicationLogEntity
    {
        private CMdb _mdb;
        private System.Int16 _iTransId;
        private System.Int16 _iItemId;
        private System.DateTime _dtUpdate;
        private eReplEntityType_t _eEntityType;
        public int _iOldKey;
        public int _iNewKey;

        public ReplicationLogEntity(CMdb a_mdb, Int16 iTransId)
        {
            this._mdb = a_mdb;
            this._iTransId = iTransId;
        }

        public bool LogLine(Int16 iItemId, eReplEntityType_t eReplEntityType, int iOldKey, int iNewKey, short iLineType)
        {
            bool bRet = true;
            try
            {
                // The timestamp is local time at minute precision, so rows logged within the same
                // minute share dtUpdate; the entity type is stored as its integer value.
                string sSQL = String.Format("Insert into OffLineToOnLineLog (iTransId, iItemId, dtUpdate, iEntityType, iOldKey, iNewKey, iLineType) Values({0}, {1}, '{2}', {3}, {4}, {5}, {6})",
                                             this._iTransId,
                                             iItemId,
                                             DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                                             (int)eReplEntityType,
                                             iOldKey,
                                             iNewKey,
                                             iLineType);
                bRet = this._mdb.ExecuteSQL(sSQL);
            }
            catch
            {
                // Any exception, such as a formatting or connection error, is reported as false
                // instead of being thrown.
                bRet = false;
            }
            return bRet;
        }

        public int Get_iNewKey(Int16 iTransId, eReplEntityType_t eReplEntityType, Int16 iItemId, int iOldKey)
        {
            // Filters on the stored transaction id along with item, entity type and old key; the
            // scalar result is returned unchanged.
            string sSQL = String.Format("SELECT iNewKey from OffLineToOnLineLog where iTransId={0} and iItemId = {1} and iEntityType = {2} and iOldKey = {3}", this._iTransId, iItemId, (int)eReplEntityType, iOldKey);
            return this._mdb.ExecuteIntScalar(sSQL);
        }
    }
}
