/*
 * Keeps the main window's child forms in step with replication and drives manual replication from
 * the menu. When replication reports new data, the notification is moved onto the UI thread.
 * There, the display flags of several pages are marked, the active MDI child is refreshed
 * according to its Name, and then every open board found by name lookup is refreshed. The
 * replicate command runs several steps in order: optional cache warm-up and maintenance actions
 * switched on by marker files, license replication, database maintenance, and a replication loop
 * that can retry. It then rebuilds the toolbar and translation. Closing the form saves its window
 * state and gives the replication and scheduler threads a bounded time to finish.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using EZMisc;
using EZdb;
using EZResMgr;
using EZResMgr.Forms;
using MidaLia.Forms;
using System.Net;
using EZCommon;
using EZMiscForms;
using System.IO;
using EZInvoice;
using EZBrain;
using System.Security.Permissions;
using System.Linq;

namespace MidaLia
{
    public partial class Form1 : Form, IUiForm
    {
        /// <summary>
        /// Notification handler for replicated data. Off the UI thread it re-posts itself through
        /// Invoke, and on the UI thread it does the refresh work. An OnReplFinished argument is
        /// treated differently from other arguments only for the activities board, which is skipped
        /// in that case. Every refresh step has its own try, so one failing form is logged and the
        /// rest still update. The exceptions are the Restaurant and active Reception refreshes,
        /// which are not wrapped and fall through to the outer catch.
        /// </summary>
        public void OnReplBroughtData( System.EventArgs eArgs )
        {
            if( this.InvokeRequired )
            {
                // The delegate points back at this same method, so the re-entered call runs on the
                // UI thread and takes the else branch.
                OnReplBroughtDataCallback cb = new OnReplBroughtDataCallback( OnReplBroughtData );
                try
                {
                    // Invoke blocks until the UI thread has run the refresh. Any exception raised
                    // during that work, or by Invoke itself, is discarded here.
                    this.Invoke( cb, new object[] { eArgs } );
                }
                catch( Exception ex1 )
                {

                }
            }
            else
            {
                // Stays true for a null argument or any EventArgs other than OnReplFinished. Only
                // the ActivitiesBoard branch reads it.
                bool DisplayBoardsOnly = true;
                try
                {
                    if( eArgs != null  )
                    {
                        if( eArgs is OnReplFinished )
                        {
                            DisplayBoardsOnly = false;
                        }
                    }
                }
                catch
                {
                }
                try
                {
                    Form frm = null;
                    try
                    {
                        // A null result means no MDI child is active. The per-form dispatch below
                        // then does nothing, but the open-board refreshes further down still run.
                        frm = this.ActiveMdiChild;
                    }
                    catch
                    {
                    }
                    // The flags ask those pages to redraw the next time they are shown. They are
                    // set whenever the active child is not the Restaurant form, including when no
                    // child is active. For example, with frmReservations active, the flags are set
                    // and that form is also refreshed right away below.
                    if( frm == null || frm.Name != "Restaurant" )
                    {
                        _Settings.Token.MyPages.Reservations.bNeedRefreshDisply = true;
                        _Settings.Token.MyPages.CalendarRooms.bNeedRefreshDisply = true;
                        _Settings.Token.MyPages.ActivityBoard.bNeedRefreshDisply = true;
                        _Settings.Token.MyPages.DayUseBoard.bNeedRefreshDisply = true;
                        _Settings.Token.MyPages.ActvAirPortBoard.bNeedRefreshDisply = true;
                        _Settings.Token.MyPages.AttractionsBoard.bNeedRefreshDisply = true;
                    }

                    // The dispatch matches on the Form.Name string and then casts to the expected
                    // type. A failed cast in the wrapped branches is logged under that branch's
                    // tag. In the Restaurant branch the cast and refresh have no inner try.
                    if( frm == null )
                    {
                    }
                    else if( frm.Name == "Restaurant" )
                    {
                        Restaurant restaurant = ( Restaurant ) frm;
                        restaurant.RefreshLists();
                    }
                    else if( frm.Name == "frmReservations" )
                    {
                        frmReservations frmReserv = ( frmReservations ) frm;
                        try
                        {
                            frmReserv.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_0", e );
                        }
                    }
                    else if( frm.Name == "frmOccupancy" )
                    {
                        // A form named frmOccupancy is handled as a CalendarRooms, and the
                        // original event arguments are passed on to it.
                        CalendarRooms calRooms = ( CalendarRooms ) frm;
                        try
                        {
                            calRooms.RefreshDisplay( eArgs );
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_0", e );
                        }
                    }
                    else if( frm.Name == "ActivitiesBoard" )
                    {
                        if( DisplayBoardsOnly )
                        {
                            ActivitiesBoard activitiesBoard = ( ActivitiesBoard ) frm;
                            try
                            {
                                // Force defaults to false when the argument is not an
                                // OnReplBroughtData.
                                bool bForce = false;

                                try
                                {
                                    // With a null argument or an unrelated EventArgs type, the
                                    // cast or the Force read throws. The catch below turns that
                                    // into a non-forced refresh.
                                    OnReplBroughtData replEvArgs = ( OnReplBroughtData ) eArgs;
                                    bForce = replEvArgs.Force;
                                }
                                catch
                                {
                                    bForce = false;
                                }
                                activitiesBoard.RefreshDisplay( bForce );
                            }
                            catch( System.Exception e )
                            {
                                CLogger.LogErr( "OnReplBroughtData_0", e );
                            }
                        }
                    }
                    else if( frm.Name == "DayUseBoard" )
                    {
                        try
                        {
                            DayUseBoard dayUseBoard = ( DayUseBoard ) frm;
                            dayUseBoard.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_0", e );
                        }
                    }
                    else if( frm.Name == "AttractionsBoard" )
                    {
                        try
                        {
                            AttractionsBoard attractionsBoard = ( AttractionsBoard ) frm;
                            attractionsBoard.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_0", e );
                        }
                    }

                    Form frmaf;
                    // These lookups go through the Token's form registry and run no matter which
                    // child is active, so boards that are open in the background also get
                    // refreshed.
                    frmaf = _Settings.Token.Forms.IsFormOpen( "ActvAirPortBoard" );
                    if( frmaf != null )
                    {
                        try
                        {
                            ActvAirPortBoard frmActv = ( ActvAirPortBoard ) frmaf;
                            frmActv.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_0", e );
                        }
                    }

                    // The registry is searched for "CalendarRooms", while the active-child
                    // dispatch above matches "frmOccupancy". The two checks are independent of
                    // each other.
                    frmaf = _Settings.Token.Forms.IsFormOpen( "CalendarRooms" );
                    if( frmaf != null )
                    {
                        CalendarRooms calRooms = ( CalendarRooms ) frmaf;
                        try
                        {
                            calRooms.RefreshDisplay( eArgs );
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_1", e );
                        }
                    }

                    // An active Reception is refreshed as it is. A Reception that is open but
                    // inactive is found through this form's own IsFormOpen, and its date is reset
                    // to now before refreshing, unless it has focus.
                    if( frm != null && frm.Name == "Reception" )
                    {
                        Reception reception = ( Reception ) frm;
                        reception.RefreshLists();
                    }
                    else
                    {
                        frmaf = this.IsFormOpen( "Reception" );
                        if( frmaf != null )
                        {
                            Reception reception = ( Reception ) frmaf;
                            try
                            {
                                if( !reception.Focused )
                                {
                                    reception.dtDate = DateTime.Now;
                                }
                                reception.RefreshLists();
                            }
                            catch( System.Exception e )
                            {
                                CLogger.LogErr( "OnReplBroughtData_3", e );
                            }
                        }
                    }

                    ///
                    /// Workers board is open
                    ///
                    frmaf = _Settings.Token.Forms.IsFormOpen( "WorkersBoard" );
                    // A failing board refresh is logged with its own numbered tag, so the log
                    // shows which board failed.
                    if( frmaf != null )
                    {
                        WorkersBoard workersBoard = ( WorkersBoard ) frmaf;
                        try
                        {
                            workersBoard.RefreshDisplay();
                            workersBoard.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "OnReplBroughtData_4", e );
                        }
                    }

                    ///
                    /// PlenningBoard is open
                    ///
                    frmaf = _Settings.Token.Forms.IsFormOpen( "PlanningBoard" );
                    if( frmaf != null )
                    {
                        PlanningBoard planningBoard = ( PlanningBoard ) frmaf;
                        try
                        {
                            planningBoard.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "Form1.OnReplBroughtData_5", e );
                        }
                    }

                    ///
                    /// CheckInOutBoard is open
                    ///
                    frmaf = _Settings.Token.Forms.IsFormOpen( "CheckInOutBoard" );
                    if( frmaf != null )
                    {
                        CheckInOutBoard checkInOutBoard = ( CheckInOutBoard ) frmaf;
                        try
                        {
                            checkInOutBoard.RefreshDisplay();
                        }
                        catch( System.Exception e )
                        {
                            CLogger.LogErr( "Form1.OnReplBroughtData_6", e );
                        }
                    }
                }
                catch( System.Exception e )
                {
                    CLogger.LogErr( "OnReplBroughtData", e );
                }
            }
        }
        /// <summary>
        /// Stores the window state only when it differs from the _WindowState value held by this
        /// form. Join with a timeout returns after at most 3 s and then 1 s, so closing goes ahead
        /// even if either thread is still running. Last, the form is removed from the Token's form
        /// registry.
        /// </summary>
        private void Form1_FormClosing( object sender, FormClosingEventArgs e )
        {
            if( this._WindowState != this.WindowState )
            {
                _mdb.SetParam( "Form1WindowState", this.WindowState.ToString() );
            }
            if( _Settings.Token.ReplThread != null )
            {
                if( _Settings.Token.ReplThread.IsAlive )
                {
                    _Settings.Token.ReplThread.Join( 3000 );
                }
            }
            if( _Settings.Scheduler != null )
            {
                // Stop is set before the Join, so the scheduler thread has the one-second wait in
                // which to notice the flag.
                _Settings.Scheduler.Stop = true;
                if( _Settings.Scheduler.SchedulerThread != null )
                {
                    _Settings.Scheduler.SchedulerThread.Join( 1000 );
                }
            }
            _Settings.Token.Forms.Remove( this );
        }
        /// <summary>
        /// Reports a first run when the Items table has no row with iItemId above zero, or when
        /// FirstTimeSuccess does not convert to true. For example, 5 items and a stored "True" give
        /// false. A null parameter converts to false and so gives true. An unparsable value throws,
        /// is logged, and also gives true.
        /// </summary>
        private bool IsFirstRun()
        {
            try
            {
                CMdb mdb = _Settings.mdb;
                if( Convert.ToInt32( mdb.ExecuteScaler( "SELECT COUNT(iItemId) FROM Items where iItemId > 0" ) ) == 0 )
                    return true;
                else
                    return !Convert.ToBoolean( mdb.GetParam( "FirstTimeSuccess" ) );
            }
            catch( System.Exception e )
            {
                CLogger.LogErr( this.Name + "IsFirstRun", e );
            }
            return true;
        }
        private void exitToolStripMenuItem_Click( object sender, EventArgs e )
        {
            this.Close();
        }
        /// <summary>
        /// Downloads a page synchronously with WebClient, then scans it after each of three marker
        /// strings. The scan looks for the first 8-character window with '&gt;' at offset 0, '.' at
        /// offset 2 and '&lt;' at offset 7; for example, "&gt;1.2345&lt;" matches, and its inner
        /// six characters sit at offset 1. Each marker search starts from that marker's own
        /// IndexOf.
        /// </summary>
        public static void DownloadStringInBackground2( string address )
        {
            try
            {
                WebClient client = new WebClient();
                Uri uri = new Uri( address );
                string sResult = client.DownloadString( uri );
                int i = sResult.IndexOf( "p_id=1030" );
                bool bFound = false;
                // If a marker is missing, IndexOf returns -1 and Substring(-1, 8) throws. If no
                // window matches before the end of the text, Substring also throws. In both cases
                // the catch below only logs.
                int j = i;
                string str;
                while( !bFound )
                {
                    str = sResult.Substring( j, 8 );
                    if( ( ( str.Substring( 0, 1 ) == ">" ) && ( str.Substring( 7, 1 ) == "<" ) &&
                        ( str.Substring( 2, 1 ) == "." ) )
                    )
                    {
                        str.Substring( 1, 6 );
                        bFound = true;
                    }
                    j++;
                }
                i = sResult.IndexOf( "p_id=1002" );
                bFound = false;
                j = i;
                while( !bFound )
                {
                    str = sResult.Substring( j, 8 );
                    if( ( ( str.Substring( 0, 1 ) == ">" ) && ( str.Substring( 7, 1 ) == "<" ) &&
                        ( str.Substring( 2, 1 ) == "." ) )
                    )
                    {
                        str.Substring( 1, 6 );
                        bFound = true;
                    }
                    j++;
                }
                i = sResult.IndexOf( "p_id=1007" );
                bFound = false;
                j = i;
                while( !bFound )
                {
                    str = sResult.Substring( j, 8 );
                    if( ( ( str.Substring( 0, 1 ) == ">" ) && ( str.Substring( 7, 1 ) == "<" ) &&
                        ( str.Substring( 2, 1 ) == "." ) )
                    )
                    {
                        str.Substring( 1, 6 );
                        bFound = true;
                    }
                    j++;
                }
            }
            catch( System.Exception e )
            {
                CLogger.LogErr( "DownloadStringInBackground2", e );
            }
        }
        /// <summary>
        /// Manual replication command. Marker files on disk switch on optional test and maintenance
        /// actions. After that, one of three paths runs: full replication when the service is
        /// online and offline mode is not forced, an offline notice when the service is down, or
        /// only the forced-offline notice. Success carries the result of the last step through to
        /// the final message.
        /// </summary>
        private void replicateToolStripMenuItem_Click( object sender, EventArgs e )
        {
            bool Success = true;

            try
            {
                // Drops the cached data for the current item before anything else; a failure here
                // is ignored.
                _Token.Cash.Clear( this._Token.iItemId );
            }
            catch
            {
            }

            // For this one item id, a long series of cache Get calls fills the cache right after
            // it was cleared.
            if( this._Token.iItemId == 100 )
            {
                _Token.Cash.Dictionary.Get( eLang_t.eHeb, "Reservation" );
                _Token.Cash.Params.GetParam( _Token.iItemId, "iWorkingHoursStart" );
                _Token.Cash.Params.GetdtParam( _Token.iItemId, "UpdtblStatistics_0" );
                _Token.Cash.Dictionary.Get( eLang_t.eHeb, "Res544ervation" );
                _Token.Cash.Items.Get( _Token.iItemId );
                _Token.Cash.Items.GetSons( _Token.iItemId );
                _Token.Cash.Items.GetMe_n_Sons( _Token.iItemId );
                _Token.Cash.tblJoins.Get( _Token.iItemId, eJoinType_t.eJoinAdds_Fixed );
                _Token.Cash.tblJoins.Get( _Token.iItemId, eJoinType_t.eJoinAdds_Fixed, 120 );
                _Token.Cash.AddsMnged.Get( _Token.iItemId, DateTime.Today.Year, DateTime.Today.Month );
                _Token.Cash.AddsMnged.Get( _Token.iItemId, DateTime.Today.Year, DateTime.Today.Month );
                _Token.Cash.ItemBranches.Get( _Token.iItemId );
                _Token.Cash.tblSIRoomsNames.Clear( _Token.iItemId );
                _Token.Cash.WorkersScheduler.Get( _Token.iItemId, DateTime.Today );
                _Token.Cash.tblSIRoomsNames.Get( _Token.iItemId );
                _Token.Cash.ActvTreatTypes.Get( _Token.iItemId );
                _Token.Cash.Adds.Get( _Token.iItemId, 32273 );
                _Token.Cash.Orders.Get( _Token.iItemId, DateTime.Today );
                _Token.Cash.Orders.Get( _Token.iItemId, DateTime.Today );
                _Token.Cash.ResLines.Get( _Token.iItemId, DateTime.Today, DateTime.Today.AddMonths( 1 ).AddDays( -1 ) );
                _Token.Cash.ResLines.Get( _Token.iItemId, DateTime.Today, DateTime.Today.AddDays( 2 ) );
                _Token.Cash.ResLines.Get( _Token.iItemId, DateTime.Today, DateTime.Today.AddDays( -1 ) );
                try
                {
                    // Keeps the database connection open across the many per-day queries in the
                    // loop. The finally block resets it even if a query throws, and that exception
                    // is then discarded.
                    _mdb.bKeepConnOpen = true;

                    // Runs from today up to, but not including, the same day next month. AddMonths
                    // clamps to the shorter month, so starting on the last day of a 31-day month
                    // that is followed by a 30-day month gives 30 iterations.
                    for( DateTime dt = DateTime.Today; dt < DateTime.Today.AddMonths( 1 ); dt = dt.AddDays( 1 ) )
                    {
                        _Token.Cash.Orders.Get( _Token.iItemId, dt );
                        _Token.Cash.Adds.Get( _Token.iItemId, dt );
                        _Token.Cash.Activities.Get( _Token.iItemId, dt );
                    }
                }
                catch( System.Exception e1 )
                {

                }
                finally
                {
                    _mdb.bKeepConnOpen = false;

                }
            }

            _Settings.Token.MarkSystemClicked();
            // Each File.Exists block below runs only when its marker file is present. Without any
            // of them, the command goes straight to the replication logic.
            if( File.Exists( "C:\\StatTests.txt" ) )
            {
                CStat _stat = new CStat( _Settings.Token, _mdb );
                _stat.Fill( _Settings.Token.iItemId, Convert.ToDateTime( "2013-01-01" ), Convert.ToDateTime( "2013-12-31" ) );
            }

            if( File.Exists( "C:\\HebCalTests.txt" ) )
            {
                // Uses a he-IL culture with its calendar switched to HebrewCalendar, so the three
                // format strings produce Hebrew-calendar day, month and year text for the current
                // time.
                System.Globalization.HebrewCalendar hc = new System.Globalization.HebrewCalendar();
                System.Globalization.CultureInfo heb21HebrewCulture = System.Globalization.CultureInfo.CreateSpecificCulture( "he-IL" );
                heb21HebrewCulture.DateTimeFormat.Calendar = hc;

                DateTime dtTest1 = DateTime.Now;

                string sTest = dtTest1.ToString( "dd/MMM/yyyy", heb21HebrewCulture );

                string sTest1 = dtTest1.ToString( "dd MMM yyyy", heb21HebrewCulture );

                string sTest2 = dtTest1.ToString( "dddd dd MMMM yyyy", heb21HebrewCulture );
            }
            if( File.Exists( "C:\\StatTests000.txt" ) )
            {
                DateTime dtStart = Convert.ToDateTime( "2000-01-01" );
                // The second local replication step runs only if the first one succeeded.
                Success = CReplByLocal.ReplByLocal( this._Token, _Settings.mdb, dtStart, dtStart.AddYears( 1 ) );
                if( Success )
                {
                    Success = CReplByLocal.ReplByLocal_OtherTables( this._Token, this._Settings.mdb, dtStart );
                }
            }
            // When this marker exists, one line is printed and the method returns, skipping all
            // replication below.
            if( File.Exists( "C:\\PrintTests000.txt" ) )
            {
                CRowPrinter iPrinter = new CRowPrinter();
                iPrinter.OpenPrinter( "CutePDF Writer" );
                iPrinter.PrintLine( "jsmith" );
                return;
            }

            if( File.Exists( "C:\\MyFlags\\MyStation.txt" ) )
            {
                // Closes each of the four boards that is open before the translation step below.
                Form formActivitiesBoard = IsFormOpen( "ActivitiesBoard" );
                if( formActivitiesBoard != null )
                {
                    formActivitiesBoard.Close();
                }
                formActivitiesBoard = IsFormOpen( "AttractionsBoard" );
                if( formActivitiesBoard != null )
                {
                    formActivitiesBoard.Close();
                }
                formActivitiesBoard = IsFormOpen( "frmOccupancy" );
                if( formActivitiesBoard != null )
                {
                    formActivitiesBoard.Close();
                }
                formActivitiesBoard = IsFormOpen( "DayUseBoard" );
                if( formActivitiesBoard != null )
                {
                    formActivitiesBoard.Close();
                }
                if( File.Exists( "D:\\Temp\\xxx.txt" ) )
                {
                    CImport import = new CImport( _Settings.Token, _mdb );
                    System.IO.File.Exists( "D:\\Temp\\Sheet1.xml" );
                }
                if( CMsg.Show( _Settings.Token, "TranslateXslCssFiles", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.OK )
                {
                    // When this branch runs, it translates the files, clears the progress message,
                    // reloads the toolbar and returns without replicating.
                    CSpecialAgent.TranslateXslCssFiles( _Settings, _Settings.mdb, true );
                    DisplaySimpleProgressMsg( "", false );
                    LoadMainToolBar();
                    return;
                }
            }
            // Only the exact text of true.ToString() ("True") forces offline mode; null or any
            // other stored value leaves it off.
            bool bForceOffLine = _mdb.GetParam( "bForceOffLine" ) == true.ToString();
            // For example, with the service down and offline mode forced, neither of the first two
            // branches runs and only message 291 at the end is shown.
            if( _Settings.Agent.bServiceOnLine && !bForceOffLine )
            {
                // If license replication fails, the settings are reloaded and a fresh CAgent is
                // built, then license replication is tried once more. A second failure shows
                // ActionFailed but does not stop the command.
                if( !_Settings.Agent.ReplicateLicenseOnly() )
                {
                    _Settings.Load( true );
                    _Settings.Agent = new CAgent( this, _Settings );
                    if( !_Settings.Agent.ReplicateLicenseOnly() )
                    {
                        CMsg.Show( _Settings.Token
                            , _mdb.Translate( "ActionFailed", _Settings.Token.eLang )
                            , MessageBoxButtons.OK, MessageBoxIcon.Warning
                        );
                    }
                }
                _Settings.eCoatingStyle = eCoatingStyle_t.eVisualStyle;
                // Empties and shrinks the database when this marker exists. A failure only shows a
                // box, and the blank fill below still runs under the same marker.
                if( File.Exists( "C:\\EmptyDB.txt" ) )
                {
                    Success = CLocalMdb.EmptyDB( _mdb );
                    if( !Success )
                    {
                        MessageBox.Show( "Failed" );
                    }
                    _mdb.Shrink();
                }
                if( File.Exists( "C:\\EmptyDB.txt" ) )
                    _mdb.FillBlank();

                // Deletes agents that no order refers to, then renumbers the remaining agents 1..n
                // in ascending id order, updating Orders with the same mapping. For example,
                // remaining ids 4 and 9 become 1 and 2.
                if( File.Exists( "C:\\LorriVex.txt" ) )
                {
                    string txt;
                    txt = "select A.iAgentId from Agents as a left join Orders as O on A.iAgentId = O.iAgentId where O.iAgentId is null";
                    DataSet ds = _mdb.ds( txt );
                    for( int iAgent = 0; iAgent < ds.Tables[0].Rows.Count; iAgent++ )
                    {
                        DataRow rw_Agent = ds.Tables[0].Rows[iAgent];
                        txt = "delete from Agents where iAgentId = " + rw_Agent["iAgentId"].ToString() + "";
                        Success = _mdb.ExecuteSQL( txt );

                    }
                    txt = "Select iAgentId from Agents order by iAgentId";
                    ds = _mdb.ds( txt );

                    // Ids are handled in ascending order and each new id, iAgent + 1, is no larger
                    // than the old one when ids are distinct positive integers. So no row is ever
                    // renumbered onto an id that is still waiting to be processed.
                    for( int iAgent = 0; iAgent < ds.Tables[0].Rows.Count; iAgent++ )
                    {
                        DataRow rw_Agent = ds.Tables[0].Rows[iAgent];

                        txt = "update Agents set iAgentId = " + ( iAgent + 1 ) + " where iAgentId = " + rw_Agent["iAgentId"].ToString() + "";
                        Success = _mdb.ExecuteSQL( txt );
                        txt = "update Orders set iAgentId = " + ( iAgent + 1 ) + " where iAgentId = " + rw_Agent["iAgentId"].ToString() + "";
                        Success = _mdb.ExecuteSQL( txt );

                    }
                }
                // Removes Activities and AddsMealsTiming rows older than three months before now,
                // formatted as yyyy-MM-dd. WorkersScheduler uses a fixed cutoff written in the
                // query text; that Format call has no placeholder, so the query stays as written.
                // The row counts are read before and after each delete and kept only in iCount.
                if( File.Exists( @"C:\DelOldData.txt" ) )
                {
                    string txt;
                    txt = "select count(*) from Activities";
                    int iCount = _mdb.ExecuteIntScalar( txt );
                    txt = "delete from Activities where dtEnd < '{0}'";
                    txt = string.Format( txt, DateTime.Now.AddMonths( -3 ).ToString( "yyyy-MM-dd" ) );
                    _mdb.ExecuteSQL( txt );
                    txt = "select count(*) from Activities";
                    iCount = _mdb.ExecuteIntScalar( txt );

                    txt = "select count(*) from AddsMealsTiming";
                    iCount = _mdb.ExecuteIntScalar( txt );
                    txt = "delete from AddsMealsTiming where dtDate < '{0}'";
                    txt = string.Format( txt, DateTime.Now.AddMonths( -3 ).ToString( "yyyy-MM-dd" ) );
                    _mdb.ExecuteSQL( txt );
                    txt = "select count(*) from AddsMealsTiming";
                    iCount = _mdb.ExecuteIntScalar( txt );

                    txt = "select count(*) from WorkersScheduler";
                    iCount = _mdb.ExecuteIntScalar( txt );
                    txt = "delete from WorkersScheduler where dtEnd < '2014-01-01'";
                    txt = string.Format( txt, DateTime.Now );
                    _mdb.ExecuteSQL( txt );
                    txt = "select count(*) from WorkersScheduler";
                    iCount = _mdb.ExecuteIntScalar( txt );

                }
                // A maintenance failure shows messages 302 and 78 but does not stop replication.
                Success = _mdb.RunMaint();
                if( !Success )
                {
                    CMsg.Show( _Settings.Token
                        , _mdb.Msg( 302, _Settings.Token.eLang ) + "\n" + _mdb.Msg( 78, _Settings.Token.eLang )
                        , MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
                }
                DisplaySimpleProgressMsg( _mdb.Msg( 50, _Settings.Token.eLang ), false );
                this.Refresh();
                // Turns off automatic replication, then waits without a timeout for any running
                // replication thread. The UI stays blocked until that thread ends, and the finally
                // block below turns replication back on.
                _Settings.Token.bReplEnabled = false;
                if( _Settings.Token.ReplThread != null )
                {
                    if( this._Settings.Token.ReplThread.IsAlive )
                    {
                        _Settings.Token.ReplThread.Join();
                    }
                }

                _mdb.Dispose();

                try
                {
                    // Each round runs a full Repl(true). A successful round does its
                    // post-processing and always leaves through one of the breaks below. A failed
                    // round either reloads the settings and tries again (online) or asks the user
                    // whether to retry (offline).
                    for( int iRound = 0; ; iRound++ )
                    {
                        this._Settings.Agent.Repl( true );
                        try
                        {
                            // Rebuilds the item drop-down from the refreshed item list. The first
                            // entry shows only the name; later entries show "id - name", so item 7
                            // appears as "7 - " followed by its name. Any failure here is ignored.
                            if( this.ddlItems.Visible )
                            {
                                _mdb.RefreshTokenItemsList( _Settings.Token );
                                this.ddlItems.Items.Clear();
                                for( int iItem = 0; iItem < _Settings.Token.lstItems.Count; iItem++ )
                                {
                                    CItem item = ( CItem ) _Settings.Token.lstItems[iItem];
                                    if( iItem == 0 )
                                        this.ddlItems.Items.Add( _mdb.ItemName( item.iItemId ) );
                                    else this.ddlItems.Items.Add( item.iItemId.ToString() + " - " + _mdb.ItemName( item.iItemId ) );
                                }
                                this.ddlItems.SelectedIndex = 0;
                            }
                        }
                        catch
                        {
                        }
                        if( this._Settings.Agent.Status )
                        {
                            Success = CSpecialAgent.ClearXsls( this._Settings, this._Settings.mdb );
                            this._Settings.Token.Dictionary.ReInit();
                            if( this._Settings.eAppMode == AppMode.Hm )
                            {
                                // Offline-to-online transfer check, run only in Hm mode.
                                // TransferOffLineToOnLineDone starts false, so the block below
                                // runs on every successful round that reaches this point.
                                bool bTransferred = false;
                                bool TransferOffLineToOnLineDone = false;
                                bool bDone;
                                if( !TransferOffLineToOnLineDone )
                                {
                                    try
                                    {

                                        // A transfer counts as done when the stored item id equals
                                        // the current one. A missing or non-numeric value counts
                                        // as not done.
                                        string sParam = _mdb.GetParam( "TransferOffLineToOnLine" );
                                        short iTransferFromItemId = Convert.ToInt16( sParam );
                                        bTransferred = _Settings.Token.iItemId == iTransferFromItemId;
                                    }
                                    catch
                                    {
                                        bTransferred = false;
                                    }
                                    // A child item, where the item id differs from the real parent
                                    // id, never triggers the transfer.
                                    if( _Settings.Token.iItemId != _Settings.Token.iRealParentItemId )
                                    {
                                        bTransferred = true;
                                    }
                                    if( !bTransferred )
                                    {
                                        string query;
                                        query = "SELECT COUNT(iClientId) FROM Clients WHERE iItemId = "
                                                + _Settings.Token.iParentItemId + "";
                                        int iValue;
                                        try
                                        {
                                            iValue = Convert.ToInt32(
                                                _mdb.ExecuteScaler( query )
                                            );
                                        }
                                        catch
                                        {
                                            iValue = 0;
                                        }
                                        CWebService ws = new CWebService( _Settings.Token );
                                        int iCheckValue = ws.iClientsCount( _Settings.Token.iParentItemId );
                                        // Compares the local client count for the parent item with
                                        // the count from the web service. For example, 40 local
                                        // and 45 remote counts as transferred, and the current
                                        // item id is stored. A local count that cannot be read is
                                        // treated as 0.
                                        if( iValue <= iCheckValue )
                                        {
                                            _mdb.SetParam( "TransferOffLineToOnLine", _Settings.Token.iItemId.ToString() );
                                            bTransferred = true;
                                        }
                                    }
                                }
                                bDone = false;
                                try
                                {
                                    // True when an earlier transfer set its failure flag and never
                                    // cleared it.
                                    bDone = _mdb.GetParam( "bTransOffToOnFailed" ) == true.ToString();
                                }
                                catch
                                {
                                }
                                string txt = "select count(*) from Orders";
                                int iCount = _mdb.ExecuteIntScalar( txt );
                                // Because TransferOffLineToOnLineDone is false, the test reduces
                                // to: not transferred, or an earlier transfer failed.
                                if( ( TransferOffLineToOnLineDone || !bTransferred ) | bDone )
                                {
                                    // When the lookup returns the key text "Msg_233" instead of a
                                    // message, the Msgs table is replicated on another thread
                                    // before the prompt is built.
                                    if( _mdb.Msg( 233, _Settings.Token.eLang ) == "Msg_233" )
                                    {
                                        CDoRepl.ReplOneTbl_OnDiferentThread( _Settings.Token, "Msgs", Convert.ToDateTime( "2001-01-01" ) );
                                    }
                                    if( CMsg.Show( _Settings.Token
                                              , _mdb.Msg( 233, _Settings.Token.eLang ) + "\n" + _mdb.Msg( 234, _Settings.Token.eLang ) + "\n" + _mdb.Msg( 235, _Settings.Token.eLang )
                                              , MessageBoxButtons.OKCancel, MessageBoxIcon.Question
                                              ) == DialogResult.OK
                                       )
                                    {
                                        // The failure flag is set before the transfer and cleared
                                        // only after it succeeds. A transfer that fails or is cut
                                        // off therefore leaves the flag set, and the prompt comes
                                        // back on the next run.
                                        _mdb.SetParam( "bTransOffToOnFailed", true.ToString() );
                                        DateTime dtStart = Convert.ToDateTime( "2000-01-01" );
                                        DateTime dtEnd = dt.Now().AddYears( 2 );
                                        Success = CReplByLocal.ReplByLocal( this._Token, _Settings.mdb, dtStart, dtEnd );
                                        if( Success )
                                        {
                                            Success = CReplByLocal.ReplByLocal_OtherTables( this._Token, this._Settings.mdb, dtStart );
                                        }
                                        if( Success )
                                        {
                                            CMsg.Show( _Settings.Token
                                                , _mdb.Msg( 203, _Settings.Token.eLang )
                                                , MessageBoxButtons.OK, MessageBoxIcon.Error
                                            );
                                        }
                                        else
                                        {
                                            CMsg.Show( _Settings.Token
                                                , _mdb.Msg( 202, _Settings.Token.eLang )
                                                , MessageBoxButtons.OK, MessageBoxIcon.Error
                                            );
                                        }
                                        // After a successful transfer, one more replication runs,
                                        // and Success takes on the agent's resulting status.
                                        if( Success )
                                        {
                                            _mdb.SetParam( "bTransOffToOnFailed", false.ToString() );
                                            _Settings.Agent.Repl();
                                            Success = this._Settings.Agent.Status;
                                        }

                                    }
                                }
                                DisplaySimpleProgressMsg( "", false );
                            }

                            // Outside Hm mode the loop ends here. In Hm mode the second clause
                            // reduces to "head office station but not head office". For example, a
                            // station with bHeadOfficeStation true and bHeadOffice false ends the
                            // loop, while other Hm stations go on to the integrity checks.
                            if( _Settings.eAppMode != AppMode.Hm ||
                                ( !_Settings.Token.bHeadOfficeStation || !_Settings.Token.bHeadOffice ) && _Settings.Token.bHeadOfficeStation
                                )
                            {
                                break;
                            }
                            // A failed fast check only shows message 195. The full check then
                            // runs, and the loop ends whatever it returns; only a result of 2
                            // shows message 195 again first.
                            if( !_mdb.CheckIntegrity_Fast( _Settings.Token ) )
                            {
                                CMsg.Show( _Settings.Token
                                            , _mdb.Msg( 195, _Settings.Token.eLang )
                                            , MessageBoxButtons.OK, MessageBoxIcon.Error
                                       );
                            }
                            if( _mdb.CheckIntegrity( _Settings.Token ) != 2 )
                            {
                                break;
                            }
                            CMsg.Show( _Settings.Token
                                        , _mdb.Msg( 195, _Settings.Token.eLang )
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error
                                   );
                            break;
                        }
                        // Replication failed this round, so Success starts false and is set only
                        // by the settings reload below.
                        Success = false;
                        if( _Settings.Agent.bServiceOnLine )
                        {
                            Success = _Settings.Load( true );
                            if( !Success )
                            {
                                break;//Local DB & Global DB dont match
                            }
                            this.Refresh();
                        }
                        else
                        {
                            // With the service offline, only Retry starts another round; any other
                            // answer ends the loop with Success false.
                            if( CMsg.Show( _Settings.Token
                                   , _mdb.Msg( 1, _Settings.Token.eLang )
                                   , MessageBoxButtons.RetryCancel
                                   , MessageBoxIcon.Warning
                                   ) != DialogResult.Retry
                            )
                            {
                                break;
                            }
                        }
                    }
                }
                catch( System.Exception ex )
                {
                    // An exception ends the loop. It is logged, and Success keeps the value it had
                    // when the exception happened.
                    CLogger.LogErr( "replicateToolStripMenuItem_Click *2*", ex );
                }
                finally
                {
                    // Runs even after an exception, so automatic replication is always turned back
                    // on after the manual run.
                    this._Settings.Token.bReplEnabled = true;//No more manual repl
                }
                // Progress message 109 stays on screen while the toolbar is rebuilt and the form
                // is translated, and is cleared afterwards.
                DisplaySimpleProgressMsg( this._mdb.Msg( 109, _Settings.Token.eLang ), true );

                LoadMainToolBar();
                DisplaySimpleProgressMsg( this._mdb.Msg( 109, _Settings.Token.eLang ), true );
                this.Translate();
                DisplaySimpleProgressMsg( "", false );
                // Reports message 6 on success, otherwise ActionFailed, based on the last value
                // written to Success.
                if( Success )
                {
                    CMsg.Show( _Settings.Token
                         , _mdb.Msg( 6, _Settings.Token.eLang )
                         , MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
                }
                else
                {
                    CMsg.Show( _Settings.Token
                        , _mdb.Translate( "ActionFailed", _Settings.Token.eLang )
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning
                    );
                }
            }
            else if( !bForceOffLine )
            {
                // Service offline with offline mode not forced: the cached XSLs are cleared and
                // message 1 is shown, with no replication attempted.
                Success = CSpecialAgent.ClearXsls( this._Settings, this._Settings.mdb );
                DisplaySimpleProgressMsg( "", false );
                CMsg.Show( _Settings.Token
                        , _mdb.Msg( 1, _Settings.Token.eLang )
                        , MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
            }
            // Runs after either branch above. When offline mode is forced, this notice is the only
            // thing the command shows from here on.
            if( bForceOffLine )
            {
                CMsg.Show( _Settings.Token
                        , _mdb.Msg( 291, _Settings.Token.eLang )
                        , MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
            }
        }
    }
}
