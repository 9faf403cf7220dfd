/*
 * Builds the CRM greetings panel shown in a hosted WebBrowser and sends the greeting messages
 * behind it. Load asks xmlClientGreetingsList for an XML summary of which greeting types have mail
 * or SMS switched on, transforms it with an XSL sheet and writes the HTML into the page, rewriting
 * inline handlers so they call the host through window.external. Per-type query methods such as
 * Welcome, Byebye or Spa fill a '~'-separated SQL template, fetch the matching clients and cache
 * the DataSet in a field until the matching Reset method clears it. The XxxHtml controllers render
 * those caches as customer lists. SendSMS and SendMails act on the same configuration: the first
 * sends SMS packages within the parent item's credit, the second rebuilds tmpMailingList and
 * raises bSendGreetingMails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using EZResMgr;

namespace MidaLia
{
    /// <summary>
    /// Greetings EZ Client Relationsip Manager
    /// </summary>
    public class CGreetings
    {
        /// <summary>
        /// Browser hosting the panel: Load writes into its "Content" element, calls its AddOption
        /// script to fill the item drop-down and sizes the list from its Height.
        /// </summary>
        private WebBrowser _WebBrowser;
        /// <summary>
        /// Database gateway used for parameters, translations, stored SQL templates, scalar queries
        /// and DataSet queries throughout the class.
        /// </summary>
        private CMdb _mdb;
        /// <summary>
        /// Shared settings object that supplies the token, the UI language, the reusable
        /// XslCompiledTransform and the bSendGreetingMails flag set by SendMails and cleared by
        /// CancelSendMails.
        /// </summary>
        private CSettings _Settings;
        /// <summary>
        /// Holds the token object that was current at construction. Code using _Token keeps that
        /// object even if _Settings.Token is later replaced, while most methods read
        /// _Settings.Token afresh.
        /// </summary>
        private CInfoToken _Token;

        /// <summary>
        /// Panel HTML produced by the last successful Load. While it is non-null Load does no work
        /// at all, so the panel is built once per instance.
        /// </summary>
        private String _sInnerHTML = null;
        /// <summary>
        /// Item selected by the "iDefaultItemId" parameter on head-office views, or 0. Load uses it
        /// both to pick the item whose greetings are listed and to preselect the ddlItems
        /// drop-down.
        /// </summary>
        private short _iDefaultItemId;

        /// <summary>
        /// Per-type client caches, filled lazily by the query method of the same name and cleared
        /// by ResetWelcome, ResetByebye and the other Reset methods. A type that is switched off
        /// stores null, so it is evaluated again on every request.
        /// </summary>
        private DataSet _Welcome = null;
        private DataSet _Byebye = null;
        private DataSet _Birthday = null;
        private DataSet _Spa = null;
        private DataSet _Anniversary = null;
        private DataSet _RoshHashana = null;
        private DataSet _Passover = null;
        private DataSet _FreeText = null;

        #region Ctor

        /// <summary>
        /// Greetings EZ Client Relationsip Manager
        /// </summary>
        public CGreetings(WebBrowser a_WebBrowser, CMdb a_mdb, CSettings a_Settings)
        {
            // Only references are stored. Nothing is queried until Load, a query method or a send
            // method is called.
            _WebBrowser = a_WebBrowser;
            _mdb = a_mdb;
            _Settings = a_Settings;
            _Token = _Settings.Token;
        }

        #region Load

        /// <summary>
        /// Fill the CRM panel according to date and time
        /// </summary>
        public void Load(bool Reset)
        {
            // Passes false for every greeting switch. What the panel shows is decided entirely by
            // what xmlClientGreetingsList reads from the database.
            Load(Reset, false, false, false, false, false, false, false, false);
        }

        /// <summary>
        /// Fill the CRM panel, building its content only once
        /// </summary>
        public void Load(
            bool Reset
            , bool WelcomeOn
            , bool ByebyeOn
            , bool BdayOn
            , bool AnniOn
            , bool SpaOn
            , bool FreeTextOn
            , bool RoshHashnaOn
            , bool PassoverOn)
        {
            string sXslTransPath;
            // Receives the XSL output. It is created on every call, even when the cached HTML
            // means no transform runs.
            StringWriter stringWriter = new StringWriter(new StringBuilder());

            try
            {
                // Guard that makes Load a one-time operation per instance. A failure before the
                // HTML is stored leaves the guard open, so the next Load retries from scratch.
                if (_sInnerHTML == null)
                {
                    // Resolves the path of the greetings-list sheet for the token's language. The
                    // sheet is loaded by path further down.
                    sXslTransPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "ClientGreetingsList.xsl");

                    XmlDataDocument xmld = new XmlDataDocument();

                    // by Hotel Status
                    _iDefaultItemId = 0;
                    // Head-office resolution, repeated in SendMails and every controller.
                    // Client-type tokens keep 0. Office tokens, and head-office stations that are
                    // not slaves, read the default item from the parameter table. A non-numeric
                    // value makes Convert.ToInt16 throw into the catch below.
                    if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                    {
                    }
                    else if (
                            _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                            || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                            )
                    {
                        _iDefaultItemId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                    }

                    String sXml;
                    // With a default item the list is built for that single item with the
                    // head-office flag off; otherwise it is built for the station's own item with
                    // the station's head-office flag. Example: default item 7 gives
                    // xmlClientGreetingsList(false, 7, now, ...).
                    if (_iDefaultItemId > 0)
                    {
                        sXml = xmlClientGreetingsList(
                        false
                        , _iDefaultItemId, dt.Now()
                        , WelcomeOn, ByebyeOn, BdayOn, AnniOn, FreeTextOn, RoshHashnaOn, PassoverOn, SpaOn);
                    }
                    else
                    {
                        sXml = xmlClientGreetingsList(
                        _Settings.Token.bHeadOfficeStation
                        , _Settings.Token.iItemId, dt.Now()
                        , WelcomeOn, ByebyeOn, BdayOn, AnniOn, FreeTextOn, RoshHashnaOn, PassoverOn, SpaOn);
                    }

                    // by Hotel Status
                    if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                    {
                    }
                    else
                    if (
                            _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                            || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                            )
                    {
                        // Uses the same head-office test to mark the XML so the sheet can show the
                        // item selector. The inserted value is always 1, not the default item id.
                        sXml = sXml.Replace(@"<NewDataSet>", @"<NewDataSet><iDefaultItemId>1</iDefaultItemId>");
                    }

                    // set Height
                    int iHeight = _WebBrowser.Height - 190;
                    // Each Replace inserts directly after the opening root tag, so the last insert
                    // lands first and the final order is iLang, iHeight, iDefaultItemId. Example:
                    // a browser 700 pixels high gives iHeight 510. Only the outer root still
                    // carries the name NewDataSet, because xmlClientGreetingsList renames each
                    // inner data-set root.
                    sXml = sXml.Replace(@"<NewDataSet>", @"<NewDataSet><iHeight>" + iHeight.ToString() + @"</iHeight>");

                    sXml = sXml.Replace(@"<NewDataSet>", @"<NewDataSet><iLang>" + _Settings.iLang.ToString() + @"</iLang>");
                    // Every <Table> row element also gets an iLang child, so templates that work
                    // row by row can read the language without going back to the root.
                    sXml = sXml.Replace(@"<Table>", @"<Table><iLang>" + _Settings.iLang.ToString() + @"</iLang>");
                   

                    // A malformed XML string throws here and is logged by the catch, leaving
                    // _sInnerHTML null.
                    xmld.LoadXml(sXml);

                    // Perform the actual transformation.
                    if (_Settings.transform == null)
                    {
                        // The compiled transform lives on the shared settings object and is
                        // created once. It is reloaded with this sheet on every build, so other
                        // code sharing _Settings.transform finds whichever sheet was loaded last.
                        _Settings.transform = new XslCompiledTransform();
                    }
                    XslCompiledTransform trans = _Settings.transform;
                    trans.Load(sXslTransPath);
                    trans.Transform(xmld, null, stringWriter);

                    _sInnerHTML = stringWriter.ToString();
                    // The host receives clicks through window.external, which WebBrowser maps to
                    // its ObjectForScripting. The argument is changed from the element itself to
                    // its id, so the host gets a string.
                    _sInnerHTML = _sInnerHTML.Replace("Greetings_Click(this)", "window.external.Greetings_Click(this.id)");

                    // dates
                    _sInnerHTML = _sInnerHTML.Replace("ddl_Change(this.id)", "window.external.ddl_Change(this.id)");

                    // Replaces every occurrence of the text "Images" in the generated HTML, so
                    // paths written in the sheet as Images/... point at the token's images
                    // directory.
                    _sInnerHTML = _sInnerHTML.Replace("Images", _Settings.Token.sImagesDir);
                    // The page must already be loaded and contain an element with id "Content".
                    // Otherwise the null reference lands in the catch, after _sInnerHTML was
                    // already stored, so later Loads do nothing.
                    _WebBrowser.Document.GetElementById("Content").InnerHtml = _sInnerHTML;

                    // by Hotel Status
                    if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                    {
                    }
                    else
                        if (
                            _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                            || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                            )
                    {
                        // Head-office views get a blank first option with value 0, then one option
                        // per entry of lstItems. Head-office items also get value 0, so choosing
                        // one means the same as the blank entry. The page script must define
                        // AddOption(listId, text, value).
                        _WebBrowser.Document.InvokeScript("AddOption", new string[] { "ddlItems", "", "0" });

                        for (int i = 0; i < _Settings.Token.lstItems.Count; i++)
                        {
                            CItem Item = (CItem)_Settings.Token.lstItems[i];

                            _WebBrowser.Document.InvokeScript("AddOption", new string[] { "ddlItems", Item.sName, Item.bHeadOffice ? "0" : Item.iItemId.ToString() });
                        }

                        // Preselects the default item only after all options exist, because
                        // setting the value earlier would find no matching option.
                        if (_iDefaultItemId > 0)
                        {
                            _WebBrowser.Document.GetElementById("ddlItems").SetAttribute("value", _iDefaultItemId.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure in the build is logged under this tag and swallowed, so callers
                // never see an exception from Load.
                CLogger.LogErr("CCRMG.Load", e);
            }
        }

        #endregion Load

        #endregion Ctor

        #region Methods

        /// <summary>
        /// eSendSmsEMailType_t param will determine uf this is a manual call or
        /// automatic.
        /// </summary>
        public int SendSMS(CLocalMdb.eSendSmsEMailType_t eSendSmsEMailType, bool bSilent)
        {
            // Uses order id 0 for the test-order argument, which iPrepare_SMSList receives
            // unchanged.
            return SendSMS(eSendSmsEMailType, bSilent, 0);
        }

        /// <summary>
        /// Returns -1 when no callback number is configured, -2 when the prepared rows exceed the
        /// parent item's SMS credit, 0 when nothing is prepared, and otherwise the sum of the
        /// counts returned by CSMS.SendSMS for each mail type. bSilent only suppresses the
        /// missing-callback message box.
        /// </summary>
        public int SendSMS(CLocalMdb.eSendSmsEMailType_t eSendSmsEMailType, bool bSilent, int iTestOrderId)
        {
            CInfoToken token = _Settings.Token;
            int iThisRescCnt = 0;
            int iSMSCredit;
            CSMS sms = null;
            string[] saTutels = null;
            string sCallBack;
            string sSms;
            string sMsg = "";

            eMailType_t eMailType;

            // Messages are sent and recorded against the station's own item, while the credit is
            // read from the parent item.
            short iSmsItemId = token.iItemId;
            int iRescCnt = 0;

            // The comparison is with true.ToString(), which is "True", and it is case-sensitive. A
            // stored "True" turns on arrival links, but "true" or "1" do not.
            bool bActvSMS_ArrivalLink = _mdb.GetParam("bActvSMS_ArrivalLink") == true.ToString();

            bool bWelcomeSMS_ArrivalLink = _mdb.GetParam("bWelcomeSMS_ArrivalLink") == true.ToString();

            sms = null;

            // check available rescs
            sMsg = "select iSMSCredit from Items where iItemId = " + token.iParentItemId;
            // The credit is read once, before any sending. It is not re-read between mail types,
            // so the check below covers the whole run.
            iSMSCredit = _mdb.ExecuteIntScalar(sMsg);

            iRescCnt = 0;

            // 1.1 check callback
            sCallBack = CLocalMdb.sGetCallBack(_mdb, token.iItemId);
            // Folding null into an empty string lets a single test cover both a missing and a
            // blank callback number.
            if (sCallBack == null)
            {
                sCallBack = "";
            }
            if (sCallBack == "")
            {
                // In silent mode the caller only sees -1 and no dialog is shown. Otherwise a
                // translated notice names the mandatory callback field.
                if (!bSilent)
                {
                    sSms = _mdb.Translate("mandatory", token.eLang) + " " + _mdb.Translate("Call Back No.", token.eLang);
                    CMsg.Show(token, sSms, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                iThisRescCnt = -1;
                return iThisRescCnt;
            }

            // 4. send SMSs
            string sRegards = "";
            ArrayList alDataSets = null;
            // One DataSet per mail type. The list position is the eMailType_t value, as the send
            // loop casts the index i to eMailType_t.
            alDataSets = CLocalMdb.iPrepare_SMSList(_mdb, _Settings.Token, _Settings.Token.bHeadOffice, _Settings.Token.iItemId, eSendSmsEMailType, iTestOrderId);
            DataSet dsData;
            int iSmsCntToCheck = 0;
            // Counts every prepared row before any bShowSMS filtering, so rows filtered out later
            // still use up credit in this check. Example: sets of 40, 50 and 20 rows against a
            // credit of 100 give 110, so -2 is returned and nothing is sent.
            for (int i = 0; i < alDataSets.Count; i++)
            {
                dsData = (DataSet)alDataSets[i];
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    iSmsCntToCheck += dsData.Tables[0].Rows.Count;
                }
            }
            // Make sure to send only to as much customers, as you have (SMS) rescs available (i.e. widespread mailings)
            if (iSmsCntToCheck > iSMSCredit)
            {
                return -2;
            }
            // Checked after the credit test, so a credit of 0 with no prepared rows returns 0, not
            // -2.
            if (iSmsCntToCheck == 0) { return 0; }
            for (int i = 0; i < alDataSets.Count; i++)
            {
                eMailType = (eMailType_t)i;
                dsData = (DataSet)alDataSets[i];
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    short iLang;
                    short iMinLang = 10;
                    short iMaxLang = -1;
                    // Turns the prepared rows for this type into client rows. The view works on
                    // that result, so flag changes made through it reach the rows later passed to
                    // bUpdateSMSSent.
                    DataView mydataview = CLocalMdb.dsGetClientsForGreetings(_mdb, (int)token.iParentItemId, eMailType, dsData, false, true).Tables[0].DefaultView;
                    // Normalises bShowSMS before filtering. An empty value, which is what a DBNull
                    // shows as text, becomes 0, so the "bShowSMS = 1" filter treats it as not
                    // wanted.
                    foreach (DataRowView row in mydataview)
                    {
                        // added for live mailing list 
                        try
                        {
                            if (string.IsNullOrEmpty(row["bShowSMS"].ToString()))
                            {
                                row["bShowSMS"] = 0;
                            }
                        }
                        catch
                        {
                            row["bShowSMS"] = 0;
                        }
                    }
                    // From here on the view shows only clients flagged for SMS, and later filters
                    // always keep this condition.
                    mydataview.RowFilter = "bShowSMS = 1";

                    if (mydataview.Count > 0)
                    {
                        // fill min and max language indicators
                        for (int iLangIndex = 0; iLangIndex < mydataview.Count; iLangIndex++)
                        {
                            try
                            {
                                iLang = Convert.ToInt16(mydataview[iLangIndex]["iLang"]);
                            }
                            catch
                            {
                                iLang = Convert.ToInt16(token.iLang);
                            }
                            if (iLang < iMinLang)
                            {
                                iMinLang = iLang;
                            }
                            if (iLang > iMaxLang)
                            {
                                iMaxLang = iLang;
                            }
                        }
                        // Regards
                        System.Array arrRegards = Array.CreateInstance(typeof(System.String), iMaxLang - iMinLang + 1);
                        for (int j = 0; j < arrRegards.Length; j++)
                        {
                            int iIndex = j + iMinLang;
                            if (iIndex == 0)
                            {
                                sRegards = _mdb.GetParamLong(token.iItemId, "SMS_Regards_Line_" + ((int)eMailType).ToString());
                            }
                            else
                            {
                                sRegards = _mdb.GetParamLong(token.iItemId, "SMS_Regards_Line_" + Convert.ToInt32(iIndex).ToString() + "_" + ((int)eMailType).ToString());
                            }
                            if (sRegards == null)
                            {
                                sRegards = "";
                            }
                            // Removes both literal backslash-n sequences and real line breaks from
                            // the stored text, then turns each "<br />" into a line break. As a
                            // result only <br /> produces line breaks in the sent SMS.
                            sRegards = sRegards.Replace(@"\n", "");
                            sRegards = sRegards.Replace("\n", "");
                            sRegards = sRegards.Replace(@"<br />", "\n");
                            arrRegards.SetValue(sRegards, j);
                        }

                        // One CSMS instance is created for the first type that has recipients and
                        // is reused for the later types.
                        if (sms == null)
                        {
                            sms = new CSMS();
                        }
                        // iSmsList collects the packages to send. iRowNoList collects the view
                        // positions of clients who get no message, so their flag can be cleared
                        // before the sent marks are written.
                        ArrayList iSmsList = new ArrayList();
                        ArrayList iRowNoList = new ArrayList();

                        // Spa messages are personal: one package per client, with that client's
                        // start time filled in. All other types send one shared text per language
                        // to a list of numbers.
                        if (eMailType == eMailType_t.Spa)
                        {
                            saTutels = new string[mydataview.Count];
                            for (int j = 0; j < mydataview.Count; j++)
                            {
                                saTutels[j] = "" + mydataview[j]["sTel"];
                            }
                            string[] aLinks = new string[mydataview.Count];
                            for (int j = 0; j < mydataview.Count; j++)
                            {
                                try
                                {
                                    iLang = Convert.ToInt16(mydataview[j]["iLang"]);
                                }
                                catch
                                {
                                    iLang = Convert.ToInt16(token.iLang);
                                }
                                sSms = "";
                                // Picks the text for the client's language by its offset from
                                // iMinLang. An empty text means this client is skipped and
                                // recorded in iRowNoList.
                                sSms = arrRegards.GetValue(iLang - iMinLang).ToString();
                                if (sSms.Length > 0)
                                {
                                    // dtStart must be present and convertible. This conversion has
                                    // no local catch, so a failure ends SendSMS with an exception.
                                    DateTime dtStart = Convert.ToDateTime(mydataview[j]["dtStart"]);
                                    string sClientName = "";
                                    try
                                    {
                                        sClientName = mydataview[j]["sFullName"].ToString();
                                    }
                                    catch { }
                                    string sTel = mydataview[j]["sTel"].ToString();
                                    if (sSms.Length > 0 && sTel.Length > 0)
                                    {
                                        CSmsPackage package = new CSmsPackage();
                                        package.aList = new string[] { sTel };
                                        // When none of @DATETIME@, @DATE@ or @TIME@ appears, the
                                        // start is appended after a space. Example: "See you at
                                        // the spa" becomes "See you at the spa <short date> <short
                                        // time>", using the current culture's short formats.
                                        if (sSms.Contains("@DATETIME@") || sSms.Contains("@TIME@") || sSms.Contains("@DATE@"))
                                        {
                                            if (sSms.Contains("@DATETIME@"))
                                            {
                                                sSms = sSms.Replace("@DATETIME@", dtStart.ToShortDateString() + " " + dtStart.ToShortTimeString());
                                            }
                                            if (sSms.Contains("@DATE@"))
                                            {
                                                sSms = sSms.Replace("@DATE@", dtStart.ToShortDateString());
                                            }
                                            if (sSms.Contains("@TIME@"))
                                            {
                                                sSms = sSms.Replace("@TIME@", dtStart.ToShortTimeString());
                                            }
                                        }
                                        else
                                        {
                                            sSms = sSms + " " + dtStart.ToShortDateString() + " " + dtStart.ToShortTimeString();
                                        }

                                        if (sSms.Contains("@CLIENTNAME@"))
                                        {
                                            sSms = sSms.Replace("@CLIENTNAME@", sClientName);
                                        }

                                        // @RESID@ and @ITEMID@ each sit in their own try, so a
                                        // missing column leaves that placeholder in the text but
                                        // the message is still sent.
                                        try
                                        {
                                            if (sSms.Contains("@RESID@"))
                                            {
                                                sSms = sSms.Replace("@RESID@", mydataview[j]["iOrderId"].ToString());
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        try
                                        {
                                            if (sSms.Contains("@ITEMID@"))
                                            {
                                                sSms = sSms.Replace("@ITEMID@", mydataview[j]["iItemId"].ToString());
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        // GC_036
                                        try
                                        {
                                            // @SITENAME@ takes the branch name from ItemBranches
                                            // when the token has a branch. A missing or empty name
                                            // falls back to the item name in the client's
                                            // language.
                                            if (sSms.Contains("@SITENAME@"))
                                            {
                                                string sHotelName = "";
                                                if (token.iItemBranchId > 0)
                                                {
                                                    string sSQL = string.Format(@"select sName from ItemBranches where iItemId = {0} and iItemBranchId = {1}", token.iItemId, token.iItemBranchId);
                                                    sHotelName = _mdb.ExecuteScaler(sSQL);
                                                }
                                                if (string.IsNullOrEmpty(sHotelName))
                                                {
                                                    sHotelName = _mdb.ItemName(token.iItemId, (eLang_t)iLang);
                                                }
                                                sSms = sSms.Replace("@SITENAME@", sHotelName);
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        try
                                        {
                                            // When arrival links are enabled, the link text from
                                            // ArrivalConfirmation for this order and item is
                                            // appended on a new line. Any failure drops the link
                                            // but keeps the message.
                                            if (bActvSMS_ArrivalLink)
                                            {
                                                CSmsFriendlyLinkParams f = new CSmsFriendlyLinkParams();
                                                short iItemId = Convert.ToInt16(mydataview[j]["iItemId"]);
                                                int iOrderId = Convert.ToInt32(mydataview[j]["iOrderId"]);
                                                short bExists = 0;
                                                sSms = sSms + "\n" + f.ArrivalConfirmation(iItemId, iOrderId, bExists);
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        package.sSMSMessage = sSms;
                                        iSmsList.Add(package);
                                    }
                                    else
                                    {
                                        // A client whose text is non-empty but who has no phone
                                        // number is recorded for flag clearing, like one whose
                                        // text is empty.
                                        iRowNoList.Add(j);
                                    }
                                }
                                else
                                {
                                    iRowNoList.Add(j);
                                }
                            }
                            // if there are any exceptions to the SMS list, nullify the showSMS flag
                            if (iRowNoList.Count > 0)
                            {
                                // Positions were recorded in ascending order within this same
                                // view. Clearing them from last to first means that if a cleared
                                // row leaves the "bShowSMS = 1" view, the smaller positions still
                                // waiting keep their meaning. Afterwards the view holds only
                                // clients that received a package.
                                for (int j = iRowNoList.Count - 1; j >= 0; j--)
                                {
                                    mydataview[(int)iRowNoList[j]]["bShowSMS"] = 0;
                                }
                            }
                            // The array is created with element type CSmsPackage, so the cast to
                            // CSmsPackage[] in the send call is valid.
                            Array arrSms = Array.CreateInstance(typeof(CSmsPackage), iSmsList.Count);
                            for (int j = 0; j < iSmsList.Count; j++)
                            {
                                arrSms.SetValue(iSmsList[j], j);
                            }
                            // Only a positive count records the sent marks, so a zero or negative
                            // send leaves the clients unmarked and still selectable on the next
                            // run.
                            iThisRescCnt = sms.SendSMS(token, _mdb, (CSmsPackage[])arrSms, sCallBack, iSmsItemId);
                            iRescCnt += iThisRescCnt;
                            if (iThisRescCnt > 0)
                            {
                                // Re-applies the filter so the clients cleared above are excluded
                                // from the update.
                                mydataview.RowFilter = "bShowSMS = 1";
                                CLocalMdb.bUpdateSMSSent(_mdb, iSmsItemId, mydataview, eMailType);
                            }
                        }
                        else // Any email type other than 7
                        {
                            // For each language with a non-empty text, one package carries all SMS
                            // numbers of that language with the shared text. Example: languages 1
                            // to 3 where language 2 has no text produce two packages. A language
                            // that has text but no clients still gets a package with an empty
                            // number list.
                            for (int j = 0; j < arrRegards.Length; j++)
                            {
                                if (arrRegards.GetValue(j).ToString().Length > 0)
                                {
                                    int iIndex = j + iMinLang;
                                    // Narrows the view to one language at a time. The filter is
                                    // replaced on each pass, so after the loop the view shows only
                                    // the last language handled.
                                    mydataview.RowFilter = "bShowSMS = 1 AND iLang = " + iIndex.ToString();
                                    saTutels = new string[mydataview.Count];
                                    for (int k = 0; k < mydataview.Count; k++)
                                    {
                                        saTutels[k] = "" + mydataview[k]["sTel"];
                                    }
                                    CSmsPackage package = new CSmsPackage();
                                    package.aList = saTutels;
                                    package.sSMSMessage = arrRegards.GetValue(j).ToString();
                                    iSmsList.Add(package);
                                }
                            }
                            Array arrSms = Array.CreateInstance(typeof(EZResMgr.CSmsPackage), iSmsList.Count);
                            for (int j = 0; j < iSmsList.Count; j++)
                            {
                                arrSms.SetValue(iSmsList[j], j);
                            }
                            iThisRescCnt = sms.SendSMS(token, _mdb, (CSmsPackage[])arrSms, sCallBack, iSmsItemId);
                            iRescCnt += iThisRescCnt;
                            // After a positive send, clients are marked language by language,
                            // using the same text and row checks as the package loop, so languages
                            // without text or without clients are not updated.
                            if (iThisRescCnt > 0)
                            {
                                for (int j = 0; j < arrRegards.Length; j++)
                                {
                                    if (arrRegards.GetValue(j).ToString().Length > 0)
                                    {
                                        int iIndex = j + iMinLang;
                                        mydataview.RowFilter = "bShowSMS = 1 AND iLang = " + iIndex.ToString();
                                        if (mydataview.Count > 0)
                                        {
                                            CLocalMdb.bUpdateSMSSent(_mdb, iSmsItemId, mydataview, eMailType);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            // Sum over all types. It can include a negative value if CSMS.SendSMS returned one for
            // some type.
            return iRescCnt;
        }

        /// <summary>
        /// Rebuilds the whole tmpMailingList table and then raises bSendGreetingMails. The table is
        /// emptied first, so rows from an earlier run never mix with the new list.
        /// </summary>
        public void SendMails()
        {
            string sql = "delete from tmpMailingList";
            _mdb.ExecuteSQL(sql);

            // Only Office-type head-office stations can fan out over items. Every other station
            // builds the list for its own mail item with its head-office flag.
            if (_Settings.Token.bHeadOfficeStation && _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office)
            {
                // for every Hotel
                short iItemId;
                DataSet dsItems;
                short iDefaultItemId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iDefaultItemId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }
                // Without a default item, every item id in Items gets a list, each built with the
                // station's head-office flag. With a default item only that item is listed, and
                // with the head-office flag off.
                if (iDefaultItemId == 0)
                {
                    sql = @"select distinct iItemId from Items";
                    dsItems = _mdb.ds(sql);
                    for (int i = 0; i < dsItems.Tables[0].Rows.Count; i++)
                    {
                        iItemId = Convert.ToInt16(dsItems.Tables[0].Rows[i][0]);
                        CreateMailingList(_Settings.Token.bHeadOfficeStation, iItemId);
                    }
                }
                else
                {
                    CreateMailingList(false, iDefaultItemId);
                }
            }
            else
            {
                CreateMailingList(_Settings.Token.bHeadOfficeStation, _Settings.Token.iMailItemId);
            }
            // The flag is raised whatever CreateMailingList returned.
            _Settings.bSendGreetingMails = true;
        }

        /// <summary>
        /// Fills tmpMailingList for one item from the "ClientGreetingsList" SQL template. Returns
        /// the result of the last statement run, or false after logging if anything throws. The
        /// item's old rows are deleted first, so running it twice for the same item does not
        /// duplicate rows.
        /// </summary>
        public bool CreateMailingList(bool bHeadOffice, short iItemId)
        {
            bool b = true;
            string sql = "";
            try
            {
                DateTime dtDate = dt.Now();

                //write into tmpMailingList
                sql = "delete from tmpMailingList where iItemId = @iItemId";
                sql = sql.Replace("@iItemId", iItemId.ToString());
                b = _mdb.ExecuteSQL(sql);

                // Placeholders are substituted as plain text. The values are formatted here (flag
                // 1 or 0, date yyyy-MM-dd, item id), not passed as query parameters.
                sql = _mdb.SQLQuery("ClientGreetingsList");

                sql = sql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", dtDate.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", iItemId.ToString());

                int iDaysTerm, iTodayTerm;
                // Term parameters come from the token's mail item, whatever item is being listed.
                // A value of 0, a missing value or an unparsable value falls back to 1 day for
                // index 1 and 5 for the others. Index 0 also has an _Esh variant that defaults to
                // the index-0 term. Example: iDaysBeforeTerm_0 = 3 with no _Esh value gives 3 for
                // both.
                for (int i = 0; i < 7; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(_Token.iMailItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(_Token.iMailItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        // The _Esh token is replaced before the plain one because "@iDaysTerm_0"
                        // is a prefix of "@iDaysTerm_0_Esh". In the other order the longer token
                        // would become text like "5_Esh".
                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                }

                // Section 0, the text before the first '~', is never run. Section i from 1 up is
                // the query for mail type i - 1.
                string[] sArr = sql.Split(Convert.ToChar("~"));
                bool bAllowMailing;
                try
                {
                    bAllowMailing = _Settings.mdb.GetParam(_Settings.Token.iMailItemId, "SendMailViaMidalia").ToLower() == "true";
                }
                catch
                {
                    bAllowMailing = false;
                }
                for (int i = 1; i < sArr.Length; i++)
                {
                    eMailType_t e = (eMailType_t)(i - 1);
                    // When the mailing parameter reads "true" in any letter case, the FreeText,
                    // Passover and RoshHashana sections are left out, except for item 1002, which
                    // keeps every section. A missing value or a read failure counts as false.
                    bool bShouldRemove = bAllowMailing && (e == eMailType_t.FreeText || e == eMailType_t.Passover || e == eMailType_t.RoshHashana);
                    if (iItemId == 1002)
                        bShouldRemove = false;
                    
                    if (!bShouldRemove)
                    {
                        sql = sArr[i];
                        // A section may hold several SELECTs joined by UNION. Every occurrence of
                        // the text UNION becomes a split point and each part is inserted on its
                        // own. Example: "SELECT ...A UNION SELECT ...B" becomes two INSERT INTO
                        // tmpMailingList statements. Each SELECT must yield the eight listed
                        // columns in that order.
                        sql = sql.Replace("UNION", "~");
                        string[] s = sql.Split(Convert.ToChar("~"));
                        for (int j = 0; j < s.Length; j++)
                        {
                            sql = "INSERT INTO tmpMailingList (iItemId, iId, sFullName, sEmailAdd, iLang, iEmailType, iSubItemId, iAgentId) " + s[j];
                            // For the first section with bWelcomeRoomTypeRemark = "1", only the
                            // first two SELECTs take the sub-item from alias R instead of 0. Both
                            // rewrites depend on the template containing exactly ", 0 as
                            // iSubItemId" or ", 0 as iAgentId".
                            if (i == 1 && _mdb.GetParam(_Token.iMailItemId, "bWelcomeRoomTypeRemark") == @"1")
                            {
                                if (j < 2)
                                {
                                    sql = sql.Replace(", 0 as iSubItemId", ", R.iSubItemId");
                                }
                            }
                            else if (i == 2 && _mdb.GetParam(_Token.iMailItemId, "bByeByeAgentTypeRemark") == @"1")
                            {
                                sql = sql.Replace(", 0 as iAgentId", ", case when O.iAgentId is null then 0 else O.iAgentId end as iAgentId");
                            }
                            // Each statement's result overwrites b, so the return value reports
                            // only the last statement run.
                            b = _mdb.ExecuteSQL(sql);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The log entry includes the SQL text being built or run at the moment of failure.
                CLogger.LogErr("CreateMailingList " + sql, e);
                return false;
            }
            return b;
        }

        /// <summary>
        /// Undoes SendMails from the caller's side by lowering the flag, and also calls
        /// UpdFreeTextMailFlag with true.
        /// </summary>
        public void CancelSendMails()
        {
            _Settings.bSendGreetingMails = false;
            _mdb.UpdFreeTextMailFlag(true);
        }

        #region xmlClientGreetingsList (all loopup tables needed for combobox bindings)

        /// <summary>
        /// Supports display of all types of greetings messages from a unified table
        /// </summary>
        /// <param name="bHeadOffice">true, when cause is Head Office. False, normal</param>
        /// <param name="dtDate">refer to form load defaults</param>
        /// <returns>all client greetings, all needed lookup tables</returns>
        public string xmlClientGreetingsList(bool bHeadOffice, short iItemId, DateTime dtDate,
                                                    bool WelcomeOn,
                                                    bool ByebyeOn,
                                                    bool BdayOn,
                                                    bool AnniOn,
                                                    bool FreeTextOn,
                                                    bool RoshHashnaOn,
                                                    bool PassoverOn,
                                                    bool SpaOn)
        {
            // Forwards with every DataSet null, so each section of the result comes out in its
            // status-only form.
            return xmlClientGreetingsList(bHeadOffice, iItemId, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Builds the XML for ClientGreetingsList.xsl: a NewDataSet root with an optional
        /// bHeadOffice, then Welcome, ByeBye, Birthday, SPA and Anniversary, then RoshHashna and
        /// Passover for English tokens only, then FreeText. Each element is either the supplied
        /// data renamed and prefixed with status flags, or an element holding only the status.
        /// </summary>
        public string xmlClientGreetingsList(bool HeadOffice, short iItemId, DataSet Welcome, DataSet Byebye, DataSet Birthday, DataSet Spa, DataSet Anniversary, DataSet RoshHashana, DataSet Passover, DataSet FreeText)
        {
            string sXml = "";
            string sTmp = "";

            StringBuilder returnStr = new StringBuilder();

            try
            {
                returnStr.Append(@"<?xml version=""1.0"" encoding=""utf-8"" ?>");
                returnStr.Append(@"<NewDataSet>");
                if (HeadOffice)
                    returnStr.Append(@"<bHeadOffice>1</bHeadOffice>");
                eMailType_t eMailType;
                bool bShow;
                bool bChkSendMail = false;
                bool bChkSendSMS = false;
                int iRet = 0;

                bChkSendSMS = bChkSendMail = false;
                eMailType = eMailType_t.Welcome;
                // Result codes, as the case comments say: 2 means mail, 11 means SMS and 12 means
                // both. Any other value leaves both flags off.
                iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                switch (iRet)
                {
                    case 2: //mail                
                        bChkSendMail = true;
                        break;
                    case 11:
                        bChkSendSMS = true;
                        break;
                    case 12: // mail & sms
                        bChkSendSMS = true;
                        bChkSendMail = true;
                        break;
                }
                bShow = iRet > 0;
                // welcomeEmailSMS
                if (Welcome != null & bShow)
                    sTmp = Welcome.GetXml();
                else
                    Welcome = null;

                // "<NewDataSet />" is how GetXml renders a data set with no rows here, so that
                // text is treated as having no data.
                if (Welcome != null && sTmp != @"<NewDataSet />")
                {
                    // The flags become the first children, then every "NewDataSet" in the text is
                    // renamed. Example: mail on and SMS off give
                    // <Welcome><bActive>1</bActive><bActiveSMS>0</bActiveSMS><Table>...</Table></Welcome>.
                    sTmp = sTmp.Replace("<NewDataSet>", "<NewDataSet><bActive>" + (bChkSendMail ? @"1" : @"0") +
                        "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS>");
                    sTmp = sTmp.Replace("NewDataSet", "Welcome");
                    returnStr.Append(sTmp);
                }
                else
                {
                    sTmp = "<Welcome><bActive>" + (bChkSendMail ? @"1" : @"0") + "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS></Welcome>";
                    returnStr.Append(sTmp);
                }

                // byeEmailSMS
                bChkSendSMS = bChkSendMail = false;
                eMailType = eMailType_t.Departure;
                iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);

                switch (iRet)
                {
                    case 2: //mail
                        bChkSendMail = true;
                        break;

                    case 11: //sms
                        bChkSendSMS = true;
                        break;
                    case 12: // mail & sms
                        bChkSendSMS = true;
                        bChkSendMail = true;
                        break;
                }
                bShow = iRet > 0;
                // Departure data are kept only when code 2, 11 or 12 switched a channel on, not
                // for any positive code as with Welcome.
                if (Byebye != null && bChkSendSMS | bChkSendMail)
                {
                    sTmp = Byebye.GetXml();
                }
                else
                    Byebye = null;

                if (Byebye != null && sTmp != @"<NewDataSet />")
                {
                    sTmp = sTmp.Replace("<NewDataSet>", "<NewDataSet><bActive>" + (bChkSendMail ? @"1" : @"0") +
                        "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS>");
                    sTmp = sTmp.Replace("NewDataSet", "ByeBye");
                    returnStr.Append(sTmp);
                }
                else
                {
                    sTmp = "<ByeBye><bActive>" + (bChkSendMail ? @"1" : @"0") + "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS></ByeBye>";
                    returnStr.Append(sTmp);
                }

                // bDayEmailSMS
                bChkSendSMS = bChkSendMail = false;
                eMailType = eMailType_t.Birthday;
                iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                switch (iRet)
                {
                    case 2: //mail
                        bChkSendMail = true;
                        break;
                    case 11: //sms
                        bChkSendSMS = true;
                        break;
                    case 12: // mail & sms
                        bChkSendSMS = true;
                        bChkSendMail = true;
                        break;
                }
                bShow = iRet > 0;
                // When Birthday is null, sTmp still holds the previous section's text, but the
                // null test below sends the section to the status-only branch.
                if (Birthday != null && (bChkSendMail | bChkSendSMS))
                    sTmp = Birthday.GetXml();

                if (Birthday != null && sTmp != @"<NewDataSet />")
                {
                    sTmp = sTmp.Replace("<NewDataSet>", "<NewDataSet><bActive>" + (bChkSendMail ? @"1" : @"0") +
                        "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS>");
                    sTmp = sTmp.Replace("NewDataSet", "Birthday");
                    returnStr.Append(sTmp);
                }
                else
                {
                    sTmp = "<Birthday><bActive>" + (bChkSendMail ? @"1" : @"0") + "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS></Birthday>";
                    returnStr.Append(sTmp);
                }

                //Spa
                bChkSendSMS = bChkSendMail = false;
                bShow = false;
                eMailType = eMailType_t.Spa;
                iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                bChkSendMail = false;
                // Spa has no mail channel. Any code above 10, such as 11 or 12, turns SMS on, and
                // code 2 leaves both off.
                bChkSendSMS = iRet > 10;
                bShow = bChkSendSMS;
                if (Spa != null & bChkSendSMS)
                    sTmp = Spa.GetXml();
                else
                    Spa = null;

                if (Spa != null && sTmp != @"<NewDataSet />")
                {
                    sTmp = sTmp.Replace("<NewDataSet>", "<NewDataSet><bActive>" + (bChkSendMail ? @"1" : @"0") +
                        "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS>");
                    sTmp = sTmp.Replace("NewDataSet", "SPA");
                    returnStr.Append(sTmp);
                }
                else
                {
                    sTmp = "<SPA><bActive>" + (bChkSendMail ? @"1" : @"0") + "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS></SPA>";
                    returnStr.Append(sTmp);
                }
                //Spa End

                // bAnnEmailSMS
                bChkSendSMS = bChkSendMail = false;
                eMailType = eMailType_t.Anniversary;
                iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                switch (iRet)
                {
                    case 2: //mail
                        bChkSendMail = true;
                        break;
                    case 11: //sms
                        bChkSendSMS = true;
                        break;
                    case 12: // mail & sms
                        bChkSendSMS = true;
                        bChkSendMail = true;
                        break;
                }
                bShow = iRet > 0;
                if (Anniversary != null && bChkSendSMS | bChkSendMail)
                    sTmp = Anniversary.GetXml();
                else
                    Anniversary = null;

                if (Anniversary != null && sTmp != @"<NewDataSet />")
                {
                    sTmp = sTmp.Replace("<NewDataSet>", "<NewDataSet><bActive>" + (bChkSendMail ? @"1" : @"0") +
                        "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS>");
                    sTmp = sTmp.Replace("NewDataSet", "Anniversary");
                    returnStr.Append(sTmp);
                }
                else
                {
                    sTmp = "<Anniversary><bActive>" + (bChkSendMail ? @"1" : @"0") + "</bActive><bActiveSMS>" + (bChkSendSMS ? @"1" : @"0") + "</bActiveSMS></Anniversary>";
                    returnStr.Append(sTmp);
                }

                // Both holiday sections exist only for English tokens. For other languages the XML
                // has no RoshHashna or Passover element at all.
                if (_Settings.Token.eLang == eLang_t.English)
                {
                    if (RoshHashana != null)
                    {
                        sTmp = RoshHashana.GetXml();
                        // Strips the character reference &#x13; from the holiday XML before it is
                        // appended.
                        sTmp = sTmp.Replace(@"&#x13;", @"");
                    }
                    else
                        sTmp = @"<NewDataSet />";

                    if (sTmp != @"<NewDataSet />")
                    {
                        // Supplied holiday data are always marked active with 1, with no mail or
                        // SMS check.
                        sTmp = sTmp.Replace("<NewDataSet>", @"<NewDataSet><bActive>1</bActive>");
                        sTmp = sTmp.Replace("NewDataSet", "RoshHashna");
                        returnStr.Append(sTmp);
                    }
                    else
                    {
                        // Without data, bActive carries the number of Items rows with this id and
                        // bGreet_3 = 1, for example 0 when the flag is off. The item id is
                        // concatenated into the SQL text.
                        string qr = @"SELECT count(iItemId) FROM Items WHERE iItemId = " + iItemId.ToString() + @" and bGreet_3 = 1";
                        sTmp = _mdb.ExecuteScaler(qr);
                        sTmp = @"<RoshHashna><bActive>" + sTmp + @"</bActive></RoshHashna>";
                        returnStr.Append(sTmp);
                    }


                    // Passover
                    if (Passover != null)
                    {
                        sTmp = Passover.GetXml();
                    }
                    else
                        sTmp = "<NewDataSet />";

                    if (sTmp != @"<NewDataSet />")
                    {
                        sTmp = sTmp.Replace("<NewDataSet>", @"<NewDataSet><bActive>1</bActive>");
                        sTmp = sTmp.Replace("NewDataSet", "Passover");
                        returnStr.Append(sTmp);
                    }
                    else
                    {
                        // Same status-only fallback as above, using bGreet_4.
                        string qr = @"SELECT count(iItemId) FROM Items WHERE iItemId = " + iItemId.ToString() + @" and bGreet_4 = 1";
                        sTmp = _mdb.ExecuteScaler(qr);
                        sTmp = @"<Passover><bActive>" + sTmp + @"</bActive></Passover>";
                        returnStr.Append(sTmp);
                    }
                }

                // GC_029

                if (FreeText != null)
                    sTmp = FreeText.GetXml();
                else
                    sTmp = "<NewDataSet />";

                // FreeText is emitted for every language. Its fallback reads bGreet_5 in the same
                // way as the holiday sections.
                if (sTmp != "<NewDataSet />")
                {
                    sTmp = sTmp.Replace("<NewDataSet>", @"<NewDataSet><bActive>1</bActive>");
                    sTmp = sTmp.Replace("NewDataSet", "FreeText");
                    returnStr.Append(sTmp);
                }
                else
                {
                    string qr = "SELECT count(iItemId) FROM Items WHERE iItemId = " + iItemId.ToString() + @" and bGreet_5 = 1";
                    sTmp = _mdb.ExecuteScaler(qr);
                    sTmp = "<FreeText><bActive>" + sTmp + @"</bActive></FreeText>";
                    returnStr.Append(sTmp);
                }

                returnStr.Append(@"</NewDataSet>");
            }
            catch (Exception e)
            {
                // The logged sXml is always empty, and anything already appended to returnStr is
                // still returned after the catch.
                CLogger.LogErr("xmlClientGreetingsList - sXML: " + sXml + " sTmp:" + sTmp, e);
                sXml = "";
            }
            // &amp;amp;

            returnStr.Replace(@"&amp;amp;", @"&amp;");

            return returnStr.ToString();
        }

        #endregion xmlClientGreetingsList (all loopup tables needed for combobox bindings)

        #region welcome

        /// <summary>
        /// Lazily loads welcome clients from section 1 of the "ClientSMSList" template and caches
        /// them. Terms are read for ItemId across eight indexes, with separate mail and SMS terms,
        /// while the send mode comes from the token's mail item.
        /// </summary>
        private DataSet Welcome(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_Welcome == null)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                // Minute precision for @dtStartAct, day precision for @dtDate.
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                // Same defaults and _Esh ordering as CreateMailingList, applied to both the mail
                // and the SMS terms and running to index 7.
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                // Sections read by the query methods: 1 welcome, 2 departure, 3 birthday, 4
                // RoshHashana, 5 Passover, 6 FreeText, 7 anniversary, 8 spa.
                string[] sArr = sql.Split(Convert.ToChar("~"));

                #region welcomeEmailSMS

                try
                {
                    bool bChkSendMail;
                    bool bChkSendSMS;
                    int iRet;
                    bool bShow;
                    bChkSendSMS = bChkSendMail = false;
                    eMailType_t eMailType = eMailType_t.Welcome;
                    iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                    switch (iRet)
                    {
                        case 2: //mail
                            bChkSendMail = true;
                            // The channel placeholders are filled only in this type's section, so
                            // the chosen mode affects only this query.
                            sArr[1] = sArr[1].Replace("@bUseMail", "1");
                            sArr[1] = sArr[1].Replace("@bUseSMS", "0");
                            break;
                        case 11: //sms
                            bChkSendSMS = true;
                            sArr[1] = sArr[1].Replace("@bUseMail", "0");
                            sArr[1] = sArr[1].Replace("@bUseSMS", "1");
                            break;
                        case 12: // mail & sms
                            bChkSendSMS = true;
                            bChkSendMail = true;
                            sArr[1] = sArr[1].Replace("@bUseMail", "1");
                            sArr[1] = sArr[1].Replace("@bUseSMS", "1");
                            break;
                        default:
                            sArr[1] = sArr[1].Replace("@bUseMail", "0");
                            sArr[1] = sArr[1].Replace("@bUseSMS", "0");
                            break;
                    }
                    bShow = iRet > 0;
                    if (bShow)
                    {
                        DataSet df = null;

                        // Clients are fetched for the parent of ItemId as known to the token, with
                        // the mail and SMS switches passed along.
                        _Welcome = CLocalMdb.dsGetClientsForGreetings(_mdb, (int)_Settings.Token.GetItem(ItemId).iParentItemId, eMailType_t.Welcome, sArr[1], bChkSendMail, bChkSendSMS);

                        // Removes clients whose agent, among the Agents of ItemId, matches on id
                        // and parent item and has one particular eClientSources_t type. Agents are
                        // loaded once, and only when there is at least one row. DataRow.Delete on
                        // a loaded row only marks it, and AcceptChanges then drops it. Example: 5
                        // rows with 2 matches leave 3 rows.
                        foreach (DataRow dr in _Welcome.Tables[0].Rows)
                        {
                            if (df == null)
                            {
                                // Agents
                                df = _mdb.ds(String.Format("SELECT iAgentId, iItemId, iAgentType FROM Agents WHERE iItemId = {0}", ItemId));
                            }

                            short iParentItemId = Convert.ToInt16(dr["iParentItemId"]);
                            int iAgentId = Convert.ToInt32(dr["iAgentId"]);
                            if(df == null)
                            {
                                break;
                            }
                            foreach(DataRow k in df.Tables[0].Rows)
                            {
                                if(Convert.ToInt32(k["iAgentId"]) == iAgentId && Convert.ToInt32(k["iItemId"]) == iParentItemId 
                                    && k["iAgentType"] != DBNull.Value
                                    && Convert.ToInt16(k["iAgentType"]) == (int)eClientSources_t.Agoda)
                                {
                                    dr.Delete();
                                }
                            }
                        }
                        _Welcome.AcceptChanges();
                    }
                }
                catch (Exception e)
                {
                }

                #endregion welcomeEmailSMS
            }

            return _Welcome;
        }
        #endregion welcome

        #region Byebye

        /// <summary>
        /// Same build as Welcome but for departures, section 2 and eMailType_t.Departure, and it is
        /// public. The agent filter removes a different eClientSources_t type.
        /// </summary>
        public DataSet Byebye(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_Byebye == null)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                #region byeEmailSMS

                try
                {
                    bool bChkSendMail;
                    bool bChkSendSMS;
                    int iRet;
                    bool bShow;
                    bChkSendSMS = bChkSendMail = false;
                    eMailType_t eMailType = eMailType_t.Departure;
                    iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                    switch (iRet)
                    {
                        case 2: //mail
                            bChkSendMail = true;
                            sArr[2] = sArr[2].Replace("@bUseMail", "1");
                            sArr[2] = sArr[2].Replace("@bUseSMS", "0");
                            break;
                        case 11: //sms
                            bChkSendSMS = true;
                            sArr[2] = sArr[2].Replace("@bUseMail", "0");
                            sArr[2] = sArr[2].Replace("@bUseSMS", "1");
                            break;
                        case 12: // mail & sms
                            bChkSendSMS = true;
                            bChkSendMail = true;
                            sArr[2] = sArr[2].Replace("@bUseMail", "1");
                            sArr[2] = sArr[2].Replace("@bUseSMS", "1");
                            break;
                        default:
                            sArr[2] = sArr[2].Replace("@bUseMail", "0");
                            sArr[2] = sArr[2].Replace("@bUseSMS", "0");
                            break;
                    }
                    bShow = iRet > 0;
                    // Only codes 2, 11 and 12 load data. Any other code stores null, so the
                    // section is rebuilt on the next request.
                    if (bChkSendSMS | bChkSendMail)
                    {
                        _Byebye = CLocalMdb.dsGetClientsForGreetings(_mdb, (int)_Settings.Token.GetItem(ItemId).iParentItemId, eMailType_t.Departure, sArr[2], bChkSendMail, bChkSendSMS);

                        DataSet df = null;

                        foreach (DataRow dr in _Byebye.Tables[0].Rows)
                        {
                            if (df == null)
                            {
                                // Agents
                                df = _mdb.ds(String.Format("SELECT iAgentId, iItemId, iAgentType FROM Agents WHERE iItemId = {0}", ItemId));
                            }

                            short iParentItemId = Convert.ToInt16(dr["iParentItemId"]);
                            int iAgentId = Convert.ToInt32(dr["iAgentId"]);
                            if (df == null)
                            {
                                break;
                            }
                            foreach (DataRow k in df.Tables[0].Rows)
                            {
                                if (Convert.ToInt32(k["iAgentId"]) == iAgentId && Convert.ToInt32(k["iItemId"]) == iParentItemId
                                    && k["iAgentType"] != DBNull.Value
                                    && Convert.ToInt16(k["iAgentType"]) == (int)eClientSources_t.Expedia)
                                {
                                    dr.Delete();
                                }
                            }
                        }
                        _Byebye.AcceptChanges();

                    }
                    else
                    {
                        _Byebye = null;
                    }
                }
                catch (Exception e)
                {
                }

                #endregion byeEmailSMS
            }

            return _Byebye;
        }
        #endregion Byebye

        #region Birthday

        /// <summary>
        /// Birthday clients from section 3. There is no local try, so template, parameter or query
        /// failures propagate to the caller. BdayHtml turns them into null.
        /// </summary>
        public DataSet Birthday(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_Birthday == null)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                #region bDayEmailSMS

                bool bChkSendMail;
                bool bChkSendSMS;
                eMailType_t eMailType = eMailType_t.Birthday;
                int iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                bChkSendSMS = bChkSendMail = false;
                // Compared with Welcome, the switch assigns the opposite locals and the call
                // passes them in the opposite order. For code 2 the argument in the mail position
                // is still true, and for code 11 the SMS position is true. Changing only one of
                // the two would swap the channels.
                switch (iRet)
                {
                    case 2: //mail
                        bChkSendSMS = true;
                        sArr[3] = sArr[3].Replace("@bUseMail", "1");
                        sArr[3] = sArr[3].Replace("@bUseSMS", "0");
                        break;
                    case 11: //sms
                        bChkSendMail = true;
                        sArr[3] = sArr[3].Replace("@bUseMail", "0");
                        sArr[3] = sArr[3].Replace("@bUseSMS", "1");
                        break;
                    case 12: // mail & sms
                        bChkSendMail = true;
                        bChkSendSMS = true;
                        sArr[3] = sArr[3].Replace("@bUseMail", "1");
                        sArr[3] = sArr[3].Replace("@bUseSMS", "1");
                        break;
                    default:
                        sArr[3] = sArr[3].Replace("@bUseMail", "0");
                        sArr[3] = sArr[3].Replace("@bUseSMS", "0");
                        break;
                }
                if (bChkSendSMS | bChkSendMail)
                {
                    _Birthday = CLocalMdb.dsGetClientsForGreetings(_mdb, (int)_Settings.Token.GetItem(ItemId).iParentItemId, eMailType, sArr[3], bChkSendSMS, bChkSendMail);
                }

                #endregion
            }

            return _Birthday;
        }
        #endregion Birthday
        #region Spa
        /// <summary>
        /// Spa clients from section 8. The mail switch is always off, and SMS is on for any code
        /// above 10.
        /// </summary>
        public DataSet Spa(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_Spa == null)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                #region SpaEmailSMS

                bool bChkSendMail;
                bool bChkSendSMS;
                eMailType_t eMailType = eMailType_t.Spa;
                int iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                bChkSendMail = false;
                bChkSendSMS = iRet > 10;
                if (bChkSendSMS)
                {
                    _Spa = CLocalMdb.dsGetClientsForGreetings(_mdb, (int)_Settings.Token.GetItem(ItemId).iParentItemId, eMailType, sArr[8], bChkSendMail, bChkSendSMS);
                }
                else
                {
                    _Spa = null;
                }

                #endregion
            }

            return _Spa;
        }
        #endregion Spa

        #region Anniversary

        /// <summary>
        /// Anniversary clients from section 7. The same swapped locals and swapped argument order
        /// as Birthday keep the mail and SMS positions consistent.
        /// </summary>
        public DataSet Anniversary(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_Anniversary == null)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                #region AnniEmailSMS

                bool bChkSendMail;
                bool bChkSendSMS;
                eMailType_t eMailType = eMailType_t.Anniversary;
                int iRet = CLocalMdb.iCheckSendMailSms(_mdb, _Settings.Token.iMailItemId, eMailType);
                bChkSendSMS = bChkSendMail = false;
                switch (iRet)
                {
                    case 2: //mail
                        bChkSendSMS = true;
                        sArr[7] = sArr[7].Replace("@bUseMail", "1");
                        sArr[7] = sArr[7].Replace("@bUseSMS", "0");
                        break;
                    case 11: //sms
                        bChkSendMail = true;
                        bChkSendSMS = false;
                        sArr[7] = sArr[7].Replace("@bUseMail", "0");
                        sArr[7] = sArr[7].Replace("@bUseSMS", "1");
                        break;
                    case 12: // mail & sms
                        bChkSendMail = true;
                        bChkSendSMS = true;
                        sArr[7] = sArr[7].Replace("@bUseMail", "1");
                        sArr[7] = sArr[7].Replace("@bUseSMS", "1");
                        break;
                    default:
                        sArr[7] = sArr[7].Replace("@bUseMail", "0");
                        sArr[7] = sArr[7].Replace("@bUseSMS", "0");
                        break;
                }
                if (bChkSendMail | bChkSendSMS)
                {
                    _Anniversary = CLocalMdb.dsGetClientsForGreetings(_mdb, (int)_Settings.Token.GetItem(ItemId).iParentItemId, eMailType, sArr[7], bChkSendSMS, bChkSendMail);
                }
                else
                {
                    _Anniversary = null;
                }

                #endregion
            }

            return _Anniversary;
        }
        #endregion Anniversary

        #region RoshHashana

        /// <summary>
        /// Runs section 4 directly, with no channel check and no dsGetClientsForGreetings step, and
        /// only for English tokens. For any other language the field stays null and null is
        /// returned.
        /// </summary>
        public DataSet RoshHashana(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_RoshHashana == null && _Settings.Token.eLang == eLang_t.English)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                _RoshHashana = _mdb.ds(sArr[4]);
            }
            return _RoshHashana;
        }
        #endregion RoshHashana

        #region Passover

        /// <summary>
        /// Same as RoshHashana but for section 5, and also limited to English tokens.
        /// </summary>
        public DataSet Passover(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_Passover == null && _Settings.Token.eLang == eLang_t.English)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                _Passover = _mdb.ds(sArr[5]);
            }
            return _Passover;
        }
        #endregion Passover

        #region FreeText

        /// <summary>
        /// Runs section 6 directly for every language, with no channel check.
        /// </summary>
        public DataSet FreeText(bool HeadOffice, DateTime Date, short ItemId)
        {
            if (_FreeText == null)
            {
                string sql = _mdb.SQLQuery("ClientSMSList");
                sql = sql.Replace("@bHeadOffice", HeadOffice ? "1" : "0");
                sql = sql.Replace("@dtDate", Date.ToString("yyyy-MM-dd"));
                sql = sql.Replace("@iItemId", ItemId.ToString());
                sql = sql.Replace("@dtStartAct", Date.ToString("yyyy-MM-dd HH:mm"));

                int iDaysTerm, iSMSDaysTerm, iTodayTerm, iTodaySMSTerm;
                for (int i = 0; i < 8; i++)
                {
                    try { iDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString())); }
                    catch { iDaysTerm = 0; }
                    if (iDaysTerm == 0)
                    {
                        iDaysTerm = i == 1 ? 1 : 5;
                    }
                    try { iSMSDaysTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString())); }
                    catch { iSMSDaysTerm = 0; }
                    if (iSMSDaysTerm == 0)
                    {
                        iSMSDaysTerm = i == 1 ? 1 : 5;
                    }

                    if (i == 0)
                    {
                        try { iTodayTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTerm_" + i.ToString() + "_Esh")); }
                        catch { iTodayTerm = 0; }
                        if (iTodayTerm == 0)
                        {
                            iTodayTerm = iDaysTerm;
                        }
                        try { iTodaySMSTerm = Convert.ToInt32(_mdb.GetParam(ItemId, "iDaysBeforeTermSMS_" + i.ToString() + "_Esh")); }
                        catch { iTodaySMSTerm = 0; }
                        if (iTodaySMSTerm == 0)
                        {
                            iTodaySMSTerm = iSMSDaysTerm;
                        }

                        sql = sql.Replace("@iDaysTerm_" + i.ToString() + "_Esh", iTodayTerm.ToString());
                        sql = sql.Replace("@iSMSDaysTerm_" + i.ToString() + "_Esh", iTodaySMSTerm.ToString());
                    }
                    sql = sql.Replace("@iDaysTerm_" + i.ToString(), iDaysTerm.ToString());
                    sql = sql.Replace("@iSMSDaysTerm_" + i.ToString(), iSMSDaysTerm.ToString());
                }

                string[] sArr = sql.Split(Convert.ToChar("~"));

                _FreeText = _mdb.ds(sArr[6]);
            }
            return _FreeText;
        }

        #endregion FreeText

        #region Welcome Controller
        /// <summary>
        /// Clearing the cache makes the next WelcomeHtml call query and render again.
        /// </summary>
        public void ResetWelcome()
        {
            _Welcome = null;
        }

        /// <summary>
        /// Returns the welcome customer-list HTML, or null. It is null when _Welcome already holds
        /// data, so only the first call after a reset renders, and null on any failure.
        /// ReWelcomeHtml resets first and so always tries to render.
        /// </summary>
        public string WelcomeHtml()
        {
            try
            {
                if (_Welcome != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                // Example: a default item of 12 renders item 12 with bHeadOffice false. A default
                // of 0 uses the station's own item with its head-office flag.
                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                return CustomersHtml(Welcome(bHeadOffice, dt.Now(), iId), bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Projects each row into a Guest, serializes a GuestList with EzSerializer and transforms
        /// it with CrmCustomerList.xsl. A null ds gives a null guest list but still carries iLang
        /// and bHeadOffice. A fresh transform is compiled on every call, unlike Load's shared one.
        /// </summary>
        private string CustomersHtml(DataSet ds, bool HeadOffice)
        {
            List<Guest> items = null;
            if (ds != null)
            {
                // Absorbs column-type differences between queries. A string bShowMail or bShowSMS
                // of "1" becomes 1 and any other string becomes 0; otherwise the value must be
                // int. iLang may be int, short or byte. Any other type makes Field throw, which
                // the calling controller turns into null.
                items = ds.Tables[0].AsEnumerable()
                    .Select(clients => new Guest()
                    {
                        sFullName = clients.Field<string>("sFullName"),
                        bShowMail = clients["bShowMail"].GetType() == typeof(string) ? clients.Field<string>("bShowMail") == "1" ? 1 : 0 : clients.Field<int>("bShowMail"),
                        iLang = clients["iLang"].GetType() == typeof(int) ? clients.Field<int>("iLang") : clients["iLang"].GetType() == typeof(short) ? clients.Field<short>("iLang") : clients.Field<byte>("iLang"),
                        iClientId = clients.Field<int>("iClientId"),
                        iItemId = clients.Field<short>("iItemId"),
                        sEmailAdd = clients.Field<string>("sEmailAdd"),
                        bShowSMS = clients["bShowSMS"].GetType() == typeof(string) ? clients.Field<string>("bShowSMS") == "1" ? 1 : 0 : clients.Field<int>("bShowSMS"),
                        sTel = clients.Field<string>("sTel")
                    }).ToList();

            }
            GuestList gl = new GuestList() { Guests = items, iLang = (short)_Settings.Token.iLang, bHeadOffice = HeadOffice };
            string xml = new EzSerializer<GuestList>().Serialize(gl);
            XmlDocument d = new XmlDocument();
            d.LoadXml(xml);
            XslCompiledTransform trans = new XslCompiledTransform();
            string sXslTransPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "CrmCustomerList.xsl");
            trans.Load(sXslTransPath);
            StringWriter stringWriter = new StringWriter(new StringBuilder());
            trans.Transform(d, null, stringWriter);
            string _BirthdayHtml = stringWriter.ToString();
            return _BirthdayHtml;
        }
        /// <summary>
        /// Reset and render in one step, used when the cached list must be rebuilt.
        /// </summary>
        public string ReWelcomeHtml() { ResetWelcome(); return WelcomeHtml(); }
        #endregion Welcome Controller

        #region Byebye Controller
        public void ResetByebye()
        {
            _Byebye = null;
        }

        /// <summary>
        /// Departure counterpart of WelcomeHtml. It returns null whenever _Byebye already holds
        /// data, and Byebye stores null when the type is switched off.
        /// </summary>
        public string ByebyeHtml()
        {
            try
            {
                if (_Byebye != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }

                return CustomersHtml(Byebye(bHeadOffice, dt.Now(), iId), bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Forces a fresh departure query and rendering.
        /// </summary>
        public string ReByebyeHtml() { ResetByebye(); return ByebyeHtml(); }
        #endregion Byebye Controller

        #region Birthday COntroller
        public void ResetBday()
        {
            _Birthday = null;
        }

        /// <summary>
        /// Birthday counterpart of WelcomeHtml. Exceptions thrown by Birthday, which has no catch
        /// of its own, end here and give null.
        /// </summary>
        public string BdayHtml()
        {
            try
            {
                if (_Birthday != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                // The empty DataSet created here is immediately replaced by the cached or newly
                // queried birthday set.
                DataSet onlyThoseHavingLastBirthday = new DataSet();
                onlyThoseHavingLastBirthday = Birthday(bHeadOffice, dt.Now(), iId);

                return CustomersHtml(onlyThoseHavingLastBirthday, bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }
        public string ReBdayHtml() { ResetBday(); return BdayHtml(); }
        #endregion Birthday Controller

        #region Anni COntroller
        public void ResetAnni()
        {
            _Anniversary = null;
        }

        /// <summary>
        /// Anniversary counterpart of WelcomeHtml, with the same item resolution and the same null
        /// results.
        /// </summary>
        public string AnniHtml()
        {
            try
            {
                if (_Anniversary != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                DataSet onlyThoseHavingLastAnniversary = Anniversary(bHeadOffice, dt.Now(), iId);
                return CustomersHtml(onlyThoseHavingLastAnniversary, bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }
        public string ReAnniHtml() { ResetAnni(); return AnniHtml(); }
        #endregion Anni Controller

        #region Spa Controller
        public void ResetSpa()
        {
            _Spa = null;
        }

        /// <summary>
        /// Spa counterpart of WelcomeHtml. When Spa has SMS off the list renders with no guests.
        /// </summary>
        public string SpaHtml()
        {
            try
            {
                if (_Spa != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                return CustomersHtml(Spa(bHeadOffice, dt.Now(), iId), bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }

        public string ReSpaHtml() { ResetSpa(); return SpaHtml(); }
        #endregion Spa Controller

        #region FreeContr
        public void ResetFText()
        {
            _FreeText = null;
        }

        /// <summary>
        /// Free-text counterpart of WelcomeHtml. The free-text query runs for every language.
        /// </summary>
        public string FTextHtml()
        {
            try
            {
                if (_FreeText != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                return CustomersHtml(FreeText(bHeadOffice, dt.Now(), iId), bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }

        public string ReFTextHtml() { ResetFText(); return FTextHtml(); }
        #endregion FreeContr

        #region Rosh Controller
        public void ResetRosh()
        {
            _RoshHashana = null;
        }

        /// <summary>
        /// Rosh Hashana counterpart of WelcomeHtml. For non-English tokens RoshHashana returns
        /// null, so the rendered list has no guests.
        /// </summary>
        public string RoshHtml()
        {
            try
            {
                if (_RoshHashana != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                return CustomersHtml(RoshHashana(bHeadOffice, dt.Now(), iId), bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }

        public string ReRoshHtml() { ResetRosh(); return RoshHtml(); }
        #endregion Rosh Controller

        #region Pass Controller
        public void ResetPass()
        {
            _Passover = null;
        }

        /// <summary>
        /// Passover counterpart of WelcomeHtml, with the same English-only data as RoshHtml.
        /// </summary>
        public string PassHtml()
        {
            try
            {
                if (_Passover != null)
                    return null;
                bool bHeadOffice = false;
                short iId = 0;
                if (_Settings.Token.eHeadOfficeType == eHeadOffice_t.Client)
                {
                }
                else if (
                        _Settings.Token.eHeadOfficeType == eHeadOffice_t.Office
                        || (_Settings.Token.bHeadOfficeStation && !_Settings.Token.Item.bSlave)
                        )
                {
                    iId = Convert.ToInt16(_mdb.GetParam("iDefaultItemId"));
                }

                if (iId > 0)
                {
                    bHeadOffice = false;
                }
                else
                {
                    bHeadOffice = _Settings.Token.bHeadOfficeStation;
                    iId = _Settings.Token.iItemId;
                }
                return CustomersHtml(Passover(bHeadOffice, dt.Now(), iId), bHeadOffice);
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Forces a fresh Passover query and rendering.
        /// </summary>
        public string RePassHtml() { ResetPass(); return PassHtml(); }
        #endregion Pass Controller

        #endregion Methods
    }
}
