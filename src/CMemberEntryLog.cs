/*
 * Records member entries in the local MemberEntriesLog table and later marks them inactive.
 * LogEntry ignores a repeat of the latest entry, gets a new key either locally or from the web
 * service depending on the app mode, then writes the local row. DelEntry clears bActive on a row
 * and, in Kiosk mode, asks the service for the key first. The service is created from the token on
 * first use.
 */
using System;
using System.Data;
using EZdb;
using System.Windows.Forms;
using System.Drawing.Printing;
using EZInvoice;
//using EZdb.dsRoomRatesTableAdapters;   // nothing of it is used
using EZMisc;
using EZCommon;

namespace MidaLia
{
    public class CMemberEntryLog
    {
        EZMisc.CInfoToken _Token;
        CMdb _mdb;
        CWebService _Service;

        public CMemberEntryLog(EZMisc.CInfoToken a_Token, CMdb a_mdb)
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>
        /// Returns the new key, or 0 when the call is taken as a repeat. Example of the repeat
        /// check: the item's latest row has the same iAddsLineId and a dtEntry of 10:00:00. A
        /// dtDate of 10:00:02 gives 09:59:59, which is earlier, so nothing is logged.
        /// </summary>
        public int LogEntry(Int16 iItemId, int iAddsLineId, DateTime dtDate)
        {
            string sSQL;
            int iRet = 0;

            sSQL = string.Format("select max(iPK) from MemberEntriesLog where iItemId = {0}", iItemId);
            iRet = this._mdb.ExecuteIntScalar(sSQL);

            sSQL = string.Format("select iAddsLineId, dtEntry from MemberEntriesLog where iItemId = {0} and iPK = {1}",
                    iItemId, iRet);
            DataSet ds = this._mdb.ds(sSQL);
            if (ds.Tables[0].Rows.Count > 0)
                if (iAddsLineId == Convert.ToInt32(ds.Tables[0].Rows[0]["iAddsLineId"]))
                    if (dtDate.AddSeconds(-3) < Convert.ToDateTime(ds.Tables[0].Rows[0]["dtEntry"]))
                        return 0;

            try
            {
                // In Standalone mode the key is one past the item's current maximum iPK. In other
                // modes it is whatever the service returns for the entry.
                if (_Token.eAppMode == AppMode.Standalone)
                {
                    sSQL = string.Format("select max(iPK) from MemberEntriesLog where iItemId = {0}", iItemId);
                    iRet = this._mdb.ExecuteIntScalar(sSQL);
                    iRet++;
                }
                else
                {
                    if (_Service == null)
                        _Service = new CWebService(_Token);

                    bool bEntry = false;
                    iRet = _Service.InsMemberEntriesLog(iItemId, 0, iAddsLineId, dtDate, bEntry);
                }

                if (iRet > 0)
                {
                    // The stored dtEntry is the current time, not dtDate. A key of 0 or less
                    // writes nothing.
                    sSQL = string.Format(
                        "insert into MemberEntriesLog (iItemId, iPK, iAddsLineId, dtEntry, bActive) Values ({0}, {1}, {2}, '{3}', 1)",
                        iItemId, iRet, iAddsLineId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    this._mdb.ExecuteSQL(sSQL);
                }
            }
            catch (Exception r)
            {
                // On an exception, the value iRet holds at that point is returned.
                CLogger.LogErr("CMemberEntryLog.LogEntry", r);
            }
            return iRet;
        }
        /// <summary>
        /// Marks the row inactive instead of removing it. In Kiosk mode the service is asked first
        /// with a fixed date, and its returned key replaces iPK. A key of 0 or less skips the
        /// update and still returns true, while an exception returns false.
        /// </summary>
        public bool DelEntry(Int16 iItemId, int iAddsLineId, int iPK)
        {
            bool bRet = true;
            string sSQL;
            try
            {
                if (_Token.eAppMode == AppMode.Kiosk)
                {
                    if (_Service == null)
                        _Service = new CWebService(_Token);

                    bool bEntry = true;
                    iPK = _Service.InsMemberEntriesLog(iItemId, iPK, iAddsLineId, Convert.ToDateTime("2001-01-01"), bEntry);
                }

                if (iPK > 0)
                {
                    sSQL = string.Format(
                        "update MemberEntriesLog set bActive = 0 where iItemId = {0} and iPK = {1} and iAddsLineId = {2}",
                        iItemId, iPK, iAddsLineId, DateTime.Now.ToString("yyyy-MM-dd"));
                    bRet = this._mdb.ExecuteSQL(sSQL);
                }
            }
            catch (Exception r)
            {
                CLogger.LogErr("CMemberEntryLog.DelEntry", r);
                bRet = false;
            }
            return bRet;
        }
    }


}
