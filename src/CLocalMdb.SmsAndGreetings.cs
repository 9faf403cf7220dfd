/*
 * Prepares greeting and notification sends, and report XML, from the Clients, Orders, Activities
 * and Items tables. iCheckSendMailSms reads an item's Items flags for a category. dsSMS_to_Send
 * and the dsGetClientsForGreetings overloads load candidate rows and fill in bShowMail, bShowSMS,
 * sTel and the contact columns on each row. bUpdateSMSSent then records the sends in the database.
 * The XML builders pick a SQL statement stored under the "Misc" key, split on '~', and turn its
 * rows into a NewDataSet document. Small helpers return a client's phone numbers or language by
 * item and client id.
 */
using System;
using System.Data;
using System.Xml;

using EZCommon;
using EZdb;
using EZMisc;
using EZResMgr;

namespace MidaLia {
    /// <summary>
    /// Summary description for CLocalMdb.
    /// </summary>
    public static partial class CLocalMdb {
        #region Greeting

        #region bUpdateSMSSent
        /// <summary>
        /// Marks as sent a field (bWelcomeSMS or bByeByeSMS) in the object's table in the DataBase 
        /// </summary>
        /// <param name="_mdb">A database object</param>
        /// <param name="iItemId">ItemId</param>
        /// <param name="dvSMS">DataView with Clients or appointment's ID</param>   
        /// <returns>True in case of success</returns>
        public static bool bUpdateSMSSent(CMdb _mdb, short iItemId, DataView dvSMS
            , eMailType_t eCategory) {
            // bRet is overwritten on every row, so the method reports the outcome of the last
            // UPDATE only. An empty view runs no statement and returns false. In the Birthday and
            // Marriage cases iOrderID carries the row's iClientId.
            string sUpdate = ""; bool bRet = false; int iOrderID = 0;
            // Each row of the view is turned into exactly one UPDATE statement and executed before
            // the next row is read.
            for (int i = 0; i < dvSMS.Count; i++) {
                switch (eCategory) {
                    case eMailType_t.Welcome:
                        // Welcome and ByeBye mark the order header line (iLineType = 0) of one
                        // order. The ids are parsed from their text, so a DBNull cell (empty text)
                        // or a value outside the short range throws.
                        short iClientIdWelcome = Convert.ToInt16(dvSMS[i]["iItemId"].ToString());
                        iOrderID = Convert.ToInt32(dvSMS[i]["iOrderID"].ToString());
                        sUpdate = "UPDATE Orders SET bWelcomeSMS = 1 WHERE iItemId = "
                            + iClientIdWelcome.ToString() + " and iLineType = 0 and iOrderId = " + iOrderID.ToString();
                        break;
                    case eMailType_t.ByeBye:
                        short iClientIdByeBye = Convert.ToInt16(dvSMS[i]["iItemId"].ToString());
                        iOrderID = Convert.ToInt32(dvSMS[i]["iOrderID"].ToString());
                        sUpdate = "UPDATE Orders SET bByeByeSMS = 1 WHERE iItemId = "
                            + iClientIdByeBye.ToString() + " and iLineType = 0 and iOrderId = " + iOrderID.ToString();
                        break;
                    case eMailType_t.Birthday:
                        short iClientIdBirthDay = Convert.ToInt16(dvSMS[i]["iItemId"].ToString());
                        iOrderID = Convert.ToInt32(dvSMS[i]["iClientId"].ToString());
                        // Birthday and Marriage store the current date, formatted yyyy-MM-dd,
                        // instead of setting a flag. The client is selected by the row's iClientId
                        // together with iItemId.
                        sUpdate = "UPDATE Clients SET dtBirthSMS = '" + dt.Now().ToString("yyyy-MM-dd") + "' WHERE iItemId = "
                            + iClientIdBirthDay.ToString() + " and iClientId = " + iOrderID.ToString();
                        break;
                    case eMailType_t.Marriage:
                        short iClientIdMarriage = Convert.ToInt16(dvSMS[i]["iItemId"].ToString());
                        iOrderID = Convert.ToInt32(dvSMS[i]["iClientId"].ToString());
                        sUpdate = "UPDATE Clients SET dtMarriageSMS = '" + dt.Now().ToString("yyyy-MM-dd") + "' WHERE iItemId = "
                            + iClientIdMarriage.ToString() + " and iClientId = " + iOrderID.ToString();
                        break;
                    case eMailType_t.EventCancelled:
                        // EventCancelled marks an inclusive range of Activities rows. With iIndex
                        // 3 and iMaxIndex 5, the rows of that iAddsLineId with iIndex 3, 4 and 5
                        // get bSMS = 1.
                        Int16 iItemIdEvtCC = Convert.ToInt16(dvSMS[i]["iItemId"]);
                        Int32 iAddsLineIdEvtCC = Convert.ToInt32(dvSMS[i]["iAddsLineId"]);
                        Int16 iFirstIndex = Convert.ToInt16(dvSMS[i]["iIndex"]);
                        Int16 iLastIndex = Convert.ToInt16(dvSMS[i]["iMaxIndex"]);
                        sUpdate = string.Format("UPDATE Activities SET bSMS = 1 WHERE iItemId = {0} and iAddsLineId = {1} and iIndex >= {2} and iIndex <= {3}"
                            , iItemIdEvtCC, iAddsLineIdEvtCC, iFirstIndex, iLastIndex);
                        break;
                } bRet = _mdb.ExecuteSQL(sUpdate);
            } return bRet;
        }
        #endregion bUpdateSMSSent

