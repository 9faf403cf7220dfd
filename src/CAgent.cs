/*
 * Keeps a local database (CMdb) in step with a remote web service (CWebService) for the single
 * item identified by Token.iItemId, and can push offline data up to the service. The constructor
 * loads persisted replication timestamps and the agent loop interval through InitVars. Repl and
 * RunFirstTime run Replicate, which reads the server time, optionally refreshes system tables and
 * license data, then hands ordinary data replication to CReplicator when the mode is online.
 * TblRepl applies a server DataSet row by row by filling a '~'-separated SQL template, and
 * DeleteRows applies server-side deletions. TransferOffLineToOnLine pushes local clients and
 * offline reservations to the service and then retires the local offline rows. Repl(bool) sets the
 * shared flags _bWithSysTbls and _bDisplayProcess around each run, and each table pass resets the
 * progress counters _iSumRows and _iCurrRow.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;

using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr;

namespace MidaLia
{
    /// <summary>
    /// Holds the connection objects, the persisted timestamps and the per-run flags for one item's
    /// replication. Every public entry point reads or writes the shared fields below, so two calls
    /// on the same instance should not overlap.
    /// </summary>
    public class CAgent
    {
        /// <summary>
        /// Time of the last data replication, stored per item under param "dtLastRepl". InitVars
        /// loads it, and RunFirstTime resets it to the baseline date.
        /// </summary>
        private DateTime _dtLastRepl;
        /// <summary>
        /// Time of the last system-table replication, stored per item under "dtLastSysTblsRepl".
        /// Replicate sets it to the server time after a successful system-table pass, and it is the
        /// start time in the strings built for the license refresh.
        /// </summary>
        private DateTime _dtLastSysTblsRepl;
        /// <summary>
        /// Result of the most recent Repl run. It starts true, so Status reports success before any
        /// run, and volatile makes another thread see the latest write.
        /// </summary>
        volatile bool _bStatus = true;
        /// <summary>
        /// Scratch CDateTime shared by Replicate and ReplicateLicenseOnly to format a date as text.
        /// Each call overwrites it with SetDate before reading sDate.
        /// </summary>
        private CDateTime m_cdtTmp = new CDateTime();
        
        
        /// <summary>
        /// Created in the constructor before InitVars, because every param read and write below
        /// goes through it.
        /// </summary>
        private CMdb _mdb;  // Local DataBase.
        /// <summary>
        /// Interval read from param "iAgentLoopInterval". It falls back to 300 when the value
        /// cannot be read and is raised to a floor of 120.
        /// </summary>
        private int _iAgentLoopInterval;
        /// <summary>
        /// Set by Repl(bool) and cleared only after a successful run, so a failed run that included
        /// system tables still has them pending for the next Repl() call.
        /// </summary>
        private bool _bWithSysTbls;
        
        /// <summary>
        /// Web service client used for server time, table downloads, license data and the
        /// offline-to-online uploads.
        /// </summary>
        private CWebService Service;
        /// <summary>
        /// Wraps _mdb and Service together, and is passed to CMakeRes.FillClientDetails when
        /// clients are transferred.
        /// </summary>
        private CDBInterface _DBInterface;
        private Form1 Frm;
        volatile bool _bStop;
        /// <summary>
        /// Settings object shared with the caller. RenewDtLicense changes its license fields and
        /// token mode and serializes it to file.
        /// </summary>
        private CSettings _Settings;
        private CInfoToken _Token;
        /// <summary>
        /// Date read from param "dtBlank_Mdb" in InitVars, or the baseline date if that read fails.
        /// </summary>
        private CDateTime _sdtBlank_mdb;
        /// <summary>
        /// True only while Repl(bool) is running. It gates the progress updates on Frm inside
        /// TblRepl, ReplicateTable, ReplicateTable_Params and DeleteRows.
        /// </summary>
        private bool _bDisplayProcess;

        /// <summary>
        /// Row count of the table being applied. It is set before TblRepl runs, and TblRepl moves
        /// _iCurrRow against it.
        /// </summary>
        private int _iSumRows;
        /// <summary>
        /// Reset to 0 for each table and increased once for each row that TblRepl reads.
        /// </summary>
        private int _iCurrRow;
        

        /// <summary>
        /// Builds the agent for one form and one settings object. The order matters: _mdb must
        /// exist before InitVars reads params from it, and _DBInterface is built last so that it
        /// wraps the Service instance the class keeps.
        /// </summary>
        public CAgent(Form1 a_Frm, CSettings a_Settings)
        {
            Frm = a_Frm;
            _Settings = a_Settings;
            _Token = _Settings.Token;

            if (_Token.eAppMode == AppMode.OnLine)
            {
                Service = new CWebService(_Token);
            }
            // The local database gets the token and the log file path from settings.
            _mdb = new CMdb(_Settings.Token, _Settings.sLogFilePath);
            InitVars();
            Service = new CWebService(_Settings.Token);
            // Both the local database and the web service are passed to the interface object used
            // for client transfers.
            _DBInterface = new CDBInterface(_mdb, Service);
        }

        /// <summary>
        /// Stop stores a flag that can be changed across threads, and Status exposes the result of
        /// the last Repl as read-only.
        /// </summary>
        public bool Stop { get => _bStop; set => _bStop = value; }
        public bool Status { get => _bStatus; }

        /// <summary>
        /// Loads three groups of persisted values, each in its own try block, so that a failure in
        /// one group falls back to defaults without skipping the others.
        /// </summary>
        private void InitVars()
        {
            try
            {
                // On a first run both timestamps are written as the baseline date instead of being
                // read, so the first replication asks for everything after that date.
                if (_Settings.bFirstRun)
                {
                    _mdb.SetParam(_Settings.Token.iItemId, "dtLastRepl", Convert.ToDateTime("01/01/2001"));
                    _mdb.SetParam(_Settings.Token.iItemId, "dtLastSysTblsRepl", Convert.ToDateTime("01/01/2001"));
                    _dtLastSysTblsRepl = _dtLastRepl = Convert.ToDateTime("01/01/2001");

                }
                else
                {
                    // On later runs the stored per-item timestamps are read. If either read
                    // throws, the catch below writes the baseline date and reads it back.
                    _dtLastRepl = _mdb.GetdtParam(_Settings.Token.iItemId, "dtLastRepl");
                    _dtLastSysTblsRepl = _mdb.GetdtParam(_Settings.Token.iItemId, "dtLastSysTblsRepl");
                }
            }
            catch
            {
                // Recovery path: both timestamps are rewritten as the baseline date and then read
                // back through GetdtParam, so the fields hold whatever the database actually
                // stored.
                _mdb.SetParam(_Settings.Token.iItemId, "dtLastRepl", Convert.ToDateTime("01/01/2001"));
                _mdb.SetParam(_Settings.Token.iItemId, "dtLastSysTblsRepl", Convert.ToDateTime("01/01/2001"));
                _dtLastRepl = _mdb.GetdtParam(_Settings.Token.iItemId, "dtLastRepl");
                _dtLastSysTblsRepl = _mdb.GetdtParam(_Settings.Token.iItemId, "dtLastSysTblsRepl");
            }
            try
            {
                // The interval is stored as text. A missing or unparsable value throws and falls
                // through to the default.
                _iAgentLoopInterval = Convert.ToInt32(_mdb.GetParam("iAgentLoopInterval"));
            }
            catch
            {
                // Default used when the param cannot be read. Because 300 is already above the
                // floor, it is not written back.
                _iAgentLoopInterval = 300;
            }
            // Floor of 120. A lower stored value such as 60 becomes 120, and 120 is written back
            // so later loads read the corrected value.
            if (_iAgentLoopInterval < 120)
            {
                _iAgentLoopInterval = 120;
                _mdb.SetParam("iAgentLoopInterval", (120).ToString());
            }

            try
            {
                _sdtBlank_mdb = new CDateTime();
                // The stored value is formatted as MM/dd/yyyy before SetDate, so only the date
                // part is kept.
                _sdtBlank_mdb.SetDate(_mdb.GetdtParam("dtBlank_Mdb").ToString("MM/dd/yyyy"));
            }
            catch
            {
                // Fallback when the param is missing or unreadable.
                _sdtBlank_mdb.SetDate("01/01/2001");
            }
        }

        /// <summary>
        /// Runs one replication with the connection indicator shown. Any exception from Replicate
        /// is logged and turned into _bStatus = false instead of reaching the caller.
        /// </summary>
        public void Repl()
        {
            try
            {
                // The indicator is turned on before the work starts. The finally block below turns
                // it off, whatever happens.
                Frm.DisplayConnectToServer(true, false);
                _bStatus = Replicate(Frm);
            }
            catch (Exception x)
            {
                _bStatus = false;
                CLogger.LogErr("Repl Failed", x);
            }
            finally
            {
                // Runs on both success and failure. The second argument, !_bStatus, tells the form
                // whether the run ended in error.
                Frm.DisplayConnectToServer(false, !_bStatus);
            }
        }

        /// <summary>
        /// Wraps Repl() with progress display on and the system-table choice set, then returns the
        /// outcome. _bDisplayProcess is turned back off in both outcomes, but _bWithSysTbls is
        /// cleared only on success.
        /// </summary>
        public bool Repl(bool bWithSysTbls)
        {
            _bWithSysTbls = bWithSysTbls;
            _bDisplayProcess = true;
            Repl();
            if (_bStatus)
            {
                // A failed run leaves _bWithSysTbls true, so a later Repl() without arguments
                // retries the system tables.
                _bWithSysTbls = false;
            }
            _bDisplayProcess = false;
            return _bStatus;
        }

        /// <summary>
        /// Forces a full resync: both persisted timestamps go back to the baseline date in the
        /// database and in memory, then a replication that includes system tables runs.
        /// </summary>
        public bool RunFirstTime()
        {
            _mdb.SetParam(_Settings.Token.iItemId,"dtLastRepl", Convert.ToDateTime("01/01/2001"));
            _mdb.SetParam(_Settings.Token.iItemId, "dtLastSysTblsRepl", Convert.ToDateTime("01/01/2001"));
            // Values are read back from the database rather than assigned directly, so the fields
            // match what was stored.
            _dtLastRepl = _mdb.GetdtParam(_Settings.Token.iItemId, "dtLastRepl");
            _dtLastSysTblsRepl = _mdb.GetdtParam(_Settings.Token.iItemId, "dtLastSysTblsRepl");
            return Repl(true);
        }
        /// <summary>
        /// Both properties pass through to the web service client.
        /// </summary>
        public bool bServiceOnLine { get => Service.IsOnLine; }

        public bool bIsConnectedToInternet { get => Service.IsConnectedToInternet; } 

        private bool Replicate()
        {
            return Replicate(null);
        }

        /// <summary>
        /// Runs the replication steps in a fixed order, each gated on bReplok from the step before:
        /// server time, version, system tables, stylesheet clearing, license refresh and timestamp
        /// update, a local write probe, and finally online data replication. Any exception outside
        /// the inner try blocks is logged and returns false.
        /// </summary>
        private bool Replicate(Form1 Main)
        {
            // Placeholder value that Service.Now overwrites through ref when it succeeds.
            DateTime dtServerTime = Convert.ToDateTime("01/01/01");

            string SMsg = "";
            try
            {
                string s = "C:\\DebugFlag.txt";
                File.Exists(s);
            }
            catch { }
            bool bReplok = true;
            // One retry is made when the first time request fails. If both attempts fail, bReplok
            // stays false and every later gated step is skipped.
            bReplok = Service.Now(ref dtServerTime);
            if (!bReplok)
            {
                bReplok = Service.Now(ref dtServerTime);
            }
            if (bReplok)
            {
                try
                {
                    // The server time is saved into settings when available. Failures here are
                    // ignored, so they cannot stop the replication.
                    _Settings.SetLastServerTime(_Settings.Token, dtServerTime);
                }
                catch { }
            }


            // Copies the current application mode onto the service client before any further
            // service call in this run.
            Service.AppMode = _Settings.eAppMode;
            
            try
            {
                SMsg = "Set Version";
                // The client version is sent only on runs that include system tables.
                if (bReplok && _bWithSysTbls)
                {
                    Service.SetVer(_Settings.Token.iVer);
                }

                if (bReplok)
                {
                    // This block runs for a system-table run or when settings mark a new version.
                    // A new version alone skips the system-table download but still gets the
                    // stylesheet and license steps.
                    if (_bWithSysTbls || _Settings.bNewVer)
                    {
                        SMsg = "_bWithSysTbls";
                        m_cdtTmp.SetDate(_dtLastSysTblsRepl);
                        // Start string made of the CDateTime date text plus hours and minutes.
                        // TimeOfDay.ToString() gives hh:mm:ss, so Substring(0, 5) turns 14:05:30
                        // into "14:05".
                        string sdtStart = m_cdtTmp.sDate + " " + _dtLastSysTblsRepl.TimeOfDay.ToString().Substring(0, 5);
                        if (_bWithSysTbls)
                        {
                            // The system-table download result gates the remaining steps in this
                            // block.
                            bReplok = CDoRepl.ReplSysTblsOnDiferentThread(_Settings.Token);
                        }

                        if (bReplok)
                        {
                            // Stylesheets are cleared only on a new version or the first run.
                            if(_Settings.bNewVer || _Settings.bFirstRun)
                            { 
                                SMsg = "CSpecialAgent.TranslateXslCssFiles";
                                _Settings.LogDebugStart(SMsg);
                                bReplok = CSpecialAgent.ClearXsls(_Settings, _mdb);
                                bReplok = true;
                                _Settings.LogDebugEnd();
                            }
                        }

                        if (bReplok)
                        {
                            // License data is refreshed whenever this block runs. Its result
                            // decides whether the system-table timestamp below moves forward.
                            bReplok = RenewDtLicense(sdtStart, _Settings.Token.iVer);
                        }

                        if (bReplok && _bWithSysTbls)
                        {
                            // The timestamp moves to the server's time, not local time, and only
                            // after a successful system-table run.
                            _dtLastSysTblsRepl = dtServerTime;
                            // The reminder param is set to the date part of dt.Now() combined with
                            // a fixed 08:00 time.
                            DateTime dttmp = Convert.ToDateTime(dt.Now().ToShortDateString() + " 08:00");
                            _mdb.SetParam("dtLastSysTblReplReminder", dttmp);
                        }
                    }
                  
                }
                SMsg = "m_cdtTmp.SetDate(_dtLastRepl);";
                // The local data timestamp is formatted the same way as sdtStart above, as date
                // text plus HH:mm.
                m_cdtTmp.SetDate(_dtLastRepl);
                string sLastReplDateWithTime = m_cdtTmp.sDate + " " + _dtLastRepl.TimeOfDay.ToString().Substring(0, 5);

                try
                {
                    // Write probe on the local database. A false return is only logged and does
                    // not change bReplok.
                    if (!_mdb.SetParam("Dummy", "1"))
                    {
                        CLogger.LogErr(string.Format("***** Agent.Replicate: try reinstall ASP.NET)"));
                    }
                }
                catch (Exception x)
                {
                    CLogger.LogErr("Check Data To db", x);
                }


                // Data replication runs only in online mode and only when every earlier step
                // succeeded. The agent's result is then taken from the replicator's bStatus.
                if (bReplok && _Settings.eAppMode == AppMode.OnLine)
                {
                    CReplicator oRepl = new CReplicator(_Settings.Token, Main);
                    oRepl.Replicate();
                    bReplok = oRepl.bStatus;
                }
                
            }
            catch (Exception x)
            {
                // Any exception thrown between the version step and the replicator call ends here
                // and marks the run failed.
                CLogger.LogErr("Replicate.2", x);
                bReplok = false;
            }
            return bReplok;
        }

        /// <summary>
        /// Refreshes only the license data, without downloading system tables or running data
        /// replication. Exceptions are logged and return false.
        /// </summary>
        public bool ReplicateLicenseOnly()
        {
            DateTime dtServerTime = Convert.ToDateTime("01/01/01");
            string sdtCombinationStr;
            bool bReplok = true;

            bReplok = Service.Now(ref dtServerTime);
            try
            {
                Service.AppMode = _Settings.eAppMode;
                // Sends the client version on every call, unlike Replicate, which sends it only
                // with system tables.
                Service.SetVer(_Settings.Token.iVer);

                m_cdtTmp.SetDate(_dtLastSysTblsRepl);
                // Unlike Replicate, this uses the full long time string instead of HH:mm.
                sdtCombinationStr = m_cdtTmp.sDate + " " + _dtLastSysTblsRepl.ToLongTimeString();

                bReplok = RenewDtLicense(sdtCombinationStr, _Settings.Token.iVer);
            }
            catch (Exception x)
            {
                bReplok = false;
                CLogger.LogErr("ReplicateLicenseOnly", x);
            }
            return bReplok;
        }

        /// <summary>
        /// Applies every row of ds.Tables[0] to the local database using the named query template.
        /// The template must split on '~' into at least three parts: part 0 is a check run through
        /// Exists, part 1 runs when Exists is false and part 2 runs when it is true. Fewer than
        /// three parts throws, and ReplicateTable's catch turns that into a failure.
        /// </summary>
        private bool TblRepl(string sQueryName, DataSet ds)
        {
            int iTmpInt;
            short iTmpInt16;
            string sTmpStr;
            string sTmpVal;
            bool bTmpBool;
            decimal dTmpDec;
            byte btTmpByte;
            DateTime dtDateTime;
            double dblTmpDbl;
            bool bLoop = true;

            string sQuery;
            string s1;
            string sTmpQry;

            int i;

            DataTableReader dtr = ds.CreateDataReader();
            string[] saQueries;

            char[] cSeparator = { '~' };

            // The template text comes from the local database by name. ReplicateTable passes
            // "InsUpd" plus the table name.
            sQuery = _mdb.SQLQuery(sQueryName);
            if (sQueryName == "InsUpdOrders" || sQueryName == "InsUpdReservations" || sQueryName == "InsUpdAdds" || sQueryName == "InsUpdInvoiceHeader")
            {
                // For these four templates the @dtRepl placeholder is filled once, before the row
                // loop, so every row in this call gets the same stamp.
                sQuery = sQuery.Replace("@dtRepl", dt.Now().ToString("yyyy-MM-dd HH:mm:ss"));
            }
            // Splitting happens once per call. Each row below restarts from these three untouched
            // parts.
            saQueries = sQuery.Split(cSeparator);
            sQuery = saQueries[0];
            s1 = saQueries[1];
            sTmpQry = saQueries[2];

            while (dtr.Read())
            {
                // Progress counter against _iSumRows. The form is updated only while Repl(bool)
                // has _bDisplayProcess set.
                _iCurrRow++;
                if (_bDisplayProcess)
                {
                    Frm.DisplaySimpleProgressMsg("", true);
                    Frm.Refresh();
                }

                // All three parts are reset for each row. Without this, the placeholders would
                // already be replaced by the previous row's values.
                sQuery = saQueries[0];
                s1 = saQueries[1];
                sTmpQry = saQueries[2];
                // Each column's Caption, prefixed with '@', is the placeholder replaced in all
                // three parts. For example, an Int32 column iOrderId holding 42 turns "@iOrderId"
                // into "42".
                for (i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    sTmpStr = ds.Tables[0].Columns[i].Caption;
                    // The text form is chosen by the column's .NET type name. A DBNull cell makes
                    // the typed getter throw, which ends this call with an exception.
                    switch (ds.Tables[0].Columns[i].DataType.Name)
                    {
                        case "Int32":
                            iTmpInt = dtr.GetInt32(i);
                            sQuery = sQuery.Replace("@" + sTmpStr, iTmpInt.ToString());
                            s1 = s1.Replace("@" + sTmpStr, iTmpInt.ToString());
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, iTmpInt.ToString());
                            break;
                        case "Int16":
                            iTmpInt16 = dtr.GetInt16(i);
                            sQuery = sQuery.Replace("@" + sTmpStr, iTmpInt16.ToString());
                            s1 = s1.Replace("@" + sTmpStr, iTmpInt16.ToString());
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, iTmpInt16.ToString());
                            break;
                        case "Decimal":
                            dTmpDec = dtr.GetDecimal(i);
                            sQuery = sQuery.Replace("@" + sTmpStr, dTmpDec.ToString());
                            s1 = s1.Replace("@" + sTmpStr, dTmpDec.ToString());
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, dTmpDec.ToString());
                            break;
                        case "Double":
                            dblTmpDbl = dtr.GetDouble(i);
                            sQuery = sQuery.Replace("@" + sTmpStr, dblTmpDbl.ToString());
                            s1 = s1.Replace("@" + sTmpStr, dblTmpDbl.ToString());
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, dblTmpDbl.ToString());
                            break;
                        case "String":
                            sTmpVal = dtr.GetString(i);
                            // Single quotes are doubled so the value can sit inside a quoted SQL
                            // literal. For example, O'Neil becomes O''Neil.
                            sTmpVal = sTmpVal.Replace("'", "''");
                            sQuery = sQuery.Replace("@" + sTmpStr, sTmpVal);
                            s1 = s1.Replace("@" + sTmpStr, sTmpVal);
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, sTmpVal);
                            break;
                        case "Boolean":
                            bTmpBool = dtr.GetBoolean(i);
                            // Boolean.ToString() inserts True or False.
                            sQuery = sQuery.Replace("@" + sTmpStr, bTmpBool.ToString());
                            s1 = s1.Replace("@" + sTmpStr, bTmpBool.ToString());
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, bTmpBool.ToString());
                            break;
                        case "Byte":
                            btTmpByte = dtr.GetByte(i);
                            sQuery = sQuery.Replace("@" + sTmpStr, btTmpByte.ToString());
                            s1 = s1.Replace("@" + sTmpStr, btTmpByte.ToString());
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, btTmpByte.ToString());
                            break;
                        case "DateTime":
                            dtDateTime = dtr.GetDateTime(i);
                            // Dates are written in a fixed yyyy-MM-dd HH:mm:ss form, so the result
                            // does not depend on the machine's date format.
                            string sDateTime = dtDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                            sQuery = sQuery.Replace("@" + sTmpStr, sDateTime);
                            s1 = s1.Replace("@" + sTmpStr, sDateTime);
                            sTmpQry = sTmpQry.Replace("@" + sTmpStr, sDateTime);
                            break;
                        default:
                            // Columns of any other type are left unreplaced. continue here moves
                            // on to the next column in the for loop.
                            continue;
                    }
                }
                // Part 0, with the row's values filled in, decides which statement runs for this
                // row.
                bool bExists = Exists(sQuery);
                if (bExists)
                {
                    // NUL characters are removed from the statement before it runs.
                    sTmpQry = sTmpQry.Replace("\0", "");
                    // A failed statement is logged and the loop goes on to the next row. bLoop is
                    // overwritten on each row, so the value returned comes from the last statement
                    // executed.
                    bLoop = _mdb.ExecuteSQL(sTmpQry);
                    if (!bLoop)
                    {
                        CLogger.LogErr(sTmpQry);
                    }
                }
                else
                {
                    s1 = s1.Replace("\0", "");
                    bLoop = _mdb.ExecuteSQL(s1);
                    if (!bLoop)
                    {
                        CLogger.LogErr(s1);
                    }
                }
            }
            // With an empty table the loop never runs, bLoop stays true and the method returns
            // true.
            if (!bLoop)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Downloads one table changed since sdtStart and applies it through TblRepl. A service
        /// exception is logged and leaves ds null, which returns false. A result with other than
        /// exactly one table returns true without applying anything.
        /// </summary>
        private bool ReplicateTable(string sTblName, string sdtStart, int iClientVer)
        {
            bool bReplok = true;
            try
            {
                DataSet ds = null;
                try
                {
                    ds = Service.dstblRepl(sTblName, sdtStart, iClientVer);
                }
                catch (Exception x)
                {
                    CLogger.LogErr("Replicate Table.ds = Service.dstblRepl - Failed!: " + sTblName, x);
                }

                if (ds == null)
                {
                    bReplok = false;
                }
                else if (ds.Tables.Count == 1)
                {
                    if (bReplok)
                    {
                        // The progress counters are reset for this table before any row is read.
                        _iSumRows = ds.Tables[0].Rows.Count;
                        _iCurrRow = 0;
                        if (_bDisplayProcess)
                        {
                            Frm.DisplaySimpleProgressMsg("", true);
                            Frm.Refresh();
                        }
                        // An empty table skips TblRepl and counts as success.
                        if (_iSumRows > 0)
                        {
                            bReplok = TblRepl("InsUpd" + sTblName, ds);
                        }
                    }
                }

            }
            catch (Exception x)
            {
                CLogger.LogErr("Replicate Table: " + sTblName, x);
                bReplok = false;
            }
            return bReplok;
        }
        /// <summary>
        /// Same flow as ReplicateTable, but the server selects rows by the version range from
        /// iPrevClientVer to iClientVer instead of by a start time.
        /// </summary>
        private bool ReplicateTable_Params(string sTblName, int iPrevClientVer, int iClientVer)
        {
            bool bReplok = true;
            try
            {
                DataSet ds = null;
                try
                {
                    ds = Service.dstblRepl_Params(sTblName, iPrevClientVer, iClientVer);
                }
                catch (Exception x)
                {
                    CLogger.LogErr("Replicate Table.ds = Service.ReplicateTable_Params - Failed!: " + sTblName, x);
                }

                if (ds == null)
                {
                    bReplok = false;
                }
                else if (ds.Tables.Count == 1)
                {
                    if (bReplok)
                    {
                        _iSumRows = ds.Tables[0].Rows.Count;
                        _iCurrRow = 0;
                        // The progress message is shown without the Frm.Refresh call that
                        // ReplicateTable makes.
                        if (_bDisplayProcess)
                        {
                            Frm.DisplaySimpleProgressMsg("", true);
                        }
                        if (_iSumRows > 0)
                        {
                            bReplok = TblRepl("InsUpd" + sTblName, ds);
                        }
                    }
                }

            }
            catch (Exception x)
            {
                CLogger.LogErr("Replicate Table: " + sTblName, x);
                bReplok = false;
            }
            return bReplok;
        }



        /// <summary>
        /// Reloads license data from the service into settings and then saves the settings to file.
        /// Both requests pass the baseline date as their start. A null first response returns
        /// false, an empty first table returns true without changes, and any exception is logged
        /// and returns false.
        /// </summary>
        private bool RenewDtLicense(string sdtStart, int iClientVer)
        {
            try
            {
                DataSet ds = null;
                bool bReplok = true;
                DateTime dtLicense;
                bool bClientOnLine;
                int iLicense;
                int iAddon;


                ds = Service.dstblRepl("dtLicense", "01/01/2001", iClientVer);
                if (ds == null)
                {
                    bReplok = false;
                }
                else
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        DataRow row = dt.Rows[0];

                        // The first row gives the online flag, the license date and the base
                        // license value. The online flag decides the token's AppMode.
                        bClientOnLine = Convert.ToBoolean(row["bClientOnLine"]);
                        dtLicense = Convert.ToDateTime(row["dtLicense"]);
                        iLicense = Convert.ToInt32(row["iLicense"]);
                        _Settings.dtLicense = dtLicense;
                        _Settings.Token.eAppMode = bClientOnLine ? AppMode.OnLine : AppMode.OffLine;
                        // The license list is replaced rather than added to, so it holds only what
                        // the current ItemLicense response returns.
                        _Settings.aLicenseLst = new ArrayList();

                        ds = Service.dstblRepl("ItemLicense", "01/01/2001", iClientVer);
                        if (ds != null)
                        {
                            if (ds.Tables.Count > 0)
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    row = ds.Tables[0].Rows[i];
                                    CLicense oLicense = new CLicense();
                                    // Each ItemLicense row becomes a CLicense with its integer
                                    // type cast to eLicenseType_t and its own date.
                                    iAddon = Convert.ToInt32(row["iLicenseType"]);
                                    oLicense.eLicenseType = (eLicenseType_t)iAddon;
                                    oLicense.dtLicense = Convert.ToDateTime(row["dtLicense"]);
                                    _Settings.aLicenseLst.Add(oLicense);
                                }
                            }
                        }
                        // The add-on bits from CalcLicenseType are combined with the base license
                        // by bitwise OR. For example, 4 | 1 gives 5.
                        int iAddnTypes = _Settings.CalcLicenseType();
                        _Settings.Token.iLicenseType = iAddnTypes | iLicense;
                        // Settings, including the new license fields, are written to file only
                        // when the first table had a row.
                        _Settings.SerializeToFile();
                    }
                }
                return bReplok;
            }
            catch (Exception x)
            {
                CLogger.LogErr("RenewDtLicense", x);
                return false;
            }
        }


        /// <summary>
        /// Compares the server's row counts for eight tables with local counts for this item, in a
        /// fixed order, and stops at the first mismatch. On a mismatch, sTblName names that table
        /// and the method returns false. On success sTblName is cleared. For example, server
        /// iOrders 10 against 9 local rows gives false with sTblName "Orders".
        /// </summary>
        private bool CheckDbIntegrity(string sdtStart, int iClientVer, ref string sTblName)
        {
            try
            {
                DataSet ds = null;
                bool b = true;
                long lCount;
                string sEQueryBase;

                ds = Service.dstblRepl("CheckDbIntegrity", sdtStart, iClientVer);
                if (ds == null)
                {
                    b = false;
                }
                else
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        DataRow row = dt.Rows[0];

                        int iNmbOrders = Convert.ToInt32(row["iOrders"]);
                        int iNmbReservations = Convert.ToInt32(row["iReservations"]);
                        int iNmbAdds = Convert.ToInt32(row["iAdds"]);
                        int iNmbClients = Convert.ToInt32(row["iClients"]);
                        int iNmbInvoiceHeader = Convert.ToInt32(row["iInvoiceHeader"]);
                        int iNmbInvoiceLines = Convert.ToInt32(row["iInvoiceLines"]);
                        int iNmbInvoiceTender = Convert.ToInt32(row["iInvoiceTender"]);
                        int iNmbInvoiceJoin = Convert.ToInt32(row["iInvoiceJoin"]);

                        // Template for the tables that carry iItemId directly. @tblName is
                        // replaced with each table name.
                        sEQueryBase = "select count(iItemId) from @tblName where iItemId = " + _Settings.Token.iItemId.ToString();
                        if (b)
                        {
                            sTblName = "Orders";
                            string sEQuery = sEQueryBase.Replace("@tblName", sTblName);
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbOrders) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.Orders: Server:" + iNmbOrders.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "Reservations";
                            // Reservations and Adds count only rows with bOnLine = true, so local
                            // offline rows are not counted.
                            string sEQuery = "select count(iItemId) from Reservations where bOnLine = true and iItemId = " + _Settings.Token.iItemId.ToString();
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbReservations) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.Reservations: Server:" + iNmbReservations.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "Adds";
                            string sEQuery = "select count(iItemId) from Adds where bOnLine = true and iItemId = " + _Settings.Token.iItemId.ToString();
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbAdds) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.Adds: Server:" + iNmbAdds.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "Clients";
                            string sEQuery = sEQueryBase.Replace("@tblName", sTblName);
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbClients) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.Clients: Server:" + iNmbClients.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "InvoiceHeader";
                            string sEQuery = sEQueryBase.Replace("@tblName", sTblName);
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbInvoiceHeader) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.InvoiceHeader: Server:" + iNmbInvoiceHeader.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "InvoiceLines";
                            // InvoiceLines and InvoiceTender are filtered by item through a join
                            // to InvoiceHeader on iInvoiceInternalKey.
                            string sEQuery = "select count(iItemId) from @tblName as T1 inner join InvoiceHeader as IH on T1.iInvoiceInternalKey = IH.iInvoiceInternalKey where iItemId = " + _Settings.Token.iItemId.ToString();
                            sEQuery = sEQuery.Replace("@tblName", "InvoiceLines");
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbInvoiceLines) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.InvoiceLines: Server:" + iNmbInvoiceLines.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "InvoiceTender";
                            string sEQuery = "select count(iItemId) from @tblName as T1 inner join InvoiceHeader as IH on T1.iInvoiceInternalKey = IH.iInvoiceInternalKey where iItemId = " + _Settings.Token.iItemId.ToString();
                            sEQuery = sEQuery.Replace("@tblName", "InvoiceTender");
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbInvoiceTender) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.InvoiceTender: Server:" + iNmbInvoiceTender.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                        if (b)
                        {
                            sTblName = "InvoiceJoin";
                            string sEQuery = sEQueryBase.Replace("@tblName", sTblName);
                            lCount = Convert.ToInt64(_mdb.ExecuteScaler(sEQuery));
                            b = ((long)iNmbInvoiceJoin) == lCount;
                            if (!b)
                            {
                                CLogger.LogErr("CheckDbIntegrity.InvoiceJoin: Server:" + iNmbInvoiceJoin.ToString() + " Local:" + lCount.ToString());
                            }
                        }
                    }
                }
                // An empty server row set also reaches this point with b true, so it clears
                // sTblName and returns true.
                if (b)
                {    
                    sTblName = "";
                }
                return b;
            }
            catch (Exception x)
            {
                CLogger.LogErr("CheckDbIntegrity", x);
                return false;
            }

        }


        /// <summary>
        /// Reads a scalar from the local database and treats it as a yes/no answer: "1" gives true,
        /// "0" gives false, any other non-null value such as "57" gives true, and null gives false.
        /// Exceptions are logged and give false.
        /// </summary>
        private bool Exists(string sSQL)
        {
            try
            {
                string s = _mdb.ExecuteScaler(sSQL);
                if (s == "1")
                {
                    return true;
                }
                else if (s == "0")
                {
                    return false;
                }
                else if (s != null)
                {
                    return true;
                }
            }
            catch (Exception x)
            {

                CLogger.LogErr("CAgent.Exists", x);
                // no match found
            }
            return false;
        }

        // switches the application from Offline to Online mode

        public bool TransferOffLineToOnLine()
        {
            // The other tables are transferred first, then invoices, before clients and
            // reservations. Their return values are not used in the result b.
            TransferOffLineToOnLine_OtherTables();
            TransferOffLineToOnLine_Invoices();

            CMdb _Tmpmdb = _mdb;
            
            DateTime dtDate = dt.Now();
            int iTest, iOrderId, iOnLineOrderId;

            _Tmpmdb.FutureLocalReservationsCount(dtDate.AddMonths(-120));
            iTest = 0;
            iOrderId = 0;
            iOnLineOrderId = 0;

            bool b = true;
            CReservation oOnLineReservation = new COnLineReservation(_Settings.Token.iItemId, _Settings.Token, _mdb);
            COffLineReservation oOffLineReservation = new COffLineReservation(_Settings.Token.iItemId, _Settings.Token, _mdb);

            CClient oClient = new CClient(_mdb);
            // The monthly payment coordination flag is on only when the per-item param equals "1".
            // It is passed to every MakeReservation call below.
            bool bMonthlyPayCoordination = _mdb.GetParam(_Settings.Token.iItemId, "MnthlyPay_CoordinatePayments") == "1";
            string sQuery;
            CLogger.LogErr("TransferOffLineToOnLine");
            try
            {
                Frm.DisplaySimpleProgressMsg(_mdb.Msg(50, _Settings.Token.eLang), false);
                int iProgressCount, iClientId;

                iProgressCount = 0;
                sQuery = "SELECT count(iClientId) FROM Clients WHERE iItemId = " + _Settings.Token.iItemId.ToString();
                Convert.ToInt32(_mdb.ExecuteScaler(sQuery));
                // Clients are walked in ascending iClientId using MIN(iClientId) greater than the
                // last id. For ids 3 and 7 the walk goes 3, then 7, then an empty result becomes 0
                // and ends the loop. The first failure stops the walk.
                sQuery = "SELECT MIN(iClientId) FROM Clients WHERE iItemId = " + _Settings.Token.iItemId.ToString();
                iClientId = Convert.ToInt32(_mdb.ExecuteScaler(sQuery));
                while (iClientId > 0 & b)
                {
                    iProgressCount++;
                    Frm.DisplaySimpleProgressMsg("", true);
                    b = CMakeRes.FillClientDetails(_DBInterface, _Settings.Token.iItemId, iClientId, ref oClient);
                    if (b)
                    {
                        // A client counts as transferred only when the service returns a value
                        // above zero.
                        b = Service.InsUpdClientDetails(oClient.iItemId, oClient) > 0;
                    }
                    if (b)
                    {
                        sQuery = "SELECT MIN(iClientId) FROM Clients WHERE iClientId > " + iClientId.ToString() + " AND iItemId = " + _Settings.Token.iItemId.ToString();
                        string sIClientId = _mdb.ExecuteScaler(sQuery);
                        iClientId = sIClientId == "" ? 0 : Convert.ToInt32(sIClientId);
                    }
                }
                if (!b)
                {
                    CLogger.LogErr("Transfer Of Clients Failed, ClientId: " + oClient.iClientId.ToString());
                }

                if (b)
                {
                    Frm.DisplaySimpleProgressMsg("", true);
                    // Finds the lowest order id that still has an active (iLineStatus = 1),
                    // offline, line-type-0 reservation ending after a date 120 months back. Zero
                    // or an exception means there is nothing to transfer.
                    sQuery = "SELECT MIN(iOrderId) FROM Reservations where iLineType = 0 and bOnline = 0 and dtEnd > '@dtDate' and iItemId = @iItemId and iLineStatus = 1";
                    sQuery = sQuery.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                    sQuery = sQuery.Replace("@dtDate", dt.Now().AddMonths(-120).ToString("yyyy-MM-dd"));
                    try
                    {
                        iOrderId = Convert.ToInt32(_mdb.ExecuteScaler(sQuery));
                    }
                    catch
                    {
                        iOrderId = 0;
                    }

                    // With offline orders found, the path depends on whether any online
                    // reservation rows exist locally. Without offline orders, the else branch only
                    // seeds the server's order counter.
                    if (iOrderId > 0)
                    {

                        string sQry = "SELECT count(iLineId) FROM Reservations WHERE iLineType = 0 and iItemId = " +_Settings.Token.iItemId.ToString() + " AND bOnline = true";
                        int iCnt = Convert.ToInt32(_mdb.ExecuteScaler(sQry));
                        // Path used when no online reservation rows exist locally: every
                        // line-type-0 order from the first offline id upward is sent in ascending
                        // order.
                        if (iCnt == 0)
                        {
                                sQuery = "SELECT iLineType, iOrderId, iStatus from Orders where iItemId = @iItemId and iLineType = 0 AND iOrderId >= @iOrderId ORDER BY iOrderId";
                                sQuery = sQuery.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                                sQuery = sQuery.Replace("@iOrderId", iOrderId.ToString());
                            DataSet ds = _mdb.ds(sQuery);
                            if (ds.Tables.Count > 0)
                            {
                                for (int i = 0; b && i < ds.Tables[0].Rows.Count; i++)
                                {
                                    DataRow row = ds.Tables[0].Rows[i];
                                    iOrderId = Convert.ToInt32(row["iOrderId"]);
                                    int iStatus = Convert.ToInt32(row["iStatus"]);
                                    CLogger.LogErr("Transfer Order:" + iOrderId.ToString() + " iStatus:" + iStatus);
                                    if (i == 0)
                                    {
                                        // Only the first order in the list seeds the server's
                                        // order counter, using that order's own id.
                                        b = Service.Init_iOrderId(_Settings.Token.iItemId, iOrderId) >= 0;
                                        if (!b)
                                        {
                                            CLogger.LogErr("Faild Init_iOrderId " + iOrderId);
                                        }
                                    }
                                    Frm.DisplaySimpleProgressMsg("", true);
                                    if (b)
                                    {
                                        // Loads the local order into oOnLineReservation, then
                                        // zeroes the order id and every sub-item and add line id,
                                        // so the reservation goes to the service without its local
                                        // ids.
                                        b = CMakeRes.FillReservation(_Settings.Token, _mdb, _Settings.Token.iItemId, iOrderId, eOrderLineType_t.Single, ref oOnLineReservation, ref iTest);
                                        oOnLineReservation.iOrderId = 0;
                                        for (int j = 0; j < oOnLineReservation.lstSubItems.Count; j++)
                                        {
                                            oOnLineReservation.lstSubItems[j].iLineId = 0;
                                            for (int l = 0; l < oOnLineReservation.lstSubItems[j].lstAdds.Count; l++)
                                            {
                                                oOnLineReservation.lstSubItems[j].lstAdds[l].iLineId = 0;
                                            }
                                        }
                                        for (int j = 0; j < oOnLineReservation.lstAdds.Count; j++)
                                        {
                                            oOnLineReservation.lstAdds[j].iLineId = 0;
                                        }
                                        if (!b)
                                        {
                                            CLogger.LogErr("Faild FillReservation " + iOrderId);
                                        }
                                        if (b)
                                        {
                                            // The service-side reservation counts as created only
                                            // when the returned iOrderId is above zero.
                                            iOnLineOrderId = oOnLineReservation.MakeReservation(iTest, oOnLineReservation.sRemark, false, bMonthlyPayCoordination).iOrderId;
                                            b = iOnLineOrderId > 0;
                                            if (!b)
                                            {
                                                CLogger.LogErr("iOnLineOrderId:" + iOnLineOrderId.ToString());
                                            }
                                            if (b)
                                            {
                                                if (b)
                                                {
                                                    // After a successful upload, the local offline rows
                                                    // are set to iLineStatus = 0. This keeps them out of
                                                    // later runs, whose search queries require
                                                    // iLineStatus = 1.
                                                    b = _mdb.ExecuteSQL("UPDATE Reservations SET iLineStatus = 0 WHERE iLineType = 0 and bOnLine = 0 AND iOrderId = " + iOrderId.ToString());
                                                    if (!b)
                                                    {
                                                        CLogger.LogErr("Failed DELETE from Reservations:" + iOrderId.ToString());
                                                    }

                                                }

                                                if (b)
                                                {
                                                    b = _mdb.ExecuteSQL("UPDATE Adds SET iLineStatus = 0 WHERE iLineType = 0 and bOnLine = 0 AND iOrderId = " + iOrderId.ToString());
                                                    if (!b)
                                                    {
                                                        CLogger.LogErr("Failed DELETE from Adds:" + iOrderId.ToString());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Path used when online rows already exist locally: only the distinct
                            // offline, active, line-type-0 orders are transferred.
                            sQuery = "select distinct(iOrderId) from Reservations where iLineType = 0 and bOnline = 0 and iLineStatus = 1 and dtEnd > '@dtDate' and iItemId = @iItemId";
                            sQuery = sQuery.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                            sQuery = sQuery.Replace("@dtDate", dt.Now().AddMonths(-120).ToShortDateString());
                            DataSet ds = _mdb.ds(sQuery);
                            if (ds.Tables.Count > 0)
                            {
                                try
                                {
                                    string sQuery2 = "SELECT MAX(iOrderId) FROM Orders where iLineType = 0 and iItemId = " + _Settings.Token.iItemId.ToString();
                                    iOrderId = Convert.ToInt32(_mdb.ExecuteScaler(sQuery2));
                                    // The counter is seeded one above the local maximum. For
                                    // example, a maximum of 120 sends 121. Any exception here is
                                    // ignored, and b keeps its current value.
                                    b = Service.Init_iOrderId(_Settings.Token.iItemId,++iOrderId) >= 0;
                                    if (!b)
                                    {
                                        CLogger.LogErr("Faild Init_iOrderId " + iOrderId.ToString());
                                    }
                                }
                                catch { }
                                for (int i = 0; b && i < ds.Tables[0].Rows.Count; i++)
                                {
                                    iOrderId = Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]);
                                    // The order's current status is read only so it can be logged.
                                    int iOrderStatus = Convert.ToInt32(_mdb.ExecuteScaler("SELECT iStatus FROM Orders WHERE iLineType = 0 and iOrderId = " + iOrderId.ToString()));
                                    CLogger.LogErr("FIX Transfer Order:" + iOrderId.ToString() + " iOrderStatus:" + iOrderStatus.ToString());

                                    Frm.DisplaySimpleProgressMsg("", true);
                                    if (b)
                                    {
                                        b = CMakeRes.FillReservation(_Settings.Token, _mdb, _Settings.Token.iItemId, iOrderId, eOrderLineType_t.Single, ref oOnLineReservation, ref iTest);
                                        oOnLineReservation.iOrderId = 0;
                                        for (int j = 0; j < oOnLineReservation.lstSubItems.Count; j++)
                                        {
                                            oOnLineReservation.lstSubItems[j].iLineId = 0;
                                            // On this path, every sub-item and add line also gets
                                            // iChangeLevel 2 before the upload.
                                            oOnLineReservation.lstSubItems[j].iChangeLevel = 2;
                                            for (int l = 0; l < oOnLineReservation.lstSubItems[j].lstAdds.Count; l++)
                                            {
                                                oOnLineReservation.lstSubItems[j].lstAdds[l].iLineId = 0;
                                                oOnLineReservation.lstSubItems[j].lstAdds[l].iChangeLevel = 2;
                                            }
                                        }
                                        for (int j = 0; j < oOnLineReservation.lstAdds.Count; j++)
                                        {
                                            oOnLineReservation.lstAdds[j].iLineId = 0;
                                            oOnLineReservation.lstAdds[j].iChangeLevel = 2;
                                        }
                                        if (!b)
                                        {
                                            CLogger.LogErr("Faild FillReservation " + iOrderId.ToString());
                                        }
                                        if (b)
                                        {
                                            iOnLineOrderId = oOnLineReservation.MakeReservation(iTest, oOnLineReservation.sRemark, false, bMonthlyPayCoordination).iOrderId;
                                            b = iOnLineOrderId > 0;
                                            if (!b)
                                            {
                                                CLogger.LogErr("iOnLineOrderId:" + iOnLineOrderId.ToString());
                                            }
                                            if (b)
                                            {
                                                if (b)
                                                {
                                                    // On this path, the local order and its reservation
                                                    // rows get iStatus 0 (and the order a new dtUpdate)
                                                    // before their offline lines are given line status
                                                    // 0. Each step runs only if the one before
                                                    // succeeded.
                                                    b &= _mdb.ExecuteSQL("UPDATE Orders SET iStatus = 0, dtUpdate = now WHERE iLineType = 0 and iOrderId = " + iOrderId.ToString());
                                                    if (!b)
                                                    {
                                                        CLogger.LogErr("UPDATE Orders SET iStatus = 0: " + iOrderId.ToString());
                                                    }
                                                    if (b)
                                                    {
                                                        b &= _mdb.ExecuteSQL("UPDATE Reservations SET iStatus = 0 WHERE iLineType = 0 and iOrderId = " + iOrderId.ToString());
                                                        if (!b)
                                                        {
                                                            CLogger.LogErr("UPDATE Reservations SET iStatus = 0: " + iOrderId.ToString());
                                                        }
                                                    }

                                                    if (b)
                                                    {
                                                        b = _mdb.ExecuteSQL("UPDATE Reservations SET iLineStatus = 0 WHERE iLineType = 0 and bOnLine = false AND iOrderId = " + iOrderId.ToString());
                                                        if (!b)
                                                        {
                                                            CLogger.LogErr("Failed DELETE from Reservations:" + iOrderId.ToString());
                                                        }
                                                    }


                                                    if (b)
                                                    {
                                                        b = _mdb.ExecuteSQL("UPDATE Adds SET iLineStatus = 0 WHERE iLineType = 0 and bOnLine = false AND iOrderId = " + iOrderId.ToString());
                                                        if (!b)
                                                        {
                                                            CLogger.LogErr("Failed DELETE from Adds:" + iOrderId.ToString());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no offline orders, the server's order counter is seeded to the
                        // local maximum plus one. For example, 57 gives 58.
                        string sQuery2 = "SELECT MAX(iOrderId) FROM Orders WHERE iLineType = 0 and iItemId = " + _Settings.Token.iItemId.ToString();
                        iOrderId = Convert.ToInt32(_mdb.ExecuteScaler(sQuery2));
                        b = Service.Init_iOrderId(_Settings.Token.iItemId, iOrderId + 1) >= 0;
                    }
                }
                // The progress message is hidden once the steps inside the try block finish.
                Frm.DisplaySimpleProgressMsg("", false);

            }
            catch (Exception x)
            {
                // Any exception, including ones from the database calls without their own
                // handlers, marks the whole transfer failed.
                CLogger.LogErr("TransferOffLineToOnLine", x);
                b = false;
            }
            // The outcome is always logged, through the error log, on success as well as on
            // failure.
            CLogger.LogErr("TransferOffLineToOnLine - " + (b ? "SUCCESS" : "FAILED!!!"));
            if (b)
            {
                // On success, the param "TransferOffLineToOnLine" records the item id of the
                // transfer.
                _mdb.SetParam("TransferOffLineToOnLine", _Settings.Token.iItemId.ToString());
            }
            return b;
        }

        public bool TransferOffLineToOnLine_OtherTables()
        {
            // Overload that passes a fixed early date, covering every dated row.
            return TransferOffLineToOnLine_OtherTables(Convert.ToDateTime("2000-01-01"));
        }
        public bool TransferOffLineToOnLine_OtherTables(DateTime dtDate)
        {
            // The work is done by CReplByLocal.ReplByLocal_OtherTables with this agent's token and
            // local database.
            bool b = CReplByLocal.ReplByLocal_OtherTables(_Settings.Token, _mdb, dtDate);

            return b;
        }

        public bool TransferOffLineToOnLine_Invoices()
        {
            bool b = true;
            return b;
        }
            

        public bool Spy(string sValue)
        {
            // Forwards the value to the web service and returns its result.
            return Service.Spy(sValue);
        }

        /// <summary>
        /// Applies deletions listed by the server. Each row names an item, an entity type and one
        /// or two ids, and the entity type picks the local table and key. The return value comes
        /// from the last statement run. No rows, or a null response, returns true. Rows whose type
        /// or ids match no branch run nothing.
        /// </summary>
        private bool DeleteRows(string sTblName, string sdtStart, int iClientVer)
        {
            DataSet ds = null;
            DataRow dr;
            short iItemId;
            short iEntityType;
            int iEntityId;
            int iEntityId2 = 0;
            int iOrderId, iNoticeId, iClientId, iExtraId, iLineId;
            string sQuery;
            bool b = false;
            ds = Service.dstblRepl(sTblName, sdtStart, iClientVer);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (_bDisplayProcess)
                    {
                        Frm.DisplaySimpleProgressMsg("", true);
                    }
                    dr = ds.Tables[0].Rows[i];
                    iExtraId = iNoticeId = iLineId = iClientId = iOrderId = 0;
                    iItemId = Convert.ToInt16(dr["iItemId"]);
                    iEntityType = Convert.ToInt16(dr["iEntityType"]);
                    iEntityId = Convert.ToInt32(dr["iEntityId"]);
                    try
                    {
                        // iEntityId2 is optional: a missing or unconvertible value becomes 0.
                        iEntityId2 = Convert.ToInt32(dr["iEntityId2"]);
                    }
                    catch { iEntityId2 = 0; }

                    // Types 1 to 4 copy iEntityId into a type-specific id. The other types use
                    // iEntityId directly.
                    if (iEntityType == 1)
                    {
                        iOrderId = Convert.ToInt32(dr["iEntityId"]);
                    }
                    else if (iEntityType == 2)
                    {
                        iClientId = Convert.ToInt32(dr["iEntityId"]);
                    }
                    else if (iEntityType == 3)
                    {
                        iNoticeId = Convert.ToInt32(dr["iEntityId"]);
                    }
                    else if (iEntityType == 4)// lst params
                    {
                        iNoticeId = Convert.ToInt32(dr["iEntityId"]);
                    }

                    if (iEntityType == 1 && iOrderId > 0)
                    {
                        // An order is removed from Orders, Reservations and Adds for the row's own
                        // item, with iEntityId2 as the line type. For example, type 1, id 15, id2
                        // 0 and item 3 deletes iOrderId 15, iLineType 0 and iItemId 3 from all
                        // three tables.
                        sQuery = "DELETE * FROM Orders WHERE iLineType = " + iEntityId2.ToString() + " and iOrderId = " + iOrderId.ToString() + " AND iItemId = " + iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                        sQuery = "DELETE * FROM Reservations WHERE iLineType = " + iEntityId2.ToString() + " and iOrderId = " + iOrderId.ToString() + " AND iItemId = " + iItemId.ToString();
                        // Each statement overwrites b, so only the Adds delete decides b for this
                        // row.
                        b = _mdb.ExecuteSQL(sQuery);
                        sQuery = "DELETE * FROM Adds WHERE iLineType = " + iEntityId2.ToString() + " and iOrderId = " + iOrderId.ToString() + " AND iItemId = " + iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 2 && (iClientId > 0 || iClientId == -1))
                    {
                        sQuery = "DELETE * FROM Clients WHERE iClientId = " + iClientId.ToString() + " AND iItemId = " + iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                        // Mail log rows are removed only when the deleted client belongs to this
                        // agent's item.
                        if (_Settings.Token.iItemId == iItemId)
                        {
                            sQuery = "DELETE FROM MailsLog where iClientId = " + iClientId.ToString();
                            b = _mdb.ExecuteSQL(sQuery);
                        }
                    }
                    else if (iEntityType == 3 && iNoticeId > 0)
                    {
                        sQuery = "DELETE * FROM Notices WHERE iNoticeId = " + iNoticeId.ToString() + " AND iItemId = " + iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 4 && iEntityId > 0)
                    {
                        // Type 4 deletes by iExtraId alone, with no item filter.
                        sQuery = "DELETE * FROM ItemExtrasPriceList WHERE iExtraId = " + iEntityId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 5 && iEntityId > 0)
                    {
                        // Type 5 reads iEntityId2 again without a try, so a null value here throws
                        // out of the method.
                        iEntityId2 = Convert.ToInt32(dr["iEntityId2"]);
                        sQuery = "DELETE * FROM ItemPrice WHERE iSubItemId = " + iEntityId.ToString() + " AND iPriceLevel = " + iEntityId2.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 6 && iEntityId > 0)
                    {
                        // Types 6, 7 and 9 filter by this agent's item id rather than the item id
                        // in the server row.
                        sQuery = "DELETE * FROM Reservations WHERE iLineId = " + iEntityId.ToString() + " AND iItemId = " + _Settings.Token.iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 7 && iEntityId > 0)
                    {
                        sQuery = "DELETE * FROM Adds WHERE iLineId = " + iEntityId.ToString() + " AND iItemId = " + _Settings.Token.iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 8 && iEntityId > 0 && iEntityId2 > 0)
                    {
                        // Type 8 needs both ids above zero. It removes one room name row for a
                        // sub-item.
                        sQuery = "DELETE * FROM tblSIRoomsNames WHERE iSubItemId = " + iEntityId.ToString() + " AND iRoomId = " + iEntityId2.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                    else if (iEntityType == 9 && iEntityId > 0)
                    {
                        // Type 9 removes an expense line together with any rows whose
                        // iParentLineId points to it.
                        sQuery = "DELETE * FROM tblExpenses WHERE (iLineId = " + iEntityId.ToString() + " OR iParentLineId = " + iEntityId.ToString() + ") AND iItemId = " + _Settings.Token.iItemId.ToString();
                        b = _mdb.ExecuteSQL(sQuery);
                    }
                }
            }
            else
            {
                // An empty or null server response counts as success.
                b = true;
            }
            return b;
        }





        public enum RunStatus_t
        {
            IsRunning,
            IsNotRunning
        }
    }

}
