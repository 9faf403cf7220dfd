/*
 * Runs a background polling loop that drives the station's timed jobs: replication with the server
 * in client mode, reminders, greeting mails, SMS, server-side spy reports, jumping-notice popups
 * and day-use checkout extension. The constructor builds the parameter store `_mdb` and the
 * mailer, then `InitVariables` loads each interval and last-run time from that store. `RunLoop`
 * then ticks about every 300 ms, and every few seconds runs the jobs whose interval has passed,
 * writing most new last-run times back through `_mdb`. Another thread ends the loop by setting
 * `Stop`; `_bStop` is checked between jobs, so a running job finishes first.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Threading;

namespace MidaLia
{
    public class CScheduler
    {
        /// <summary>
        /// Passed to `_Frm.DisplayReminder` to choose which reminder the form shows.
        /// </summary>
        public enum eRemindType
        {
            SysTblRepl,
            SendMails,
            SysMessages
        }

        private Form1 _Frm;
        /// <summary>
        /// Volatile so that the loop thread sees a value written through `Stop` from another
        /// thread.
        /// </summary>
        volatile bool _bStop;
        CSettings _Settings;
        EZdb.CMdb _mdb;

        //Timer params
        int _iLoopInterval;
        /// <summary>
        /// Units come from how `RunLoop` uses them: system-table reminder and send-mail reminder in
        /// days, system-message reminder in hours, replication, mail and SMS in seconds, spy in
        /// days. `_iLoopInterval` sets how many 300 ms ticks pass between job passes.
        /// </summary>
        int _iSysTblReplInterval;
        int _iSendMailReminderInterval;
        int _iSysMsgReminderInterval;
        int _iReplInterval;
        int _iSendMailInterval;
        int _iSendSmsInterval;
        int _iSpyInterval;

        //Last remindly
        DateTime _dtLastSysTblReplReminder;

        DateTime _dtLastSendMailReminder;
        DateTime _dtLastSysMsgReminder;

        DateTime _dtLastRepl;
        /// <summary>
        /// Time of the last successful replication, stored per login item; each job pass reloads it
        /// from the token before it is compared.
        /// </summary>
        DateTime _dtLastReplLocalTime;
        /// <summary>
        /// Time of the last replication attempt, whether it succeeded or not. `InitVariables`
        /// resets it to 2001-01-01, so the first attempt is not held back.
        /// </summary>
        DateTime _dtTryLastRepl;

        /// <summary>
        /// Counts consecutive replication failures. It returns to 0 only after a success, and
        /// attempts are skipped once it reaches 6.
        /// </summary>
        int _iFaildCount;

        bool _bUserMustLogin = true;

        DateTime _dtLastMailSend;
        DateTime _dtLastSMSSend;

        DateTime _dtLastSpy;

        public Thread SchedulerThread;

        CMailing _Mailing;
        CGreetings _Greetings;
        /// <summary>
        /// Records that the send-mail monitor was shown, so that turning greeting mail off clears
        /// the monitor once and not on every pass.
        /// </summary>
        bool _bDisplaySendMailMonitorIsOpen;

        Mutex _Mutex;

        /* ------------------------------------------------------------------------------------
         * 
         * Contructors
         * 
         * ------------------------------------------------------------------------------------*/
        public CScheduler(Form1 a_Frm, CSettings a_Settings)
        {
            // `_mdb` must exist before the mailer and `InitVariables` run, because both read and
            // write parameters through it.
            _Settings = a_Settings;
            _Frm = a_Frm;
            _mdb = new EZdb.CMdb(a_Settings.Token, a_Settings.sLogFilePath);
            _Mailing = new CMailing(_Settings, _Frm, _mdb);

            InitVariables();

            try
            {
                bool bStatus;
                // Opens or creates a system-wide named mutex without taking ownership; `bStatus`
                // reports whether it was newly created. If this throws, the error is logged and
                // `_Mutex` stays null.
                _Mutex = new Mutex(false, "ReplMutex", out bStatus);
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CScheduler", ex);
            }
        }

        /* ------------------------------------------------------------------------------------
         * 
         * Methods
         * 
         * ------------------------------------------------------------------------------------*/

        public bool Stop
        {
            // Setting true ends both loops in `RunLoop` at the next `_bStop` check. A replication
            // already running is still awaited to the end.
            set { _bStop = value; }
        }

        /// <summary>
        /// Blocks its caller with `Sleep` and `Join`, so it is meant to run on its own thread. An
        /// exception is logged, and the outer loop then starts over with fresh local timers.
        /// </summary>
        public void RunLoop()
        {
            short iMonitorState;

            while (!_bStop)
            try
            {
                // These local timers restart at now whenever the outer loop restarts, so popups
                // and day-use checks first run one minute after the gate below opens.
                int iLoop = 0;
                DateTime dtNextPopup = EZCommon.dt.Now();
                DateTime dtNextStaffBlink = EZCommon.dt.Now();

                DateTime dtNextDailyAccounting = EZCommon.dt.Now();

                while (!_bStop)
                {
                    //Very short sleeping
                    Thread.Sleep(300);

                    // Shows one staff-blink state for the first 11 seconds after start and the
                    // other between 11 and 20 seconds. `dtNextStaffBlink` is never advanced, so
                    // after that neither call is made.
                    if (EZCommon.dt.Now() < dtNextStaffBlink.AddSeconds(11))
                        _Frm.BlinkStaff(false);
                    else if (EZCommon.dt.Now() < dtNextStaffBlink.AddSeconds(20))
                        _Frm.BlinkStaff(true);

                    if (!_bStop)
                    {
                        // The tick counter must pass `_iLoopInterval * 9`, and two minutes must
                        // have passed since start. With an interval of 1, a pass runs on the 10th
                        // tick, about every 3 seconds, but never in the first 2 minutes.
                        if ((_iLoopInterval * 9) < ++iLoop && EZCommon.dt.Now() > dtNextStaffBlink.AddMinutes(2))
                        {
                            // Jobs run when the station needs no suspension. A suspended station
                            // still runs them when its last replication is over 30 minutes old or
                            // when the airport board is open.
                            if (!(_Settings.Token.bNeedSuspendStation) || (_Settings.Token.bNeedSuspendStation && _dtLastReplLocalTime < DateTime.Now.AddMinutes(-30d))
                                || (_Settings.Token.bNeedSuspendStation && _Settings.Token.bAirPortBoardOpen))
                            {
                                // While activity timing is open, every job is skipped. `iLoop` is
                                // not reset, so the gate is tried again on every tick until timing
                                // closes.
                                if (!_Settings.Token.bIsOpen_ActivityTiming)
                                {
                                    // The only reset of `iLoop`, so the next pass again needs
                                    // `_iLoopInterval * 9 + 1` ticks.
                                    iLoop = 0;

                                    _dtLastReplLocalTime = _Settings.Token.dtLastRepl_LocalTime;

                                    // Client mode only. Example: with `_iReplInterval` at 300,
                                    // replication is tried at most once per 5 minutes after the
                                    // last success, and never after six failures in a row.
                                    if (_Settings.eAppMode == EZCommon.AppMode.Client && _iFaildCount < 6 && !_bStop
                                        && EZCommon.dt.Now() > _dtLastReplLocalTime.AddSeconds(_iReplInterval))
                                    {
                                        DateTime startSystem = _Settings.Token.dtStartSystem;
                                        // Also requires that the system started over a minute ago,
                                        // that the agent is online and replication enabled, and
                                        // that the cash register and restaurant are closed. The
                                        // attempt time must be older than the interval too, so
                                        // failed attempts are spaced the same way.
                                        if (EZCommon.dt.Now() > startSystem.AddMinutes(1.0) && _Settings.Agent.bServiceOnLine && _Settings.Token.bReplEnabled
                                            && !_Settings.Token.bCashRegOpen && !_Settings.Token.bRestaurantOpen && _dtTryLastRepl.AddSeconds(_iReplInterval) < DateTime.Now)
                                        {
                                            // The attempt time is stored first and then read back,
                                            // so the field holds what the store keeps.
                                            _mdb.SetParam("dtTryLastRepl", DateTime.Now);
                                            _dtTryLastRepl = _mdb.GetdtParam("dtTryLastRepl");
                                            _Frm.DisplayConnectToServer(true, false);
                                            EZdb.CReplicator replicator = new EZdb.CReplicator(_Settings.Token, _Frm);
                                            // Replication runs on its own thread, and its handle
                                            // is placed on the token where other code can reach
                                            // it. This thread then waits until it ends, checking
                                            // every 500 ms.
                                            Thread replThread = new Thread(replicator.Replicate);
                                            replThread.Name = "ScheduerReplThread";
                                            _Settings.Token.ReplThread = replThread;
                                            replThread.Start();
                                            while (!replThread.Join(500))
                                            {
                                            }

                                            if (replicator.bStatus)
                                            {
                                                // On success the failure count clears, and the
                                                // success time is stored under the login item so it
                                                // survives restarts.
                                                _iFaildCount = 0;
                                                _dtLastReplLocalTime = EZCommon.dt.Now();
                                                _mdb.SetParam(_Settings.Token.iLoginItemId, "dtLastReplLocalTime",
                                                    _dtLastReplLocalTime);
                                                if (replicator.bNeedRepl)
                                                {
                                                    // Notifies the form only when the replicator reports
                                                    // that it needed to replicate.
                                                    _Frm.OnReplBroughtData(new OnReplFinished());
                                                }
                                            }
                                            else
                                            {
                                                _iFaildCount++;
                                                if (_iFaildCount >= 5)
                                                {
                                                    string msg = _mdb.Msg(267, _Settings.Token.eLang);
                                                    if (string.IsNullOrEmpty(msg))
                                                        msg = "Repl Error!";
                                                    _Frm.DisplayMsg(msg, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                }
                                            }

                                            // Clears the connect-to-server display after success
                                            // or failure alike.
                                            _Frm.DisplayConnectToServer(false, false);
                                        }
                                    }

                                    // Server mode only. After the reminder is shown, the field is
                                    // reloaded from the stored parameter instead of being set
                                    // here, so the reminder repeats on each pass until that
                                    // parameter moves forward.
                                    if (_Settings.eAppMode == EZCommon.AppMode.Server && !_bStop &&
                                        EZCommon.dt.Now() > _dtLastSysTblReplReminder.AddDays(_iSysTblReplInterval))
                                    {
                                        _Frm.DisplayReminder(CScheduler.eRemindType.SysTblRepl);
                                        _dtLastSysTblReplReminder = _mdb.GetdtParam("dtLastSysTblReplReminder");
                                    }

                                    if (!_bStop && EZCommon.dt.Now() > _dtLastSysMsgReminder.AddHours(_iSysMsgReminderInterval))
                                    {
                                        // While any system message is pending, the reminder
                                        // repeats on each pass, because the timestamp is not
                                        // touched. Only when none are left is it set to now, so
                                        // the next check waits a full interval, one hour by
                                        // default.
                                        if (_mdb.MinSysMessagesId(0) > 0)
                                            _Frm.DisplayReminder(CScheduler.eRemindType.SysMessages);
                                        else
                                        {
                                            _dtLastSysMsgReminder = EZCommon.dt.Now();
                                            _mdb.SetParam("dtLastSysMsgReminder", _dtLastSysMsgReminder);
                                        }
                                    }

                                    if (!_bStop && EZCommon.dt.Now() > _dtLastSendMailReminder.AddDays(_iSendMailReminderInterval))
                                    {
                                        if (_mdb.HasGreetings(_Settings.Token.bHeadOfficeStation, _Settings.Token.iItemId, EZCommon.dt.Now()))
                                            _Frm.DisplayReminder(CScheduler.eRemindType.SendMails);
                                        // Set to 08:00 today whether or not a reminder was shown.
                                        // Example: with an interval of 1 day, a check at 14:00
                                        // stores today 08:00, so the next reminder comes after
                                        // 08:00 tomorrow. The date string is parsed back using the
                                        // current culture.
                                        _dtLastSendMailReminder = Convert.ToDateTime(EZCommon.dt.Now().ToShortDateString() + " 08:00");
                                        _mdb.SetParam("dtLastSendMailReminder", _dtLastSendMailReminder);
                                    }

                                    if (!_bStop)
                                    {
                                        if (_Settings.bSendGreetingMails)
                                        {
                                            try
                                            {
                                                // Seconds left until the next mail, clamped at 0 for
                                                // the monitor. Example: interval 61, last send 20 s
                                                // ago, shows 41.
                                                int val = _iSendMailInterval - (int)(EZCommon.dt.Now() - _dtLastMailSend).TotalSeconds;
                                                if (val < 0)
                                                {
                                                    val = 0;
                                                }

                                                try
                                                {
                                                    _Frm.DisplaySendMailMonitor(_mdb.Translate("SendMails", _Settings.Token.eLang), "", val.ToString(), EZCommon.eMailType_t.All);
                                                    _bDisplaySendMailMonitorIsOpen = true;
                                                }
                                                catch (Exception ex)
                                                {
                                                    EZMisc.CLogger.LogErr("Send Mails 2", ex);
                                                }

                                                // Sends at most one mail per interval. When
                                                // `SendOneMail` returns false, the monitor is
                                                // cleared. The send time is updated either way, so
                                                // the next try waits a full interval.
                                                if (EZCommon.dt.Now() > _dtLastMailSend.AddSeconds(_iSendMailInterval))
                                                {
                                                    _Settings.Token.MarkSystemClicked();
                                                    if (!_Mailing.SendOneMail(_Frm))
                                                    {
                                                        _Frm.DisplaySendMailMonitor("", "", "", EZCommon.eMailType_t.All);
                                                        _bDisplaySendMailMonitorIsOpen = false;
                                                    }
                                                    _dtLastMailSend = EZCommon.dt.Now();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                EZMisc.CLogger.LogErr("Send Mails 1", ex);
                                            }
                                        }
                                        else if (_bDisplaySendMailMonitorIsOpen)
                                        {
                                            // Mail sending was turned off while the monitor was
                                            // open, so it is cleared once.
                                            _Frm.DisplaySendMailMonitor("", "", "", EZCommon.eMailType_t.All);
                                            _bDisplaySendMailMonitorIsOpen = false;
                                        }
                                    }

                                    if (!_bStop)
                                    { 
                                        try
                                        {
                                            try
                                            {
                                                // Every `_iSendSmsInterval` seconds (300), SMS are
                                                // sent only if the stored flag is exactly "True".
                                                // The timestamp is updated even when SMS sending is
                                                // off.
                                                if (EZCommon.dt.Now() > _dtLastSMSSend.AddSeconds(_iSendSmsInterval))
                                                {
                                                    if (_mdb.GetParam("bActvSMS_AoutoSend") == bool.TrueString)
                                                        /// Local Sms ///
                                                    {
                                                        // Created on first use and reused on later passes.
                                                        if (_Greetings == null)
                                                            _Greetings = new CGreetings(null, _mdb, _Settings);

                                                        bool bLocalSms = true;
                                                        _Greetings.SendSMS(CLocalMdb.eSendSmsEMailType_t.ActivityOnly, bLocalSms);

                                                    }

                                                    _dtLastSMSSend = EZCommon.dt.Now();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                EZMisc.CLogger.LogErr("Send Mails 2", ex);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EZMisc.CLogger.LogErr("Send Sms 1", ex);
                                        }
                                    }

                                    if (_Settings.eAppMode == EZCommon.AppMode.Server)
                                    {
                                        // Server mode only. A stored force-offline flag blocks the
                                        // spy report.
                                        bool bForceOffLine = _mdb.GetParam("bForceOffLine") == bool.TrueString;

                                        // Short-circuit order means `Agent.Spy` is called only
                                        // after every earlier check passes. The time is saved only
                                        // when it returns true, so a failed report is retried on
                                        // the next pass.
                                        if (!_bStop && !bForceOffLine && EZCommon.dt.Now() > _dtLastSpy.AddDays(_iSpyInterval) && _Settings.Agent.bServiceOnLine &&
                                            _Settings.Agent.Spy(_mdb.Spy(_Settings.Token.iItemId)))
                                        {
                                            _dtLastSpy = EZCommon.dt.Now();
                                            _mdb.SetParam("dtLastSpy", _dtLastSpy);
                                        }
                                    }

                                    // Once a minute, shows each jumping notice due within the next
                                    // minute. The null check on `ds` in the loop condition skips
                                    // display when no data set comes back.
                                    if (!_bStop && EZCommon.dt.Now() > dtNextPopup.AddMinutes(1.0))
                                    {
                                        if (_mdb.bHasJumpingNotice(_Settings.Token.bHeadOfficeStation, _Settings.Token.iItemId, EZCommon.dt.Now().AddMinutes(1.0)))
                                        {
                                            DataSet ds = _mdb.dsJumpingNotice(_Settings.Token.bHeadOfficeStation, _Settings.Token.iItemId, EZCommon.dt.Now().AddMinutes(1.0));
                                            for (int i = 0; ds != null && i < ds.Tables[0].Rows.Count; i++)
                                            {
                                                _Frm.DisplayJumpingNotice(Convert.ToInt16(ds.Tables[0].Rows[i]["iItemId"].ToString()),
                                                    Convert.ToInt32(ds.Tables[0].Rows[i]["iNoticeId"].ToString()),
                                                    ds.Tables[0].Rows[i]["sTime"] + "\n" + ds.Tables[0].Rows[i]["sText"],
                                                    Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderId"]), (EZCommon.eOrderLineType_t)Convert.ToInt32(ds.Tables[0].Rows[i]["iOrderType"])
                                                    , Convert.ToInt32(ds.Tables[0].Rows[i]["iClientId"]));
                                            }
                                        }

                                        dtNextPopup = EZCommon.dt.Now();
                                        
                                        Form activeMdiChild = null;
                                        // Any exception reading the active MDI child is ignored
                                        // and treated as no active child.
                                        try
                                        {
                                            activeMdiChild = _Frm.ActiveMdiChild;
                                        }
                                        catch
                                        {
                                        }

                                        // While the MDI child named "Restaurant" is active, the
                                        // form's replication-data handler is called with null once
                                        // a minute.
                                        if (activeMdiChild != null && activeMdiChild.Name == "Restaurant")
                                            _Frm.OnReplBroughtData(null);

                                    }

                                    // Day-use checkout extension runs once a minute, and only when
                                    // the station needs no suspension and the stored flag is
                                    // "True".
                                    if (!_bStop && !_Settings.Token.bNeedSuspendStation && EZCommon.dt.Now() > dtNextDailyAccounting.AddMinutes(1.0))
                                    {
                                        bool bActvit_DayuseCheckoutMade = false;
                                        bool bDay_Use_Auto_Extent_CheckOut = _mdb.GetParam("bDayUse_Auto_Extent_CheckOut") == bool.TrueString;
                                        // The current time is rebuilt from its short date and time
                                        // strings, which drops the seconds before it is passed on.
                                        DateTime timeNow = Convert.ToDateTime(EZCommon.dt.Now().ToShortDateString() + " " + EZCommon.dt.Now().ToShortTimeString());
                                        if (bDay_Use_Auto_Extent_CheckOut)
                                        {
                                            bActvit_DayuseCheckoutMade = CLocalMdb.DayUse_Extent_CheckOut(_Settings.Token, _mdb, timeNow);
                                        }

                                        if (bActvit_DayuseCheckoutMade)
                                        {
                                            // When a checkout was made, the next check is pushed
                                            // back. Example: made at 10:00,
                                            // `dtNextDailyAccounting` becomes 10:05, so the next
                                            // run is after 10:06.
                                            dtNextDailyAccounting = EZCommon.dt.Now().AddMinutes(5.0);
                                        }
                                        else
                                        {
                                            dtNextDailyAccounting = EZCommon.dt.Now();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Runs on every tick, whether or not the job gate opened. State 1 means
                    // suspension is needed and the airport board is open; 2 covers every other
                    // case.
                    iMonitorState = 0;
                    if (_Settings.Token.bNeedSuspendStation && _Settings.Token.bAirPortBoardOpen)
                        iMonitorState = 1;
                    else
                        iMonitorState = 2;

                    // The label is refreshed only when the state changes. The field starts at 0,
                    // which neither state uses, so the first tick always refreshes it.
                    if (_biLastDisplay_lblRelpStop != iMonitorState)
                    {
                        _Frm.Display_lblRelpStop();
                        _biLastDisplay_lblRelpStop = iMonitorState;
                    }

                    int rem;
                    // For two particular item ids, shows the next replication due time on ticks
                    // where `iLoop` is a multiple of 5, including 0 right after a job pass.
                    Math.DivRem(iLoop, 5, out rem);
                    if (rem == 0 && (_Settings.Token.iItemId == 6750 || _Settings.Token.iItemId == 1000002))
                        _Frm.Display_SchedularLoop(_dtLastReplLocalTime.AddSeconds(_iReplInterval));
                } //while (!_bStop)
            }
            catch (Exception ex)
            {
                // Errors escaping the inner loop end up here. The outer `while` then re-enters the
                // inner loop unless `_bStop` is set.
                EZMisc.CLogger.LogErr("CScheduler.RunLoop", ex);
            }
        }

        /* ------------------------------------------------------------------------------------
         * 
         * Helpers
         * 
         * ------------------------------------------------------------------------------------*/

        short _biLastDisplay_lblRelpStop = 0;


        /// <summary>
        /// Reads each interval from the store. If a read or conversion throws, the listed default
        /// is used and written back. If the whole block throws, the remaining fields keep their
        /// zero or default values, and the zero check at the end catches the five intervals it
        /// lists.
        /// </summary>
        private void InitVariables()
        {
            try
            {
                _dtLastSendMailReminder = _mdb.GetdtParam("dtLastSendMailReminder");
                _dtLastSysTblReplReminder = _mdb.GetdtParam("dtLastSysTblReplReminder");
                _dtLastSysMsgReminder = _mdb.GetdtParam("dtLastSysMsgReminder");

                try
                {
                    _iSysTblReplInterval = Convert.ToInt32(_mdb.GetParam("SysTblReplInterval_Days"));
                }
                catch
                {
                    _iSysTblReplInterval = 7;
                    _mdb.SetParam("SysTblReplInterval_Days", _iSysTblReplInterval.ToString());
                }

                try
                {
                    _iSendMailReminderInterval = Convert.ToInt32(_mdb.GetParam("SendMailReminderInterval_Days"));
                }
                catch
                {
                    _iSendMailReminderInterval = 1;
                    _mdb.SetParam("SendMailReminderInterval_Days", _iSendMailReminderInterval.ToString());
                }

                try
                {
                    _iSysMsgReminderInterval = Convert.ToInt32(_mdb.GetParam("SysMsgReminderInterval_Hours"));
                }
                catch
                {
                    _iSysMsgReminderInterval = 1;
                    _mdb.SetParam("SysMsgReminderInterval_Hours", _iSysMsgReminderInterval.ToString());
                }

                try
                {
                    _iLoopInterval = Convert.ToInt32(_mdb.GetParam("_iSchedulerLoopInterval_Minute"));
                }
                catch
                {
                    _iLoopInterval = 1;
                    _mdb.SetParam("_iSchedulerLoopInterval_Minute", _iLoopInterval.ToString());
                }

                try
                {
                    _iReplInterval = Convert.ToInt32(_mdb.GetParam("iAgentLoopInterval"));
                }
                catch
                {
                    _iReplInterval = 300;
                    _mdb.SetParam("iAgentLoopInterval", _iReplInterval.ToString());
                }
                
                // Keeps the replication interval between 15 and 300 seconds. Example: 10 becomes
                // 300, 600 becomes 300, and 60 stays 60.
                if (_iReplInterval < 15)
                    _iReplInterval = 300;

                if (_iReplInterval > 300)
                    _iReplInterval = 300;


                _dtLastRepl = _mdb.GetdtParam("dtLastRepl");
                // Resets the stored attempt time, so a stale attempt from a previous run cannot
                // delay the first replication.
                _mdb.SetParam("dtTryLastRepl", Convert.ToDateTime("2001-01-01"));
                _dtTryLastRepl = _mdb.GetdtParam("dtTryLastRepl");
                _dtLastReplLocalTime = _mdb.GetdtParam(_Settings.Token.iLoginItemId, "dtLastReplLocalTime");

                try
                {
                    _iSendMailInterval = Convert.ToInt32(_mdb.GetParam("iSendMailInterval"));
                }
                catch
                {
                    _iSendMailInterval = 61;
                    _mdb.SetParam("iSendMailInterval", _iSendMailInterval.ToString());
                }

                // Fixed at 300 seconds and never read from the store.
                _iSendSmsInterval = 300;
                // Start 5 seconds ahead, so the first mail comes no sooner than the mail interval
                // plus 5 seconds. With 61, that is 66 seconds.
                _dtLastMailSend = EZCommon.dt.Now().AddSeconds(5.0);
                _dtLastSMSSend = EZCommon.dt.Now().AddSeconds(5.0);

                try
                {
                    _dtLastSpy = _mdb.GetdtParam("dtLastSpy");
                }
                catch
                {
                    // Fallback date far in the past, so a spy report is due on the first server
                    // pass.
                    _dtLastSpy = Convert.ToDateTime("01/01/01");
                    _mdb.SetParam("dtLastSpy", _dtLastSpy);
                }

                try
                {
                    _iSpyInterval = Convert.ToInt32(_mdb.GetParam("iSpyInterval"));
                }
                catch
                {
                    _iSpyInterval = 2;
                    _mdb.SetParam("iSpyInterval", _iSpyInterval.ToString());
                }

                try
                {
                    _bUserMustLogin = _mdb.GetParam(_Settings.Token.iRealParentItemId, "bUserMustLogin") == bool.TrueString;
                }
                catch
                {
                }
            }
            catch
            {
            }

            // If any of these five intervals is zero, every interval returns to a default and is
            // stored, and the listed last-run times go back to 01/01/01, making their jobs due at
            // once. These defaults differ from the per-parameter fallbacks: replication 61, mail
            // 20 and spy 7.
            if (_iSysTblReplInterval == 0 || _iSendMailReminderInterval == 0 || _iSysMsgReminderInterval == 0
                || _iLoopInterval == 0 || _iSpyInterval == 0)
            {
                DateTime dateTime;
                var dt = dateTime = Convert.ToDateTime("01/01/01"); 
                _dtLastSpy = dateTime;
                _dtLastSysTblReplReminder = dt;
                _dtLastSendMailReminder = dateTime;
                _dtLastReplLocalTime = dateTime;
                _dtLastRepl = dt;
                _iSysTblReplInterval = 7;
                _iSendMailReminderInterval = 1;
                _iSysMsgReminderInterval = 1;
                _iLoopInterval = 1;
                _iReplInterval = 61;
                _iSendMailInterval = 20;
                _iSendSmsInterval = 300;
                _iSpyInterval = 7;
                _mdb.SetParam("SysTblReplInterval_Days", _iSysTblReplInterval.ToString());
                _mdb.SetParam("SendMailReminderInterval_Days", _iSendMailReminderInterval.ToString());
                _mdb.SetParam("SysMsgReminderInterval_Hours", _iSysMsgReminderInterval.ToString());
                _mdb.SetParam("_iSchedulerLoopInterval_Minute", _iLoopInterval.ToString());
                _mdb.SetParam("iAgentLoopInterval", _iReplInterval.ToString());
                _mdb.SetParam("iSendMailInterval", _iSendMailInterval.ToString());
                _mdb.SetParam("iSpyInterval", _iSpyInterval.ToString());
                _mdb.SetParam("dtLastSpy", _dtLastSpy);
            }
        }
    }
}
