/*
 * Imports hotel reservations, their clients and their agents from XML data files into the
 * reservation database; each file is read with a schema whose path comes from replacing "xml" with
 * "xsd" in the file name. Rows are grouped into orders, and each order is built as a
 * COnLineReservation holding one CSubItem per room line. Clients, agents and advertisers are
 * looked up by name, phone or email through _mdb and created through a lazily built CWebService
 * when missing. Some importers submit each order with MakeReservation. Others, in script mode,
 * number new orders and lines upward from the current maximum ids and append INSERT statements to
 * a .dat file through LogExec, then append statements that reset ItemCounters and call
 * MarkNeedRepl for Orders and Reservations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EZBrain;
using EZCommon;
using System.Data;
using EZdb;
using EZMisc;
using System.IO;
using EZResMgr;


namespace MidaLia
{
    /// <summary>
    /// Import entry points that share the token and database handle given at construction. Each
    /// method reads its own data set, keeps its own web-service instance and caches, and writes any
    /// script output to a file named after its input file.
    /// </summary>
    public class CImport
    {
        /// <summary>
        /// Supplies iItemId, which scopes most lookups and the rows written, and iParentItemId,
        /// which is set on every client and agent row these methods create. Some methods also read
        /// its eAppMode and bSafeMode.
        /// </summary>
        CInfoToken _Token;
        /// <summary>
        /// Database handle used for every scalar lookup (ExecuteIntScalar) and passed to each new
        /// CClient and COnLineReservation.
        /// </summary>
        CMdb _mdb;

        /// <summary>
        /// Stores both references and does no other work, so every import method works against the
        /// item and database the caller chose here.
        /// </summary>
        public CImport(CInfoToken a_Token, CMdb a_mdb ) 
        {
            _Token = a_Token;
            _mdb = a_mdb;
        }

        /// <summary>
        /// Escapes text for a single-quoted SQL literal by doubling each apostrophe, so O'Hara
        /// becomes O''Hara; null becomes an empty string, so the callers never format the word null
        /// into a query.
        /// </summary>
        private static string SqlText(string sValue)
        {
            return sValue == null ? "" : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Creates one reservation per foreign order and submits each at once with MakeReservation.
        /// Order ids are compared only with the previous row, so the rows of an order are expected
        /// to sit together; if an order id shows up again after another order, a second reservation
        /// is made for it. A first row whose order id is 0 matches the starting lastOrderId and is
        /// skipped.
        /// </summary>
        public bool ImportReservations(string sFileName)
        {
            DataSet ds = new DataSet();
            // The schema path is made by replacing every "xml" in the path, so "res.xml" becomes
            // "res.xsd"; an "xml" anywhere else in the path is replaced too.
            ds.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            ds.ReadXml(sFileName);

            // Table 1 holds the reservation rows. This view is later filtered to one order at a
            // time, and the outer loop walks the table itself, so the filter does not change which
            // rows the loop visits.
            DataView dv = ds.Tables[1].DefaultView;
            DataRow row;

            int lastOrderId = 0;
            COnLineReservation res = null;
            CSubItem subItem;
            DateTime dtStart;
            DateTime dtEnd;

            CDateTime dtMgr = new CDateTime();
            decimal cPrice;
            decimal cVat;

            CWebService ws = null;

            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
            {
                row = ds.Tables[1].Rows[i];

                // Only the first row of each run of the same iForeignOrderId builds a reservation;
                // the other rows of that order come in through the filtered view below.
                if (lastOrderId != Convert.ToInt32(row["iForeignOrderId"]))
                {
                    lastOrderId = Convert.ToInt32(row["iForeignOrderId"]);
                    res = new COnLineReservation(_Token.iItemId, _Token, _mdb);

                    CClient client = new CClient(_mdb);
                    client.iItemId = _Token.iParentItemId;
                    client.sFullName = row["sClientName"].ToString();

                    // The chained assignment sets every text field to empty so that none is left
                    // unset when the client is sent to the web service; the optional columns below
                    // then overwrite some of them.
                    client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sID = client.sRemark = client.sRemark2 = client.sTel1 = client.sTel2 = client.sZipCode = "";

                    // sTel1 and sEmailAdd are optional columns. Reading a column the table lacks
                    // throws, and the catch keeps the empty value.
                    try
                    {
                        client.sTel1 = row["sTel1"].ToString();
                    }
                    catch
                    {
                        client.sTel1 = "";
                    }
                    try
                    {
                        client.sEmailAdd = row["sEmailAdd"].ToString();
                    }
                    catch
                    {
                    }

                    // 01/01/1900 reads as January 1 whether the culture puts day or month first,
                    // so these placeholder dates are the same in any culture.
                    client.dtBirth = Convert.ToDateTime("01/01/1900");
                    client.dtBirth2 = Convert.ToDateTime("01/01/1900");
                    client.dtMarriage = Convert.ToDateTime("01/01/1900");

                    // One web-service instance is created on first need and reused for every later
                    // order in this call.
                    if (ws == null)
                        ws = new CWebService(_Token);

                    int clientId = 0;
                    // The client is inserted only when the integrity check passes. Otherwise
                    // clientId stays 0, and the reservation is made with client id 0.
                    if (EZResMgr.CMisc.bClientsIntegrityOk(ws, _mdb, client.iItemId))
                        clientId = ws.InsUpdClientDetails(client.iItemId, client);

                    if (clientId > 0)
                        client.iClientId = clientId;

                    res.eLineType = eOrderLineType_t.LT_DEFAULT;
                    res.iItemId = _Token.iItemId;
                    res.iClientId = clientId;
                    res.iOrderId = 0;
                    res.sAgentOrderId = lastOrderId.ToString();
                    dtStart = Convert.ToDateTime(row["dtStart"]);
                    // The column name dtCeckOut is read as spelled and must match the schema of
                    // the input file.
                    dtEnd = Convert.ToDateTime(row["dtCeckOut"]);

                    dtMgr.SetDate(dtStart);
                    res.sDate = dtMgr.sDate;
                    // Nights are whole days between arrival and checkout: a start on the 10th and
                    // a checkout on the 13th give 3.
                    res.iNights = Convert.ToInt16((dtEnd - dtStart).Days);
                    res.bPriceWithNoVat = false;
                    res.iCurrency = Convert.ToInt16(row["iCurrency"]);
                    res.sPrivateRemark = row["sResRemark"].ToString();

                    // Selects every row of this order from the whole table, and the count of those
                    // rows becomes the number of rooms.
                    dv.RowFilter = "iForeignOrderId=" + lastOrderId.ToString();
                    res.iRooms = Convert.ToInt16(dv.Count);
                    cPrice = new decimal();
                    cVat = cPrice;

                    // Adds one room line per matching row, with its position in the order (0, 1,
                    // …) as iResLineId, and adds up the row prices into the order total.
                    for (int j = 0; j < dv.Count; j++)
                    {
                        subItem = new CSubItem();
                        subItem.iResLineId = Convert.ToInt16(j);
                        subItem.iRoomStatus = 0; //(Int16)eRoomStatus.Regular
                        subItem.iSubItemId = Convert.ToInt32(dv[j]["iSubItemId"]);
                        subItem.iRoomId = Convert.ToInt16(dv[j]["iRoomId"]);
                        subItem.dtStart = Convert.ToDateTime(dv[j]["dtStart"]);
                        // A room line ends on its last night, one day before checkout: a checkout
                        // on the 13th stores the 12th.
                        subItem.dtEnd = Convert.ToDateTime(dv[j]["dtCeckOut"]).AddDays(-1);
                        subItem.iAdults = Convert.ToInt16(dv[j]["iAdults"]);
                        subItem.iChilds = Convert.ToInt16(dv[j]["iChilds"]);
                        subItem.iInfants = Convert.ToInt16(dv[j]["iInfants"]);
                        cPrice += Convert.ToDecimal(dv[j]["cPrice"]);
                        subItem.cPrice = Convert.ToDecimal(dv[j]["cPrice"]);
                        // A line priced at zero is marked as a coupon line.
                        subItem.bCoupon = Convert.ToDecimal(dv[j]["cPrice"]) == 0;

                        res.lstSubItems.Add(subItem);
                    }

                    // VAT is 17 percent of the summed price: a total of 1000 gives 170.
                    decimal tmpPercent = (decimal)17;
                    cVat = cPrice * tmpPercent / EZMisc.CMisc.ToDecimal(100);

                    res.cPrice = cPrice;
                    res.cVat = cVat;

                    // Submits the finished order at once; client.iClientId is still unset here
                    // when the web-service insert was skipped or failed.
                    res.MakeReservation(client.iClientId, "", true, true);
                }
            }
            // Returns true whenever the loop ends. Any exception from reading the file or
            // converting a column is not caught here and reaches the caller.
            return true;
        }

        /// <summary>
        /// Imports orders from a file sorted by sForignOrderId. For each new non-zero order id it
        /// resolves the group name, guest, line type, currency, board base and agent, then builds
        /// the room lines from every row of the order. Script mode is fixed on, so instead of
        /// MakeReservation each order becomes INSERT statements appended to a .dat file named after
        /// the input. An exception anywhere stops the import, is logged, and returns false;
        /// whatever was appended before it stays in the file.
        /// </summary>
        public bool ImportReservations_Optima(string sFileName)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            ds.ReadXml(sFileName);

            DataView dv = ds.Tables[1].DefaultView;
            // Rows come from the sorted view rather than the table, so the view's RowFilter must
            // be cleared again before the next pass of the outer loop.
            DataRowView row;

            int lastOrderId = 0;
            COnLineReservation res = null;
            CSubItem subItem;
            DateTime dtStart;
            DateTime dtEnd;

            CDateTime dtMgr = new CDateTime();
            decimal cPrice;
            decimal cVat;

            CWebService ws = null;
            string sql;

            bool bGroupMode = false;
            // Fixed to true, so each order is written as SQL text; the MakeReservation branch runs
            // only if this is set to false.
            bool bocPrintScriptMode = true;
            // Set per order when the stay has zero nights; it skips building room lines and
            // writing SQL for that order.
            bool berror = false;

            // nMaxOrderId is the offset of the next new order above the database maximum, and
            // nIndex the offset of the next reservation line. Both reset to 1 when the templates
            // are first built and then grow across the whole file.
            int nMaxOrderId = 1;
            int nIndex = 1;

            int nCurrentOrdeId;
            int nCurrentLineId;
            string nOrdersSQL = "";
            string nOrdersSQL_valuse = "";
            string nReservationsSQL = "";
            string nReservationsSQL_valuse = "";

            // Base for new order numbers. With a current maximum of 500, the generated rows use
            // 500 + 1, 500 + 2 and so on, written as SQL expressions.
            sql = string.Format("select max(iOrderId) from Orders where iItemId = {0} and iLineType = 0", _Token.iItemId);
            nCurrentOrdeId = _mdb.ExecuteIntScalar(sql);

            // Base for new reservation line ids, offset the same way by nIndex across all orders
            // in the file.
            sql = string.Format("select max(iLineId) from Reservations where iItemId = {0}", _Token.iItemId);
            nCurrentLineId = _mdb.ExecuteIntScalar(sql);

            try
            {
                // Sorting puts all rows of an order next to each other, which the change check on
                // lastOrderId below relies on.
                dv.Sort = "sForignOrderId";
            }
            catch
            {
                dv.Sort = "sForignOrderId";
            }

            try
            {
                for (int i = 0; i < dv.Count; i++)
                {
                    row = dv[i];

                    int iOrderId = 0;
                    // A missing or non-numeric order id leaves 0, and such rows are skipped by the
                    // check below.
                    try
                    {
                        iOrderId = Convert.ToInt32(row["sForignOrderId"]);
                    }
                    catch
                    {
                    }

                    if (iOrderId != 0 && lastOrderId != Convert.ToInt32(row["sForignOrderId"]))
                    {
                        lastOrderId = Convert.ToInt32(row["sForignOrderId"]);
                        res = new COnLineReservation(_Token.iItemId, _Token, _mdb);

                        string sGroupName = "";
                        try
                        {
                            sGroupName = row["sGroupName"].ToString();
                        }
                        catch
                        {
                            sGroupName = "";
                        }
                        // Group mode switches on at the first order with a group name and stays on
                        // for the rest of the file. From then on every order gets the row's group
                        // name, even an empty one, and has its guests spread over its rooms.
                        if (sGroupName.Length > 0 && !bGroupMode)
                            bGroupMode = true;
                        if (bGroupMode)
                            res.sGroupName = sGroupName;

                        CClient client = new CClient(_mdb);
                        client.iItemId = _Token.iParentItemId;

                        string sFirstName = "";
                        string sLastName = "";
                        string sClientName = "";
                        try
                        {
                            sFirstName = row["sFirstName"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        try
                        {
                            sLastName = row["sLastName"].ToString().Trim();
                        }
                        catch
                        {
                        }

                        if (sFirstName == null)
                            sFirstName = "";
                        if (sLastName == null)
                            sLastName = "";

                        // The guest name is first and last name; when both are empty, sFullName is
                        // used, and a value such as "Dan/Dan" whose two halves match is cut to
                        // "Dan".
                        sClientName = (sFirstName + " " + sLastName).Trim();
                        if (sClientName.Trim().Length == 0)
                        {
                            try
                            {
                                sClientName = row["sFullName"].ToString().Trim();
                            }
                            catch
                            {
                            }
                            if (sClientName.IndexOf("/") > -1)
                            {
                                try
                                {
                                    String[] s = sClientName.Split(Convert.ToChar("/"));

                                    if (s[0] == s[1])
                                        sClientName = s[0];
                                }
                                catch
                                { }
                            }
                        }

                        client.sFullName = sFileName;
                        client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sID = client.sRemark = client.sRemark2 = client.sTel1 = client.sTel2 = client.sZipCode = "";

                        try
                        {
                            client.sTel1 = row["sTel1"].ToString();
                        }
                        catch
                        {
                            client.sTel1 = "";
                        }
                        try
                        {
                            client.sEmailAdd = row["sEmailAdd"].ToString();
                        }
                        catch
                        {
                        }

                        client.dtBirth = Convert.ToDateTime("01/01/1900");
                        client.dtBirth2 = Convert.ToDateTime("01/01/1900");
                        client.dtMarriage = Convert.ToDateTime("01/01/1900");

                        // A country other than "ISR" marks the client as exempt from VAT; when the
                        // column is missing the flag is left as it is.
                        try
                        {
                            if (row["sCountry"].ToString() != "ISR")
                                client.bNoVat = true;
                        }
                        catch
                        {
                        }

                        if (ws == null)
                            ws = new CWebService(_Token);

                        int inClientId = 0;
                        client.iClientId = 0;

                        // Any name that contains this fixed literal is replaced by exactly that
                        // literal, so its variants all match one client record.
                        if (sClientName.Contains("סטודיו לדוגמה"))
                            sClientName = "סטודיו לדוגמה";

                        // Looks for an existing client in three steps: the full guest name, then
                        // the last name alone, then the last name with its first two
                        // space-separated words swapped, so "Cohen Dan" is tried as "Dan Cohen". A
                        // one-word last name throws at vNames[1] and the catch ends the search.
                        // sLastName keeps the swapped form afterwards.
                        sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(sClientName));
                        inClientId = _mdb.ExecuteIntScalar(sql);

                        if (inClientId == 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(sLastName));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (inClientId == 0)
                        {
                            try
                            {
                                sLastName = sLastName.Replace(" ", ";");
                                String[] vNames = sLastName.Split(Convert.ToChar(";"));
                                sLastName = vNames[1] + " " + vNames[0];

                                sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(sLastName));
                                inClientId = _mdb.ExecuteIntScalar(sql);
                            }
                            catch
                            {
                            }
                        }
                        client.iClientId = inClientId;

                        // A new client is created only when no match was found and a guest name
                        // exists. When the insert returns an id, replication of the Clients table
                        // is started with a time one minute back.
                        if (inClientId == 0 && sClientName.Length > 0)
                        {
                            client = new CClient(_mdb);
                            client.iItemId = _Token.iParentItemId;
                            client.sFullName = sClientName;

                            client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sID = client.sRemark = client.sRemark2 = client.sTel1 = client.sTel2 = client.sZipCode = "";

                            try
                            {
                                client.sID = row["sID"].ToString();
                            }
                            catch
                            {
                            }
                            if (client.sID == null || client.sID == "0")
                                client.sID = "";

                            client.dtBirth = Convert.ToDateTime("01/01/1900");
                            client.dtBirth2 = Convert.ToDateTime("01/01/1900");
                            client.dtMarriage = Convert.ToDateTime("01/01/1900");

                            if (ws == null)
                                ws = new CWebService(_Token);

                            inClientId = ws.InsUpdClientDetails(client.iItemId, client);
                            if (inClientId > 0)
                            {
                                client.iClientId = inClientId;
                                CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", DateTime.Now.AddMinutes(-1));
                            }
                        }

                        // The reservation keeps the foreign order number as sAgentOrderId; its own
                        // iOrderId stays 0 until the script path gives it an offset.
                        res.eLineType = eOrderLineType_t.LT_DEFAULT;
                        res.iItemId = _Token.iItemId;
                        res.iClientId = inClientId;
                        res.iOrderId = 0;
                        res.sAgentOrderId = lastOrderId.ToString();

                        string sLineType = "";
                        try
                        {
                            sLineType = row["sLineType"].ToString();
                        }
                        catch
                        {
                            sLineType = "";
                        }
                        // A line type of "wait", in any letter case, makes the order a
                        // waiting-list line.
                        if (sLineType.Length > 0 && sLineType.ToLower() == "wait")
                            res.eLineType = eOrderLineType_t.LT_WAIT;

                        dtStart = Convert.ToDateTime(row["dtStart"]);
                        dtEnd = Convert.ToDateTime(row["dtCheckOut"]);
                        dtMgr.SetDate(dtStart);
                        res.sDate = dtMgr.sDate;
                        res.iNights = Convert.ToInt16((dtEnd - dtStart).Days);
                        // A stay with zero nights flags the order, so it gets no room lines and no
                        // SQL is written for it.
                        berror = res.iNights == 0;

                        res.bPriceWithNoVat = false;

                        // Currency codes map USD to 1, EURO to 2 and any other non-empty code to
                        // 0. A missing sCurrency column counts as NIS (0); an empty one falls back
                        // to the numeric iCurrency column.
                        string sCurrency;
                        try
                        {
                            sCurrency = row["sCurrency"].ToString();
                        }
                        catch
                        {
                            sCurrency = "NIS";
                        }
                        if (sCurrency.Length > 0)
                        {
                            switch (sCurrency)
                            {
                                case "USD":
                                    res.iCurrency = 1;
                                    break;

                                case "EURO":
                                    res.iCurrency = 2;
                                    break;

                                default:
                                    res.iCurrency = 0;
                                    break;
                            }
                        }
                        else
                        {
                            try
                            {
                                res.iCurrency = Convert.ToInt16(row["iCurrency"]);
                            }
                            catch
                            {
                            }
                        }
                        // Item 8004 always gets currency 2, whatever the file says.
                        if (res.iItemId == 8004)
                            res.iCurrency = 2;

                        // A missing or unreadable creation date becomes the current time.
                        try
                        {
                            res.dtCreated = Convert.ToDateTime(row["dtCreated"]);
                        }
                        catch
                        {
                            res.dtCreated = DateTime.Now;
                        }

                        // The board basis defaults to "RO", or "BB" for item 9420, and an
                        // sBoardBase column overrides it. RO is stored as 1, BB as 3, HB as 11 and
                        // FB as 15, with or without a slash; any other code leaves iBoardBase as
                        // it was.
                        string sTmp;
                        sTmp = "RO";
                        if (_Token.iItemId == 9420)
                            sTmp = "BB";
                        try
                        {
                            sTmp = row["sBoardBase"].ToString();
                        }
                        catch
                        {
                        }
                        switch (sTmp)
                        {
                            case "RO":
                            case "R/O":
                                res.iBoardBase = 1;

                                break;

                            case "BB":
                            case "B/B":
                                res.iBoardBase = 3;

                                break;

                            case "HB":
                            case "H/B":
                                res.iBoardBase = 11;

                                break;

                            case "FB":
                            case "F/B":
                                res.iBoardBase = 15;

                                break;
                        }

                        string sAgent = "";
                        try
                        {
                            sAgent = row["sAgent"].ToString();
                        }
                        catch
                        {

                        }

                        // Agents are resolved only for a non-empty name that contains neither
                        // "Self" nor the fixed literal. The agent's client is searched by exact
                        // name under the parent item, and created through the web service when
                        // missing and the integrity check passes.
                        if (sAgent != null && sAgent.Length > 0 && sAgent.IndexOf("Self") == -1 && sAgent.IndexOf("פרטי") == -1)
                        {
                            sql = string.Format("select iClientId from Clients WHERE iItemId = {0} and sFullName = '{1}'", _Token.iParentItemId, SqlText(sAgent));
                            int iAgentClientId = _mdb.ExecuteIntScalar(sql);

                            if (iAgentClientId == 0)
                            {
                                CClient agentClient = new CClient(_mdb);
                                agentClient.iItemId = _Token.iParentItemId;
                                agentClient.sFullName = sAgent;

                                agentClient.sTel1 = agentClient.sTel2 = agentClient.sZipCode = "";
                                agentClient.sEmailAdd = agentClient.sAddress = agentClient.sAddress2 = agentClient.sFax = agentClient.sRemark2 = agentClient.sRemark = agentClient.sID = "";

                                agentClient.dtBirth = agentClient.dtBirth2 = agentClient.dtMarriage = Convert.ToDateTime("01/01/1900");

                                if (ws == null)
                                    ws = new CWebService(_Token);

                                inClientId = 0;
                                if (EZResMgr.CMisc.bClientsIntegrityOk(ws, _mdb, agentClient.iItemId))
                                    inClientId = ws.InsUpdClientDetails(agentClient.iItemId, agentClient);

                                if (inClientId > 0)
                                {
                                    agentClient.iClientId = inClientId;
                                    // After creation, Clients replication is started and the new
                                    // agent's client id is read back by name.
                                    CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", DateTime.Now.AddMinutes(-2));

                                    sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(agentClient.sFullName));
                                    iAgentClientId = _mdb.ExecuteIntScalar(sql);
                                }
                            }
                            // Finds the agent row for that client. When none exists and the client
                            // id is known, it registers one with InsUpdAgents, starts Agents
                            // replication and reads the id again. A value beyond the short range
                            // would throw here and end the import.
                            sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iAgentClientId);
                            short iAgentId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));

                            if (iAgentId == 0)
                            {
                                if (iAgentClientId > 0)
                                {
                                    ws.InsUpdAgents(_Token.iParentItemId, Convert.ToInt16(0), Convert.ToInt16(2), iAgentClientId, Convert.ToDecimal(0), Convert.ToInt16(0));
                                    CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Agents", DateTime.Now.AddHours(-2));

                                    sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iAgentClientId);
                                    iAgentId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                                }
                            }
                            if (iAgentId > 0)
                            {
                                res.iAgentId = iAgentId;
                            }
                        }

                        // From here the view shows only this order's rows; it is cleared again
                        // after the room lines are built.
                        dv.RowFilter = "sForignOrderId=" + lastOrderId.ToString();
                        cVat = new decimal();
                        cPrice = cVat;

                        int tmpRooms = 1;
                        int iResIndex = 0;
                        short iLineid = 0;
                        // Builds room lines from each row of the order, skipping rows with a
                        // positive Cancel_ID. The whole loop is skipped when the stay was flagged
                        // as zero nights.
                        for (int j = 0; !berror && j < dv.Count; j++)
                        {
                            try
                            {
                                if (Convert.ToInt32(dv[j]["Cancel_ID"]) > 0)
                                    continue;
                            }
                            catch
                            { }

                            try
                            {
                                // The room count is read from the order's first row (row), not
                                // from the current line, and each line is repeated that many
                                // times: 3 lines with iRooms 2 give 6 room lines.
                                tmpRooms = Convert.ToInt32(row["iRooms"]);
                            }
                            catch
                            {
                                tmpRooms = 1;
                            }

                            for (int j2 = 0; j2 < tmpRooms; j2++)
                            {
                                iResIndex++;

                                subItem = new CSubItem();
                                // Line numbers run across all room lines of the order, so repeated
                                // rooms get consecutive iResLineId values.
                                subItem.iResLineId = iLineid++;
                                subItem.iRoomStatus = 0; //(Int16)eRoomStatus.Regular
                                string sSubItemName = "";
                                try
                                {
                                    sSubItemName = dv[j]["sSubItemName"].ToString();
                                }
                                catch
                                {
                                }
                                // Resolves the room type by exact name over the whole SubItems
                                // table. For item 8004, unmatched names fall back to a fixed table
                                // of type names and ids.
                                sql = string.Format("select iSubItemId from SubItems where sName = '{0}'", SqlText(sSubItemName));
                                subItem.iSubItemId = _mdb.ExecuteIntScalar(sql);

                                if (_Token.iItemId == 8004)
                                {
                                    if (subItem.iSubItemId == 0)
                                    {
                                        if (sSubItemName == "designed 2 bedroom")
                                            subItem.iSubItemId = 7078;
                                        else
                                            if (sSubItemName == "2 bedroom")
                                            subItem.iSubItemId = 7086;
                                        else
                                                if (sSubItemName == "1 bedroom")
                                            subItem.iSubItemId = 7080;
                                        else
                                                    if (sSubItemName == "4 bedroom")
                                            subItem.iSubItemId = 7085;
                                        else
                                                        if (sSubItemName == "3 bedroom")
                                            subItem.iSubItemId = 7087;
                                        else
                                                            if (sSubItemName == "studio")
                                            subItem.iSubItemId = 7079;
                                        else
                                                                if (sSubItemName == "designed 3 bedroom")
                                            subItem.iSubItemId = 7084;
                                        else
                                                                    if (sSubItemName == "designed 1 bedroom" || sSubItemName == "designed 1bedroom")
                                            subItem.iSubItemId = 7083;
                                        else
                                                                        if (sSubItemName == "designed studio")
                                            subItem.iSubItemId = 7082;
                                    }
                                }

                                string sRoomId = "";
                                try
                                {
                                    sRoomId = dv[j]["sRoomId"].ToString();
                                }
                                catch
                                {
                                }
                                // A room number, when present, is matched in tblSIRoomsNames. For
                                // item 9420 a space is first turned into a dash and the part after
                                // the first dash is kept, so "Room 5" becomes "5"; a value that
                                // contains the fixed literal gets "20" in front, giving "205".
                                if (!string.IsNullOrEmpty(sRoomId))
                                {
                                    if (_Token.iItemId == 9420)
                                    {
                                        try
                                        {
                                            if (sRoomId.IndexOf("-") == -1)
                                                sRoomId = sRoomId.Replace(" ", "-");

                                            if (sRoomId.IndexOf("-") > -1)
                                            {
                                                String[] s = sRoomId.Split(Convert.ToChar("-"));

                                                if (sRoomId.IndexOf("סויטה") > -1)
                                                {
                                                    sRoomId = "20" + s[1].ToString().Trim();
                                                }
                                                else
                                                {
                                                    sRoomId = s[1].ToString().Trim();
                                                }
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                    // Item 9876 drops leading zeros by a numeric round trip ("07"
                                    // becomes "7") and needs an exact room name; every other item
                                    // matches any room name that contains the text.
                                    if (_Token.iItemId == 9876)
                                    {
                                        try
                                        {
                                            int data1 = System.Convert.ToInt32(sRoomId);
                                            sRoomId = data1.ToString();
                                        }
                                        catch
                                        { }

                                        sql = string.Format("select iRoomId from tblSIRoomsNames where sRoomName = '{0}'", SqlText(sRoomId));
                                    }
                                    else
                                        sql = string.Format("select iRoomId from tblSIRoomsNames where sRoomName like'%{0}%'", SqlText(sRoomId));
                                    try
                                    {
                                        subItem.iRoomId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                                    }
                                    catch
                                    {
                                    }

                                    // A matched room decides the room type by its own mapping,
                                    // which replaces the type found by name.
                                    if (subItem.iRoomId > 0)
                                    {
                                        sql = string.Format("select iSubItemId from tblSIRoomsNames where iRoomId = {0}", subItem.iRoomId, sRoomId);
                                        subItem.iSubItemId = _mdb.ExecuteIntScalar(sql);
                                    }
                                    // For item 9876 with no room type, the listed room numbers
                                    // take room type 9582 and any other number clears both ids.
                                    // The room id is 0 in both cases.
                                    if (subItem.iSubItemId == 0 && _Token.iItemId == 9876)
                                    {
                                        if (sRoomId == "59" || sRoomId == "60" || sRoomId == "65" || sRoomId == "66"
                                            || sRoomId == "67" || sRoomId == "67" || sRoomId == "68" || sRoomId == "69"
                                            || sRoomId == "77" || sRoomId == "78" || sRoomId == "79" || sRoomId == "80")
                                        {
                                            subItem.iSubItemId = 9582;
                                            subItem.iRoomId = 0;
                                        }
                                        else
                                        {
                                            subItem.iSubItemId = 0;
                                            subItem.iRoomId = 0;
                                        }
                                    }
                                }

                                // A line without a room type aborts the whole import: the
                                // exception is caught at the end of the method, which logs it and
                                // returns false.
                                if (subItem.iSubItemId == 0)
                                {
                                    throw new Exception();
                                }

                                subItem.dtStart = Convert.ToDateTime(dv[j]["dtStart"]);
                                // The line ends on its last night, one day before checkout.
                                subItem.dtEnd = Convert.ToDateTime(dv[j]["dtCheckOut"]).AddDays(-1);

                                try
                                {
                                    subItem.iAdults = Convert.ToInt16(dv[j]["iAdults"]);
                                }
                                catch
                                {
                                    subItem.iAdults = 2;
                                }
                                // Adults default to 2 when the column is missing, unreadable, zero
                                // or negative. Infants are read only if the children value was
                                // read.
                                if (subItem.iAdults <= 0)
                                    subItem.iAdults = 2;
                                try
                                {
                                    subItem.iChilds = Convert.ToInt16(dv[j]["iChilds"]);

                                    try
                                    {
                                        subItem.iInfants = Convert.ToInt16(dv[j]["iInfants"]);
                                    }
                                    catch
                                    {
                                    }
                                }
                                catch
                                {
                                }

                                // Item 9420 prices a line as nights times cNightPrice, so 3 nights
                                // at 400 give 1200; other items take cPrice as the line total and
                                // mark zero-priced lines as coupons.
                                if (_Token.iItemId == 9420)
                                {
                                    try
                                    {
                                        cPrice += res.iNights * Convert.ToDecimal(dv[j]["cNightPrice"]);
                                        subItem.cPrice = res.iNights * Convert.ToDecimal(dv[j]["cNightPrice"]);
                                    }
                                    catch
                                    { }
                                }
                                else
                                {
                                    try
                                    {
                                        cPrice += Convert.ToDecimal(dv[j]["cPrice"]);
                                        subItem.cPrice = Convert.ToDecimal(dv[j]["cPrice"]);

                                        subItem.bCoupon = Convert.ToDecimal(dv[j]["cPrice"]) == 0;
                                    }
                                    catch
                                    { }
                                }

                                try
                                {
                                    // Doubled apostrophes are first collapsed and then every
                                    // apostrophe is doubled, so "it''s" and "it's" both become
                                    // "it''s". The remark is stored escaped and put into the SQL
                                    // unchanged.
                                    subItem.sRemark = Convert.ToString(dv[j]["sRemark"]).Replace("''", "'").Replace("'", "''");
                                }
                                catch
                                {
                                }

                                string sRoomFullName = "";
                                try
                                {
                                    // The room guest named in sRoomFullName is matched by exact
                                    // name under the parent item, or created through the web
                                    // service, and becomes the line's client. The shared client
                                    // variable now points to this guest.
                                    sRoomFullName = row["sRoomFullName"].ToString();
                                }
                                catch
                                {
                                }

                                sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iParentItemId, SqlText(sRoomFullName));
                                int iMaxRoomClientId = 0;
                                iMaxRoomClientId = _mdb.ExecuteIntScalar(sql);

                                if (iMaxRoomClientId == 0 && sRoomFullName.Length > 0)
                                {
                                    client = new CClient(_mdb);
                                    client.iItemId = _Token.iParentItemId;
                                    client.sFullName = sRoomFullName;

                                    client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sID = client.sRemark = client.sRemark2 = client.sTel1 = client.sTel2 = client.sZipCode = "";

                                    try
                                    {
                                        client.sID = row["sID"].ToString();
                                    }
                                    catch
                                    {
                                    }
                                    if (client.sID == null || client.sID == "0")
                                        client.sID = "";

                                    client.dtBirth = Convert.ToDateTime("01/01/1900");
                                    client.dtBirth2 = Convert.ToDateTime("01/01/1900");
                                    client.dtMarriage = Convert.ToDateTime("01/01/1900");

                                    if (ws == null)
                                        ws = new CWebService(_Token);

                                    inClientId = ws.InsUpdClientDetails(client.iItemId, client);
                                    if (inClientId > 0)
                                    {
                                        iMaxRoomClientId = inClientId;
                                    }
                                }
                                if (iMaxRoomClientId > 0)
                                {
                                    subItem.iClientId = iMaxRoomClientId;
                                }
                                subItem.iChangeLevel = 2;
                                res.lstSubItems.Add(subItem);
                            }
                        }

                        // Clearing the filter gives the outer loop back the full sorted view
                        // before it reads its next row.
                        dv.RowFilter = "";

                        if (bGroupMode)
                        {
                            int iAdults = res.lstSubItems[0].iAdults;
                            int iChilds = res.lstSubItems[0].iChilds;

                            for (int x = 0; x < res.lstSubItems.Count; x++)
                            {
                                subItem = res.lstSubItems[x];
                                subItem.iAdults = subItem.iChilds = subItem.iInfants = 0;
                            }

                            while (iAdults > 0)
                            {
                                for (int x = 0; x < res.lstSubItems.Count; x++)
                                {
                                    subItem = res.lstSubItems[x];
                                    if (iAdults > 0)
                                    {
                                        subItem.iAdults = Convert.ToInt16(subItem.iAdults + 1);
                                        iAdults--;
                                    }
                                }
                            }

                            while (iChilds > 0)
                            {
                                for (int x = 0; x < res.lstSubItems.Count; x++)
                                {
                                    subItem = res.lstSubItems[x];
                                    if (iChilds > 0)
                                    {
                                        subItem.iChilds = Convert.ToInt16(subItem.iChilds + 1);
                                        iChilds--;
                                    }
                                }
                            }
                        }

                        // The room count is the number of room lines created, repeats included.
                        res.iRooms = Convert.ToInt16(iResIndex);

                        // VAT is 17 percent of the summed line prices (1200 gives 204) and 0 for
                        // item 8004.
                        decimal tmpPercent = (decimal)17; //17%
                        if (res.iItemId == 8004)
                            tmpPercent = new decimal();
                        cVat = cPrice * tmpPercent / EZMisc.CMisc.ToDecimal(100);

                        res.cPrice = cPrice;
                        res.cVat = cVat;

                        if (!bocPrintScriptMode)
                        {
                            res.MakeReservation(client.iClientId, "", true, true);
                        }
                        else
                        {
                            // The SQL templates are built on the first order written. Placeholders
                            // starting with @ are filled by text replacement, and new ids are
                            // written as sums such as "500 + 3" that the database evaluates.
                            if (nOrdersSQL.Length == 0)
                            {
                                nMaxOrderId = nIndex = 1;
                                nOrdersSQL = "INSERT INTO Orders (iOrderId, iLineType, iItemId, iUserId, iStatus, dtCreated, iCreatedBy, dtUpdate, iUpdateBy, iItemClientId, cPrice, cVat, bIsManualOrder, dtStart, iNights, iRooms, sRemark, iAgentId, iResMode, iCurrency, cExchangeRate, bPriceWithNoVat, sPrivateRemark, iAdvertiserId, sAgentOrderId) ";
                                nOrdersSQL_valuse = "VALUES (@iMaxOrderId + @iOrderId, 0, @iItemId, 0, 1, '@dtCreated', 0, @dtNow, 0, @iItemClientId, @cPrice, @cVat, 1, '@dtStart', @iNights, @iRooms, '@sRemark', @iAgentId, 0, @iCurrency, 1, @bPriceWithNoVat, '@sPrivateRemark', @iAdvertiserId, '@sAgentOrderId')";

                                nReservationsSQL = "INSERT INTO Reservations(iItemId, iLineId, \tiSubItemId, dtStart, dtEnd, iOrderId, iLineType, iStatus, iAdults, iChilds, iInfants, cPrice, cMidaliaCommission, iLineStatus, iResLineId, iRoomId, iUpdateBy, dtUpdate, dtCreated, sRemark) ";
                                nReservationsSQL_valuse = "VALUES (@iItemId, @iMaxLineId + @iReservationsIndex, @iSubItemId, '@dtStart', '@dtEnd', @iMaxOrderId + @iOrderId, 0, 1, @iAdults, @iChilds, @iInfants, @cPrice, 0, 1, @iResLineId, @iRoomId, 0, @dtNow, '@dtCreated', '@sRemark')";
                            }

                            if (!berror)
                            {
                                // The order gets the next offset (1, 2, …) above the base read at
                                // the start, not a final id.
                                res.iOrderId = nMaxOrderId++;
                                sql = nOrdersSQL + " " + nOrdersSQL_valuse;
                                sql = sql.Replace("@iItemId", res.iItemId.ToString());
                                sql = sql.Replace("@iOrderId", res.iOrderId.ToString());
                                sql = sql.Replace("@iMaxOrderId", nCurrentOrdeId.ToString());
                                // Amounts are written with the current culture's number format, so
                                // the script needs a culture that uses "." as its decimal
                                // separator.
                                sql = sql.Replace("@cPrice", res.cPrice.ToString());
                                sql = sql.Replace("@cVat", res.cVat.ToString());
                                // The creation time is written to the minute and the start date
                                // without a time, both in year-month-day order.
                                sql = sql.Replace("@dtCreated", res.dtCreated.ToString("yyyy-MM-dd HH:mm"));
                                sql = sql.Replace("@dtUpdate", "getdate()");

                                sql = sql.Replace("@dtNow", "getdate()");

                                sql = sql.Replace("@eLineType", "0");
                                sql = sql.Replace("@iAdvertiserId", res.iAdvertiserId.ToString());
                                sql = sql.Replace("@iAgentId", res.iAgentId.ToString());
                                sql = sql.Replace("@iCurrency", res.iCurrency.ToString());
                                sql = sql.Replace("@iItemClientId", res.iClientId.ToString());
                                sql = sql.Replace("@sPrivateRemark", SqlText(res.sPrivateRemark));
                                sql = sql.Replace("@sRemark", SqlText(res.sRemark));
                                sql = sql.Replace("@bPriceWithNoVat", res.bPriceWithNoVat ? "1" : "0");
                                sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                                sql = sql.Replace("@iNights", res.iNights.ToString());
                                sql = sql.Replace("@iRooms", res.lstSubItems.Count.ToString());
                                sql = sql.Replace("@sAgentOrderId", SqlText(res.sAgentOrderId));

                                // Item 9420 writes no new orders; for it, only room lines of type
                                // 8901 produce SQL, as updates below.
                                if (_Token.iItemId != 9420)
                                {
                                    LogExec(sFileName.Replace("xml", "dat"), sql);
                                }

                                // Each room line becomes one Reservations insert whose line id is
                                // the base line id plus the running nIndex, and whose order id is
                                // the same base-plus-offset sum as its order.
                                for (int x = 0; x < res.lstSubItems.Count; x++)
                                {
                                    subItem = res.lstSubItems[x];

                                    sql = nReservationsSQL + " " + nReservationsSQL_valuse;
                                    sql = sql.Replace("@iItemId", res.iItemId.ToString());
                                    sql = sql.Replace("@iMaxLineId", nCurrentLineId.ToString());
                                    sql = sql.Replace("@iOrderId", res.iOrderId.ToString());
                                    sql = sql.Replace("@iMaxOrderId", nCurrentOrdeId.ToString());
                                    sql = sql.Replace("@iReservationsIndex", (nIndex++).ToString());
                                    sql = sql.Replace("@cPrice", subItem.cPrice.ToString());
                                    sql = sql.Replace("@iSubItemId", subItem.iSubItemId.ToString());
                                    sql = sql.Replace("@dtStart", subItem.dtStart.ToString("yyyy-MM-dd"));
                                    sql = sql.Replace("@dtEnd", subItem.dtEnd.ToString("yyyy-MM-dd"));
                                    sql = sql.Replace("@iAdults", subItem.iAdults.ToString());
                                    sql = sql.Replace("@iChilds", subItem.iChilds.ToString());
                                    sql = sql.Replace("@iInfants", subItem.iInfants.ToString());
                                    sql = sql.Replace("@iResLineId", x.ToString());
                                    sql = sql.Replace("@iRoomId", subItem.iRoomId.ToString());
                                    sql = sql.Replace("@dtNow", "getdate()");
                                    sql = sql.Replace("@dtCreated", res.dtCreated.ToString("yyyy-MM-dd HH:mm"));
                                    sql = sql.Replace("@sRemark", subItem.sRemark);

                                    // For item 9420 a line of type 8901 becomes an UPDATE instead.
                                    // It finds the existing reservation line with the same agent
                                    // order id and line number whose type is 8905 or 8904, and
                                    // sets its type, room and update time.
                                    if (_Token.iItemId == 9420)
                                    {
                                        if (subItem.iSubItemId == 8901)
                                        {
                                            sql = "UPDATE R SET R.iSubItemId = @iSubItemId, R.iRoomId = @iRoomId, R.dtUpdate = getdate() from Reservations as R inner join Orders as O on R.iItemId = O.iItemId and R.iOrderId = O.iOrderId where R.iItemId = @iItemId and O.sAgentOrderId = '@sAgentOrderId' and R.iResLineId = @iResLineId and (R.iSubItemId = 8905 OR R.iSubItemId = 8904)";

                                            sql = sql.Replace("@iItemId", res.iItemId.ToString());
                                            sql = sql.Replace("@iOrderId", res.iOrderId.ToString());
                                            sql = sql.Replace("@sAgentOrderId", lastOrderId.ToString());
                                            sql = sql.Replace("@iReservationsIndex", (nIndex++).ToString());
                                            sql = sql.Replace("@cPrice", subItem.cPrice.ToString());
                                            sql = sql.Replace("@iSubItemId", subItem.iSubItemId.ToString());
                                            sql = sql.Replace("@iResLineId", x.ToString());
                                            sql = sql.Replace("@iRoomId", subItem.iRoomId.ToString());

                                            LogExec(sFileName.Replace("xml", "dat"), sql);
                                        }
                                    }
                                    else
                                    {
                                        LogExec(sFileName.Replace("xml", "dat"), sql);
                                    }
                                }
                            }
                        }
                    }
                }
                // After all rows, the script gets an empty line, a statement that sets
                // ItemCounters.iOrderId to the highest order id for the item, and MarkNeedRepl
                // calls for Reservations and Orders, stamped with the time the script runs.
                sql = "";
                LogExec(sFileName.Replace("xml", "dat"), sql);
                sql = "declare @iMax int select @iMax = max(iOrderId) from Orders where iItemId = @iItemId and iLineType = 0 update ItemCounters set iOrderId = @iMax where iItemId = @iItemId";
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                LogExec(sFileName.Replace("xml", "dat"), sql);
                sql = "declare @dtNow datetime set @dtNow = getdate() exec MarkNeedRepl @iItemId, @dtNow, 'Reservations' exec MarkNeedRepl @iItemId, @dtNow, 'Orders'";
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                LogExec(sFileName.Replace("xml", "dat"), sql);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing room type, is logged with its message and
                // returns false; no closing statements are appended to the script.
                CLogger.LogErr("Import Optima failed: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Imports one order per row. A row may list several rooms separated by commas or
        /// semicolons, and guests and price are split across them. Agents, clients, advertisers,
        /// room ids and room types are resolved with per-call caches, and many items have their own
        /// column or mapping rules. Script mode is fixed on, so each order becomes INSERT
        /// statements appended to the .dat file. Any exception returns false without a log.
        /// </summary>
        public bool ImportReservations_From_MiniHotel(string sFileName)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            ds.ReadXml(sFileName);

            DataRow row;

            string  sAgentOrderId = "";
            short iAgentId;
            COnLineReservation res = null;
            CSubItem subItem;
            DateTime dtStart;
            DateTime dtEnd;

            CDateTime dtMgr = new CDateTime();
            decimal cPrice;
            decimal cVat;

            CWebService ws = null;
            bool berror = false;

            // Per-call caches: agent name to agent id, advertiser name to id, room name to room
            // id, and room id to room type id. Each is created on first use.
            Dictionary<string, int> Agents = null;
            Dictionary<string, int> Advertisers = null;
            Dictionary<string, int> Rooms = null;
            Dictionary<int, int> SubItems = null;

            // Fixed to true, so orders are written to the script file rather than submitted with
            // MakeReservation.
            bool bocPrintScriptMode = true;
            int nMaxOrderId = 1;
            int nIndex = 1;

            string sql;
            int inMaxRecOrderId, nMaxRecLineId;
            string nOrdersSQL = "";
            string nOrdersSQL_valuse = "";
            string nReservationsSQL = "";
            string nReservationsSQL_valuse = "";

            sql = string.Format("select max(iOrderId) from Orders where iItemId = {0} and iLineType = 0", _Token.iItemId);
            inMaxRecOrderId = _mdb.ExecuteIntScalar(sql);

            sql = string.Format("select max(iLineId) from Reservations where iItemId = {0}", _Token.iItemId);
            nMaxRecLineId = _mdb.ExecuteIntScalar(sql);

            try
            {
                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                {
                    row = ds.Tables[1].Rows[i];

                    int inClientId = 0;
                    berror = false;

                    if (inClientId == 0)
                    {
                        try
                        {
                            // The foreign order id comes from sForignOrderId, or from iOrderId
                            // when that column is missing or holds "0"; an empty value is kept as
                            // it is.
                            sAgentOrderId = row["sForignOrderId"].ToString();
                        }
                        catch (Exception e)
                        {
                            sAgentOrderId = "0";
                        }
                        if (sAgentOrderId == "0")
                        {
                            try
                            {
                                sAgentOrderId = row["iOrderId"].ToString();
                            }
                            catch (Exception e)
                            {
                                sAgentOrderId = "0";
                            }
                        }

                        try
                        {
                            iAgentId = Convert.ToInt16(row["iAgentId"]);
                        }
                        catch
                        {
                            iAgentId = 0;
                        }

                        // Looks at the next row's sForignOrderId. A numeric value is discarded,
                        // while a non-numeric one such as "ABC" is kept and later becomes this
                        // order's private remark. On the last row there is no next row, and the
                        // value stays empty.
                        string sSecondOrderId = "";
                        try
                        {
                            sSecondOrderId = ds.Tables[1].Rows[i + 1]["sForignOrderId"].ToString();
                            try
                            {
                                Convert.ToInt32(sSecondOrderId);
                                sSecondOrderId = "";
                            }
                            catch
                            {

                            }
                        }
                        catch
                        {
                        }
                        // For item 9735, a row whose agent order id already exists in Orders, in
                        // any item since the query has no item filter, is skipped.
                        if (_Token.iItemId == 9735)
                        {
                            sql = string.Format("select iOrderId from Orders where sAgentOrderId='{0}'", SqlText(sAgentOrderId));
                            if (_mdb.ExecuteIntScalar(sql) > 0)
                                continue;
                        }

                        // When the row has no iAgentId, the agent is found by name. The name comes
                        // from sAdvertiser for item 10332 and sAgent otherwise, or from sAgentName
                        // when that column is missing. Names of one character or fewer are
                        // ignored, and "/", quote and backslash are removed before lookup. Any
                        // failure in this block leaves the agent as found so far.
                        if (iAgentId == 0)
                        {
                            string sAgendCode = "";
                            try
                            {
                                try
                                {
                                    if (_Token.iItemId == 10332)
                                        sAgendCode = row["sAdvertiser"].ToString();
                                    else
                                        sAgendCode = row["sAgent"].ToString();
                                }
                                catch
                                {
                                    sAgendCode = row["sAgentName"].ToString();
                                }
                                if (Agents == null)
                                    Agents = new Dictionary<string, int>();

                                int iMaxClientId = 0;

                                if (sAgendCode != null && sAgendCode.Length > 1)
                                {
                                    sAgendCode = sAgendCode.Replace("/", "");
                                    sAgendCode = sAgendCode.Replace("\"", "");
                                    sAgendCode = sAgendCode.Replace("\\", "");
                                    string tAgentName = sAgendCode;
                                    if (Agents.ContainsKey(sAgendCode))
                                    {
                                        iAgentId = Convert.ToInt16(Agents[sAgendCode]);
                                    }
                                    else
                                    {
                                        sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(tAgentName));
                                        iMaxClientId = _mdb.ExecuteIntScalar(sql);

                                        // A missing agent client is created under the parent item
                                        // when the integrity check passes. After replication is
                                        // started, its id is read back by name.
                                        if (iMaxClientId == 0)
                                        {
                                            CClient client = new CClient(_mdb);
                                            client.iItemId = _Token.iParentItemId;
                                            client.sFullName = tAgentName;

                                            client.sTel1 = client.sTel2 = client.sZipCode = "";
                                            client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sRemark2 = client.sRemark = client.sID = "";

                                            client.dtBirth = client.dtBirth2 = client.dtMarriage = Convert.ToDateTime("01/01/1900");

                                            if (ws == null)
                                                ws = new CWebService(_Token);

                                            iMaxClientId = 0;
                                            if (EZResMgr.CMisc.bClientsIntegrityOk(ws, _mdb, client.iItemId))
                                            {
                                                iMaxClientId = ws.InsUpdClientDetails(client.iItemId, client);
                                            }
                                            if (iMaxClientId > 0)
                                            {
                                                client.iClientId = iMaxClientId;
                                                CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", DateTime.Now.AddMinutes(-2));

                                                sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(tAgentName));
                                                iMaxClientId = _mdb.ExecuteIntScalar(sql);
                                            }
                                        }
                                        // Finds or registers the agent row for the client, then
                                        // caches the name. Only positive ids are cached, so a
                                        // failed name is tried again on later rows.
                                        if (iMaxClientId > 0)
                                        {
                                            sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iMaxClientId);
                                            iAgentId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));

                                            if (iAgentId == 0)
                                            {
                                                if (ws == null)
                                                    ws = new CWebService(_Token);

                                                ws.InsUpdAgents(_Token.iParentItemId, Convert.ToInt16(0), Convert.ToInt16(0), iMaxClientId, Convert.ToDecimal(0), Convert.ToInt16(0));
                                                CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Agents", DateTime.Now.AddHours(-2));

                                                sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iMaxClientId);
                                                iAgentId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                                            }
                                            if (iAgentId > 0)
                                            {
                                                Agents.Add(sAgendCode, iAgentId);
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        res = new COnLineReservation(_Token.iItemId, _Token, _mdb);

                        string sFirstName = "";
                        string sLastName = "";
                        string sClientName;
                        try
                        {
                            sFirstName = row["sFirstName"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        try
                        {
                            sLastName = row["sLastName"].ToString().Trim();
                        }
                        catch
                        {
                        }

                        if (sFirstName == null)
                            sFirstName = "";
                        if (sLastName == null)
                            sLastName = "";

                        // The guest name is built as in the Optima import: first and last name,
                        // otherwise sFullName, with "A/A" cut to "A".
                        sClientName = (sFirstName + " " + sLastName).Trim();
                        if (sClientName.Trim().Length == 0)
                        {
                            try
                            {
                                sClientName = row["sFullName"].ToString().Trim();
                            }
                            catch
                            {
                            }
                            if (sClientName.IndexOf("/") > -1)
                            {
                                try
                                {
                                    String[] s = sClientName.Split(Convert.ToChar("/"));

                                    if (s[0] == s[1])
                                        sClientName = s[0];

                                }
                                catch
                                { }
                            }
                        }
                        string sTel1 = "";
                        try
                        {
                            sTel1 = row["sTel1"].ToString();
                        }
                        catch 
                        {
                        }
                        if (sTel1 == null)
                            sTel1 = "";
                        // Phone numbers lose every "T" and anything from the first "/". A 9-digit
                        // number starting 50, 52, 54 or 57, or an 8-digit one starting 2, 4, 8 or
                        // 9, gets a leading 0: "521234567" becomes "0521234567".
                        sTel1 = sTel1.Replace("T", "");
                        if (sTel1.IndexOf("/") > -1)
                            sTel1 = sTel1.Split(Convert.ToChar("/"))[0];

                        if (sTel1.Length == 9)
                        {
                            if (sTel1.Substring(0, 2) == "52" || sTel1.Substring(0, 2) == "50" || sTel1.Substring(0, 2) == "54" || sTel1.Substring(0, 2) == "57")
                                sTel1 = "0" + sTel1;
                        }
                        else if (sTel1.Length == 8)
                        {
                            if (sTel1.Substring(0, 1) == "8" || sTel1.Substring(0, 1) == "9" || sTel1.Substring(0, 1) == "4" || sTel1.Substring(0, 1) == "2")
                                sTel1 = "0" + sTel1;
                        }

                        string sEmailAdd = "";
                        try
                        {
                            sEmailAdd = row["sEmailAdd"].ToString();
                        }
                        catch
                        {
                        }
                        if (sEmailAdd == null)
                            sEmailAdd = "";

                        // The client is matched in turn by email and phone, name and phone, name
                        // and email, name alone, and email alone, each step only while nothing was
                        // found and its inputs are present. The first non-zero lowest id wins.
                        inClientId = 0;
                        if (sEmailAdd.Length > 0 && sTel1.Length > 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sEmailAdd = '{1}' and sTel1 = '{2}'", _Token.iItemId, SqlText(sEmailAdd), SqlText(sTel1));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (inClientId == 0 && sTel1.Length > 0 && sClientName.Length > 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}' and sTel1 = '{2}'", _Token.iItemId, sClientName.Replace("'", "''"), SqlText(sTel1));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (inClientId == 0 && sEmailAdd.Length > 0 && sClientName.Length > 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}' and sEmailAdd = '{2}'", _Token.iItemId, sClientName.Replace("'", "''"), SqlText(sEmailAdd));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (inClientId == 0 && sTel1.Length == 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, sClientName.Replace("'", "''"));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (inClientId == 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, sClientName.Replace("'", "''"));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (inClientId == 0 && sEmailAdd.Length > 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sEmailAdd = '{1}'", _Token.iItemId, SqlText(sEmailAdd));
                            inClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        // A double name is tried half by half. For "Dan/Ruth" the search tries
                        // "Dan", then "Ruth", and if neither exists sClientName stays "Ruth", so
                        // the client created below is named "Ruth".
                        if (inClientId == 0)
                        {
                            //double name, try 2 names
                            try
                            {
                                String[] s = sClientName.Split(Convert.ToChar("/"));
                                if (s.Length > 1)
                                {
                                    sClientName = s[0];

                                    sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, sClientName.Replace("'", "''"));
                                    inClientId = _mdb.ExecuteIntScalar(sql);
                                    if (inClientId == 0)
                                    {
                                        sClientName = s[1];

                                        sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, sClientName.Replace("'", "''"));
                                        inClientId = _mdb.ExecuteIntScalar(sql);
                                    }

                                }
                            }
                            catch
                            { }
                        }

                        // With no match and a name present, a client is created under the parent
                        // item from the row's phone, email and ID, where an ID of "0" counts as
                        // none. An empty name skips the row.
                        if (inClientId == 0 && sClientName.Length > 0)
                        {
                            CClient client = new CClient(_mdb);
                            client.iItemId = _Token.iParentItemId;
                            client.sFullName = sClientName;

                            client.sTel1 = client.sTel2 = client.sZipCode = "";
                            client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sRemark2 = client.sRemark = client.sID = "";

                            try
                            {
                                client.sTel1 = row["sTel1"].ToString();
                            }
                            catch
                            {
                                client.sTel1 = "";
                            }
                            try
                            {
                                client.sEmailAdd = row["sEmailAdd"].ToString();
                            }
                            catch
                            {
                            }

                            try
                            {
                                client.sID = row["sID"].ToString();
                            }
                            catch
                            {
                            }
                            if (client.sID == null || client.sID == "0" )
                                client.sID = "";


                            client.dtBirth = Convert.ToDateTime("01/01/1900");
                            client.dtBirth2 = Convert.ToDateTime("01/01/1900");
                            client.dtMarriage = Convert.ToDateTime("01/01/1900");

                            if (ws == null)
                                ws = new CWebService(_Token);

                            if (EZResMgr.CMisc.bClientsIntegrityOk(ws, _mdb, client.iItemId))
                            {
                                inClientId = ws.InsUpdClientDetails(client.iItemId, client);
                            }
                            if (inClientId > 0)
                            {
                                client.iClientId = inClientId;
                                CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", DateTime.Now.AddMinutes(-2));
                            }
                        }
                        else if( sClientName.Length == 0)
                        {
                            berror = true;
                            continue;
                        }

                        res.eLineType = eOrderLineType_t.LT_DEFAULT;
                        res.iItemId = _Token.iItemId;
                        res.iClientId = inClientId;
                        res.iOrderId = 0;
                        res.sAgentOrderId = sAgentOrderId;
                        res.iAgentId = iAgentId;

                        // The advertiser is read for every item except 10332, which uses that
                        // column for its agent. It is found by description, created through the
                        // web service when the item and safe-mode condition allow, and cached when
                        // its id is positive.
                        string sAdvertiser = "";
                        try
                        {
                            if (_Token.iItemId != 10332)
                                sAdvertiser = row["sAdvertiser"].ToString();
                        }
                        catch
                        {
                            sAdvertiser = "";
                        }

                        if (sAdvertiser.Length > 0)
                        {

                            if (Advertisers == null)
                                Advertisers = new Dictionary<string, int>();

                            if (Advertisers.ContainsKey(sAdvertiser))
                            {
                                res.iAdvertiserId = Convert.ToInt16(Advertisers[sAdvertiser]);
                            }
                            else
                            {

                                sql = string.Format("select iAdvertiserId from Advertisers where iItemId = {0} and sDesc = '{1}'", _Token.iItemId, SqlText(sAdvertiser));
                                res.iAdvertiserId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                                if (res.iAdvertiserId == 0)
                                {
                                    if (ws == null)
                                        ws = new CWebService(_Token);

                                    if (_Token.iItemId != 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                                    {
                                        res.iAdvertiserId = ws.InsUpdAdvertiser(_Token.iItemId, 0, sAdvertiser, true);
                                        CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Advertisers", DateTime.Now.AddHours(-1));
                                    }
                                }
                                if (res.iAdvertiserId > 0)
                                {
                                    Advertisers.Add(sAdvertiser, res.iAdvertiserId);
                                }
                            }
                        }

                        // Arrival comes from dtStart or, failing that, dtCheckIn. Departure comes
                        // from dtCheckOut, or dtCheckIn for item 6426. Both default to 2001-01-01,
                        // so an unreadable departure usually falls before arrival and gives a
                        // one-night stay.
                        dtStart = Convert.ToDateTime("2001-01-01");
                        try
                        {
                            dtStart = Convert.ToDateTime(row["dtStart"]);
                        }
                        catch
                        {
                            dtStart = Convert.ToDateTime(row["dtCheckIn"]);
                        }

                        short iNights = 0;
                        dtEnd = Convert.ToDateTime("2001-01-01");
                        try
                        {
                            if( _Token.iItemId == 6426)
                                dtEnd = Convert.ToDateTime(row["dtCheckIn"]);
                            else
                                dtEnd = Convert.ToDateTime(row["dtCheckOut"]);
                        }
                        catch
                        {
                        }
                        // A departure before arrival is replaced by one night after arrival;
                        // res.sDate is set only on the other branch.
                        if (dtEnd < dtStart)
                        {
                            iNights = 1;
                            dtEnd = dtStart.AddDays(iNights);
                        }
                        else
                        {
                            try
                            {
                                if (_Token.iItemId == 6426)
                                    dtEnd = Convert.ToDateTime(row["dtCheckIn"]);
                                else
                                    dtEnd = Convert.ToDateTime(row["dtCheckOut"]);
                            }
                            catch
                            {
                            }
                            dtMgr.SetDate(dtStart);
                            res.sDate = dtMgr.sDate;
                            try { iNights = Convert.ToInt16((dtEnd - dtStart).Days); }
                            catch { }

                            // A stay with no nights becomes 0 nights on the same day for the "day
                            // use" advertiser, or one night after an arrival later than 1950. An
                            // older arrival is moved to one day before departure.
                            if (iNights <= 0)
                            {
                                if (sAdvertiser == "day use")
                                {
                                    iNights = 0;
                                    dtEnd = dtStart.AddDays(0);
                                }
                                else if (dtStart > Convert.ToDateTime("1950-01-01"))
                                {
                                    dtEnd = dtStart.AddDays(1);
                                    iNights = Convert.ToInt16((dtEnd - dtStart).Days);
                                }
                                else
                                {
                                    dtStart = dtEnd.AddDays(-1);
                                    iNights = Convert.ToInt16((dtEnd - dtStart).Days);
                                }
                            }
                        }
                        res.iNights = iNights;
                        res.bPriceWithNoVat = false;
                        // Currency defaults to 0, is read from iCurrency, and for item 10332 is
                        // read from a column named USD as a number.
                        res.iCurrency = 0;

                        try
                        {
                            res.iCurrency = Convert.ToInt16(row["iCurrency"]);
                        }
                        catch
                        {
                        }
                        if (_Token.iItemId == 10332)
                        {
                            try
                            {
                                res.iCurrency = Convert.ToInt16(row["USD"]);
                            }
                            catch
                            {
                            }
                        }
                        // The private remark is the next row's non-numeric order id when there was
                        // one, otherwise sRemark. Item 9624 puts sRemark2 and " * " in front; that
                        // read has no try, so a missing sRemark2 column ends the import with
                        // false.
                        res.sPrivateRemark = sSecondOrderId;
                        if (res.sPrivateRemark.Length == 0)
                        {
                            try
                            {
                                res.sPrivateRemark = row["sRemark"].ToString();
                            }
                            catch { }
                        }

                        if (_Token.iItemId == 9624 )
                        {
                            string sRemark = "";
                            sRemark = row["sRemark2"].ToString();
                            if (sRemark == null)
                                sRemark = "";
                            if (sRemark.Length > 0)
                                res.sPrivateRemark = sRemark + " * " + res.sPrivateRemark;
                        }


                        try
                        {
                            res.dtCreated = Convert.ToDateTime(row["dtCreated"]);
                        }
                        catch
                        {
                            res.dtCreated = DateTime.Now;
                        }

                        // Adults come from the first part of sGuests ("3/1/0" gives 3) for item
                        // 10332, from the first part of sPersons split by commas for item 10185,
                        // or from iAdults for other items. The default is 2.
                        int iAdults;
                        if (_Token.iItemId == 10332)
                        {
                            string sGuests = row["sGuests"].ToString();
                            if (sGuests == null)
                                sGuests = "2/0/0";
                            sGuests = sGuests.Replace(" ", "");
                            iAdults = 2;
                            try
                            {
                                String[] vGuests = sGuests.Split(Convert.ToChar("/"));
                                iAdults = Convert.ToInt16(vGuests[0]);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (_Token.iItemId == 10185)
                        {
                            string sPersons = row["sPersons"].ToString();
                            if (sPersons == null)
                                sPersons = "2,0,0";
                            sPersons = sPersons.Replace(" ", "");
                            iAdults = 2;
                            try
                            {
                                String[] vPersons = sPersons.Split(Convert.ToChar(","));
                                iAdults = Convert.ToInt16(vPersons[0]);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                iAdults = Convert.ToInt32(row["iAdults"]);
                            }
                            catch
                            {
                                iAdults = 2;
                            }
                        }

                        // A zero or unreadable price is read again after removing "$", "USD", "US"
                        // and line breaks; "USD" is removed before "US", so "USD450" becomes
                        // "450". If it is still zero, cPrice_1 is read the same way, and a
                        // positive result there sets currency 1.
                        try
                        {
                            cPrice = Convert.ToDecimal(row["cPrice"]);
                        }
                        catch
                        {
                            cPrice = new decimal();
                        }
                        if (cPrice == 0)
                        {
                            try
                            {
                                cPrice = Convert.ToDecimal(row["cPrice"].ToString().Replace("$", "").Replace("USD", "").Replace("US", "").Replace("\n", ""));
                            }
                            catch
                            {
                            }
                            if (cPrice == 0)
                            {
                                try
                                {
                                    cPrice = Convert.ToDecimal(row["cPrice_1"].ToString().Replace("$", "").Replace("USD", "").Replace("US", "").Replace("\n", "").Trim());
                                    if (cPrice > 0)
                                        res.iCurrency = 1;
                                }
                                catch
                                {
                                    cPrice = new decimal();
                                }
                            }
                        }
                        // Item 10185 always uses currency 1, and item 7380 gives a nightly price
                        // that is multiplied by the nights: 300 for 3 nights gives 900.
                        if (_Token.iItemId == 10185)
                            res.iCurrency = 1;
                        if (_Token.iItemId == 7380)
                            cPrice *= iNights;

                        // The room text is taken from the first non-empty of sRoomName, sRooms,
                        // sRoomId and iRoomId. Item 10332 removes a fixed literal from it, and all
                        // items lose every "Z" and "*".
                        string sRoomName = "";
                        string sRoomType = "";
                        try
                        {
                            sRoomType = row["sRoomType"].ToString();
                        }
                        catch
                        {
                        }
                        try
                        {
                            sRoomName = row["sRoomName"].ToString();
                        }
                        catch
                        {
                            sRoomName = "";
                        }
                        if (sRoomName == "")
                        {
                            try
                            {
                                sRoomName = row["sRooms"].ToString();
                            }
                            catch
                            {
                                sRoomName = "";
                            }
                        }
                        if (_Token.iItemId == 10332)
                        {
                            sRoomName = sRoomName.Replace("סוויטה", "");
                            sRoomName = sRoomName.Trim();
                        }
                        if (sRoomName == "")
                        {
                            try
                            {
                                sRoomName = row["sRoomId"].ToString();
                            }
                            catch
                            {
                            }
                        }
                        if (sRoomName == "")
                        {
                            try
                            {
                                sRoomName = row["iRoomId"].ToString();
                            }
                            catch
                            {
                            }
                        }
                        if (sRoomName == "")
                        {
                            try
                            {
                                sRoomName = row["sRoomName"].ToString().Trim();
                                if (_Token.iItemId == 9735)
                                {
                                    sRoomName = sRoomName.Replace("חדר זוגי", "");
                                    sRoomName = sRoomName.Replace("חדר משפחתי", "");
                                    sRoomName = Convert.ToInt32(sRoomName).ToString();
                                }
                            }
                            catch
                            {
                            }
                        }
                        sRoomName = sRoomName.Replace("Z", "");
                        sRoomName = sRoomName.Replace("*", "");

                        // For item 7380, a room text longer than two characters skips the order. A
                        // missing client name skips any order.
                        if (_Token.iItemId == 7380)
                        {
                            if (sRoomName.Length > 2)
                                berror = true;
                            if (!berror && sFileName == "לא נקי")
                                berror = true;
                        }
                        if (sClientName == "")
                            berror = true;

                        // An empty room text becomes "999". Semicolons become commas and one
                        // leading comma is dropped, so ";101;102" gives "101,102"; text that is
                        // empty after trimming becomes "10". For item 6699 a "WL" marker skips the
                        // order.
                        if (!berror)
                        {
                            if (sRoomName == "")
                                sRoomName = "999";
                            sRoomName = sRoomName.Replace(";", ",");
                            if (sRoomName.Substring(0, 1) == ",")
                                sRoomName = sRoomName.Substring(1);
                            sRoomName = sRoomName.Trim();
                            if (sRoomName == "")
                                sRoomName = "10";
                            if (sRoomName.IndexOf("WL") > -1 && _Token.iItemId == 6699)
                                berror = true;
                        }

                        // A status of WL or Canceled skips the order; a missing sStatus column
                        // does not.
                        try
                        {
                            string sStatus = row["sStatus"].ToString();
                            if (sStatus == "WL")
                                berror = true;
                            if (sStatus == "Canceled")
                                berror = true;
                        }
                        catch
                        {
                        }

                        // For item 2394, spaces also separate room numbers.
                        if (_Token.iItemId == 2394)
                        {
                            sRoomName = sRoomName.Trim();
                            sRoomName = sRoomName.Replace(" ", ",");
                        }

                        // Each comma-separated part is one room. Item 9600 gives adults per room,
                        // so they are multiplied by the room count; item 9042 takes only the first
                        // listed room.
                        String[] vRooms = sRoomName.Split(Convert.ToChar(","));
                        int nRooms = vRooms.Length;
                        if (_Token.iItemId == 9600)
                            iAdults *= nRooms;
                        if (_Token.iItemId == 9042)
                            nRooms = 1;

                        // Adults and price are split evenly, and the first room gets the
                        // remainder. 5 adults in 2 rooms give 3 and 2; 1000 over 3 rooms gives
                        // 333.33333333333333333333333333 per room, and the first room gets the
                        // rest so the three add up to exactly 1000.
                        int iAdultsPerRoom = iAdults / nRooms;
                        int iAdultsFirstRoom = iAdults - (nRooms - 1) * iAdultsPerRoom;
                        decimal cPricePerRoom = cPrice / nRooms;
                        decimal cPriceFirstRoom = cPrice - (nRooms - 1) * cPricePerRoom;

                        String[] vAdults = null;
                        String[] vChilds = null;
                        String[] vInfants = null;
                        // Optional per-room sAdults, sChilds and sInfants lists, separated by
                        // commas or semicolons. When a column is missing the arrays stay null and
                        // the even split is used.
                        try
                        {
                            string sAdults = row["sAdults"].ToString();
                            string sChilds = row["sChilds"].ToString();
                            string sInfants = row["sInfants"].ToString();
                            sAdults = sAdults.Replace(";", ",");
                            sChilds = sChilds.Replace(";", ",");
                            sInfants = sInfants.Replace(";", ",");
                            vAdults = sAdults.Split(Convert.ToChar(","));
                            vChilds = sChilds.Split(Convert.ToChar(","));
                            vInfants = sInfants.Split(Convert.ToChar(","));
                        }
                        catch
                        {
                        }

                        // Builds one room line per listed room. The loop is skipped entirely when
                        // any check above flagged the order.
                        for (int j = 0; !berror && j < nRooms; j++)
                        {
                            bool bRoomFound = true;
                            short iRoomId = 0;
                            int iSubItemId = 0;
                            string sRoomNo = vRooms[j].Trim();

                            if (Rooms == null)
                                Rooms = new Dictionary<string, int>();

                            // Room names are cached. A lookup for item 2394 ignores spaces in
                            // stored names; item 9042 matches a one-character number as a prefix
                            // and longer ones anywhere; item 9147 drops the first character and
                            // then one leading zero, so "A05" looks up "5". Other items need an
                            // exact name.
                            if (Rooms.ContainsKey(sRoomNo))
                            {
                                iRoomId = Convert.ToInt16(Rooms[sRoomNo]);
                            }
                            else
                            {
                                sRoomNo = sRoomNo.Trim();
                                if (_Token.iItemId == 2394)
                                {
                                    sql = string.Format("select iRoomId from tblSIRoomsNames where iItemId = {0} and REPLACE(sRoomName, ' ', '') = '{1}'", _Token.iItemId, SqlText(sRoomNo));
                                }
                                else if (_Token.iItemId == 9042)
                                {
                                    if (sRoomNo.Length < 2)
                                        sql = string.Format("select iRoomId from tblSIRoomsNames where iItemId = {0} and sRoomName like '{1}%'", _Token.iItemId, SqlText(sRoomNo));
                                    else
                                        sql = string.Format("select iRoomId from tblSIRoomsNames where iItemId = {0} and sRoomName like '%{1}%'", _Token.iItemId, SqlText(sRoomNo));
                                }
                                else if (_Token.iItemId == 9147)
                                {
                                    sRoomNo = sRoomNo.Substring(1);
                                    if (sRoomNo.Substring(0, 1) == "0")
                                        sRoomNo = sRoomNo.Substring(1);
                                    sql = string.Format("select iRoomId from tblSIRoomsNames where iItemId = {0} and sRoomName = '{1}'", _Token.iItemId, SqlText(sRoomNo));
                                }
                                else
                                {
                                    sql = string.Format("select iRoomId from tblSIRoomsNames where iItemId = {0} and sRoomName = '{1}'", _Token.iItemId, SqlText(sRoomNo));
                                }
                                iRoomId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));

                                // Item 9600 maps room numbers 1 to 5 to fixed room ids and any
                                // other number to 1, replacing the query result.
                                if (_Token.iItemId == 9600)
                                {
                                    switch (sRoomNo)
                                    {
                                        case "1":
                                            iRoomId = 6;
                                            break;
                                        case "2":
                                            iRoomId = 4;
                                            break;
                                        case "3":
                                            iRoomId = 2;
                                            break;
                                        case "4":
                                            iRoomId = 3;
                                            break;
                                        case "5":
                                            iRoomId = 5;
                                            break;
                                        default:
                                            iRoomId = 1;
                                            break;
                                    }
                                }

                                // An unknown room falls back to the room type named in sRoomType,
                                // exact first and then partial. If that also fails (except for
                                // item 8244), the lowest room id of the item is used only to find
                                // a room type; the line is stored without a room, and the miss is
                                // logged.
                                if (iRoomId == 0)
                                {
                                    sql = string.Format("select iSubItemId from SubItems where iItemId = {0} and sName = '{1}'", _Token.iItemId, SqlText(sRoomType));
                                    iSubItemId = _mdb.ExecuteIntScalar(sql);
                                    if (iSubItemId == 0)
                                    {
                                        sql = string.Format("select iSubItemId from SubItems where iItemId = {0} and sName like '%{1}%'", _Token.iItemId, SqlText(sRoomType));
                                        iSubItemId = _mdb.ExecuteIntScalar(sql);
                                    }
                                    if (iSubItemId == 0 && iRoomId == 0 && _Token.iItemId != 8244)
                                    {
                                        bRoomFound = false;
                                        sql = string.Format("select min(iRoomId) from tblSIRoomsNames where iItemId = {0}", _Token.iItemId);
                                        iRoomId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                                        CLogger.LogErr("Import: Room Not Exists: " + sRoomNo + ", iForeignOrderId:" + sAgentOrderId);
                                    }
                                }
                                // Only real rooms are cached, never the "999" placeholder.
                                if (iRoomId > 0 && sRoomNo != null && sRoomNo.Length > 0 && sRoomNo != "999")
                                    Rooms[sRoomNo] = iRoomId;
                            }

                            // The room type is chosen per item: item 8040 maps room numbers to
                            // fixed types and drops the room; item 10185 treats the room number
                            // itself as the type id; item 8244 searches types by name, with "TAN"
                            // read as "TIMNA". Other items use the room's type from
                            // tblSIRoomsNames, cached by room id, unless a type was already found
                            // by sRoomType.
                            if (_Token.iItemId == 8040)
                            {
                                iRoomId = 0;
                                switch (sRoomNo)
                                {
                                    case "10": iSubItemId = 7107; break;
                                    case "4": iSubItemId = 7108; break;
                                    case "12": iSubItemId = 7109; break;
                                    case "7": iSubItemId = 7110; break;
                                    case "9": iSubItemId = 7111; break;
                                    case "1": iSubItemId = 7467; break;
                                    case "11": iSubItemId = 7468; break;
                                    case "13": iSubItemId = 7469; break;
                                    case "5": iSubItemId = 7470; break;
                                    case "2": iSubItemId = 7471; break;
                                    case "3": iSubItemId = 7472; break;
                                    case "6": iSubItemId = 7473; break;
                                    case "8": iSubItemId = 7474; break;
                                    default: iSubItemId = 7107; break;
                                }
                            }
                            else if (iRoomId == 0 && _Token.iItemId == 10185)
                            {
                                iSubItemId = Convert.ToInt32(sRoomNo);
                            }
                            else if (iRoomId == 0 && _Token.iItemId == 8244)
                            {
                                if (sRoomNo == "TAN")
                                    sRoomNo = "TIMNA";
                                sql = string.Format("select iSubItemId from SubItems where iItemId = {0} and sName like '%{1}%'", _Token.iItemId, SqlText(sRoomNo));
                                iSubItemId = _mdb.ExecuteIntScalar(sql);
                            }
                            else
                            {
                                if (SubItems == null)
                                    SubItems = new Dictionary<int, int>();

                                if (SubItems.ContainsKey(iRoomId))
                                {
                                    iSubItemId = SubItems[iRoomId];
                                }
                                else if (iSubItemId == 0)
                                {
                                    sql = string.Format("select iSubItemId from tblSIRoomsNames where iItemId = {0} and iRoomId = {1}", _Token.iItemId, iRoomId);
                                    try
                                    {
                                        iSubItemId = _mdb.ExecuteIntScalar(sql);
                                    }
                                    catch
                                    {
                                        iSubItemId = 0;
                                    }
                                    if (iRoomId > 0 && iSubItemId > 0)
                                        SubItems.Add(iRoomId, iSubItemId);
                                }
                            }

                            // Item 9351 puts every line on one fixed room type without a room.
                            if (_Token.iItemId == 9351)
                            {
                                iSubItemId = 8818;
                                iRoomId = 0;
                            }

                            subItem = new CSubItem();
                            subItem.iResLineId = Convert.ToInt16(j);
                            subItem.iRoomStatus = 0; //(Int16)eRoomStatus.Regular
                            subItem.iSubItemId = iSubItemId;
                            if (bRoomFound)
                                subItem.iRoomId = iRoomId;
                            subItem.dtStart = dtStart;
                            // The line ends on the last night, one day before departure.
                            subItem.dtEnd = dtEnd.AddDays(-1);

                            // For item 9927000, sPersons gives adults, children and infants
                            // separated by "/"; a 4-character infants part keeps its last two
                            // characters, so "0102" counts as 2.
                            if (_Token.iItemId == 9927000)
                            {
                                string sPersons = row["sPersons"].ToString();
                                if (sPersons == null)
                                    sPersons = "2/0/0";
                                sPersons = sPersons.Replace(" ", "");
                                try
                                {
                                    String[] vPersons = sPersons.Split(Convert.ToChar("/"));
                                    subItem.iAdults = Convert.ToInt16(vPersons[0]);
                                    subItem.iChilds = Convert.ToInt16(vPersons[1]);
                                    if (vPersons[2].Length == 4)
                                        vPersons[2] = vPersons[2].Substring(2);
                                    subItem.iInfants = Convert.ToInt16(vPersons[2]);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // The first room takes the remainder adults. Per-room list values,
                                // when present, replace the defaults index by index, so a list
                                // missing an entry keeps the values read before it.
                                subItem.iAdults = j == 0 ? Convert.ToInt16(iAdultsFirstRoom) : Convert.ToInt16(iAdultsPerRoom);
                                subItem.iChilds = 0;
                                subItem.iInfants = 0;
                                try
                                {
                                    subItem.iAdults = Convert.ToInt16(vAdults[j]);
                                    subItem.iChilds = Convert.ToInt16(vChilds[j]);
                                    subItem.iInfants = Convert.ToInt16(vInfants[j]);
                                }
                                catch
                                {
                                }
                            }

                            // Day-use lines get fixed check-in and check-out times.
                            if (sAdvertiser == "day use")
                            {
                                subItem.sCheckInTime = "12:00";
                                subItem.sCheckOutTime = "13:00";
                            }
                            // The first room gets the price remainder computed above.
                            subItem.cPrice = j == 0 ? cPriceFirstRoom : cPricePerRoom;
                            subItem.bCoupon = false;
                            res.lstSubItems.Add(subItem);
                        }

                        // No VAT is added in this import: the rate is zero.
                        decimal tmpPercent = new decimal();
                        cVat = cPrice * tmpPercent / EZMisc.CMisc.ToDecimal(100);

                        res.cPrice = cPrice;
                        res.cVat = cVat;

                        // Unused while script mode is fixed on: each order would be submitted,
                        // retried once if no order id came back, and the result logged.
                        if (!bocPrintScriptMode)
                        {
                            int iOrderId = res.MakeReservation(inClientId, "", true, true).iOrderId;
                            if (iOrderId == 0)
                                res.MakeReservation(inClientId, "", true, true);
                            CLogger.LogErr("MakeReservation " + i.ToString() + " " + sAgentOrderId + " iOrderId:" + iOrderId.ToString() + " : " + (iOrderId > 0 ? "OK" : "Failed!!"));
                        }
                        else
                        {
                            if (nOrdersSQL.Length == 0)
                            {
                                nMaxOrderId = nIndex = 1;
                                // Same templates as the Optima import, except iResMode is 1 and
                                // Reservations gets no remark column.
                                nOrdersSQL = "INSERT INTO Orders (iOrderId, iLineType, iItemId, iUserId, iStatus, dtCreated, iCreatedBy, dtUpdate, iUpdateBy, iItemClientId, cPrice, cVat, bIsManualOrder, dtStart, iNights, iRooms, sRemark, iAgentId, iResMode, iCurrency, cExchangeRate, bPriceWithNoVat, sPrivateRemark, iAdvertiserId, sAgentOrderId) ";
                                nOrdersSQL_valuse = "VALUES (@iMaxOrderId + @iOrderId, 0, @iItemId, 0, 1, '@dtCreated', 0, @dtNow, 0, @iItemClientId, @cPrice, @cVat, 1, '@dtStart', @iNights, @iRooms, '@sRemark', @iAgentId, 1, @iCurrency, 1, @bPriceWithNoVat, '@sPrivateRemark', @iAdvertiserId, '@sAgentOrderId')";

                                nReservationsSQL = "INSERT INTO Reservations(iItemId, iLineId, \tiSubItemId, dtStart, dtEnd, iOrderId, iLineType, iStatus, iAdults, iChilds, iInfants, cPrice, cMidaliaCommission, iLineStatus, iResLineId, iRoomId, iUpdateBy, dtUpdate, dtCreated) ";
                                nReservationsSQL_valuse = "VALUES (@iItemId, @iMaxLineId + @iReservationsIndex, @iSubItemId, '@dtStart', '@dtEnd', @iMaxOrderId + @iOrderId, 0, 1, @iAdults, @iChilds, @iInfants, @cPrice, 0, 1, @iResLineId, @iRoomId, 0, @dtNow, '@dtCreated')";
                            }

                            // Skipped orders write nothing and take no order number, so the
                            // numbers of written orders stay consecutive.
                            if (!berror)
                            {
                                res.iOrderId = nMaxOrderId++;
                                sql = nOrdersSQL + " " + nOrdersSQL_valuse;
                                sql = sql.Replace("@iItemId", res.iItemId.ToString());
                                sql = sql.Replace("@iOrderId", res.iOrderId.ToString());
                                sql = sql.Replace("@iMaxOrderId", inMaxRecOrderId.ToString());
                                sql = sql.Replace("@cPrice", res.cPrice.ToString());
                                sql = sql.Replace("@cVat", res.cVat.ToString());
                                sql = sql.Replace("@dtCreated", res.dtCreated.ToString("yyyy-MM-dd HH:mm"));
                                sql = sql.Replace("@dtUpdate", "getdate()");

                                sql = sql.Replace("@dtNow", "getdate()");

                                sql = sql.Replace("@eLineType", "0");
                                sql = sql.Replace("@iAdvertiserId", res.iAdvertiserId.ToString());
                                sql = sql.Replace("@iAgentId", res.iAgentId.ToString());
                                sql = sql.Replace("@iCurrency", res.iCurrency.ToString());
                                sql = sql.Replace("@iItemClientId", res.iClientId.ToString());

                                // The private remark is cut to 250 characters before escaping, so
                                // the escaped text can be longer.
                                if (res.sPrivateRemark.Length > 250)
                                    res.sPrivateRemark = res.sPrivateRemark.Substring(0, 250);

                                sql = sql.Replace("@sPrivateRemark", res.sPrivateRemark.Replace("''", "'").Replace("'", "''"));
                                sql = sql.Replace("@sRemark", SqlText(res.sRemark));
                                sql = sql.Replace("@bPriceWithNoVat", res.bPriceWithNoVat ? "1" : "0");
                                sql = sql.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                                sql = sql.Replace("@iNights", res.iNights.ToString());
                                sql = sql.Replace("@iRooms", res.lstSubItems.Count.ToString());
                                sql = sql.Replace("@sAgentOrderId", SqlText(res.sAgentOrderId));

                                LogExec(sFileName.Replace("xml", "dat"), sql);

                                // Item 2394 writes only the Orders row of each order, with no
                                // Reservations lines.
                                for (int x = 0; _Token.iItemId != 2394 && x < res.lstSubItems.Count; x++)
                                {
                                    subItem = res.lstSubItems[x];

                                    sql = nReservationsSQL + " " + nReservationsSQL_valuse;
                                    sql = sql.Replace("@iItemId", res.iItemId.ToString());
                                    sql = sql.Replace("@iMaxLineId", nMaxRecLineId.ToString());
                                    sql = sql.Replace("@iOrderId", res.iOrderId.ToString());
                                    sql = sql.Replace("@iMaxOrderId", inMaxRecOrderId.ToString());
                                    sql = sql.Replace("@iReservationsIndex", (nIndex++).ToString());
                                    sql = sql.Replace("@cPrice", subItem.cPrice.ToString());
                                    sql = sql.Replace("@iSubItemId", subItem.iSubItemId.ToString());
                                    sql = sql.Replace("@dtStart", subItem.dtStart.ToString("yyyy-MM-dd"));
                                    sql = sql.Replace("@dtEnd", subItem.dtEnd.ToString("yyyy-MM-dd"));
                                    sql = sql.Replace("@iAdults", subItem.iAdults.ToString());
                                    sql = sql.Replace("@iChilds", subItem.iChilds.ToString());
                                    sql = sql.Replace("@iInfants", subItem.iInfants.ToString());
                                    sql = sql.Replace("@iResLineId", x.ToString());
                                    sql = sql.Replace("@iRoomId", subItem.iRoomId.ToString());
                                    sql = sql.Replace("@dtNow", "getdate()");
                                    sql = sql.Replace("@dtCreated", res.dtCreated.ToString("yyyy-MM-dd HH:mm"));

                                    LogExec(sFileName.Replace("xml", "dat"), sql);
                                }
                            }
                        }
                    }
                }
                // Closes the script as the Optima import does: an empty line, the ItemCounters
                // update and the MarkNeedRepl calls.
                sql = "";
                LogExec(sFileName.Replace("xml", "dat"), sql);
                sql = "declare @iMax int select @iMax = max(iOrderId) from Orders where iItemId = @iItemId and iLineType = 0 update ItemCounters set iOrderId = @iMax where iItemId = @iItemId";
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                LogExec(sFileName.Replace("xml", "dat"), sql);
                sql = "declare @dtNow datetime set @dtNow = getdate() exec MarkNeedRepl @iItemId, @dtNow, 'Reservations' exec MarkNeedRepl @iItemId, @dtNow, 'Orders'";
                sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
                LogExec(sFileName.Replace("xml", "dat"), sql);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }


        /// <summary>
        /// Imports orders from an Orders file together with a ResLines file of the same name. Each
        /// order row gives the agent, client, advertiser and creation time, and its lines are the
        /// ResLines rows with the same foreign order id. Batch mode is fixed on, so each order with
        /// lines is written as INSERT statements to the .dat script. There is no outer catch: a
        /// missing required column or a failed conversion ends the method with an exception.
        /// </summary>
        public bool ImportReservations_From_Orders_Reservations_Clients_Files(string sFileName)
        {
            CClient client;
            string sql;
            int nClientId = 0;
            string sEmailAdd;

            int nMaxOrderId = 1;
            int nIndex = 1;

            int inMaxRecOrderId, nMaxRecLineId;
            string sOrdersSQL = "";
            string sOrdersSQL_valuse = "";
            string sReservationsSQL = "";
            string sReservationsSQL_valuse = "";


            DataSet ds = new DataSet();
            DataSet dsLines = new DataSet();
            ds.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            ds.ReadXml(sFileName);

            // The lines file is found by replacing "Orders" in the path, so "Orders.xml" becomes
            // "ResLines.xml". From here sFileName names the lines file, and the script is written
            // next to it, not next to the orders file.
            sFileName = sFileName.Replace("Orders", "ResLines");
            dsLines.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            dsLines.ReadXml(sFileName);

            DataView dv = dsLines.Tables[1].DefaultView;
            DataRow dataRow;

            int iAgentOrderId = 0;
            COnLineReservation res = null;
            CSubItem subItem;
            DateTime dtStart;
            DateTime dtEnd;

            CDateTime dtMgr = new CDateTime();
            decimal cPrice;
            decimal cVat;
            cPrice = new decimal();

            CWebService ws = null;

            // Fixed to true, so the MakeReservation branch below is not taken.
            bool bBatchMode = true;
            bool bIgnor = false;


            sql = string.Format("select max(iOrderId) from Orders where iItemId = {0} and iLineType = 0", _Token.iItemId);
            inMaxRecOrderId = _mdb.ExecuteIntScalar(sql);

            sql = string.Format("select max(iLineId) from Reservations where iItemId = {0}", _Token.iItemId);
            nMaxRecLineId = _mdb.ExecuteIntScalar(sql);

            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
            {
                dataRow = ds.Tables[1].Rows[i];

                int inClientId = 0;
                bIgnor = false;

                if (inClientId == 0)
                {
                    try
                    {
                        // A missing or non-numeric foreign order id becomes 0, and the lines are
                        // then filtered for order 0.
                        iAgentOrderId = Convert.ToInt32(dataRow["sForignOrderId"]);
                    }
                    catch
                    {
                        iAgentOrderId = 0;
                    }

                    short iAgentId = 0;
                    try
                    {
                        iAgentId = Convert.ToInt16(dataRow["iAgentId"]);
                    }
                    catch
                    {
                        iAgentId = 0;
                    }

                    //*********************************
                    // Get Agent Id
                    //*********************************
                    string sAgendName = "";
                    // The agent is found by exact client name, created under the parent item when
                    // missing and the integrity check passes, then found or registered in Agents.
                    // There is no cache here, and any failure leaves the agent id as read from the
                    // row.
                    try
                    {
                        sAgendName = dataRow["sAgent"].ToString();
                        int iMaxClientId = 0;

                        if (sAgendName != null && sAgendName.Length > 0)
                        {
                            string sTmpAgentName = sAgendName;
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(sTmpAgentName));
                            iMaxClientId = _mdb.ExecuteIntScalar(sql);

                            if (iMaxClientId == 0)
                            {
                                client = new CClient(_mdb);
                                client.iItemId = _Token.iParentItemId;
                                client.sFullName = sTmpAgentName;

                                client.sTel1 = client.sTel2 = client.sZipCode = "";
                                client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sRemark2 = client.sRemark = client.sID = "";

                                client.dtBirth = client.dtBirth2 = client.dtMarriage = Convert.ToDateTime("01/01/1900");

                                if (ws == null)
                                    ws = new CWebService(_Token);

                                if (EZResMgr.CMisc.bClientsIntegrityOk(ws, _mdb, client.iItemId))
                                {
                                    nClientId = ws.InsUpdClientDetails(client.iItemId, client);
                                }
                                if (nClientId > 0)
                                {
                                    client.iClientId = nClientId;
                                    CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Clients", DateTime.Now.AddHours(-2));

                                    sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(sTmpAgentName));
                                    iMaxClientId = _mdb.ExecuteIntScalar(sql);
                                }
                            }
                            if (iMaxClientId > 0)
                            {
                                sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iMaxClientId);
                                iAgentId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));

                                if (iAgentId == 0)
                                {
                                    if (ws == null)
                                        ws = new CWebService(_Token);

                                    ws.InsUpdAgents(_Token.iParentItemId, Convert.ToInt16(0), Convert.ToInt16(0), iMaxClientId, Convert.ToDecimal(0), Convert.ToInt16(0));
                                    CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Agents", DateTime.Now.AddHours(-2));

                                    sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iMaxClientId);
                                    iAgentId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                                }
                            }
                        }
                    }
                    catch
                    {
                    }


                    //*********************************
                    // Get Client Id
                    //*********************************
                    res = new COnLineReservation(_Token.iItemId, _Token, _mdb);
                    // sAgendName is reused for the guest's full name. sFullName, sEMailAdd and
                    // sTel1 are read without a try, so a file without these columns ends the
                    // import.
                    sAgendName = "";
                    sAgendName = dataRow["sFullName"].ToString();

                    sEmailAdd = dataRow["sEMailAdd"].ToString().Trim();
                    string sTel1 = dataRow["sTel1"].ToString().Trim();

                    nClientId = 0;
                    // The guest is matched by phone and email, then name and phone, then name and
                    // email, then by name with "&" written as "&amp;". No client is created here,
                    // so an unmatched guest leaves client id 0.
                    if (sTel1.Length > 0 && sEmailAdd.Length > 0)
                    {
                        sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sTel1 = '{1}' and sEMailAdd = '{2}'", _Token.iItemId, SqlText(sTel1), SqlText(sEmailAdd));
                        nClientId = _mdb.ExecuteIntScalar(sql);
                    }
                    if (nClientId == 0)
                    {
                        if (sTel1.Length > 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}' and sTel1 = '{2}'", _Token.iItemId, SqlText(sAgendName), SqlText(sTel1));
                            nClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (nClientId == 0 && sEmailAdd.Length > 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}' and sEMailAdd = '{2}'", _Token.iItemId, SqlText(sAgendName), SqlText(sEmailAdd));
                            nClientId = _mdb.ExecuteIntScalar(sql);
                        }
                        if (nClientId == 0)
                        {
                            sql = string.Format("select min(iClientId) from Clients where iItemId = {0} and sFullName = '{1}'", _Token.iItemId, SqlText(sAgendName.Replace("&", "&amp;")));
                            nClientId = _mdb.ExecuteIntScalar(sql);
                        }
                    }

                    res.eLineType = eOrderLineType_t.LT_DEFAULT;
                    res.iItemId = _Token.iItemId;
                    res.iClientId = nClientId;
                    res.iOrderId = 0;
                    res.sAgentOrderId = iAgentOrderId.ToString();
                    res.iAgentId = iAgentId;

                    string sAdvertiser = "";

                    try
                    {
                        sAdvertiser = dataRow["sAdvertiser"].ToString();
                    }
                    catch
                    {
                        sAdvertiser = "";
                    }

                    // The advertiser is found by description and created under the same item and
                    // safe-mode condition as in the MiniHotel import, but without a cache.
                    if (sAdvertiser.Length > 0)
                    {
                        sql = string.Format("select iAdvertiserId from Advertisers where iItemId = {0} and sDesc = '{1}'", _Token.iItemId, SqlText(sAdvertiser));
                        res.iAdvertiserId = Convert.ToInt16(_mdb.ExecuteIntScalar(sql));
                        if (res.iAdvertiserId == 0)
                        {
                            if (ws == null)
                                ws = new CWebService(_Token);

                            if (_Token.iItemId != 6699 || _Token.iItemId == 6969 || _Token.bSafeMode)
                            {
                                res.iAdvertiserId = ws.InsUpdAdvertiser(_Token.iItemId, 0, sAdvertiser, true);
                                CDoRepl.ReplOneTbl_OnDiferentThread(_Token, "Advertisers", DateTime.Now.AddHours(-2));
                            }
                        }
                    }


                    try
                    {
                        res.dtCreated = Convert.ToDateTime(dataRow["dtCreated"]);
                    }
                    catch
                    {
                        res.dtCreated = DateTime.Now;
                    }

                    // Selects this order's lines by agent order id. Each line sets the order's
                    // dates, nights and sDate, so the last line read decides them.
                    dv.RowFilter = "sForignOrderId=" + res.sAgentOrderId;
                    dtStart = Convert.ToDateTime("2001-01-01"); //by default bad value

                    cPrice = new decimal();

                    for (int j = 0; j < dv.Count; j++)
                    {
                        DataRowView row2 = dv[j];
                        dtStart = Convert.ToDateTime(row2["dtStart"]);
                        short inights = 0;
                        dtEnd = Convert.ToDateTime(row2["dtCheckOut"]);
                        dtMgr.SetDate(dtStart);
                        res.sDate = dtMgr.sDate;
                        try
                        {
                            inights = Convert.ToInt16((dtEnd - dtStart).Days);
                        }
                        catch
                        {
                        }

                        // A line with no nights gets one night after an arrival later than 1950,
                        // or an arrival moved to one day before departure.
                        if (inights <= 0)
                        {
                            if (dtStart > Convert.ToDateTime("1950-01-01"))
                            {
                                dtEnd = dtStart.AddDays(1);
                                inights = Convert.ToInt16((dtEnd - dtStart).Days);
                            }
                            else
                            {
                                dtStart = dtEnd.AddDays(-1);
                                inights = Convert.ToInt16((dtEnd - dtStart).Days);
                            }
                        }

                        res.iNights = inights;
                        res.bPriceWithNoVat = false;
                        res.iCurrency = 0;
                        res.sPrivateRemark = "";

                        int iAdults;
                        try
                        {
                            iAdults = Convert.ToInt32(row2["iAdults"]);
                        }
                        catch
                        {
                            iAdults = 2;
                        }


                        try
                        {
                            cPrice = Convert.ToDecimal(row2["cPrice"]);
                        }
                        catch
                        {
                        }

                        // An empty room-type name or either spelling of cancellations ignores the
                        // line. bIgnor is reset only per order, so every later line of the same
                        // order is ignored too.
                        string sSubItemName = row2["sSubItemName"].ToString();
                        if (sSubItemName == "")
                            bIgnor = true;
                        if (sSubItemName == "Cacellations")
                            bIgnor = true;
                        if (sSubItemName == "cancellations")
                            bIgnor = true;

                        if (!bIgnor)
                        {
                            int nSubItemId = 0;
                            // Item 6876 maps "Junior" and "Studio" to fixed types and anything
                            // else to a third; other items look the type up by exact name, with 0
                            // when the lookup fails.
                            if (_Token.iItemId == 6876)
                            {
                                switch (sSubItemName)
                                {
                                    case "Junior":
                                        nSubItemId = 5857;
                                        break;

                                    case "Studio":
                                        nSubItemId = 5856;
                                        break;

                                    default:
                                        nSubItemId = 5858;
                                        break;
                                }
                            }
                            else
                            {
                                sql = string.Format("select iSubItemId from SubItems where iItemId = {0} and sName = '{1}'", _Token.iItemId, SqlText(sSubItemName));
                                try
                                {
                                    nSubItemId = _mdb.ExecuteIntScalar(sql);
                                }
                                catch
                                {
                                    nSubItemId = 0;
                                }
                            }

                            subItem = new CSubItem();
                            subItem.iResLineId = Convert.ToInt16(j);
                            subItem.iRoomStatus = 0; //(Int16)eRoomStatus.Regular
                            subItem.iSubItemId = nSubItemId;
                            subItem.dtStart = dtStart;
                            subItem.dtEnd = dtEnd.AddDays(-1);
                            subItem.iAdults = Convert.ToInt16(iAdults);
                            subItem.iChilds = 0;
                            subItem.iInfants = 0;
                            subItem.cPrice = cPrice;

                            // The order price is the sum of the kept lines' prices, and VAT is
                            // zero.
                            res.cPrice += cPrice;


                            subItem.bCoupon = false;


                            res.lstSubItems.Add(subItem);
                        }
                    }

                    decimal tmpPercent = (decimal)0;
                    cVat = res.cPrice * tmpPercent / EZMisc.CMisc.ToDecimal(100);

                    res.cVat = cVat;

                    // Unused while batch mode is fixed on: each order would be submitted, retried
                    // once on order id 0, and the result logged.
                    if (!bBatchMode)
                    {
                        wsInsUpdRes_response response = res.MakeReservation(nClientId, "", true, true);
                        int iOrderId = response.iOrderId;
                        if (response.iOrderId == 0)
                            res.MakeReservation(nClientId, "", true, true);
                        CLogger.LogErr("MakeReservation " + i.ToString() + " " + iAgentOrderId.ToString() + " iOrderId:" + iOrderId.ToString() + " : " + (iOrderId > 0 ? "OK" : "Failed!!"));
                    }
                    else
                    {
                        if (sOrdersSQL.Length == 0)
                        {
                            nMaxOrderId = nIndex = 1;
                            sOrdersSQL = "INSERT INTO Orders (iOrderId, iLineType, iItemId, iUserId, iStatus, dtCreated, iCreatedBy, dtUpdate, iUpdateBy, iItemClientId, cPrice, cVat, bIsManualOrder, dtStart, iNights, iRooms, sRemark, iAgentId, iResMode, iCurrency, cExchangeRate, bPriceWithNoVat, sPrivateRemark, iAdvertiserId, sAgentOrderId) ";
                            sOrdersSQL_valuse = "VALUES (@iMaxOrderId + @iOrderId, 0, @iItemId, 0, 1, '@dtCreated', 0, @dtNow, 0, @iItemClientId, @cPrice, @cVat, 1, '@dtStart', @iNights, @iRooms, '@sRemark', @iAgentId, 0, @iCurrency, 1, @bPriceWithNoVat, '@sPrivateRemark', @iAdvertiserId, '@sAgentOrderId')";

                            sReservationsSQL = "INSERT INTO Reservations(iItemId, iLineId, \tiSubItemId, dtStart, dtEnd, iOrderId, iLineType, iStatus, iAdults, iChilds, iInfants, cPrice, cMidaliaCommission, iLineStatus, iResLineId, iRoomId, iUpdateBy, dtUpdate, dtCreated) ";
                            sReservationsSQL_valuse = "VALUES (@iItemId, @iMaxLineId + @iReservationsIndex, @iSubItemId, '@dtStart', '@dtEnd', @iMaxOrderId + @iOrderId, 0, 1, @iAdults, @iChilds, @iInfants, @cPrice, 0, 1, @iResLineId, @iRoomId, 0, @dtNow, '@dtCreated')";
                        }

                        // An order whose lines were all ignored is not written and takes no order
                        // number.
                        if (res.lstSubItems.Count > 0)
                        {
                            res.iOrderId = nMaxOrderId++;

                            string sval = sOrdersSQL + " " + sOrdersSQL_valuse;
                            sval = sval.Replace("@iItemId", res.iItemId.ToString());
                            sval = sval.Replace("@iOrderId", res.iOrderId.ToString());
                            sval = sval.Replace("@iMaxOrderId", inMaxRecOrderId.ToString());
                            sval = sval.Replace("@cPrice", res.cPrice.ToString());
                            sval = sval.Replace("@cVat", res.cVat.ToString());
                            sval = sval.Replace("@dtCreated", res.dtCreated.ToString("yyyy-MM-dd HH:mm"));
                            sval = sval.Replace("@dtUpdate", "getdate()");

                            sval = sval.Replace("@dtNow", "getdate()");

                            sval = sval.Replace("@eLineType", "0");
                            sval = sval.Replace("@iAdvertiserId", res.iAdvertiserId.ToString());
                            sval = sval.Replace("@iAgentId", res.iAgentId.ToString());
                            sval = sval.Replace("@iCurrency", res.iCurrency.ToString());
                            sval = sval.Replace("@iItemClientId", res.iClientId.ToString());
                            sval = sval.Replace("@sPrivateRemark", SqlText(res.sPrivateRemark));
                            sval = sval.Replace("@sRemark", SqlText(res.sRemark));
                            sval = sval.Replace("@bPriceWithNoVat", res.bPriceWithNoVat ? "1" : "0");
                            sval = sval.Replace("@dtStart", dtStart.ToString("yyyy-MM-dd"));
                            sval = sval.Replace("@iNights", res.iNights.ToString());
                            sval = sval.Replace("@iRooms", res.lstSubItems.Count.ToString());
                            sval = sval.Replace("@sAgentOrderId", SqlText(res.sAgentOrderId));

                            LogExec(sFileName.Replace("xml", "dat"), sval);

                            for (int j = 0; j < res.lstSubItems.Count; j++)
                            {
                                subItem = res.lstSubItems[j];
                                sval = sReservationsSQL + " " + sReservationsSQL_valuse;
                                sval = sval.Replace("@iItemId", res.iItemId.ToString());
                                sval = sval.Replace("@iMaxLineId", nMaxRecLineId.ToString());
                                sval = sval.Replace("@iOrderId", res.iOrderId.ToString());
                                sval = sval.Replace("@iMaxOrderId", inMaxRecOrderId.ToString());
                                sval = sval.Replace("@iReservationsIndex", (nIndex++).ToString());
                                sval = sval.Replace("@cPrice", subItem.cPrice.ToString());
                                sval = sval.Replace("@iSubItemId", subItem.iSubItemId.ToString());
                                sval = sval.Replace("@dtStart", subItem.dtStart.ToString("yyyy-MM-dd"));
                                sval = sval.Replace("@dtEnd", subItem.dtEnd.ToString("yyyy-MM-dd"));
                                sval = sval.Replace("@iAdults", subItem.iAdults.ToString());
                                sval = sval.Replace("@iChilds", subItem.iChilds.ToString());
                                sval = sval.Replace("@iInfants", subItem.iInfants.ToString());
                                sval = sval.Replace("@iResLineId", j.ToString());
                                sval = sval.Replace("@iRoomId", subItem.iRoomId.ToString());
                                sval = sval.Replace("@dtNow", "getdate()");
                                sval = sval.Replace("@dtCreated", res.dtCreated.ToString("yyyy-MM-dd HH:mm"));

                                LogExec(sFileName.Replace("xml", "dat"), sval);
                            }
                        }
                    }
                }
            }

            // Closes the script with an empty line, the ItemCounters update and the MarkNeedRepl
            // calls, then returns true.
            sql = "";
            LogExec(sFileName.Replace("xml", "dat"), sql);
            sql = "declare @iMax int select @iMax = max(iOrderId) from Orders where iItemId = @iItemId and iLineType = 0 update ItemCounters set iOrderId = @iMax where iItemId = @iItemId";
            sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
            LogExec(sFileName.Replace("xml", "dat"), sql);
            sql = "declare @dtNow datetime set @dtNow = getdate() exec MarkNeedRepl @iItemId, @dtNow, 'Reservations' exec MarkNeedRepl @iItemId, @dtNow, 'Orders'";
            sql = sql.Replace("@iItemId", _Token.iItemId.ToString());
            LogExec(sFileName.Replace("xml", "dat"), sql);
            return true;
        }

        /// <summary>
        /// Creates client and agent records from an agents file. Each row is cleaned field by
        /// field, checked against existing clients, inserted in main application mode when new, and
        /// registered in Agents when it has a client id and no agent row. A failure in a row drops
        /// that row and the loop goes on; the method returns true.
        /// </summary>
        public bool InportAgents(string sFileName)
        {
            int nClientId = 0;
            CClient client;


            DataSet ds = new DataSet();
            ds.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            ds.ReadXml(sFileName);

            DataRow dataRow;

            string sql;

            int result;
            CWebService ws = null;

            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
            {
                dataRow = ds.Tables[1].Rows[i];

                try
                {
                    // The row is read from the last table of the data set, while the loop count
                    // comes from table 1.
                    dataRow = ds.Tables[ds.Tables.Count - 1].Rows[i];

                    client = new CClient(_mdb);


                    client.sAddress = client.sAddress2 = client.sZipCode = "";
                    client.sID = client.sRemark = client.sRemark2 = client.sTel2 = "";
                    client.sEmailAdd = "";
                    client.sFax = "";
                    client.sTel1 = "";

                    client.dtBirth = client.dtBirth2 = client.dtMarriage = Convert.ToDateTime("1900-01-01");

                    client.bActive = true;
                    client.bBlackList = false;
                    client.bNoNewsLetter = false;
                    client.bNoVat = false;
                    client.bVIP = false;

                    client.dtNoNewsLetter = dt.Now();

                    client.iLang = 0;
                    client.iFlag = 0;
                    client.iCountryId = 0;
                    client.iStatus = 0;


                    if (sFileName == (@"d:\temp\SampleAgents.xml"))
                        client.iStatus = 2;

                    try
                    {
                        client.sFullName = dataRow["sFullName"].ToString().Trim();
                    }
                    catch
                    {
                        client.sFullName = "";
                    }

                    // Across the fields below, a value of one character or "0" counts as empty.
                    if (client.sFullName.Length == 1)
                        client.sFullName = "";

                    if (client.sFullName.Length > 0)
                    {
                        try
                        {
                            client.sTel1 = dataRow["sTel1"].ToString().Trim();
                            // A 9-digit phone starting 50, 52, 54 or 57 gets a leading 0. When the
                            // first phone is empty the second moves up, and sTel3 fills an empty
                            // second phone.
                            if (client.sTel1.Length == 9)
                            {
                                if (client.sTel1.Substring(0, 2) == "52" || client.sTel1.Substring(0, 2) == "50" || client.sTel1.Substring(0, 2) == "54" || client.sTel1.Substring(0, 2) == "57")
                                    client.sTel1 = "0" + client.sTel1;
                            }
                        }

                        catch
                        {
                        }
                        if (client.sTel1.Length == 1 || client.sTel1 == "0")
                            client.sTel1 = "";

                        try
                        {
                            client.sTel2 = dataRow["sTel2"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (client.sTel2.Length == 1 || client.sTel2 == "0")
                            client.sTel2 = "";


                        if (client.sTel1.Length == 0 && client.sTel2.Length > 0)
                        {
                            client.sTel1 = client.sTel2;
                            client.sTel2 = "";
                        }

                        string sTel3 = "";
                        try
                        {
                            sTel3 = dataRow["sTel3"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (sTel3.Length > 0 && client.sTel2.Length == 0)
                        {
                            client.sTel2 = sTel3;
                        }

                        try
                        {
                            client.sFax = dataRow["sFax"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (client.sFax.Length == 1 || client.sFax == "0")
                            client.sFax = "";

                        try
                        {
                            client.sEmailAdd = dataRow["sEmailAdd"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (client.sEmailAdd.Length == 1 || client.sEmailAdd == "0")
                            client.sEmailAdd = "";

                        // An email without "@" is dropped.
                        if (client.sEmailAdd.IndexOf("@") == -1)
                            client.sEmailAdd = "";

                        if (client.sFullName.Length == 0 && client.sEmailAdd.Length > 5)
                        {
                            int n = client.sEmailAdd.IndexOf("@");
                            if (n > 0)
                            {
                                client.sFullName = client.sEmailAdd.Substring(0, n);
                            }

                        }

                        try
                        {
                            client.sAddress = dataRow["sAddress"].ToString().Trim();
                            if (client.sAddress.Length == 1 || client.sAddress == "0")
                                client.sAddress = "";
                        }
                        catch
                        {
                        }

                        try
                        {
                            client.sAddress2 = dataRow["sAddress2"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (client.sAddress2.Length == 1 || client.sAddress2 == "0")
                            client.sAddress2 = "";
                        // An empty first address line takes the second, and the literal
                        // placeholders "City" and "PostalCode" are cleared. When sAddress3 is
                        // present it becomes the second line, and the old second line is added to
                        // the first: "Street 5", "Floor 2", "CityX" become "Street 5 Floor 2" and
                        // "CityX".
                        if (client.sAddress.Length == 0 && client.sAddress2.Length > 0)
                        {
                            client.sAddress = client.sAddress2;
                            client.sAddress2 = "";
                        }
                        if (client.sAddress2 == "City")
                            client.sAddress2 = "";

                        string sCity = "";
                        string sCountry = "";
                        try
                        {
                            sCity = dataRow["sAddress3"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (sCity.Length > 0)
                        {
                            if (client.sAddress2.Length > 0)
                                client.sAddress = client.sAddress + " " + client.sAddress2;

                            client.sAddress2 = sCity;
                        }

                        if (sCountry.Length > 0 && sCountry != "ישראל")
                            client.sAddress2 = client.sAddress2 + ", " + sCountry;

                        try
                        {
                            client.sZipCode = dataRow["sZipCode"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (client.sZipCode.Length == 1 || client.sZipCode == "0")
                            client.sZipCode = "";
                        if (client.sZipCode == "PostalCode")
                            client.sZipCode = "";

                        string tLang = "";
                        try
                        {
                            tLang = dataRow["sLang"].ToString();
                        }
                        catch
                        {
                        }

                        // Language "Local" is 0 and "Foreign" is 1; anything else is read from the
                        // numeric iLang column, with 0 as default.
                        if (tLang == "Local")
                        {
                            client.iLang = 0;
                        }
                        else if (tLang == "Foreign")
                        {
                            client.iLang = 1;
                        }
                        else
                        {
                            try
                            {
                                client.iLang = Convert.ToInt16(dataRow["iLang"].ToString().Trim());
                            }
                            catch
                            {
                                client.iLang = 0;
                            }
                        }

                        try
                        {
                            client.sRemark = dataRow["sRemark"].ToString().Trim();
                            client.sRemark = client.sRemark.Replace("\r\n", " ");
                        }
                        catch
                        {
                        }
                        if (client.sRemark == "0")
                            client.sRemark = "";
                        try
                        {
                            client.sID = dataRow["sID"].ToString().Trim();
                        }
                        catch
                        {
                        }
                        if (client.sID.Length == 1 || client.sID == "0")
                            client.sID = "";


                        if (client.sFullName.Length > 0)
                        {
                            bool bFound = false;


                            // Duplicates are checked over all items, first by email and name, and
                            // the lowest matching id is loaded. Only when the email is empty is a
                            // phone-and-name match tried; that match marks the row as found but
                            // does not load an id.
                            sql = "select count(iClientId) from Clients where sEmailAdd='@sEmailAdd' and sFullname = '@sFullName'";
                            sql = sql.Replace("@sEmailAdd", SqlText(client.sEmailAdd));
                            sql = sql.Replace("@sFullName", client.sFullName.Replace("'", "''"));
                            bFound = _mdb.ExecuteIntScalar(sql) > 0;
                            if (bFound)
                            {
                                sql = "select min(iClientId) from Clients where sEmailAdd='@sEmailAdd' and sFullname = '@sFullName'";
                                sql = sql.Replace("@sEmailAdd", SqlText(client.sEmailAdd));
                                sql = sql.Replace("@sFullName", client.sFullName.Replace("'", "''"));
                                client.iClientId = _mdb.ExecuteIntScalar(sql);
                            }

                            if (!bFound && client.sEmailAdd.Length == 0)
                            {
                                sql = "select count(iClientId) from Clients where sTel1='@sTel1' and sFullname = '@sFullName'";
                                sql = sql.Replace("@sTel1", SqlText(client.sTel1));
                                sql = sql.Replace("@sFullName", client.sFullName.Replace("'", "''"));
                                bFound = _mdb.ExecuteIntScalar(sql) > 0;
                            }

                            nClientId = 0;
                            if (!bFound)
                            {
                                // New clients are inserted only in main application mode. Dates
                                // before 1900 are moved to the year 2000 and a null title becomes
                                // empty first; a non-positive result leaves no client id.
                                if (_Token.eAppMode == AppMode._Main)
                                {
                                    if (client.dtMarriage.Year < 1900)
                                        client.dtMarriage = client.dtMarriage.AddYears(2000 - client.dtMarriage.Year);

                                    if (client.dtBirth.Year < 1900)
                                        client.dtBirth = client.dtBirth.AddYears(2000 - client.dtBirth.Year);


                                    if (client.sTitle == null)
                                        client.sTitle = "";

                                    if (ws == null)
                                        ws = new CWebService(_Token);

                                    nClientId = ws.InsUpdClientDetails(_Token.iItemId, client);
                                    if (nClientId <= 0)
                                    {
                                        nClientId = 0;
                                    }
                                    else
                                    {
                                        client.iClientId = nClientId;
                                    }
                                }
                            }
                        }

                        // With a known client id and no agent row under the parent item, the
                        // client is registered as an agent through InsUpdAgents.
                        int iAgentClientId = client.iClientId;

                        //get iAgentId
                        if (iAgentClientId > 0)
                        {
                            sql = string.Format("select iAgentId from Agents WHERE iItemId = {0} and iClientId = {1}", _Token.iParentItemId, iAgentClientId);
                            if (Convert.ToInt16(_mdb.ExecuteIntScalar(sql)) == 0)
                            {
                                if (ws == null)
                                    ws = new CWebService(_Token);

                                result = ws.InsUpdAgents(_Token.iParentItemId, Convert.ToInt16(0), Convert.ToInt16(2), iAgentClientId, Convert.ToDecimal(0), Convert.ToInt16(0));
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return true;
        }
        /// <summary>
        /// Appends one line to the given file and creates the file when it does not exist. The file
        /// is opened and closed on every call, and any I/O error gives false instead of an
        /// exception.
        /// </summary>
        public bool LogExec(string sFileName, string sLine)
        {
            bool bResult = true;
            try
            {
                using (StreamWriter sw = File.AppendText(sFileName))
                {
                    sw.WriteLine(sLine);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Imports orders whose rows sit together by sForignOrderId, one room line per row. A
        /// change of order id submits the finished reservation with MakeReservation and starts a
        /// new one, and the last order is submitted after the loop. The input must have at least
        /// one row with a numeric first order id: the first id is read without a try, and with no
        /// rows the final submit has no reservation.
        /// </summary>
        public bool ImportReservations_FromXls(string sFileName)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(sFileName.Replace("xml", "xsd"));
            ds.ReadXml(sFileName);

            DataRow row;

            int iOrderId = 0;
            int iLastOrderId = -1;
            short iAgentId;
            COnLineReservation res = null;
            CSubItem subItem;
            DateTime dtStart;
            DateTime dtEnd;

            CDateTime dtMgr = new CDateTime();
            decimal cPrice;
            decimal cVat;

            CWebService ws = null;
            CClient client = null;
            short iResLineId = 0;
            int nOrderId = 0;

            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
            {
                row = ds.Tables[1].Rows[i];

                // The first row's order id is the starting reference, so the first row never
                // triggers a submit.
                if (iLastOrderId == -1)
                    iLastOrderId = Convert.ToInt32(row["sForignOrderId"]);

                try
                {
                    iOrderId = Convert.ToInt32(row["sForignOrderId"]);
                }
                catch
                {
                    iOrderId = 0;
                }

                // A new order id submits the reservation built so far with its own client and
                // restarts line numbering at 0.
                if (iOrderId != iLastOrderId)
                {
                    nOrderId = res.MakeReservation(client.iClientId, "", true, true).iOrderId;

                    iLastOrderId = iOrderId;
                    iResLineId = 0;
                    res = null;
                }

                if (res == null)
                {
                    try
                    {
                        iAgentId = Convert.ToInt16(row["iAgentId"]);
                    }
                    catch
                    {
                        iAgentId = 0;
                    }

                    res = new COnLineReservation(_Token.iItemId, _Token, _mdb);

                    client = new CClient(_mdb);
                    client.iItemId = _Token.iParentItemId;
                    client.sFullName = row["sClientName"].ToString();

                    client.sEmailAdd = client.sAddress = client.sAddress2 = client.sFax = client.sID = client.sRemark = client.sRemark2 = client.sTel1 = client.sTel2 = client.sZipCode = "";

                    try
                    {
                        client.sTel1 = row["sTel1"].ToString();
                    }
                    catch
                    {
                        client.sTel1 = "";
                    }
                    try
                    {
                        client.sFax = row["sFax"].ToString();
                    }
                    catch
                    {
                        client.sFax = "";
                    }
                    try
                    {
                        client.dtBirth = Convert.ToDateTime(row["dtBirth"]);
                    }
                    catch
                    {
                        client.dtBirth = Convert.ToDateTime("01/01/1900");
                    }
                    client.dtBirth2 = Convert.ToDateTime("01/01/1900");
                    client.dtMarriage = Convert.ToDateTime("01/01/1900");

                    client.sRemark2 = "";
                    // A card number from CCNo is encoded with CStr.EnCode_CreditCardNo and stored
                    // in sRemark2 as "^" + encoded number + "^" + CCExp + "^^". CCNo is read
                    // without a try, so the column is required.
                    string sCC = row["CCNo"].ToString();
                    if (sCC != null && sCC.Length > 0)
                    {
                        sCC = CStr.EnCode_CreditCardNo(sCC);
                        client.sRemark2 = client.sRemark2 + "^" + sCC;
                        sCC = row["CCExp"].ToString();
                        client.sRemark2 = client.sRemark2 + "^" + sCC;
                        client.sRemark2 = client.sRemark2 + "^" + "";
                        client.sRemark2 = client.sRemark2 + "^" + "";
                    }

                    string sGender = "";
                    try
                    {
                        // Two fixed values in this column add 1 or 2 to the client's iFlag; any
                        // other value leaves it unchanged.
                        sGender = row["תפוסה"].ToString().Trim();
                    }
                    catch
                    {
                    }
                    switch (sGender)
                    {
                        case "גבר":
                            client.iFlag += 1;
                            break;

                        case "אשה":
                            client.iFlag += 2;
                            break;
                    }

                    if (ws == null)
                        ws = new CWebService(_Token);

                    int iClientId = 0;
                    string sql;
                    // The client is matched over all items by name and phone, or by name alone
                    // when there is no phone. Only when no match exists and the integrity check
                    // passes is a new client inserted.
                    if (client.sTel1.Length > 0)
                        sql = string.Format("SELECT iClientId from Clients WHere sFullName = '{0}' and sTel1 = '{1}'", SqlText(client.sFullName), SqlText(client.sTel1));
                    else
                        sql = string.Format("SELECT iClientId from Clients WHere sFullName = '{0}'", SqlText(client.sFullName));
                    iClientId = _mdb.ExecuteIntScalar(sql);

                    if (iClientId == 0 && EZResMgr.CMisc.bClientsIntegrityOk(ws, _mdb, client.iItemId))
                        iClientId = ws.InsUpdClientDetails(client.iItemId, client);

                    if (iClientId > 0)
                        client.iClientId = iClientId;

                    res.eLineType = eOrderLineType_t.LT_DEFAULT;
                    res.iItemId = _Token.iItemId;
                    res.iClientId = iClientId;
                    res.iOrderId = 0;
                    res.sAgentOrderId = iOrderId.ToString();
                    res.iAgentId = iAgentId;

                    dtStart = Convert.ToDateTime(row["dtStart"]);
                    dtEnd = Convert.ToDateTime(row["dtCheckOut"]);
                    dtMgr.SetDate(dtStart);
                    res.sDate = dtMgr.sDate;
                    // Nights are whole days from arrival to checkout, taken from the order's first
                    // row.
                    res.iNights = Convert.ToInt16((dtEnd - dtStart).Days);
                    res.bPriceWithNoVat = false;
                    res.iCurrency = 0;
                    res.sPrivateRemark = "";

                    // The board-basis column is required. RO maps to 1, BB to 3, HB to 11 and FB
                    // to 15, and other codes leave the basis unchanged.
                    string sBoardBase = row["ארוח"].ToString();
                    switch (sBoardBase)
                    {
                        case "RO":
                            res.iBoardBase = 1;
                            break;

                        case "BB":
                            res.iBoardBase = 3;
                            break;

                        case "HB":
                            res.iBoardBase = 11;
                            break;

                        case "FB":
                            res.iBoardBase = 15;
                            break;
                    }
                }

                // Adults default to 2 and children and infants to 0 when their columns are missing
                // or unreadable.
                short iAdults;
                short iChilds = 0;
                short iInfants = 0;
                try
                {
                    iAdults = Convert.ToInt16(row["iAdults"]);
                }
                catch
                {
                    iAdults = 2;
                }
                try
                {
                    iChilds = Convert.ToInt16(row["iChilds"]);
                }
                catch
                {
                    iChilds = 0;
                }
                try
                {
                    iInfants = Convert.ToInt16(row["iInfants"]);
                }
                catch
                {
                    iInfants = 0;
                }

                // Every line is priced at 0, so the order price and VAT written below are 0 too.
                cPrice = Convert.ToDecimal(0);
                dtStart = Convert.ToDateTime(row["dtStart"]);
                dtEnd = Convert.ToDateTime(row["dtCheckOut"]);

                int iSubItemId;
                try
                {
                    iSubItemId = Convert.ToInt32(row["iSubItemId"]);
                }
                catch
                {
                    iSubItemId = 0;
                }

                subItem = new CSubItem();
                // Line numbers run 0, 1, … within an order and restart when the order id changes.
                subItem.iResLineId = iResLineId++;
                subItem.iRoomStatus = 0; //(Int16)eRoomStatus.Regular
                subItem.iSubItemId = iSubItemId;
                subItem.dtStart = dtStart;
                subItem.dtEnd = dtEnd.AddDays(-1);
                subItem.iAdults = iAdults;
                subItem.iChilds = iChilds;
                subItem.iInfants = iInfants;
                subItem.cPrice = cPrice;
                subItem.bCoupon = false;
                res.lstSubItems.Add(subItem);

                decimal tmpPercent = new decimal();
                cVat = cPrice * tmpPercent / EZMisc.CMisc.ToDecimal(100);

                res.cPrice = cPrice;
                res.cVat = cVat;
            }

            // Submits the last order, since the loop only submits an order when the next one
            // begins.
            nOrderId = res.MakeReservation(client.iClientId, "", true, true).iOrderId;
            return true;
        }
    }
}
