/*
 * Keeps a per-item table of key pairs in tmpLineKeys, each with a key type, an old value and later
 * a new value. Ins adds a pair with only the old value and status 0, and UpdNewVal fills in the
 * new value afterwards. The ds overloads read the pairs back for an item, optionally of one key
 * type.
 */
using System;
using System.Data;
using EZCommon;
using EZMisc;
using EZdb;

namespace MidaLia
{
    public class CtmpLineKeys
    {
        CMdb _mdb;

        public CtmpLineKeys(CMdb a_mdb)
        {
            _mdb = a_mdb;
        }

        public DataSet ds(short iItemId)
        {
            string sSQL = string.Format("select * from tmpLineKeys where iItemId = {0}", iItemId);
            return _mdb.ds(sSQL);
        }

        public DataSet ds(short iItemId, eLineKeyType_t eLineKeyType)
        {
            string sSQL = string.Format("select * from tmpLineKeys where iItemId = {0} and iKeyType = {1}",
                iItemId, (int)eLineKeyType);
            return _mdb.ds(sSQL);
        }

        /// <summary>
        /// After a successful insert, returns the highest iLineId for the item, which is taken as
        /// the new line's id. A return of 0 means the insert failed.
        /// </summary>
        public int Ins(short iItemId, eLineKeyType_t eLineKeyType, int iOldVal)
        {
            short iStatus = 0;
            int iLineId = 0;
            // Placeholders are replaced as plain text, so the values go into the statement
            // directly.
            string sSQL = "insert into tmpLineKeys (iItemId, iKeyType, iOldVal, iStatus) Values (@iItemId, @iKeyType, @iOldVal, @iStatus)";
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@iKeyType", ((int)eLineKeyType).ToString());
            sSQL = sSQL.Replace("@iOldVal", iOldVal.ToString());
            sSQL = sSQL.Replace("@iStatus", iStatus.ToString());
            if (_mdb.ExecuteSQL(sSQL))
            {
                sSQL = string.Format("select max(iLineId) from tmpLineKeys where iItemId = {0}", iItemId);
                iLineId = _mdb.ExecuteIntScalar(sSQL);
            }
            return iLineId;
        }

        /// <summary>
        /// Every row with the same item, type and old value gets the new value, so duplicate old
        /// values all map to it.
        /// </summary>
        public bool UpdNewVal(short iItemId, eLineKeyType_t eLineKeyType, int iOldVal, int iNewVal)
        {
            string sSQL = "update tmpLineKeys set iNewVal = @iNewVal where iItemId = @iItemId and iKeyType = @iKeyType and iOldVal = @iOldVal";
            sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
            sSQL = sSQL.Replace("@iKeyType", ((int)eLineKeyType).ToString());
            sSQL = sSQL.Replace("@iOldVal", iOldVal.ToString());
            sSQL = sSQL.Replace("@iNewVal", iNewVal.ToString());
            return _mdb.ExecuteSQL(sSQL);
        }
    }
}
