/*
 * Holds one timing of an activity in fields and carries it as a string of fields joined by '^' in
 * a fixed order. ToString and FromString use the invariant format "yyyy-MM-dd HH:mm" for the
 * dates, so seconds are lost in a round trip. InsUpdActivity and UpdActivity_RoomStatus write to
 * the Activities table through DBInterface.mdb, so DBInterface must be set first. Both find the
 * row by iItemId, iAddsLineId and iIndex, and both stamp dtRepl with the current time.
 */
using System;
using System.Globalization;
using EZCommon;
using EZdb;
using EZMisc;

namespace EZResMgr
{
    /// <summary>
    /// A timing of an activity extra (a line of Activities: the extra's line iAddsLineId, its index, its start and end, its
    /// persons, its attendant and the room's status); as text "iItemId^iAddsLineId^iIndex^dtStart^dtEnd^iQty^iWorkerId^iRoomStatus".
    /// </summary>
    public class CActivityLine
    {
        public short iItemId;
        public int iAddsLineId;
        public short iIndex;
        public DateTime dtStart;
        public DateTime dtEnd;
        /// <summary>
        /// The default is 1. FromString keeps it only when the sixth field is missing; a field that
        /// is present but unreadable makes it 0.
        /// </summary>
        public short iQty = 1;
        public short iWorkerId;
        public short iRoomStatus;
        public CDBInterface DBInterface;

        private const string sDateFormat = "yyyy-MM-dd HH:mm";

        public override string ToString()
        {
            return string.Join("^", new string[] { iItemId.ToString(), iAddsLineId.ToString(), iIndex.ToString(),
                dtStart.ToString(sDateFormat, CultureInfo.InvariantCulture), dtEnd.ToString(sDateFormat, CultureInfo.InvariantCulture),
                iQty.ToString(), iWorkerId.ToString(), iRoomStatus.ToString() });
        }

        public static CActivityLine FromString(string sLine)
        {
            // Split keeps empty fields. A missing field leaves its default, and an unreadable one
            // becomes 0, or DateTime.MinValue for a date, because TryParse writes that on failure.
            // For example, "7^12" gives iItemId 7, iAddsLineId 12, iIndex 0 and iQty 1.
            string[] as1 = sLine.Split('^');
            CActivityLine oLine = new CActivityLine();
            // Split always returns at least one field, even for "", so this index is always there.
            short.TryParse(as1[0], out oLine.iItemId);
            if (as1.Length > 1) int.TryParse(as1[1], out oLine.iAddsLineId);
            if (as1.Length > 2) short.TryParse(as1[2], out oLine.iIndex);
            if (as1.Length > 3) DateTime.TryParse(as1[3], CultureInfo.InvariantCulture, DateTimeStyles.None, out oLine.dtStart);
            if (as1.Length > 4) DateTime.TryParse(as1[4], CultureInfo.InvariantCulture, DateTimeStyles.None, out oLine.dtEnd);
            if (as1.Length > 5) short.TryParse(as1[5], out oLine.iQty);
            if (as1.Length > 6) short.TryParse(as1[6], out oLine.iWorkerId);
            if (as1.Length > 7) short.TryParse(as1[7], out oLine.iRoomStatus);
            return oLine;
        }

        private string sKey
        {
            // Builds the row's key with a leading space so it can be appended directly to a
            // statement, for example " WHERE iItemId = 3 AND iAddsLineId = 40 AND iIndex = 2".
            get { return " WHERE iItemId = " + iItemId + " AND iAddsLineId = " + iAddsLineId + " AND iIndex = " + iIndex; }
        }

        /// <summary>Writes the timing (Activities): a new line, or the one of its index changed; iQty 0 takes it off (iStatus 0).</summary>
        public bool InsUpdActivity()
        {
            CMdb mdb = DBInterface.mdb;
            string sNow = dt.Now().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            string sStart = dtStart.ToString(sDateFormat, CultureInfo.InvariantCulture), sEnd = dtEnd.ToString(sDateFormat, CultureInfo.InvariantCulture);
            // An existing row is updated, and iStatus becomes 0 when iQty is 0 or less.
            // iRoomStatus is not written by this update.
            if (mdb.ExecuteIntScalar("SELECT count(*) FROM Activities" + sKey) > 0)
                return mdb.ExecuteSQL("UPDATE Activities SET dtStart = '" + sStart + "', dtEnd = '" + sEnd + "', iQty = " + iQty + ", iWorkerId = " + iWorkerId +
                    ", iStatus = " + (iQty > 0 ? 1 : 0) + ", dtRepl = '" + sNow + "'" + sKey);
            // When there is no row and no quantity, nothing is written and the method returns
            // true.
            if (iQty <= 0) return true;
            return mdb.ExecuteSQL("INSERT INTO Activities (iItemId, iAddsLineId, iIndex, dtStart, dtEnd, iQty, iWorkerId, iRoomStatus, iStatus, dtRepl) VALUES (" +
                iItemId + ", " + iAddsLineId + ", " + iIndex + ", '" + sStart + "', '" + sEnd + "', " + iQty + ", " + iWorkerId + ", " + iRoomStatus + ", 1, '" + sNow + "')");
        }

        /// <summary>Moves the room of the timing to its next status (0 not ready, 1 ready, 2 in use; then 0 again).</summary>
        public bool UpdActivity_RoomStatus()
        {
            // Steps the status forward in memory before writing it: 0 becomes 1, 1 becomes 2, and
            // 2 becomes (2+1)%3 = 0. When no row matches the key, the UPDATE changes no row, but
            // the field has already changed.
            iRoomStatus = (short)((iRoomStatus + 1) % 3);
            return DBInterface.mdb.ExecuteSQL("UPDATE Activities SET iRoomStatus = " + iRoomStatus + ", dtRepl = '" +
                dt.Now().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'" + sKey);
        }
    }
}
