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
                if (!bHasDates)
                    dtEnd = dtStart;
                string sTitle = _mdb.Translate(a_sRpt, _Token.eLang);
                string sXml = xmlRpt(_Token, _mdb, a_sRpt, sTitle, dtStart.Date, dtEnd.Date);
                if (sXml == null)
                {
                    CLogger.LogErr("COpenRpts.OpenRpt: no such report " + a_sRpt);
                    return;
                }
                frmSimpleHtml frm = new frmSimpleHtml(_Token);
                frm.sTitle = sTitle;
                string sSheet = a_sRpt == "DailyDinningRoom" || a_sRpt == "kitchen" ? "dinningRoom" : a_sRpt;
                frm.sXslPath = XslFactory.XmlXslPath(_Token, _mdb, _Token.eLang, sSheet + ".xsl");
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

        /// <summary>The XML of the report; null where there is no such report.</summary>
        private static string xmlRpt(CInfoToken _Token, CMdb _mdb, string a_sRpt, string sTitle, DateTime dtStart, DateTime dtEnd)
        {
            switch (a_sRpt)
            {
            case "dinningRoom":
            case "DailyDinningRoom":
            case "kitchen":
                // the meals that the reservations' board gives, day by day (the daily report and the kitchen's: that day)
                CDinningRoomRpt2 Rpt = new CDinningRoomRpt2(new CDBInterface(_mdb));
                Rpt.Init(_Token.iItemId, _Token.eLang, eDinningRoomGroupBy_t.Day, dtStart, a_sRpt == "dinningRoom" ? dtEnd.AddDays(1) : dtStart.AddDays(1));
                Rpt.Fill(false, 0, false, 0, a_sRpt);
                return Rpt.GetXml(sTitle, _Token.eLang);
            case "CanceledOrders":
            case "OrdersByDtCreated":
            case "OrdersByDtStart":
                // the orders made (cancelled ones: iStatus 0), or that start, in the period
                string sDate = a_sRpt == "OrdersByDtStart" ? "O.dtStart" : "O.dtCreated";
                return xmlTable(_mdb, sTitle, "SELECT O.iOrderId, O.dtCreated, O.dtStart, O.dtEnd, isnull(C.sFullName, '') AS sClientName, O.cPrice FROM Orders O " +
                    "LEFT JOIN Clients C ON C.iClientId = O.iClientId WHERE O.iItemId = " + _Token.iItemId.ToString() + " AND O.iLineType = 0 AND O.iStatus " +
                    (a_sRpt == "CanceledOrders" ? "= 0" : "<> 0") + Period(sDate, dtStart, dtEnd) + " ORDER BY " + sDate + ", O.iOrderId");
            case "Agents":
                // each agent's orders that start in the period: how many, their total and the agent's commission
                return xmlTable(_mdb, sTitle, "SELECT A.iAgentId, A.sDesc, count(O.iOrderId) AS iOrders, isnull(sum(O.cPrice), 0) AS cPrice, " +
                    "isnull(sum(O.cPrice), 0) * isnull(A.cCommissionPercent, 0) / 100 AS cCommission FROM Agents A INNER JOIN Orders O ON O.iItemId = A.iItemId AND O.iAgentId = A.iAgentId " +
                    "WHERE A.iItemId = " + _Token.iItemId.ToString() + " AND O.iLineType = 0 AND O.iStatus <> 0" + Period("O.dtStart", dtStart, dtEnd) +
                    " GROUP BY A.iAgentId, A.sDesc ORDER BY A.sDesc");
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
                // the guests who arrive in the period, a label each: the room, the client and the stay
                return xmlTable(_mdb, sTitle, "SELECT R.dtStart, R.dtEnd, R.iRoomId, isnull(C.sFullName, '') AS sClientName, R.iAdults, R.iChilds FROM Reservations R " +
                    "INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId LEFT JOIN Clients C ON C.iClientId = O.iClientId WHERE R.iItemId = " + _Token.iItemId.ToString() +
                    " AND R.iLineType = 0 AND R.iStatus <> 0 AND O.iStatus <> 0" + Period("R.dtStart", dtStart, dtEnd) + " ORDER BY R.dtStart, R.iRoomId");
            case "Coupons":
                // the coupons made in the period, their value and status
                return xmlTable(_mdb, sTitle, "SELECT dtCreated, sCouponNo, iSeriesId, cValue, iStatus, dtValidEnd FROM CouponLines WHERE iItemId = " + _Token.iItemId.ToString() +
                    Period("dtCreated", dtStart, dtEnd) + " ORDER BY dtCreated, sCouponNo");
            case "RptOffLineToOnLine":
                // what the station moved on to the online service in the period: each entity's old and new key
                return xmlTable(_mdb, sTitle, "SELECT dtUpdate, iEntityType, iOldKey, iNewKey, iLineType FROM OffLineToOnLineLog WHERE iItemId = " + _Token.iItemId.ToString() +
                    Period("dtUpdate", dtStart, dtEnd) + " ORDER BY dtUpdate");
            }
            return null;
        }

        private static string Period(string sCol, DateTime dtStart, DateTime dtEnd)
        {
            return " AND " + sCol + " >= '" + dtStart.ToString("yyyy-MM-dd") + "' AND " + sCol + " < '" + dtEnd.AddDays(1).ToString("yyyy-MM-dd") + "'";
        }

        private static string xmlTable(CMdb _mdb, string sTitle, string sSQL)
        {
            System.Data.DataSet ds = _mdb.ds(sSQL);
            if (ds == null)
                return null;
            ds.DataSetName = "NewDataSet";
            string sXml = ds.GetXml();
            return sXml.Replace("<NewDataSet>", "<NewDataSet><sRptName>" + EZCommon.CStr.ParseXmlCompitible(sTitle) + "</sRptName>").Replace("<NewDataSet />", "<NewDataSet><sRptName>" + EZCommon.CStr.ParseXmlCompitible(sTitle) + "</sRptName></NewDataSet>");
        }
    }
}
