using System;
using System.IO;
using EZBrain;
using EZdb;
using EZMisc;
using EZMiscForms;
using EZResMgr;

namespace MidaLia.MyClasses
{
    public static partial class COpenRpts
    {
        /// <summary>
        /// Opens the report a_sRpt of the station's property over dtStart..dtEnd (without dates: the day of dtStart) in the
        /// report screen, with its own sheet (XmlXsl\a_sRpt.xsl; the dining room reports: dinningRoom.xsl) where there is one, else the plain table.
        /// </summary>
        public static void OpenRpt(CInfoToken _Token, CMdb _mdb, string a_sRpt, bool bHasDates, DateTime dtStart, DateTime dtEnd, string sOpenArgs, int iAddsLineId)
        {
            try
            {
                // Without dates, the report covers dtStart's day alone.
                if (!bHasDates)
                    dtEnd = dtStart;
                string sTitle = _mdb.Translate(a_sRpt, _Token.eLang);
                // Only the dates are passed on. Period runs from dtStart up to, but not including,
                // the day after dtEnd, so dtEnd's day is whole.
                string sXml = xmlRpt(_Token, _mdb, a_sRpt, sTitle, dtStart.Date, dtEnd.Date, sOpenArgs, iAddsLineId);
                // null means no case matched the name. "" is an empty report and is shown as the
                // title alone.
                if (sXml == null)
                {
                    CLogger.LogErr("COpenRpts.OpenRpt: no such report " + a_sRpt);
                    return;
                }
                if (sXml == "")
                    sXml = xmlJoin(sTitle, new string[0]);
                frmSimpleHtml frm = new frmSimpleHtml(_Token);
                frm.sTitle = sTitle;
                // The daily dining room and kitchen reports share the dining room's sheet.
                string sSheet = a_sRpt == "DailyDinningRoom" || a_sRpt == "kitchen" ? "dinningRoom" : a_sRpt;
                frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sSheet + ".xsl");
                // A report without a sheet of its own falls back to the plain table.
                if (!File.Exists(frm.sXslPath))
                    frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, "Table.xsl");
                frm.sXML = sXml;
                frm.LoadHtml(0, 0, _mdb);
                frm.bIsNotDialog = true;
                frm.Show();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("COpenRpts.OpenRpt " + a_sRpt, ex);
            }
        }

        /// <summary>The XML of the report; null where there is no such report. sOpenArgs: the drill-down's keys (';'), a key left out or 0: all.</summary>
        private static string xmlRpt(CInfoToken _Token, CMdb _mdb, string a_sRpt, string sTitle, DateTime dtStart, DateTime dtEnd, string sOpenArgs, int iAddsLineId)
        {
            string sItemId = _Token.iItemId.ToString();
            switch (a_sRpt)
            {
            case "AptMng":
                return CLocalMdb.xmlAptMng(_Token, _mdb, false, _Token.iItemId, a_sRpt, sTitle, dtStart, dtEnd);
            case "RptExtraOrders":
                // the drill-down of the services report: the extra's orders and cash register sales
                return CLocalMdb.xmlRptExtraOrders(_Token, _mdb, (short)Arg(sOpenArgs, 0), false, _Token.iItemId, a_sRpt, sTitle, dtStart, dtEnd);
            // The period goes in as dtStart and dtEnd just before sRptName, the first child that
            // xmlTable writes. With no data set the report is "" and takes no dates, rather than
            // null, which would read as no such report.
            case "RptServices":
            case "DailyServices":
                // with its period, that each extra's "more" hands on (btMoreRptServices)
                return (xmlTable(sTitle, CLocalMdb.dsRptServices(_Token, _mdb, false, _Token.iItemId, a_sRpt, sTitle, dtStart, dtEnd)) ?? "")
                    .Replace("<sRptName>", "<dtStart>" + dtStart.ToString("yyyy-MM-dd") + "</dtStart><dtEnd>" + dtEnd.ToString("yyyy-MM-dd") + "</dtEnd><sRptName>");
            case "RoomingList":
                // Arg 0, where it is positive, is the property the list is read for. The end is
                // given as the day after dtEnd.
                return CLocalMdb.xmlRptRoomingList(_Token, _mdb, false, Arg(sOpenArgs, 0) > 0 ? (short)Arg(sOpenArgs, 0) : _Token.iItemId, a_sRpt, sTitle, dtStart, dtEnd.AddDays(1));
            case "RptResSummary":
                // the order of sOpenArgs (client;order); without one, each order that starts in the period
                System.Collections.Generic.List<string> lstXml = new System.Collections.Generic.List<string>();
                // Only the order key (index 1) is read; the client key at index 0 is not. Each
                // order's summary is joined under one root.
                foreach (int iOrderId in Keys(_mdb, Arg(sOpenArgs, 1), "SELECT iOrderId FROM Orders WHERE iItemId = " + sItemId + " AND iLineType = 0 AND iStatus <> 0" + Period("dtStart", dtStart, dtEnd) + " ORDER BY dtStart, iOrderId"))
                    lstXml.Add(CStatRpts.xmlRptResSummary(_Token, _mdb, _Token.iItemId, iOrderId, EZCommon.eOrderLineType_t.Reservation, sTitle));
                return xmlJoin(sTitle, lstXml);
            case "RptActivities_GroupTiming":
                // the timing of the activity line that the board hands on; without one, the activities of the period
                return CStatRpts.xmlRptActivities(_Token, 0, true, false, _mdb, _Token.iItemId, sTitle, dtStart, dtEnd.AddDays(1), _Token.eLang, iAddsLineId, iAddsLineId > 0 ? a_sRpt : "RptActivities");
            case "kremmer":
                // the income of each room month by month (the RptKremmer query)
                return CStatRpts.xmlIncomeRptGroupBy(false, _mdb, _Token.iItemId, CStatRpts.eGroupBy_t.PerRoom, sTitle, dtStart.AddDays(1 - dtStart.Day), dtEnd.AddDays(1 - dtEnd.Day).AddMonths(1), _Token.eLang);
            case "ActionsInquiriesToNextStatus":
                // the inquiries closed in the period, by their reason
                return xmlTable(sTitle, CLocalMdb.dsRptCloseInquirySum(_mdb, _Token, dtStart, dtEnd));
            case "Bills":
                // the bills of the orders that start in the period: their rooms, extras, what was paid and what is left
                return xmlTable(_mdb, sTitle, "SELECT O.iOrderId, O.dtStart, O.dtEnd, isnull(C.sFullName, '') AS sClientName, O.cPrice, " +
                    "isnull((SELECT sum(A.iQty * A.cPrice) FROM Adds A WHERE A.iItemId = O.iItemId AND A.iOrderId = O.iOrderId AND isnull(A.iLineStatus, 0) <> 2), 0) AS cExtras, " +
                    "isnull((SELECT sum(I.cTotal) FROM InvoiceHeader I WHERE I.iItemId = O.iItemId AND I.iOrderId = O.iOrderId), 0) AS cPaid FROM Orders O LEFT JOIN Clients C ON C.iClientId = O.iClientId " +
                    "WHERE O.iItemId = " + sItemId + " AND O.iLineType = 0 AND O.iStatus <> 0" + Period("O.dtStart", dtStart, dtEnd) + " ORDER BY O.dtStart, O.iOrderId");
            case "CashRegRibbon":
                // the cash register's documents of the period, as its ribbon prints them
                return xmlTable(_mdb, sTitle, "SELECT dtDate, iCashRegistrNo, iInvoiceId, iInvoiceType, iOrderId, cTotal FROM InvoiceHeader WHERE iItemId = " + sItemId +
                    " AND bCashReg = 1" + Period("dtDate", dtStart, dtEnd) + " ORDER BY dtDate, iInvoiceInternalKey");
            case "EZCredit":
                // the payments of the period's documents by credit card
                return xmlTable(_mdb, sTitle, "SELECT I.dtDate, I.iInvoiceId, I.iOrderId, T.iTenderId, T.sDetails, T.cAmount FROM InvoiceTender T INNER JOIN InvoiceHeader I ON I.iItemId = T.iItemId " +
                    "AND I.iInvoiceInternalKey = T.iInvoiceInternalKey WHERE T.iItemId = " + sItemId + " AND isnull(T.sDetails, '') <> ''" + Period("I.dtDate", dtStart, dtEnd) + " ORDER BY I.dtDate");
            case "LMS":
            case "RptMarketingLines":
                // the inquiries' updates of the period (the marketing reports' drill-down: of the status and advertiser of sOpenArgs)
                return xmlTable(_mdb, sTitle, "SELECT L.dtStatus, L.iItemId, H.iLineId, isnull(H.iClientId, 0) AS iClientId, isnull(C.sFullName, '') AS sClientName, H.sDesc, L.iStatus, L.iNextStatus, L.dtNextStatus, L.sSummary FROM MarketingLines L " +
                    "INNER JOIN MarketingHeader H ON H.iItemId = L.iItemId AND H.iLineId = L.iHeaderLineId LEFT JOIN Clients C ON C.iClientId = H.iClientId WHERE L.iItemId = " + sItemId +
                    " AND isnull(H.bDeleted, 0) = 0" + (Arg(sOpenArgs, 0) > 0 ? " AND H.iMarketingStatus = " + Arg(sOpenArgs, 0).ToString() : "") +
                    (Arg(sOpenArgs, 1) > 0 ? " AND H.iAdvertiserId = " + Arg(sOpenArgs, 1).ToString() : "") + Period("L.dtStatus", dtStart, dtEnd) + " ORDER BY L.dtStatus");
            case "MonthStatistics":
                // the orders, nights and room income of each month of the period
                return xmlTable(_mdb, sTitle, "SELECT dateadd(m, datediff(m, '2000-01-01', R.dtStart), '2000-01-01') AS dtMonth, count(DISTINCT R.iOrderId) AS iOrders, " +
                    "sum(datediff(d, R.dtStart, R.dtEnd) + 1) AS iNights, sum(R.cPrice) AS cPrice FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId " +
                    "WHERE R.iItemId = " + sItemId + " AND R.iLineType = 0 AND R.iStatus <> 0 AND O.iStatus <> 0" + Period("R.dtStart", dtStart, dtEnd) +
                    " GROUP BY datediff(m, '2000-01-01', R.dtStart) ORDER BY dtMonth");
            case "RestRptExceptions":
            case "btDrillDown_RestStatItem":
            case "btDrillDown_RestStatSubDept":
                // the extras sold on the orders of the period (the exceptions: those cancelled or discounted), of the department and extra (sub-department) of sOpenArgs
                return xmlTable(_mdb, sTitle, "SELECT A.dtCreated, A.iItemId, A.iOrderId, O.iLineType, X.iDeptId, X.iSubDeptId, A.iExtraId, isnull(X.sDesc, '') AS sDesc, A.iQty, A.cPrice, A.cDiscount, A.iLineStatus FROM Adds A " +
                    "INNER JOIN Orders O ON O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId LEFT JOIN ItemExtrasPriceList X ON X.iItemId = A.iItemId AND X.iExtraId = A.iExtraId WHERE A.iItemId = " + sItemId +
                    (a_sRpt == "RestRptExceptions" ? " AND (isnull(A.iLineStatus, 0) = 2 OR isnull(A.cDiscount, 0) <> 0)" : " AND isnull(A.iLineStatus, 0) <> 2") +
                    (Arg(sOpenArgs, 0) > 0 ? " AND X.iDeptId = " + Arg(sOpenArgs, 0).ToString() : "") +
                    (Arg(sOpenArgs, 1) > 0 ? (a_sRpt == "btDrillDown_RestStatItem" ? " AND A.iExtraId = " : " AND X.iSubDeptId = ") + Arg(sOpenArgs, 1).ToString() : "") +
                    Period("isnull(A.dtValue, O.dtStart)", dtStart, dtEnd) + " ORDER BY A.iOrderId, A.iLineId");
            case "IncomeFactory":
                // the income of the income report's order (sOpenArgs: "iOrderId=N"): its room lines and extras, as the invoice screen takes them
                return xmlTable(_mdb, sTitle, "SELECT 1 AS iRefType, iOrderId, iLineId, dtStart, cPrice FROM Reservations WHERE iItemId = " + sItemId + " AND iStatus <> 0 AND " + sOpenArgs +
                    " UNION ALL SELECT 2, iOrderId, iLineId, isnull(dtValue, dtCreated), iQty * cPrice FROM Adds WHERE iItemId = " + sItemId + " AND isnull(iLineStatus, 0) <> 2 AND " + sOpenArgs);
            case "RptResLines_AsIs":
                // the lines of the order of sOpenArgs (item;order;line type) as they are; without one, the lines that start in the period
                return xmlTable(_mdb, sTitle, "SELECT R.iOrderId, R.iLineId, R.iLineType, R.iSubItemId, R.iRoomId, R.dtStart, R.dtEnd, isnull(C.sFullName, '') AS sClientName, R.iAdults, R.iChilds, R.cPrice, R.iStatus, R.iLineStatus " +
                    "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId LEFT JOIN Clients C ON C.iClientId = O.iClientId WHERE R.iItemId = " +
                    (Arg(sOpenArgs, 0) > 0 ? Arg(sOpenArgs, 0).ToString() : sItemId) + (Arg(sOpenArgs, 1) > 0 ? " AND R.iOrderId = " + Arg(sOpenArgs, 1).ToString() + " AND R.iLineType = " + Arg(sOpenArgs, 2).ToString() :
                    Period("R.dtStart", dtStart, dtEnd)) + " ORDER BY R.dtStart, R.iOrderId, R.iLineId");
            case "RptServiceWorkers":
                // the workers (of the kind of sOpenArgs) and the activities they give in the period
                return xmlTable(_mdb, sTitle, "SELECT W.iWorkerId, W.sName, W.iWorkerType, count(ACT.iLineId) AS iActivities, isnull(sum(ACT.iQty), 0) AS iQty FROM ServiceWorkers W " +
                    "LEFT JOIN Activities ACT ON ACT.iItemId = W.iItemId AND ACT.iWorkerId = W.iWorkerId AND ACT.iStatus = 1" + Period("ACT.dtStart", dtStart, dtEnd) +
                    " WHERE W.iItemId = " + sItemId + " AND isnull(W.bActive, 1) = 1" + (Arg(sOpenArgs, 0) > 0 ? " AND W.iWorkerType = " + Arg(sOpenArgs, 0).ToString() : "") +
                    " GROUP BY W.iWorkerId, W.sName, W.iWorkerType ORDER BY W.sName");
            case "dinningRoom":
            case "DailyDinningRoom":
            case "kitchen":
                // the meals that the reservations' board gives, day by day (the daily report and the kitchen's: that day)
                CDinningRoomRpt2 Rpt = new CDinningRoomRpt2(new CDBInterface(_mdb));
                // Only dinningRoom spans the period; the daily and kitchen reports cover dtStart's
                // day.
                Rpt.Init(_Token.iItemId, _Token.eLang, eDinningRoomGroupBy_t.Day, dtStart, a_sRpt == "dinningRoom" ? dtEnd.AddDays(1) : dtStart.AddDays(1));
                Rpt.Fill(false, 0, false, 0, a_sRpt);
                return Rpt.GetXml(sTitle, _Token.eLang);
            case "OrdersByDtCreated":
            case "OrdersByDtStart":
                // the active orders made, or that start, in the period, with the report's columns
                return xmlTable(sTitle, CLocalMdb.dsRptOrders_AllCols(_Token, _mdb, false, _Token.iItemId, a_sRpt, sTitle,
                    a_sRpt == "OrdersByDtStart" ? EZCommon.RptOrders_ByWhat_e.ByDtStart : EZCommon.RptOrders_ByWhat_e.ByCreationDate, dtStart, dtEnd)) ?? "";
            case "CanceledOrders":
                // the orders made (cancelled ones: iStatus 0), or that start, in the period
                string sDate = a_sRpt == "OrdersByDtStart" ? "O.dtStart" : "O.dtCreated";
                return xmlTable(_mdb, sTitle, "SELECT O.iOrderId, O.dtCreated, O.dtStart, O.dtEnd, isnull(C.sFullName, '') AS sClientName, O.cPrice FROM Orders O " +
                    "LEFT JOIN Clients C ON C.iClientId = O.iClientId WHERE O.iItemId = " + _Token.iItemId.ToString() + " AND O.iLineType = 0 AND O.iStatus " +
                    (a_sRpt == "CanceledOrders" ? "= 0" : "<> 0") + Period(sDate, dtStart, dtEnd) + " ORDER BY " + sDate + ", O.iOrderId");
            case "Agents":
                // each agent's orders that start in the period: how many, their total and the agent's commission; and the orders (Orders), that the agent's invoice takes
                System.Data.DataSet dsAgents = _mdb.ds("SELECT A.iItemId, A.iAgentId, A.sDesc, count(O.iOrderId) AS iOrders, isnull(sum(O.cPrice), 0) AS cPrice, " +
                    "isnull(sum(O.cPrice), 0) * isnull(A.cCommissionPercent, 0) / 100 AS cCommission FROM Agents A INNER JOIN Orders O ON O.iItemId = A.iItemId AND O.iAgentId = A.iAgentId " +
                    "WHERE A.iItemId = " + _Token.iItemId.ToString() + " AND O.iLineType = 0 AND O.iStatus <> 0" + Period("O.dtStart", dtStart, dtEnd) +
                    " GROUP BY A.iItemId, A.iAgentId, A.sDesc ORDER BY A.sDesc");
                System.Data.DataTable tblOrders = _mdb.ds("SELECT iItemId, iOrderId, iAgentId, dtStart, cPrice FROM Orders WHERE iItemId = " + _Token.iItemId.ToString() +
                    " AND iAgentId > 0 AND iLineType = 0 AND iStatus <> 0" + Period("dtStart", dtStart, dtEnd) + " ORDER BY dtStart").Tables[0].Copy();
                // xmlTable renames only the first table, so this one keeps the name Orders.
                tblOrders.TableName = "Orders";
                dsAgents.Tables.Add(tblOrders);
                return xmlTable(sTitle, dsAgents);
            case "MailsLog":
                // the mails sent in the period
                return xmlTable(_mdb, sTitle, "SELECT dtSend, sEmailTo, iOrderId, iClientId, iMailType, iStatus FROM MailsLog WHERE iItemId = " + _Token.iItemId.ToString() +
                    Period("dtSend", dtStart, dtEnd) + " ORDER BY dtSend");
            case "Cleanings":
                // the rooms' cleanings of the period
                return xmlTable(_mdb, sTitle, "SELECT dtDate, iRoomId, iCleanId, iOrderId, iLineStatus FROM Cleanings WHERE iItemId = " + _Token.iItemId.ToString() +
                    Period("dtDate", dtStart, dtEnd) + " ORDER BY dtDate, iRoomId");
            case "CleaningsTotals":
                // each kind of cleaning of the period: how many rooms it was done to
                return xmlTable(_mdb, sTitle, "SELECT C.iCleanId, isnull(T.sDesc, '') AS sDesc, count(*) AS iCount FROM Cleanings C LEFT JOIN CleanTypes T ON T.iCleanId = C.iCleanId " +
                    "WHERE C.iItemId = " + _Token.iItemId.ToString() + Period("C.dtDate", dtStart, dtEnd) + " GROUP BY C.iCleanId, T.sDesc ORDER BY C.iCleanId");
            case "Nationality":
                // the guests of the orders that start in the period by their country: orders and persons
                return xmlTable(_mdb, sTitle, "SELECT isnull(CL.iCountryId, 0) AS iCountryId, isnull(CN.sDesc, '') AS sCountry, count(DISTINCT O.iOrderId) AS iOrders, " +
                    "isnull(sum(R.iAdults), 0) + isnull(sum(R.iChilds), 0) AS iPersons FROM Orders O INNER JOIN Reservations R ON R.iItemId = O.iItemId AND R.iOrderId = O.iOrderId AND R.iStatus <> 0 " +
                    "LEFT JOIN Clients CL ON CL.iClientId = O.iClientId LEFT JOIN Countries CN ON CN.iCountryId = CL.iCountryId AND CN.iLang = " + ((int)_Token.eLang).ToString() +
                    " WHERE O.iItemId = " + _Token.iItemId.ToString() + " AND O.iLineType = 0 AND O.iStatus <> 0" + Period("O.dtStart", dtStart, dtEnd) +
                    " GROUP BY CL.iCountryId, CN.sDesc ORDER BY iPersons DESC");
            case "CheckInLabes":
                // the labels of the guests who arrive on each day of the period, a sheet of labels a page
                System.Collections.Generic.List<string> lstLabels = new System.Collections.Generic.List<string>();
                // Every day from dtStart to dtEnd, both included, adds its sheets of labels.
                for (DateTime dtDay = dtStart; dtDay <= dtEnd; dtDay = dtDay.AddDays(1))
                    lstLabels.AddRange(CStatRpts.RptCheckInLabels(false, _mdb, _Token.iItemId, _Token.iItemBranchId, sTitle, dtDay, _Token.eLang));
                return xmlJoin(sTitle, lstLabels);
            case "Coupons":
                // the coupons made in the period, their value and status; with the period, that a coupon's invoice reopens (btCoupons_CreateInvoice).
                // A series' coupons (CCouponHeaderLine) take from their header (CouponHeader) the date, value and validity that their line lacks
                return (xmlTable(_mdb, sTitle, "SELECT isnull(L.dtCreated, H.dtUpdate) AS dtCreated, L.sCouponNo, L.iSeriesId, isnull(L.cValue, H.cValue) AS cValue, L.iStatus, " +
                    "isnull(L.dtValidEnd, H.dtValidEnd) AS dtValidEnd, L.iItemId, L.iCouponInternalKey, isnull(L.iClientId, 0) AS iClientId FROM CouponLines L LEFT JOIN CouponHeader H " +
                    "ON H.iItemId = L.iItemId AND H.iSeriesId = L.iSeriesId AND H.iCouponId = L.iCouponId WHERE L.iItemId = " + _Token.iItemId.ToString() +
                    Period("isnull(L.dtCreated, H.dtUpdate)", dtStart, dtEnd) + " ORDER BY dtCreated, L.sCouponNo") ?? "")
                    .Replace("<sRptName>", "<dtStart>" + dtStart.ToString("yyyy-MM-dd") + "</dtStart><dtEnd>" + dtEnd.ToString("yyyy-MM-dd") + "</dtEnd><sRptName>");
            case "RptOffLineToOnLine":
                // what the station moved on to the online service in the period: each transfer's entities, their old and new keys
                return CLocalMdb.XmlRptOffLineToOnLine(_Token, _mdb, dtStart, dtEnd);
            }
            return null;
        }

        private static string Period(string sCol, DateTime dtStart, DateTime dtEnd)
        {
            // The range is half-open. With dtStart equal to dtEnd, it is that day from 00:00 up to
            // the next day's 00:00.
            return " AND " + sCol + " >= '" + dtStart.ToString("yyyy-MM-dd") + "' AND " + sCol + " < '" + dtEnd.AddDays(1).ToString("yyyy-MM-dd") + "'";
        }

        private static string xmlTable(CMdb _mdb, string sTitle, string sSQL)
        {
            return xmlTable(sTitle, _mdb.ds(sSQL));
        }

        private static string xmlTable(string sTitle, System.Data.DataSet ds)
        {
            if (ds == null)
                return null;
            // Fixed names, so that the root is always NewDataSet and the first table's rows are
            // always Table, whatever the data set was named.
            ds.DataSetName = "NewDataSet";
            if (ds.Tables.Count > 0)
                ds.Tables[0].TableName = "Table";
            string sXml = ds.GetXml();
            // An empty data set is written as "<NewDataSet />", so the title goes in by the second
            // Replace. The title is escaped for XML either way.
            return sXml.Replace("<NewDataSet>", "<NewDataSet><sRptName>" + EZCommon.CStr.ParseXmlCompitible(sTitle) + "</sRptName>").Replace("<NewDataSet />", "<NewDataSet><sRptName>" + EZCommon.CStr.ParseXmlCompitible(sTitle) + "</sRptName></NewDataSet>");
        }

        /// <summary>The key of sOpenArgs at iIndex; 0 where it has none.</summary>
        private static int Arg(string sOpenArgs, int iIndex)
        {
            int iArg = 0;
            // Null args count as none. A key that is missing or not a number is 0.
            string[] asArgs = (sOpenArgs ?? "").Split(';');
            if (iIndex < asArgs.Length)
                int.TryParse(asArgs[iIndex], out iArg);
            return iArg;
        }

        /// <summary>iKey where it is given, else the keys that sSQL reads.</summary>
        private static System.Collections.Generic.List<int> Keys(CMdb _mdb, int iKey, string sSQL)
        {
            System.Collections.Generic.List<int> lst = new System.Collections.Generic.List<int>();
            // Only a positive key counts as given.
            if (iKey > 0)
                lst.Add(iKey);
            else
                foreach (System.Data.DataRow dr in _mdb.ds(sSQL).Tables[0].Rows)
                    lst.Add(Convert.ToInt32(dr[0]));
            return lst;
        }

        /// <summary>One NewDataSet of the report's name and the root of each of the XMLs (an order's summary, a sheet of labels), "" ones left out.</summary>
        private static string xmlJoin(string sTitle, System.Collections.Generic.IEnumerable<string> asXml)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("<NewDataSet><sRptName>" + EZCommon.CStr.ParseXmlCompitible(sTitle) + "</sRptName>");
            foreach (string sXml in asXml)
                if (!string.IsNullOrEmpty(sXml))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // Each part must be well-formed XML: LoadXml throws otherwise, and OpenRpt
                    // logs it and opens nothing. Only the root element is appended, without a
                    // declaration.
                    doc.LoadXml(sXml);
                    sb.Append(doc.DocumentElement.OuterXml);
                }
            return sb.Append("</NewDataSet>").ToString();
        }
    }
}
