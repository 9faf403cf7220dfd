/*
 * Runs one bookkeeping export for the current invoice item: it resolves and prepares the output
 * directory, writes the exporter's files, advances the stored export markers, and can mail the
 * files. MakeFiles drives the whole run. Before any data is read, it shows a confirmation dialog,
 * removes the old output file and picks a range to export, either invoice keys or a month window.
 * It then builds the exporter for the configured bookkeeping software and copies that software's
 * parameter templates into the directory. Only after Fill and WriteToFile succeed does it store
 * the new range markers, both as item parameters and in the export record. On that success path it
 * may also mail the files and then delete them all.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EZMiscForms;
using EZdb;
using EZMisc;
using EZCommon;
using EZBrain.HashExport;

namespace MidaLia
{
    class CBookKeepingExport
    {
        /// <summary>
        /// Shared with callers; MakeFiles reads and writes item parameters through its mdb and
        /// Token.
        /// </summary>
        CSettings _Settings;
        private EZMisc.CInfoToken _Token;
        private EZCommon.BCDBInterface _DBInterface;
        /// <summary>
        /// Holds the target software, the file name and the account settings. MakeFiles and its
        /// helpers all read and overwrite sFileName on this one object.
        /// </summary>
        CBookKeepingExportParams Params;
        public CBookKeepingExport(CSettings a_Settings)
        {
            _Settings = a_Settings;
            _Token = _Settings.Token;
            _DBInterface = new CDBInterface(_Settings.mdb);
            // InitParams must run here, because MakeFiles chooses the file name and the exporter
            // class from eBookKeeperSoftware before anything else reads the parameters.
            Params = new CBookKeepingExportParams(_DBInterface, _Token.iInvoiceItemId);
            Params.InitParams();
        }

        public bool MakeFiles(string sDirPath)
        {
            string sql;
            bool bOk = true;
            DateTime dtStart;
            // These 01/01/01 values are placeholders. They are replaced in by-date mode, and
            // by-line mode never reads them.
            DateTime dtEnd = System.Convert.ToDateTime("01/01/01");
            bool bExportByLine = false;
            string sHashFileNumString = "";

            // The export record is loaded and its numerator is bumped only in memory. It is saved
            // only by UpsertDB after a successful export, so a failed run reuses the same number
            // next time.
            EZResMgr.CBookKeepingExport kk = new EZResMgr.CBookKeepingExport(_Settings.Token, _Settings.mdb);
            kk.LoadFromDB();
            kk.iHashFileNumerator++;
            sHashFileNumString = kk.iHashFileNumerator.ToString();
            // Left-pads the numerator to at least three digits: 7 becomes "007", 42 becomes "042",
            // and 123 is left as is. Only the NextERP file name uses this string.
            if(sHashFileNumString.Length < 3)
                sHashFileNumString = "0" + sHashFileNumString;
            if(sHashFileNumString.Length < 3)
                sHashFileNumString = "0" + sHashFileNumString;

            int iStart = 0;
            int iEnd = 0;
            int iDapositStart = 0;
            int iDapositEnd = 0;

            DateTime dt=System.Convert.ToDateTime("01/01/01");

            dtStart = dtEnd = System.Convert.ToDateTime("01/01/01");
            // When this flag file exists on the station, the caller's directory is replaced by a
            // fixed local path.
            if (System.IO.File.Exists("C:\\MyFlags\\MyStation.txt") == true)
                sDirPath = "D:\\MidaLia\\Hash";
            // For this data directory, a target that starts with that C: prefix is redirected, and
            // the new path is saved as sHashExportDir so later runs use it.
            if (_Settings.Token.sDataDir == "D:\\MidaLia\\" && sDirPath.Substring(0, 4) == "C:\\E")
            {
                sDirPath = "D:\\Midalia\\Hash";
                _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "sHashExportDir", sDirPath);
            }
            if (System.IO.Directory.Exists(sDirPath) == false)
            {
                // A create failure is ignored here. The Exists check right after it decides
                // whether to stop with a message.
                try { System.IO.Directory.CreateDirectory(sDirPath); }
                catch (Exception ex) { }
                if (System.IO.Directory.Exists(sDirPath) == false)
                {
                    CMsg.Show(_Settings.Token, "Directory not Exists: " + sDirPath,
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }

            // Mode 0 dialog. Anything other than OK aborts before any file is touched or any
            // marker is read.
            Forms.HashExportEnd frm0 = new Forms.HashExportEnd(_Settings.Token,
                                                _Settings.mdb, sDirPath, 0);
            frm0.ShowDialog();
            if (frm0.DialogResult != DialogResult.OK)
                return false;

            // The file name must be set before Delete_Old_Files, which works only from
            // Params.sFileName. The default case covers the remaining software and writes
            // MOVEIN.DAT in DOS mode and MOVEIN.DOC otherwise.
            switch (Params.eBookKeeperSoftware)
            {
            case eBookKeeperSoftware_t.eZoom:
                Params.sFileName = sDirPath + "\\LOADFNC";
                break;
            case eBookKeeperSoftware_t.eBosaNova:
                Params.sFileName = sDirPath + "\\LRec256.txt";
                break;
            case eBookKeeperSoftware_t.eOne:
                Params.sFileName = sDirPath + "\\KALTA212.txt";
                break;
            case eBookKeeperSoftware_t.eNextERP:
                Params.sFileName = sDirPath + "\\KUPA" + sHashFileNumString + ".txt";
                break;
            default:
                Params.sFileName = sDirPath + "\\MOVEIN." + (Params.bHashDos == true ? "DAT" : "DOC");
                break;
            }

            bOk = Delete_Old_Files();
            if (!bOk) return false;

            // A missing or empty setting counts as "1", which means export by invoice key range.
            // Any other value selects export by date.
            string sExportType_ByLine = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "iExportType_ByLineId");
            if (sExportType_ByLine == null || sExportType_ByLine == "")
                sExportType_ByLine = "1";
            bExportByLine = (sExportType_ByLine == "1");
            string sEveryTwoMonth;
            if(bExportByLine == true)
            {
                // iStart is the last exported key, not the first key of the new run. If the stored
                // value is missing or cannot be parsed, it falls back to 0, which starts from the
                // beginning.
                try { iStart = System.Convert.ToInt32(_Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "iLastExport_End")); }
                catch { iStart = 0; }
                // The item id is spliced into the SQL as an integer's text. iEnd becomes the
                // highest invoice key for this item, or 0 if the query fails.
                sql = "select max(iInvoiceInternalKey) from InvoiceHeader where iItemId = @iItemId";
                sql = sql.Replace("@iItemId", _Settings.Token.iInvoiceItemId.ToString());
                try { iEnd = System.Convert.ToInt32(_Settings.mdb.ExecuteScaler(sql)); }
                catch { iEnd = 0; }
            }
            if(bExportByLine == false)
            {
                try { dtStart = _Settings.mdb.GetdtParam(_Settings.Token.iInvoiceItemId, "dtLastExport_End"); }
                catch { dtStart = System.Convert.ToDateTime("01/01/2005"); }
                // The new window starts the day after the last exported end date. If that date
                // cannot be read, the window starts on the day after the fallback.
                dtStart = dtStart.AddDays(1);
                sEveryTwoMonth = _Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "EveryTwoMonth");
                if (sEveryTwoMonth == null || sEveryTwoMonth == "")
                    sEveryTwoMonth = "false";
                // Convert.ToBoolean accepts only "true" or "false" text in any letter case, and
                // the empty default is turned into "false" first.
                bool bEveryTwoMonth = System.Convert.ToBoolean(sEveryTwoMonth);
                // This snaps back to the first of that month. For example, if dtStart is the 17th,
                // AddDays(-16) gives the 1st. dtEnd is then the 1st of the next month, or of the
                // month after that in two-month mode, and it is treated as exclusive.
                dt = dtStart.AddDays(-1*dtStart.Day+1);
                dt = dt.AddDays(0);
                dtEnd = dt.AddMonths(bEveryTwoMonth == true ? 2 : 1);
                // The end is capped at today's date. The ToShortDateString round trip drops the
                // time of day.
                if(dtEnd > System.Convert.ToDateTime(EZCommon.dt.Now().ToShortDateString()))
                    dtEnd = System.Convert.ToDateTime(EZCommon.dt.Now().ToShortDateString());
            }

            if (Params.bExportBankDeposits == true)
            {
                // The deposit range runs in the same way: the end is the highest deposit id for
                // the item, and the start is the last exported deposit end, with 0 if either is
                // missing.
                sql = "select max(iDepositId) from Deposits where iItemId = @iItemId";
                sql = sql.Replace("@iItemId", _Settings.Token.iInvoiceItemId.ToString());
                try { iDapositEnd = System.Convert.ToInt32(_Settings.mdb.ExecuteScaler(sql)); }
                catch { iDapositEnd = 0; }
                try { iDapositStart = System.Convert.ToInt32(_Settings.mdb.GetParam(_Settings.Token.iInvoiceItemId, "iLastDepositExport_End")); }
                catch { iDapositStart = 0; }
            }

            BCBookKeepingExport cs = null;
            // This mapping must match the file-name switch above, so that the exporter and
            // Params.sFileName refer to the same software.
            switch (Params.eBookKeeperSoftware)
            {
            case eBookKeeperSoftware_t.eZoom:
                cs = new CZoom();
                break;
            case eBookKeeperSoftware_t.eBosaNova:
                cs = new CBosaNova();
                break;
            case eBookKeeperSoftware_t.eOne:
                cs = new COne();
                break;
            case eBookKeeperSoftware_t.eNextERP:
                cs = new CNextERP();
                break;
            default:
                cs = new CHashavshevet();
                break;
            }
            // By-date mode passes the date window and by-line mode passes the key range. Both pass
            // the deposit start before it is incremented, together with a new DB interface.
            if (bExportByLine == false)
                cs.StartParams(_Token.iInvoiceItemId, dtStart, dtEnd, iDapositStart, new CDBInterface(_Settings.mdb), Params);
            else
                cs.StartParams(_Token.iInvoiceItemId, iStart, iEnd, iDapositStart, new CDBInterface(_Settings.mdb), Params);

            // Parameter templates and required accounts are checked after the range is fixed but
            // before Fill. A failure returns without any export data being written.
            bOk = Copy_Param_Files(sDirPath);
            if (bOk == false) return false;

            string sErr = "";
            // sErr collects the exporter's error text. It is shown together with message 45 if
            // Fill fails.
            bOk = cs.Fill(ref sErr);
            if(bOk == true)
            {
                try
                {
                    // The progress text is cleared in finally, so it does not stay on screen if
                    // WriteToFile throws. Such an exception counts as a failure.
                    _Settings.Frm.DisplaySimpleProgressMsg("Copy...", false);
                    bOk = cs.WriteToFile(sDirPath);
                }
                catch { bOk = false; }
                finally
                { _Settings.Frm.DisplaySimpleProgressMsg("", false); }

            }
            if (bOk == true)
            {
                // Markers are saved only after a successful write, so a failed run leaves them
                // unchanged and the next run covers the same range. Example: a last end of 120 and
                // a highest key of 135 store start 121 and end 135.
                if (bExportByLine == true)
                {
                    _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "iLastExport_Start", (++iStart).ToString());
                    _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "iLastExport_End", iEnd.ToString());
                }
                else
                {
                    _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "dtLastExport_Start", dtStart);
                    // dtEnd is exclusive, so the stored end is the day before it, and the next run
                    // resumes from dtEnd itself.
                    _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "dtLastExport_End", dtEnd.AddDays(-1));
                }
                // Pre-increment: the stored deposit start is the previous end plus one. The kk
                // fields below then receive that incremented value.
                _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "iLastDepositExport_Start", (++iDapositStart).ToString());
                _Settings.mdb.SetParam(_Settings.Token.iInvoiceItemId, "iLastDepositExport_End", iDapositEnd.ToString());

                // The export record gets the same values as the item parameters, including the
                // already incremented iStart and iDapositStart.
                kk.eBookKeepingExport = bExportByLine == true ? EZResMgr.eBookKeepingExport_t.ByLine : EZResMgr.eBookKeepingExport_t.ByDate;
                kk.iLastExport_Start = iStart;
                kk.iLastExport_End = iEnd;
                kk.dtLastExport_Start = dtStart;
                kk.dtLastExport_End = dtEnd.AddDays(-1);
                kk.iLastDepositExport_Start = iDapositStart;
                kk.iLastDepositExport_End = iDapositEnd;
                // The record, and with it the bumped file numerator, is saved unless the station
                // flag file exists. That one particular item id saves it anyway.
                if (System.IO.File.Exists("c:\\MyFlags\\MyStation.txt") == false || _Settings.Token.iInvoiceItemId == 1002)
                    kk.UpsertDB();

                // This one specific stored address is blanked out of the global
                // sSendHashFilesByMail parameter after an export.
                if (_Settings.mdb.GetParam("sSendHashFilesByMail") == "hashfiles@vendor.example")
                    _Settings.mdb.SetParam("sSendHashFilesByMail", "");

                // In non-DOS mode, MOVEIN.DOC is duplicated as MOVEIN.DAT, and any existing copy
                // is deleted first. Failures here are ignored and do not change bOk.
                if (Params.bHashDos == false)
                {
                    try
                    {
                        if (System.IO.File.Exists(sDirPath + "\\MOVEIN.DAT") == true)
                        { System.IO.File.Delete(sDirPath + "\\MOVEIN.DAT"); }
                        System.IO.File.Copy(sDirPath + "\\MOVEIN.DOC", sDirPath + "\\MOVEIN.DAT");
                    }
                    catch { }
                }

                // Mode 1 dialog after a successful export. It carries the mailing choices read
                // below.
                Forms.HashExportEnd frm = new Forms.HashExportEnd(_Settings.Token,
                                                _Settings.mdb, sDirPath, 1);
                frm.ShowDialog();
                if (frm.DialogResult == DialogResult.OK)
                {
                    string sMailSubject = "MOVEIN Files";
                    string sEMailBcc = "";
                    if (frm.bSendHashFilesByMail == true || frm.bSendHashFilesToMyself == true)
                    {
                        // Sending to oneself adds the item's own address as the second recipient
                        // argument of SendFiles.
                        if (frm.bSendHashFilesToMyself == true)
                            sEMailBcc = _Settings.mdb.sEmailAdd(_Settings.Token.iInvoiceItemId);
                        if (SendFiles(sMailSubject, sDirPath,
                                            frm.sSendHashFilesByMail, sEMailBcc) == true)
                        {
                            CMsg.Show(_Settings.Token, _Settings.mdb.Msg(22, _Settings.Token.eLang),
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                            // After a successful send, every file in the directory is deleted, not
                            // only the export files. The paths are gathered into a semicolon list,
                            // and Params.sFileName holds each one in turn.
                            string sMyFiles = "";
                            foreach (var item in new DirectoryInfo(sDirPath).GetFiles())
                            {
                                string sF = item.Name;
                                Params.sFileName = sF;
                                Params.sFileName = sDirPath + "\\" + Params.sFileName;
                                sMyFiles += Params.sFileName + ";";
                            }
                            // The trailing ";" leaves an empty last entry, which the length check
                            // below skips.
                            string[] sF2 = sMyFiles.Split(System.Convert.ToChar(";"));
                            for (int i = 0; i < sF2.Length; i++)
                            {
                                Params.sFileName = sF2[i].ToString();
                                if (Params.sFileName.Length > 0)
                                {
                                    try
                                    {
                                        if (System.IO.File.Exists(Params.sFileName) == true)
                                        {
                                            // The read-only flag is cleared first because
                                            // File.Delete throws on read-only files. A failure is
                                            // reported per file and the loop goes on.
                                            if ((System.IO.File.GetAttributes(Params.sFileName) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                                System.IO.File.SetAttributes(Params.sFileName, System.IO.FileAttributes.Normal);
                                            System.IO.File.Delete(Params.sFileName);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        CMsg.Show(_Settings.Token, "נכשל במחיקת קובץ: " + Params.sFileName + " - " + ex.Message,
                                             MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    }
                                }
                            }
                        }
                        else
                        {
                            CMsg.Show(_Settings.Token, _Settings.mdb.Msg(19, _Settings.Token.eLang),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
            else
            {
                // Reached when Fill or WriteToFile fails. The markers are not advanced.
                CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang) + "\n" + sErr,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            // True only when both Fill and WriteToFile succeeded. Mailing and cleanup results do
            // not change it.
            return bOk;
        }
        /// <summary>
        /// Removes the current output file and, by replacing "DOC" in its name, its CSV companions:
        /// MOVEIN.DOC gives MOVEIN.CSV, MOVEINX.CSV and MOVEINY.CSV. For names without "DOC", the
        /// replacements leave the name unchanged. Any exception shows a message, logs it and
        /// returns false, which stops MakeFiles.
        /// </summary>
        private bool Delete_Old_Files()
        {
            bool bOk = true;
            try
            {
                if (System.IO.File.Exists(Params.sFileName) == true)
                {
                    if (CMsg.Show(_Settings.Token, _Settings.mdb.Msg(397, _Settings.Token.eLang) + "?",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        if (System.IO.File.Exists(Params.sFileName) == true)
                        {
                            // Read-only is cleared before every delete, because File.Delete
                            // refuses read-only files.
                            if ((System.IO.File.GetAttributes(Params.sFileName) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                System.IO.File.SetAttributes(Params.sFileName, System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(Params.sFileName);
                        }
                        if (System.IO.File.Exists(Params.sFileName.Replace("DOC", "CSV")) == true)
                        {
                            if ((System.IO.File.GetAttributes(Params.sFileName.Replace("DOC", "CSV")) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                System.IO.File.SetAttributes(Params.sFileName.Replace("DOC", "CSV"), System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(Params.sFileName.Replace("DOC", "CSV"));
                        }
                        if (System.IO.File.Exists(Params.sFileName.Replace(".DOC", "X.CSV")) == true)
                        {
                            if ((System.IO.File.GetAttributes(Params.sFileName.Replace(".DOC", "X.CSV")) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                System.IO.File.SetAttributes(Params.sFileName.Replace(".DOC", "X.CSV"), System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(Params.sFileName.Replace(".DOC", "X.CSV"));
                        }
                        if (System.IO.File.Exists(Params.sFileName.Replace(".DOC", "Y.CSV")) == true)
                        {
                            if ((System.IO.File.GetAttributes(Params.sFileName.Replace(".DOC", "Y.CSV")) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                System.IO.File.SetAttributes(Params.sFileName.Replace(".DOC", "Y.CSV"), System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(Params.sFileName.Replace(".DOC", "Y.CSV"));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                bOk = false;
                CMsg.Show(_Settings.Token, "Can't delete old files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CLogger.LogErr("Hashavshevet.MakeFiles try delete okd File", ex);
                return false;
            }

            return bOk;
        }
        /// <summary>
        /// Copies the software's parameter templates and then checks that the required accounts are
        /// set. A false result makes MakeFiles return before Fill. An unexpected exception returns
        /// false without a message.
        /// </summary>
        private bool Copy_Param_Files(string sDirPath)
        {
            bool bOk = true;
            try
            {
                CBooleanErrMsg Result;

                // The default label sits before the eZoom/eOne cases. eZoom and eOne copy nothing,
                // and every other software falls into default, which copies the MOVEIN/HESHIN
                // templates.
                switch (Params.eBookKeeperSoftware)
                {
                case eBookKeeperSoftware_t.eBosaNova:
                    Result = CopyParamFiles(sDirPath, false, eBookKeeperSoftware_t.eBosaNova);
                    if (!Result.bStatus)
                    {
                        CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang) + "\n" + Result.sErrMsg,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    break;

                case eBookKeeperSoftware_t.eNextERP:
                    Result = CopyParamFiles(sDirPath, false, eBookKeeperSoftware_t.eNextERP);
                    if (!Result.bStatus)
                    {
                        CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang) + "\n" + Result.sErrMsg,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    break;

                default:

                    // The bank-account client modes also involve HESHIN.DAT, so an existing copy
                    // may be removed here before the templates are copied.
                    if (Params.eClientAcc_Mode == eClientAcc_Mode_t.eBankAcc_as_ClientAcc12 ||
                        Params.eClientAcc_Mode == eClientAcc_Mode_t.eBankAcc_as_ClientAcc16)
                    {
                        Params.sFileName = sDirPath + "\\HESHIN.DAT";
                        if (System.IO.File.Exists(Params.sFileName) == true &&
                            CMsg.Show(_Settings.Token, "קיים קובץ קודם, האם למחוק?: HESHIN.DAT", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            if (System.IO.File.Exists(Params.sFileName) == true)
                            {
                                if ((System.IO.File.GetAttributes(Params.sFileName) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                    System.IO.File.SetAttributes(Params.sFileName, System.IO.FileAttributes.Normal);
                                System.IO.File.Delete(Params.sFileName);
                            }
                        }
                    }
                    // eZoom is passed only so that CopyParamFiles takes its final else branch,
                    // which copies MOVEIN.PRM and HESHIN.PRM. bHashDos picks the DOS template.
                    Result = CopyParamFiles(sDirPath, Params.bHashDos, eBookKeeperSoftware_t.eZoom);
                    if (!Result.bStatus)
                    {
                        CMsg.Show(_Settings.Token, _Settings.mdb.Msg(45, _Settings.Token.eLang) + "\n" + Result.sErrMsg,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    break;

                case eBookKeeperSoftware_t.eZoom:
                case eBookKeeperSoftware_t.eOne:
                    break;
                }

                // Without a client list, sAccDebit1, sAccDebit2 and sAccCredit2 must all be
                // non-null. With a client list, only sAccCredit2 is required. Otherwise message 97
                // is shown and the export stops.
                if ((Params.bExportClientsList == false && (Params.sAccDebit1 == null || Params.sAccDebit2 == null || Params.sAccCredit2 == null)) ||
                    (Params.bExportClientsList == true && Params.sAccCredit2 == null))
                {
                    CMsg.Show(_Settings.Token, _Settings.mdb.Msg(97, _Settings.Token.eLang),
                       MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            catch { bOk = false; }
            return bOk;
        }
        /// <summary>
        /// Creates the directory if needed, removes any old .PRM files for the given software and
        /// copies fresh templates from sScriptsDir. The template path is built by plain
        /// concatenation, so sScriptsDir must end with a separator. Each step's failure returns at
        /// once with bStatus false and a message in sErrMsg.
        /// </summary>
        private CBooleanErrMsg CopyParamFiles(string sDirPath, bool bHashDos, eBookKeeperSoftware_t eBookKeeperSoftware)
        {
            bool bOk = true;
            string sFile;
            string sErr = "";
            CBooleanErrMsg Result = new CBooleanErrMsg();

            try
            {
                if (System.IO.Directory.Exists(sDirPath) == false)
                {
                    try { System.IO.Directory.CreateDirectory(sDirPath); }
                    catch (System.Exception ex)
                    {
                        bOk = false;
                        sErr = "Error Create Directory " + sDirPath + ", " + ex.Message;
                        Result.bStatus = bOk;
                        Result.sErrMsg = sErr;
                        return Result;
                    }
                }

                // NextERP uses KUPA_MOV.PRM, BosaNova uses LRec256.PRM, and every other value uses
                // MOVEIN.PRM plus HESHIN.PRM.
                if (eBookKeeperSoftware == eBookKeeperSoftware_t.eNextERP)
                {
                    sFile = sDirPath + "\\KUPA_MOV.PRM";
                    if (System.IO.File.Exists(sFile) == true)
                    {
                        if ((System.IO.File.GetAttributes(sFile) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            System.IO.File.SetAttributes(sFile, System.IO.FileAttributes.Normal);
                        try { System.IO.File.Delete(sFile); }
                        catch (System.Exception ex)
                        {
                            bOk = false;
                            sErr = "Error Delete File " + sFile + ", " + ex.Message;
                            Result.bStatus = bOk;
                            Result.sErrMsg = sErr;
                            return Result;
                        }
                    }
                    try { System.IO.File.Copy(_Settings.Token.sScriptsDir + "KUPA_MOV.PRM", sDirPath + "\\KUPA_MOV.PRM", true); }
                    catch (System.Exception ex)
                    {
                        bOk = false;
                        sErr = "Error Dopy File KUPA_MOV.PRM " + sDirPath + "\\KUPA_MOV.PRM, " + ex.Message;
                        Result.bStatus = bOk;
                        Result.sErrMsg = sErr;
                        return Result;
                    }
                }
                else if (eBookKeeperSoftware == eBookKeeperSoftware_t.eBosaNova)
                {
                    sFile = sDirPath + "\\LRec256.PRM";
                    if (System.IO.File.Exists(sFile) == true)
                    {
                        if ((System.IO.File.GetAttributes(sFile) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            System.IO.File.SetAttributes(sFile, System.IO.FileAttributes.Normal);
                        try { System.IO.File.Delete(sFile); }
                        catch (System.Exception ex)
                        {
                            bOk = false;
                            sErr = "Error Delete File " + sFile + ", " + ex.Message;
                            Result.bStatus = bOk;
                            Result.sErrMsg = sErr;
                            return Result;
                        }
                    }
                    try { System.IO.File.Copy(_Settings.Token.sScriptsDir + "LRec256.PRM", sDirPath + "\\LRec256.PRM", true); }
                    catch (System.Exception ex)
                    {
                        bOk = false;
                        sErr = "Error Dopy File LRec256.PRM " + sDirPath + "\\LRec256.PRM, " + ex.Message;
                        Result.bStatus = bOk;
                        Result.sErrMsg = sErr;
                        return Result;
                    }
                }
                else
                {
                    sFile = sDirPath + "\\MOVEIN.PRM";
                    if (System.IO.File.Exists(sFile) == true)
                    {
                        if ((System.IO.File.GetAttributes(sFile) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            System.IO.File.SetAttributes(sFile, System.IO.FileAttributes.Normal);
                        try { System.IO.File.Delete(sFile); }
                        catch (System.Exception ex)
                        {
                            bOk = false;
                            sErr = "Error Delete File " + sFile + ", " + ex.Message;
                            Result.bStatus = bOk;
                            Result.sErrMsg = sErr;
                            return Result;
                        }
                    }
                    sFile = sDirPath + "\\HESHIN.PRM";
                    if (System.IO.File.Exists(sFile) == true)
                    {
                        if ((System.IO.File.GetAttributes(sFile) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            System.IO.File.SetAttributes(sFile, System.IO.FileAttributes.Normal);
                        try { System.IO.File.Delete(sFile); }
                        catch (System.Exception ex)
                        {
                            bOk = false;
                            sErr = "Error Delete File " + sFile + ", " + ex.Message;
                            Result.bStatus = bOk;
                            Result.sErrMsg = sErr;
                            return Result;
                        }
                    }
                    // Both variants are written to the same target name, MOVEIN.PRM. Only the
                    // source template differs.
                    if (bHashDos == true)
                    {
                        try { System.IO.File.Copy(_Settings.Token.sScriptsDir + "MOVEIN_DOS.PRM", sDirPath + "\\MOVEIN.PRM", true); }
                        catch (System.Exception ex)
                        {
                            bOk = false;
                            sErr = "Error Dopy File MOVEIN_DOS.PRM " + sDirPath + "\\MOVEIN.PRM, " + ex.Message;
                            Result.bStatus = bOk;
                            Result.sErrMsg = sErr;
                            return Result;
                        }
                    }
                    else
                    {
                        try { System.IO.File.Copy(_Settings.Token.sScriptsDir + "MOVEIN.PRM", sDirPath + "\\MOVEIN.PRM", true); }
                        catch (System.Exception ex)
                        {
                            bOk = false;
                            sErr = "Error Dopy File MOVEIN.PRM " + sDirPath + "\\MOVEIN.PRM, " + ex.Message;
                            Result.bStatus = bOk;
                            Result.sErrMsg = sErr;
                            return Result;
                        }
                    }
                    // This copy has no try of its own. A failure is caught by the outer catch,
                    // which logs it and returns false with an empty sErrMsg.
                    System.IO.File.Copy(_Settings.Token.sScriptsDir + "HESHIN.PRM", sDirPath + "\\HESHIN.PRM", true);
                }
            }

            catch (System.Exception ex)
            {
                CLogger.LogErr("CBookKeepingExport.MakeFiles.Copy Param Files", ex);
                bOk = false;
            }
            Result.bStatus = bOk;
            Result.sErrMsg = sErr;
            return Result;
        }
        /// <summary>
        /// Mails every file in the directory as attachments, joined into one semicolon-separated
        /// list. It returns true on success, as judged by the chosen mail path.
        /// </summary>
        private bool SendFiles(string sMailSubject, string sDirPath, string sEMailAdd_To, string sEMailAdd_CC)
        {
            bool bRet = true;
            CMailing Mail = new CMailing(_Settings);

            string sFileName = "";
            foreach (var item in new DirectoryInfo(sDirPath).GetFiles())
            {
                string sF = item.Name;
                if (sFileName.Length > 0) sFileName += ";";
                sF = sDirPath + "\\" + sF;
                sFileName += sF;
            }

            string sMailServer;
            // Only the exact text "True" selects the SendMails path.
            bool bSendMailViaOutlook = _Settings.mdb.GetParam("SendMailViaOutlook") == "True" ? true : false;
            sMailServer = _Settings.mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");

            if (bSendMailViaOutlook == true)
            {
                // This path folds the second address into the recipient list as "To;CC". It counts
                // as success when SendMails returns a non-empty result.
                bRet = (0 < (Mail.SendMails(_Settings.Token.iMailItemId, _Settings.Token.iMailItemId, sMailServer,
                                    sEMailAdd_CC == "" ? sEMailAdd_To : sEMailAdd_To + ";" + sEMailAdd_CC,
                                    sMailSubject, "", "", sFileName, eMailType_t.WebSite, _Settings.Token.eLang)).Length);
            }
            else
            {
                // This path passes the second address separately as CC, with a fixed Hebrew
                // language. It succeeds only when the status is SENT.
                bRet = (Mail.SendMail(sEMailAdd_To, eLang_t.Hebrew, sMailSubject, "", "", sFileName, eMailType_t.WebSite, sEMailAdd_CC) == eSendMailStatus_t.SENT);
            }

            return bRet;
        }
    }
}
