/*
 * Collects rooming list lines of several orders of one property and writes the changed ones back.
 * Add keeps lst and lstiOrderIds aligned index by index; InsUpd reads both at the same index, with
 * the property key given to the constructor.
 */
using System.Collections.Generic;
using EZdb;
using EZMisc;

namespace EZCommon
{
    /// <summary>Rooming list lines of several orders of a property, to be written back together.</summary>
    public class CRoomingListLines
    {
        private short _iItemId;
        public List<CRoomingListLine> lst = new List<CRoomingListLine>();
        /// <summary>
        /// Order number of the line at the same index of lst; only Add keeps the two lists in step.
        /// </summary>
        public List<int> lstiOrderIds = new List<int>();

        public CRoomingListLines(short iItemId)
        {
            _iItemId = iItemId;
        }

        public int Count
        {
            get { return lst.Count; }
        }

        public void Add(int iOrderId, CRoomingListLine oLine)
        {
            lst.Add(oLine);
            lstiOrderIds.Add(iOrderId);
        }

        /// <summary>Writes the nights and times of the lines that need it into Reservations.</summary>
        public bool InsUpd(CInfoToken Token, CMdb mdb, CWebService WS, eOrderLineType_t eLineType)
        {
            // Combined with &= so a failing update does not stop the rest; the result is false if
            // any update failed, and true when no line needed one.
            bool bRes = true;
            for (int i = 0; i < lst.Count; i++)
            {
                CRoomingListLine oLine = lst[i];
                // Lines not marked bResNeedUpdate are skipped.
                if (!oLine.bResNeedUpdate)
                    continue;
                // Dates go in as yyyy-MM-dd text, so any time of day in dtStart or dtEnd is
                // dropped; single quotes in the times are doubled to stay inside the SQL string.
                bRes &= mdb.ExecuteSQL(string.Format("UPDATE Reservations SET dtStart = '{0:yyyy-MM-dd}', dtEnd = '{1:yyyy-MM-dd}', sCheckInTime = '{2}', sCheckOutTime = '{3}' " +
                    "WHERE iItemId = {4} AND iOrderId = {5} AND iLineType = {6} AND iLineId = {7}",
                    oLine.dtStart, oLine.dtEnd, oLine.sCheckInTime.Replace("'", "''"), oLine.sCheckOutTime.Replace("'", "''"), _iItemId, lstiOrderIds[i], (int)eLineType, oLine.iReservationsLineId));
            }
            return bRes;
        }
    }
}
