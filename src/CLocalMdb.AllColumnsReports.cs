/*
 * Builds DataSets for several configurable reports by taking the text returned by
 * _mdb.SQLQuery("Misc"), picking one '~'-separated entry, and putting in parameters by plain text
 * replacement. For the all-columns reports it then rewrites the SELECT (and GROUP BY) from a
 * column layout saved per item under a report key. When no layout is saved, a default is built
 * through ColsSelection and stored, so later runs reuse it. Columns the SQL cannot supply are
 * emitted as empty-string or zero placeholders, and the DataSet is then passed to
 * FillUp_ds_Metadata and, when client columns were requested, FillUp_ds_ClientDetails. The extras
 * report first stages reservation extras and cash-register invoice lines into a TMP_RPT table
 * before querying. Exceptions caught by each method's try block make it return null instead of a
 * DataSet.
 */
#define TESTING
#define _DoLog

using EZBrain;
using EZCommon;
using EZInvoice;
using EZMisc;
using EZdb;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace MidaLia
{
    public static partial class CLocalMdb
    {
        /// <summary>
        /// Returns invoice rows for one item and period, then fills extra description, department,
        /// sub-department and vendor name from the cached extras repository instead of the query.
        /// The query-building steps run outside the try block, so a failure there reaches the
        /// caller, while a failure during the fill loop returns null. sRpt and sRptName are not
        /// read here.
        /// </summary>
        public static DataSet dsRptInventoryIn(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, Int16 iItemId, string sRpt, string sRptName, DateTime dtStart, DateTime dtEnd)
        {
            // The text is treated as a '~'-separated list; entry 46 is taken, and every later
            // Replace works on that entry only.
            string sql = _mdb.SQLQuery("Misc");             // custom query
            sql = sql.Split(Convert.ToChar("~"))[46];
            // Must run before the @iInvoiceType substitution below: its search text contains the
            // placeholder, so swapping the order would leave the equality in place and produce "=
            // 20, 22".
            sql = sql.Replace("and IH.iInvoiceType = @iInvoiceType", "and IH.iInvoiceType IN (@iInvoiceType)");
            sql = sql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
            sql = sql.Replace("@iItemId", iItemId.ToString());
            sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
            // The end date is moved back one day, so a dtEnd on the 10th is written into the query
            // as the 9th.
            sql = sql.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
            sql = sql.Replace("@dtNow", DateTime.Now.ToString("yyyy-MM-dd"));

            DataSet ds;
            // Both values end up inside the IN list created above, giving "IN (20, 22)".
            string sTypes = 20.ToString() + ", " + 22.ToString();
            sql = sql.Replace("@iInvoiceType", sTypes);
            ds = _mdb.ds(sql);

            // next - fill extra description, and extra dept (since they are not in tblInvoices)
            int i = 0;
            try
            {
                // If the repository entry is not a CItemCashRepo the as-cast gives null, and the
                // first row's lookup then throws, so the catch returns null; with zero rows
                // nothing is touched.
                CItemCashRepo itemRepo = _Token.CashRipo[iItemId] as CItemCashRepo;
                // Caches vendor names by iVendorId so sClientName runs once per distinct vendor
                // rather than once per row: ten rows from two vendors cost two calls.
                Dictionary<int, string> dic = new Dictionary<int, string>(); // vendor names            
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow row = ds.Tables[0].Rows[i];
                    // iExtraId must convert to int; a DBNull here throws and the whole result
                    // becomes null.
                    int iExtraId = Convert.ToInt32(row["iExtraId"]);
                    CExtra extra = itemRepo.ExtrasList.GetExtraBy_iExtraId(iExtraId);
                    if (extra != null)
                    {
                        row["sExtraDesc"] = extra.sDesc;
                        row["iDeptId"] = extra.iDeptId;
                        row["iSubDeptId"] = extra.iSubDeptId;
                        // The department must be found; a null result throws on sDesc and discards
                        // the whole DataSet.
                        row["sDept"] = itemRepo.DeptsList.GetDept_ByDeptId(extra.iDeptId).sDesc;

                        // vendor                    
                        int iVendorId = Convert.ToInt32(row["iVendorId"]);
                        string sVendorName;
                        if (!dic.ContainsKey(iVendorId))
                        {
                            // The item object from _Token.GetItem(iItemId) is passed as context
                            // for the name lookup.
                            sVendorName = _mdb.sClientName(_Token.GetItem(iItemId), iVendorId);
                            dic.Add(iVendorId, sVendorName);
                        }
                        sVendorName = dic[iVendorId];
                        row["sVendorName"] = sVendorName;
                    }
                    else
                    {
                        // Rows whose extra is no longer in the repository are kept, marked
                        // "deleted" with iDeptId -1 and empty department and vendor; iSubDeptId
                        // stays as queried.
                        row["sExtraDesc"] = "deleted";
                        row["iDeptId"] = -1;
                        row["sDept"] = "";
                        row["sVendorName"] = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while filling throws away the partly filled DataSet.
                ds = null;
            }
            return ds;
        }

        /// <summary>
        /// Builds the orders report from entry 42, keeping the query's FROM and base GROUP BY text
        /// but extending its select list from the saved RptOrders_Edt layout. O columns outside
        /// aggregates are added to GROUP BY; R columns are wrapped in aggregates. eByWhat chooses
        /// which commented-out date filter is switched on, and person counts flagged as -1 get a
        /// second lookup per row.
        /// </summary>
        public static DataSet dsRptOrders_AllCols(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, Int16 iItemId, string sRpt, string sRptName, RptOrders_ByWhat_e eByWhat, DateTime dtStart, DateTime dtEnd)
        {
            string sql;
            DataSet ds;
            bool bGetPositions = false;
            try
            {
                // Set before the several _mdb calls that follow.
                _mdb.bKeepConnOpen = true;
                sql = _mdb.SQLQuery("Misc");             // custom query
                sql = sql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sql = sql.Replace("@iItemId", iItemId.ToString());
                sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                // Unlike the inventory and rooming-list reports, dtEnd is written unchanged.
                sql = sql.Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));
                sql = sql.Replace("@dtNow", DateTime.Now.ToString("yyyy-MM-dd"));
                // No substituted value contains '~', so replacing first and taking entry 42
                // afterwards gives the same text as the reverse order.
                sql = sql.Split(Convert.ToChar("~"))[42];

                // filter col                
                if (eByWhat == RptOrders_ByWhat_e.ByDtStart)
                {
                    sql = sql.Replace("/*ByDtStart", "");
                    sql = sql.Replace("ByDtStart*/", "");
                }
                else if (eByWhat == RptOrders_ByWhat_e.ByCreationDate)
                {
                    sql = sql.Replace("/*ByDtCreated", "");
                    sql = sql.Replace("ByDtCreated*/", "");
                }

                // filter - for branch
                if (_Token.iItemBranchId > 0)
                {
                    // Same marker technique for the branch filter, enabled only for a positive
                    // iItemBranchId; only then is @iItemBranchId replaced.
                    sql = sql.Replace("/*Filter_ItemBranch", "");
                    sql = sql.Replace("Filter_ItemBranch*/", "");
                    sql = sql.Replace("@iItemBranchId", _Token.iItemBranchId.ToString());
                }

                // next - default columns
                MyClasses.CRptCols cols = null;
                string sColsDefValues = string.Empty; // semiColon delemited
                // The layout is a long parameter stored per item under the report key; null and
                // empty are treated alike.
                sColsDefValues = _mdb.GetParamLong(_Token.iItemId, "RptOrders_Edt");
                if (sColsDefValues == null) sColsDefValues = "";
                if (sColsDefValues.Length == 0)
                {
                    // No saved layout: the selection form supplies the report's defaults, which
                    // are saved so later calls take the stored path.
                    MidaLia.Forms.ColsSelection frm = new MidaLia.Forms.ColsSelection(_Token, _mdb, "RptOrders_Edt");
                    cols = frm.GetDefaultCols("RptOrders_Edt");
                    sColsDefValues = cols.ToString();
                    _mdb.SetParamLong(_Token.iItemId, "RptOrders_Edt", sColsDefValues); // make default for the future
                }
                // Whenever the string is non-empty the layout is parsed again from it, so a
                // freshly built default is replaced by its parsed copy; if the default serialized
                // to an empty string, the form's object is used as is.
                if (sColsDefValues.Length > 0)
                {
                    cols = new MyClasses.CRptCols();
                    cols.FromString(sColsDefValues); // save column format for language                    
                }

                // tweak the query
                string sqlSelectCols = "";
                string sqlFromJoins = "";
                string sqlGroupByCols = "";
                // The query is cut at the first "FROM" and the first "GROUP BY" (case-sensitive);
                // both must exist with FROM first, or Substring throws and null is returned. New
                // columns are appended to the ends of the SELECT and GROUP BY parts.
                int iIdxOf_from = sql.IndexOf("FROM");
                int iIdxOf_group = sql.IndexOf("GROUP BY");
                sqlSelectCols = sql.Substring(0, iIdxOf_from);
                sqlFromJoins = sql.Substring(iIdxOf_from, iIdxOf_group - iIdxOf_from);
                sqlGroupByCols = sql.Substring(iIdxOf_group);

                // Set only when a client (C) column other than iClientId is requested; it decides
                // whether client details are filled at the end.
                bool bClientConverted = false;
                foreach (KeyValuePair<string, MyClasses.CRptCol> kvp in cols.lstColls)
                {
                    MyClasses.CRptCol col = kvp.Value;

                    // Client columns are not read from SQL: each becomes an empty-string
                    // placeholder under its own name, e.g. column X adds ", '' as X".
                    if (col.sTbl == "C")
                    {
                        if (col.sCol != "iClientId")
                        {
                            bClientConverted = true;
                            sqlSelectCols += ", '' as " + col.sCol;
                        }

                        continue;
                    }

                    // functions, "custom" cols
                    switch (col.sCol)
                    {
                        case "iBoardBase":
                            // The R board base is used unless it is null or zero, otherwise the O
                            // value; max() lets this stand without grouping on R.
                            sqlSelectCols += ", max(case when R.iBoardBase is null or R.iBoardBase = 0 then O.iBoardBase else R.iBoardBase end) as iBoardBase";
                            break;

                        case "iNights":
                            // Nights run from the earliest R start to the latest R end plus one:
                            // lines from day 1 to day 3 give 2 + 1 = 3.
                            sqlSelectCols += ", datediff(d, min(R.dtStart), max(R.dtEnd)) + 1 as iNights";
                            break;

                        case "dtStart":
                            // Falls back to O.dtStart when no R start exists; O.dtStart is added
                            // to GROUP BY because it appears outside an aggregate.
                            sqlSelectCols += ", case when min(R.dtStart) is null then O.dtStart else min(R.dtStart) end as dtStart";
                            sqlGroupByCols += ", O." + col.sCol;
                            break;

                        case "dtCheckOut":
                            // Check-out is the day after the latest R.dtEnd.
                            sqlSelectCols += ", dateadd(d, 1, max(R.dtEnd)) as dtCheckOut";
                            break;

                        case "cPrice":
                            // The table-qualified price is grouped only when it comes from O.
                            // iCurrency is added with it unless the text "iCurrency" already
                            // occurs in the select list, so cPrice followed by iCurrency yields
                            // O.cPrice and O.iCurrency once.
                            sqlSelectCols += ", " + col.sTbl + "." + col.sCol;
                            if (col.sTbl == "O") sqlGroupByCols += ", " + col.sTbl + "." + col.sCol;

                            if (sqlSelectCols.IndexOf("iCurrency") == -1)
                            {
                                sqlSelectCols += ", " + col.sTbl + ".iCurrency";
                                if (col.sTbl == "O") sqlGroupByCols += ", " + col.sTbl + ".iCurrency";
                            }
                            break;

                        case "iCurrency":
                            // Skipped when cPrice or cDeposit already added the currency column.
                            if (sqlSelectCols.IndexOf(col.sCol) == -1)
                            {
                                sqlSelectCols += ", " + col.sTbl + ".iCurrency";
                                if (col.sTbl == "O") sqlGroupByCols += ", " + col.sTbl + ".iCurrency";
                            }
                            break;

                        case "iPersons":
                            // A null iAdults counts as -1 and marks the sum for the correction
                            // pass below; null children and infants count as 0, so a single line
                            // with all three null sums to -1.
                            sqlSelectCols += ", sum(case when R.iAdults is null then -1 else R.iAdults end + case when R.iChilds is null then 0 else R.iChilds end + case when R.iInfants is null then 0 else R.iInfants end) as iPersons";
                            bGetPositions = true;
                            break;
                        case "iAdults":
                            sqlSelectCols += ", sum(case when R.iAdults is null then -1 else R.iAdults end) as iAdults";
                            bGetPositions = true;
                            break;
                        case "iChilds":
                            // Unlike in iPersons, a null iChilds contributes -1 here.
                            sqlSelectCols += ", sum(case when R.iChilds is null then -1 else R.iChilds end) as iChilds";
                            bGetPositions = true;
                            break;
                        // Infants do not set bGetPositions, so this column never triggers the
                        // correction pass.
                        case "iInfants":
                            sqlSelectCols += ", sum(case when R.iInfants is null then 0 else R.iInfants end) as iInfants";
                            break;

                        case "iRooms":
                            // Counts R lines; a row with a null R.iLineId counts 0.
                            sqlSelectCols += ", sum(case when R.iLineId is null then 0 else 1 end) as iRooms";
                            break;
                        case "bOTH":
                            // bOTH is 1 only when O.iOTH_HU equals 1, bHU only when it equals 2;
                            // each adds O.iOTH_HU to GROUP BY at most once.
                            sqlSelectCols += ", case when O.iOTH_HU is null then 0 else case when O.iOTH_HU = 1 then 1 else 0 end end as bOTH";
                            if (col.sTbl == "O" && sqlGroupByCols.IndexOf("iOTH_HU") == -1) sqlGroupByCols += ", O.iOTH_HU";
                            break;
                        case "bHU":
                            sqlSelectCols += ", case when O.iOTH_HU is null then 0 else case when O.iOTH_HU = 2 then 1 else 0 end end as bHU";
                            if (col.sTbl == "O" && sqlGroupByCols.IndexOf("iOTH_HU") == -1) sqlGroupByCols += ", O.iOTH_HU";
                            break;
                        case "bMarkPaid":
                            // 1 when the bit with value 16 is set in O.iFlag: iFlag 18 (16 + 2)
                            // gives 1, iFlag 2 gives 0.
                            sqlSelectCols += ", case when O.iFlag is null then 0 else case when O.iFlag & 16 > 0 then 1 else 0 end end as bMarkPaid";
                            if (col.sTbl == "O" && sqlGroupByCols.IndexOf("iFlag") == -1) sqlGroupByCols += ", O.iFlag";
                            break;

                        case "cDeposit":
                            // cDeposit is read from the cCommission column under the cDeposit
                            // alias, with the same currency rule as cPrice.
                            sqlSelectCols += ", " + col.sTbl + ".cCommission as cDeposit";
                            if (col.sTbl == "O") sqlGroupByCols += ", " + col.sTbl + ".cCommission";

                            if (sqlSelectCols.IndexOf("iCurrency") == -1)
                            {
                                sqlSelectCols += ", " + col.sTbl + ".iCurrency";
                                if (col.sTbl == "O") sqlGroupByCols += ", " + col.sTbl + ".iCurrency";
                            }
                            break;
                        // special cases
                        case "iClientId":
                            // These three add nothing here; they appear in the result only if the
                            // base query already selects them.
                            break;
                        case "iStatus":
                            break;
                        case "iItemId":
                            break;

                        // default behaviour
                        default:
                            // Any other column is added as table.column, grouped when from O, but
                            // skipped when its name already occurs anywhere in the select text.
                            if (sqlSelectCols.IndexOf(col.sCol) == -1)
                            {
                                sqlSelectCols += ", " + col.sTbl + "." + col.sCol;
                                if (col.sTbl == "O") sqlGroupByCols += ", " + col.sTbl + "." + col.sCol;
                            }
                            break;
                    }

                    // for code columns
                    if (col.bMetaDataCode)
                    {
                        // A code column also gets an empty companion column named without its
                        // first letter, e.g. iBoardBase adds "'' as BoardBase".
                        sqlSelectCols += ",'' as " + col.sCol.Substring(1);
                    }

                }

                // Reassembles the three parts with spaces between them.
                sql = sqlSelectCols + " " + sqlFromJoins + " " + sqlGroupByCols;
                ds = _mdb.ds(sql);

                // extra SELECT because of inconsistent between complex SELECT and GROUP BY
                if (bGetPositions)
                {
                    // Needs iItemId, iOrderId and iLineType in each row; a row lacking any of them
                    // is skipped by the inner catch.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        try
                        {
                            Int16 iItemId2 = Convert.ToInt16(dr["iItemId"]);
                            Int32 iOrderId = Convert.ToInt32(dr["iOrderId"]);
                            Int16 iLineType = Convert.ToInt16(dr["iLineType"]);
                            Int16 iPersons = 0;
                            Int16 nAdults = 0;
                            Int16 nChilds = 0;
                            // Each count stays 0 when its column was not selected or is not
                            // numeric, so only a selected column holding -1 triggers the recount.
                            try { iPersons = Convert.ToInt16(dr["iPersons"]); } catch { }
                            try { nAdults = Convert.ToInt16(dr["iAdults"]); } catch { }
                            try { nChilds = Convert.ToInt16(dr["iChilds"]); } catch { }
                            if (iPersons == -1 || nAdults == -1 || nChilds == -1)
                            {
                                // The recount returns adults as Item1 and children as Item2.
                                Tuple<Int16, Int16> tPax = _mdb.GetOrderPersons(iItemId2, iOrderId, iLineType);
                                // iPersons becomes adults plus children; each write is guarded
                                // because the column may not be in the result.
                                try { dr["iPersons"] = tPax.Item1 + tPax.Item2; } catch { }
                                try { dr["iAdults"] = tPax.Item1; } catch { }
                                try { dr["iChilds"] = tPax.Item2; } catch { }
                            }
                        }
                        catch { }
                    }
                }

                // final - fill up meta data
                FillUp_ds_Metadata(_Token, _mdb, sRpt, cols, ref ds);
                // Client details are filled only when a placeholder client column was added above.
                if (bClientConverted) FillUp_ds_ClientDetails(_Token, _mdb, sRpt, cols, ref ds);
            }
            catch
            {
                ds = null;
            }

            return ds;
        }

        /// <summary>
        /// Builds the rooming-list report from entry 40, writing a new select list in place of
        /// everything before the query's FROM, using the saved RptRoomingList_Edt layout. No GROUP
        /// BY is built, so R values are used per row. Two item parameters can add copies of rows
        /// for other guests before metadata and client details are filled.
        /// </summary>
        public static DataSet dsRptRoomingList_AllColumns(CInfoToken _Token, CMdb _mdb, bool bHeadOffice, Int16 iItemId, string sRpt, string sRptName, DateTime dtStart, DateTime dtEnd)
        {
            string sql;
            DataSet ds;
            try
            {
                _mdb.bKeepConnOpen = true;
                sql = _mdb.SQLQuery("Misc");             // custom query
                sql = sql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sql = sql.Replace("@iItemId", iItemId.ToString());
                sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                // As in the inventory report, the end date is moved back one day.
                sql = sql.Replace("@dtEnd", dtEnd.AddDays(-1).ToString("yyyy-MM-dd"));
                sql = sql.Replace("@dtNow", DateTime.Now.ToString("yyyy-MM-dd"));
                // Replacements run on the whole text before entry 40 is taken.
                sql = sql.Split(Convert.ToChar("~"))[40];

                // filter - for branch
                if (_Token.iItemBranchId > 0)
                {
                    sql = sql.Replace("/*Filter_ItemBranch", "");
                    sql = sql.Replace("Filter_ItemBranch*/", "");
                    sql = sql.Replace("@iItemBranchId", _Token.iItemBranchId.ToString());
                }

                // next - default columns
                MyClasses.CRptCols cols = null;
                string sColsDefValues = string.Empty; // semiColon delemited
                sColsDefValues = _mdb.GetParamLong(_Token.iItemId, "RptRoomingList_Edt");
                if (sColsDefValues == null) sColsDefValues = "";
                if (sColsDefValues.Length == 0)
                {
                    MidaLia.Forms.ColsSelection frm = new MidaLia.Forms.ColsSelection(_Token, _mdb, "RptRoomingList_Edt");
                    cols = frm.GetDefaultCols("RptRoomingList_Edt");
                    sColsDefValues = cols.ToString();
                    _mdb.SetParamLong(_Token.iItemId, "RptRoomingList_Edt", sColsDefValues); // make default for the future
                }
                if (sColsDefValues.Length > 0)
                {
                    cols = new MyClasses.CRptCols();
                    cols.FromString(sColsDefValues); // save column format for language                    
                }

                // process the query
                string sSQLCols = "";
                // Tracks whether iStatus was selected; if not, the query is later restricted to a
                // positive O.iStatus.
                bool bStatusIsIncluded = false;
                bool bClientIsIncluded = false;

                foreach (KeyValuePair<string, MyClasses.CRptCol> kvp in cols.lstColls)
                {
                    MyClasses.CRptCol col = kvp.Value;
                    // The first column opens the list with "SELECT" and idtUpdate, the number of
                    // days from R.dtUpdate to today; each later column is preceded by ", ". Every
                    // column receives this prefix, even one that then adds nothing.
                    sSQLCols += sSQLCols.Length == 0 ? "SELECT datediff(d, R.dtUpdate, '" + DateTime.Now.ToString("yyyy-MM-dd") + "') as idtUpdate," : ", ";

                    if (col.sTbl == "C")
                    {
                        // client ID has to be per le line type to support other types of clietns
                        if (!bClientIsIncluded)
                        {
                            sSQLCols += "O.iClientId as O_iClientId, R.iItemId as R_iItemId, R.iLineId, case when R.iClientId > 0 then R.iClientId else O.iClientId end as iClientId,";
                            bClientIsIncluded = true;
                        }

                        // the rest - the generic "client" columns
                        switch (col.sCol)
                        {
                            default:
                                // Every client column becomes an empty-string placeholder.
                                sSQLCols += "'' as " + col.sCol;
                                break;
                        }
                        continue;
                    }

                    // functions, "custom" cols
                    if (col.sCol == "iStatus") bStatusIsIncluded = true;
                    switch (col.sCol)
                    {
                        case "iClientId":
                            // iClientId adds no text of its own, so the ", " just appended is cut
                            // back at the last comma: "..., R.x, " becomes "..., R.x".
                            int index = sSQLCols.LastIndexOf(",");
                            sSQLCols = sSQLCols.Substring(0, index);
                            break;

                        case "iBoardBase":
                            sSQLCols += "case when R.iBoardBase is null or R.iBoardBase = 0 then O.iBoardBase end as iBoardBase";
                            break;

                        case "iNights":
                            // Per-line nights, start to end inclusive: a line starting and ending
                            // on the same day counts 1.
                            sSQLCols += "datediff(d, R.dtStart, R.dtEnd) + 1 as iNights";
                            break;

                        case "dtCheckOut":
                            // Check-out is the day after R.dtEnd.
                            sSQLCols += "dateadd(d, 1, R.dtEnd) as dtCheckOut";
                            break;

                        case "sRoomRemark":
                            // The room line remark is renamed so it does not clash with the order
                            // sRemark.
                            sSQLCols += "R.sRemark as sRoomRemark";
                            break;

                        case "sRemark":
                            // Joins the order's public and private remarks, putting ", " between
                            // them only when sRemark has text.
                            sSQLCols += "O.sRemark + case when len(O.sRemark) > 0 then ', ' else '' end + O.sPrivateRemark as sRemark";
                            break;

                        // default behaviour
                        default:
                            // Other columns are copied as table.column, e.g. table R and column
                            // dtStart give R.dtStart.
                            sSQLCols += col.sTbl + "." + col.sCol;
                            break;
                    }

                    // for code columns
                    if (col.bMetaDataCode)
                    {
                        sSQLCols += ",'' as " + col.sCol.Substring(1);
                    }
                }

                if (!bStatusIsIncluded)
                {
                    // Relies on the query containing the exact text "and O.iOrderId > 0"; if it is
                    // absent, nothing is added.
                    sql = sql.Replace("and O.iOrderId > 0", "and O.iOrderId > 0 and O.iStatus > 0");
                }

                int iFrom = sql.IndexOf("FROM");
                // Everything before the first "FROM" is dropped and replaced by the built list.
                sql = sSQLCols + " " + sql.Substring(iFrom);
                ds = _mdb.ds(sql);

                // another database call in case, if there s more curent client-id, & if we need to split by them
                bool bDupRoom_Per_Extra_Client = (_mdb.GetParam(_Token.iItemId, "bRptRoom_DupRoomForEachGst") == true.ToString());
                bool bDupRoom_Per_Ordr_Gst = (_mdb.GetParam(_Token.iItemId, "bRptRoom_DupRoom_OrdrClientDiffGst") == true.ToString());

                if (bDupRoom_Per_Extra_Client || bDupRoom_Per_Ordr_Gst)
                {
                    try
                    {
                        ArrayList lstNewRows = new ArrayList();

                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Only rows whose room client differs from the order client are
                            // expanded. O_iClientId exists only when a client column was selected;
                            // without it this line throws and the catch below leaves the rows as
                            // queried.
                            if (Convert.ToInt32(ds.Tables[0].Rows[i]["O_iClientId"]) != Convert.ToInt32(ds.Tables[0].Rows[i]["iClientId"]))
                            {
                                // if current order client is different from room-client, add 2 rows instead of one
                                DataRow row = null;
                                if (bDupRoom_Per_Ordr_Gst)
                                {
                                    // A full copy of the row with iClientId set back to the order
                                    // client, so both guests are listed.
                                    row = ds.Tables[0].NewRow();
                                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                                    {
                                        row[j] = ds.Tables[0].Rows[i][j];
                                    }
                                    row["iClientId"] = ds.Tables[0].Rows[i]["O_iClientId"];
                                    lstNewRows.Add(row);
                                }

                                // here, if the order-client-id is different from the client in the room line, we need to get "extra client ids" from joins-list
                                if (bDupRoom_Per_Extra_Client)
                                {
                                    int iLineId = Convert.ToInt32(ds.Tables[0].Rows[i]["iLineId"]);
                                    // Active joins of type 31 whose left id is the room line
                                    // supply extra client ids, one row copy each. With both
                                    // options on and two joined ids, one differing row becomes
                                    // four.
                                    sql = String.Format("select iRightId as iClientId from tblJoins where iItemId = {0} and iLeftId = {1} and bActive = 1 and iJoinType = {2}", Convert.ToInt32(ds.Tables[0].Rows[i]["R_iItemId"]), Convert.ToInt32(ds.Tables[0].Rows[i]["iLineId"]), 31);
                                    DataSet dsXtraClients = _mdb.ds(sql);
                                    for (int j = 0; j < dsXtraClients.Tables[0].Rows.Count; j++)
                                    {
                                        row = ds.Tables[0].NewRow();
                                        for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                                        {
                                            row[k] = ds.Tables[0].Rows[i][k];
                                        }
                                        row["iClientId"] = dsXtraClients.Tables[0].Rows[j]["iClientId"];
                                        lstNewRows.Add(row);
                                    }
                                }
                            }
                        }

                        // now, insert to actual data-set
                        if (lstNewRows.Count > 0)
                        {
                            DataRow dummyRow = ds.Tables[0].NewRow();
                            for (int i = 0; i < lstNewRows.Count; i++)
                            {
                                ds.Tables[0].Rows.Add(lstNewRows[i] as DataRow);
                            }
                        }
                    }
                    catch { }
                }


                // final - fill up meta data
                FillUp_ds_Metadata(_Token, _mdb, sRpt, cols, ref ds);
                // Client details are filled only when the client columns were emitted.
                if (bClientIsIncluded) FillUp_ds_ClientDetails(_Token, _mdb, sRpt, cols, ref ds);
            }
            catch (Exception ex)
            {
                ds = null;
            }
            finally
            {
                // Cleared even when an exception was caught.
                _mdb.bKeepConnOpen = false;
            }

            return ds;
        }

        /// <summary>
        /// Builds the extras report: according to eDataSource it stages reservation extras (source
        /// 1) and cash-register invoice lines (source 2) into TMP_RPT, one INSERT per row. It then
        /// builds a select list for the first part of entry 45 from the RptExtrasList_Edt layout,
        /// reading alias T. The table is dropped and recreated on every call.
        /// </summary>
        public static DataSet dsRptExtrasList_AllColumns(CInfoToken _Token, CMdb _mdb, eDataSource_t eDataSource, bool bHeadOffice, Int16 iItemId, string sRpt, string sRptName,
            DateTime dtStart, DateTime dtEnd)
        {
            string sql;
            DataSet ds;
            // Names a layout column must have to be selected from T; cCost and iQty_Childs exist
            // in TMP_RPT but are not listed, so those layout columns are skipped.
            List<string> lstMaxCols = new List<string>();  // maximum required columns for the query
            try
            {
                _mdb.bKeepConnOpen = true;

                //ref report:    
                //extensive
                // 1. vinyot - manages OURSELVES                
                // 2. cash register - from Invoices
                // 3. uniform query for "purchases" - come from Invoices, amd queried by GS
                // 4. query from "client extras"                

                // drop if exists
                sql = "DROP TABLE TMP_RPT";
                // Dropping fails when the table does not exist yet; that error is ignored so the
                // table can still be created.
                try
                {
                    _mdb.ExecuteSQL(sql);
                }
                catch { }

                // create on the fly
                sql = "CREATE TABLE ";
                sql += "TMP_RPT";
                sql += " (";
                // Orders1_CashRegister2 tags each staged row by source: 1 for reservation extras,
                // 2 for cash-register lines.
                sql += "Orders1_CashRegister2 tinyint, iStatus tinyint, iItemId smallint, iOrderId int, iExtraId int, iCurrency tinyint, iSalesSegment smallint, iAdvertiserId int, " +
                "iSelfCustFld_0 int, iSelfCustFld_1 int, iSelfCustFld_2 int, iClientId int, iAgentId smallint, iDeptId smallint, iSubDeptId smallint, cCost money, iQty int, iQty_Childs int, " +
                "cExtras money, iCompanyId smallint, cExchangeRate money, cDiscount money, dtValue datetime";
                sql += ")";
                _mdb.ExecuteSQL(sql);


                //add all columns to be tested later based on selection
                lstMaxCols.Add("Orders1_CashRegister2");
                lstMaxCols.Add("iStatus");
                lstMaxCols.Add("iItemId");
                lstMaxCols.Add("iOrderId");
                lstMaxCols.Add("iExtraId");
                lstMaxCols.Add("iCurrency");
                lstMaxCols.Add("iSalesSegment");
                lstMaxCols.Add("iAdvertiserId");
                lstMaxCols.Add("iSelfCustFld_0");
                lstMaxCols.Add("iSelfCustFld_1");
                lstMaxCols.Add("iSelfCustFld_2");
                lstMaxCols.Add("iClientId");
                lstMaxCols.Add("iAgentId");
                lstMaxCols.Add("iDeptId");
                lstMaxCols.Add("iSubDeptId");
                lstMaxCols.Add("iQty");
                lstMaxCols.Add("cExtras");
                lstMaxCols.Add("iCompanyId");
                lstMaxCols.Add("cExchangeRate");
                lstMaxCols.Add("cDiscount");
                lstMaxCols.Add("dtValue");

                // CASE 1:
                // Vinyot - (extras on orders) - act as extra extended line without ("proper editor")
                if (eDataSource == eDataSource_t.Both || eDataSource == eDataSource_t.Reservations)
                {
                    CStat2 oStat2 = new CStat2(new CDBInterface(_mdb), _Token.eLang);
                    cStat2_ReportType_e eReportType = cStat2_ReportType_e.Reservations;
                    bool bOnlyActive = true;
                    bool bIncludeCurr = false;
                    bool bIncludeUnS = true; // ignore unspeciefied
                    // Income details for the token's item and branch in the period, active orders
                    // only and without the currency breakdown.
                    DataView dv = oStat2.dsIncomeDetails(eFillSource_t.Server, _Token.iItemId, _Token.iItemBranchId, sRptName, dtStart, dtEnd, eReportType, bIncludeCurr, bOnlyActive, bIncludeUnS, false, 0, -99).Tables[0].DefaultView;
                    //bIncludeCurr: no, there is the "full revenue analysis"
                    dv.RowFilter = "iExtraId > 0";
                    for (int i = 0; i < dv.Count; i++)
                    {
                        DataRowView drv = dv[i];
                        // Values are joined into the statement as text; a null field becomes an
                        // empty string, that statement fails, and the method returns null.
                        sql = "INSERT INTO TMP_RPT (";
                        sql += "Orders1_CashRegister2, iStatus, iItemId, iOrderId, iExtraId, iCurrency, iSalesSegment, iAdvertiserId, " +
                            "iSelfCustFld_0, iSelfCustFld_1, iSelfCustFld_2, iClientId, iAgentId, iDeptId, iSubDeptId, " +
                            "cCost, iQty, iQty_Childs, cExtras, iCompanyId, cExchangeRate, cDiscount, dtValue";
                        sql += ")";
                        sql += " VALUES (1, ";
                        sql += drv["iStatus"].ToString() + ",";
                        sql += drv["iItemId"].ToString() + ",";
                        sql += drv["iOrderId"].ToString() + ",";
                        sql += drv["iExtraId"].ToString() + ",";
                        sql += drv["iCurrency"].ToString() + ",";
                        sql += drv["iSalesSegment"].ToString() + ",";
                        sql += drv["iAdvertiserId"].ToString() + ",";
                        sql += drv["iSelfCustFld_0"].ToString() + ",";
                        sql += drv["iSelfCustFld_1"].ToString() + ",";
                        sql += drv["iSelfCustFld_2"].ToString() + ",";
                        sql += drv["iClientId"].ToString() + ",";
                        sql += drv["iAgentId"].ToString() + ",";
                        // Department, sub-department and cost stay 0 when the repository or the
                        // extra cannot be resolved.
                        int iDeptId = 0;
                        int iSubDeptId = 0;
                        decimal cCost = 0;
                        try
                        {
                            Int16 iItemId2 = Convert.ToInt16(drv["iItemId"]);
                            Int32 iExtraId2 = Convert.ToInt32(drv["iExtraId"]);
                            CItemCashRepo itemRepo = _Token.CashRipo[iItemId2] as CItemCashRepo;
                            CExtra extra = itemRepo.ExtrasList.GetExtraBy_iExtraId(iExtraId2);
                            if (extra != null)
                            {
                                // fill up dept
                                if (extra.iDeptId == 2 || extra.iDeptId == 3) iDeptId = 1;
                                else iDeptId = extra.iDeptId;
                                iSubDeptId = extra.iSubDeptId;
                                cCost = extra.cCost;
                            }
                        }
                        catch { }
                        sql += iDeptId.ToString() + ",";
                        sql += iSubDeptId.ToString() + ",";
                        sql += cCost.ToString() + ",";
                        sql += drv["iQty"].ToString() + ",";
                        sql += drv["iQty_Childs"].ToString() + ",";
                        // NOTICE: for orders, the extra values, the UNIT PRICE, is taken from the ORDER LINE and not extra line                       
                        sql += drv["cExtras"].ToString() + ",";
                        sql += drv["iCompanyId"].ToString() + ",";
                        sql += drv["cExchangeRate"].ToString() + ",";
                        sql += drv["cDiscount"].ToString() + ",";
                        // dtValue falls back to a fixed literal date when dtStart is missing or
                        // not a date.
                        DateTime dtVal = Convert.ToDateTime("2001-01-01");
                        try { dtVal = Convert.ToDateTime(drv["dtStart"]); } catch { }
                        sql += "'" + dtVal.ToString("yyyy-MM-dd") + "'";
                        sql += ")";
                        _mdb.ExecuteSQL(sql);
                    }
                }

                // CASE 2:
                // Cash register
                if (eDataSource == eDataSource_t.Both || eDataSource == eDataSource_t.CashRegistry)
                {
                    // When the item parameter bRptsWithNoVat is "True", VAT is left out of the
                    // staged amount.
                    bool bRptsWithNoVat = (_mdb.GetParam(iItemId, "bRptsWithNoVat") == true.ToString());
                    bool bOnlyPaid = false;
                    // Invoice revenue for the period, unpaid invoices included; only rows with
                    // iRefType above 1 and bCashReg = 1 are staged.
                    DataView dv = EZInvoice.CData.dsRptRevenueByInv(_Token, _mdb, _Token.bHeadOffice, _Token.Item.iInvoiceItemId, sRptName, dtStart, dtEnd, eIncludeCouponsAndMimushim_t.IncludesNoCoupons, bOnlyPaid)
                        .Tables[0].DefaultView;
                    dv.RowFilter = "iRefType > 1 and bCashReg=1"; // check ALSO for VAT
                    for (int i = 0; i < dv.Count; i++)
                    {
                        DataRowView drv = dv[i];
                        Decimal cSumHayav = Convert.ToDecimal(drv["cSumHayav"]);
                        decimal cSumPatur = Convert.ToDecimal(drv["cSumPatur"]);
                        decimal cSumVat = Convert.ToDecimal(drv["cSumVat"]);
                        // E.g. cSumHayav 100, cSumPatur 20 and cSumVat 17 give 137, or 120 when
                        // VAT is excluded.
                        decimal cTotal = (bRptsWithNoVat ? 0 : cSumVat) + cSumHayav + cSumPatur;

                        // The column order differs from source 1 and the values below follow this
                        // list; iCompanyId, cExchangeRate and cDiscount are not supplied.
                        sql = "INSERT INTO TMP_RPT (";
                        sql += "Orders1_CashRegister2, iStatus, iItemId, iExtraId, iDeptId, iSubDeptId, cCost, " +
                            "cExtras, iSalesSegment, iQty, iQty_Childs, iClientId, iOrderId, iAgentId, " +
                            "iAdvertiserId, iSelfCustFld_0, iSelfCustFld_1, iSelfCustFld_2, iCurrency, dtValue";
                        sql += ")";
                        sql += " VALUES (2, ";
                        // iStatus is always 1 for cash-register rows.
                        sql += "1,";

                        // iItemId takes iResItemId and iExtraId takes iItemInternalKey.
                        sql += drv["iResItemId"].ToString() + ",";
                        sql += drv["iItemInternalKey"].ToString() + ",";
                        // find dept and sub-dept
                        decimal cCost = 0;
                        int iDeptId = 0;
                        int iSubDeptId = 0;
                        try
                        {
                            Int16 iItemId2 = Convert.ToInt16(drv["iResItemId"]);
                            int iItemInternalKey = Convert.ToInt32(drv["iItemInternalKey"]);
                            CItemCashRepo itemRepo = _Token.CashRipo[iItemId2] as CItemCashRepo;
                            CExtra extra = itemRepo.ExtrasList.GetExtraBy_iExtraId(iItemInternalKey);

                            if (extra == null)   // taxized item, from other branch
                            {
                                // An extra missing from the cached repository is loaded from the
                                // database for that item and key, then looked up again.
                                CExtrasList oList = new CExtrasList(new CDBInterface(_mdb), iItemId2, _Token.GetItem(iItemId2).iParentItemId, _Token.eLang);
                                oList.LoadFromDB(iItemId2, Convert.ToInt16(iItemInternalKey), _Token.eLang);
                                extra = oList.GetExtraBy_iExtraId(iItemInternalKey);
                            }

                            if (extra != null)
                            {
                                // fill up dept
                                if (extra.iDeptId == 2 || extra.iDeptId == 3) iDeptId = 1;
                                else iDeptId = extra.iDeptId;
                                iSubDeptId = extra.iSubDeptId;
                                cCost = extra.cCost;
                            }
                        }
                        catch { }

                        sql += iDeptId.ToString() + ",";
                        // A zero sub-department is replaced by the merged department: department 2
                        // with no sub-department is staged as 1 and 1.
                        sql += (iSubDeptId == 0 ? iDeptId : iSubDeptId).ToString() + ",";
                        sql += cCost.ToString() + ",";
                        //the value should be comprised of the following fields: cSumHayav+cSumPatur+cSumVat.
                        sql += cTotal.ToString() + ",";
                        sql += drv["iSalesSegment"].ToString() + ",";
                        sql += drv["iQty"].ToString() + ",";
                        sql += "0,"; // iQty_Childs
                        // Seven zeros fill iClientId, iOrderId, iAgentId, iAdvertiserId and the
                        // three iSelfCustFld columns.
                        sql += "0, 0, 0, 0, 0, 0, 0,"; // iClientId -> iAdvertiserId
                        // Every cash-register row is staged in the token's country currency.
                        sql += _Token.iCountryCurrency.ToString() + ",";

                        DateTime dtVal = Convert.ToDateTime("2001-01-01");
                        try { dtVal = Convert.ToDateTime(drv["dtCreated"]); } catch { }
                        sql += "'" + dtVal.ToString("yyyy-MM-dd") + "'";
                        sql += ")";
                        _mdb.ExecuteSQL(sql);
                    }
                }

                // CASE 3:
                // query from query database, second select (more complex) "client-extras"; may contain uniform query for "purchases" - come from Invoices, amd queried by GS
                sql = _mdb.SQLQuery("Misc");             // custom query
                // Entry 45 is used as stored; none of the date or item parameters are substituted
                // in it.
                sql = sql.Split(Convert.ToChar("~"))[45];

                // transform to single-line, from multi-lines
                sql = sql.Replace("\n", " ");
                sql = sql.Replace("\t", "");
                sql = sql.Replace("\r", "");

                // next - default columns
                MyClasses.CRptCols cols = null;
                string sColsDefValues = string.Empty; // semiColon delemited
                sColsDefValues = _mdb.GetParamLong(_Token.iItemId, "RptExtrasList_Edt");
                if (sColsDefValues == null) sColsDefValues = "";
                if (sColsDefValues.Length == 0)
                {
                    MidaLia.Forms.ColsSelection frm = new MidaLia.Forms.ColsSelection(_Token, _mdb, "RptExtrasList_Edt");
                    cols = frm.GetDefaultCols("RptExtrasList_Edt");
                    sColsDefValues = cols.ToString();
                    _mdb.SetParamLong(_Token.iItemId, "RptExtrasList_Edt", sColsDefValues); // make default for the future
                }
                if (sColsDefValues.Length > 0)
                {
                    cols = new MyClasses.CRptCols();
                    cols.FromString(sColsDefValues); // save column format for language                    
                }

                // tweak the query
                string sqlSelectCols = "";
                string sqlFromJoins = "";
                string sqlGroupByCols = "";

                // Only the text before the first UNION is kept.
                sql = sql.Replace("UNION", "~");
                sql = sql.Split(Convert.ToChar("~"))[0]; // get line 'regular extras' - from inner invoice

                // Same split rule as the orders report: "FROM" and "GROUP BY" must both be
                // present, in that order.
                int iIdxOf_from = sql.IndexOf("FROM");
                int iIdxOf_group = sql.IndexOf("GROUP BY");
                sqlSelectCols = sql.Substring(0, iIdxOf_from);
                sqlFromJoins = sql.Substring(iIdxOf_from, iIdxOf_group - iIdxOf_from);
                sqlGroupByCols = sql.Substring(iIdxOf_group);

                // Set at the first client column; T.iClientId is then added to select and group-by
                // unless "iClientId" already occurs in the select text.
                bool bClientConverted = false;
                foreach (KeyValuePair<string, MyClasses.CRptCol> kvp in cols.lstColls)
                {
                    MyClasses.CRptCol col = kvp.Value;

                    // FX columns are zero placeholders under their own names.
                    if (col.sTbl == "FX")
                    {
                        sqlSelectCols += ", 0 as " + col.sCol;
                        continue;
                    }

                    // client columns here
                    if (col.sTbl == "C")
                    {
                        if (!bClientConverted)
                        {
                            if (!sqlSelectCols.Contains("iClientId"))
                            {
                                sqlSelectCols += ", T.iClientId";
                                sqlGroupByCols += ", T.iClientId";
                            }
                            bClientConverted = true;
                        }

                        switch (col.sCol)
                        {
                            default:
                                sqlSelectCols += ", '' as " + col.sCol;
                                break;
                        }
                        continue;
                    }

                    // allow only columnd form the "dummy" satatement
                    if (!lstMaxCols.Contains(col.sCol))
                    {
                        continue;
                    }

                    // functions, "custom" cols

                    switch (col.sCol)
                    {
                        case "dtValue000":
                            sqlSelectCols += ", max(case when A.dtValue = '2000-01-01' then O.dtStart else A.dtValue end) as dtValue";
                            break;
                        // special cases that are not handled this way because manual balances make it problematic 
                        case "iDeptId000":
                            break;
                        // iQty passes the filter but adds nothing here.
                        case "iQty":
                            break;
                        case "iQty_Childs":
                            break;
                        case "cPrice":
                            break;
                        case "cCost":
                            break;
                        case "iExtraId000":
                            break;
                        case "iSubDeptId000":
                            break;

                        // default behaviour
                        default:
                            // Other listed columns come from alias T and are grouped, unless their
                            // name already occurs in the select text.
                            if (!sqlSelectCols.Contains(col.sCol))
                            {
                                sqlSelectCols += ", T." + col.sCol;
                                sqlGroupByCols += ", T." + col.sCol;
                            }
                            break;
                    }


                    // for code columns
                    if (col.bMetaDataCode)
                    {
                        // As in the other reports, a code column adds an empty companion named
                        // without its first letter.
                        sqlSelectCols += ", '' as " + col.sCol.Substring(1);
                    }
                }

                // Only the pre-UNION part, with its extended select and group-by, is run.
                sql = sqlSelectCols + " " + sqlFromJoins + " " + sqlGroupByCols;
                ds = _mdb.ds(sql);

                // final - fill up meta data
                FillUp_ds_Metadata(_Token, _mdb, sRpt, cols, ref ds);
                if (bClientConverted) FillUp_ds_ClientDetails(_Token, _mdb, sRpt, cols, ref ds);
            }
            catch (Exception ex)
            {
                ds = null;
            }
            finally
            {
                // Cleared even when an exception was caught.
                _mdb.bKeepConnOpen = false;
            }

            return ds;
        }
    }
}
