/*
 * Builds the XML text for an extras listing report from the first table of the supplied DataSet.
 * It first turns the caller's parallel filter arrays into a DataView row filter and a department
 * id. It then loads the column layout stored under the item's RptExtrasList_Edt parameter and
 * picks a sort. Next it writes a NewDataSet document holding the report name, language and time, a
 * Header of titles and percentage widths, one Line per kept row, and a Totals line. The column
 * list drives header, lines and totals in the same order, so each Line has one Col per configured
 * column.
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
    public class CXmlRptExtrasList_AllColumns : BCXmlRptFactory
    {
        /// <summary>
        /// Returns the report XML, or an empty string once any step throws and the exception is
        /// logged. abUseFilter, asFilterName, asFilterValue and abZeroExists are read by the same
        /// index, so the other three must be at least as long as abUseFilter.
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
                           elTotals,
                           elLine,
                           elCol,
                           elValue;
                XmlText itxt;

                elTitles = null; elTotals = null;
                String sValue = "";

                // Filtering and sorting act on the table's DefaultView, and that same view object
                // is handed back through dvData and read for the lines.
                DataView dv = (ds.Tables[0] as DataTable).DefaultView;
                sFilter = "";

                // Department to restrict rows to; 0 means no department restriction, and it stays
                // 0 when the filter value is not a number.
                Int16 iDept = 0;
                // SUCURSAL SELECTION 
                //----------------------------
                try
                {
                    Int32 idx;
                    // Each enabled filter entry adds at most one clause, joined to earlier ones
                    // with " and "; entries whose abUseFilter flag is false are skipped.
                    for (Int32 ka = 0; ka < abUseFilter.Length; ka++)
                        if ((Boolean)(abUseFilter.GetValue(ka)))
                        {
                            sValue = asFilterValue.GetValue(ka).ToString();

                            if (null != asFilterName.GetValue(ka) && "sRoomId" == asFilterName.GetValue(ka))
                            {
                                // The room value packs an item id and a room id separated by '^',
                                // e.g. "5^12" adds " iItemId = 5 and iRoomId = 12"; a first part
                                // of "0" adds nothing.
                                String[] parts = sValue.Split(Convert.ToChar("^"));
                                if (parts[0] != "0")
                                {
                                    if (sFilter.Length > 0) sFilter = sFilter + " and ";
                                    sFilter = sFilter + " iItemId = " + parts[0] + " and iRoomId = " + parts[1];
                                }
                            }
                            // The else below pairs with this test only, so an sRoomId entry also
                            // reaches the generic branch, where its '^' value fails to parse, idx
                            // becomes 0 and no clause is added.
                            if (null != asFilterName.GetValue(ka) && "iExtraId" == asFilterName.GetValue(ka))
                            {
                                if (!String.IsNullOrEmpty(sValue) && sValue != "0")
                                {
                                    // Extra ids arrive as a comma list; one leading and one
                                    // trailing comma are stripped first, so ",3,7," becomes "3,7"
                                    // and yields a parenthesised OR of iExtraId = 3 and iExtraId =
                                    // 7.
                                    if (sValue.Substring(0, 1) == ",") sValue = sValue.Substring(1);        //siempre comienza con ","
                                    if (sValue.Substring(sValue.Length - 1) == ",") sValue = sValue.Substring(0, sValue.Length - 1);

                                    String[] sValues = sValue.Split(Convert.ToChar(","));
                                    if (sValues.Length > 0)
                                    {
                                        String sValueFilter = "";
                                        for (int i = 0; i < sValues.Length; i++)
                                        {
                                            if (sValueFilter.Length > 0) sValueFilter += " OR ";
                                            sValueFilter = sValueFilter + " iExtraId = " + sValues[i];
                                        }
                                        if (sFilter.Length > 0) sFilter = sFilter + " and ";
                                        sFilter = sFilter + "(" + sValueFilter + ")";
                                    }
                                }
                            }
                            else
                                if ("iDeptId" == asFilterName.GetValue(ka))
                                {
                                    try 
	                                { 
                                        // The number is parsed as Int32 and then cast to Int16; a
                                        // non-numeric value drops to the catch and leaves no
                                        // department restriction.
                                        iDept = (Int16)Convert.ToInt32(sValue) ; 
                                    }
	                                catch 
                                    { 
                                        iDept = 0 ; 
                                    }
		                            
                                }
                                else
                                {
                                    try
                                    {
                                        // Any other filter is treated as a numeric id; a
                                        // non-numeric, zero or negative value adds no clause.
                                        idx = Convert.ToInt32(sValue);
                                    }
                                    catch
                                    {
                                        idx = 0;
                                    }
                                    if (idx > 0)
                                        if (asFilterName.GetValue(ka) != "SimpleFilter")
                                        {
                                            if (sFilter.Length > 0) sFilter = sFilter + " and ";
                                            // When abZeroExists is set for the entry the value is
                                            // shifted down by one before use, so value 4 gives
                                            // name=3. Entries named SimpleFilter never add a
                                            // clause here.
                                            sFilter = sFilter + asFilterName.GetValue(ka) + "=" + (Convert.ToBoolean(abZeroExists.GetValue(ka)) ? (Convert.ToInt32(sValue) - 1).ToString() : sValue);
                                        }
                                }
                        }

                    // The combined filter is applied once after every entry is read; if building
                    // or applying it throws, the view keeps the filter it already had and the
                    // report carries on.
                    dv.RowFilter = sFilter;
                }
                catch (Exception ex)
                {
                    sFilter = sFilter;
                }
                //-------------------------------

                elParent = xmlDoc.CreateElement("NewDataSet");
                // The declaration is inserted while the document has no element yet, so it becomes
                // the first node and NewDataSet follows it as root.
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
                // Generation time uses the current culture's short date and short time formats.
                itxt = xmlDoc.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                el.AppendChild(itxt);
                elParent.AppendChild(el);

                CRptCols filter = new CRptCols();
                try
                {
                    // The stored layout decides which columns appear, their order and their
                    // relative widths.
                    filter.FromString(_mdb.GetParamLong(_Token.iItemId, "RptExtrasList_Edt"));
                }
                catch
                {
                    filter = null;
                }

                // With no sort requested, the first configured column other than LineCounter
                // becomes the sort and is written back to sSort for the caller.
                if (sSort == "")    //para tener un sort inicial
                {
                    foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                        if (sSort.Length == 0)
                        {
                            CRptCol ach = pair.Value;
                            if (ach.sCol != "LineCounter")
                            {
                                dv.Sort = sSort = ach.sCol;
                            }
                        }
                }
                else
                {
                    try
                    {
                        // A requested sort the view rejects, such as an unknown column, falls back
                        // to no sort; sSort itself keeps the requested text.
                        dv.Sort = sSort;
                    }
                    catch { dv.Sort = ""; }
                }

                dvData = dv;
                elLines = xmlDoc.CreateElement("Section");
                elParent.AppendChild(elLines);

                elTitles = xmlDoc.CreateElement("Header");
                elLines.AppendChild(elTitles);

                Int32 iWidth = 0;
                decimal dCoef = 0;
                // A column with width 0 counts as 3 in this sum only.
                foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                {
                    CRptCol ach = pair.Value;
                    iWidth += ach.iWidth == 0 ? 3 : ach.iWidth;
                }
                // dCoef turns widths into percentages: widths 10, 20 and 0 sum to 33, so dCoef is
                // about 3.03 and PWidth comes out as 30, 61 and 0, since each column's own width
                // is used unadjusted.
                dCoef = Convert.ToDecimal(100) / Convert.ToDecimal(iWidth);

                Int32 iColOrder = 0;

                foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                {
                    CRptCol ach = pair.Value;

                    elCol = xmlDoc.CreateElement("Col");
                    elTitles.AppendChild(elCol);

                    String sTitle = "";

                    // LineCounter shows an ellipsis, iSubItemId uses the RoomType text, the three
                    // custom fields use the item's configured names or fall back to the column
                    // name when none is stored, and other columns are translated by name.
                    switch (ach.sCol)
                    {
                        case "LineCounter":
                            sTitle = "...";
                            break;
                        case "iSubItemId":
                            sTitle = _Token.Dictionary.Translate("RoomType");
                            break;
                        case "iSelfCustFld_0":
                            sTitle = _mdb.GetParam(_Token.iItemId, "CustField_Name_0");
                            if (sTitle != null) break;
                            sTitle = ach.sCol;
                            break;
                        case "iSelfCustFld_1":
                            sTitle = _mdb.GetParam(_Token.iItemId, "CustField_Name_1");
                            if (sTitle != null) break;
                            sTitle = ach.sCol;
                            break;
                        case "iSelfCustFld_2":
                            sTitle = _mdb.GetParam(_Token.iItemId, "CustField_Name_2");
                            if (sTitle != null) break;
                            sTitle = ach.sCol;
                            break;
                        default:
                            sTitle = _Token.Dictionary.Translate(ach.sCol);
                            break;
                    }

                    // If translation returns the name unchanged, the one-letter prefix is dropped
                    // and tried again; if that also comes back unchanged and ends in Id, the
                    // suffix is dropped and translated once more, e.g. iRoomId, then RoomId, then
                    // Room.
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
                    // Metadata-code columns carry a one-character prefix that the data column
                    // lacks, so the prefix is removed wherever the column is sorted on or read.
                    itxt = xmlDoc.CreateTextNode(ach.bMetaDataCode ? ach.sCol.Substring(1) : ach.sCol);
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    elValue = xmlDoc.CreateElement("iColIndex");
                    // iColIndex numbers header columns from 0 in layout order.
                    itxt = xmlDoc.CreateTextNode((iColOrder++).ToString());
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);

                    sTitle = ach.sCol;
                    if (ach.bMetaDataCode)
                        sTitle = sTitle.Substring(1);

                    // A header is marked as sorted when its field name occurs anywhere in sSort,
                    // and its direction is Desc whenever sSort contains "desc", so in a
                    // multi-column sort several headers share one direction.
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

                // Running totals over the rows that are actually written to the report.
                decimal dTotalCost = 0, dTotalPrice = 0; Int32 iTotalQty = 0;

                EZdb.CDBInterface _db = new CDBInterface(_mdb);

                CDeptsRelations oDeptRels = null;
                if (iDept > 0)
                {
                    // Department relations are loaded only when a department was chosen, and let
                    // rows from related departments pass the check below.
                    oDeptRels = new CDeptsRelations(_db, _Token.iParentItemId, _Token.eLang);
                }

                Int32 iLineCounter = 1;
                for (int i = 0; i < dv.Count; i++)
                {
                    DataRowView dr = dv[i];
                    // A row's department is its iSubDeptId, or iDeptId when that is 0 or
                    // unreadable; the row is kept when it equals the chosen department or
                    // oDeptRels.IsSonOf(iDept, x) reports a relation.
                    if (iDept > 0)
                    {
                        Int16 x = 0;
                        try { x = Convert.ToInt16(dr["iSubDeptId"]); }
                        catch { }
                        if (x == 0)
                            try { x = Convert.ToInt16(dr["iDeptId"]); }
                            catch { }
                        if (iDept != x && !oDeptRels.IsSonOf(iDept, x))
                            continue;
                    }

                    try
                    {
                        // Cost, price and quantity are summed only for kept rows; a missing or
                        // non-numeric value such as DBNull adds nothing rather than ending the
                        // report.
                        dTotalCost += Convert.ToDecimal(dr["cCost"]);
                    }
                    catch { }
                    try
                    {
                        dTotalPrice += Convert.ToDecimal(dr["cPrice"]);
                    }
                    catch { }
                    try
                    {
                        iTotalQty += Convert.ToInt32(dr["iQty"]);
                    }
                    catch { }

                    Int32 iItemId;
                    try { iItemId = Convert.ToInt16(dr["iItemId"]); }
                    catch { iItemId = _Token.iItemId; }

                    elLine = xmlDoc.CreateElement("Line");
                    elLines.AppendChild(elLine);

                    int iStatus = 1;
                    try { iStatus = Convert.ToInt32(dr["iStatus"]); }
                    catch { }
                    // Rows with iStatus 0 are drawn struck through; a missing or unreadable status
                    // counts as 1, so the line stays plain.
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
                            // If the cell cannot be read, sValue keeps whatever it held before
                            // rather than being cleared.
                            sValue = dr[ach.bMetaDataCode ? ach.sCol.Substring(1) : ach.sCol].ToString();
                        }
                        catch { }
                        // Formatting follows the column-name prefix: dt columns become short
                        // dates, and c columns get two decimals with group separators, e.g. 1234.5
                        // becomes 1,234.50 under an en-US culture. Values that do not parse are
                        // written as read.
                        if (ach.sCol.Substring(0, 2) == "dt")
                        {
                            try { sValue = Convert.ToDateTime(sValue).ToShortDateString(); }
                            catch { }
                        }
                        else if (ach.sCol.Substring(0, 1) == "c")
                        {
                            try { sValue = Convert.ToDecimal(sValue).ToString("N2"); }
                            catch { }
                        }

                        // LineCounter cells show a running number from 1 that counts only kept
                        // rows, and carry an sType marker.
                        if(ach.sCol == "LineCounter")
                            sValue = (iLineCounter++).ToString();

                        elCol = xmlDoc.CreateElement("Col");
                        elLine.AppendChild(elCol);

                        elValue = xmlDoc.CreateElement("sValue");
                        itxt = xmlDoc.CreateTextNode(sValue);
                        elValue.AppendChild(itxt);
                        elCol.AppendChild(elValue);

                        if (ach.sCol == "LineCounter")
                        {
                            elValue = xmlDoc.CreateElement("sType");
                            itxt = xmlDoc.CreateTextNode("LineCounter");
                            elValue.AppendChild(itxt);
                            elCol.AppendChild(elValue);
                        }
                    }
                }

                //TOTALES
                elParent = xmlDoc.CreateElement("Totals");
                // Totals sits inside Section after the lines, with one Col per configured column
                // so it lines up with the header; only cCost, cPrice and iQty get a value and the
                // other cells are empty.
                elLines.AppendChild(elParent);

                elTotals = xmlDoc.CreateElement("Line");
                elParent.AppendChild(elTotals);

                foreach (KeyValuePair<String, CRptCol> pair in filter.lstColls)
                {
                    CRptCol ach = pair.Value;
                    try
                    {
                        sValue = "";
                        switch (ach.sCol)
                        {
                            case "cCost":
                                sValue = dTotalCost.ToString("N2");
                                break;
                            case "cPrice":
                                sValue = dTotalPrice.ToString("N2");
                                break;
                            case "iQty":
                                sValue = iTotalQty.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                    catch { }

                    elCol = xmlDoc.CreateElement("Col");
                    elTotals.AppendChild(elCol);

                    elValue = xmlDoc.CreateElement("sValue");
                    itxt = xmlDoc.CreateTextNode(sValue);
                    elValue.AppendChild(itxt);
                    elCol.AppendChild(elValue);
                }

                // Serialises the whole document, declaration included, as the result.
                return xmlDoc.OuterXml;
            }
            catch (Exception ex)
            {
                // By this point dvData, sFilter and sSort may already have been changed for the
                // caller even though an empty string is returned.
                CLogger.LogErr("MyClasses.CXmlRptRoomingList_", ex);
            }
            return "";
        }
    }
}
