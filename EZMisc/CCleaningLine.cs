/*
 * Holds one room cleaning record and saves it. When the token's mode is OnLine it goes through the
 * web service; otherwise it is written to the local Cleanings table.
 */
using System;
using EZCommon;
using EZdb;

namespace EZMisc
{
    /// <summary>A cleaning of a room (Cleanings): to the online service where the station works on line, else to the local database.</summary>
    public class CCleaningLine
    {
        private CInfoToken _Token;
        private CMdb _mdb;
        public int iCleaningId;
        public short iCleanId;
        public int iOrderId;
        public short iRoomId;
        public int iTimingType;
        public int iTimingTypeValue;
        public DateTime dtDate;
        /// <summary>
        /// A new line carries status 1 unless the caller changes it.
        /// </summary>
        public short iLineStatus = 1;

        public CCleaningLine(short a_iCleanId, CInfoToken a_Token, CMdb a_mdb)
        {
            iCleanId = a_iCleanId;
            _Token = a_Token;
            _mdb = a_mdb;
        }

        public bool InsUpd()
        {
            // The online save succeeds only when the service returns a positive value.
            if (_Token.eAppMode == AppMode.OnLine)
                return new CWebService(_Token).InsUpdCleaning(_Token.iItemId, iCleaningId, iCleanId, iOrderId, iRoomId, iTimingType, iTimingTypeValue, dtDate, iLineStatus) > 0;
            // The column list and the values are in the same order, with the token's iItemId first
            // and the current time from dt.Now() last as dtRepl.
            return _mdb.InsUpdRow("Cleanings", 2, "iItemId,iCleaningId,iCleanId,iOrderId,iRoomId,iTimingType,iTimingTypeValue,dtDate,iLineStatus,dtRepl",
                _Token.iItemId, iCleaningId, iCleanId, iOrderId, iRoomId, iTimingType, iTimingTypeValue, dtDate, iLineStatus, dt.Now());
        }
    }
}
