/*
 * Builds the XML text for a rooming list report from the first table of the supplied DataSet. Only
 * the first filter value is read, as a numeric cutoff that keeps rows whose idtUpdate is below it.
 * The view is then sorted by dtStart unless the caller asked for another order. The layout stored
 * under the item's RptRoomingList_Edt parameter drives the Header titles and widths and each
 * Line's columns in the same order. Each line then ends with an extra hidden column holding the
 * row's idtUpdate.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;		  //treeview
using System.Collections;		//enumerator
using EZMisc;
using EZdb;
using EZCommon;
using EZBrain;
using EZMiscForms;
using EZInvoice;

namespace MidaLia.MyClasses
{
    public class CXmlRptRoomingList_AllColumns : BCXmlRptFactory
    {
        /// <summary>
        /// Returns the report XML, or an empty string once any step throws and the exception is
        /// logged; dvData receives the filtered, sorted view before the document is filled.
        /// </summary>
        public override String sXml(CInfoToken _Token, String sRptName_UseForSourceName, String a_sRptName, DataSet ds, DataSet dsData_Prev, ref DataView dvData, ref String sFilter, ref String sSort, Array abUseFilter, Array asFilterName, Array asFilterValue, Array abZeroExists, bool bDetailedRpt)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);

                XmlElement elParent,
                           elTitles,
                           elLines,
                           elLine,
                           elCol,
                           elValue;
                XmlText itxt;

                elTitles = null;
                String sValue = "";

                DataView dv = (ds.Tables[0] as DataTable).DefaultView;
                sFilter = "";

                int idtStart = 0;

                // DEFAULT FILTER SELECTIONS
                //----------------------------
                    try
                    {
                        // Only index 0 of asFilterValue is used, and abUseFilter is not consulted;
                        // a missing or non-numeric value leaves idtStart at 0.
                        sValue = asFilterValue.GetValue(0).ToString();
                        idtStart = Convert.ToInt32(sValue);
                    }
                    catch { sValue = "0"; }
                    // E.g. value 500 gives the filter "idtUpdate < 500"; 0 or a negative value
                    // leaves sFilter empty, which clears the view's filter.
                    if (idtStart > 0)
                        sFilter = "idtUpdate < " + idtStart.ToString();
                //-------------------------------

                dv.RowFilter = sFilter;

                // An empty sort defaults to dtStart and is written back to sSort; a requested sort
                // the view rejects falls back to dtStart on the view while sSort keeps the
                // requested text.
                if (sSort == "")
                {
                    try
                    {
                        dv.Sort = sSort = "dtStart";
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                       dv.Sort = sSort;
                    }
                    catch { dv.Sort = "dtStart"; }
                }


                dvData = dv;
                elParent = xmlDoc.CreateElement("NewDataSet");
                // The declaration is inserted while the document has no element yet, so it becomes
                // the first node and NewDataSet the root.
                xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(elParent);

                XmlElement el;
                el = xmlDoc.CreateElement("sRptName");
                itxt = xmlDoc.CreateTextNode(a_sRptName);
                el.AppendChild(itxt);
                elParent.AppendChild(el);

                el = xmlDoc.CreateElement("iLang");
                itxt = xmlDoc.CreateTextNode(((Int32)_Token.eLang).ToString());
                el.AppendChild(itxt);
                elParent.AppendChild(el);

                el = xmlDoc.CreateElement("sdtNow");
                itxt = xmlDoc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                el.AppendChild(itxt);
                elParent.AppendChild(el);

                CRptCols filter = new CRptCols();
                try
                {
                    // The stored layout decides the columns, their order and their relative
                    // widths.
                    filter.FromString(_mdb.GetParamLong(_Token.iItemId, "RptRoomingList_Edt"));
                }
                catch
                {
                    filter = null;
                }

                elLines = xmlDoc.CreateElement("Section");
                elParent.AppendChild(elLines);

                elTitles = xmlDoc.CreateElement("Header");
                elLines.AppendChild(elTitles);

                Int32 iWidth = 0;
                decimal dCoef = 0;
                // A zero width counts as 3 in this sum only; dCoef = 100 / sum turns widths into
                // percentages, e.g. widths 25 and 75 give PWidth 25 and 75.
                foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                {
                    CRptCol ach = pair.Value;
                    iWidth += ach.iWidth == 0 ? 3 : ach.iWidth;
                }
                dCoef = Convert.ToDecimal(100) / Convert.ToDecimal(iWidth);

                Int32 iColOrder = 0;

                foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                {
                    CRptCol ach = pair.Value;

                    elCol = xmlDoc.CreateElement("Col");
                    elTitles.AppendChild(elCol);

                    String sTitle = "";

                    // iSubItemId is titled RoomType. Other columns are translated by name, then
                    // without the one-letter prefix, then also without a trailing Id, stopping at
                    // the first translation that changes the text.
                    if (ach.sCol == "iSubItemId") sTitle = _Token.Dictionary.Translate("RoomType");
                    else sTitle = _Token.Dictionary.Translate(ach.sCol);

                    if (sTitle == ach.sCol) sTitle = _Token.Dictionary.Translate(ach.sCol.Substring(1));
                    if (sTitle == ach.sCol.Substring(1) && sTitle.Substring(sTitle.Length - 2) == "Id")
                    {
                        sTitle = sTitle.Substring(0, sTitle.Length - 2);
                        sTitle = _Token.Dictionary.Translate(sTitle);
                    }

                    elValue = xmlDoc.CreateElement("sValue");
                    itxt = xmlDoc.CreateTextNode(sTitle);
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    int iColWidth = 0;
                    iColWidth = Convert.ToInt32(Convert.ToDecimal(ach.iWidth) * dCoef);
                    elValue = xmlDoc.CreateElement("PWidth");
                    itxt = xmlDoc.CreateTextNode(iColWidth.ToString());
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    elValue = xmlDoc.CreateElement("bSortCol");
                    itxt = xmlDoc.CreateTextNode("1");
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    elValue = xmlDoc.CreateElement("sSortField");
                    // Metadata-code columns drop their first character to match the data column
                    // name, the same rule used when reading row values.
                    itxt = xmlDoc.CreateTextNode(ach.bMetaDataCode ? ach.sCol.Substring(1) : ach.sCol);
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    elValue = xmlDoc.CreateElement("iColIndex");
                    itxt = xmlDoc.CreateTextNode((iColOrder++).ToString());
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    sTitle = ach.sCol;
                    if (ach.bMetaDataCode)
                        sTitle = sTitle.Substring(1);

                    // A header is marked as sorted when its field name occurs anywhere in sSort,
                    // and its direction is Desc whenever sSort contains "desc".
                    if (sSort.IndexOf(sTitle) > -1)
                    {
                        elValue = xmlDoc.CreateElement("bSortActive");
                        itxt = xmlDoc.CreateTextNode("1");
                        elValue.AppendChild(itxt);
                        elCol.AppendChild(elValue);

                        elValue = xmlDoc.CreateElement("SortType");
                        itxt = xmlDoc.CreateTextNode(sSort.IndexOf("desc") > -1 ? "Desc" : "Asc");
                        elValue.AppendChild(itxt);
                        elCol.AppendChild(elValue);
                    }
                }

                for (int i = 0; i < dv.Count; i++)
                {
                    DataRowView dr = dv[i];

                    Int32 iItemId;
                    try { iItemId = Convert.ToInt16(dr["iItemId"]); }
                    catch { iItemId = _Token.iItemId; }

                    elLine = xmlDoc.CreateElement("Line");
                    elLines.AppendChild(elLine);

                    int iStatus = 1;
                    try { iStatus = Convert.ToInt32(dr["iStatus"]); }
                    catch { }
                    // Rows with iStatus 0 are drawn struck through; a missing or unreadable status
                    // counts as 1.
                    if (iStatus == 0)
                    {
                        elValue = xmlDoc.CreateElement("Style");
                        itxt = xmlDoc.CreateTextNode("text-decoration: line-through");
                        elValue.AppendChild(itxt);
                        elLine.AppendChild(elValue);
                    }

                    foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                    {
                        CRptCol ach = pair.Value;

                        try
                        {
                            // A cell that cannot be read keeps the previous sValue. Only
                            // dt-prefixed columns are reformatted, as short dates, and other
                            // values are written as plain text.
                            sValue = dr[ach.bMetaDataCode ? ach.sCol.Substring(1) : ach.sCol].ToString();
                        }
                        catch { }
                        if(ach.sCol.Substring(0, 2) == "dt")
                        {
                            try { sValue = Convert.ToDateTime(sValue).ToShortDateString(); }
                            catch { }
                        }

                        elCol = xmlDoc.CreateElement("Col");
                        elLine.AppendChild(elCol);

                        elValue = xmlDoc.CreateElement("sValue");
                        itxt = xmlDoc.CreateTextNode(sValue);
                        elValue.AppendChild(itxt);
                        elCol.AppendChild(elValue);
                    }
                    // Every line gets one more Col than the header has, carrying idtUpdate with
                    // bHide set; a table without an idtUpdate column throws here and ends the
                    // report through the outer catch.
                    sValue = dr["idtUpdate"].ToString();
                    elCol = xmlDoc.CreateElement("Col");
                    elLine.AppendChild(elCol);

                    elValue = xmlDoc.CreateElement("sValue");
                    itxt = xmlDoc.CreateTextNode(sValue);
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    elValue = xmlDoc.CreateElement("bHide");
                    itxt = xmlDoc.CreateTextNode("1");
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);
                }

                // Serialises the whole document, declaration included, as the result.
                return xmlDoc.OuterXml;
            }
            catch (Exception ex)
            {
                // The caller gets an empty string, though dvData, sFilter and sSort may already
                // have been changed.
                CLogger.LogErr("MyClasses.CXmlRptRoomingList_", ex);
            }
            return "";
        }
    }
}
