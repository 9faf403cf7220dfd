// Stand-in for EZdb.CWebService, the client of the maker's online service, which can't be had here.
// In-process, no network: the calls that store rows keep them in the stand-in's own store, one for the whole process.
using System;
using System.Data;
using System.Globalization;
using EZCommon;
using EZMisc;

namespace EZdb
{
    public class CWebService
    {
        private static readonly object _oLock = new object();
        private static readonly DataSet _dsStore = new DataSet("Service");

        private CInfoToken _Token;

        public CWebService(CInfoToken a_Token)
        {
            _Token = a_Token;
        }

        #region the store
        /// <summary>
        /// Inserts or updates the row of sTable whose first iKeys columns (of sCols, split by ',') hold those values;
        /// answers the last key's value where it is a number, else 1.
        /// </summary>
        private static int Put(string sTable, int iKeys, string sCols, params object[] aValues)
        {
            string[] asCols = sCols.Split(',');
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTable] ?? _dsStore.Tables.Add(sTable);
                if (!tbl.Columns.Contains("dtRepl"))
                    tbl.Columns.Add("dtRepl", typeof(DateTime));
                for (int i = 0; i < asCols.Length; i++)
                    if (!tbl.Columns.Contains(asCols[i]))
                        tbl.Columns.Add(asCols[i], aValues[i] == null || aValues[i] == DBNull.Value ? typeof(string) : aValues[i].GetType());
                DataRow dr = null;
                foreach (DataRow drRow in tbl.Rows)
                    if (Same(drRow, asCols, aValues, iKeys))
                        dr = drRow;
                if (dr == null)
                {
                    dr = tbl.NewRow();
                    tbl.Rows.Add(dr);
                }
                for (int i = 0; i < asCols.Length; i++)
                    dr[asCols[i]] = aValues[i] ?? DBNull.Value;
                dr["dtRepl"] = dt.Now();
                object oKey = aValues[iKeys - 1];
                return (oKey is int || oKey is short) ? Convert.ToInt32(oKey) : 1;
            }
        }

        private static bool Same(DataRow dr, string[] asCols, object[] aValues, int iKeys)
        {
            for (int i = 0; i < iKeys; i++)
                if (!dr.Table.Columns.Contains(asCols[i]) ||
                    Convert.ToString(dr[asCols[i]], CultureInfo.InvariantCulture) != Convert.ToString(aValues[i], CultureInfo.InvariantCulture))
                    return false;
            return true;
        }

        /// <summary>The greatest value of sCol in the rows of sTable of iItemId; 0 where there is none.</summary>
        private static int Max(string sTable, string sCol, short iItemId)
        {
            int iMax = 0;
            lock (_oLock)
            {
                DataTable tbl = _dsStore.Tables[sTable];
                for (int i = 0; tbl != null && i < tbl.Rows.Count; i++)
                    if (Convert.ToString(tbl.Rows[i]["iItemId"], CultureInfo.InvariantCulture) == iItemId.ToString() && !tbl.Rows[i].IsNull(sCol))
                        iMax = Math.Max(iMax, Convert.ToInt32(tbl.Rows[i][sCol]));
            }
            return iMax;
        }
        #endregion

        #region boards: currencies, price levels by dates, the workers' shifts (a new line takes the next number)
        public int InsUpdCurrency(short iItemId, short iCurrencyId, string sShortDesc, string sCountryName, string sCurrencySymbol)
        {
            if (iCurrencyId == 0)
                iCurrencyId = (short)Math.Max(11, Max("Currencies", "iCurrencyId", iItemId) + 1);
            return Put("Currencies", 2, "iItemId,iCurrencyId,sShortDesc,sCountryName,sCurrencySymbol", iItemId, iCurrencyId, sShortDesc, sCountryName, sCurrencySymbol);
        }

        public int InsUpdPriceLevels_BetweenDates(short iItemId, int iLineId, short iPriceLevel, DateTime dtStart, DateTime dtEnd, bool bActive)
        {
            if (iLineId == 0)
                iLineId = Max("PriceLevels_BetweenDates", "iLineId", iItemId) + 1;
            return Put("PriceLevels_BetweenDates", 2, "iItemId,iLineId,iPriceLevel,dtStart,dtEnd,bActive", iItemId, iLineId, iPriceLevel, dtStart, dtEnd, bActive);
        }

        public int InsUpdWorkersScheduler(short iItemId, int iLineId, int iWorkerId, bool bActive, DateTime dtStart, DateTime dtEnd)
        {
            if (iLineId == 0)
                iLineId = Max("WorkersScheduler", "iLineId", iItemId) + 1;
            return Put("WorkersScheduler", 2, "iItemId,iLineId,iWorkerId,bActive,dtStart,dtEnd", iItemId, iLineId, iWorkerId, bActive, dtStart, dtEnd);
        }
        #endregion
    }
}
