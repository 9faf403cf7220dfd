using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using EZdb;

namespace EZCommon.Cash_Interface
{
    /// <summary>
    /// A table of the cache: its rows (from sFrom, a table or a SELECT) as T, whose fields take the columns of their names.
    /// Get(iItemId, iKey) is the row of that key (sKey), or an empty row (all zero) where there is none; Get(iItemId, dtDate) the rows of that day
    /// (sDayFilter, with @dtStart and @dtEnd).
    /// </summary>
    public class CCash_Table<T> : BCCash_Table where T : new()
    {
        protected CMdb _mdb;
        private string _sFrom;
        private string _sKey;
        private string _sDayFilter;
        private Dictionary<string, DataTable> _dicRead = new Dictionary<string, DataTable>();

        public CCash_Table(CMdb a_mdb, string sFrom, string sKey, string sDayFilter)
        {
            _mdb = a_mdb;
            _sFrom = sFrom;
            _sKey = sKey;
            _sDayFilter = sDayFilter;
        }

        public List<T> Get(short iItemId)
        {
            return Rows("iItemId = " + iItemId.ToString());
        }

        public T Get(short iItemId, int iKey)
        {
            List<T> lst = Rows("iItemId = " + iItemId.ToString() + " AND " + _sKey + " = " + iKey.ToString());
            return lst.Count > 0 ? lst[0] : new T();
        }

        public List<T> Get(short iItemId, DateTime dtDate)
        {
            return Rows("iItemId = " + iItemId.ToString() + " AND " + _sDayFilter
                .Replace("@dtStart", dtDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                .Replace("@dtEnd", dtDate.Date.AddDays(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
        }

        /// <summary>The rows of the days dtStart to dtEnd (sDayFilter).</summary>
        public List<T> Get(short iItemId, DateTime dtStart, DateTime dtEnd)
        {
            return Rows("iItemId = " + iItemId.ToString() + " AND " + _sDayFilter
                .Replace("@dtStart", dtStart.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                .Replace("@dtEnd", dtEnd.Date.AddDays(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
        }

        /// <summary>Forgets the rows kept of iItemId: the next call reads them again.</summary>
        public override void Clear(short iItemId)
        {
            List<string> lstSQL = new List<string>(_dicRead.Keys);
            foreach (string sSQL in lstSQL)
                if (sSQL.Contains("iItemId = " + iItemId.ToString() + " ") || sSQL.EndsWith("iItemId = " + iItemId.ToString()))
                    _dicRead.Remove(sSQL);
        }

        /// <summary>A row of the table changed (an activity's timing): the rows read so far are read again.</summary>
        public void MarkDirty(short iItemId, int iKey, short iIndex, DateTime dtDate)
        {
            _dicRead.Clear();
        }

        protected List<T> Rows(string sWhere)
        {
            string sSQL = "SELECT * FROM " + _sFrom + " WHERE " + sWhere;
            DataTable tbl;
            if (!bTrustCash || !_dicRead.TryGetValue(sSQL, out tbl))
            {
                DataSet dsRows = _mdb.ds(sSQL);
                tbl = dsRows == null ? new DataTable() : dsRows.Tables[0];
                if (bTrustCash)
                    _dicRead[sSQL] = tbl;
            }
            List<T> lst = new List<T>();
            foreach (DataRow dr in tbl.Rows)
            {
                T Row = new T();
                foreach (FieldInfo fi in typeof(T).GetFields())
                    if (tbl.Columns.Contains(fi.Name) && !dr.IsNull(fi.Name))
                        fi.SetValue(Row, Convert.ChangeType(dr[fi.Name], fi.FieldType, CultureInfo.InvariantCulture));
                lst.Add(Row);
            }
            return lst;
        }
    }
}
