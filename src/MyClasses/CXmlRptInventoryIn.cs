/*
 * Turns a data set's first table into the XML for an inventory-in report, and hands the filtered
 * and sorted view back to the caller. Enabled filter entries are joined into one row filter
 * expression, and the requested sort is applied to the same view. A fixed list of five columns
 * then drives both the header cells and every data line, so headers and cells stay in the same
 * order. If more than 100 rows match and no filter applies, the output is cut to the first 100
 * rows and flagged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using EZMisc;
using EZMiscForms;

namespace MidaLia.MyClasses
{
    /// <summary>
    /// XML Generation for Inventory In report
    /// </summary>
    public class CXmlRptInventoryIn : BCXmlRptFactory
    {
        /// <summary>
        /// Only ds, _Token, a_sRptName, sSort and the filter arrays are read; the filter arrays are
        /// indexed in parallel by position, with abUseFilter setting how many entries are checked.
        /// sFilter, sSort and dvData are written back to the caller. On any exception the error is
        /// logged and an empty string is returned instead of XML.
        /// </summary>
        public override string sXml(CInfoToken _Token, string sRptName_UseForSourceName, string a_sRptName, DataSet ds, DataSet dsData_Prev, ref DataView dvData, ref string sFilter, ref string sSort, System.Array abUseFilter, System.Array asFilterName, System.Array asFilterValue, System.Array abZeroExists, bool bDetailedRpt)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement root, child, child2, child3, xmlSection, xmlLine = null;
                XmlText text;
                string sVal = "";
                DataView dv = ds.Tables[0].DefaultView;
                // The filter is rebuilt from nothing on each call, so a value passed in by the
                // caller is discarded.
                sFilter = "";
                for (int i = 0; i < abUseFilter.Length; i++)
                {
                    if (Convert.ToBoolean(abUseFilter.GetValue(i)))
                    {
                        sVal = asFilterValue.GetValue(i).ToString();
                        if (asFilterName.GetValue(i) == "sRoomId")
                        {
                            // A room value holds an item id and a room id joined by '^', so "12^4"
                            // becomes " iItemId = 12 and iRoomId = 4"; a leading "0" adds no
                            // clause.
                            string[] splitVal = sVal.Split(Convert.ToChar("^"));
                            if (splitVal[0] != "0")
                            {
                                if (sFilter.Length > 0) sFilter += " and ";
                                sFilter += " iItemId = " + splitVal[0] + " and iRoomId = " + splitVal[1];
                            }
                        }
                        else
                        {
                            int nFilter;
                            // A value that will not parse as an integer counts as 0, so that entry
                            // adds no clause here.
                            try { nFilter = Convert.ToInt32(sVal); }
                            catch { nFilter = 0; }
                            if ((nFilter > 0) && (asFilterName.GetValue(i) != "SimpleFilter"))
                            {
                                if (sFilter.Length > 0) sFilter += " and ";
                                sFilter += asFilterName.GetValue(i) + "=";
                                // When abZeroExists is set for this entry, the stored value is one
                                // above the real key, so a value of 3 filters on name=2.
                                if (Convert.ToBoolean(abZeroExists.GetValue(i)))
                                {
                                    int n = Convert.ToInt32(sVal) - 1;
                                    sFilter += n;
                                }
                                else sFilter += sVal;
                            }
                        }

                        // iExtraId holds a comma list such as ",5,7,"; the outer commas are
                        // trimmed, giving "( iExtraId = 5 OR  iExtraId = 7)". A list like "5,7"
                        // does not parse as an integer, so the generic branch above adds nothing
                        // for it.
                        if (asFilterName.GetValue(i) == "iExtraId" && sVal != "0" && sVal.Length > 0)
                        {
                            if (sVal.Substring(0, 1) == ",") sVal = sVal.Substring(1);
                            if (sVal.Substring(sVal.Length - 1) == ",") sVal = sVal.Substring(0, sVal.Length - 1);
                            string[] statusVals = sVal.Split(Convert.ToChar(","));
                            if (statusVals.Length != 0)
                            {
                                string sExtra = "";
                                for (int extra = 0; extra < statusVals.Length; extra++)
                                {
                                    if (sExtra.Length > 0) sExtra += " OR ";
                                    sExtra += " iExtraId = " + statusVals[extra];
                                }
                                if (sFilter.Length > 0) sFilter += " and ";
                                sFilter += "(" + sExtra + ")";
                            }
                        }
                    }
                }

                // A sort on "Price" is renamed to the view's cPrice column, and a sort already
                // naming cPrice is left as it is.
                if (sSort.IndexOf("cPrice") == -1 && sSort.IndexOf("Price") > -1)
                    sSort = sSort.Replace("Price", "cPrice");
                dv.RowFilter = sFilter;
                if (sSort == "") dv.Sort = "";
                else
                {
                    // A sort string the view rejects leaves the rows unsorted instead of failing
                    // the whole report.
                    try { dv.Sort = sSort; }
                    catch { dv.Sort = ""; }
                }
                // The caller gets the same view the XML lines are read from, with the same filter
                // and order.
                dvData = dv;

                root = xmlDoc.CreateElement("NewDataSet");
                // The declaration is placed before the root element, which is appended on the next
                // line.
                xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(root);

                child = xmlDoc.CreateElement("sRptName");
                text = xmlDoc.CreateTextNode(a_sRptName);
                child.AppendChild(text);
                root.AppendChild(child);

                child = xmlDoc.CreateElement("iLang");
                text = xmlDoc.CreateTextNode(((int)_Token.eLang).ToString());
                child.AppendChild(text);
                root.AppendChild(child);

                child = xmlDoc.CreateElement("sdtNow");
                // Generation time comes from the local clock, in short date and short time form.
                text = xmlDoc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                child.AppendChild(text);
                root.AppendChild(child);

                //--Create our list of columns to choose from
                CRptCols rptCols = new CRptCols();
                // lstColls is keyed by column name, so each column here needs a distinct sCol; the
                // order in which entries are enumerated below sets both header and cell order.
                CRptCol rptc = new CRptCol();

                rptc.sDisplayName = _Token.Dictionary.Translate("Vendors");
                rptc.sCol = "sVendorName";
                rptc.iWidth = 0;
                rptCols.lstColls.Add(rptc.sCol, rptc);

                rptc = new CRptCol();
                rptc.sDisplayName = _Token.Dictionary.Translate("Dept");
                rptc.sCol = "sDept";
                rptc.iWidth = 0;
                rptCols.lstColls.Add(rptc.sCol, rptc);

                rptc = new CRptCol();
                rptc.sDisplayName = _Token.Dictionary.Translate("Extra");
                rptc.sCol = "sExtraDesc";
                rptc.iWidth = 0;
                rptCols.lstColls.Add(rptc.sCol, rptc);
                
                rptc = new CRptCol();
                rptc.sDisplayName = _Token.Dictionary.Translate("Qty");
                rptc.sCol = "iQty";
                rptc.iWidth = 0;
                rptCols.lstColls.Add(rptc.sCol, rptc);

                rptc = new CRptCol();
                rptc.sDisplayName = _Token.Dictionary.Translate("cPrice");
                rptc.sCol = "cPrice";
                rptc.iWidth = 0;
                rptCols.lstColls.Add(rptc.sCol, rptc);

                xmlSection = xmlDoc.CreateElement("Section");
                root.AppendChild(xmlSection);

                xmlLine = xmlDoc.CreateElement("Header");
                xmlSection.AppendChild(xmlLine);
                int iTotWidth = 0; decimal decFactor = 0;
                foreach (KeyValuePair<string, CRptCol> rptc_ in rptCols.lstColls)
                {
                    rptc = (CRptCol)rptc_.Value;
                    // A width of 0 counts as 3 units, so the five columns here total 15.
                    iTotWidth += (rptc.iWidth == 0 ? 3 : rptc.iWidth);
                }
                // With 15 units the factor is 100/15, about 6.667, and each 3-unit column gets a
                // PWidth of 20, so the widths add up to a percentage of the line.
                decFactor = Convert.ToDecimal(100) / Convert.ToDecimal(iTotWidth);

                int iColIndex = 0;
                foreach (KeyValuePair<string, CRptCol> rptc_ in rptCols.lstColls)
                {
                    rptc = (CRptCol)rptc_.Value;
                    child2 = xmlDoc.CreateElement("Col"); xmlLine.AppendChild(child2);
                    string sColName = _Token.Dictionary.Translate(rptc.sDisplayName);
                    child = xmlDoc.CreateElement("sValue"); text = xmlDoc.CreateTextNode(sColName); child.AppendChild(text); child2.AppendChild(child);
                    int iWidth = 0;
                    iWidth = Convert.ToInt32(Convert.ToDecimal(rptc.iWidth == 0 ? 3 : rptc.iWidth) * decFactor);
                    child = xmlDoc.CreateElement("PWidth"); text = xmlDoc.CreateTextNode(iWidth.ToString()); child.AppendChild(text); child2.AppendChild(child);
                    child = xmlDoc.CreateElement("bSortCol"); text = xmlDoc.CreateTextNode("1"); child.AppendChild(text); child2.AppendChild(child);
                    // For a column flagged bMetaDataCode, the first character of sCol is dropped
                    // to get the real data field; the same rule is used for sorting, sort matching
                    // and cell lookup.
                    child = xmlDoc.CreateElement("sSortField"); text = xmlDoc.CreateTextNode(((rptc.bMetaDataCode) ? rptc.sCol.Substring(1) : rptc.sCol)); child.AppendChild(text); child2.AppendChild(child);
                    child = xmlDoc.CreateElement("iColIndex"); text = xmlDoc.CreateTextNode((iColIndex++).ToString()); child.AppendChild(text); child2.AppendChild(child);

                    sColName = rptc.sCol;
                    if (rptc.bMetaDataCode) sColName = sColName.Substring(1);
                    // A column is marked as sorted when its name appears anywhere in the sort
                    // string, and the direction is Desc when "desc" appears anywhere in it.
                    if (sSort.IndexOf(sColName) > -1)
                    {
                        child = xmlDoc.CreateElement("bSortActive"); text = xmlDoc.CreateTextNode("1"); child.AppendChild(text); child2.AppendChild(child);
                        child = xmlDoc.CreateElement("SortType"); text = xmlDoc.CreateTextNode((sSort.IndexOf("desc") > -1) ? "Desc" : "Asc"); child.AppendChild(text); child2.AppendChild(child);
                    }
                }

                int iLimit = 100;
                // The cap applies only when no filter is set: 150 unfiltered rows give 100 lines
                // plus bTooManyRows, while 150 filtered rows are all written.
                bool bLimitBy100 = (dv.Count > iLimit && sFilter.Length == 0);
                int iLimitByCnt = (bLimitBy100 ? iLimit : dv.Count);
                for (int i = 0; i < iLimitByCnt; i++)
                {
                    DataRowView dr = dv[i];

                    child = xmlDoc.CreateElement("Line");
                    xmlSection.AppendChild(child);
                    // A missing or non-numeric iStatus is treated as 1, so only a status of
                    // exactly 0 gets the strike-through style.
                    int iStatus = 1; try { iStatus = Convert.ToInt32(dr["iStatus"]); } catch { }
                    if (iStatus == 0)
                    {
                        child3 = xmlDoc.CreateElement("Style");
                        text = xmlDoc.CreateTextNode("text-decoration: line-through");
                        child3.AppendChild(text);
                        child.AppendChild(child3);
                    }

                    foreach (KeyValuePair<string, CRptCol> rptc_ in rptCols.lstColls)
                    {
                        rptc = (CRptCol)rptc_.Value;
                        // The cell is read from the data field with the metadata prefix removed,
                        // and each cell is written in the same column order as the header.
                        try { sVal = dr[((rptc.bMetaDataCode) ? rptc.sCol.Substring(1) : rptc.sCol)].ToString(); }
                        catch { }
                        // Columns whose name starts with "dt" are shown as short dates; a value
                        // that will not convert keeps its raw text.
                        if (rptc.sCol.Substring(0, 2) == "dt")
                        {
                            try
                            {
                                DateTime dtt = Convert.ToDateTime(sVal);
                                sVal = dtt.ToShortDateString();
                            }
                            catch { }
                        }

                        child2 = xmlDoc.CreateElement("Col"); child.AppendChild(child2);
                        // A cell whose text is exactly "0" is written as an empty value.
                        child3 = xmlDoc.CreateElement("sValue"); text = xmlDoc.CreateTextNode((sVal == "0") ? "" : sVal); child3.AppendChild(text); child2.AppendChild(child3);
                    }
                }
                // bTooManyRows is appended to the root after the section, so it is the last
                // element of the document.
                if (bLimitBy100)
                {
                    child = xmlDoc.CreateElement("bTooManyRows");
                    text = xmlDoc.CreateTextNode("1");
                    child.AppendChild(text);
                    root.AppendChild(child);
                }
                string s = xmlDoc.OuterXml;
                return s;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("MyClasses.CXmlInventoryIn_", ex);
                return "";
            }
        }
    }
}
