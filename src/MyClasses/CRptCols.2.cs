/*
 * Builds the report XML that the report factory base class expects, from the first table of a
 * DataSet. Three factories share one XML shape. A NewDataSet root holds the report name, the
 * language number and the current time, then a Section with a Header of Col elements followed by
 * one Line per data row. The orders factory filters and sorts the view and reads its column list
 * and widths from a stored parameter. The inquiry factories take every column of the table. Each
 * factory passes the DataView it used back through the ref dvData argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using EZMisc;
using System.Xml;
using System.Windows.Forms;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// Orders report whose columns, widths and order come from the CRptCols setting stored under
    /// "RptOrders_Edt" for the token's item, not from the table's own columns.
    /// </summary>
    public class CXmlRptOrders_AllColumns : EZMiscForms.BCXmlRptFactory
    {
        /// <summary>
        /// Builds sFilter from the filter arrays and applies it to the table's default view,
        /// together with the sort. It then writes header columns from the stored column list and
        /// one Line per visible row. sFilter, sSort and dvData are written back to the caller. Any
        /// exception is logged and yields an empty string instead of XML.
        /// </summary>
        public override string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds,DataSet dsData_Prev, 
            ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlDeclaration decRoot = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement eData; XmlElement eSec; XmlElement eLine; XmlElement eCol; XmlElement eHead; XmlElement eSection;
                XmlText txt;

                {
                    eHead = null;

                    //Create a filtered DataView and fetch it to be consumed.
                    string sValue = "";
                    // DefaultView is the table's shared view, so the RowFilter and Sort set below
                    // stay on the table after this method returns.
                    DataView dv = ds.Tables[0].DefaultView;

                    //Create filter string from relevant filter controls.
                    sFilter = "";
                    // The four arrays are parallel, and index i describes one filter control. Only
                    // entries whose abUseFilter flag is true add a clause, and clauses are joined
                    // with " and ".
                    for (int i = 0; i < abUseFilter.Length; i++)
                    {
                        if ((bool)abUseFilter.GetValue(i) == true)
                        {
                            sValue = asFilterValue.GetValue(i).ToString();

                            // The room filter value holds two numbers separated by '^'. For
                            // example "5^12" adds " iItemId = 5 and iRoomId = 12". A first part of
                            // "0" adds no clause at all.
                            if (asFilterName.GetValue(i) == "sRoomId")
                            {
                                // A value without '^' leaves asPair with one element, so asPair[1]
                                // would throw unless the first part is "0".
                                string[] asPair = sValue.Split(Convert.ToChar("^"));
                                if (asPair[0] != "0")
                                {
                                    if (sFilter.Length > 0)
                                        sFilter = sFilter + " and ";
                                    sFilter = sFilter + " iItemId = " + asPair[0] + " and iRoomId = " + asPair[1];
                                }
                            }
                            else
                            {
                                // A value that does not parse as an integer counts as 0, and 0 or
                                // any negative number adds no clause, so such a filter control is
                                // ignored.
                                int iVal = 0;
                                try
                                {
                                    iVal = Convert.ToInt32(sValue);
                                }
                                catch { iVal = 0; }

                                // The nested if has no braces, so only positive values reach the
                                // SimpleFilter check. Entries named SimpleFilter never add a
                                // clause here.
                                if (iVal > 0)
                                    if (asFilterName.GetValue(i) != "SimpleFilter")
                                    {
                                        if (sFilter.Length > 0)
                                            sFilter = sFilter + " and ";

                                        // When abZeroExists is set for this entry, the stored
                                        // value is one higher than the field value, so a value of
                                        // 3 appends "name=2". Otherwise the value is used as
                                        // given, for example "name=3".
                                        sFilter = sFilter + asFilterName.GetValue(i) + "=" + ((Convert.ToBoolean(abZeroExists.GetValue(i)) == true) ? (Convert.ToInt32(sValue) - 1).ToString() : sValue);
                                    }
                            }
                        }
                    }
                    // A sort on "Price" is redirected to the "cPrice" column, so "Price desc"
                    // becomes "cPrice desc". A sort that already names cPrice is left unchanged.
                    if (sSort.IndexOf("cPrice") == -1 && sSort.IndexOf("Price") > -1)
                    {
                        sSort = sSort.Replace("Price", "cPrice");
                    }
                    dv.RowFilter = sFilter;
                    // An empty sort falls back to dtStart and also writes dtStart back into the
                    // caller's sSort, so the header below can mark that column as sorted.
                    if (sSort == "")
                        dv.Sort = sSort = "dtStart";
                    else
                    {
                        // DataView.Sort throws on a column name the table lacks. The view then
                        // sorts by dtStart, but the caller's sSort keeps the rejected text.
                        try
                        {
                            dv.Sort = sSort;
                        }
                        catch { dv.Sort = "dtStart"; }
                    }
                    // Hands the filtered and sorted view back to the caller, so the caller sees
                    // the same rows in the same order as the Line elements.
                    dvData = dv;
                    //Create Header Useful data
                    eData = doc.CreateElement("NewDataSet");
                    // The document has no root yet, so DocumentElement is null and InsertBefore
                    // appends the declaration. The root added next therefore comes after the
                    // declaration.
                    doc.InsertBefore(decRoot, doc.DocumentElement);
                    doc.AppendChild(eData);

                    //@RptName
                    eSec = doc.CreateElement("sRptName");
                    txt = doc.CreateTextNode(a_sRptName);
                    eSec.AppendChild(txt);
                    eData.AppendChild(eSec);

                    // The language enum is written as its integer value.
                    eSec = doc.CreateElement("iLang");
                    txt = doc.CreateTextNode(((int)_Token.eLang).ToString());
                    eSec.AppendChild(txt);
                    eData.AppendChild(eSec);

                    //@dToday
                    eSec = doc.CreateElement("sdtNow");
                    // The timestamp uses the current culture's short date and short time formats.
                    txt = doc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                    eSec.AppendChild(txt);
                    eData.AppendChild(eSec);

                    //Fetch report cols parameters
                    CRptCols aRptCols = new CRptCols();
                    try
                    {
                        // The stored setting is parsed into lstColls, which drives the header, the
                        // widths and each line's cells. If reading or parsing throws, aRptCols
                        // becomes null.
                        aRptCols.FromString(_mdb.GetParamLong(_Token.iItemId, "RptOrders_Edt"));
                    }
                    catch { aRptCols = null; }

                    //Create report columns data
                    eSection = doc.CreateElement("Section");
                    eData.AppendChild(eSection);
                    eHead = doc.CreateElement("Header");
                    eSection.AppendChild(eHead);

                    // Widths are scaled so the columns share 100 percent. In this sum a column
                    // with width 0 counts as 3.
                    int sum = 0;
                    decimal ratio = 0; // sum * ratio = 100
                    foreach (KeyValuePair<string, CRptCol> data in aRptCols.lstColls)
                    {
                        CRptCol aRptCol = data.Value;
                        sum += (aRptCol.iWidth == 0 ? 3 : aRptCol.iWidth);
                    }

                    // Example: widths 10, 0 and 20 give sum 33 and ratio 100/33, about 3.0303.
                    ratio = Convert.ToDecimal(100) / Convert.ToDecimal(sum);

                    int iCol = 0;
                    foreach (KeyValuePair<string, CRptCol> data in aRptCols.lstColls)
                    {
                        CRptCol aRptCol = data.Value;

                        eCol = doc.CreateElement("Col");
                        eHead.AppendChild(eCol);

                        string sColHeadTranslated = _Token.Dictionary.Translate(aRptCol.sCol);
                        string sColName = aRptCol.sCol;
                        // Picks the header text. Fixed names get their own translations, the three
                        // custom fields take their labels from item parameters, and all other
                        // names go through the prefix-stripping lookup below.
                        switch (sColName)
                        {
                            case "iLineType":
                                sColHeadTranslated = _Token.Dictionary.Translate("Type");
                                break;
                            // The custom field label is the item's CustField_Name_n parameter. A
                            // null parameter falls back to the raw column name.
                            case "iSelfCustFld_0":
                                sColHeadTranslated = _mdb.GetParam(_Token.iItemId, "CustField_Name_0");
                                if (sColHeadTranslated == null)
                                    sColHeadTranslated = aRptCol.sCol;
                                break;
                            case "iSelfCustFld_1":
                                sColHeadTranslated = _mdb.GetParam(_Token.iItemId, "CustField_Name_1");
                                if (sColHeadTranslated == null)
                                    sColHeadTranslated = aRptCol.sCol;
                                break;
                            case "iSelfCustFld_2":
                                sColHeadTranslated = _mdb.GetParam(_Token.iItemId, "CustField_Name_2");
                                if (sColHeadTranslated == null)
                                    sColHeadTranslated = aRptCol.sCol;
                                break;
                            case "bMarkPaid":
                                sColHeadTranslated = _Token.Dictionary.Translate("Mark") + " " + _Token.Dictionary.Translate("Paid");
                                break;
                            // A translation equal to its input counts as untranslated. The name is
                            // retried without its first character. If that result still matches
                            // and ends in "Id", the suffix is dropped and translated again. For
                            // example, iRoomId is tried as RoomId and then as Room.
                            default:
                                if (sColHeadTranslated == aRptCol.sCol)
                                    sColHeadTranslated = _Token.Dictionary.Translate(aRptCol.sCol.Substring(1));
                                // Substring(Length - 2) needs the stripped name to have at least
                                // two characters.
                                if (sColHeadTranslated == aRptCol.sCol.Substring(1) && sColHeadTranslated.Substring(sColHeadTranslated.Length - 2) == "Id")
                                {
                                    sColHeadTranslated = sColHeadTranslated.Substring(0, sColHeadTranslated.Length - 2);
                                    sColHeadTranslated = _Token.Dictionary.Translate(sColHeadTranslated);
                                }
                                break;
                        }

                        eSec = doc.CreateElement("sValue");
                        txt = doc.CreateTextNode(sColHeadTranslated);
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        int iWidth = 0;
                        iWidth = Convert.ToInt32(Convert.ToDecimal(aRptCol.iWidth) * ratio);

                        eSec = doc.CreateElement("PWidth");
                        txt = doc.CreateTextNode(iWidth.ToString());
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        eSec = doc.CreateElement("bSortCol");
                        txt = doc.CreateTextNode("1");
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        eSec = doc.CreateElement("sSortField");
                        // For columns flagged bMetaDataCode, the first character of sCol is not
                        // part of the data column name. The same stripping is used for the sort
                        // field, the sort test and the row lookup.
                        txt = doc.CreateTextNode(aRptCol.bMetaDataCode ? aRptCol.sCol.Substring(1) : aRptCol.sCol);
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        //Adding "index" number for the column.
                        eSec = doc.CreateElement("iColIndex");
                        // iColIndex follows the enumeration order of lstColls, starting at 0.
                        txt = doc.CreateTextNode((iCol++).ToString());
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        //Test if sort is active on this field
                        sColHeadTranslated = aRptCol.sCol;
                        // sColHeadTranslated is reused here to hold the data column name for the
                        // sort test, not header text.
                        if (aRptCol.bMetaDataCode)
                            sColHeadTranslated = sColHeadTranslated.Substring(1);
                        // This is a plain substring test on the whole sort text. Any column whose
                        // name appears inside sSort is marked as sorted, including a name that is
                        // only part of a longer one.
                        if (sSort.IndexOf(sColHeadTranslated) > -1)
                        {
                            eSec = doc.CreateElement("bSortActive");
                            txt = doc.CreateTextNode("1");
                            eSec.AppendChild(txt);
                            eCol.AppendChild(eSec);

                            eSec = doc.CreateElement("SortType");
                            // The direction is Desc whenever "desc" appears anywhere in sSort, so
                            // all marked columns show the same direction.
                            txt = doc.CreateTextNode(sSort.IndexOf("desc") > -1 ? "Desc" : "Asc");
                            eSec.AppendChild(txt);
                            eCol.AppendChild(eSec);
                        }
                    }

                    //Create report lines data
                    int iLineTypeItem = 0;
                    // Rows are read in view order, so the lines follow the filter and sort set
                    // above.
                    for (int iLine = 0; iLine < dv.Count; iLine++)
                    {
                        DataRowView OrderLine = dv[iLine];
                        try
                        {
                            iLineTypeItem = Convert.ToInt16(OrderLine["iItemId"]);
                        }
                        catch
                        {
                            iLineTypeItem = _Token.iItemId;
                        }

                        eLine = doc.CreateElement("Line");
                        eSection.AppendChild(eLine);

                        // A missing or unconvertible iStatus leaves the default 1, so only a
                        // status that converts to 0 gets the strike-through style.
                        int iOrderStatus = 1;
                        try
                        {
                            iOrderStatus = Convert.ToInt32(OrderLine["iStatus"]);
                        }
                        catch
                        {
                        }
                        // The Style element is appended before any Col, so it is the first child
                        // of a cancelled Line.
                        if (iOrderStatus == 0)
                        {
                            eCol = doc.CreateElement("Style");
                            txt = doc.CreateTextNode("text-decoration: line-through");
                            eCol.AppendChild(txt);
                            eLine.AppendChild(eCol);
                        }

                        foreach (KeyValuePair<string, CRptCol> data in aRptCols.lstColls)
                        {
                            CRptCol aRptCol = data.Value;
                            try
                            {
                                // A column that the row lacks makes the indexer throw, and the
                                // empty catch moves on to the cell.
                                sValue = OrderLine[aRptCol.bMetaDataCode ? aRptCol.sCol.Substring(1) : aRptCol.sCol].ToString();
                            }
                            catch
                            { }

                            //Formatting is NOT done through the Properties settings, but rather in code. 
                            if (aRptCol.sCol.Substring(0, 2) == "dt")
                            {
                                // Columns whose name starts with "dt" are shown as a short date in
                                // the current culture. A text that is not a date is shown as read.
                                try
                                {
                                    DateTime dtmTemp = Convert.ToDateTime(sValue);
                                    sValue = dtmTemp.ToShortDateString();
                                }
                                catch
                                { }
                            }

                            eCol = doc.CreateElement("Col");
                            eLine.AppendChild(eCol);

                            eSec = doc.CreateElement("sValue");
                            // A value of exactly "0" is written as an empty cell, so zero amounts
                            // and ids appear blank.
                            txt = doc.CreateTextNode(sValue == "0" ? "" : sValue);
                            eSec.AppendChild(txt);
                            eCol.AppendChild(eSec);
                        }
                    }

                }

                return doc.OuterXml;
            }
            catch (Exception E)
            {
                // The report is logged under this fixed source text, and the method returns an
                // empty string.
                CLogger.LogErr("MyClasses.CXmlRptOrders_", E);
            }
            return "";
        }
    }

    /// <summary>
    /// Inquiries report that shows every column of the first table, in table order, with raw column
    /// names as sort fields.
    /// </summary>
    public class CXmlRptInquiries_AllColumns : EZMiscForms.BCXmlRptFactory
    {
        /// <summary>
        /// Sorts the default view by sSort, or by dtUpdate when sSort is empty, and writes the
        /// choice back. The view is returned in dvData. No filter is applied, and an invalid sort
        /// name is not caught here.
        /// </summary>
        public override string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds, DataSet dsData_Prev,
            ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration decRoot = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement eData; XmlElement eSec; XmlElement eLine; XmlElement eCol; XmlElement eHead; XmlElement eSection;
            XmlText txt;

            eData = doc.CreateElement("NewDataSet");
            doc.InsertBefore(decRoot, doc.DocumentElement);
            doc.AppendChild(eData);

            //@RptName
            eSec = doc.CreateElement("sRptName");
            txt = doc.CreateTextNode(a_sRptName);
            eSec.AppendChild(txt);
            eData.AppendChild(eSec);

            eSec = doc.CreateElement("iLang");
            txt = doc.CreateTextNode(((int)_Token.eLang).ToString());
            eSec.AppendChild(txt);
            eData.AppendChild(eSec);

            //@dToday
            eSec = doc.CreateElement("sdtNow");
            txt = doc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            eSec.AppendChild(txt);
            eData.AppendChild(eSec);

            //Create report columns data
            eSection = doc.CreateElement("Section");
            eData.AppendChild(eSection);
            eHead = doc.CreateElement("Header");
            eSection.AppendChild(eHead);

            // dvData and the local view refer to the same DefaultView, so the sort set next is
            // what the caller receives.
            DataView dv = dvData = ds.Tables[0].DefaultView;
            if (string.IsNullOrEmpty(sSort))
            {
                sSort = dv.Sort = "dtUpdate";
            }
            else
            {
                dv.Sort = sSort;
            }
            // When there is no table or no column, the document has an empty Header and no lines.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Columns.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    eCol = doc.CreateElement("Col");
                    eHead.AppendChild(eCol);

                    eSec = doc.CreateElement("sValue");
                    string sColName = ds.Tables[0].Columns[i].ColumnName;
                    string sColHeadTranslated = _Token.Dictionary.Translate(sColName);
                    // This uses the same lookup as the orders header. Here the "Id" test is made
                    // on the column name, not on the translated text.
                    if (sColName == sColHeadTranslated)
                        sColHeadTranslated = _Token.Dictionary.Translate(sColName.Substring(1));
                    // Substring(Length - 2) needs the column name to have at least two characters.
                    if (sColHeadTranslated == sColName.Substring(1) && sColName.Substring(sColName.Length - 2) == "Id")
                    {
                        sColHeadTranslated = sColHeadTranslated.Substring(0, sColHeadTranslated.Length - 2);
                        sColHeadTranslated = _Token.Dictionary.Translate(sColHeadTranslated);
                    }
                    txt = doc.CreateTextNode(sColHeadTranslated);
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    //Adding sort direction for the column.
                    eSec = doc.CreateElement("sSortField");
                    txt = doc.CreateTextNode(sColName);
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    eSec = doc.CreateElement("SortType");
                    // Every column gets a SortType, and it comes from the whole sort text, not
                    // from whether this column is the sorted one.
                    txt = doc.CreateTextNode(sSort.IndexOf("desc") > -1 ? "Desc" : "Asc");
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    eSec = doc.CreateElement("bSortCol");
                    txt = doc.CreateTextNode("1");
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    // Contains is a substring test, so a column whose name appears inside another
                    // sorted name is also marked active.
                    if (sSort.Contains(sColName))
                    {
                        eSec = doc.CreateElement("bSortActive");
                        txt = doc.CreateTextNode("1");
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);
                    }

                    //Adding sort value for the column.
                    eSec = doc.CreateElement("iColIndex");
                    // The index is the column's position in the table, starting at 0.
                    txt = doc.CreateTextNode(i.ToString());
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);
                }

                for (int iLine = 0; iLine < dv.Count; iLine++)
                {
                    DataRowView OrderLine = dv[iLine];
                    eLine = doc.CreateElement("Line");
                    eSection.AppendChild(eLine);
                    foreach (DataColumn item in dv.Table.Columns)
                    {
                        string dataValue = string.Empty;

                        // Format DateTime value
                        // =====================
                        if (OrderLine[item.ColumnName].GetType() == typeof(DateTime))
                        {
                            // The fallback date is shown only if converting a DateTime value
                            // fails.
                            DateTime value = Convert.ToDateTime("2001-01-01");
                            try
                            {
                                value = Convert.ToDateTime(OrderLine[item.ColumnName]);
                            }
                            catch { }
                            dataValue = value.ToShortDateString();
                        }
                        else
                        {
                            // DBNull is not a DateTime, so it reaches this branch, and its
                            // ToString gives an empty cell.
                            dataValue = OrderLine[item.ColumnName].ToString();
                        }

                        // Add value inside XML element
                        // ============================
                        eCol = doc.CreateElement("Col");
                        eLine.AppendChild(eCol);
                        eSec = doc.CreateElement("sValue");
                        txt = doc.CreateTextNode(dataValue);
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);
                    }
                }
            }

            return doc.OuterXml;
        }
    }

    /// <summary>
    /// Closed inquiry summary that shows every column except iReason, dtStart and dtEnd. It adds a
    /// trailing image button column whose id carries those three hidden values.
    /// </summary>
    public class CXmlRptCloseInquirySum_AllColumns : EZMiscForms.BCXmlRptFactory
    {
        public override string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds, DataSet dsData_Prev,
            ref DataView dvData, ref string sFilter, ref string sSort,
            Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration decRoot = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement eData; XmlElement eSec; XmlElement eLine; XmlElement eCol; XmlElement eHead; XmlElement eSection;
            XmlText txt;

            eData = doc.CreateElement("NewDataSet");
            doc.InsertBefore(decRoot, doc.DocumentElement);
            doc.AppendChild(eData);

            eSec = doc.CreateElement("sRptName");
            txt = doc.CreateTextNode(a_sRptName);
            eSec.AppendChild(txt);
            eData.AppendChild(eSec);

            eSec = doc.CreateElement("iLang");
            txt = doc.CreateTextNode(((int)_Token.eLang).ToString());
            eSec.AppendChild(txt);
            eData.AppendChild(eSec);

            eSec = doc.CreateElement("sdtNow");
            txt = doc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            eSec.AppendChild(txt);
            eData.AppendChild(eSec);

            eSection = doc.CreateElement("Section");
            eData.AppendChild(eSection);
            eHead = doc.CreateElement("Header");
            eSection.AppendChild(eHead);

            // No sort or filter is applied. dvData is set only when the table has columns.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Columns.Count > 0)
            {
                //Head for the report
                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    string sColName = ds.Tables[0].Columns[i].ColumnName;
                    // The hidden columns are skipped, but iColIndex below still uses the table
                    // position i, so the indexes skip the hidden columns' positions.
                    if (sColName != "iReason" && sColName != "dtStart" && sColName != "dtEnd")
                    {
                        
                        eCol = doc.CreateElement("Col");
                        eHead.AppendChild(eCol);

                        eSec = doc.CreateElement("sValue");
                        string sColHeadTranslated = _Token.Dictionary.Translate(sColName);
                        if (sColName == sColHeadTranslated)
                            sColHeadTranslated = _Token.Dictionary.Translate(sColName.Substring(1));
                        if (sColHeadTranslated == sColName.Substring(1) && sColName.Substring(sColName.Length - 2) == "Id")
                        {
                            sColHeadTranslated = sColHeadTranslated.Substring(0, sColHeadTranslated.Length - 2);
                            sColHeadTranslated = _Token.Dictionary.Translate(sColHeadTranslated);
                        }
                        txt = doc.CreateTextNode(sColHeadTranslated);
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        eSec = doc.CreateElement("bSortActive");
                        txt = doc.CreateTextNode("0");
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        eSec = doc.CreateElement("iColIndex");
                        // For example, with iReason at position 0, the first visible column is
                        // written with index 1.
                        txt = doc.CreateTextNode(i.ToString());
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);

                        eSec = doc.CreateElement("iWidth");
                        txt = doc.CreateTextNode("0");
                        eSec.AppendChild(txt);
                        eCol.AppendChild(eSec);
                    }
                }

                // Add column for OpenFunc button
                eCol = doc.CreateElement("Col");
                // The extra button column comes after all visible columns.
                eHead.AppendChild(eCol);

                eSec = doc.CreateElement("sValue");
                txt = doc.CreateTextNode(string.Empty);
                eSec.AppendChild(txt);
                eCol.AppendChild(eSec);

                eSec = doc.CreateElement("bSortActive");
                txt = doc.CreateTextNode("0");
                eSec.AppendChild(txt);
                eCol.AppendChild(eSec);

                eSec = doc.CreateElement("iColIndex");
                // Its index equals the table's column count, which is one past the last real
                // position.
                txt = doc.CreateTextNode(ds.Tables[0].Columns.Count.ToString());
                eSec.AppendChild(txt);
                eCol.AppendChild(eSec);

                eSec = doc.CreateElement("iWidth");
                // This column alone has a fixed width of 24, while the data columns carry 0.
                txt = doc.CreateTextNode("24");
                eSec.AppendChild(txt);
                eCol.AppendChild(eSec);

                // The view keeps whatever sort and filter the table's DefaultView already has.
                DataView dv = dvData = ds.Tables[0].DefaultView;

                //Lines for the report
                for (int iLine = 0; iLine < dv.Count; iLine++)
                {
                    DataRowView OrderLine = dv[iLine];
                    eLine = doc.CreateElement("Line");
                    eSection.AppendChild(eLine);
                    foreach (DataColumn item in dv.Table.Columns)
                    {
                        // The row cells skip the same three columns as the header, so each Line
                        // has one cell per visible header column before the button.
                        if (item.ColumnName != "iReason" && item.ColumnName != "dtStart" && item.ColumnName != "dtEnd")
                        {
                            eCol = doc.CreateElement("Col");
                            eLine.AppendChild(eCol);

                            eSec = doc.CreateElement("sValue");
                            txt = doc.CreateTextNode(OrderLine[item.ColumnName].ToString());
                            eSec.AppendChild(txt);
                            eCol.AppendChild(eSec);
                        }
                    }

                    // Add OpenFunc button
                    eCol = doc.CreateElement("Col");
                    eLine.AppendChild(eCol);

                    eSec = doc.CreateElement("sType");
                    txt = doc.CreateTextNode("Img");
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    eSec = doc.CreateElement("sSrc");
                    txt = doc.CreateTextNode("Images/Lorrelio/btMore.png");
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    eSec = doc.CreateElement("sClass");
                    txt = doc.CreateTextNode("btSmall");
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);

                    eSec = doc.CreateElement("sId");
                    // The id joins "btClosedInquiries" and the row's iReason, dtStart and dtEnd
                    // text with ';'. All three columns must exist in the table, or the indexer
                    // throws.
                    txt = doc.CreateTextNode(String.Format("{0};{1};{2};{3}", "btClosedInquiries", OrderLine["iReason"].ToString(), OrderLine["dtStart"].ToString(), OrderLine["dtEnd"].ToString()));
                    eSec.AppendChild(txt);
                    eCol.AppendChild(eSec);
                }
            }

            return doc.OuterXml;
        }
    }
}
