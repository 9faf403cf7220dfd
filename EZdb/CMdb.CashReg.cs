using System;
using EZCommon;

namespace EZdb
{
    // The members that the cash register's slips, the coupons and the import call (issue 8)
    public partial class CMdb
    {
        /// <summary>The name of the property (Items.sName); "" where there is none.</summary>
        public string ItemName(short iItemId)
        {
            return ExecuteScaler("SELECT sName FROM Items WHERE iItemId = " + iItemId.ToString()) ?? "";
        }

        /// <summary>The client's full name; "" where there is none.</summary>
        public string sClientName(short iItemId, int iClientId)
        {
            return ExecuteScaler("SELECT sFullName FROM Clients WHERE iClientId = " + iClientId.ToString()) ?? "";
        }

        /// <summary>The client of the order; 0 where there is none.</summary>
        public int iClientIdByOrderId(short iItemId, int iOrderId, eOrderLineType_t eLineType)
        {
            return ExecuteIntScalar("SELECT iClientId FROM Orders WHERE iItemId = " + iItemId.ToString() + " AND iOrderId = " + iOrderId.ToString() + " AND iLineType = " + ((int)eLineType).ToString());
        }

        /// <summary>The clerk's (user's) full name, else the user name; "" where there is none.</summary>
        public string sClerkName2(CItem Item, short iUserId)
        {
            return ExecuteScaler("SELECT CASE WHEN isnull(sFullName, '') = '' THEN sUserName ELSE sFullName END FROM Users WHERE iUserId = " + iUserId.ToString()) ?? "";
        }

        /// <summary>A long setting of a property in a language: Hebrew's under sParam, another language's under sParam + "_" + its number.</summary>
        public string GetParamLong(short iItemId, string sParam, eLang_t eLang)
        {
            return GetParamLong(iItemId, eLang == eLang_t.Heb ? sParam : sParam + "_" + ((int)eLang).ToString());
        }

        /// <summary>The client's row of Clients (with its language, iLang); an empty table where there is none.</summary>
        public System.Data.DataSet dsClientDetails(short iItemId, int iClientId)
        {
            return ds("SELECT * FROM Clients WHERE iClientId = " + iClientId.ToString());
        }
    }
}