        /// <summary>
        /// Loads candidate rows with the caller's query and prepares them for SMS only. bMails is
        /// passed as false, so sEmailAdd and bShowMail keep the values the query returned. The
        /// result is null when the query throws.
        /// </summary>
        public static DataSet dsSMS_to_Send(CMdb _mdb, CInfoToken _Token
            , short iItemId, string sSQL, eMailType_t eCategory) {
            DataSet ds = dsGetClientsForGreetings(_mdb, iItemId, eCategory, sSQL, false, true);
            return ds;
        }

        public static int iCheckSendMailSms(CMdb _mdb, short iItemId, eMailType_t eCategory) {
            int iRet = 0; string sql = ""; bool bMail = false; bool bSMS = false;
            // The column names are built from the enum's numeric value: a category with value 2
            // reads bGreet_2 and bGreetSMS_2. Items needs such a pair of columns for every
            // category passed in.
            sql = string.Format("SELECT bGreet_" + ((int)eCategory).ToString() + " as bMail, " +
                "bGreetSMS_" + ((int)eCategory).ToString() + " as bSMS " +
                "FROM Items WHERE iItemId = {0}", iItemId);
            // The flags are read by position: column 0 is the mail flag and column 1 the SMS flag.
            DataSet ds = _mdb.ds(sql);
            try {
                // A missing table, a missing row or a DBNull makes the conversion throw, and that
                // flag is then treated as false. An unknown item therefore yields 0.
                bMail = Convert.ToBoolean(ds.Tables[0].Rows[0][0]);
            } catch { bMail = false; }
            try {
                bSMS = Convert.ToBoolean(ds.Tables[0].Rows[0][1]);
            } catch { bSMS = false; }
            // Result encoding: 0 when neither channel is on, otherwise 1, plus 1 for mail, plus 10
            // for SMS. This gives 2 for mail only, 11 for SMS only and 12 for both.
            if (bMail | bSMS) {
                iRet = 1;
                if (bMail)
                    iRet += 1;
                if (bSMS)
                    iRet += 10;
            }

            return iRet;
        }

        public static string sGetCallBack(CMdb mdb, short iItemId) {
            // Wraps the CMdb in a CDBInterface so the item-level lookup in CItem can be used. Its
            // result is returned unchanged.
            CDBInterface dbIO = new CDBInterface(mdb);
            return CItem.sGetCallBack(dbIO, iItemId);
        }

