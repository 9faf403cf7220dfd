/*
 * Fills and serialises report data sets: client fields and coded metadata columns are written back
 * into the rows of each DataSet's first table through its default view, and report tables are
 * turned into XML strings with a fixed header. FillUp_ds_ClientDetails loads each distinct client
 * once into a local dictionary and copies the requested client fields into its rows.
 * FillUp_ds_Metadata turns id and amount columns into display text through a per-call CMetaData
 * cache, writing each result into a column named like the source with its first character removed.
 * ToXml and xmlRptCheckOuts emit the same NewDataSet layout, and xmlRptRoomingList feeds ToXml
 * with the rows of dsRptRoomingList. iPrepare_SMSList substitutes placeholders into a
 * '~'-separated batch of queries and returns one DataSet slot per notification category, using
 * ChangeSqlToOrderId to narrow the queries to a single order in test runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using System.Data.SqlClient;

namespace MidaLia
{
    public static partial class CLocalMdb
    {
#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Appends a new row to tbl_Dest for every row of tbl_Source and copies values by column
        /// position, for as many columns as the destination has. The source therefore needs at
        /// least that many columns, in a compatible order and type: a 3-column destination takes
        /// columns 0, 1 and 2 of each source row and ignores the rest. Every path that returns
        /// gives true, and a failed copy or Add reaches the caller as an exception. Rows already
        /// added before the failure stay in the destination.
        /// </summary>
        public static bool Merge(DataTable tbl_Dest, DataTable tbl_Source)
#pragma warning restore IDE1006 // Naming Styles
        {
            bool bSuccess = true;

            for (int i = 0; i < tbl_Source.Rows.Count; i++)
            {
                DataRow oRow = tbl_Source.Rows[i];
                // NewRow builds an unattached row with the destination schema and defaults. It
                // joins the table only at the Add below, so an exception during the copy leaves no
                // half-filled row behind.
                var newrow = tbl_Dest.NewRow();
                for (int a = 0; a < tbl_Dest.Columns.Count; a++)
                {
                    newrow[a] = oRow[a];
                }
                tbl_Dest.Rows.Add(newrow);
            }
            return bSuccess;
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// For every row of the first table, in default-view order, loads that row's client and
        /// writes the fields named by the report's "C" columns into the same-named row columns.
        /// Clients are fetched once per distinct iClientId and reused for later rows. Columns not
        /// listed in RptColls, and listed columns with names outside the switch, are left as they
        /// were. ds is changed in place: writes through the DataRowView go to the underlying table.
        /// </summary>
        public static void FillUp_ds_ClientDetails(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb, string sRpt, MidaLia.MyClasses.CRptCols RptColls, ref DataSet ds)
#pragma warning restore IDE1006 // Naming Styles
        {
            // The view's current sort and filter decide which rows are visited and in what order.
            // Rows the view filters out are never filled.
            DataView oDView = ds.Tables[0].DefaultView;
            short iItemId = 0;
            EZCommon.CItem i = null;
            // Loaded once per call, at the first ClientGroup lookup, using the parent item of the
            // row being processed at that moment. Every later row reuses the same table.
            DataSet ds2 = null;
            int iClientId = 0;
            // Keyed only by client id. A client id that appears again under a different iItemId
            // reuses the object filled for its first row.
            Dictionary<int, EZdb.CClient> Clients = new Dictionary<int, EZdb.CClient>();
            for (int a = 0; a < oDView.Count; a++)
            {
                // A missing iItemId column, a DBNull value or a value that does not fit a short
                // all fall back to the token's own item id.
                try
                {
                    iItemId = Convert.ToInt16(oDView[a]["iItemId"]);
                }
                catch { iItemId = _Token.iItemId; }
                i = _Token.GetItem(iItemId);

                // Unlike iItemId, this has no fallback. A missing or DBNull client id throws here,
                // outside the row's try block, and ends the whole method with an exception.
                iClientId = Convert.ToInt32(oDView[a]["iClientId"]);
                EZdb.CClient oClient;
                if (Clients.ContainsKey(iClientId))
                {
                    oClient = Clients[iClientId];
                }
                else
                {
                    oClient = new EZdb.CClient(_mdb);
                    // Fill runs only for the first row that carries each client id, with that
                    // row's item id. It is the single database read per client in this method.
                    oClient.Fill(new EZdb.CDBInterface(_mdb), iItemId, iClientId);
                    Clients.Add(iClientId, oClient);
                }
                // This try covers the whole column loop. An exception on one column skips the rest
                // of that row's columns, and processing carries on with the next row.
                try
                {
                    foreach (KeyValuePair<string, MyClasses.CRptCol> kvp in RptColls.lstColls)
                    {
                        MyClasses.CRptCol oCol = kvp.Value;
                        // Only columns whose sTbl is "C" are handled here. For these, sCol names
                        // both the client field to read and the row column to write.
                        if (oCol.sTbl == "C")
                        {
                            // Reset for each column so that group names never carry over between
                            // rows.
                            string sClientGroup = "";
                            switch (oCol.sCol)
                            {
                                case "sFullName":
                                    oDView[a]["sFullName"] = oClient.sFullName;
                                    break;
                                case "sTel1":
                                    oDView[a]["sTel1"] = oClient.sTel1;
                                    break;
                                case "bVip":
                                    {
                                        // Written as the boolean's string form ("True"/"False"),
                                        // not as a bool value.
                                        oDView[a]["bVip"] = oClient.bVIP.ToString();
                                        break;
                                    }
                                case "sEmailAdd":
                                    oDView[a]["sEmailAdd"] = oClient.sEmailAdd;
                                    break;
                                case "sID":
                                    oDView[a]["sID"] = oClient.sID;
                                    break;
                                case "sTel2":
                                    oDView[a]["sTel2"] = oClient.sTel2;
                                    break;
                                case "sFax":
                                    oDView[a]["sFax"] = oClient.sFax;
                                    break;
                                case "iLang":
                                    oDView[a]["iLang"] = oClient.iLang;
                                    break;
                                case "bNoVat":
                                    oDView[a]["bNoVat"] = oClient.bNoVat;
                                    break;
                                case "sAddress":
                                    // Joins the second address line with ", " only when it has
                                    // text, so "1 Main St" and "Apt 4" give "1 Main St, Apt 4",
                                    // while an empty sAddress2 gives just "1 Main St". sAddress2
                                    // is read with Length, so it must not be null here.
                                    oDView[a]["sAddress"] = oClient.sAddress + (oClient.sAddress2.Length > 0 ? (", " + oClient.sAddress2) : "");
                                    break;
                                case "sAddress2":
                                    oDView[a]["sAddress2"] = oClient.sAddress2;
                                    break;
                                case "sTitle":
                                    oDView[a]["sTitle"] = oClient.sTitle;
                                    break;
                                case "sCarPlateNo":
                                    oDView[a]["sCarPlateNo"] = oClient.sCarPlateNo;
                                    break;
                                case "Age":
                                    // Age is written only for birth dates after the fixed cutoff
                                    // in the code. Older or unset dates leave the Age column
                                    // untouched rather than writing 0.
                                    if (oClient.dtBirth > Convert.ToDateTime("2001-01-01"))
                                    {
                                        int iAge = 0;
                                        try
                                        {
                                            TimeSpan ts = DateTime.Now - oClient.dtBirth;
                                            // Whole years by the average year of 365.25 days,
                                            // floored: someone born 5114 days ago gives 5114 /
                                            // 365.25 ≈ 14.001, so 14. If the calculation throws,
                                            // the catch leaves iAge at 0, and 0 is written.
                                            iAge = Convert.ToInt32(Math.Floor(ts.TotalDays / 365.25));
                                        }
                                        catch { }
                                        oDView[a]["Age"] = iAge;
                                    }
                                    break;
                                case "ClientGroup":
                                    sClientGroup = "";
                                    // iStatus is read as a bit set. A status type with iStatusId n
                                    // matches when bit 2^n is set. For example, iStatus 10 (binary
                                    // 1010) matches iStatusId 1 and 3, and the names are joined as
                                    // "desc1, desc3" in the order of the table's rows.
                                    if (oClient.iStatus > 0)
                                    {
                                        int iCSet = oClient.iStatus;
                                        if (ds2 == null)
                                        {
                                            string sSql = string.Format("select * from ClientStatusTypes where iItemId = {0}", i.iParentItemId);
                                            ds2 = _mdb.ds(sSql);
                                        }
                                        for (int i1 = 0; i1 < ds2.Tables[0].Rows.Count; i1++)
                                        {
                                            // Convert.ToInt16 overflows for iStatusId 15 and
                                            // above, because 2^15 does not fit a short. The
                                            // OverflowException goes to the row's catch, and the
                                            // row's later columns are skipped.
                                            if (((int)iCSet & Convert.ToInt16(Math.Pow(2, Convert.ToInt32(ds2.Tables[0].Rows[i1]["iStatusId"])))) > 0)
                                            {
                                                if (sClientGroup.Length > 0)
                                                    sClientGroup += ", ";
                                                sClientGroup += ds2.Tables[0].Rows[i1]["sDesc"].ToString();
                                            }

                                        }
                                        // Written only when iStatus is positive. If no bit
                                        // matches, an empty string is written.
                                        oDView[a]["ClientGroup"] = sClientGroup;
                                    }
                                    break;
                                case "Gender":
                                    // Bit 0 gives "M" and bit 1 gives "F", and "M" wins when both
                                    // are set. A positive flag with neither bit, such as 4, writes
                                    // "". A zero flag leaves the column untouched.
                                    if (oClient.iFlag > 0)
                                    {
                                        bool bMale = (oClient.iFlag & 1) > 0;
                                        bool bFemale = (oClient.iFlag & 2) > 0;
                                        string Gender = bMale ? "M" : bFemale ? "F" : "";
                                        oDView[a]["Gender"] = Gender;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// For each view row and each column flagged bMetaDataCode, reads the code stored in that
        /// column and writes its display text into the column named sCol without its first
        /// character: iStatus goes to Status, cPrice goes to Price. Descriptions come from oMeta,
        /// which is filled per entity type on a cache miss and lives only for this call. Most
        /// lookup failures are swallowed and leave the target unchanged. An exception that escapes
        /// them, such as int.Parse on "1.5", stops all remaining rows and returns false.
        /// </summary>
        public static bool FillUp_ds_Metadata(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb, string sRpt, MidaLia.MyClasses.CRptCols RptColls, ref DataSet ds)
#pragma warning restore IDE1006 // Naming Styles
        {
            bool bRetVal = true;
            string sVal = "", sSql = "";
            DataView oDView = ds.Tables[0].DefaultView;
            // Every row is resolved against the token's item, unlike FillUp_ds_ClientDetails,
            // which reads iItemId per row.
            short iItemId = _Token.iItemId;
            EZCommon.CItem i = _Token.GetItem(iItemId);
            // Cache keyed by item, entity type and code. Fill is given the type and item but not
            // the code, and is called again only while the looked-up key is still absent.
            MyClasses.CMetaData oMeta = new MyClasses.CMetaData();
            try
            {
                for (int a = 0; a < oDView.Count; a++)
                {
                    foreach (KeyValuePair<string, MyClasses.CRptCol> kvp in RptColls.lstColls)
                    {
                        MyClasses.CRptCol oCol = kvp.Value;
                        MyClasses.CMetaDataKey MetaDataKey = null;

                        if (oCol.bMetaDataCode)
                        {
                            #region other dependent columns 
                            sVal = "";
                            try
                            {
                                // A missing column drops into the catch. A DBNull converts to "",
                                // so null codes are skipped by the length check just below.
                                sVal = oDView[a][oCol.sCol].ToString();
                            }
                            catch { sVal = ""; }
                            if (sVal.Length == 0)
                                continue;
                            MyClasses.eMetaData_EntityType_t enType;

                            // Codes of zero or below are skipped for most types, which leaves the
                            // target column untouched. SubItem, Room, BoardBase, RoomStatus, Extra
                            // and Dept instead write a single space for such codes. Line types and
                            // statuses are looked up whatever their sign.
                            switch (oCol.sCol)
                            {
                                #region Stuff that we should put under MetaData

                                case "iAdvertiserId":
                                    enType = MyClasses.eMetaData_EntityType_t.Advertiser;
                                    // int.Parse throws on non-integer text, and nothing inside the
                                    // loop catches it, so the method returns false. Zero and
                                    // negative advertiser ids are skipped.
                                    if (int.Parse(sVal) > 0)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            // If Fill does not add this key, the GetValue below
                                            // fails inside its own try and the target column keeps
                                            // its previous value.
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            // Substring(1) drops the leading type letter, so
                                            // iAdvertiserId is written to AdvertiserId. The table
                                            // must already have that column, or the write is
                                            // swallowed.
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }
                                    }
                                    break;
                                case "iSelfCustFld_0":
                                    enType = MyClasses.eMetaData_EntityType_t.SelfCust_0;
                                    if (int.Parse(sVal) > 0)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }

                                    }

                                    break;
                                case "iSelfCustFld_1":
                                    enType = MyClasses.eMetaData_EntityType_t.SelfCust_1;
                                    if (int.Parse(sVal) > 0)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }
                                    }
                                    break;
                                case "iSelfCustFld_2":
                                    enType = MyClasses.eMetaData_EntityType_t.SelfCust_2;
                                    if (int.Parse(sVal) > 0)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }
                                    }
                                    break;
                                case "iCurrency":
                                    try
                                    {
                                        try
                                        {
                                            // The currency code must fit a short. Its short
                                            // description from the token goes into the Currency
                                            // column.
                                            oDView[a][oCol.sCol.Substring(1)] = _Token.GetCurrencyShortDesc(Convert.ToInt16(sVal));
                                        }
                                        catch { }
                                    }
                                    catch { }
                                    break;
                                case "cPrice":
                                    try
                                    {
                                        // The price is shown in the currency taken from the same
                                        // row's iCurrency column. If that column is missing or not
                                        // numeric, nothing is written.
                                        Int16 iCurrencyId = Convert.ToInt16(oDView[a]["iCurrency"]);
                                        try
                                        {
                                            // Formatted with two decimals and group separators in
                                            // the current culture, with the symbol appended. For
                                            // example, 1234.5 gives "1,234.50" followed by the
                                            // symbol under an English culture.
                                            oDView[a][oCol.sCol.Substring(1)] = Convert.ToDecimal(sVal).ToString("N2") + _Token.GetCurrencySymbol(iCurrencyId);
                                        }
                                        catch { }
                                    }
                                    catch { }
                                    break;
                                case "cDeposit":
                                    try
                                    {
                                        // A zero deposit leaves the Deposit column untouched
                                        // instead of showing a zero amount.
                                        if (Convert.ToDecimal(sVal) != 0)
                                        {
                                            Int16 iCurrencyId = Convert.ToInt16(oDView[a]["iCurrency"]);
                                            try
                                            {
                                                oDView[a][oCol.sCol.Substring(1)] = Convert.ToDecimal(sVal).ToString("N2") + _Token.GetCurrencySymbol(iCurrencyId);
                                            }
                                            catch { }
                                        }
                                    }
                                    catch { }
                                    break;
                                case "iLineType":
                                    enType = MyClasses.eMetaData_EntityType_t.OrderLineType;
                                    // No sign check here. Zero and negative line types are looked
                                    // up as well, and a non-numeric code makes Convert.ToInt32
                                    // throw out of the loop.
                                    MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                    if (!oMeta.ContainsKey(MetaDataKey))
                                    {
                                        oMeta.Fill(_Token, enType, iItemId, _mdb);
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                    }
                                    catch { }
                                    break;
                                case "iSalesSegment":
                                    enType = MyClasses.eMetaData_EntityType_t.SalesSegment;
                                    if (Convert.ToInt32(sVal) > 0)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }
                                    }
                                    break;
                                case "iClerkId":
                                    enType = MyClasses.eMetaData_EntityType_t.Clerk;
                                    int iDesigner = Convert.ToInt32(sVal);
                                    // Besides positive ids, the value -2 is also looked up. All
                                    // other values of zero or below are skipped.
                                    if (iDesigner > 0 || iDesigner == -2)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }
                                    }
                                    break;
                                case "iAgentId":
                                    enType = MyClasses.eMetaData_EntityType_t.Agent;
                                    int iAgentId = Convert.ToInt32(sVal);
                                    if (iAgentId > 0)
                                    {
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey))
                                        {
                                            // Agents are not loaded through Fill. Each new agent
                                            // id costs one query under the parent item, which
                                            // returns the agent's client.
                                            sSql = string.Format("select iClientId from Agents where iItemId = {0} and iAgentId = {1}", i.iParentItemId, iAgentId);
                                            int iClientId = _mdb.ExecuteIntScalar(sSql);
                                            // When no client is found, nothing is cached for the
                                            // key, so the GetValue below fails and is swallowed.
                                            // The same agent is queried again on the next row that
                                            // carries it.
                                            if (iClientId > 0)
                                            {
                                                // The agent's display name is sFullName of a
                                                // CClientLight bound to the parent item, read after
                                                // its iClientId is set.
                                                EZBrain.CClientLight oClient = new EZBrain.CClientLight(i.iParentItemId, new EZdb.CDBInterface(_mdb));
                                                oClient.iClientId = iClientId;
                                                oMeta.Add(MetaDataKey, oClient.sFullName);
                                            }
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                        }
                                        catch { }
                                    }
                                    break;
                                case "iStatus":
                                    enType = MyClasses.eMetaData_EntityType_t.Status;
                                    MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                    if (!oMeta.ContainsKey(MetaDataKey))
                                    {
                                        oMeta.Fill(_Token, enType, iItemId, _mdb);
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = oMeta.GetValue(MetaDataKey);
                                    }
                                    catch { }
                                    break;
                                case "iSubItemId":
                                    enType = MyClasses.eMetaData_EntityType_t.SubItem;
                                    MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                    // The iKey test keeps Fill from running for codes of zero or
                                    // below. Those codes get a single space, which is never looked
                                    // up.
                                    if (!oMeta.ContainsKey(MetaDataKey) && MetaDataKey.iKey > 0)
                                    {
                                        oMeta.Fill(_Token, enType, iItemId, _mdb);
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = MetaDataKey.iKey > 0 ? oMeta.GetValue(MetaDataKey) : " ";
                                    }
                                    catch { }
                                    break;
                                case "iRoomId":
                                    enType = MyClasses.eMetaData_EntityType_t.Room;
                                    MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                    if (!oMeta.ContainsKey(MetaDataKey) && MetaDataKey.iKey > 0)
                                    {
                                        oMeta.Fill(_Token, enType, iItemId, _mdb);
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = MetaDataKey.iKey > 0 ? oMeta.GetValue(MetaDataKey) : " ";
                                    }
                                    catch { }
                                    break;
                                case "iBoardBase":
                                    enType = MyClasses.eMetaData_EntityType_t.BoardBase;
                                    try
                                    {
                                        if (sVal == null || sVal == "")
                                            sVal = "0";
                                        MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                        if (!oMeta.ContainsKey(MetaDataKey) && MetaDataKey.iKey > 0)
                                        {
                                            oMeta.Fill(_Token, enType, iItemId, _mdb);
                                        }
                                        try
                                        {
                                            oDView[a][oCol.sCol.Substring(1)] = MetaDataKey.iKey > 0 ? oMeta.GetValue(MetaDataKey) : " ";
                                        }
                                        catch { }
                                    }
                                    catch { }
                                    break;
                                case "iRoomStatus":
                                    enType = MyClasses.eMetaData_EntityType_t.RoomStatus;
                                    // Room statuses are keyed and filled under the parent item,
                                    // both in the key and in the Fill call, unlike the per-item
                                    // types above.
                                    MetaDataKey = new MyClasses.CMetaDataKey(_Token.GetItem(iItemId).iParentItemId, enType, Convert.ToInt32(sVal));
                                    if (!oMeta.ContainsKey(MetaDataKey) && MetaDataKey.iKey > 0)
                                    {
                                        oMeta.Fill(_Token, enType, _Token.GetItem(iItemId).iParentItemId, _mdb);
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = MetaDataKey.iKey > 0 ? oMeta.GetValue(MetaDataKey) : " ";
                                    }
                                    catch { }
                                    break;
                                case "iExtraId":
                                    enType = MyClasses.eMetaData_EntityType_t.Extra;
                                    MetaDataKey = new MyClasses.CMetaDataKey(iItemId, enType, Convert.ToInt32(sVal));
                                    if (!oMeta.ContainsKey(MetaDataKey) && MetaDataKey.iKey > 0)
                                    {
                                        // Extras are cached one by one: each distinct positive
                                        // extra id costs one scalar query against the item's
                                        // extras price list.
                                        sSql = string.Format("select sDesc from ItemExtrasPriceList where iItemId = {0} and iExtraId = {1}", iItemId, MetaDataKey.iKey);
                                        oMeta.Add(MetaDataKey, _mdb.ExecuteScaler(sSql));
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = MetaDataKey.iKey > 0 ? oMeta.GetValue(MetaDataKey) : " ";
                                    }
                                    catch { }
                                    break;
                                case "iSubDeptId":
                                // Both department columns share the Dept type under the parent
                                // item. Each writes to its own target, SubDeptId or DeptId.
                                case "iDeptId":
                                    enType = MyClasses.eMetaData_EntityType_t.Dept;
                                    MetaDataKey = new MyClasses.CMetaDataKey(_Token.GetItem(iItemId).iParentItemId, enType, Convert.ToInt32(sVal));
                                    if (!oMeta.ContainsKey(MetaDataKey) && MetaDataKey.iKey > 0)
                                    {
                                        oMeta.Fill(_Token, enType, _Token.GetItem(iItemId).iParentItemId, _mdb);
                                    }
                                    try
                                    {
                                        oDView[a][oCol.sCol.Substring(1)] = MetaDataKey.iKey > 0 ? oMeta.GetValue(MetaDataKey) : " ";
                                    }
                                    catch { }
                                    break;
                                    #endregion
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows processed before the failure keep their updates. false only says that
                // processing stopped early.
                bRetVal = false;
            }
            return bRetVal;
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Serialises ds.Tables[0] in table row order, not view order. Under a NewDataSet root it
        /// writes the sRptName, iLang and sdtNow header elements, then one Table element per row
        /// with one child per column. iLang is the token language's integer value, and sdtNow is
        /// the current short date and time in the current culture. On any exception the error is
        /// logged and an empty string is returned, so callers get either the whole document or "".
        /// </summary>
        public static string ToXml(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb, string sRpt, string sRptName, DataSet ds)
#pragma warning restore IDE1006 // Naming Styles
        {
            string sVal = "";
            string sXml = "";
            string sName, sDataType;
            try
            {
                XmlDocument xml = new XmlDocument();
                XmlDeclaration xmldecl = xml.CreateXmlDeclaration("1.0", "utf-8", null);
                xml.InsertBefore(xmldecl, xml.DocumentElement);


                XmlElement root = xml.CreateElement("NewDataSet");
                xml.AppendChild(root);

                XmlElement nn = xml.CreateElement("sRptName");
                XmlText nv = xml.CreateTextNode(sRptName);
                nn.AppendChild(nv);
                root.AppendChild(nn);

                nn = xml.CreateElement("iLang");
                nv = xml.CreateTextNode(((int)_Token.eLang).ToString());
                nn.AppendChild(nv);
                root.AppendChild(nn);

                nn = xml.CreateElement("sdtNow");
                nv = xml.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                nn.AppendChild(nv);
                root.AppendChild(nn);

                foreach (DataRow oRow in ds.Tables[0].Rows)
                {
                    XmlElement oRowElem = xml.CreateElement("Table");
                    root.AppendChild(oRowElem);
                    for (int a = 0; a < ds.Tables[0].Columns.Count; a++)
                    {
                        sName = ds.Tables[0].Columns[a].ColumnName;
                        sDataType = ds.Tables[0].Columns[a].DataType.ToString();

                        // Column types are matched by the substring of their type name. A DateTime
                        // value becomes a short date, and a DBNull or unconvertible value becomes
                        // today's date from EZCommon.dt.Now().
                        if (ds.Tables[0].Columns[a].DataType.ToString().IndexOf("DateTime") > -1)
                        {
                            try
                            {
                                sVal = Convert.ToDateTime(oRow[a]).ToShortDateString();

                            }
                            catch { sVal = EZCommon.dt.Now().ToShortDateString(); }

                        }
                        else
                        {
                            // Decimal columns produce two elements with the same text: "f" plus
                            // the column name, then the plain column name. For example, a Total of
                            // 1234.5 gives fTotal and Total both holding "1,234.50" under an
                            // English culture. If formatting fails, both hold the raw ToString
                            // text.
                            if (ds.Tables[0].Columns[a].DataType.ToString().IndexOf("Decimal") > -1)
                            {
                                try
                                {
                                    sVal = Convert.ToDecimal(oRow[a]).ToString("N2");
                                }
                                catch { sVal = oRow[a].ToString(); }
                                XmlElement nNode = xml.CreateElement("f" + sName);
                                XmlText nValue = xml.CreateTextNode(sVal);
                                nNode.AppendChild(nValue);
                                oRowElem.AppendChild(nNode);
                            }
                            else
                            {
                                // DBNull values become empty text.
                                sVal = oRow[a].ToString();
                            }
                        }


                        // Column names become element names, so a name that is not a valid XML
                        // name makes CreateElement throw. The whole call then returns "".
                        XmlElement oCol = xml.CreateElement(ds.Tables[0].Columns[a].ColumnName);
                        XmlText oValue = xml.CreateTextNode(sVal);
                        oCol.AppendChild(oValue);
                        oRowElem.AppendChild(oCol);
                    }
                }
                // The declaration says utf-8, but the result is a .NET string. The encoding only
                // matters once the caller writes it out as bytes.
                sXml = xml.OuterXml;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("ToXml", ex);
            }
            return sXml;
        }

        #region Room List
        /// <summary>
        /// Builds the rooming-list data set for the item and date range, then serialises it with
        /// the shared ToXml layout.
        /// </summary>
        public static string xmlRptRoomingList(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb, bool bHeadOffice, Int16 iItemId, string sRpt, string sRptName,
        DateTime dtStart, DateTime dtEnd)

        {
            return ToXml(_Token, _mdb, sRpt, sRptName, dsRptRoomingList(_Token, _mdb, bHeadOffice, iItemId, sRpt, sRptName, dtStart, dtEnd));
        }

        #endregion
        #region Checkouts
        /// <summary>
        /// Picks one query from the '~'-separated "Misc" bundle: index 25 when bCheckOut is true,
        /// otherwise index 34. It fills the placeholders as text, runs the query and writes the
        /// same NewDataSet layout as ToXml plus a bCheckOut header of "1" or "0". Errors are logged
        /// under "xmlRptServices" and yield an empty string.
        /// </summary>
        public static string xmlRptCheckOuts(EZMisc.CInfoToken _Token, EZdb.CMdb _mdb, bool bHeadOffice, Int16 iItemId, string sRpt, string sRptName,
            DateTime dtStart, DateTime dtEnd, bool bCheckOut)

        {
            string sVal = "";
            string sXml = "";
            try
            {
                string sSql = _mdb.SQLQuery("Misc");
                string[] aSQLs = sSql.Split('~');
                if (bCheckOut)
                    sSql = aSQLs[25];
                else
                    sSql = aSQLs[34];

                // Placeholders are replaced as plain text, so the query must contain these exact
                // names. Dates are written as yyyy-MM-dd, and AddDays(0) leaves the end date
                // unchanged.
                sSql = sSql.Replace("@bHeadOffice", bHeadOffice ? "1" : "0").Replace("@iItemId", iItemId.ToString()).
                    Replace("@dtStart", dtStart.ToString("yyyy-MM-dd")).Replace("@dtEnd", dtEnd.AddDays(0).ToString("yyyy-MM-dd"));

                DataSet ds = _mdb.ds(sSql);
                XmlDocument xml = new XmlDocument();
                XmlDeclaration xmldecl = xml.CreateXmlDeclaration("1.0", "utf-8", null);
                xml.InsertBefore(xmldecl, xml.DocumentElement);


                XmlElement root = xml.CreateElement("NewDataSet");
                xml.AppendChild(root);

                XmlElement nn = xml.CreateElement("sRptName");
                XmlText nv = xml.CreateTextNode(sRptName);
                nn.AppendChild(nv);
                root.AppendChild(nn);

                nn = xml.CreateElement("iLang");
                nv = xml.CreateTextNode(((int)_Token.eLang).ToString());
                nn.AppendChild(nv);
                root.AppendChild(nn);

                nn = xml.CreateElement("sdtNow");
                nv = xml.CreateTextNode(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                nn.AppendChild(nv);
                root.AppendChild(nn);

                nn = xml.CreateElement("bCheckOut");
                nv = xml.CreateTextNode(bCheckOut ? "1" : "0");
                nn.AppendChild(nv);
                root.AppendChild(nn);

                foreach (DataRow oRow in ds.Tables[0].Rows)
                {
                    XmlElement oRowElem = xml.CreateElement("Table");
                    root.AppendChild(oRowElem);
                    for (int a = 0; a < ds.Tables[0].Columns.Count; a++)
                    {
                        ds.Tables[0].Columns[a].DataType.ToString();
                        if (ds.Tables[0].Columns[a].DataType.ToString().IndexOf("DateTime") > -1)
                        {
                            try
                            {
                                sVal = Convert.ToDateTime(oRow[a]).ToShortDateString();
                            }
                            catch { sVal = EZCommon.dt.Now().ToShortDateString(); }
                        }
                        else
                        {
                            if (ds.Tables[0].Columns[a].DataType.ToString().IndexOf("Decimal") > -1)
                            {
                                try
                                {
                                    // Unlike ToXml, decimals here get four decimal places: 12.5
                                    // becomes "12.5000" in both the "f" element and the plain
                                    // element.
                                    sVal = Convert.ToDecimal(oRow[a]).ToString("N4");
                                }
                                catch { sVal = oRow[a].ToString(); }
                                XmlElement nNode = xml.CreateElement("f" + ds.Tables[0].Columns[a].ColumnName);
                                XmlText nValue = xml.CreateTextNode(sVal);
                                nNode.AppendChild(nValue);
                                oRowElem.AppendChild(nNode);
                            }
                            else
                            {
                                sVal = oRow[a].ToString();
                            }
                        }
                        XmlElement oCol = xml.CreateElement(ds.Tables[0].Columns[a].ColumnName);
                        XmlText oValue = xml.CreateTextNode(sVal);
                        oCol.AppendChild(oValue);
                        oRowElem.AppendChild(oCol);
                    }
                }
                sXml = xml.OuterXml;
            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("xmlRptServices", ex);
            }
            return sXml;
        }
        #endregion

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Returns an ArrayList with one slot for each category index 0 to 7. A slot holds a
        /// DataSet of recipients, or null when the category is filtered out, disabled, or not one
        /// of the reservation and activity categories. On any exception the error is logged with
        /// the SQL built so far, and null is returned instead of a partial list.
        /// </summary>
        public static ArrayList iPrepare_SMSList(EZdb.CMdb _mdb, EZMisc.CInfoToken _Token, bool bHeadOffice, Int16 iItemId,
            eSendSmsEMailType_t eSendSmsEMailType, Int32 iTestOrderId)
        {
            string sSQL = "";
            System.DateTime dt = EZCommon.dt.Now();
            Int32 iRet = 0;
            Int32 i = 0;
            bool bSuccessLoop = true;
            int iCheckRet;
            EZCommon.eMailType_t eCategory;
            ArrayList alSMSToSend = new ArrayList();
            try
            {
                DataSet rUsers = null;
                // The whole '~'-separated bundle is substituted here once. Later iterations keep
                // replacing placeholders in the same shared string, category by category.
                sSQL = _mdb.SQLQuery("ClientSMSList");
                sSQL = sSQL.Replace("@bHeadOffice", bHeadOffice ? "1" : "0");
                sSQL = sSQL.Replace("@dtDate", dt.ToString("yyyy-MM-dd"));
                sSQL = sSQL.Replace("@iItemId", iItemId.ToString());
                sSQL = sSQL.Replace("@dtStartAct", dt.ToString("yyyy-MM-dd HH:mm"));

                for (int ii = 0; bSuccessLoop && ii < 8; ii++)
                {
                    // The slot is added before any check, so index ii always lines up with
                    // category ii even when the category is skipped.
                    alSMSToSend.Add(null);

                    #region Check wheter this type of notification is enabled and valid.
                    // All takes every category, ActivityOnly takes only Alert_Activity, and
                    // All_But_Activity takes every category except Alert_Activity.
                    if (
                        eSendSmsEMailType == eSendSmsEMailType_t.All ||
                        (eSendSmsEMailType == eSendSmsEMailType_t.ActivityOnly && ii == (int)EZCommon.eMailType_t.Alert_Activity) ||
                        (eSendSmsEMailType == eSendSmsEMailType_t.All_But_Activity && ii != (int)EZCommon.eMailType_t.Alert_Activity))
                    {
                        eCategory = (EZCommon.eMailType_t)ii;
                        iCheckRet = iCheckSendMailSms(_mdb, iItemId, eCategory);
                        // With a test order id the enable check is overridden, so every category
                        // that passes the type filter is prepared.
                        if (iTestOrderId > 0)
                            iCheckRet = (int)eCheckSendEmailSMS_t.OK;
                        if (iCheckRet == (int)eCheckSendEmailSMS_t.OK || iCheckRet == (int)eCheckSendEmailSMS_t.Test)
                        {
                            int iDaysTerm, iSmsDaysTerm;
                            #region Standard criteria
                            // First we need to select the date criteria.

                            // Standard criteria for item/tennant.
                            // email 1/2/3 should use iDaysBeforeTerm_x
                            try
                            {
                                // A missing or non-numeric parameter becomes 0. Zero then falls
                                // back to 1 day for Balance and 5 days for other categories.
                                iDaysTerm = Convert.ToInt32(_mdb.GetParam(iItemId, "iDaysBeforeTerm_" + ii.ToString()));
                            }
                            catch { iDaysTerm = 0; }
                            if (iDaysTerm == 0)
                                iDaysTerm = (ii == (int)EZCommon.eMailType_t.Balance ? 1 : 5);
                            if (iDaysTerm == 0)
                                iDaysTerm = (ii == (int)EZCommon.eMailType_t.Balance ? 1 : 5);

                            // SMS 1/2/3 should use iDaysBeforeTerm_x
                            try
                            {
                                // The SMS day count has its own parameter and the same fallbacks:
                                // 1 day for Balance, 5 otherwise.
                                iSmsDaysTerm = Convert.ToInt32(_mdb.GetParam(iItemId, "iDaysBeforeTermSMS_" + ii.ToString()));
                            }
                            catch { iSmsDaysTerm = 0; }
                            if (iSmsDaysTerm == 0)
                                iSmsDaysTerm = (ii == (int)EZCommon.eMailType_t.Balance ? 1 : 5);


                            if (ii == (int)EZCommon.eMailType_t.ReservationArrival)   // ReservationArrival
                            {
                                // Extra parameters for the resort.
                                int iDaysTerm_ResortSpecial, iSmsDaysTerm_ResortSpecial;
                                try
                                {
                                    // The _Esh parameters default to the standard day counts when
                                    // absent or zero.
                                    iDaysTerm_ResortSpecial = Convert.ToInt32(_mdb.GetParam(iItemId,
                                        "iDaysBeforeTerm_" + ii.ToString() + "_Esh"));
                                }
                                catch { iDaysTerm_ResortSpecial = 0; }
                                if (iDaysTerm_ResortSpecial == 0)
                                    iDaysTerm_ResortSpecial = iDaysTerm;

                                try
                                {
                                    iSmsDaysTerm_ResortSpecial = Convert.ToInt32(_mdb.GetParam(iItemId,
                                        "iDaysBeforeTermSMS_" + ii.ToString() + "_Esh"));
                                }
                                catch { iSmsDaysTerm_ResortSpecial = 0; }
                                if (iSmsDaysTerm_ResortSpecial == 0)
                                    iSmsDaysTerm_ResortSpecial = iSmsDaysTerm;
                                // These longer placeholders must be replaced before the plain ones
                                // below. "@iDaysTerm_n" is a prefix of "@iDaysTerm_n_Esh", and
                                // replacing it first would leave text such as "5_Esh" in the
                                // query.
                                sSQL = sSQL.Replace("@iDaysTerm_" + ii.ToString() + "_Esh", iDaysTerm_ResortSpecial.ToString());
                                sSQL = sSQL.Replace("@iSMSDaysTerm_" + ii.ToString() + "_Esh", iSmsDaysTerm_ResortSpecial.ToString());
                            }
                            sSQL = sSQL.Replace("@iDaysTerm_" + ii.ToString(), iDaysTerm.ToString());
                            sSQL = sSQL.Replace("@iSMSDaysTerm_" + ii.ToString(), iSmsDaysTerm.ToString());

                            // Now for the client account e-mail specifics.
                            string[] asParts = sSQL.Split('~');

                            // asParts[0] is the text before the first '~', so category ii uses
                            // part ii + 1: category 0 reads asParts[1].
                            i = ii;
                            i++;
                            if (
                                ii == (int)EZCommon.eMailType_t.Reservation_New ||
                                ii == (int)EZCommon.eMailType_t.ReservationAny ||
                                ii == (int)EZCommon.eMailType_t.ReservationArrival ||
                                ii == (int)EZCommon.eMailType_t.ReservationMod ||              // All Reservation statuses.
                                ii == (int)EZCommon.eMailType_t.Alert_Activity
                                )
                            {
                                // With the standard query, use only iReceiveSMS as valid criteria.
                                asParts[i] = asParts[i].Replace("@bUseMail ", "0");
                                // The placeholders are matched with their trailing space, and the
                                // replacement drops that space. Only the split copy is edited, so
                                // sSQL keeps its placeholders for later categories.
                                asParts[i] = asParts[i].Replace("@bUseSMS ", "1");

                                string sSql = asParts[i];

                                if (iTestOrderId > 0)
                                {
                                    // In a test run the query is rewritten to target the one
                                    // order. Non-activity queries are made to return no rows.
                                    ChangeSqlToOrderId(ref sSql, eCategory, iItemId, iTestOrderId);
                                }

                                DataSet ds = dsSMS_to_Send(_mdb, _Token, iItemId, sSql, eCategory);
                                // For the first two categories (i is 1 or 2), a row is removed
                                // when its agent is listed in Agents for the row's parent item
                                // with iAgentType 16.
                                if (i == 1 || i == 2)
                                {
                                    foreach (DataRow oRow in ds.Tables[0].Rows)
                                    {
                                        // The agent list is read once per call, for iItemId, and
                                        // reused for every row and both categories.
                                        if (rUsers == null)
                                            rUsers = _mdb.ds(string.Format("SELECT iAgentId, iItemId, iAgentType FROM Agents WHERE iItemId = {0}", iItemId));
                                        Int16 iHotelItemId = Convert.ToInt16(oRow["iParentItemId"]);
                                        Int32 iRoomingAgentId = Convert.ToInt32(oRow["iAgentId"]);
                                        if (rUsers == null)
                                            break;
                                        foreach (DataRow oRow2 in rUsers.Tables[0].Rows)
                                        {
                                            if (Convert.ToInt32(oRow2["iAgentId"]) == iRoomingAgentId &&
                                                Convert.ToInt32(oRow2["iItemId"]) == iHotelItemId && oRow2["iAgentType"] != System.DBNull.Value &&
                                                Convert.ToInt16(oRow2["iAgentType"]) == 16)
                                            {
                                                // Delete only marks the row, so enumeration of Rows
                                                // can continue. AcceptChanges below removes the
                                                // marked rows before they are counted.
                                                oRow.Delete();
                                            }
                                        }
                                    }
                                    ds.AcceptChanges();
                                }

                                iRet = ds.Tables[0].Rows.Count;
                                // The filtered data set is stored under its category index,
                                // matching the null placeholder added at the top of the loop.
                                alSMSToSend[ii] = ds;
                                bSuccessLoop = iRet >= 0;
                            }
                            #endregion
                        }
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                EZMisc.CLogger.LogErr("bCreateSMSList " + sSQL, ex);
                alSMSToSend = null;
            }
            return alSMSToSend;
        }
        /// <summary>
        /// For Alert_Activity, replaces the text between the first "WHERE" and the first "GROUP BY"
        /// with a filter on one order's iLineType 0 lines, then does the same between the last
        /// "WHERE" and the last "GROUP BY". This way a query with two such sections has both
        /// rewritten. Both keywords must appear in upper case, or Substring throws. Every other
        /// category gets "1=2 AND" inserted after each WHERE, so it returns no rows: "WHERE x=1"
        /// becomes "WHERE 1=2 AND  x=1".
        /// </summary>
        private static void ChangeSqlToOrderId(ref string a_sSQL, EZCommon.eMailType_t eCategory, Int16 iItemId, Int32 iOrderId)
        {
            int iFirstWhere, iFirstGroup;
            string sSql = a_sSQL;
            if (eCategory == EZCommon.eMailType_t.Alert_Activity)
            {
                iFirstWhere = sSql.IndexOf("WHERE");
                iFirstGroup = sSql.IndexOf("GROUP BY");
                string sNot1 = string.Format(" WHERE O.iItemId = {0} and O.iOrderId = {1} and O.iLineType = 0 ", iItemId, iOrderId);
                sSql = sSql.Substring(0, iFirstWhere) + sNot1 + sSql.Substring(iFirstGroup);

                iFirstWhere = sSql.LastIndexOf("WHERE");
                iFirstGroup = sSql.LastIndexOf("GROUP BY");
                sSql = sSql.Substring(0, iFirstWhere) + sNot1 + sSql.Substring(iFirstGroup);
            }
            else
            {
                sSql = sSql.Replace("WHERE", "WHERE 1=2 AND ");
            }
            a_sSQL = sSql;
        }
        /// <summary>
        /// Passes the default view of the data set's first table to the DataView overload, so dsSMS
        /// must contain at least one table.
        /// </summary>
        public static bool bUpdateSMSSent(EZdb.CMdb _mdb, Int16 iItemId, DataSet dsSMS, EZCommon.eMailType_t eCategory)
        {
            return bUpdateSMSSent(_mdb, iItemId, dsSMS.Tables[0].DefaultView, eCategory);
        }


    }
}
