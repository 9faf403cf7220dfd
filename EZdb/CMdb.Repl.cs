using System;
using System.Collections.Generic;
using System.Data;
using EZCommon;

namespace EZdb
{
    public partial class CMdb
    {
        /// <summary>The property (item) iItemId as Items holds it; null where there is no such row.</summary>
        public CItem GetItem(short iItemId)
        {
            DataSet dsItem = ds("SELECT * FROM Items WHERE iItemId = " + iItemId.ToString());
            if (dsItem == null || dsItem.Tables[0].Rows.Count == 0)
                return null;
            DataRow dr = dsItem.Tables[0].Rows[0];
            CItem Item = new CItem();
            Item.iItemId = iItemId;
            Item.iParentItemId = Convert.ToInt16(dr["iParentItemId"]);
            Item.iInvoiceItemId = dr.IsNull("iInvoiceItemId") ? iItemId : Convert.ToInt16(dr["iInvoiceItemId"]);
            Item.sName = dr["sName"].ToString();
            return Item;
        }

        /// <summary>A long setting of a property in a language: that of the station's language is the plain one; another's is kept as "sParam;iLang".</summary>
        public string GetParamLong(short iItemId, string sParam, eLang_t eLang)
        {
            return GetParamLong(iItemId, eLang == _Token.eLang ? sParam : sParam + ";" + ((int)eLang).ToString());
        }

        /// <summary>
        /// Writes a row of sTable: its first iKeys columns (of sCols, split by ',') key it; updated where such a row
        /// is there, else inserted.
        /// </summary>
        public bool InsUpdRow(string sTable, int iKeys, string sCols, params object[] aValues)
        {
            string[] asCols = sCols.Split(',');
            List<EzSqlParam> lstParams = new List<EzSqlParam>();
            List<string> lstWhere = new List<string>();
            List<string> lstSet = new List<string>();
            for (int i = 0; i < asCols.Length; i++)
            {
                lstParams.Add(new EzSqlParam(SqlDbType.Variant, aValues[i] ?? DBNull.Value, "@" + asCols[i]));
                (i < iKeys ? lstWhere : lstSet).Add(asCols[i] + " = @" + asCols[i]);
            }
            string sWhere = " WHERE " + string.Join(" AND ", lstWhere.ToArray());
            DataSet dsFound = Fill("SELECT count(*) FROM " + sTable + sWhere, lstParams.ToArray());
            if (dsFound == null)
                return false;
            if (Convert.ToInt32(dsFound.Tables[0].Rows[0][0]) == 0)
                return ExecuteNonQuery("INSERT INTO " + sTable + " (" + sCols.Replace(",", ", ") + ") VALUES (@" + string.Join(", @", asCols) + ")", lstParams.ToArray());
            return lstSet.Count == 0 || ExecuteNonQuery("UPDATE " + sTable + " SET " + string.Join(", ", lstSet.ToArray()) + sWhere, lstParams.ToArray());
        }
    }
}