        /// <summary>
        /// Gets a dataset with clients to whom greetings must be sent by e-mail or SMS
        /// </summary>
        /// <param name="_mdb">A database object</param>
        /// <param name="iParentItemId">ItemId</param>
        /// <param name="a_ds">inbound dataset</param>
        /// <returns>Datasets with IDs from clients to whom greetings must be sent by e-mail or SMS</returns>
        public static DataSet dsGetClientsForGreetings(CMdb _mdb, int iParentItemId, eMailType_t eCategory
            , DataSet a_ds, bool bMails, bool bSms) {
            #region Inits
            // ds is the caller's dataset itself, not a copy. Every change below is made in place,
            // and the same object is returned. Its first table must already hold the columns the
            // chosen category reads and writes.
            DataSet ds = a_ds; DataSet dsClients = null; int iClientID = 0; string sBirthOrAnniversary = "";
            string sSQL = ""; string sEmailAdd = "";
            CSMS cSMS = null;
            #endregion Inits

            #region eCategory
            // Welcome and ByeBye re-read each client from Clients and turn the row's flags into
            // bShowMail and bShowSMS. Birthday and Marriage only check the contact data already in
            // the row. EventCancelled picks a phone for every row. Any other category returns ds
            // untouched.
            switch (eCategory) {
                #region Welcome
                case eMailType_t.Welcome:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        try {
                            // A missing or non-numeric iClientId becomes 0. The lookup below still
                            // runs, but the guard after it skips the row and leaves it unchanged.
                            iClientID = Convert.ToInt32(ds.Tables[0].Rows[i]["iClientId"].ToString());
                        } catch { iClientID = 0; }
                        // The filters leave out inactive, blacklisted and newsletter-opted-out
                        // clients. A stored phone of '0' comes back as an empty string, so
                        // CheckCellNo sees no number.
                        sSQL = string.Format("SELECT iClientId, sFullName, iLang, " +
                            "sEmailAdd,case sTel1 when '0' then '' else sTel1 end as sTel1, " +
                            "case sTel2 when '0' then '' else sTel2 end as sTel2 FROM Clients " +
                            "WHERE iItemId = {0} AND iClientId = {1} AND bActive = 1 " +
                            "AND bBlackList = 0 AND bNoNewsLetter = 0", iParentItemId, iClientID);
                        dsClients = _mdb.ds(sSQL);
                        // Only a found, eligible client updates the row. Otherwise bShowMail,
                        // bShowSMS and sTel keep whatever the source query put there.
                        if (iClientID > 0 && dsClients != null && dsClients.Tables.Count > 0 &&
                            dsClients.Tables[0].Rows.Count > 0) {
                            ds.Tables[0].Rows[i]["sFullName"] = dsClients.Tables[0].Rows[0]["sFullName"];
                            ds.Tables[0].Rows[i]["iLang"] = dsClients.Tables[0].Rows[0]["iLang"];
                            #region Mails
                            if (bMails) {
                                // A DBNull address reads as an empty string, and trimming makes a
                                // blank address count as missing too.
                                sEmailAdd = dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                if (sEmailAdd == null)
                                    sEmailAdd = "";
                                sEmailAdd = sEmailAdd.Trim();
                                // The row's bWelcomeMail text must be exactly "1". An integer
                                // column holding 1 matches, while a boolean column would read as
                                // True and never match.
                                sBirthOrAnniversary = ds.Tables[0].Rows[i]["bWelcomeMail"].ToString();
                                if (sEmailAdd.Length > 0 && sBirthOrAnniversary == "1") {
                                    ds.Tables[0].Rows[i]["sEmailAdd"] =
                                       dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                    ds.Tables[0].Rows[i]["bShowMail"] = 1;
                                }
                            }
                            #endregion Mails
                            #region SMS
                            // SMS needs both the caller's bSms switch and the row's bWelcomeSMS
                            // flag reading "1".
                            sBirthOrAnniversary = ds.Tables[0].Rows[i]["bWelcomeSMS"].ToString();
                            if (bSms && sBirthOrAnniversary == "1") {
                                // One CSMS instance is created on first need and reused for all
                                // later rows.
                                if (cSMS == null)
                                    cSMS = new CSMS();
                                // sTel1 is preferred, and sTel2 is tried only when sTel1 fails
                                // CheckCellNo. When neither passes, sTel and bShowSMS are left as
                                // they were.
                                if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel1"].ToString())) {
                                    ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel1"].ToString();
                                    ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                } else {
                                    if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel2"].ToString())) {
                                        ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel2"].ToString();
                                        ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                    }
                                }
                            }
                            #endregion SMS
                        }
                    }
                    break;
                #endregion Welcome
                #region ByeBye
                case eMailType_t.ByeBye:
                    // Same steps as Welcome, driven by the row's bByeByeMail and bByeByeSMS flags
                    // instead.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        try {
                            iClientID = Convert.ToInt32(ds.Tables[0].Rows[i]["iClientId"].ToString());
                        } catch { iClientID = 0; }
                        sSQL = string.Format("SELECT iClientId, sFullName, iLang, " +
                            "sEmailAdd,case sTel1 when '0' then '' else sTel1 end as sTel1, " +
                            "case sTel2 when '0' then '' else sTel2 end as sTel2 FROM Clients WHERE iItemId = {0} " +
                            "AND iClientId = {1} AND bActive = 1 AND bBlackList = 0 AND bNoNewsLetter = 0", iParentItemId, iClientID);
                        dsClients = _mdb.ds(sSQL);
                        if (iClientID > 0 && dsClients != null && dsClients.Tables.Count > 0 &&
                            dsClients.Tables[0].Rows.Count > 0) {
                            ds.Tables[0].Rows[i]["sFullName"] = dsClients.Tables[0].Rows[0]["sFullName"];
                            ds.Tables[0].Rows[i]["iLang"] = dsClients.Tables[0].Rows[0]["iLang"];
                            #region Mails
                            if (bMails) {
                                sEmailAdd = dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                if (sEmailAdd == null)
                                    sEmailAdd = "";
                                sEmailAdd = sEmailAdd.Trim();
                                sBirthOrAnniversary = ds.Tables[0].Rows[i]["bByeByeMail"].ToString();
                                if (sEmailAdd.Length > 0 && sBirthOrAnniversary == "1") {
                                    ds.Tables[0].Rows[i]["sEmailAdd"] =
                                       dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                    ds.Tables[0].Rows[i]["bShowMail"] = 1;
                                }
                            }
                            #endregion Mails
                            #region SMS
                            sBirthOrAnniversary = ds.Tables[0].Rows[i]["bByeByeSMS"].ToString();
                            if (bSms && sBirthOrAnniversary == "1") {
                                if (cSMS == null)
                                    cSMS = new CSMS();
                                if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel1"].ToString())) {
                                    ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel1"].ToString();
                                    ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                } else {
                                    if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel2"].ToString())) {
                                        ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel2"].ToString();
                                        ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                    }
                                }
                            }
                            #endregion SMS
                        }
                    }
                    break;
                #endregion ByeBye
                #region Birthday
                case eMailType_t.Birthday:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        // Birthday rows already carry sEmailAdd, sTel1 and sTel2 from the source
                        // query, so no Clients lookup is made. This branch only withdraws flags
                        // the query set to 1. The query must supply a number in bShowMail, since
                        // Convert.ToInt32 throws on DBNull.
                        if (bMails && Convert.ToInt32(ds.Tables[0].Rows[i]["bShowMail"]) == 1) {
                            sEmailAdd = ds.Tables[0].Rows[i]["sEmailAdd"].ToString();
                            if (sEmailAdd == null)
                                sEmailAdd = "";
                            sEmailAdd = sEmailAdd.Trim();
                            // An address that is empty after trimming cancels the mail for this
                            // row.
                            if (sEmailAdd.Length <= 0)
                                ds.Tables[0].Rows[i]["bShowMail"] = 0;
                        }
                        if (bSms && Convert.ToInt32(ds.Tables[0].Rows[i]["bShowSMS"]) == 1) {
                            if (cSMS == null)
                                cSMS = new CSMS();
                            // Unlike Welcome, a failed check here clears bShowSMS. A row therefore
                            // keeps bShowSMS = 1 only when sTel holds a number accepted by
                            // CheckCellNo.
                            if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel1"].ToString()))
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel1"].ToString();
                            else if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel2"].ToString()))
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel2"].ToString();
                            else
                                ds.Tables[0].Rows[i]["bShowSMS"] = 0;
                        }
                    }
                    break;
                #endregion Birthday
                #region Marriage
                case eMailType_t.Marriage:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        // Marriage applies the same checks as Birthday to the row's own contact
                        // columns.
                        if (bMails && Convert.ToInt32(ds.Tables[0].Rows[i]["bShowMail"]) == 1) {
                            sEmailAdd = ds.Tables[0].Rows[i]["sEmailAdd"].ToString();
                            if (sEmailAdd == null)
                                sEmailAdd = "";
                            sEmailAdd = sEmailAdd.Trim();
                            if (sEmailAdd.Length <= 0)
                                ds.Tables[0].Rows[i]["bShowMail"] = 0;
                        }
                        if (bSms && Convert.ToInt32(ds.Tables[0].Rows[i]["bShowSMS"]) == 1) {
                            if (cSMS == null)
                                cSMS = new CSMS();
                            if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel1"].ToString()))
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel1"].ToString();
                            else if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel2"].ToString()))
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel2"].ToString();
                            else
                                ds.Tables[0].Rows[i]["bShowSMS"] = 0;
                        }
                    }
                    break;
                #endregion Marriage
                #region EventCancelled
                case eMailType_t.EventCancelled:
                    // EventCancelled ignores bMails, bSms and every row flag. Each row with a
                    // valid sTel1 or sTel2 gets sTel and bShowSMS = 1, and other rows are left
                    // unchanged.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        if (cSMS == null)
                            cSMS = new CSMS();
                        if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel1"].ToString())) {
                            ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel1"].ToString();
                            ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                        } else if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel2"].ToString())) {
                            ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel2"].ToString();
                            ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                        }
                    }
                    break;
                #endregion EventCancelled
            }
            #endregion eCategory
            return ds;
        }

        /// <summary>
        /// Runs the caller's SQL and passes the result to the DataSet overload. A query that throws
        /// is logged with its text, and the method returns null instead of propagating the
        /// exception.
        /// </summary>
        public static DataSet dsGetClientsForGreetings(CMdb _mdb,
            int iParentItemId, eMailType_t eCategory, string sSQL, bool bMails, bool bSms) {
            DataSet dsClients = null;
            try {
                dsClients = _mdb.ds(sSQL);
            } catch (Exception Ex) {
                CLogger.LogErr("dsGetClientsForGreetings " + sSQL, Ex); return dsClients;
            }
            return dsGetClientsForGreetings(_mdb, iParentItemId, eCategory, dsClients, bMails, bSms);
        }

        /// <summary>
        /// Gets a dataset with clients to whom greetings must be sent by e-mail or SMS
        /// </summary>
        /// <param name="_mdb">A database object</param>
        /// <param name="iParentItemId">ItemId</param>
        /// <param name="iCategoryNo">Category (Brain.eMailType_t)</param>
        /// <param name="sSQL">dataset</param>
        /// <returns>Datasets with IDs from clients to whom greetings must be sent by e-mail or SMS</returns>
        public static DataSet dsGetClientsForGreetings000(CMdb _mdb,
            int iParentItemId, short iCategoryNo, string sSQL, bool bMails, bool bSms) {
            // bFlag records whether any row was selected for mail or SMS. At the end it decides
            // whether the dataset is cleared.
            DataSet ds = null; DataSet dsClients = null; int iClientID = 0; string sBirthOrAnniversary = "";
            bool bFlag = false; string sEmailAdd = "";
            CSMS cSMS = null;
            try {
                // A failing query is logged, and null is returned before any row is touched.
                ds = _mdb.ds(sSQL);
            } catch (Exception Ex) {
                CLogger.LogErr("dsGetClientsForGreetings " + sSQL, Ex); return ds;
            }
            // Categories are given as raw numbers here. The regions label 0, 1, 2, 6 and 7 as
            // Welcome, ByeBye, Birthday, Marriage and EventCancelled. Any other number leaves
            // bFlag false, so the result is cleared.
            switch (iCategoryNo) {
                #region Welcome
                case 0:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        try {
                            iClientID = Convert.ToInt32(ds.Tables[0].Rows[i]["iClientId"].ToString());
                        } catch { iClientID = 0; }
                        // This lookup does not fetch iLang, so only sFullName is copied back to
                        // the row.
                        sSQL = string.Format("SELECT iClientId, sFullName, sEmailAdd,case sTel1 when '0' then '' else sTel1 end as sTel1, " +
                            "case sTel2 when '0' then '' else sTel2 end as sTel2 FROM Clients WHERE iItemId = {0} " +
                            "AND iClientId = {1} AND bActive = 1 AND bBlackList = 0 AND bNoNewsLetter = 0", iParentItemId, iClientID);
                        dsClients = _mdb.ds(sSQL);
                        if (iClientID > 0 && dsClients != null && dsClients.Tables.Count > 0 &&
                            dsClients.Tables[0].Rows.Count > 0) {
                            ds.Tables[0].Rows[i]["sFullName"] = dsClients.Tables[0].Rows[0]["sFullName"];
                            #region Mails
                            if (bMails) {
                                sEmailAdd = dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                if (sEmailAdd == null)
                                    sEmailAdd = "";
                                sEmailAdd = sEmailAdd.Trim();
                                sBirthOrAnniversary = ds.Tables[0].Rows[i]["bWelcomeMail"].ToString();
                                if (sEmailAdd.Length > 0 && sBirthOrAnniversary == "1") {
                                    ds.Tables[0].Rows[i]["sEmailAdd"] =
                                       dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                    bFlag = true; ds.Tables[0].Rows[i]["bShowMail"] = 1;
                                }
                            }
                            #endregion Mails
                            #region SMS
                            sBirthOrAnniversary = ds.Tables[0].Rows[i]["bWelcomeSMS"].ToString();
                            if (bSms && sBirthOrAnniversary == "1") {
                                if (cSMS == null)
                                    cSMS = new CSMS();
                                if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel1"].ToString())) {
                                    ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel1"].ToString();
                                    bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                } else {
                                    if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel2"].ToString())) {
                                        ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel2"].ToString();
                                        bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                    }
                                }
                            }
                            #endregion SMS
                        }
                    }
                    break;
                #endregion Welcome
                #region ByeBye
                case 1:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        try {
                            iClientID = Convert.ToInt32(ds.Tables[0].Rows[i]["iClientId"].ToString());
                        } catch { iClientID = 0; }
                        sSQL = string.Format("SELECT iClientId, sFullName, sEmailAdd,case sTel1 when '0' then '' else sTel1 end as sTel1, " +
                            "case sTel2 when '0' then '' else sTel2 end as sTel2 FROM Clients WHERE iItemId = {0} " +
                            "AND iClientId = {1} AND bActive = 1 AND bBlackList = 0 AND bNoNewsLetter = 0", iParentItemId, iClientID);
                        dsClients = _mdb.ds(sSQL);
                        if (iClientID > 0 && dsClients != null && dsClients.Tables.Count > 0 &&
                            dsClients.Tables[0].Rows.Count > 0) {
                            ds.Tables[0].Rows[i]["sFullName"] = dsClients.Tables[0].Rows[0]["sFullName"];
                            #region Mails
                            if (bMails) {
                                sEmailAdd = dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                if (sEmailAdd == null)
                                    sEmailAdd = "";
                                sEmailAdd = sEmailAdd.Trim();
                                sBirthOrAnniversary = ds.Tables[0].Rows[i]["bByeByeMail"].ToString();
                                if (sEmailAdd.Length > 0 && sBirthOrAnniversary == "1") {
                                    ds.Tables[0].Rows[i]["sEmailAdd"] =
                                       dsClients.Tables[0].Rows[0]["sEmailAdd"].ToString();
                                    bFlag = true; ds.Tables[0].Rows[i]["bShowMail"] = 1;
                                }
                            }
                            #endregion Mails
                            #region SMS
                            sBirthOrAnniversary = ds.Tables[0].Rows[i]["bByeByeSMS"].ToString();
                            if (bSms && sBirthOrAnniversary == "1") {
                                if (cSMS == null)
                                    cSMS = new CSMS();
                                if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel1"].ToString())) {
                                    ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel1"].ToString();
                                    bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                } else {
                                    if (cSMS.CheckCellNo(dsClients.Tables[0].Rows[0]["sTel2"].ToString())) {
                                        ds.Tables[0].Rows[i]["sTel"] = dsClients.Tables[0].Rows[0]["sTel2"].ToString();
                                        bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                                    }
                                }
                            }
                            #endregion SMS
                        }
                    }
                    break;
                #endregion ByeBye
                #region Birthday
                case 2:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        // Here Birthday sets the flags from the contact data alone. A non-blank
                        // address sets bShowMail = 1 and a valid phone sets bShowSMS = 1, whatever
                        // the row held before; nothing is cleared.
                        if (bMails) {
                            sEmailAdd = ds.Tables[0].Rows[i]["sEmailAdd"].ToString();
                            if (sEmailAdd == null)
                                sEmailAdd = "";
                            sEmailAdd = sEmailAdd.Trim();
                            if (sEmailAdd.Length > 0) {
                                bFlag = true; ds.Tables[0].Rows[i]["bShowMail"] = 1;
                            }
                        }
                        if (bSms) {
                            if (cSMS == null)
                                cSMS = new CSMS();
                            if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel1"].ToString())) {
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel1"].ToString();
                                bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                            } else if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel2"].ToString())) {
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel2"].ToString();
                                bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                            }
                        }
                    }
                    break;
                #endregion Birthday
                #region Marriage
                case 6:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        if (bMails) {
                            sEmailAdd = ds.Tables[0].Rows[i]["sEmailAdd"].ToString();
                            if (sEmailAdd == null)
                                sEmailAdd = "";
                            sEmailAdd = sEmailAdd.Trim();
                            if (sEmailAdd.Length > 0) {
                                bFlag = true; ds.Tables[0].Rows[i]["bShowMail"] = 1;
                            }
                        }
                        if (bSms) {
                            if (cSMS == null)
                                cSMS = new CSMS();
                            if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel1"].ToString())) {
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel1"].ToString();
                                bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                            } else if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel2"].ToString())) {
                                ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel2"].ToString();
                                bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                            }
                        }
                    }
                    break;
                #endregion Marriage
                #region EventCancelled
                case 7:
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                        if (cSMS == null)
                            cSMS = new CSMS();
                        if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel1"].ToString())) {
                            ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel1"].ToString();
                            bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                        } else if (cSMS.CheckCellNo(ds.Tables[0].Rows[i]["sTel2"].ToString())) {
                            ds.Tables[0].Rows[i]["sTel"] = ds.Tables[0].Rows[i]["sTel2"].ToString();
                            bFlag = true; ds.Tables[0].Rows[i]["bShowSMS"] = 1;
                        }
                    }
                    break;
                #endregion EventCancelled
            }
            // When no row was marked, Reset removes all tables and data. Callers then receive a
            // DataSet with no Tables[0] at all.
            if (!bFlag) ds.Reset(); return ds;
        }
        #endregion Greeting

        #region XmlGeneration

        /// <summary>
        /// Builds report XML as a string: a NewDataSet root holding the report name, the caller's
        /// language as a number and the current local date and time. These are followed by one
        /// Table element per result row. Any exception is logged and an empty string is returned.
        /// </summary>
        public static string xmlAptMng(CInfoToken _Token, CMdb _mdb
            , bool bHeadOffice, short iItemId, string sRpt, string sRptName
            , DateTime dtStart, DateTime dtEnd) {
            string sRetXml = string.Empty; string sql = "";
            try {
                XmlDocument newXmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                // The declaration is inserted before the root, so the OuterXml output starts with
                // a utf-8 XML declaration.
                xmldecl = newXmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement tempXmlElement, tmpXmlElement, rootElement;
                XmlText tempXmlText; string strTemp = string.Empty;
                rootElement = newXmlDoc.CreateElement("NewDataSet");
                newXmlDoc.InsertBefore(xmldecl, newXmlDoc.DocumentElement);
                newXmlDoc.AppendChild(rootElement);
                tempXmlElement = newXmlDoc.CreateElement("sRptName");
                tempXmlText = newXmlDoc.CreateTextNode(sRptName);
                tempXmlElement.AppendChild(tempXmlText);
                rootElement.AppendChild(tempXmlElement);
                tempXmlElement = newXmlDoc.CreateElement("iLang");
                tempXmlText = newXmlDoc.CreateTextNode(((int)_Token.eLang).ToString());
                tempXmlElement.AppendChild(tempXmlText);
                rootElement.AppendChild(tempXmlElement);
                tempXmlElement = newXmlDoc.CreateElement("sdtNow");
                tempXmlText = newXmlDoc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                tempXmlElement.AppendChild(tempXmlText);
                rootElement.AppendChild(tempXmlElement);

                sql = _mdb.SQLQuery("Misc"); ;
                // The Misc text holds several statements separated by '~'. This takes the one at
                // index 30 (the 31st) and substitutes the item id for its @iItemId placeholder.
                // Fewer segments throw IndexOutOfRangeException, which the catch below logs.
                sql = sql.Split('~')[30];
                sql = sql.Replace("@iItemId", iItemId.ToString());
                DataSet ds = _mdb.ds(sql);
                DataView dv = ds.Tables[0].DefaultView;
                // Rows are emitted in iSort order, so the statement's result must include an iSort
                // column.
                dv.Sort = "iSort";
                int iIndex = 0;
                foreach (DataRowView oRow in dv) {
                    tmpXmlElement = newXmlDoc.CreateElement("Table");
                    rootElement.AppendChild(tmpXmlElement);
                    // Every column becomes a child element named after the column, so column names
                    // must be valid XML names or CreateElement throws.
                    for (int k = 0; k < ds.Tables[0].Columns.Count; k++) {
                        strTemp = ds.Tables[0].Columns[k].DataType.ToString();

                        // Dates are written as short dates in the current culture. A DBNull or
                        // unconvertible value falls back to today's date.
                        if (ds.Tables[0].Columns[k].DataType.ToString().IndexOf("DateTime") > -1) {
                            try {
                                strTemp = Convert.ToDateTime(oRow[k]).ToShortDateString();
                            } catch { strTemp = dt.Now().ToShortDateString(); }
                        } else if (ds.Tables[0].Columns[k].DataType.ToString().IndexOf("Decimal") > -1) {
                            try {
                                // Decimal columns are written twice, as f plus the column name and
                                // as the plain name, both with four decimals and group separators.
                                // Under en-US, 1234.5 becomes 1,234.5000. A DBNull falls back to
                                // its raw text, an empty string.
                                strTemp = Convert.ToDecimal(oRow[k]).ToString("N4");
                            } catch { strTemp = oRow[k].ToString(); }
                            tempXmlElement = newXmlDoc.CreateElement("f" + ds.Tables[0].Columns[k].ColumnName);
                            tempXmlText = newXmlDoc.CreateTextNode(strTemp);
                            tempXmlElement.AppendChild(tempXmlText);
                            tmpXmlElement.AppendChild(tempXmlElement);
                        } else
                            strTemp = oRow[k].ToString();
                        tempXmlElement = newXmlDoc.CreateElement(ds.Tables[0].Columns[k].ColumnName);
                        tempXmlText = newXmlDoc.CreateTextNode(strTemp);
                        tempXmlElement.AppendChild(tempXmlText);
                        tmpXmlElement.AppendChild(tempXmlElement);
                    }
                    // iIndex numbers the Table elements 0, 1, 2 and so on, in iSort order.
                    tempXmlElement = newXmlDoc.CreateElement("iIndex");
                    tempXmlText = newXmlDoc.CreateTextNode(iIndex.ToString());
                    tempXmlElement.AppendChild(tempXmlText);
                    tmpXmlElement.AppendChild(tempXmlElement);
                    iIndex++;
                }
                sRetXml = newXmlDoc.OuterXml;
            } catch (Exception Ex) { CLogger.LogErr("xmlRptServices", Ex); }
            return sRetXml;
        }

        /// <summary>
        /// Generate xml with the transactions that are saved as off-line
        /// </summary>
        public static string XmlRptOffLineToOnLine(CInfoToken _Token, CMdb _mdb
            , DateTime dtStart, DateTime dtEnd) {
            // There is no try/catch here, so a query, conversion or indexing failure propagates to
            // the caller.
            string sTxt = ""; string sql = "";
            sql = _mdb.SQLQuery("Misc"); ;
            // Uses the statement at index 38 of the Misc text, with both dates substituted in
            // yyyy-MM-dd form.
            sql = sql.Split('~')[38];
            sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            sql = sql.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
            DataSet ds = _mdb.ds(sql);
            DataRow dr; XmlElement tempXmlElement, tempXmlElement2, rootElement, table = null;
            XmlText tempXmlText;
            int iTransId, iOldTrans = 0; DateTime dtTrans;
            XmlDocument newXmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = newXmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            rootElement = newXmlDoc.CreateElement("NewDataSet");
            newXmlDoc.InsertBefore(xmldecl, newXmlDoc.DocumentElement);
            newXmlDoc.AppendChild(rootElement);
            sTxt = _Token.Dictionary.Translate("OffLineToOnLine");
            // The title shows the end date before the start date, each as a short date.
            sTxt = sTxt + " - " + dtEnd.ToShortDateString() + "-" + dtStart.ToShortDateString();
            tempXmlElement = newXmlDoc.CreateElement("sRptName");
            tempXmlText = newXmlDoc.CreateTextNode(sTxt);
            tempXmlElement.AppendChild(tempXmlText);
            rootElement.AppendChild(tempXmlElement);
            tempXmlElement = newXmlDoc.CreateElement("dtStart");
            tempXmlText = newXmlDoc.CreateTextNode(dtStart.ToShortDateString());
            tempXmlElement.AppendChild(tempXmlText);
            rootElement.AppendChild(tempXmlElement);
            tempXmlElement = newXmlDoc.CreateElement("dtEnd");
            tempXmlText = newXmlDoc.CreateTextNode(dtEnd.ToShortDateString());
            tempXmlElement.AppendChild(tempXmlText);
            rootElement.AppendChild(tempXmlElement);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                dr = ds.Tables[0].Rows[i];
                iTransId = Convert.ToInt32(dr["iTransId"]);
                dtTrans = Convert.ToDateTime(dr["dtUpdate"]);
                // A new Trans element starts whenever iTransId differs from the previous row's, so
                // rows of one transaction must arrive together. With ids 5, 5, 7 the output holds
                // two Trans elements, the first with two Table children. iOldTrans starts at 0, so
                // the first row needs a non-zero iTransId for table to exist before its child is
                // appended.
                if (iTransId != iOldTrans) {
                    table = newXmlDoc.CreateElement("Trans");
                    rootElement.AppendChild(table);
                    tempXmlElement = newXmlDoc.CreateElement("iTransId");
                    tempXmlText = newXmlDoc.CreateTextNode(iTransId.ToString());
                    tempXmlElement.AppendChild(tempXmlText);
                    table.AppendChild(tempXmlElement);
                    tempXmlElement = newXmlDoc.CreateElement("dtTrans");
                    // dtTrans is written only for the first row of each group; later rows of the
                    // same transaction do not change it.
                    tempXmlText = newXmlDoc.CreateTextNode(dtTrans.ToShortDateString() + " " + dtTrans.ToShortTimeString());
                    tempXmlElement.AppendChild(tempXmlText);
                    table.AppendChild(tempXmlElement);
                    iOldTrans = iTransId;
                }
                // Each source row becomes one Table child of the current Trans element.
                tempXmlElement = newXmlDoc.CreateElement("Table");
                table.AppendChild(tempXmlElement);

                // iEntityType, iOldKey and iLineType are copied as their text, while iNewKey may
                // be rewritten first.
                int iEntityType = Convert.ToInt32(dr["iEntityType"]);
                tempXmlElement2 = newXmlDoc.CreateElement("iEntityType");
                tempXmlText = newXmlDoc.CreateTextNode(dr["iEntityType"].ToString());
                tempXmlElement2.AppendChild(tempXmlText);
                tempXmlElement.AppendChild(tempXmlElement2);

                tempXmlElement2 = newXmlDoc.CreateElement("iOldKey");
                tempXmlText = newXmlDoc.CreateTextNode(dr["iOldKey"].ToString());
                tempXmlElement2.AppendChild(tempXmlText);
                tempXmlElement.AppendChild(tempXmlElement2);

                int iNewKey = Convert.ToInt32(dr["iNewKey"]);
                // For entity type 3 the stored key is looked up as an iInvoiceInternalKey in
                // InvoiceHeader and replaced by that invoice's iInvoiceId. This costs one scalar
                // query per such row.
                if (iEntityType == 3) {
                    sql = string.Format("select iInvoiceId from InvoiceHeader where iItemId = {0} " +
                        "and iInvoiceInternalKey = {1}", Convert.ToInt16(dr["iItemId"]), iNewKey);
                    iNewKey = _mdb.ExecuteIntScalar(sql);
                }

                tempXmlElement2 = newXmlDoc.CreateElement("iNewKey");
                tempXmlText = newXmlDoc.CreateTextNode(iNewKey.ToString());
                tempXmlElement2.AppendChild(tempXmlText);
                tempXmlElement.AppendChild(tempXmlElement2);

                tempXmlElement2 = newXmlDoc.CreateElement("iLineType");
                tempXmlText = newXmlDoc.CreateTextNode(dr["iLineType"].ToString());
                tempXmlElement2.AppendChild(tempXmlText);
                tempXmlElement.AppendChild(tempXmlElement2);
            }
            return newXmlDoc.OuterXml;
        }
        #endregion XmlGeneration

        /// <summary>
        /// Returns a string of two number separated by a ~. The first number is for tel1 and the second for tel2. If tel1 is empty Return 0~CellNo. 
        /// If Tel2 is empty Return CellNo~0
        /// </summary>
        /// <param name="_mdb">Brain's CMdb</param>
        /// <param name="iItemId">Brain's ItemId</param>
        /// <param name="iClientId">Brain's ClientId</param>
        public static string sTelNums(int iItemId, int iClientId, CMdb _mdb) {
            // Nulls become '0', so the result always has two parts: with sTel1 null and sTel2 X it
            // returns 0~X. A stored empty string stays empty, giving ~X.
            string sql = "SELECT(CASE WHEN sTel1 IS NULL THEN '0' ELSE sTel1 END)" +
                " + '~' + (CASE WHEN sTel2 IS NULL THEN '0' ELSE sTel2 END) " +
                    "FROM  Clients WHERE iItemId =" + iItemId.ToString() + " And iClientId =" + iClientId.ToString();
            return _mdb.ExecuteScaler(sql);
        }

        /// <summary>
        /// Returns the language of the client
        /// </summary>
        /// <param name="_mdb">Brain's CMdb</param>
        /// <param name="iItemId">Brain's ItemId</param>
        /// <param name="iClientId">Brain's ClientId</param>
        public static short iClientLang(int iItemId, int iClientId, CMdb _mdb) {
            string sql = string.Format("select iLang from Clients where iItemId = {0} " +
                "and iClientId = {1}", iItemId, iClientId);
            // The scalar is converted to short, so a language value outside the Int16 range throws
            // OverflowException.
            return Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
        }
    }
}
