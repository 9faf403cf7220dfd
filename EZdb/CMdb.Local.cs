using System;
using System.Data;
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
            return ds("SELECT iItemId, iSubItemId, sName, iQty, iStandardPersons, iItemBranchId FROM SubItems WHERE iItemId IN " + ItemsIn(bHeadOffice, iItemId) +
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
        /// <summary>The active clients of the parent property whose name, phone, ID or e-mail holds sLikeExpr (iClientId, sFullName, sTel1), by name.</summary>
        public DataSet dsClientList(short iParentItemId, string sLikeExpr)
        {
            string sLike = "'%" + (sLikeExpr ?? "").Trim().Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "%'";
            return ds("SELECT iClientId, sFullName, sTel1 FROM Clients WHERE iItemId = " + iParentItemId.ToString() + " AND isnull(bActive, 1) = 1 AND " +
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
        /// <summary>True where the database file is sound.</summary>
        public bool Verify()
        {
            try
            {
                return ExecuteScaler("PRAGMA integrity_check", true) == "ok";
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.Verify", ex);
                return false;
            }
        }

        /// <summary>Rebuilds the indexes, then verifies the file again.</summary>
        public bool Repair()
        {
            return ExecuteSQL("REINDEX") && Verify();
        }

        /// <summary>Gives the free pages of the file back.</summary>
        public bool Shrink()
        {
            return ExecuteSQL("VACUUM");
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
            DataSet dsItems = ds("SELECT iItemId, iParentItemId, sName FROM Items ORDER BY iItemId");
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
    }
}
