/*
 * Renders lists of clients as HTML inside a hosted WebBrowser. Client rows come from the database,
 * or from a caller-supplied DataSet, and are turned into NewDataSet/Table XML. Short lists are
 * padded with blank rows, and the root is decorated with layout and mode flags. The result is run
 * through ClientList.xsl using the XslCompiledTransform shared in _Settings, and the HTML is
 * written into the page's "Content" element. Both list methods return the final XML, not the HTML.
 * MarkClient later moves a check-mark image between rows of that rendered page.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.IO;


using EZCommon;
using EZdb;
using EZMisc;
using EZMiscForms;
using System.Windows;

namespace MidaLia
{
    class CClientList
    {
        /// <summary>
        /// Host control whose document must contain a "Content" element for the list and
        /// "imgMark;item;client" elements for the row markers; its Height also sets the list height
        /// passed to the stylesheet.
        /// </summary>
        private WebBrowser _WebBrowser;
        /// <summary>
        /// Database access taken from the settings object at construction; used for the list
        /// queries, the stored SQL text and the dtLastUpd_CalcDtLastOrder parameter.
        /// </summary>
        private CMdb _mdb;
        private CSettings _Settings;
        /// <summary>
        /// Token captured once in the constructor; other code reads _Settings.Token directly, so
        /// both must refer to the same token for the item ids to agree.
        /// </summary>
        private CInfoToken _Token;

        /// <summary>
        /// Only copies references; no database or browser work happens until Load or
        /// xmlLoadClientsList is called.
        /// </summary>
        public CClientList(WebBrowser a_WebBrowser, CSettings a_Settings)
        {
            _WebBrowser = a_WebBrowser;
            _Settings = a_Settings;
            _mdb = _Settings.mdb;
            _Token = _Settings.Token;
        }

        /// <summary>
        /// Quick name search: ByLikeExpr with language 0, no status filter and the newsletter and
        /// contact flags set, though the ByLikeExpr branch ignores everything except sLikeExpr.
        /// </summary>
        public string Load(string sLikeExpr)
        {
            return Load(eSearchType_t.ByLikeExpr, sLikeExpr, 0, 0, true, true, true, false);
        }

        /// <summary>
        /// Same as the full overload with iGeneralValue fixed at 0, which only the BirthDay and
        /// Marriage branches read.
        /// </summary>
        public string Load(eSearchType_t eSearchType, string sLikeExpr, short iLang, int iClientStatus, bool bIntersectionTrue_UnionFalse, bool bWithContacts, bool bWithout_RemNewsGroup, bool bWithNoClientStatus)
        {
            return Load(eSearchType, sLikeExpr, iLang, iClientStatus, bIntersectionTrue_UnionFalse, bWithContacts, bWithout_RemNewsGroup, bWithNoClientStatus, 0);
        }

        /// <summary>
        /// For searches driven by one number, such as BirthDay or Marriage, where iGeneralValue is
        /// the month offset from today; the text and filter arguments are blanked.
        /// </summary>
        public string Load(eSearchType_t eSearchType, int iGeneralValue, short iLang)
        {
            return Load(eSearchType, "", iLang, 0, false, false, false, false, iGeneralValue);
        }

        /// <summary>
        /// Packs the range into sLikeExpr as "yyyy-MM-dd~yyyy-MM-dd". This is the form the
        /// GuestsBetweenDates, NewClients and BlackList branches split on '~', so those types
        /// should be called through this overload.
        /// </summary>
        public string Load(eSearchType_t eSearchType, DateTime dtStart, DateTime dtEnd, short iLang)
        {
            return Load(eSearchType, dtStart.ToString("yyyy-MM-dd") + "~" + dtEnd.ToString("yyyy-MM-dd"), iLang, 0, false, false, false, false, 0);
        }

        /// <summary>
        /// Builds the XML for the chosen search type, adds root flags, transforms it to HTML,
        /// writes it into "Content" and returns the XML. It returns "" without rendering only when
        /// the GuestsBetweenDates pre-update fails.
        /// </summary>
        public string Load(eSearchType_t eSearchType, string sLikeExpr, short iLang, int iClientStatus, bool bIntersectionTrue_UnionFalse, bool bWithContacts, bool bWithout_RemNewsGroup, bool bWithNoClientStatus, int iGeneralValue)
        {
            string Out = "";
            string xslPath;
            string Html = "";
            StringWriter stringWriter = new StringWriter(new StringBuilder());
            XmlDataDocument xmlDataDocument;
            string sXml = "";
            string sSQL = "";
            string[] arrSQL;
            int ListCount = 0;

            // Resolves the language-specific path of ClientList.xsl; it is loaded later, just
            // before the transform.
            xslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, @"ClientList.xsl");
            xmlDataDocument = new XmlDataDocument();

            // Foreign items get 17 empty rows and no data; ListCount stays 0, so no iListCount
            // element is added below.
            if (_Settings.Token.Item.bForeignItem)
            {
                try
                {
                    sXml = "<NewDataSet>";
                    for (int i = 0; i < 17; i++)
                    {
                        sXml += "<Table><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                    }
                    sXml += "</NewDataSet>";
                }
                catch { }
            }
            else
            {
                // Name search: the DataSet's own XML is used as is, so the elements are whatever
                // columns dsClientList returns.
                if (eSearchType == eSearchType_t.ByLikeExpr)
                {
                    DataSet ds = _mdb.dsClientList(_Settings.Token.iParentItemId, sLikeExpr);
                    sXml = ds.GetXml();
                    ListCount = ds.Tables[0].Rows.Count;

                    try
                    {
                        // The closing tag is removed so blank rows can be appended and the tag
                        // re-added. For an empty result the whole string is reset to a bare
                        // opening tag. Only fewer than 14 rows triggers padding, which fills up to
                        // 17: 5 rows gains 12 blanks, while 15 rows gains none.
                        sXml = sXml.Replace("</NewDataSet>", "");
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            sXml = "<NewDataSet>";
                        }
                        if (ds.Tables[0].Rows.Count < 14)
                        {
                            for (int i = ds.Tables[0].Rows.Count; i < 17; i++)
                            {
                                sXml += "<Table><iItemId></iItemId><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                            }
                        }
                        sXml += "</NewDataSet>";
                    }
                    catch { }
                    // Collapses ampersands that arrive escaped twice back to a single escape, so
                    // the page shows "&" rather than "&amp;".
                    sXml = sXml.Replace("&amp;amp;", "&amp;");
                }
                else if (eSearchType == eSearchType_t.BirthDay || eSearchType == eSearchType_t.Marriage)
                {
                    #region sSQL

                    // The stored ClientList SQL holds several statements separated by '~'; index 1
                    // is the birthday query and index 2 the marriage query.
                    sSQL = _mdb.SQLQuery("ClientList");
                    arrSQL = sSQL.Split(Convert.ToChar("~"));
                    if (eSearchType == eSearchType_t.BirthDay)
                    {
                        sSQL = arrSQL[1];
                    }
                    else
                    {
                        sSQL = arrSQL[2];
                    }
                    sSQL = sSQL.Replace("@iParentItemId", _Settings.Token.iParentItemId.ToString());
                    // @dtDate is today moved by iGeneralValue months: with 2 the query compares
                    // against the date two months ahead, and with 0 against today.
                    DateTime dtBirthCompare = DateTime.Now;
                    dtBirthCompare = dtBirthCompare.AddMonths(iGeneralValue);
                    sSQL = sSQL.Replace("@dtDate", dtBirthCompare.ToString("yyyy-MM-dd"));

                    #endregion
                    DataSet ds = _mdb.ds(sSQL);

                    #region Create sXml
                    // Rebuilds the XML by hand rather than using GetXml, so each column becomes a
                    // child element named after the column and holding its text.
                    XmlDocument doc = new XmlDocument();
                    xmlDataDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                    XmlElement elm_root = doc.CreateElement("NewDataSet");
                    doc.AppendChild(elm_root);

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        XmlElement elmRow = doc.CreateElement("Table");
                        elm_root.AppendChild(elmRow);
                        for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                        {
                            string sCol, sType;

                            sCol = ds.Tables[0].Rows[i][j].ToString();
                            sType = ds.Tables[0].Columns[j].DataType.ToString();
                            // DateTime values are reformatted with the current culture's short
                            // date. Null cells give empty text and are skipped, and an unparsable
                            // value keeps its raw text because the exception is swallowed.
                            if (ds.Tables[0].Columns[j].DataType.ToString() == "System.DateTime")
                            {
                                XmlElement elm_ch;
                                try
                                {
                                    if (sCol.Length > 0)
                                    {
                                        DateTime dt = Convert.ToDateTime(sCol);
                                        sCol = dt.ToShortDateString();
                                    }
                                }
                                catch { }
                                elm_ch = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                                XmlText txt = doc.CreateTextNode(sCol);
                                elm_ch.AppendChild(txt);
                                elmRow.AppendChild(elm_ch);
                            }
                            else
                            {
                                XmlElement elm_ch = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                                XmlText txt = doc.CreateTextNode(sCol);
                                elm_ch.AppendChild(txt);
                                elmRow.AppendChild(elm_ch);
                            }
                        }
                    }
                    sXml = doc.OuterXml;
                    #endregion
                    // ListCount is the real row count, taken before padding, so blank rows are
                    // never counted.
                    ListCount = ds.Tables[0].Rows.Count;

                    try
                    {
                        sXml = sXml.Replace("</NewDataSet>", "");
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            sXml = "<NewDataSet>";
                        }
                        // Same padding rule as above: below 14 rows, blank rows are added until
                        // there are 17.
                        if (ds.Tables[0].Rows.Count < 14)
                        {
                            for (int i = ds.Tables[0].Rows.Count; i < 17; i++)
                            {
                                sXml += "<Table><iItemId></iItemId><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                            }
                        }
                        sXml += "</NewDataSet>";
                    }
                    catch { }
                }
                else if (eSearchType == eSearchType_t.GuestsBetweenDates || eSearchType == eSearchType_t.NewClients || eSearchType == eSearchType_t.BlackList)
                {
                    #region sSQL

                    // All three date-range modes read sLikeExpr as "start~end". Text without a '~'
                    // or with an unparsable date throws here, because this part has no try block.
                    sSQL = _mdb.SQLQuery("ClientList");
                    arrSQL = sSQL.Split(Convert.ToChar("~"));
                    string[] arrLikeExpr = sLikeExpr.Split(Convert.ToChar("~"));
                    DateTime dtStart = Convert.ToDateTime(arrLikeExpr[0]);
                    DateTime dtEnd = Convert.ToDateTime(arrLikeExpr[1]);
                    // Before listing guests, refreshes each client's CalcDtLastOrder from orders
                    // found by query 10. That query covers the requested range and, through
                    // @dtDate, everything since the stored last-update date.
                    if (eSearchType == eSearchType_t.GuestsBetweenDates)
                    {
                        DateTime dtUpdMaxEnd = _mdb.GetdtParam("dtLastUpd_CalcDtLastOrder");
                        DateTime dtNow = DateTime.Now;
                        sSQL = arrSQL[10];
                        sSQL = sSQL.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                        sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                        // The end date is moved back one day for guests, so the range excludes
                        // dtEnd itself; an end on the 10th queries through the 9th.
                        sSQL = sSQL.Replace("@dtEnd", (dtEnd.AddDays(-1)).ToString("yyyy-MM-dd"));
                        sSQL = sSQL.Replace("@dtDate", dtUpdMaxEnd.ToString("yyyy-MM-dd"));

                        #endregion
                        DataSet ds_Clients_Ordered_Between_dtStart_dtEnd = _mdb.ds(sSQL);

                        bool bRes = true;
                        // Writes each client's latest order end date to Clients in order. The loop
                        // stops at the first failed update, and rows already written stay written.
                        for (int i = 0; bRes && i < ds_Clients_Ordered_Between_dtStart_dtEnd.Tables[0].Rows.Count; i++)
                        {
                            DataRow dr = ds_Clients_Ordered_Between_dtStart_dtEnd.Tables[0].Rows[i];
                            DateTime dtMaxOrderDate = Convert.ToDateTime(dr["dtMaxEnd"]);
                            // The row is updated under the parent item id, while the order query
                            // above was filtered by the item's own iItemId.
                            sSQL = string.Format("update Clients set CalcDtLastOrder = '{2}' where iItemId = {0} and iClientId = {1}", _Settings.Token.iParentItemId, dr["iClientId"].ToString(), Convert.ToDateTime(dr["dtMaxEnd"]).ToString("yyyy-MM-dd"));
                            bRes = _mdb.ExecuteSQL(sSQL);
                        }
                        // On any failed update, message 45 is shown and the method returns ""
                        // before the list query runs, leaving the page content unchanged.
                        if (!bRes)
                        {
                            EZMiscForms.CMsg.Show(_Settings.Token, _mdb.Msg(45, _Settings.Token.eLang), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return "";
                        }
                        // The stored mark is set five days before now, so the next refresh
                        // re-reads the last five days of orders rather than starting exactly at
                        // this run.
                        _mdb.SetParam("dtLastUpd_CalcDtLastOrder", dtNow.AddDays(-5));
                    }

                    #region sSQL

                    // Query 3 lists guests, 4 new clients and 5 the black list. Each may use any
                    // of @iItemId, @iParentItemId, @dtStart and @dtEnd.
                    if (eSearchType == eSearchType_t.GuestsBetweenDates)
                    {
                        sSQL = arrSQL[3];
                    }
                    else if (eSearchType == eSearchType_t.NewClients)
                    {
                        sSQL = arrSQL[4];
                    }
                    else
                    {
                        sSQL = arrSQL[5];
                    }
                    sSQL = sSQL.Replace("@iItemId", _Settings.Token.iItemId.ToString());
                    sSQL = sSQL.Replace("@iParentItemId", _Settings.Token.iParentItemId.ToString());
                    sSQL = sSQL.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                    // Only the guest query uses the one-day-earlier end; new clients and the black
                    // list include dtEnd.
                    if (eSearchType == eSearchType_t.GuestsBetweenDates)
                    {
                        sSQL = sSQL.Replace("@dtEnd", (dtEnd.AddDays(-1)).ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        sSQL = sSQL.Replace("@dtEnd", dtEnd.ToString("yyyy-MM-dd"));
                    }
                    #endregion
                    DataSet ds = _mdb.ds(sSQL);


                    #region Create sXml
                    // Same column-to-element conversion and short-date formatting as in the
                    // birthday branch.
                    XmlDocument doc = new XmlDocument();
                    xmlDataDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                    XmlElement elm_root = doc.CreateElement("NewDataSet");
                    doc.AppendChild(elm_root);

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        XmlElement elmRow = doc.CreateElement("Table");
                        elm_root.AppendChild(elmRow);
                        for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                        {
                            string sCol, sType;

                            sCol = ds.Tables[0].Rows[i][j].ToString();
                            sType = ds.Tables[0].Columns[j].DataType.ToString();
                            if (ds.Tables[0].Columns[j].DataType.ToString() == "System.DateTime")
                            {
                                XmlElement elm_ch;
                                try
                                {
                                    if (sCol.Length > 0)
                                    {
                                        DateTime dt = Convert.ToDateTime(sCol);
                                        sCol = dt.ToShortDateString();
                                    }
                                }
                                catch { }
                                elm_ch = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                                XmlText txt = doc.CreateTextNode(sCol);
                                elm_ch.AppendChild(txt);
                                elmRow.AppendChild(elm_ch);
                            }
                            else
                            {
                                XmlElement elm_ch = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                                XmlText txt = doc.CreateTextNode(sCol);
                                elm_ch.AppendChild(txt);
                                elmRow.AppendChild(elm_ch);
                            }
                        }
                    }
                    sXml = doc.OuterXml;
                    #endregion
                    ListCount = ds.Tables[0].Rows.Count;

                    try
                    {
                        sXml = sXml.Replace("</NewDataSet>", "");
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            sXml = "<NewDataSet>";
                        }
                        // Same padding rule: fewer than 14 real rows are filled out to 17.
                        if (ds.Tables[0].Rows.Count < 14)
                        {
                            for (int i = ds.Tables[0].Rows.Count; i < 17; i++)
                            {
                                sXml += "<Table><iItemId></iItemId><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                            }
                        }
                        sXml += "</NewDataSet>";
                    }
                    catch { }
                }
                else
                {
                    #region sSQL

                    // Advanced and any other search types build their SQL inline. A phone stored
                    // as '0' is returned blank, and a null bNoNewsLetter counts as 0.
                    sSQL = "SELECT C.iItemId, C.iClientId, C.sFullName, case when C.sTel1 = '0' then '' else C.sTel1 end as sTel1";
                    sSQL += " ,C.sAddress, C.sAddress2, C.sZipCode, case when C.bNoNewsLetter is null then 0 else C.bNoNewsLetter end as bNoNewsLetter";
                    sSQL += " from Clients as C inner join Items as I on C.iItemId = I.iItemId";
                    // Without contacts, clients linked as the right side of an active AContact
                    // join are excluded. The left join keeps every client, and the null test keeps
                    // only those with no such join.
                    if (!bWithContacts)
                    {
                        sSQL += " left join tblJoins as J ON J.iItemId = C.iItemId and J.iRightId = C.iClientId and J.iJoinType = @iJoinType and J.bActive = 1";
                        sSQL = sSQL.Replace("@iJoinType", ((int)eJoinType_t.AContact).ToString());
                        sSQL = sSQL + " WHERE I.iItemId = " + _Settings.Token.iParentItemId.ToString() + " and J.ileftId is null";
                    }
                    else
                    {
                        sSQL = sSQL + " WHERE I.iItemId = " + _Settings.Token.iParentItemId.ToString();
                    }
                    // Language -1 means all languages; 0 and above filter on that language. The
                    // one-argument Load passes 0, but its ByLikeExpr branch never reaches this
                    // code.
                    if (iLang > -1)
                    {
                        sSQL = sSQL + " AND C.iLang = " + iLang.ToString();
                    }
                    // iClientStatus is a bit mask, and each set bit becomes one test on C.iStatus.
                    // With 5 and intersection: ((C.iStatus & 1)>0) AND ((C.iStatus & 4)>0). With
                    // union, the AND becomes OR. The loop doubles i while it stays at or below the
                    // mask.
                    if (iClientStatus > 0)
                    {
                        string sClientStatus = "";
                        for (int i = 1; i <= iClientStatus; i = i * 2)
                        {
                            if ((i & iClientStatus) > 0)
                            {
                                sClientStatus = sClientStatus + (sClientStatus.Length > 0 ? (bIntersectionTrue_UnionFalse ? " AND " : " OR ") : " ") + "((C.iStatus & " + i.ToString() + ")>0)";
                            }
                        }
                        if (sClientStatus.Length > 0)
                        {
                            // With bWithNoClientStatus, clients with status 0 are also admitted,
                            // giving AND ((C.iStatus = 0) OR (C.iStatus > 0 AND (bit tests))); the
                            // extra "))" closes these brackets.
                            if (bWithNoClientStatus)
                            {
                                sSQL += " AND ((C.iStatus = 0) OR (C.iStatus > 0";
                            }
                            else
                            {
                                sSQL += " AND C.iStatus > 0";
                            }
                            sSQL += " AND (";
                            sSQL += sClientStatus;
                            sSQL += ")";
                            if (bWithNoClientStatus)
                            {
                                sSQL += "))";
                            }
                        }
                    }
                    else if (bWithNoClientStatus)
                    {
                        sSQL += " AND C.iStatus = 0";
                    }
                    // Excludes clients who opted out of the newsletter, using the stored column
                    // rather than the null-safe alias.
                    if (bWithout_RemNewsGroup)
                    {
                        sSQL += " AND bNoNewsLetter = 0";
                    }
                    sSQL += " ORDER BY C.sFullName";

                    #endregion

                    DataSet ds = _mdb.ds(sSQL);

                    // This branch uses GetXml directly, so the column names in the SELECT become
                    // the element names.
                    sXml = ds.GetXml();
                    ListCount = ds.Tables[0].Rows.Count;

                    try
                    {
                        sXml = sXml.Replace("</NewDataSet>", "");
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            sXml = "<NewDataSet>";
                        }
                        // Blank rows here carry no iItemId element, unlike the padding in the
                        // other branches.
                        if (ds.Tables[0].Rows.Count < 14)
                        {
                            for (int i = ds.Tables[0].Rows.Count; i < 17; i++)
                            {
                                sXml += "<Table><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                            }
                        }
                        sXml += "</NewDataSet>";
                    }
                    catch { }
                }
            }
            // Height passed to the stylesheet is the browser height less 190 pixels: a 600-pixel
            // browser gives 410.
            int iHeight = _WebBrowser.Height - 140 - 50;
            // Each replace inserts right after the root's opening tag, so later inserts come
            // first. For name search the root begins with bAdvancedSearch, then iListCount when
            // present, then iLang and iHeight, before the rows.
            sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><iHeight>" + iHeight.ToString() + "</iHeight>");
            sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><iLang>" + _Settings.iLang.ToString() + "</iLang>");
            // Every row, blank padding rows included, gets the language so the stylesheet can read
            // it per row.
            sXml = sXml.Replace("<Table>", "<Table><iLang>" + _Settings.iLang.ToString() + "</iLang>");
            // iListCount is only emitted when there are real rows; foreign items and empty results
            // omit it.
            if (ListCount > 0)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><iListCount>" + ListCount.ToString() + "</iListCount>");
            }
            // The flag is 1 only for AdvancedSearch; the date modes add bFilterClients 0, 1 or 2
            // to tell guests, new clients and the black list apart.
            sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bAdvancedSearch>" + (eSearchType == eSearchType_t.AdvancedSearch ? "1" : "0") + "</bAdvancedSearch>");
            if (eSearchType == eSearchType_t.BirthDay)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bShowBirthDay>1</bShowBirthDay>");
            }
            else if (eSearchType == eSearchType_t.Marriage)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bShowMarriage>1</bShowMarriage>");
            }
            else if (eSearchType == eSearchType_t.GuestsBetweenDates)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bFilterClients>0</bFilterClients>");
            }
            else if (eSearchType == eSearchType_t.NewClients)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bFilterClients>1</bFilterClients>");
            }
            else if (eSearchType == eSearchType_t.BlackList)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><bFilterClients>2</bFilterClients>");
            }
            Out = sXml;
            xmlDataDocument.LoadXml(sXml);
            // The transform object lives in _Settings and is created once, then reused by every
            // list. It is reloaded from xslPath on each call, so a stylesheet change on disk takes
            // effect on the next load.
            if (_Settings.transform == null)
            {
                _Settings.transform = new XslCompiledTransform();
            }

            XslCompiledTransform transform = _Settings.transform;

            try
            {
                transform.Load(xslPath);
                transform.Transform(xmlDataDocument, null, stringWriter);
                Html = stringWriter.ToString();
                // Rewires click handlers in the generated HTML to call ClientList_Click on the
                // host's scripting object through window.external, passing the element id rather
                // than the element.
                Html = Html.Replace("ClientList_Click(this)", "window.external.ClientList_Click(this.id)");
                // Replaces every occurrence of the text "Images" in the HTML, not only in image
                // paths, with the images directory from the token.
                Html = Html.Replace("Images", _Settings.Token.sImagesDir);

            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CClientList transform.Load(xslPath): " + sXml, ex);
            }

            // When the page has no "Content" element nothing is shown, but the XML is still
            // returned.
            HtmlElement elmContent = _WebBrowser.Document.GetElementById("Content");
            if (elmContent != null)
            {
                elmContent.InnerHtml = Html;
            }
            return Out;
        }

        /// <summary>
        /// Renders a DataSet the caller has already queried. iFlag picks which contact columns to
        /// show, and iFilterBy carries the same list-mode flags that Load derives from the search
        /// type.
        /// </summary>
        public string xmlLoadClientsList(DataSet ds, long iFilterBy, int iFlag)
        {
            string Out = "";
            string xslPath;
            string Html = "";
            StringWriter stringWriter = new StringWriter(new StringBuilder());
            XmlDataDocument xmlDataDocument;
            string sXml = "";
            int ListCount = 0;


            xslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, @"ClientList.xsl");
            xmlDataDocument = new XmlDataDocument();

            // Foreign items get the same 17 empty rows as in Load, and the DataSet is ignored.
            if (_Settings.Token.Item.bForeignItem)
            {
                try
                {
                    sXml = "<NewDataSet>";
                    for (int i = 0; i < 17; i++)
                    {
                        sXml += "<Table><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                    }
                    sXml += "</NewDataSet>";
                }
                catch { }
            }
            else
            {
                sXml = ds.GetXml();
                ListCount = ds.Tables[0].Rows.Count;

                try
                {
                    sXml = sXml.Replace("</NewDataSet>", "");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        sXml = "<NewDataSet>";
                    }
                    if (ds.Tables[0].Rows.Count < 14)
                    {
                        for (int i = ds.Tables[0].Rows.Count; i < 17; i++)
                        {
                            sXml += "<Table><iItemId></iItemId><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                        }
                    }
                    sXml += "</NewDataSet>";
                }
                catch { }
                sXml = sXml.Replace("&amp;amp;", "&amp;");


                #region Create sXml
                // The final XML is this document. Each row is built column by column with DateTime
                // values shortened, and the flag elements are then appended to the root after all
                // rows.
                XmlDocument doc = new XmlDocument();
                xmlDataDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement elm_root = doc.CreateElement("NewDataSet");
                doc.AppendChild(elm_root);

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    XmlElement elmRow = doc.CreateElement("Table");
                    elm_root.AppendChild(elmRow);
                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                    {
                        string sCol, sType;

                        sCol = ds.Tables[0].Rows[i][j].ToString();
                        sType = ds.Tables[0].Columns[j].DataType.ToString();
                        if (ds.Tables[0].Columns[j].DataType.ToString() == "System.DateTime")
                        {
                            XmlElement elm_ch;
                            try
                            {
                                if (sCol.Length > 0)
                                {
                                    DateTime dt = Convert.ToDateTime(sCol);
                                    sCol = dt.ToShortDateString();
                                }
                            }
                            catch { }
                            elm_ch = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                            XmlText txt = doc.CreateTextNode(sCol);
                            elm_ch.AppendChild(txt);
                            elmRow.AppendChild(elm_ch);
                        }
                        else
                        {
                            XmlElement elm_ch = doc.CreateElement(ds.Tables[0].Columns[j].ColumnName);
                            XmlText txt = doc.CreateTextNode(sCol);
                            elm_ch.AppendChild(txt);
                            elmRow.AppendChild(elm_ch);
                        }
                    }
                }

                #region Add Advanced Search, Show Tel, Show Address, Show Email, Filter by params
                XmlElement elm_ch_rt = doc.CreateElement("bAdvancedSearch");
                XmlText txt_rt = doc.CreateTextNode("1");
                elm_ch_rt.AppendChild(txt_rt);
                elm_root.AppendChild(elm_ch_rt);

                // iFlag bits: 1 shows the phone, 2 the address and 4 the email. With 5, phone and
                // email are shown and the address is hidden.
                bool bShowTel = (iFlag & 0x1) > 0;
                bool bShowAddress = (iFlag & 0x2) > 0;
                bool bShowEmail = (iFlag & 0x4) > 0;

                elm_ch_rt = doc.CreateElement("bShowTel");
                txt_rt = doc.CreateTextNode(bShowTel ? "1" : "0");
                elm_ch_rt.AppendChild(txt_rt);
                elm_root.AppendChild(elm_ch_rt);

                elm_ch_rt = doc.CreateElement("bShowAddress");
                txt_rt = doc.CreateTextNode(bShowAddress ? "1" : "0");
                elm_ch_rt.AppendChild(txt_rt);
                elm_root.AppendChild(elm_ch_rt);

                elm_ch_rt = doc.CreateElement("bShowEmail");
                txt_rt = doc.CreateTextNode(bShowEmail ? "1" : "0");
                elm_ch_rt.AppendChild(txt_rt);
                elm_root.AppendChild(elm_ch_rt);

                // iFilterBy is written in binary and left-padded with zeros to a multiple of 16
                // digits, so reading up to seven digits from the right cannot run off the start: 0
                // becomes sixteen zeros.
                string sFilterBy = Convert.ToString(iFilterBy, 2);
                int iLen = Convert.ToInt32(Math.Ceiling((double)sFilterBy.Length / 16)) * 16;
                string sTmpName = sFilterBy.PadLeft(iLen, '0');
                string sTmpVal;
                sTmpVal = sTmpName.Substring(sTmpName.Length - 1, 1);
                sTmpVal = sTmpName.Substring(sTmpName.Length - 2, 1);
                sTmpVal = sTmpName.Substring(sTmpName.Length - 3, 1);
                // The third digit from the right, bit value 4, turns on the birthday column.
                if (sTmpVal == "1")
                {
                    elm_ch_rt = doc.CreateElement("bShowBirthDay");
                    txt_rt = doc.CreateTextNode(sTmpVal);
                    elm_ch_rt.AppendChild(txt_rt);
                    elm_root.AppendChild(elm_ch_rt);
                }

                // The fourth digit from the right, bit value 8, turns on the marriage column.
                sTmpVal = sTmpName.Substring(sTmpName.Length - 4, 1);
                if (sTmpVal == "1")
                {
                    elm_ch_rt = doc.CreateElement("bShowMarriage");
                    txt_rt = doc.CreateTextNode(sTmpVal);
                    elm_ch_rt.AppendChild(txt_rt);
                    elm_root.AppendChild(elm_ch_rt);
                }

                // Bit values 16, 32 and 64 give bFilterClients 0, 1 and 2. With 20, which is 16
                // plus 4, the list shows birthdays with bFilterClients 0. Several of these bits
                // set produce several bFilterClients elements.
                sTmpVal = sTmpName.Substring(sTmpName.Length - 5, 1);
                if (sTmpVal == "1")
                {
                    elm_ch_rt = doc.CreateElement("bFilterClients");
                    txt_rt = doc.CreateTextNode("0");
                    elm_ch_rt.AppendChild(txt_rt);
                    elm_root.AppendChild(elm_ch_rt);
                }

                sTmpVal = sTmpName.Substring(sTmpName.Length - 6, 1);
                if (sTmpVal == "1")
                {
                    elm_ch_rt = doc.CreateElement("bFilterClients");
                    txt_rt = doc.CreateTextNode(sTmpVal);
                    elm_ch_rt.AppendChild(txt_rt);
                    elm_root.AppendChild(elm_ch_rt);
                }

                sTmpVal = sTmpName.Substring(sTmpName.Length - 7, 1);
                if (sTmpVal == "1")
                {
                    elm_ch_rt = doc.CreateElement("bFilterClients");
                    txt_rt = doc.CreateTextNode("2");
                    elm_ch_rt.AppendChild(txt_rt);
                    elm_root.AppendChild(elm_ch_rt);
                }

                // The count is the caller's rows only; padding added below is not included.
                ListCount = ds.Tables[0].Rows.Count;
                elm_ch_rt = doc.CreateElement("iListCount");
                txt_rt = doc.CreateTextNode(ListCount.ToString());
                elm_ch_rt.AppendChild(txt_rt);
                elm_root.AppendChild(elm_ch_rt);

                #endregion
                
                sXml = doc.OuterXml;
                #endregion

                try
                {
                    // Padding is appended after the flag elements. For an empty DataSet the string
                    // is reset to a bare opening tag, so those flags, bAdvancedSearch included,
                    // are dropped and only blank rows remain.
                    sXml = sXml.Replace("</NewDataSet>", "");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        sXml = "<NewDataSet>";
                    }
                    if (ds.Tables[0].Rows.Count < 14)
                    {
                        for (int i = ds.Tables[0].Rows.Count; i < 17; i++)
                        {
                            sXml += "<Table><iItemId></iItemId><iClientId></iClientId><sFullName></sFullName><sTel1></sTel1></Table>";
                        }
                    }
                    sXml += "</NewDataSet>";
                }
                catch { }
            }
            // Same 190-pixel deduction from the browser height as in Load.
            int iHeight = _WebBrowser.Height - 190;
            sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><iHeight>" + iHeight.ToString() + "</iHeight>");
            sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><iLang>" + _Settings.iLang.ToString() + "</iLang>");
            sXml = sXml.Replace("<Table>", "<Table><iLang>" + _Settings.iLang.ToString() + "</iLang>");
            // The root-level inserts work exactly as in Load, placing these elements before the
            // flags and rows built above.
            if (ListCount > 0)
            {
                sXml = sXml.Replace("<NewDataSet>", "<NewDataSet><iListCount>" + ListCount.ToString() + "</iListCount>");
            }
            Out = sXml;
            xmlDataDocument.LoadXml(sXml);
            if (_Settings.transform == null)
            {
                _Settings.transform = new XslCompiledTransform();
            }

            XslCompiledTransform transform = _Settings.transform;

            // The transform and post-processing match Load: click handlers are rerouted to the
            // host and the text "Images" is replaced. Failures are logged and leave the content
            // empty.
            try
            {
                transform.Load(xslPath);
                transform.Transform(xmlDataDocument, null, stringWriter);
                Html = stringWriter.ToString();
                Html = Html.Replace("ClientList_Click(this)", "window.external.ClientList_Click(this.id)");
                Html = Html.Replace("Images", _Settings.Token.sImagesDir);

            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("CClientList transform.Load(xslPath): " + sXml, ex);
            }

            HtmlElement elmContent = _WebBrowser.Document.GetElementById("Content");
            if (elmContent != null)
            {
                elmContent.InnerHtml = Html;
            }
            return Out;
        }

        /// <summary>
        /// Moves the row marker: the previous row's marker cell is emptied, then the new one gets
        /// an image and focus. Marker ids have the form "imgMark;item;client", so the stylesheet
        /// must emit them that way. Missing elements are skipped, and the method always returns
        /// true.
        /// </summary>
        public bool MarkClient(short iItemId, int iClientId, int iPrevClientId, short iPrevItemId)
        {
            HtmlElement elmDIV = _WebBrowser.Document.GetElementById("imgMark" + ";" + iPrevItemId.ToString() + ";" + iPrevClientId.ToString());
            if (elmDIV != null)
            {
                elmDIV.InnerHtml = "";
            }
            elmDIV = _WebBrowser.Document.GetElementById("imgMark" + ";" + iItemId.ToString() + ";" + iClientId.ToString());
            if (elmDIV != null)
            {
                // The image file depends on the interface language: English uses CheckIn.png and
                // every other language CheckOut.png.
                if (_Settings.Token.eLang == eLang_t.english)
                {
                    elmDIV.InnerHtml = "<img src=\"" + _Settings.Token.sImagesDir + "CheckIn.png\" />";
                }
                else
                {
                    elmDIV.InnerHtml = "<img src=\"" + _Settings.Token.sImagesDir + "CheckOut.png\" />";
                }
                elmDIV.Focus();
            }

            return true;

        }
    }
}
