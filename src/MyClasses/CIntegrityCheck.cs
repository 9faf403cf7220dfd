/*
 * Compares, month by month, totals computed from the local database with server totals kept in the
 * IntegrityCheck table, for each item in the token's item list. There are three kinds of total:
 * order prices (iType 1), invoice amounts (iType 2) and reservation line prices (iType 3). The
 * months checked are the one two months back and the two after it. When any of a month's three
 * pairs differ, RefreshLocalTbl fetches that month's server figures through a CWebService and
 * writes them into the cServer column, and Check then rereads and compares again. TryFix instead
 * replicates a fixed list of tables from the server over a recent day window. Both public methods
 * keep the database connection open while they run and reset that flag in a finally block.
 */
using System;
using System.Data.SqlClient;
using EZdb;
using EZCommon;
using System.Data;
using EZMisc;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Holds the token, database wrapper and a lazily created web service that are shared by Check,
    /// RefreshLocalTbl and TryFix.
    /// </summary>
    public class CIntegrityCheck
    {
        /// <summary>
        /// Supplies the item list, the head office flag, the version passed to the web service and
        /// the constructor argument for CWebService.
        /// </summary>
        CInfoToken _Token;
        CMdb _mdb;
        /// <summary>
        /// Left null by the constructor; RefreshLocalTbl creates it on first use and reuses it for
        /// later refreshes on the same instance.
        /// </summary>
        CWebService _Service;
        CItem _Item;
        DateTime _dtDate;

        /// <summary>
        /// Only stores references; no database or service work happens until Check or TryFix is
        /// called.
        /// </summary>
        public CIntegrityCheck(CInfoToken a_Token, CMdb a_mdb, CItem a_Item)
        {
            _Token = a_Token;
            _mdb = a_mdb;
            _Item = a_Item;
        }

        /// <summary>
        /// Returns true when every checked month matches, either at once or after a refresh;
        /// returns false when a refresh fails, a month still differs after refreshing, or an
        /// exception reaches the outer catch.
        /// </summary>
        public bool Check()
        {
            bool bRet = true;
            string sSql;

            DateTime dt;
            // Formatting as yyyy-MM-dd and converting back drops the time of day; the value is
            // only written to the log.
            DateTime dtXX = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
            EZMisc.CLogger.LogErr("Starting CIntegrityCheck:Check" + $"Today is {dtXX.ToString()}");
            dt = DateTime.Now;
            dt = dt.AddMonths(-2);
            // Replacing the day with 01 gives the first day of the month two months back. If the
            // current month is M, the loop below covers M-2, M-1 and M. Clamping of AddMonths on
            // the 31st does not matter because the day is overwritten.
            DateTime dtFirst = Convert.ToDateTime(dt.ToString("yyyy-MM-01")); // beggining of month
            decimal cRes_Local;
            decimal cRes_Server;
            decimal cInv_Local;
            decimal cInv_Server;
            decimal cResLines_Local;
            decimal cResLines_Server;
            short iType;
            DataSet ds;
            CItem item;

            try
            {
                // Lets the many _mdb.ds calls below share one connection; the finally block turns
                // it off again.
                _mdb.bKeepConnOpen = true;
                // The bRet guard ends the item loop at the first month whose refresh or recheck
                // fails.
                for (int j = 0; bRet && j < _Token.lstItems.Count; ++j)
                {
                    item = _Token.lstItems[j];

                    // Month i is the half-open range from dtFirst plus i months up to dtFirst plus
                    // i+1 months. For i = 1 this is all of month M-1, and the first day of M is
                    // excluded.
                    for (int i = 0; bRet && i < 3; ++i) // get the results of the Reservations
                    {
                        iType = 1;
                        // Local type 1 total is the sum of cPrice over Orders of this item with
                        // iStatus 1 whose dtStart falls in the month.
                        sSql = string.Format(
                            "select sum(cPrice) as cRes from Orders where iItemId = {0} and iStatus = 1 and dtStart >= '{1}' and dtStart < '{2}'",
                            item.iItemId,
                            dtFirst.AddMonths(i).ToString("yyyy-MM-dd"),
                            dtFirst.AddMonths(i + 1).ToString("yyyy-MM-dd"));
                        // Preset to 0 so the catch below leaves 0. A month with no rows returns a
                        // NULL sum, and Convert.ToDecimal throws on DBNull, so an empty month
                        // counts as 0.
                        cRes_Local = 0;
                        ds = _mdb.ds(sSql);
                        try
                        {
                            cRes_Local = System.Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
                        }
                        catch (Exception x)
                        {
                        }

                        // The IntegrityCheck row is keyed by item, type and the first day of the
                        // month; only cServer is read from it.
                        sSql = string.Format(
                                "select cLocal, cServer from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                                item.iItemId,
                                iType,
                                dtFirst.AddMonths(i).ToString("yyyy-MM-dd"));
                        ds = _mdb.ds(sSql);
                        // With no matching row, Rows[0] throws and the value stays 0, so a missing
                        // row and a zero server total look the same.
                        cRes_Server = 0;
                        try
                        {
                            cRes_Server = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["cServer"]);
                        }
                        catch (Exception x)
                        {
                        }
                        // A difference is only logged here; the decision to refresh is made once
                        // all three types have been computed for this month.
                        if (cRes_Local != cRes_Server)
                        {
                            EZMisc.CLogger.LogErr(
                                    string.Format("Err!: iItemId: {2}, Date: {3}, cRes_Local: {0} cRes_Server:{1}",
                                    cRes_Local,
                                    cRes_Server,
                                    item.iItemId,
                                    dtFirst.AddMonths(i).ToString("yyyy-MM-dd")));
                        }
                        // iType = 2 ===================================

                        iType = 2;
                        // Stays 0 when bPass is set below, because the local invoice query is then
                        // skipped and the server value is compared with 0.
                        cInv_Local = 0;
                        // get the results of the Invoices. Again, if it is an hotel with headoffice the dirived invoices logged with hotel owner item id
                        // if it is single hotel iInvoiceItemId = iItemId
                        bool bPass = false;
                        // bPass is set in two cases. At a head office station it is set for any
                        // item whose iItemId differs from iInvoiceItemId, since the first two
                        // branches together cover that whatever bSlave is. At a station that is
                        // not a head office it is set for items with bHeadOffice.
                        if (_Token.bHeadOfficeStation && item.bSlave && item.iItemId != item.iInvoiceItemId)
                        {
                            // for headoffice iItemId != iInvoiceItemId for parency hotels
                            bPass = true;
                        }
                        else if (_Token.bHeadOfficeStation && item.iItemId != item.iInvoiceItemId)
                        {
                            bPass = true;
                        }
                        else if (!_Token.bHeadOfficeStation)
                        {
                            // all other cases the station is not a headoffice
                            // not headoffice by default consolidated invoices marked with iResItemId PROBLEM
                            if (item.bHeadOffice)
                            {
                                bPass = true;
                            }
                        }

                        if (!bPass)
                        {
                            // An item that invoices itself sums all its InvoiceHeader rows.
                            // Otherwise the sum is taken over invoices filed under iInvoiceItemId
                            // whose iResItemId is this item.
                            if (item.iItemId == item.iInvoiceItemId)
                            {
                                // This text has no placeholder {1}, so the dates go into {2} and
                                // {3}. This keeps the argument list identical to the other branch.
                                sSql = string.Format(
                                    "select sum(cAmount) as cInv from InvoiceHeader where iItemId = {0} and dtCreated >= '{2}' and dtCreated < '{3}'",
                                    item.iInvoiceItemId,
                                    item.iItemId,
                                    dtFirst.AddMonths(i).ToString("yyyy-MM-dd"),
                                    dtFirst.AddMonths(i + 1).ToString("yyyy-MM-dd"));
                            }
                            else
                            {
                                sSql = string.Format(
                                    "select sum(cAmount) as cInv from InvoiceHeader where iItemId = {0} and iResItemId = {1} and dtCreated >= '{2}' and dtCreated < '{3}'",
                                    item.iInvoiceItemId,
                                    item.iItemId,
                                    dtFirst.AddMonths(i).ToString("yyyy-MM-dd"),
                                    dtFirst.AddMonths(i + 1).ToString("yyyy-MM-dd"));
                            }
                            ds = _mdb.ds(sSql);
                            try
                            {
                                cInv_Local = System.Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
                            }
                            catch (Exception x)
                            {
                            }
                        }

                        // Unlike the type 1 read, only cServer is selected for type 2.
                        sSql = string.Format(
                                "select cServer from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                                item.iItemId,
                                iType,
                                dtFirst.AddMonths(i).ToString("yyyy-MM-dd"));
                        ds = _mdb.ds(sSql);

                        // These checks only write to the log. The row read below is still inside
                        // its own try, so a null result or missing row leaves cInv_Server at 0.
                        if (ds == null)
                        {
                            EZMisc.CLogger.LogErr("Executing SQL failed");
                        }
                        else if (ds.Tables == null || ds.Tables.Count == 0)
                        {
                            EZMisc.CLogger.LogErr("Executing SQL returned no tables");
                        }
                        else if (ds.Tables[0].Rows != null)
                        {
                            int iCountR = ds.Tables[0].Rows.Count;
                        }

                        cInv_Server = 0;
                        try
                        {
                            cInv_Server = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["cServer"]);
                        }
                        catch (Exception x)
                        {
                        }
                        if (cInv_Local != cInv_Server)
                        {
                            EZMisc.CLogger.LogErr(
                                    string.Format("Err!: iItemId: {2}, Date: {3}, cInv_Local: {0} cInv_Server:{1}",
                                    cInv_Local,
                                    cInv_Server,
                                    item.iItemId,
                                    dtFirst.AddMonths(i).ToString("yyyy-MM-dd")));
                        }

                        // give me the sum of the prices of all reservation lines that are not cancelled
                        iType = 3;
                        // Type 3 sums cPrice over Reservations with iStatus 1 and iLineStatus 1,
                        // using the same month window on dtStart as type 1.
                        sSql = string.Format(
                                "select sum(cPrice) as cRes from Reservations where iItemId = {0} and iStatus = 1 and iLineStatus = 1 and dtStart >= '{1}' and dtStart < '{2}'",
                                item.iItemId,
                                dtFirst.AddMonths(i).ToString("yyyy-MM-dd"),
                                dtFirst.AddMonths(i + 1).ToString("yyyy-MM-dd"));
                        cResLines_Local = 0;
                        ds = _mdb.ds(sSql);
                        if (ds == null)
                        {
                            EZMisc.CLogger.LogErr("Executing SQL failed");
                        }
                        else if (ds.Tables == null || ds.Tables.Count == 0)
                        {
                            EZMisc.CLogger.LogErr("Executing SQL returned no tables");
                        }
                        else if (ds.Tables[0].Rows != null)
                        {
                            int iCountR = ds.Tables[0].Rows.Count;
                        }
                        try
                        {
                            // As with the other local sums, a NULL sum or failed query leaves the
                            // value at 0.
                            cResLines_Local = System.Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
                        }
                        catch (Exception x)
                        {
                        }

                        sSql = string.Format(
                                "select cLocal, cServer from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                                item.iItemId,
                                iType,
                                dtFirst.AddMonths(i).ToString("yyyy-MM-dd"));
                        ds = _mdb.ds(sSql);
                        if (ds == null)
                        {
                            EZMisc.CLogger.LogErr("Executing SQL failed");
                        }
                        else if (ds.Tables == null || ds.Tables.Count == 0)
                        {
                            EZMisc.CLogger.LogErr("Executing SQL returned no tables");
                        }
                        else if (ds.Tables[0].Rows != null)
                        {
                            int iCountR = ds.Tables[0].Rows.Count;
                        }

                        cResLines_Server = 0;
                        try
                        {
                            // A missing type 3 row for this month leaves the server value at 0.
                            cResLines_Server = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["cServer"]);
                        }
                        catch (Exception x)
                        {
                        }
                        if (cResLines_Local != cResLines_Server)
                        {
                            EZMisc.CLogger.LogErr(
                                    string.Format("Err!: iItemId: {2}, Date: {3}, cResLines_Local: {0} cResLines_Server:{1}",
                                    cResLines_Local,
                                    cResLines_Server,
                                    item.iItemId,
                                    dtFirst.AddMonths(i).ToString("yyyy-MM-dd")));
                        }

                        // A single differing pair is enough to refresh. Only the month being
                        // checked is refreshed, and RefreshLocalTbl receives that month's first
                        // day.
                        if (cRes_Local != cRes_Server || cInv_Local != cInv_Server || cResLines_Local != cResLines_Server)
                        {
                            EZMisc.CLogger.LogErr($"RefreshLocalTbl {dtFirst.AddMonths(i).ToString()}");
                            // A failed refresh sets bRet false, which skips the reread and ends
                            // both loops, so Check returns false.
                            bRet = RefreshLocalTbl(dtFirst.AddMonths(i));
                            if (bRet) // now read again the values
                            {

                                // Only server values are reread. The local sums computed above are
                                // reused, because the refresh writes only cServer.
                                iType = 1;
                                sSql = string.Format(
                                        "select cServer from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                                        item.iItemId,
                                        iType,
                                        dtFirst.AddMonths(i).ToString("yyyy-MM-dd"));
                                ds = _mdb.ds(sSql);

                                if (ds == null)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL failed");
                                }
                                else if (ds.Tables == null || ds.Tables.Count == 0)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL returned no tables");
                                }
                                else if (ds.Tables[0].Rows == null || ds.Tables[0].Rows.Count == 0)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL returned no rows");
                                }

                                // Reset before each reread so a failed read yields 0 and not the
                                // pre-refresh value; failures on this path are logged with the
                                // exception text.
                                cRes_Server = 0;
                                try
                                {
                                    cRes_Server = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["cServer"]);
                                }
                                catch (Exception x)
                                {
                                    EZMisc.CLogger.LogErr($"Setting cRes_Server failed with error {x.ToString()}");
                                }

                                iType = 2;
                                sSql = string.Format(
                                        "select cServer from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                                        item.iItemId,
                                        iType,
                                        dtFirst.AddMonths(i).ToString("yyyy-MM-dd"));
                                ds = _mdb.ds(sSql);

                                if (ds == null)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL failed");
                                }
                                else if (ds.Tables == null || ds.Tables.Count == 0)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL returned no tables");
                                }
                                else if (ds.Tables[0].Rows == null || ds.Tables[0].Rows.Count == 0)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL returned no rows");
                                }

                                cInv_Server = 0;
                                try
                                {
                                    cInv_Server = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["cServer"]);
                                }
                                catch (Exception x)
                                {
                                    EZMisc.CLogger.LogErr($"Setting cInv_Server failed with error {x.ToString()}");
                                }

                                iType = 3;
                                sSql = string.Format(
                                        "select cLocal, cServer from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                                        item.iItemId,
                                        iType,
                                        dtFirst.AddMonths(i).ToString("yyyy-MM-dd"));
                                ds = _mdb.ds(sSql);

                                if (ds == null)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL failed");
                                }
                                else if (ds.Tables == null || ds.Tables.Count == 0)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL returned no tables");
                                }
                                else if (ds.Tables[0].Rows == null || ds.Tables[0].Rows.Count == 0)
                                {
                                    EZMisc.CLogger.LogErr("Executing SQL returned no rows");
                                }

                                cResLines_Server = 0;
                                try
                                {
                                    cResLines_Server = System.Convert.ToDecimal(ds.Tables[0].Rows[0]["cServer"]);
                                }
                                catch (Exception x)
                                {
                                    EZMisc.CLogger.LogErr($"Setting cResLines_Server failed with error {x.ToString()}");
                                }

                                // False here also ends both loops. For example, local 1200 against
                                // a reread server 1150 gives false, and the log shows "Check
                                // after" followed by the cRes pair.
                                bRet = cRes_Local == cRes_Server && cInv_Local == cInv_Server &&  cResLines_Local == cResLines_Server;

                                if (!bRet)
                                {
                                    EZMisc.CLogger.LogErr(string.Format("Check after "));
                                    if (cRes_Local != cRes_Server)
                                        EZMisc.CLogger.LogErr(
                                                $"cRes_Local: {cRes_Local}, cRes_Server:{cRes_Server}");
                                    if (cInv_Local != cInv_Server)
                                        EZMisc.CLogger.LogErr(
                                            $"cInv_Local: {cInv_Local}, cInv_Server:{cInv_Server}");
                                    if (cResLines_Local != cResLines_Server)
                                        EZMisc.CLogger.LogErr(
                                            $"cResLines_Local: {cResLines_Local}, cResLines_Server:{cResLines_Server}");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception xMain)
            {
                // Exceptions outside the inner try blocks, such as one thrown by _mdb.ds itself,
                // end the whole check with false.
                EZMisc.CLogger.LogErr($"CIntegrityCheck::Check failed with error {xMain.ToString()}"); 
                bRet = false;
            }
            finally
            {
                // Runs on success and on exception alike, so the connection flag never stays set
                // after Check returns.
                _mdb.bKeepConnOpen = false;
            }
            return bRet;
        }

        /// <summary>
        /// Expects the service to return three tables in order: type 1 rows with iItemId, dtStart
        /// and cRes, type 2 rows with iItemId or iInvoiceItemId plus dtStart and cInv, and type 3
        /// rows with iItemId, dtStart and cRes. Each row is inserted or updated in IntegrityCheck.
        /// Processing stops at the first failed write, and any exception returns false.
        /// </summary>
        private bool RefreshLocalTbl(DateTime dtDate)
        {
            bool bRet = true;
            try
            {
                // Created once per instance and reused by every later refresh.
                if (_Service == null)
                    _Service = new CWebService(_Token);

                // Check always passes a month's first day, so the date sent is the 16th of the
                // month being refreshed, together with the token's iVer.
                DataSet ds = _Service.dstblRepl("IntegrityCheck", dtDate.AddDays(15).ToString("yyyy-MM-dd"), _Token.iVer);

                DataRow dr;
                string sSql;
                // Passed as the @type TinyInt parameter and in the existence query; it becomes 2
                // and then 3 for the next two tables.
                short cType = 1;
                DataTable tbl = ds.Tables[0];
                for (int i = 0; bRet && i < tbl.Rows.Count; ++i)
                {
                    dr = tbl.Rows[i];
                    // The existence test keys on the dtDate argument, while the insert and update
                    // below key on the row's dtStart column.
                    sSql = string.Format(
                        "select count(iItemId) from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                        System.Convert.ToInt16(dr["iItemId"]),
                        cType,
                        dtDate.ToString("yyyy-MM-dd"));
                    // A count of zero means there is no row yet for this item, type and date, so a
                    // new row is inserted; otherwise the existing row is updated.
                    if (_mdb.ExecuteIntScalar(sSql) == 0)
                    {
                        EzSqlParam[] param1 = new EzSqlParam[]
                        {
                           new EzSqlParam(SqlDbType.SmallInt, dr["iItemId"], "@id"),
                           new EzSqlParam(SqlDbType.TinyInt, cType, "@type"),
                           new EzSqlParam(SqlDbType.DateTime, dr["dtStart"], "@date"),
                           new EzSqlParam(SqlDbType.Money, dr["cRes"], "@cres")
                        };
                        // New rows start with cLocal 0; Check reads only cServer, so that column
                        // carries the comparison value.
                        bRet = _mdb.ExecuteNonQuery(
                                "INSERT INTO IntegrityCheck(iItemId, iType, dtDate, cLocal, cServer) VALUES (@id, @type, @date, 0, @cres)"
                                , param1);
                    }
                    else
                    {
                        EzSqlParam[] param1 = new EzSqlParam[]
                        {
                           new EzSqlParam(SqlDbType.SmallInt, dr["iItemId"], "@id"),
                           new EzSqlParam(SqlDbType.TinyInt, cType, "@type"),
                           new EzSqlParam(SqlDbType.DateTime, dr["dtStart"], "@date"),
                           new EzSqlParam(SqlDbType.Money, dr["cRes"], "@cres")
                        };
                        // Only cServer is changed; cLocal and the key columns are left as they
                        // are.
                        bRet = _mdb.ExecuteNonQuery("UPDATE IntegrityCheck SET cServer=@cres " +
                            "WHERE iItemId=@id AND iType=@type AND dtDate=@date", param1);
                    }
                }
                cType = 2;
                // The second table holds invoice totals under the cInv column.
                tbl = ds.Tables[1];
                for (int i = 0; bRet && i < tbl.Rows.Count; ++i)
                {
                    dr = tbl.Rows[i];
                    // Defaults to iItemId. If converting that to Int16 throws, for instance on
                    // DBNull, the catch switches both the lookup and the written @id to
                    // iInvoiceItemId.
                    object oId = dr["iItemId"];
                    try
                    {
                        sSql = string.Format(
                            "select count(iItemId) from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                            System.Convert.ToInt16(dr["iItemId"]),
                            cType,
                            dtDate.ToString("yyyy-MM-dd"));
                    }
                    catch
                    {
                        oId = dr["iInvoiceItemId"];
                        sSql = string.Format(
                            "select count(iItemId) from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                            System.Convert.ToInt16(dr["iInvoiceItemId"]),
                            cType,
                            dtDate.ToString("yyyy-MM-dd"));
                    }
                    if (_mdb.ExecuteIntScalar(sSql) == 0)
                    {
                        EzSqlParam[] param1 = new EzSqlParam[]
                        {
                           new EzSqlParam(SqlDbType.SmallInt, oId, "@id"),
                           new EzSqlParam(SqlDbType.TinyInt, cType, "@type"),
                           new EzSqlParam(SqlDbType.DateTime, dr["dtStart"], "@date"),
                           new EzSqlParam(SqlDbType.Money, dr["cInv"], "@cinv")
                        };
                        bRet = _mdb.ExecuteNonQuery(
                                "INSERT INTO IntegrityCheck(iItemId, iType, dtDate, cLocal, cServer) VALUES(@id, @type, @date, 0, @cinv)"
                                , param1);
                    }
                    else
                    {
                        EzSqlParam[] param1 = new EzSqlParam[]
                        {
                           new EzSqlParam(SqlDbType.SmallInt, oId, "@id"),
                           new EzSqlParam(SqlDbType.TinyInt, cType, "@type"),
                           new EzSqlParam(SqlDbType.DateTime, dr["dtStart"], "@date"),
                           new EzSqlParam(SqlDbType.Money, dr["cInv"], "@cinv")
                        };
                        bRet = _mdb.ExecuteNonQuery("UPDATE IntegrityCheck SET cServer=@cinv " +
                            "WHERE iItemId=@id AND iType=@type AND dtDate=@date", param1);
                    }
                }

                cType = 3;
                // The third table holds reservation line totals under cRes, stored as type 3.
                tbl = ds.Tables[2];
                for (int i = 0; bRet && i < tbl.Rows.Count; ++i)
                {
                    dr = tbl.Rows[i];
                    sSql = string.Format(
                        "select count(iItemId) from IntegrityCheck where iItemId = {0} and iType = {1} and dtDate = '{2}'",
                        System.Convert.ToInt16(dr["iItemId"]),
                        cType,
                        dtDate.ToString("yyyy-MM-dd"));
                    if (_mdb.ExecuteIntScalar(sSql) == 0)
                    {
                        EzSqlParam[] param1 = new EzSqlParam[]
                        {
                           new EzSqlParam(SqlDbType.SmallInt, dr["iItemId"], "@id"),
                           new EzSqlParam(SqlDbType.TinyInt, cType, "@type"),
                           new EzSqlParam(SqlDbType.DateTime, dr["dtStart"], "@date"),
                           new EzSqlParam(SqlDbType.Money, dr["cRes"], "@cres")
                        };
                        bRet = _mdb.ExecuteNonQuery(
                            "INSERT INTO IntegrityCheck(iItemId, iType, dtDate, cLocal, cServer) values(@id, @type, @date, 0, @cres)"
                                    , param1);
                    }
                    else
                    {
                        EzSqlParam[] param1 = new EzSqlParam[]
                                {
                                    new EzSqlParam(SqlDbType.SmallInt, dr["iItemId"], "@id"),
                                    new EzSqlParam(SqlDbType.TinyInt, cType, "@type"),
                                    new EzSqlParam(SqlDbType.DateTime, dr["dtStart"], "@date"),
                                    new EzSqlParam(SqlDbType.Money, dr["cRes"], "@cres")
                                };
                        bRet = _mdb.ExecuteNonQuery("UPDATE IntegrityCheck SET cServer=@cres " +
                                "WHERE iItemId=@id AND iType=@type AND dtDate=@date", param1);
                    }
                }
            }
            catch (Exception x)
            {
                // Also reached when the service returns fewer than three tables or no DataSet.
                // Writes already made during this call are not undone here.
                bRet = false;
            }
            return bRet;
        }

        // replicate again the recent rows of the reservation tables from the Server database
        public bool TryFix()
        {
            // True only if every table in the list replicated successfully.
            bool bRet = true;
            try
            {
                try
                {
                    try
                    {
                        // Keeps one database connection open while the replication calls run;
                        // reset in the finally block below.
                        _mdb.bKeepConnOpen = true;
                        // Used when the stored last-check date cannot be read.
                        int iDays = 21;
                        try
                        {
                            // The window is the whole days since dtLastIntegrityCheck plus 2,
                            // capped at 500; a check 10 days ago gives 12. If reading the
                            // parameter throws, the 21-day default stays.
                            DateTime dtL = _mdb.GetdtParam("dtLastIntegrityCheck");
                            iDays = (DateTime.Now - dtL).Days + 2;
                            if (iDays > 500) iDays = 500;
                        }
                        catch { }



                        // Each table is replicated from iDays ago, in this fixed order. The first
                        // failure leaves bRet false and skips every table after it.
                        bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Orders", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Reservations", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Adds", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Activities", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "ResLinesLines", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "RoomReceptionInfo", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "RoomingList", DateTime.Now.AddDays(-1 * iDays));

                        if (bRet)
                            bRet = CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "ResNightPrice", DateTime.Now.AddDays(-1 * iDays));
                    }
                    catch (Exception x)
                    {
                        bRet = false;
                    }
                }
                finally
                {
                    // Runs whatever happened above, so the connection flag is cleared before
                    // TryFix returns.
                    _mdb.bKeepConnOpen = false;
                }
            }
            catch (Exception xMain)
            {
                // Catches anything escaping the inner try/finally and reports it as false.
                bRet = false;
            }
            return bRet;
        }
    }
}
