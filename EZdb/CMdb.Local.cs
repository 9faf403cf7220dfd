using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Text.RegularExpressions;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>The local database procedures that the reports, boards, mailing and replication call.</summary>
    public partial class CMdb
    {
        /// <summary>The properties that a query covers: the property, or at the head office also those whose parent it is.</summary>
        private static string ItemsIn(bool bHeadOffice, short iItemId)
        {
            return bHeadOffice ? "(SELECT iItemId FROM Items WHERE iItemId = " + iItemId.ToString() + " OR iParentItemId = " + iItemId.ToString() + ")"
                : "(" + iItemId.ToString() + ")";
        }

        #region Rooms
        /// <summary>The room types of the property (iItemId, iSubItemId, sName, iQty), of one branch where iItemBranchId > 0.</summary>
        public DataSet dsSubItemList(bool bHeadOffice, short iItemId, short iItemBranchId)
        {
            return ds("SELECT iItemId, iSubItemId, sName, iQty, iStandardPersons, iItemBranchId, isnull(bHide, 0) AS bHide FROM SubItems WHERE iItemId IN " + ItemsIn(bHeadOffice, iItemId) +
                (iItemBranchId > 0 ? " AND iItemBranchId = " + iItemBranchId.ToString() : "") + " ORDER BY iItemId, iSubItemId");
        }

        public DataSet dsSubItemList(bool bHeadOffice, short iItemId)
        {
            return dsSubItemList(bHeadOffice, iItemId, 0);
        }
        #endregion
    
        #region Clients
        /// <summary>The clients kept under property iItemId, or under its parent property.</summary>
        private static string ClientsOf(short iItemId)
        {
            return "(" + iItemId.ToString() + ", (SELECT iParentItemId FROM Items WHERE iItemId = " + iItemId.ToString() + "))";
        }

        /// <summary>The client's full name; "" where there is none.</summary>
        public string sClientName(short iItemId, int iClientId)
        {
            return ExecuteScaler("SELECT sFullName FROM Clients WHERE iClientId = " + iClientId.ToString() + " AND iItemId IN " + ClientsOf(iItemId)) ?? "";
        }

        public string sClientName(CItem Item, int iClientId)
        {
            return Item == null ? "" : sClientName(Item.iParentItemId > 0 ? Item.iParentItemId : Item.iItemId, iClientId);
        }
        #endregion

        #region Daily report
        /// <summary>The lines that check out on dtDate (their last night was the day before), with their room, client and order's price.</summary>
        public DataSet dsDailyRpt_CheckOutList(bool bHeadOffice, int iItemId, short iInvoiceItemId, DateTime dtDate)
        {
            return ds("SELECT R.iItemId, R.iOrderId, R.iLineId AS iReservationsLineId, R.iSubItemId, isnull(SI.sName, '') AS sSubItemName, R.iRoomId, isnull(RN.sRoomName, '') AS sRoomName, " +
                "R.dtStart, R.dtEnd, isnull(C.sFullName, '') AS sClientFullName, isnull(C.sTel1, '') AS sClientTel, O.cPrice, R.bPaid " +
                "FROM Reservations R INNER JOIN Orders O ON O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId " +
                "LEFT JOIN SubItems SI ON SI.iItemId = R.iItemId AND SI.iSubItemId = R.iSubItemId " +
                "LEFT JOIN tblSIRoomsNames RN ON RN.iItemId = R.iItemId AND RN.iRoomId = R.iRoomId " +
                "LEFT JOIN Clients C ON C.iClientId = O.iClientId AND C.iItemId IN " + ClientsOf((short)iItemId) + " " +
                "WHERE R.iItemId IN " + ItemsIn(bHeadOffice, (short)iItemId) + " AND R.iLineType = 0 AND R.iStatus = 1 AND R.dtEnd = '" + dtDate.AddDays(-1).ToString("yyyy-MM-dd") + "' " +
                "ORDER BY R.iRoomId");
        }
        #endregion
    
        #region Clients and orders
        /// <summary>The active clients of the parent property whose name, phone, ID or e-mail holds sLikeExpr (iItemId, iClientId, sFullName, sTel1), by name.</summary>
        public DataSet dsClientList(short iParentItemId, string sLikeExpr)
        {
            string sLike = "'%" + (sLikeExpr ?? "").Trim().Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "%'";
            return ds("SELECT iItemId, iClientId, sFullName, sTel1 FROM Clients WHERE iItemId = " + iParentItemId.ToString() + " AND isnull(bActive, 1) = 1 AND " +
                "(sFullName LIKE " + sLike + " OR sTel1 LIKE " + sLike + " OR sTel2 LIKE " + sLike + " OR sID LIKE " + sLike + " OR sEmailAdd LIKE " + sLike + ") ORDER BY sFullName");
        }

        /// <summary>The client's language (Clients.iLang); 0 (Hebrew) where there is none.</summary>
        public short iClientLang(short iItemId, int iClientId)
        {
            return (short)ExecuteIntScalar("SELECT iLang FROM Clients WHERE iClientId = " + iClientId.ToString() + " AND iItemId IN " + ClientsOf(iItemId));
        }

        /// <summary>The client's e-mail address; "" where there is none.</summary>
        public string sEmailAdd(short iItemId, int iClientId)
        {
            return (ExecuteScaler("SELECT sEmailAdd FROM Clients WHERE iClientId = " + iClientId.ToString() + " AND iItemId IN " + ClientsOf(iItemId)) ?? "").Trim();
        }

        /// <summary>The property's own e-mail address (Items.sEmailAdd); "" where there is none.</summary>
        public string sEmailAdd(short iItemId)
        {
            return (ExecuteScaler("SELECT sEmailAdd FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "").Trim();
        }

        /// <summary>The e-mail address of the order's client.</summary>
        public string sEmailAddByOrderId(short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            return sEmailAdd(iItemId, ExecuteIntScalar("SELECT iClientId FROM Orders WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() +
                " AND iLineType = " + ((int)eLineType).ToString()));
        }

        /// <summary>The orders report: the orders (with their client's name, nights and rooms) of the property by their first night (or, ByCreationDate, their creation)
        /// from dtStart to dtEnd, of one line type and status where those are not 0.</summary>
        public DataSet dsOrdersRpt(bool bHeadOffice, short iItemId, short iItemBranchId, string sRptName, string sRptTitle, int iDateType, DateTime dtStart, DateTime dtEnd,
            int iStatus, int iAgentId, int iClientId, RptOrders_ByWhat_e eByWhat, eOrderLineType_t eLineType, string sFilter, string sSort)
        {
            string sDate = eByWhat == RptOrders_ByWhat_e.ByCreationDate ? "O.dtCreated" : "O.dtStart";
            return ds("SELECT O.iItemId, O.iOrderId, O.iLineType, O.iStatus, O.iClientId, isnull(C.sFullName, '') AS sFullName, O.dtCreated, O.dtStart, " +
                "min(R.dtStart) AS dtArrival, dateadd(d, 1, max(R.dtEnd)) AS dtCheckOut, count(R.iLineId) AS iRooms, O.iCurrency, O.cPrice, O.bPaid " +
                "FROM Orders O LEFT JOIN Reservations R ON R.iItemId = O.iItemId AND R.iOrderId = O.iOrderId AND R.iStatus = 1 " +
                "LEFT JOIN SubItems SI ON SI.iItemId = R.iItemId AND SI.iSubItemId = R.iSubItemId " +
                "LEFT JOIN Clients C ON C.iClientId = O.iClientId AND C.iItemId IN " + ClientsOf(iItemId) + " " +
                "WHERE O.iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND " + sDate + " >= '" + dtStart.ToString("yyyy-MM-dd") + "' AND " + sDate + " < '" + dtEnd.Date.AddDays(1).ToString("yyyy-MM-dd") + "'" +
                (eLineType != eOrderLineType_t.All ? " AND O.iLineType = " + ((int)eLineType).ToString() : "") +
                (iStatus != 0 ? " AND O.iStatus = " + iStatus.ToString() : "") + (iAgentId != 0 ? " AND O.iAgentId = " + iAgentId.ToString() : "") +
                (iClientId != 0 ? " AND O.iClientId = " + iClientId.ToString() : "") + (iItemBranchId > 0 ? " AND (SI.iItemBranchId IS NULL OR SI.iItemBranchId = " + iItemBranchId.ToString() + ")" : "") +
                " GROUP BY O.iItemId, O.iOrderId, O.iLineType, O.iStatus, O.iClientId, C.sFullName, O.dtCreated, O.dtStart, O.iCurrency, O.cPrice, O.bPaid ORDER BY " + sDate + ", O.iOrderId");
        }

        /// <summary>How many reservation lines start after dtDate (those still to come, that a new database must receive).</summary>
        public int FutureLocalReservationsCount(DateTime dtDate)
        {
            return ExecuteIntScalar("SELECT count(*) FROM Reservations WHERE iStatus = 1 AND dtStart > '" + dtDate.ToString("yyyy-MM-dd") + "'");
        }
        #endregion

        #region Property
        /// <summary>The property's city in that language (Items.iCityId, Cities); "" where there is none.</summary>
        public string CityName(short iItemId, eLang_t eLang)
        {
            return ExecuteScaler("SELECT C.sDesc FROM Items I INNER JOIN Cities C ON C.iCityId = I.iCityId WHERE I.iItemId = " + iItemId.ToString() + " AND C.iLang = " + ((int)eLang).ToString()) ?? "";
        }

        public string ItemTels(short iItemId)
        {
            return ExecuteScaler("SELECT sTels FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "";
        }

        public string sWebSite(short iItemId)
        {
            return ExecuteScaler("SELECT sWebSite FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "";
        }

        /// <summary>The property's flags (Items.iFlag, bits).</summary>
        public int iItemFlag(short iItemId)
        {
            return ExecuteIntScalar("SELECT iFlag FROM Items WHERE iItemId = " + iItemId.ToString());
        }

        /// <summary>The room type of the room; 0 where the room is unknown.</summary>
        public int iSubItemId(short iItemId, short iRoomId)
        {
            return ExecuteIntScalar("SELECT iSubItemId FROM tblSIRoomsNames WHERE iItemId = " + iItemId.ToString() + " AND iRoomId = " + iRoomId.ToString());
        }

        /// <summary>The station's proxy, as its settings hold it (Params).</summary>
        public void FillUpProxyDetails(ref CProxyDetails ProxyDetails)
        {
            ProxyDetails.sProxyAddress = GetParam("sProxyAddress") ?? "";
            int iPort;
            ProxyDetails.iProxyPort = int.TryParse(GetParam("iProxyPort"), out iPort) ? iPort : 0;
            ProxyDetails.sProxyUsrName = GetParam("sProxyUsrName") ?? "";
            ProxyDetails.sProxyPwd = GetParam("sProxyPwd") ?? "";
        }
        #endregion

        #region Mails and system messages
        /// <summary>Logs a mail that was sent (or failed) in MailsLog.</summary>
        public bool LogMailSend(CInfoToken Token, short iItemId, int iOrderId, string sEmailTo, eMailType_t eMailType, int iClientId, eSendMailStatus_t eStatus, bool bCCOnly = false)
        {
            return ExecuteNonQuery("INSERT INTO MailsLog (iItemId, iOrderId, sEmailTo, iMailType, iClientId, iStatus, bCCOnly, iUserId, dtSend) VALUES (@iItemId, @iOrderId, @sEmailTo, @iMailType, @iClientId, @iStatus, @bCCOnly, @iUserId, @dtSend)",
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"), new EzSqlParam(SqlDbType.Int, iOrderId, "@iOrderId"),
                new EzSqlParam(SqlDbType.NVarChar, sEmailTo ?? "", "@sEmailTo"), new EzSqlParam(SqlDbType.SmallInt, (int)eMailType, "@iMailType"),
                new EzSqlParam(SqlDbType.Int, iClientId, "@iClientId"), new EzSqlParam(SqlDbType.SmallInt, (int)eStatus, "@iStatus"),
                new EzSqlParam(SqlDbType.Bit, bCCOnly, "@bCCOnly"), new EzSqlParam(SqlDbType.Int, Token.iUserId, "@iUserId"),
                new EzSqlParam(SqlDbType.DateTime, EZCommon.dt.Now(), "@dtSend"));
        }

        /// <summary>The first unread system message after iAfterId; 0 where there is none.</summary>
        public int MinSysMessagesId(int iAfterId)
        {
            return ExecuteIntScalar("SELECT min(iSysMsgId) FROM SysMessages WHERE isnull(bRead, 0) = 0 AND iSysMsgId > " + iAfterId.ToString());
        }

        public string SysMsg(int iSysMsgId)
        {
            return ExecuteScaler("SELECT sMsg FROM SysMessages WHERE iSysMsgId = " + iSysMsgId.ToString()) ?? "";
        }

        public bool SetSysMsgRead(int iSysMsgId)
        {
            return ExecuteSQL("UPDATE SysMessages SET bRead = 1 WHERE iSysMsgId = " + iSysMsgId.ToString());
        }

        public bool SetSysMsg_dtLastShow(int iSysMsgId)
        {
            return ExecuteNonQuery("UPDATE SysMessages SET dtLastShow = @dt WHERE iSysMsgId = " + iSysMsgId.ToString(), new EzSqlParam(SqlDbType.DateTime, EZCommon.dt.Now(), "@dt"));
        }
        #endregion

        #region Maintenance
        /// <summary>The database file's maintenance (SQL Server Compact's engine).</summary>
        private SqlCeEngine Engine()
        {
            return new SqlCeEngine("Data Source=" + LocalPath(_Token.sMdbPath));
        }

        /// <summary>True where the database file is sound.</summary>
        public bool Verify()
        {
            try
            {
                using (SqlCeEngine oEngine = Engine())
                    return oEngine.Verify();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.Verify", ex);
                return false;
            }
        }

        /// <summary>Repairs the file, then verifies it again.</summary>
        public bool Repair()
        {
            try
            {
                using (SqlCeEngine oEngine = Engine())
                    oEngine.Repair(null, RepairOption.RecoverCorruptedRows);
                return Verify();
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.Repair", ex);
                return false;
            }
        }

        /// <summary>Brings a database file of an older SQL Server Compact version (one the program can't read, or the blank copied in) to version 4.</summary>
        public bool Upgrade4()
        {
            try
            {
                Close();
                using (SqlCeEngine oEngine = Engine())
                    oEngine.Upgrade();
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.Upgrade4", ex);
                return false;
            }
        }

        /// <summary>Gives the file's free pages back.</summary>
        public bool Shrink()
        {
            try
            {
                Close();
                using (SqlCeEngine oEngine = Engine())
                    oEngine.Shrink();
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.Shrink", ex);
                return false;
            }
        }

        /// <summary>The periodic maintenance: empties the work tables and shrinks the file.</summary>
        public bool RunMaint()
        {
            return ExecuteSQL("DELETE FROM tmpOpenArgs") && ExecuteSQL("DELETE FROM tmpPeriodVacancyList") && Shrink();
        }
        #endregion
    
        #region Station
        /// <summary>Reads the properties (Items) into Token.lstItems: each with its parent (itself where it has none), which also keeps its invoices and mails.</summary>
        public bool RefreshTokenItemsList(CInfoToken Token)
        {
            DataSet dsItems = ds("SELECT iItemId, iParentItemId, sName, isnull(iLicenseType, 0) AS iLicenseType, isnull(iPropertyOwnerId, 0) AS iPropertyOwnerId, isnull(iItemType, 0) AS iItemType FROM Items ORDER BY iItemId");
            if (dsItems == null)
                return false;
            Token.lstItems.Clear();
            foreach (DataRow dr in dsItems.Tables[0].Rows)
            {
                CItem oItem = new CItem();
                oItem.iItemId = Convert.ToInt16(dr["iItemId"]);
                oItem.iParentItemId = dr["iParentItemId"] == DBNull.Value || Convert.ToInt16(dr["iParentItemId"]) == 0 ? oItem.iItemId : Convert.ToInt16(dr["iParentItemId"]);
                oItem.iRealParentItemId = oItem.iParentItemId;
                oItem.iInvoiceItemId = oItem.iParentItemId;
                oItem.iMailItemId = oItem.iParentItemId;
                oItem.sName = dr["sName"].ToString();
                oItem.iLicenseType = Convert.ToInt32(dr["iLicenseType"]);
                oItem.iPropertyOwnerId = Convert.ToInt32(dr["iPropertyOwnerId"]);
                oItem.eItemType = (eItemType_t)Convert.ToInt32(dr["iItemType"]);
                oItem.bHeadOffice = oItem.iParentItemId == oItem.iItemId;
                Token.lstItems.Add(oItem);
            }
            return true;
        }

        /// <summary>True where the database holds no orphan: every reservation line and extra belongs to an order.</summary>
        public bool CheckIntegrity_Fast(CInfoToken Token)
        {
            return ExecuteIntScalar("SELECT count(*) FROM Reservations R WHERE NOT EXISTS (SELECT 1 FROM Orders O WHERE O.iItemId = R.iItemId AND O.iOrderId = R.iOrderId)") +
                ExecuteIntScalar("SELECT count(*) FROM Adds A WHERE NOT EXISTS (SELECT 1 FROM Orders O WHERE O.iItemId = A.iItemId AND O.iOrderId = A.iOrderId)") == 0;
        }

        /// <summary>0 where the data are sound; 2 where there is an orphan line or two active lines hold the same room on the same night.</summary>
        public int CheckIntegrity(CInfoToken Token)
        {
            if (!CheckIntegrity_Fast(Token))
                return 2;
            int iOverlaps = ExecuteIntScalar("SELECT count(*) FROM Reservations R1 INNER JOIN Reservations R2 ON R2.iItemId = R1.iItemId AND R2.iRoomId = R1.iRoomId AND R2.iLineId > R1.iLineId " +
                "WHERE R1.iRoomId > 0 AND R1.iStatus = 1 AND R2.iStatus = 1 AND R1.iLineType = 0 AND R2.iLineType = 0 AND R2.dtStart <= R1.dtEnd AND R2.dtEnd >= R1.dtStart");
            return iOverlaps > 0 ? 2 : 0;
        }
        #endregion

        #region Greetings and notices
        /// <summary>True where the property sends some greeting (Items.bGreet_n / bGreetSMS_n).</summary>
        public bool HasGreetings(bool bHeadOffice, short iItemId, DateTime dtDate)
        {
            string sFlags = "";
            for (int i = 0; i < 8; i++)
                sFlags += (i > 0 ? " + " : "") + "isnull(bGreet_" + i.ToString() + ", 0) + isnull(bGreetSMS_" + i.ToString() + ", 0)";
            return ExecuteIntScalar("SELECT count(*) FROM Items WHERE iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND " + sFlags + " > 0") > 0;
        }

        /// <summary>True where some greeting of some property is off.</summary>
        public bool IsSomeGreetingFlagsOf()
        {
            string sOff = "";
            for (int i = 0; i < 8; i++)
                sOff += (i > 0 ? " OR " : "") + "isnull(bGreet_" + i.ToString() + ", 0) = 0";
            return ExecuteIntScalar("SELECT count(*) FROM Items WHERE " + sOff) > 0;
        }

        /// <summary>Marks the free text mail as handled (sent or cancelled), so that it is not offered again.</summary>
        public bool UpdFreeTextMailFlag(bool bDone)
        {
            return SetParam("bFreeTextMailDone", bDone.ToString());
        }

        /// <summary>The property's free text mail (ParamsLong): its subject, text, attached file and picture.</summary>
        public void FreeTextMail(short iItemId, ref string sSubject, ref string sText, ref string sAttachFile, ref string sPicFile)
        {
            sSubject = GetParamLong(iItemId, "sFreeTextMail_Subject");
            sText = GetParamLong(iItemId, "sFreeTextMail_Text");
            sAttachFile = GetParamLong(iItemId, "sFreeTextMail_AttachFile");
            sPicFile = GetParamLong(iItemId, "sFreeTextMail_PicFile");
        }

        private string JumpingNotices(bool bHeadOffice, short iItemId, DateTime dtNow)
        {
            return "FROM Notices N WHERE N.iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND isnull(N.bJumping, 0) = 1 AND datediff(d, N.dtDate, '" + dtNow.ToString("yyyy-MM-dd") +
                "') = 0 AND N.sTime = '" + dtNow.ToString("HH:mm") + "'";
        }

        /// <summary>True where a notice pops up at dtNow's minute.</summary>
        public bool bHasJumpingNotice(bool bHeadOffice, short iItemId, DateTime dtNow)
        {
            return ExecuteIntScalar("SELECT count(*) " + JumpingNotices(bHeadOffice, iItemId, dtNow)) > 0;
        }

        /// <summary>The notices that pop up at dtNow's minute (iItemId, iNoticeId, sTime, sText, iOrderId, iOrderType, iClientId).</summary>
        public DataSet dsJumpingNotice(bool bHeadOffice, short iItemId, DateTime dtNow)
        {
            return ds("SELECT N.iItemId, N.iNoticeId, N.sTime, isnull(N.sNotice, '') AS sText, isnull(N.iOrderId, 0) AS iOrderId, isnull(N.iOrderType, 0) AS iOrderType, isnull(N.iClientId, 0) AS iClientId " +
                JumpingNotices(bHeadOffice, iItemId, dtNow) + " ORDER BY N.iNoticeId");
        }
        #endregion
    
        #region Orders found
        /// <summary>The orders that a WHERE filter on Orders O finds, as the XML of the orders report (sRptName, sRptTitle, then a Table a line).</summary>
        private string xmlOrders(string sRptName, string sRptTitle, string sWhere)
        {
            DataSet dsOrders = ds("SELECT O.iItemId, O.iOrderId, O.iLineType, O.iStatus, O.iClientId, isnull(C.sFullName, '') AS sFullName, O.dtCreated, " +
                "min(R.dtStart) AS dtStart, dateadd(d, 1, max(R.dtEnd)) AS dtCheckOut, count(R.iLineId) AS iRooms, O.iCurrency, O.cPrice, isnull(O.sAgentOrderId, '') AS sAgentOrderId " +
                "FROM Orders O LEFT JOIN Reservations R ON R.iItemId = O.iItemId AND R.iOrderId = O.iOrderId AND R.iLineType = O.iLineType AND R.iStatus = 1 " +
                "LEFT JOIN Items I ON I.iItemId = O.iItemId " +
                "LEFT JOIN Clients C ON C.iClientId = O.iClientId AND C.iItemId = CASE WHEN isnull(I.iParentItemId, 0) > 0 THEN I.iParentItemId ELSE O.iItemId END " +
                "WHERE " + sWhere + " GROUP BY O.iItemId, O.iOrderId, O.iLineType, O.iStatus, O.iClientId, C.sFullName, O.dtCreated, O.iCurrency, O.cPrice, O.sAgentOrderId ORDER BY O.iItemId, O.iOrderId");
            if (dsOrders == null)
                return "";
            return dsOrders.GetXml().Replace("<NewDataSet>", "<NewDataSet><sRptName>" + CStr.ParseXmlCompitible(sRptName) + "</sRptName><sRptTitle>" +
                CStr.ParseXmlCompitible(sRptTitle) + "</sRptTitle>");
        }

        /// <summary>The order iOrderId of the property (of the properties under it at the head office), of one line type unless All.</summary>
        public string xmlOrdersRpt(bool bHeadOffice, short iItemId, short iInvoiceItemId, string sRptName, string sRptTitle, int iOrderId, int iStatus, eOrderLineType_t eLineType)
        {
            return xmlOrders(sRptName, sRptTitle, "O.iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND O.iOrderId = " + iOrderId.ToString() +
                (eLineType != eOrderLineType_t.All ? " AND O.iLineType = " + ((int)eLineType).ToString() : ""));
        }

        /// <summary>The orders whose lines a coupon with serial number sSerialNum paid (of coupon type iCouponType where it is not 0).</summary>
        public string xmlOrdersRpt(bool bHeadOffice, short iItemId, string sRptName, string sRptTitle, short iCouponItemId, short iCouponType, string sSerialNum)
        {
            return xmlOrders(sRptName, sRptTitle, "O.iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND EXISTS (SELECT 1 FROM Reservations R2 INNER JOIN ResLinesLines RL ON RL.iItemId = R2.iItemId AND RL.iReservationLineId = R2.iLineId " +
                "INNER JOIN CouponLines CL ON CL.iCouponInternalKey = RL.iCouponInvoiceId WHERE R2.iItemId = O.iItemId AND R2.iOrderId = O.iOrderId AND CL.sCouponNo = '" + (sSerialNum ?? "").Replace("'", "''") + "'" +
                (iCouponType != 0 ? " AND CL.iCouponId = " + iCouponType.ToString() : "") + ")");
        }

        /// <summary>The orders of the property whose price is cPrice.</summary>
        public string xmlOrdersRpt(bool bHeadOffice, short iItemId, string sRptName, string sRptTitle, decimal cPrice)
        {
            return xmlOrders(sRptName, sRptTitle, "O.iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND O.cPrice = " + cPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>The orders that an agent (a booking channel) booked under its own order number sAgentOrderId.</summary>
        public string xmlOrdersRpt_BysAgentOrderId(bool bHeadOffice, short iItemId, string sRptName, string sRptTitle, string sAgentOrderId)
        {
            return xmlOrders(sRptName, sRptTitle, "O.iItemId IN " + ItemsIn(bHeadOffice, iItemId) + " AND O.sAgentOrderId = '" + (sAgentOrderId ?? "").Trim().Replace("'", "''") + "'");
        }
        #endregion

        #region Mailing queue, screens, station
        /// <summary>Takes the next mails of the property out of the queue (tmpMailingList): those of the first kind still waiting, at most 50
        /// (iItemId, iId, sEmailAdd, sFullName, iEmailType, iLang, and iEntityId: the room type of a welcome, the agent of a goodbye); null where none waits.</summary>
        public DataSet GetNextEmailDetailsBulk(short iItemId)
        {
            int iEmailType = ExecuteIntScalar("SELECT isnull(min(iEmailType), -1) FROM tmpMailingList WHERE iItemId = " + iItemId.ToString() + " AND isnull(bSend, 0) = 0");
            if (iEmailType < 0)
                return null;
            string sWhere = "iItemId = " + iItemId.ToString() + " AND iEmailType = " + iEmailType.ToString() + " AND isnull(bSend, 0) = 0 AND iLineId IN " +
                "(SELECT TOP 50 iLineId FROM tmpMailingList WHERE iItemId = " + iItemId.ToString() + " AND iEmailType = " + iEmailType.ToString() + " AND isnull(bSend, 0) = 0 ORDER BY iLineId)";
            DataSet dsMails = ds("SELECT iLineId, iItemId, iId, sEmailAdd, sFullName, iEmailType, isnull(iLang, 0) AS iLang, " +
                "CASE iEmailType WHEN 0 THEN isnull(iSubItemId, 0) WHEN 1 THEN isnull(iAgentId, 0) ELSE iId END AS iEntityId FROM tmpMailingList WHERE " + sWhere);
            if (dsMails != null)
                ExecuteSQL("UPDATE tmpMailingList SET bSend = 1 WHERE " + sWhere);
            return dsMails;
        }

        /// <summary>The captions of the page's buttons (value="..." of an input of type button or submit) translated (Dictionary) in eLang, each looked up as sPrefix + caption.</summary>
        public string TranslateSpecialButtons(string sPrefix, string sHtml, eLang_t eLang)
        {
            return Regex.Replace(sHtml ?? "", @"(<input\b[^>]*\btype\s*=\s*[""']?(?:button|submit)[^>]*\bvalue\s*=\s*"")([^""]*)("")", m =>
                m.Groups[1].Value + Translate(sPrefix + m.Groups[2].Value, eLang) + m.Groups[3].Value, RegexOptions.IgnoreCase);
        }

        /// <summary>What the station tells the maker of its use: its property, database version, and how many clients, orders and lines it holds, with its last order.</summary>
        public string Spy(short iItemId)
        {
            return "iItemId=" + iItemId.ToString() + ";iDBVer=" + (GetParam("iDBVer") ?? "") + ";iClients=" + ExecuteIntScalar("SELECT count(*) FROM Clients").ToString() +
                ";iOrders=" + ExecuteIntScalar("SELECT count(*) FROM Orders").ToString() + ";iReservations=" + ExecuteIntScalar("SELECT count(*) FROM Reservations").ToString() +
                ";dtLastOrder=" + (ExecuteScaler("SELECT max(dtCreated) FROM Orders") ?? "");
        }

        /// <summary>Copies the rooms' names (tblSIRoomsNames) into the room calendar's work table.</summary>
        public bool Refresh_tmpTblSIRoomsNames()
        {
            return ExecuteSQL("DELETE FROM tmpTblSIRoomsNames") &&
                ExecuteSQL("INSERT INTO tmpTblSIRoomsNames (iItemId, iSubItemId, iRoomId, sRoomName) SELECT iItemId, iSubItemId, iRoomId, sRoomName FROM tblSIRoomsNames");
        }

        /// <summary>Puts back the settings that a blank database holds (after EmptyDB): the station's language, database version and the first invoice numbers.</summary>
        public bool FillBlank()
        {
            bool bRes = true;
            string[,] aDefaults = new string[,] { { "iDBVer", "30" }, { "iLang", "0" }, { "dtLastSysTblsRepl", "01/01/2000" },
                { "FirstInvoiceType_0", "8001" }, { "FirstInvoiceType_1", "9001" }, { "FirstInvoiceType_2", "7001" }, { "FirstInvoiceType_3", "6001" } };
            for (int i = 0; i < aDefaults.GetLength(0); i++)
                if (string.IsNullOrEmpty(GetParam(aDefaults[i, 0])))
                    bRes &= SetParam(aDefaults[i, 0], aDefaults[i, 1]);
            return bRes;
        }
        #endregion
    }
}
