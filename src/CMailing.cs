/*
 * Sends queued greeting and notification emails for items and records which recipients received
 * them. SendOneMail takes the next unsent item from tmpMailingList and collects its pending
 * recipients through the database wrapper. ComposeMail then builds subject, HTML body and
 * attachments from templates and item parameters, and the mail goes out through Outlook or
 * SendMails. After that, UpdMailSent marks each row the server accepted. The SendMail overloads
 * send one message to one address through a private worker that uses either the item's own SMTP
 * parameters or an account from EzSmtp. Sender, host and credentials live in instance fields that
 * the sending methods overwrite, so the values in use are those left by the latest call.
 */
using System;
using System.Collections;
using System.Net.Mail;
using System.Net.Mime;
using EZCommon;
using EZdb;
using EZMisc;


namespace MidaLia
{
    class CMailing
    {
        /// <summary>
        /// Holds the current token, the database wrapper and the bSendGreetingMails flag, which
        /// SendOneMail clears once the queue comes back empty.
        /// </summary>
        private CSettings _Settings;
        /// <summary>
        /// Database wrapper used for every query, parameter lookup, translation and send log;
        /// assigned once in a constructor, from the settings or from the caller.
        /// </summary>
        private readonly CMdb _mdb;

        private System.Windows.Forms.Form _Frm;

        /// <summary>
        /// Sender address, first loaded for the token's mail item; SendOneMail replaces it with the
        /// address of the item it is processing, and later SendMail calls reuse whatever value is
        /// left.
        /// </summary>
        private string _sEmailFrom;
        /// <summary>
        /// SMTP host from the "SMTPServer" parameter; each public SendMail overload re-reads it for
        /// the token's mail item before sending.
        /// </summary>
        private string _sSMTPServer;
        /// <summary>
        /// The user name is rewritten on every send, either from the item's sMailUsrName parameter
        /// or from the EzSmtp account; an "undefined" value is treated as empty.
        /// </summary>
        private string _sMailUsrName = "";
        /// <summary>
        /// The password is only rewritten on sends that use the item's own SMTP parameters, so on
        /// the EzSmtp route it keeps the value from an earlier send.
        /// </summary>
        private string _sMailPwd = "";

        /// <summary>
        /// Takes the wrapper from the settings, so _Settings.mdb must be set before construction;
        /// then loads sender and host for the token's mail item.
        /// </summary>
        public CMailing(CSettings a_Settings)
        {
            _Settings = a_Settings;
            _mdb = _Settings.mdb;
            _sEmailFrom = _mdb.sEmailAdd(_Settings.Token.iMailItemId);
            _sSMTPServer = _mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");
        }

        /// <summary>
        /// Same lookups as the first constructor, but they go through the supplied wrapper rather
        /// than the one held by the settings.
        /// </summary>
        public CMailing(CSettings a_Settings, System.Windows.Forms.Form a_Frm, CMdb a_mdb)
        {
            _Settings = a_Settings;
            _mdb = a_mdb;
            _Frm = a_Frm;

            _sEmailFrom = _mdb.sEmailAdd(_Settings.Token.iMailItemId);
            _sSMTPServer = _mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");
        }



