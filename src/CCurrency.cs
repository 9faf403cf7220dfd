/*
 * Persists three kinds of records (currencies, date-bounded price levels and worker schedule
 * lines) in one of two ways: it builds SQL text and runs it through _mdb, or, when _Service is
 * set, it passes the same fields to the web service. Each InsUpd treats a zero id as a new record:
 * it reads the current maximum id for the item, adds one and inserts. A nonzero id instead updates
 * the row keyed by iItemId plus that id. Placeholders such as @iItemId are filled with plain
 * string Replace, which substitutes every occurrence, so no placeholder name may appear inside
 * another. The other classes only carry values for a scheduler board and have no database logic.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using EZdb;

namespace MidaLia
{
    /// <summary>
    /// Currency row for one item. An iCurrencyId of 0 marks a currency that has not been stored
    /// yet.
    /// </summary>
    public class CCurrency
    {
        public short iItemId;
        public short iCurrencyId;
        public string sShortDesc;
        public string sCountryName;
        public string sCurrencySymbol;

        public CMdb _mdb;
        public CWebService _Service;

        /// <summary>
        /// Returns true when the statement or service call succeeds. In the SQL path, a new
        /// currency is inserted only when no row for this item already has the same country name,
        /// and the id assigned during the insert stays on the object.
        /// </summary>
        public bool InsUpd()
        {
            bool b = false;
            if (_Service == null)
            {
                string sSQL;
                if (iCurrencyId == 0)
                {

                    // The country name sits inside quotes in the SQL, so single quotes in it are
                    // doubled: Cote d'Ivoire becomes Cote d''Ivoire.
                    sSQL = "select count(iItemId) from Currencies where iItemId = @iItemId and sCountryName = '@sCountryName'";
                    sSQL = sSQL.Replace("@iItemId", this.iItemId.ToString());
                    sSQL = sSQL.Replace("@sCountryName", (sCountryName ?? "").Replace("'", "''"));

                    int i = 1;
                    i = _mdb.ExecuteIntScalar(sSQL);
                    if (i == 0)
                    {
                        sSQL = "select max(iCurrencyId) from Currencies where iItemId = @iItemId";
                        sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                        try
                        {
                            // Convert.ToInt16 throws if the maximum does not fit a short, and that
                            // or any other failure of the query falls back to 0.
                            iCurrencyId = Convert.ToInt16(_mdb.ExecuteIntScalar(sSQL));
                        }
                        catch
                        {
                            iCurrencyId = 0;
                        }
                        // Ids 1 to 10 are never handed out: a maximum of 0 or 7 is raised to 10
                        // and then becomes 11, while a maximum of 14 simply becomes 15.
                        if (iCurrencyId < 10) iCurrencyId = 10;
                        iCurrencyId++; // start CurrencyId from 11 on.

                        sSQL = "insert into Currencies (iItemId, iCurrencyId, sShortDesc, sCountryName, sCurrencySymbol, dtRepl)";
                        sSQL += "values (@iItemId, @iCurrencyId, '@sShortDesc', '@sCountryName', '@sCurrencySymbol', '@dtRepl')";
                    }
                }
                else
                {
                    // An update changes only the description and the replication stamp, so the
                    // stored country name and symbol of an existing currency stay as they are.
                    sSQL = "update Currencies set sShortDesc = '@sShortDesc', dtRepl = '@dtRepl' where iItemId = @iItemId and iCurrencyId = @iCurrencyId";
                }
                // These substitutions serve whichever statement was chosen above, and a
                // placeholder absent from that statement leaves the text unchanged.
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@sCountryName", (sCountryName ?? "").Replace("'", "''"));
                sSQL = sSQL.Replace("@iCurrencyId", iCurrencyId.ToString());
                // Unlike the country name, the description and symbol have their quotes removed
                // rather than doubled. Both must be non-null, since Replace is called on them
                // directly.
                sSQL = sSQL.Replace("@sShortDesc", sShortDesc.Replace("'", ""));
                sSQL = sSQL.Replace("@sCurrencySymbol", sCurrencySymbol.Replace("'", ""));
                // The replication stamp is precise to the minute.
                sSQL = sSQL.Replace("@dtRepl", EZCommon.dt.Now().ToString("yyyy-MM-dd HH:mm"));
                b = _mdb.ExecuteSQL(sSQL);
            }
            else
            {
                // Any service result above zero counts as success.
                b = _Service.InsUpdCurrency(iItemId, iCurrencyId, sShortDesc, sCountryName, sCurrencySymbol) > 0;
            }
            return b;
        }
    }
    /// <summary>
    /// A period during which one price level applies to an item, numbered within the item by
    /// iLineId.
    /// </summary>
    public class CPriceLevels_BetweenDates
    {
        public CMdb _mdb;
        public CWebService _Service;
        public short iItemId;
        public short iPriceLevel;
        public int iLineId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public bool bActive;

        /// <summary>
        /// Returns the line id on success and 0 on failure, so a caller learns a new row's id from
        /// the return value.
        /// </summary>
        public int InsUpd()
        {
            if (_Service == null)
            {
                string sSQL;
                if (iLineId == 0)
                {
                    sSQL = "select max(iLineId) from PriceLevels_BetweenDates where iItemId = @iItemId";
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());

                    try
                    {
                        // If the maximum cannot be read, numbering restarts at 0, so the new line
                        // gets id 1.
                        iLineId = _mdb.ExecuteIntScalar(sSQL);
                    }
                    catch
                    {
                        iLineId = 0;
                    }
                    iLineId++;

                    sSQL = "insert into PriceLevels_BetweenDates (iItemId, iLineId, iPriceLevel, dtStart, dtEnd, bActive, dtRepl)" +
                        " values (@iItemId, @iLineId, @iPriceLevel, '@dtStart', '@dtEnd', @bActive, '@dtRepl')";
                }
                else
                {
                    sSQL = "update PriceLevels_BetweenDates set iPriceLevel = @iPriceLevel, dtStart = '@dtStart', dtEnd='@dtEnd', bActive=@bActive, dtRepl = '@dtRepl' where iItemId = @iItemId and iLineId = @iLineId";
                }
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@iLineId", iLineId.ToString());
                sSQL = sSQL.Replace("@iPriceLevel", iPriceLevel.ToString());
                // Only the date part of the start and end is stored, so any time of day is
                // dropped.
                sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                // The flag goes into the SQL as the literal 1 or 0.
                sSQL = sSQL.Replace("@bActive", bActive ? "1" : "0");
                sSQL = sSQL.Replace("@dtRepl", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                if (_mdb.ExecuteSQL(sSQL))
                {
                    return iLineId;
                }
                else
                {
                    // iLineId keeps the newly computed value even when the insert fails, so only
                    // the return value signals failure.
                    return 0;
                }
            }
            else
            {
                // The service's own result is returned unchanged and is expected to follow the
                // same line-id-or-0 convention.
                return _Service.InsUpdPriceLevels_BetweenDates(iItemId, iLineId, iPriceLevel, dtStart, dtEnd, bActive);
            }
        }
    }
    public class CFirstClick
    {
        public bool bClicked;
        public int iWorkerId;
        public DateTime dtDate;
        public DateTime dtStart;
        public string sCellId;

    }
    internal class CWorkerSchudelerBoardLine
    {
        public short iItemId;
        public int iWorkerId;
        public DateTime dtDate;
        public bool bIsEven;
        public ArrayList lstCells;

    }
    internal class CWorkerSchudelerBoardCell
    {
        public bool bSkipThisCellOnXmlCreate;
        public int iHour;
        public int iMinutes;
        public short iItemId;
        public int iLineId;
        public DateTime dtDate;
        public DateTime dtStart;
        public DateTime dtEnd;
        /// <summary>
        /// A cell counts as empty when it is bound to no schedule line, that is, when iLineId is 0.
        /// </summary>
        public bool bIsEmpty { get { return (iLineId == 0); } }
        /// <summary>
        /// A cell spans a single column unless set otherwise.
        /// </summary>
        public short iColspan = 1;
    }
    /// <summary>
    /// A stored shift of one worker for an item between two timestamps. New lines start active.
    /// </summary>
    public class CWorkerSchudelerLine
    {
        public int iLineId;
        public short iItemId;
        public int iWorkerId;
        public DateTime dtStart;
        public DateTime dtEnd;
        public bool bActive = true;
        public CMdb _mdb;
        public CWebService _Service;
        /// <summary>
        /// Returns true when the statement or service call succeeds.
        /// </summary>
        public bool InsUpd()
        {
            bool b = true;
            if (_Service == null)
            {
                string sSQL;
                if (iLineId == 0)
                {
                    sSQL = "select max(iLineId) from WorkersScheduler where iItemId = @iItemId";
                    sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                    // No catch surrounds this read, so a failure of the maximum query reaches the
                    // caller instead of restarting the numbering.
                    iLineId = _mdb.ExecuteIntScalar(sSQL);
                    iLineId++;
                    sSQL = "insert into WorkersScheduler (iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd, dtRepl)";
                    sSQL += " Values(@iItemId, @iLineId, @iWorkerId, @bActive, '@dtStart', '@dtEnd', '@dtRepl')";
                }
                else
                {
                    // Deactivating keeps the stored start and end, since only the flag and the
                    // stamp are written.
                    if (bActive)
                    {
                        sSQL = "update WorkersScheduler set dtStart = '@dtStart', dtEnd = '@dtEnd', bActive = @bActive, dtRepl = '@dtRepl' where iItemId = @iItemId and iLineId = @iLineId";
                    }
                    else
                    {
                        sSQL = "update WorkersScheduler set bActive = @bActive, dtRepl = '@dtRepl' where iItemId = @iItemId and iLineId = @iLineId";
                    }
                }
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@iLineId", iLineId.ToString());
                // @iWorkerId appears only in the insert, so the worker of an existing line is
                // never changed here.
                sSQL = sSQL.Replace("@iWorkerId", iWorkerId.ToString());
                sSQL = sSQL.Replace("@dtStart", this.dtStart.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@dtEnd", this.dtEnd.ToString("yyyy-MM-dd HH:mm"));
                sSQL = sSQL.Replace("@bActive", (bActive ? "1" : "0"));
                // This stamp includes seconds, unlike the minute-precision stamps of the other
                // classes.
                sSQL = sSQL.Replace("@dtRepl", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                b = _mdb.ExecuteSQL(sSQL);
            }
            else
            {
                b = _Service.InsUpdWorkersScheduler(iItemId, iLineId, iWorkerId, bActive, this.dtStart, this.dtEnd) > 0;
            }
            return b;
        }
    }
}