        /// <summary>
        /// Handles at most one item per call and returns true whatever happens; every exception is
        /// logged with the sDebug step trail and swallowed. For that item it sends one mail
        /// covering all pending recipient rows. It then marks each row whose position in the
        /// returned "1;0;..." string holds "1". Callers learn that the queue is drained only when
        /// _Settings.bSendGreetingMails turns false.
        /// </summary>
        public bool SendOneMail(Form1 Frm)
        {
            int iOrderId = 0;
            string sEmailTo_List = "";
            string sMailBody;
            string sMailSubject = "";
            string sAttachFiles = "";
            // Collects "Step n" markers so that a logged exception shows how far the run got
            // before failing.
            string sDebug = "";

            string sSQL = "select distinct iItemId from tmpMailingList where bSend = 0";
            try
            {
                var dsEMail = _mdb.ds(sSQL);

                // The i < 1 bound stops after the first row of the result, even when several items
                // have unsent rows; a following call picks up the next one.
                for (int i = 0; i < 1 && i < dsEMail.Tables[0].Rows.Count; i++)
                {
                    sDebug += "\n Step 1 ";
                    // Read as a 16-bit value because the item and update methods below take short
                    // ids; an id outside that range would throw into the outer handler.
                    var iItemId = Convert.ToInt16(dsEMail.Tables[0].Rows[i][0]);
                    CItem oItem = null;
                    try
                    {
                        // If the lookup throws or returns null, the token's current item is used
                        // so the rest of the run still has an item to read settings from.
                        oItem = _Settings.Token.GetItem(iItemId);
                    }
                    catch
                    {
                    }
                    if (oItem == null)
                        oItem = _Settings.Token.Item;

                    // Defaults that only stand when the rows below set nothing; every row
                    // overwrites type and language, so the last row's values apply to the whole
                    // mail.
                    var eMailType = eMailType_t.Welcome;
                    var eLang = eLang_t.Heb;
                    var iEntityId = 0;

                    var dsEMails = _mdb.GetNextEmailDetailsBulk(oItem.iItemId);
                    if (dsEMails != null && dsEMails.Tables[0].Rows.Count > 0)
                    {
                        sDebug += "\n Step 2 ";
                        var m_Table = dsEMails.Tables[0];
                        sEmailTo_List = "";

                        // Builds a semicolon-joined list, e.g. rows with addresses A and B give
                        // "A;B;", which the trim below turns into "A;B"; the row order here is the
                        // order results come back in.
                        for (int j = 0; j < m_Table.Rows.Count; j++)
                        {
                            sDebug += "\n Step 3 ";
                            var Dr = m_Table.Rows[j];
                            sEmailTo_List += Convert.ToString(Dr["sEmailAdd"]) + ";";
                            eMailType = (eMailType_t)Convert.ToInt32(Dr["iEmailType"]);
                            eLang = (eLang_t)Convert.ToInt32(Dr["iLang"]);

                            // Only Welcome and ByeBye mails read iEntityId; a missing or
                            // non-numeric value gives 0, which makes ComposeMail skip the
                            // per-entity remarks.
                            if (eMailType == eMailType_t.Welcome || eMailType == eMailType_t.ByeBye)
                            {
                                try
                                {
                                    iEntityId = Convert.ToInt32(Dr["iEntityId"]);
                                }
                                catch
                                {
                                    iEntityId = 0;
                                }
                            }
                        }
                        sDebug += "\n Step 4 ";
                        // Drops the trailing separator; the length check keeps Substring from
                        // getting a negative length on an empty list.
                        if (sEmailTo_List.Length > 0)
                            sEmailTo_List = sEmailTo_List.Substring(0, sEmailTo_List.Length - 1);

                        try
                        {
                            // Shows the translated mail type and the recipient list on the form;
                            // errors from the display are ignored so they cannot stop the send.
                            Frm.DisplaySendMailMonitor(_mdb.Translate(eMailType.ToString(), _Settings.Token.eLang),
                                sEmailTo_List, "", eMailType);
                            Frm.Refresh_ThreadSafe();
                        }
                        catch
                        {
                        }

                        sDebug += "\n Step 5 ";


                        sDebug += "\n Step 6 ";
                        // Switches sender and host to the item's mail item so this send uses that
                        // item's account rather than the one loaded at construction.
                        _sEmailFrom = _mdb.sEmailAdd(oItem.iMailItemId);
                        _sSMTPServer = _mdb.GetParam(oItem.iMailItemId, "SMTPServer");
                        sDebug += "\n Step 7 ";
                        // An empty subject from ComposeMail means nothing is sent and no row is
                        // marked, because everything below depends on the subject check.
                        ComposeMail(oItem.iItemId, eMailType, eLang, iEntityId, out sMailSubject, out sMailBody,
                                    out sAttachFiles);
                        sDebug += "\n Step 8 ";
                        try
                        {
                            if (!string.IsNullOrEmpty(sMailSubject))
                            {
                                sDebug += "\n Step 9 ";
                                string sAttachPics;

                                if (eMailType == eMailType_t.FreeTextMail)
                                {
                                    bool bFreetxt_PicNoText = false;
                                    try
                                    {
                                        // Read per item; a missing or unparsable value leaves
                                        // false and selects the MyGreetPicPath parameter instead
                                        // of the FreeTextMail picture.
                                        bFreetxt_PicNoText = Convert.ToBoolean(_mdb.GetParam(oItem.iItemId, "bFreetxt_PicNoText"));
                                    }
                                    catch { }

                                    if (bFreetxt_PicNoText)
                                    {
                                        string sSubject = "";
                                        string sText = "";
                                        string sAttachPics2 = "";
                                        string sAttachFile = "";
                                        // The fifth value from FreeTextMail is used as the inline
                                        // picture; ComposeMail takes the fourth value as the file
                                        // attachment, so the two calls split its results between
                                        // picture and attachment.
                                        _mdb.FreeTextMail(oItem.iItemId, ref sSubject, ref sText, ref sAttachPics2, ref sAttachFile);
                                        sAttachPics = sAttachFile;
                                    }
                                    else
                                    {
                                        // Free-text mails without the flag use the per-type key
                                        // MyGreetPicPath_{type} regardless of language.
                                        sAttachPics = _mdb.GetParamLong(oItem.iItemId,
                                        "MyGreetPicPath_" + Convert.ToInt32(eMailType));
                                    }
                                }
                                else if (Convert.ToInt32(eLang) == 0)
                                {
                                    sAttachPics = _mdb.GetParamLong(oItem.iItemId,
                                        "MyGreetPicPath_" + Convert.ToInt32(eMailType));
                                }
                                else
                                {
                                    sAttachPics = _mdb.GetParamLong(oItem.iItemId, "MyGreetPicPath_" +
                                                                    Convert.ToInt32(eLang) + "_" +
                                                                    Convert.ToInt32(eMailType));
                                }

                                // With no configured picture, falls back to Greet_{type}.jpg in
                                // the token's images directory, e.g. type 2 gives Greet_2.jpg;
                                // sImagesDir must end with a path separator for the join to work.
                                if (sAttachPics == null || sAttachPics.Length == 0)
                                {
                                    sAttachPics = _Settings.Token.sImagesDir + "Greet_" +
                                                  Convert.ToInt16(eMailType) + ".jpg";
                                }

                                sDebug += "\n Step 10 ";
                                string sRes = "";
                                bool bSendormailViaOutlook = false;
                                try
                                {
                                    // The global parameter must equal true.ToString(), that is
                                    // "True", exactly and case-sensitively; any other value or a
                                    // lookup error keeps the SMTP route.
                                    bSendormailViaOutlook = _mdb.GetParam(
                                        "SendMailViaOutlook") == true.ToString();
                                }
                                catch
                                {
                                }

                                if (bSendormailViaOutlook)
                                {
                                    sDebug += "\n Step 12 ";
                                    EZMiscForms.COutlookMail oOLMail = new EZMiscForms.COutlookMail();
                                    // On Outlook success every row counts as sent, so one "1;" is
                                    // built per row to match the shape SendMails returns; on
                                    // failure sRes stays empty and no row is marked.
                                    if (oOLMail.SendViaOutlook(_mdb.sEmailAdd(oItem.iMailItemId), "", sEmailTo_List,
                                        sMailSubject, sMailBody, sAttachPics, sAttachFiles))
                                    {
                                        sRes = "";
                                        for (int i1 = 0; i1 < m_Table.Rows.Count; i1++)
                                        {
                                            sRes += "1;";
                                        }
                                    }
                                }
                                else
                                {
                                    sDebug += "\n Step 13 ";
                                    // SendMails returns one "1;" or "0;" per list entry, or an
                                    // empty string when the message could not be built or the
                                    // whole send failed.
                                    sRes = SendMails(oItem.iItemId, oItem.iMailItemId, _sSMTPServer, sEmailTo_List, sMailSubject, sMailBody,
                                        sAttachPics, sAttachFiles, eMailType, eLang);
                                }

                                sDebug += "\n Step 14 ";
                                // Results are matched to rows by position: entry j belongs to row
                                // j because the list was built from the same table in the same
                                // order. For example, "1;0;" splits to "1", "0" and "", so only
                                // row 0 is marked.
                                if (sRes.Length > 0)
                                {
                                    var split = sRes.Split(Convert.ToChar(";"));
                                    for (int j = 0; j < m_Table.Rows.Count; j++)
                                    {
                                        var Dr = m_Table.Rows[j];
                                        // The row's iId column is the key UpdMailSent matches
                                        // against the order id or the client id, depending on the
                                        // mail type.
                                        iOrderId = Convert.ToInt32(Dr["iId"]);

                                        if (split[j] == "1")
                                        {
                                            // The row's address goes along so that free-text and
                                            // holiday updates can also match clients by address.
                                            string sEMail_ActuallyFrom = Dr["sEMailAdd"].ToString();
                                            UpdMailSent(Convert.ToInt16(Dr["iItemId"]), iOrderId, eMailType,
                                                sEMail_ActuallyFrom);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            CLogger.LogErr("SendOneMail:" + sDebug, ex);
                        }

                        // Resets the monitor to the general SendMails caption with type Last;
                        // unlike the first display call it is not wrapped, so an error here
                        // reaches the outer handler.
                        Frm.DisplaySendMailMonitor(_mdb.Translate("SendMails", _Settings.Token.eLang), "", "", eMailType_t.Last);
                    }
                }
                // The flag is cleared only when a call finds no unsent rows, so the call after the
                // last item has been sent is the one that ends the run.
                if (dsEMail.Tables[0].Rows.Count == 0)
                    _Settings.bSendGreetingMails = false;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("Send One Mail" + sDebug, ex);
            }
            return true;
        }


        /// <summary>
        /// Records a send by setting the column that matches the mail type. Welcome and ByeBye set
        /// order flags keyed by order id with iLineType 0. Birthday and WeddingAnniversary set
        /// client dates keyed by client id. FreeTextMail, ZevChodesh and EveryDaySales_x update
        /// client rows matched by id or address. Any other type leaves sSQL empty, and that empty
        /// text is still passed to ExecuteSQL. Values are concatenated into the statement, and
        /// single quotes in the address are doubled to keep the literal intact.
        /// </summary>
        private void UpdMailSent(short iItemId, int iId, eMailType_t eMailType, string sEMailAdd)
        {
            string sSQL = "";
            switch (eMailType)
            {
                case eMailType_t.Welcome:
                    sSQL = "UPDATE Orders SET bWelcomeMail = 1 WHERE iItemId = " + iItemId +
                           " and iLineType = 0 and iOrderId = " + iId;
                    break;
                case eMailType_t.ByeBye:
                    sSQL = "UPDATE Orders SET bByeByeMail = 1 WHERE iItemId = " + iItemId +
                           " and iLineType = 0 and iOrderId = " + iId;
                    break;
                case eMailType_t.Birthday:
                    // Dates are stored as yyyy-MM-dd text; the free-text case below also stores
                    // hours and minutes.
                    sSQL = "UPDATE Clients SET dtBirthMail = '" + dt.Now().ToString("yyyy-MM-dd") +
                           "' WHERE iItemId = " + iItemId + " and iClientId = " + iId;
                    break;
                case eMailType_t.WeddingAnniversary:
                    sSQL = "UPDATE Clients SET dtMarriageMail = '" + dt.Now().ToString("yyyy-MM-dd") +
                           "' WHERE iItemId = " + iItemId + " and iClientId = " + iId;
                    break;
                case eMailType_t.FreeTextMail:
                    // Matching on address as well marks every client row of the item with that
                    // address, not only the row with the given id.
                    sSQL = "UPDATE Clients SET bFreeTextMail = 1, dtLast_FreeTextMail = '" +
                           DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "' WHERE iItemId = " + iItemId +
                           " and (iClientId = " + iId + " OR sEMailAdd = '" + sEMailAdd.Replace("'", "''") + "')";
                    break;
                // ZevChodesh falls through to EveryDaySales_x, so both types set dtHolidayMail
                // with the same statement.
                case eMailType_t.ZevChodesh:
                case eMailType_t.EveryDaySales_x:
                    sSQL = "UPDATE Clients SET dtHolidayMail = '" + dt.Now().ToString("yyyy-MM-dd") +
                           "' WHERE iItemId = " + iItemId + " and (iClientId = " + iId +
                           " OR sEMailAdd = '" + sEMailAdd.Replace("'", "''") + "')";
                    break;
            }

            _mdb.ExecuteSQL(sSQL);
        }


        /// <summary>
        /// Builds subject, HTML body and attachment list for one mail type. Free-text mails take
        /// their parts from FreeTextMail, and MishloachMano uses one stored message as both subject
        /// and text. Every other type builds a regards block from item parameters. All paths then
        /// replace the sItemName, sCityName and sTel placeholders with item data. The result is
        /// true whenever the method returns; errors in the shared lookups at the end are not caught
        /// here.
        /// </summary>
        public bool ComposeMail(short iItemId, eMailType_t eMailType, eLang_t eLang,
                                       int iEntityId, out string sMailSubject, out string sMailBody, out string sAttachFiles)
        {
            if (eMailType == eMailType_t.FreeTextMail)
            {
                string sSubject = "";
                string sRegards = "";
                string sAttachFile = "";
                string sPicFile = "";
                // Chooses the greeting template over the free-text template; a missing or
                // unparsable parameter leaves false.
                bool bFreetxt_PicNoText = false;

                try
                {
                    bFreetxt_PicNoText = Convert.ToBoolean(_mdb.GetParam(iItemId, "bFreetxt_PicNoText"));
                }
                catch { }

                _mdb.FreeTextMail(iItemId, ref sSubject, ref sRegards, ref sAttachFile, ref sPicFile);
                sMailSubject = sSubject;
                
                if (!bFreetxt_PicNoText)
                {
                    // The free-text template is rendered in the token's language rather than the
                    // mail's eLang, and its text direction is left unchanged.
                    sMailBody = EZMiscForms.CWasMisc.InnerHTML("FreeTextMailBody.htm", _mdb, _Settings.Token, _Settings.Token.eLang);
                    sMailBody = sMailBody.Replace("@Subject", sSubject);
                    sMailBody = sMailBody.Replace("@sText", sRegards);
                }
                else
                {
                    sMailBody = EZMiscForms.CWasMisc.InnerHTML("GreetingMail.htm", _mdb, _Settings.Token, eLang);
                    sMailBody = sMailBody.Replace("@Subject", sSubject);
                    // The template is written right-to-left; for any language other than Heb the
                    // attribute is flipped by plain text replacement, which only works if the
                    // template spells it exactly dir='rtl'.
                    if (eLang != eLang_t.Heb)
                        sMailBody = sMailBody.Replace("dir='rtl'", "dir='ltr'");
                    sMailBody = sMailBody.Replace("@Regards", sRegards);
                }
                // The fourth FreeTextMail value becomes the attachment and the fifth is ignored
                // here; SendOneMail reads the fifth as the picture.
                sAttachFiles = sAttachFile;
            }
            else if (eMailType == eMailType_t.MishloachMano)
            {
                string sSubject = "";

                sMailBody = EZMiscForms.CWasMisc.InnerHTML("FreeTextMailBody.htm", _mdb, _Settings.Token, _Settings.Token.eLang);
                // The same stored message fills the subject and both the @Subject and @sText
                // slots, and no file is attached.
                sMailSubject = _mdb.Msg(28, _Settings.Token.eLang);
                sSubject = sMailSubject;
                sMailBody = sMailBody.Replace("@Subject", sSubject);
                sMailBody = sMailBody.Replace("@sText", sSubject);

                sAttachFiles = "";
            }
            else
            {
                string sGreeting = "", sRemarks = "";

                // Per-entity remarks come first. For entity 5, a Welcome mail reads
                // WelcomeRoomRem5 in the mail's language, turns CRLF into <br /> and adds two
                // breaks after it. A ByeBye mail reads ByeByeAgentRem5 without the CRLF
                // conversion.
                if (iEntityId > 0)
                {
                    if (eMailType == eMailType_t.Welcome)
                    {
                        int j = iEntityId;
                        sRemarks = _mdb.GetParamLong(iItemId, "WelcomeRoomRem" + j, eLang);
                        if (sRemarks == null)
                            sRemarks = "";
                        sRemarks = sRemarks.Replace("\r\n", "<br />");
                        if (sRemarks.Length > 0) sGreeting += sRemarks + "<br /><br />";
                    }
                    else if (eMailType == eMailType_t.ByeBye)
                    {
                        int j = iEntityId;
                        sRemarks = _mdb.GetParamLong(iItemId, "ByeByeAgentRem" + j, eLang);
                        if (sRemarks == null)
                            sRemarks = "";
                        if (sRemarks.Length > 0) sGreeting += sRemarks + "<br /><br />";
                    }
                }

                try
                {
                    // The regards line uses the key Greetings_Regards_Line_{type} for Heb and
                    // Greetings_Regards_Line_{lang}_{type} otherwise, e.g. language 1 and type 4
                    // read Greetings_Regards_Line_1_4.
                    if (eLang == eLang_t.Heb)
                        sGreeting += _mdb.GetParamLong(iItemId, "Greetings_Regards_Line_" +
                                                          Convert.ToInt32(eMailType));
                    else
                        sGreeting += _mdb.GetParamLong(iItemId, "Greetings_Regards_Line_" +
                                                          Convert.ToInt32(eLang) + "_" +
                                                          Convert.ToInt32(eMailType));
                    if (sGreeting == null)
                        sGreeting = "";
                    // When the combined text is exactly 500 characters, a continuation is read
                    // from the matching Greetings_Regards_Line_B_ key and appended; any other
                    // length skips the second read.
                    if (sGreeting.Length == 500)
                    {
                        string sGreet1 = "";

                        if (eLang == eLang_t.Heb)
                            sGreet1 += _mdb.GetParamLong(iItemId, "Greetings_Regards_Line_B_" +
                                                             Convert.ToInt32(eMailType));
                        else
                            sGreet1 += _mdb.GetParamLong(iItemId, "Greetings_Regards_Line_B_" +
                                                              Convert.ToInt32(eLang) + "_" +
                                                              Convert.ToInt32(eMailType), eLang);
                        if (sGreet1 == null)
                            sGreet1 = "";

                        sGreeting += sGreet1;
                    }
                }
                catch
                {
                    // On a lookup error the text gathered so far, including any remarks, is kept.
                    sGreeting = sGreeting ?? "";
                }

                // With no remarks and no configured regards, the translated BestRegards text fills
                // the @Regards slot.
                if (sGreeting.Length == 0)
                    sGreeting = _mdb.Translate("BestRegards", eLang);

                sMailBody = EZMiscForms.CWasMisc.InnerHTML("GreetingMail.htm", _mdb, _Settings.Token, eLang);
                if (eLang != eLang_t.Heb)
                    sMailBody = sMailBody.Replace("dir='rtl'", "dir='ltr'");
                sMailBody = sMailBody.Replace("@Regards", sGreeting);

                // The subject is the translation of the enum name, e.g. type Birthday is looked up
                // as "Birthday" in eLang.
                sMailSubject = _mdb.Translate(eMailType.ToString(), eLang);

                // The attachment key follows the same Heb and other-language pattern as the
                // regards line; trimming means a value of only spaces yields no attachment.
                if (eLang == eLang_t.Heb)
                    sAttachFiles = _mdb.GetParamLong(iItemId, "Greetings_AttachFile_" +
                                                     Convert.ToInt32(eMailType));
                else
                    sAttachFiles = _mdb.GetParamLong(iItemId, "Greetings_AttachFile_" +
                                                     Convert.ToInt32(eLang) +
                                                     "_" + Convert.ToInt32(eMailType));

                if (sAttachFiles == null)
                    sAttachFiles = "";
                sAttachFiles = sAttachFiles.Trim();
            }

            // The placeholders are plain substrings, so any other occurrence of sItemName,
            // sCityName or sTel in the template text is replaced as well.
            sMailBody = sMailBody.Replace("sItemName", _mdb.ItemName(iItemId, eLang));
            sMailBody = sMailBody.Replace("sCityName", _mdb.CityName(iItemId, eLang));

            var sItemTels = _mdb.ItemTels(iItemId);
            _mdb.sEmailAdd(_Settings.Token.GetItem(iItemId).iMailItemId);
            var sWebSite = _mdb.sWebSite(iItemId);
            // Overrides the address from sWebSite with the CResTermsSettings WebSiteAddress_8
            // value when that lookup succeeds; any exception, including from the cast or the
            // index, keeps the earlier value.
            try
            {
                EZResMgr.MyClasses.CResTermsSettings oResTermsSettings = new EZResMgr.MyClasses.CResTermsSettings(_Settings.Token, _mdb, null);
                oResTermsSettings.Fill(iItemId);
                sWebSite = ((CResTermsSetting_WebSiteAddress)oResTermsSettings.GetValues(iItemId, 0, _Settings.Token.GetItem(iItemId).iParentItemId, 0,
                                                       eResTermsSettings_LineType_t.WebSiteAddress_8, 0,
                                                       eOrderLineType_t.All_MinusOne, false, false, false, false)[
                                                           0]).sValue;
            }
            catch { }

            if (sWebSite != null && sWebSite.Length > 0)
                sItemTels += "<br /><a href='http://" + sWebSite.Replace("http://", "") + "'>" + sWebSite + "</a>";
            sMailBody = sMailBody.Replace("sTel", sItemTels);

            return true;
        }

        /// <summary>
        /// Each public single-recipient overload re-reads SMTPServer for the token's mail item,
        /// sends from the current _sEmailFrom and passes empty strings for the parts it does not
        /// take.
        /// </summary>
        public eSendMailStatus_t SendMail(string sEmailTo, eLang_t eLang, string sMailSubject,
                                                 string sMailBody, eMailType_t eMailType)
        {
            _sSMTPServer = _mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");
            return SendMail(_sSMTPServer, _sEmailFrom, sEmailTo, eLang, sMailSubject, sMailBody, "", "", eMailType);
        }

        /// <summary>
        /// Adds inline pictures and file attachments, each as a semicolon-separated list of paths.
        /// </summary>
        public eSendMailStatus_t SendMail(string sEmailTo, eLang_t eLang, string sMailSubject,
                                        string sMailBody, string sAttachPics, string sAttachFile, eMailType_t eMailType)
        {
            _sSMTPServer = _mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");
            return SendMail(_sSMTPServer, _sEmailFrom, sEmailTo, eLang, sMailSubject, sMailBody, sAttachPics, sAttachFile, eMailType);
        }

        /// <summary>
        /// Adds a CC address, with no plain-text part; sCC is forwarded as given.
        /// </summary>
        public eSendMailStatus_t SendMail(string sEmailTo, eLang_t eLang, string sMailSubject,
                                      string sMailBody, string sAttachPics, string sAttachFile, eMailType_t eMailType, string sCC)
        {
            _sSMTPServer = _mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");
            return SendMail(_sSMTPServer, _sEmailFrom, sEmailTo, eLang, sMailSubject, sMailBody,"", sAttachPics, sAttachFile, eMailType, sCC);
        }

        /// <summary>
        /// Adds a plain-text alternative next to the HTML body and sends no CC.
        /// </summary>
        public eSendMailStatus_t SendMail(string sEmailTo, eLang_t eLang, string sMailSubject,
                                          string sMailBody, string sPlainTextBody, string sAttachPics, string sAttachFile, eMailType_t eMailType)
        {
            _sSMTPServer = _mdb.GetParam(_Settings.Token.iMailItemId, "SMTPServer");
            return SendMail(_sSMTPServer, _sEmailFrom, sEmailTo, eLang, sMailSubject, sMailBody, sPlainTextBody, sAttachPics, sAttachFile, eMailType, "");
        }

        /// <summary>
        /// Forwards to the worker with an empty plain-text body and an empty CC.
        /// </summary>
        private eSendMailStatus_t SendMail(string sSMTPServer, string sEmailFrom, string sEmailTo, eLang_t eLang,
                                          string sMailSubject, string sMailBody, string sAttachPics, string sAttachFiles, eMailType_t eMailType)
        {
            string sPlainTextBody = "";
            return SendMail(sSMTPServer, sEmailFrom, sEmailTo, eLang, sMailSubject, sMailBody, sPlainTextBody, sAttachPics, sAttachFiles, eMailType, "");
        }

        /// <summary>
        /// Sends one message to one address and returns its status. SendMailViaOutlook is not
        /// consulted here. SendMailViaMidalia switches host, sender and credentials from the item's
        /// parameters to the EzSmtp account. A build failure returns Faild or FaildNoEmail without
        /// writing a send log. A send failure is logged and returned as Faild unless a fallback
        /// attempt succeeds.
        /// </summary>
        private eSendMailStatus_t SendMail(string sSMTPServer, string sEmailFrom, string sEmailTo, eLang_t eLang,
                            string sMailSubject, string sMailBody, string sPlainTextBody, string sAttachPics, string sAttachFiles, eMailType_t eMailType, string sCC)
        {
            bool bSendMailViaMidalia = false;
            try
            {
                // Compared case-insensitively with "true"; a missing parameter makes ToLower
                // throw, and that, like any lookup error, falls back to the item's own SMTP
                // settings.
                bSendMailViaMidalia = _Settings.mdb.GetParam("SendMailViaMidalia").ToLower() == "true";
            }
            catch
            {
                bSendMailViaMidalia = false;
            }

            MailAddress msgFrom;
            MailAddress msgTo;
            MailMessage msgMail;
            SmtpClient sc;
            eSendMailStatus_t eRes;

            EZdb.ezgocoil.EzSmtp oSmptp = null;
            try
            {
                if (bSendMailViaMidalia)
                {
                    // The account is loaded first because on this route the sender address comes
                    // from its SmtpUser.
                    oSmptp = EZMiscForms.CMailing.EzSmtp(_Settings.Token, 2);
                }

                // RennorexReview mails show the bare address, or the account's SmtpFrom, as the
                // sender name and are sent as plain text; every other type shows the item name of
                // the token's mail item and is sent as HTML.
                if (eMailType != eMailType_t.RennorexReview)
                {
                    if (!bSendMailViaMidalia)
                    {
                        msgFrom = new MailAddress(sEmailFrom, _mdb.ItemName(_Settings.Token.iMailItemId, eLang), System.Text.Encoding.UTF8);
                    }
                    else
                    {
                        msgFrom = new MailAddress(oSmptp.SmtpUser, _mdb.ItemName(_Settings.Token.iMailItemId, eLang), System.Text.Encoding.UTF8);
                    }
                }
                else
                {
                    if (!bSendMailViaMidalia)
                    {
                        msgFrom = new MailAddress(sEmailFrom, sEmailFrom, System.Text.Encoding.UTF8);
                    }
                    else
                    {
                        msgFrom = new MailAddress(oSmptp.SmtpUser, oSmptp.SmtpFrom, System.Text.Encoding.UTF8);
                    }
                }

                // The recipient's display name is the address itself; an address MailAddress
                // cannot parse throws into the build handler and returns Faild.
                msgTo = new MailAddress(sEmailTo, sEmailTo, System.Text.Encoding.UTF8);
                msgMail = new MailMessage(msgFrom, msgTo);
                if (eMailType != eMailType_t.RennorexReview)
                {
                    msgMail.IsBodyHtml = true;
                }
                msgMail.BodyEncoding = System.Text.Encoding.UTF8;
                msgMail.SubjectEncoding = System.Text.Encoding.UTF8;

                msgMail.Subject = sMailSubject;
                // An empty sCC adds no copy; a null sCC throws on Length and is reported as a
                // build failure.
                if (sCC.Length > 0)
                {
                    MailAddress oMail = new MailAddress(sCC, sCC, System.Text.Encoding.UTF8);
                    msgMail.CC.Add(oMail);
                }
                if (!bSendMailViaMidalia)
                {
                    // SmtpClient.Timeout is in milliseconds, so each send attempt may wait up to
                    // three minutes.
                    sc = new SmtpClient(sSMTPServer)
                    {
                        Timeout = 180000
                    };
                }
                else
                {
                    sc = new SmtpClient(oSmptp.SmtpHost)
                    {
                        Timeout = 180000
                    };
                }

                System.Net.Mail.AlternateView oPlainView = null;
                // The plain-text view is created here but only added further down, ahead of the
                // HTML view, so the HTML view comes last among the alternatives.
                if (sPlainTextBody.Length > 0)
                {
                    oPlainView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(sPlainTextBody, System.Text.Encoding.UTF8, "text/plain");
                }

                // The HTML body is carried only as this text/html view; the Body property itself
                // is never set.
                System.Net.Mail.AlternateView avHTML = System.Net.Mail.AlternateView.CreateAlternateViewFromString(sMailBody, System.Text.Encoding.UTF8, "text/html");

                // Each picture in the list is linked into the HTML view with content ids cid0,
                // cid1 and so on in list order, so the template must use those ids. One unreadable
                // file, or an empty entry such as one left by a trailing semicolon, fails the
                // whole send with Faild.
                sAttachPics = sAttachPics.Trim();
                if (sAttachPics.Length > 0)
                {
                    var aAttachPics = sAttachPics.Split(Convert.ToChar(";"));
                    try
                    {
                        for (int z = 0; z < aAttachPics.Length; z++)
                        {
                            LinkedResource removePathFile = new LinkedResource(aAttachPics[z], "image/jpeg");
                            removePathFile.ContentId = "cid" + z;
                            removePathFile.TransferEncoding = TransferEncoding.Base64;

                            avHTML.LinkedResources.Add(removePathFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("SendMail.sAttachFile.Length>0 sAttachPics: " + sAttachPics, ex);
                        return eSendMailStatus_t.Faild;
                    }
                }
                // Empty entries are skipped here, so "a.pdf;;b.pdf;" attaches two files; a file
                // that cannot be opened ends the send with FaildNoEmail.
                sAttachFiles = sAttachFiles.Trim();
                if (sAttachFiles.Length > 0)
                {
                    var aAttachFiles = sAttachFiles.Split(Convert.ToChar(";"));

                    for (int zz = 0; zz < aAttachFiles.Length; zz++)
                    {
                        try
                        {
                            var sAttachFile = aAttachFiles[zz];
                            if (sAttachFile.Length > 0)
                            {
                                System.Net.Mail.Attachment removeFilePath = new System.Net.Mail.Attachment(sAttachFile, System.Net.Mime.MediaTypeNames.Application.Octet);
                                msgMail.Attachments.Add(removeFilePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            CLogger.LogErr("SendMail.sAttachFile.Length>0 sAttachFile: " + aAttachFiles[zz], ex);
                            return eSendMailStatus_t.FaildNoEmail;
                        }
                    }
                }

                if (sPlainTextBody.Length > 0)
                {
                    msgMail.AlternateViews.Add(oPlainView);
                }


                // For RennorexReview the HTML view is left out and the same body is added as a
                // text/plain view, after any separate plain-text view.
                if (eMailType != eMailType_t.RennorexReview)
                {
                    msgMail.AlternateViews.Add(avHTML);
                }
                else
                {
                    oPlainView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(sMailBody, System.Text.Encoding.UTF8, "text/plain");
                    msgMail.AlternateViews.Add(oPlainView);
                }
            }
            catch (Exception ex)
            {
                // The log records server, sender, recipient, subject, full body and both
                // attachment lists for the failed build.
                CLogger.LogErr("SendMail.BuildMailBody" +
                    " - sSMTPServer: " + sSMTPServer +
                    "; sEmailFrom: " + sEmailFrom +
                    "; sEmailTo: " + sEmailTo +
                    "; sMailSubject: " + sMailSubject +
                    "; sMailBody: " + sMailBody +
                    "; sAttachPics: " + sAttachPics +
                    "; sAttachFiles:" + sAttachFiles, ex);
                return eSendMailStatus_t.Faild;
            }

            bool bEnableSSL = false;
            int iSmtpPort = 0;
            // The item route reads user name, password, bEnableSSL and iSmtpPort; bEnableSSL is
            // converted without a guard, so a value that is not boolean text throws out of the
            // method.
            if (!bSendMailViaMidalia)
            {
                _sMailUsrName = _mdb.GetParam(_Settings.Token.iMailItemId, "sMailUsrName");
                if (_sMailUsrName == "undefined")
                    _sMailUsrName = "";

                _sMailPwd = new EZMiscForms.ItemParams { Mdb = _mdb, Token = _Settings.Token }.sMailPwd;

                bEnableSSL = Convert.ToBoolean(_mdb.GetParam(_Settings.Token.iMailItemId, "bEnableSSL"));

                try { iSmtpPort = Convert.ToInt32(_mdb.GetParam(_Settings.Token.iMailItemId, "iSmtpPort")); }
                catch { iSmtpPort = 0; }
            }
            else
            {
                // On the EzSmtp route only the user name comes from the account, and _sMailPwd
                // keeps whatever an earlier item-route send left in it.
                _sMailUsrName = oSmptp.SmtpUser;
            }

            // The authenticated branch needs both a non-empty user name and a non-empty password;
            // otherwise the else branch is used, which still applies the EzSmtp account when one
            // was loaded.
            if (_sMailUsrName != null && _sMailPwd != null && _sMailUsrName.Length > 0 && _sMailPwd.Length > 0)
            {
                try
                {
                    if (bSendMailViaMidalia)
                    {
                        // On this route credentials, SSL and the trusted-user flag all come from
                        // the account, and the item's port parameter is not applied.
                        sc.UseDefaultCredentials = oSmptp.SmtpTrustedUser;
                        sc.EnableSsl = oSmptp.EnableSsl;
                        sc.Credentials = new System.Net.NetworkCredential(oSmptp.SmtpUser, oSmptp.SmtpPassword);
                    }
                    else
                    {
                        sc.UseDefaultCredentials = false;
                        sc.EnableSsl = bEnableSSL;
                        // A port of 0, or one that failed to parse, keeps the SmtpClient default
                        // port.
                        if (iSmtpPort > 0)
                        {
                            sc.Port = iSmtpPort;
                        }
                        sc.Credentials = new System.Net.NetworkCredential(_sMailUsrName, _sMailPwd);
                    }
                    sc.Send(msgMail);
                    eRes = eSendMailStatus_t.Success;
                }
                catch (SmtpFailedRecipientException ex)
                {
                    CLogger.LogErr("SendMail.Faild_10: RecipientException: sEmailTo:" + sEmailTo + " sSMTPServer: " + sSMTPServer + ", Will Tty Other Way", ex);
                    try
                    {
                        sc.UseDefaultCredentials = true;
                        sc.Send(msgMail);
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (Exception ex1)
                    {
                        CLogger.LogErr("SendMail.Faild_11: sEmailTo:" + sEmailTo + " sSMTPServer: " + sSMTPServer + " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, ex1);
                        eRes = eSendMailStatus_t.Faild;
                    }
                }
                catch (Exception ex)
                {
                    // Walks the InnerException chain so that nested causes appear in full in the
                    // log text.
                    var exception = ex;
                    string sErrMessages = string.Empty;
                    while (exception != null)
                    {
                        sErrMessages += exception.ToString();
                        exception = exception.InnerException;
                    }
                    CLogger.LogErr("SendMail.Faild_12: sEmailTo:" + sEmailTo + " sSMTPServer: " + sSMTPServer +
                                               " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody + "\n" +
                                               sErrMessages, ex);
                    eRes = eSendMailStatus_t.Faild;
                }
                finally
                {
                    // The message is disposed after the attempt in every outcome, which also
                    // releases the picture and attachment files it opened.
                    msgMail.Dispose();
                }
            }
            else
            {
                // The unauthenticated branch sends anonymously, or with the EzSmtp account when
                // one was loaded. After a general failure it tries once more with the default
                // network credentials and reports Success only if that attempt works.
                try
                {
                    if (oSmptp != null)
                    {
                        sc.UseDefaultCredentials = oSmptp.SmtpTrustedUser;
                        sc.EnableSsl = oSmptp.EnableSsl;
                        sc.Credentials = new System.Net.NetworkCredential(oSmptp.SmtpUser, oSmptp.SmtpPassword);
                    }
                    sc.Send(msgMail);
                    eRes = eSendMailStatus_t.Success;
                }
                catch (SmtpFailedRecipientException ex)
                {
                    CLogger.LogErr("SendMail.Faild_20: RecipientException: sEmailTo:" + sEmailTo + " sSMTPServer: " + sSMTPServer + ", Will Try in Other Way", ex);
                    eRes = eSendMailStatus_t.Faild;
                }
                catch (Exception ex)
                {
                    CLogger.LogErr("SendMail.Faild_21: sEmailTo:" + sEmailTo + " sSMTPServer: " + sSMTPServer +
                                               " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, ex);
                    eRes = eSendMailStatus_t.Faild;
                    try
                    {
                        sc.UseDefaultCredentials = false;
                        sc.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        sc.Send(msgMail);
                        eRes = eSendMailStatus_t.Success;
                        // A successful last try is written through LogErr, so it appears alongside
                        // the error that preceded it.
                        CLogger.LogErr("SendMail.Success - Last Try for Test:");
                    }
                    catch (Exception ex1)
                    {
                        CLogger.LogErr("SendMail.Faild_Last Try for Test: sEmailTo:" + sEmailTo + " sSMTPServer: " + sSMTPServer + " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, ex1);
                    }
                }
                finally
                {
                    msgMail.Dispose();
                }
            }
            // The send is logged against the token's mail item, whichever item the mail was for;
            // build failures return earlier and are not logged here.
            _mdb.LogMailSend(_Settings.Token, _Settings.Token.iMailItemId, 0, sEmailTo, eMailType, 0, eRes);
            return eRes;
        }

        /// <summary>
        /// Sends a fixed test message through the EzSmtp account requested with argument 1 and
        /// returns true on success. On failure it logs the error and shows its message in a message
        /// box, so it must run where a window can be displayed.
        /// </summary>
        public bool SendSimpleCheckMail(short iItemId)
        {
            var msgFrom = new MailAddress("checks@mail.example");
            var msgTo = new MailAddress("webmaster@mail.example");
            var msgMail = new MailMessage(msgFrom, msgTo);
            msgMail.Subject = "Hello From - " + iItemId;
            msgMail.Body = "Body";
            try
            {

                var oSmptp = EZMiscForms.CMailing.EzSmtp(_Settings.Token, 1);

                var sc = new SmtpClient(oSmptp.SmtpHost)
                {
                    Timeout = 180000,
                    UseDefaultCredentials = oSmptp.SmtpTrustedUser,
                    Credentials = new System.Net.NetworkCredential(oSmptp.SmtpUser, oSmptp.SmtpPassword)
                };
                sc.Send(msgMail);

                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("SendSimpleCheckMail", ex);
                System.Windows.Forms.MessageBox.Show(ex.Message);

            }
            return false;
        }


        /// <summary>
        /// Uses the current _sEmailFrom as sender; SendOneMail sets that field to the item's
        /// address just before calling this.
        /// </summary>
        public string SendMails(short iItemId, short iMailItemId, string sSMTPServer, string sEmailTo_List, string sMailSubject,
                                       string sMailBody, string sAttachPics, string sAttachFiles, eMailType_t eMailType, eLang_t eLang)
        {
            return SendMails(iItemId, iMailItemId, sSMTPServer, _sEmailFrom, sEmailTo_List, sMailSubject, sMailBody, sAttachPics, sAttachFiles, eMailType, eLang);
        }

        /// <summary>
        /// Sends one message to a semicolon-separated list and returns one flag per entry: "1;" for
        /// accepted and "0;" for rejected. For example, three addresses with the second rejected
        /// give "1;0;1;". With several addresses the sender goes in To and the recipients in Bcc,
        /// hiding them from one another. A failed build or a failed whole send returns an empty
        /// string. Each returned flag is also written with LogMailSend against iItemId.
        /// </summary>
        public string SendMails(short iItemId, short iMailItemId, string sSMTPServer, string sEmailFrom, string sEmailTo_List, string sMailSubject,
                                string sMailBody, string sAttachPics, string sAttachFiles, eMailType_t eMailType, eLang_t eLang)
        {
            bool bSendMailViaMidalia = false;
            try
            {
                // Unlike the single-recipient worker, this flag is read for iMailItemId rather
                // than globally.
                bSendMailViaMidalia = _Settings.mdb.GetParam(iMailItemId, "SendMailViaMidalia").ToLower() == "true";
            }
            catch
            {
                bSendMailViaMidalia = false;
            }

            // When this is "True" the message is still built, but it is handed to Outlook and file
            // attachments are not added to the SMTP message.
            var bSendormailViaOutlook = _mdb.GetParam("SendMailViaOutlook") == true.ToString();

            MailAddress msgFrom;
            // aMailSentFlag grows in step with aEmailTo, one entry per address whether valid or
            // not, so index j in both lists refers to the same recipient.
            var aEmailTo = sEmailTo_List.Split(Convert.ToChar(";"));
            var aMailSentFlag = new ArrayList();

            MailMessage msgMail;
            SmtpClient sc;

            EZdb.ezgocoil.EzSmtp oSmptp = null;
            try
            {
                if (bSendMailViaMidalia)
                {
                    oSmptp = EZMiscForms.CMailing.EzSmtp(_Settings.Token, 2);
                }

                if (!bSendMailViaMidalia)
                {
                    msgFrom = new MailAddress(sEmailFrom, _mdb.ItemName(iItemId, eLang), System.Text.Encoding.UTF8);
                }
                else
                {
                    msgFrom = new MailAddress(oSmptp.SmtpUser, _mdb.ItemName(iItemId, eLang), System.Text.Encoding.UTF8);
                }

                msgMail = new MailMessage();
                msgMail.From = msgFrom;
                if (aEmailTo.Length > 1)
                {
                    msgMail.To.Add(new MailAddress(sEmailFrom, sEmailFrom, System.Text.Encoding.UTF8));
                    for (int i = 0; i < aEmailTo.Length; i++)
                    {
                        try
                        {
                            // An address MailAddress cannot parse is flagged false and left out,
                            // and the remaining addresses still go out.
                            var msgTo = new MailAddress(aEmailTo[i], aEmailTo[i], System.Text.Encoding.UTF8);
                            msgMail.Bcc.Add(msgTo);
                            aMailSentFlag.Add(true);
                        }
                        catch
                        {
                            aMailSentFlag.Add(false);
                        }
                    }
                }
                else
                {
                    try
                    {
                        var msgTo = new MailAddress(aEmailTo[0], aEmailTo[0], System.Text.Encoding.UTF8);
                        msgMail.To.Add(msgTo);
                        aMailSentFlag.Add(true);
                    }
                    catch
                    {
                        aMailSentFlag.Add(false);
                    }
                }
                msgMail.BodyEncoding = System.Text.Encoding.UTF8;

                if (!bSendMailViaMidalia)
                {
                    sc = new SmtpClient(sSMTPServer)
                    {
                        Timeout = 180000
                    };
                }
                else
                {
                    sc = new SmtpClient(oSmptp.SmtpHost)
                    {
                        Timeout = 180000
                    };
                }
                msgMail.Subject = sMailSubject;
                msgMail.SubjectEncoding = System.Text.Encoding.UTF8;
                msgMail.IsBodyHtml = true;

                System.Net.Mail.AlternateView avHTML = System.Net.Mail.AlternateView.CreateAlternateViewFromString(sMailBody, System.Text.Encoding.UTF8, "text/html");

                // Only one picture path is supported here, and it always gets content id cid0; a
                // load error abandons the whole batch with an empty result.
                if (sAttachPics.Length > 0)
                {
                    try
                    {
                        System.Net.Mail.LinkedResource removePathFile = new System.Net.Mail.LinkedResource(sAttachPics, "image/jpeg");
                        removePathFile.ContentId = "cid0";
                        removePathFile.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;

                        avHTML.LinkedResources.Add(removePathFile);
                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("SendMail.sAttachFile.Length>0 sAttachFile: " + sAttachPics, ex);
                        return "";
                    }
                }

                if (sAttachFiles.Length > 0 && !bSendormailViaOutlook)
                {
                    try
                    {
                        // sAttachFiles is treated as a single path here, not split into a list.
                        System.Net.Mail.Attachment removeFilePath = new System.Net.Mail.Attachment(sAttachFiles, System.Net.Mime.MediaTypeNames.Application.Octet);
                        msgMail.Attachments.Add(removeFilePath);
                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("SendMails.sAttachFile.Length>0 sAttachFile: " + sAttachFiles, ex);
                        return "";
                    }
                }
                msgMail.AlternateViews.Add(avHTML);
            }
            catch (Exception ex)
            {
                // Any other build error, such as an invalid sender address, also ends with an
                // empty result.
                CLogger.LogErr("SendMails.SendMails", ex);
                return "";
            }

            bool bEnableSSL = false;
            int iSmtpPort = 0;
            if (!bSendMailViaMidalia)
            {
                _sMailUsrName = _mdb.GetParam(iMailItemId, "sMailUsrName");
                if (_sMailUsrName == "undefined")
                    _sMailUsrName = "";

                _sMailPwd = new EZMiscForms.ItemParams { Mdb = _mdb, Token = _Settings.Token }.sMailPwd;

                bEnableSSL = Convert.ToBoolean(_mdb.GetParam(iMailItemId, "bEnableSSL"));

                try { iSmtpPort = Convert.ToInt32(_mdb.GetParam(iMailItemId, "iSmtpPort")); }
                catch { iSmtpPort = 0; }
            }
            else
            {
                _sMailUsrName = oSmptp.SmtpUser;
            }

            // Starts as Faild, so an Outlook send that returns false produces an empty result
            // string.
            eSendMailStatus_t eRes = eSendMailStatus_t.Faild;
            // The Outlook route sends the whole list in one call; on success the flags keep the
            // values set while the recipients were built.
            if (bSendormailViaOutlook)
            {
                EZMiscForms.COutlookMail oOLMail = new EZMiscForms.COutlookMail();
                string sTo = sEmailTo_List;
                if (oOLMail.SendViaOutlook(sEmailFrom, "", sTo, sMailSubject, sMailBody, sAttachPics, sAttachFiles))
                {
                    eRes = eSendMailStatus_t.Success;
                }
            }
            else
            {
                // The EzSmtp route always authenticates with its own account; the item route needs
                // both user name and password, otherwise the else branch sends with default
                // credentials.
                if (bSendMailViaMidalia || (_sMailUsrName != null && _sMailPwd != null && _sMailUsrName.Length > 0 && _sMailPwd.Length > 0))
                {
                    try
                    {
                        if (bSendMailViaMidalia)
                        {
                            sc.UseDefaultCredentials = oSmptp.SmtpTrustedUser;
                            sc.Credentials = new System.Net.NetworkCredential(oSmptp.SmtpUser, oSmptp.SmtpPassword);
                            sc.EnableSsl = oSmptp.EnableSsl;
                        }
                        else
                        {
                            sc.UseDefaultCredentials = false;
                            sc.Credentials = new System.Net.NetworkCredential(_sMailUsrName, _sMailPwd);
                            sc.EnableSsl = bEnableSSL;
                            if (iSmtpPort > 0)
                            {
                                sc.Port = iSmtpPort;
                            }
                        }
                        sc.Send(msgMail);
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (SmtpFailedRecipientsException exRecipientsException)
                    {
                        for (int i = 0; i < exRecipientsException.InnerExceptions.Length; i++)
                        {
                            var sFailed = exRecipientsException.InnerExceptions[i].FailedRecipient;
                            sFailed = sFailed.Replace("<", "");
                            sFailed = sFailed.Replace(">", "");
                            CLogger.LogErr(
                                "SendMail.Failed_31: RecipientsException sEmailTo:" + sFailed + " sSMTPServer: " + sSMTPServer +
                                " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, exRecipientsException);
                            for (int j = 0; j < aEmailTo.Length; j++)
                            {
                                if (aEmailTo[j].ToString() == sFailed)
                                    aMailSentFlag[j] = false;
                            }
                        }
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (SmtpFailedRecipientException exRecipientException)
                    {
                        var sFailed = exRecipientException.FailedRecipient;
                        sFailed = sFailed.Replace("<", "");
                        sFailed = sFailed.Replace(">", "");
                        CLogger.LogErr("SendMail.Failed_32: RecipientException: sEmailTo:" + sFailed + " sSMTPServer: " + sSMTPServer +
                                       " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, exRecipientException);
                        for (int j = 0; j < aEmailTo.Length; j++)
                        {
                            if (aEmailTo[j].ToString() == sFailed)
                                aMailSentFlag[j] = false;
                        }
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("SendMail.Try in Other Way", ex);
                        try
                        {
                            sc.UseDefaultCredentials = true;
                            sc.Send(msgMail);

                            eRes = eSendMailStatus_t.Success;
                        }
                        catch (SmtpFailedRecipientsException exRecipientsException)
                        {
                            for (int i = 0; i < exRecipientsException.InnerExceptions.Length; i++)
                            {
                                var sFailed = exRecipientsException.InnerExceptions[i].FailedRecipient;
                                sFailed = sFailed.Replace("<", "");
                                sFailed = sFailed.Replace(">", "");
                                CLogger.LogErr("SendMail.Failed_41: RecipientsException sEmailTo:" + sFailed + " sSMTPServer: " + sSMTPServer +
                                               " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, exRecipientsException);
                                for (int j = 0; j < aEmailTo.Length; j++)
                                {
                                    if (aEmailTo[j].ToString() == sFailed)
                                        aMailSentFlag[j] = false;
                                }
                            }
                            eRes = eSendMailStatus_t.Success;
                        }
                        catch (SmtpFailedRecipientException exRecipientException)
                        {
                            var sFailed = exRecipientException.FailedRecipient;
                            sFailed = sFailed.Replace("<", "");
                            sFailed = sFailed.Replace(">", "");
                            CLogger.LogErr("SendMail.Failed_42: RecipientException: sEmailTo:" + sFailed + " sSMTPServer: " + sSMTPServer +
                                           " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, exRecipientException);
                            for (int j = 0; j < aEmailTo.Length; j++)
                            {
                                if (aEmailTo[j].ToString() == sFailed)
                                    aMailSentFlag[j] = false;
                            }
                            eRes = eSendMailStatus_t.Success;
                        }
                        catch (Exception ex1)
                        {
                            CLogger.LogErr("SendMail.Failed_43: sEmailTo_List:" + sEmailTo_List + " sSMTPServer: " + sSMTPServer +
                                               " sAttachPics: " + sAttachPics + " sMailBody:" + sMailBody, ex1);
                            // Records the client's SSL, host, port, user and default-credential
                            // state, with the password written only as a fixed mask.
                            CLogger.LogErr(string.Format("SendMail.Failed_43: {0}, EnableSsl: {1}, Host: {2}, Port: {3}, User: [{4}], Pass: [{5}], UseDefaultCredentials: {6}",
                                ex1.Message, sc.EnableSsl, sc.Host, sc.Port, _sMailUsrName, "***", sc.UseDefaultCredentials));
                            eRes = eSendMailStatus_t.Faild;
                            for (int j = 0; j < aMailSentFlag.Count; j++)
                            {
                                aMailSentFlag[j] = false;
                            }
                        }
                    }
                    finally
                    {
                        msgMail.Dispose();
                    }
                }
                else
                {
                    // With no credentials configured the message goes out with default
                    // credentials, using the same recipient-failure handling as the authenticated
                    // branch.
                    try
                    {
                        sc.UseDefaultCredentials = true;
                        sc.Send(msgMail);
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (SmtpFailedRecipientsException exRecipientsException)
                    {
                        for (int i = 0; i < exRecipientsException.InnerExceptions.Length; i++)
                        {
                            var sFailed = exRecipientsException.InnerExceptions[i].FailedRecipient;
                            sFailed = sFailed.Replace("<", "");
                            sFailed = sFailed.Replace(">", "");
                            CLogger.LogErr("SendMail.Failed_51: RecipientsException sEmailTo:" + sFailed + " sSMTPServer: " + sSMTPServer +
                                           " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, exRecipientsException);
                            for (int j = 0; j < aEmailTo.Length; j++)
                            {
                                if (aEmailTo[j].ToString() == sFailed)
                                    aMailSentFlag[j] = false;
                            }
                        }
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (SmtpFailedRecipientException exRecipientException)
                    {
                        var sFailed = exRecipientException.FailedRecipient;
                        sFailed = sFailed.Replace("<", "");
                        sFailed = sFailed.Replace(">", "");
                        CLogger.LogErr("SendMail.Failed_52: RecipientException: sEmailTo:" + sFailed + " sSMTPServer: " + sSMTPServer +
                             " sAttachFile: " + sAttachPics + " sMailBody:" + sMailBody, exRecipientException);
                        for (int j = 0; j < aEmailTo.Length; j++)
                        {
                            if (aEmailTo[j].ToString() == sFailed)
                                aMailSentFlag[j] = false;
                        }
                        eRes = eSendMailStatus_t.Success;
                    }
                    catch (Exception ex)
                    {
                        CLogger.LogErr("SendMail.Failed_43: sEmailTo_List:" + sEmailTo_List + " sSMTPServer: " + sSMTPServer +
                            " sAttachPics: " + sAttachPics + " sMailBody:" + sMailBody, ex);
                        CLogger.LogErr(string.Format("SendMail.Failed_43: {0}, EnableSsl: {1}, Host: {2}, Port: {3}, User: [{4}], Pass: [{5}], UseDefaultCredentials: {6}",
                    ex.Message, sc.EnableSsl, sc.Host, sc.Port, _sMailUsrName, "***", sc.UseDefaultCredentials));

                        eRes = eSendMailStatus_t.Faild;
                        for (int j = 0; j < aMailSentFlag.Count; j++)
                        {
                            aMailSentFlag[j] = false;
                        }
                    }
                    finally
                    {
                        msgMail.Dispose();
                    }
                }
            }
            // Flags become the result string only on Success; otherwise the string stays empty and
            // no per-address log is written, so callers read an empty result as nothing sent.
            string aMailSuccess = "";
            if (eRes == eSendMailStatus_t.Success)
            {
                for (int k = 0; k < aMailSentFlag.Count; k++)
                {
                    // Logged against iItemId, whereas the single-recipient worker logs against the
                    // token's mail item.
                    _mdb.LogMailSend(_Settings.Token, iItemId, 0, aEmailTo[k].ToString(), eMailType, 0, Convert.ToBoolean(aMailSentFlag[k]) ? eSendMailStatus_t.Success : eSendMailStatus_t.Faild);
                    aMailSuccess += Convert.ToBoolean(aMailSentFlag[k]) ? "1;" : "0;";
                }
            }
            return aMailSuccess;
        }
    }
}
