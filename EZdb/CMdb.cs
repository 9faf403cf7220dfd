using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using EZCommon;
using EZMisc;

namespace EZdb
{
    /// <summary>
    /// The station's local database (Token.sMdbPath): queries, the Params/ParamsLong settings,
    /// the named queries of Token.sQueriesDir, messages and translations.
    /// A query that fails is logged and answers false, null or 0.
    /// </summary>
    public partial class CMdb : IDisposable
    {
        private CInfoToken _Token;
        private string _sLogFilePath;
        private SqlCeConnection _Conn;
        private bool _bKeepConnOpen;

        public CMdb(CInfoToken a_Token, string sLogFilePath)
        {
            _Token = a_Token;
            _sLogFilePath = sLogFilePath;
            // The connection is made once here and opened by each call; the backslash path from
            // the token is first turned into the machine's own.
            _Conn = new SqlCeConnection("Data Source=" + LocalPath(_Token.sMdbPath));
        }

        /// <summary>While true, the connection stays open between the calls (a batch of statements).</summary>
        public bool bKeepConnOpen
        {
            get { return _bKeepConnOpen; }
            set
            {
                _bKeepConnOpen = value;
                // Turning the flag off closes the connection at once, so a batch ends with nothing
                // held open.
                if (!value) Close();
            }
        }

        /// <summary>The program builds its paths with backslashes; here they are the machine's own.</summary>
        private static string LocalPath(string sPath)
        {
            // On Windows the path is left as is; elsewhere "Data\ez.sdf" becomes "Data/ez.sdf".
            return Path.DirectorySeparatorChar == '\\' ? sPath : sPath.Replace('\\', Path.DirectorySeparatorChar);
        }

        private void Open()
        {
            // A connection kept open for a batch is reused, not opened again.
            if (_Conn.State != ConnectionState.Open)
                _Conn.Open();
        }

        private void Close()
        {
            // Every call closes in its finally; while bKeepConnOpen is set, that close is skipped.
            if (!_bKeepConnOpen && _Conn.State != ConnectionState.Closed)
                _Conn.Close();
        }

        private SqlCeCommand Command(string sSQL, EzSqlParam[] aParams)
        {
            SqlCeCommand cmd = new SqlCeCommand(sSQL, _Conn);
            // A null array adds no parameters; each name must match an @name in the statement's
            // text.
            for (int i = 0; aParams != null && i < aParams.Length; i++)
                cmd.Parameters.Add(aParams[i].sName, aParams[i].eType).Value = aParams[i].oValue;
            return cmd;
        }

        public DataSet ds(string sSQL)
        {
            return Fill(sSQL, null);
        }

        public DataSet Fill(string sSQL, EzSqlParam[] aParams)
        {
            try
            {
                Open();
                DataSet dsRes = new DataSet();
                new SqlCeDataAdapter(Command(sSQL, aParams)).Fill(dsRes);
                return dsRes;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.ds " + sSQL, ex);
                // Callers get null, not an empty DataSet, and must test for it before reading
                // Tables[0].
                return null;
            }
            finally { Close(); }
        }

        public bool ExecuteSQL(string sSQL)
        {
            return ExecuteNonQuery(sSQL);
        }

        public bool ExecuteNonQuery(string sSQL, params EzSqlParam[] aParams)
        {
            try
            {
                Open();
                Command(sSQL, aParams).ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.ExecuteSQL " + sSQL, ex);
                return false;
            }
            finally { Close(); }
        }

        /// <summary>The first column of the first row as text; null where there is no row or no value.</summary>
        public string ExecuteScaler(string sSQL)
        {
            return ExecuteScaler(sSQL, false);
        }

        public string ExecuteScaler(string sSQL, bool bThrowErr)
        {
            try
            {
                Open();
                object o = Command(sSQL, null).ExecuteScalar();
                // No row and a NULL both give null; a date comes back as "yyyy-MM-dd HH:mm:ss"
                // text, other values in the invariant culture.
                return (o == null || o == DBNull.Value) ? null : ParamValue(o);
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.ExecuteScaler " + sSQL, ex);
                // The error is logged before it is rethrown, and the finally still closes the
                // connection.
                if (bThrowErr) throw;
                return null;
            }
            finally { Close(); }
        }

        public int ExecuteIntScalar(string sSQL)
        {
            try
            {
                string s = ExecuteScaler(sSQL);
                // Read through decimal so that "12.0" passes; Convert.ToInt32 then rounds half to
                // even: "12.5" gives 12, "13.5" gives 14. No value gives 0.
                return string.IsNullOrEmpty(s) ? 0 : Convert.ToInt32(Convert.ToDecimal(s, CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.ExecuteIntScalar " + sSQL, ex);
                return 0;
            }
        }

        /// <summary>The named query: the file of that name in Token.sQueriesDir (several statements split by '~').</summary>
        public string SQLQuery(string sName)
        {
            try
            {
                // sName is a file name relative to the queries folder; a missing file is logged
                // and gives "", which splits into one empty statement.
                return File.ReadAllText(Path.Combine(LocalPath(_Token.sQueriesDir), sName));
            }
            catch (Exception ex)
            {
                CLogger.LogErr("CMdb.SQLQuery " + sName, ex);
                return "";
            }
        }

        /// <summary>Takes the comments (-- to the end of the line, /* ... */) out of a query.</summary>
        public string RemoveRemarks(string sSQL)
        {
            sSQL = Regex.Replace(sSQL, @"/\*.*?\*/", " ", RegexOptions.Singleline);
            return Regex.Replace(sSQL, @"--[^\r\n]*", "");
        }

        #region Params
        private static string ParamValue(object oValue)
        {
            // The same text format that GetdtParam parses back with the invariant culture.
            if (oValue is DateTime) return ((DateTime)oValue).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(oValue, CultureInfo.InvariantCulture);
        }

        /// <summary>A setting of the station (Params, iItemId 0); null where it is not set.</summary>
        public string GetParam(string sParam)
        {
            return GetParam(0, sParam);
        }

        public string GetParam(short iItemId, string sParam)
        {
            // A quote in the name is doubled, as an SQL string literal needs.
            return ExecuteScaler("SELECT sValue FROM Params WHERE iItemId = " + iItemId.ToString() + " AND sParam = '" + sParam.Replace("'", "''") + "'");
        }

        public bool SetParam(string sParam, object oValue)
        {
            return SetParam(0, sParam, oValue);
        }

        public bool SetParam(short iItemId, string sParam, object oValue)
        {
            return SetParam("Params", iItemId, sParam, ParamValue(oValue));
        }

        private bool SetParam(string sTable, short iItemId, string sParam, string sValue)
        {
            EzSqlParam[] aParams = new EzSqlParam[] {
                new EzSqlParam(SqlDbType.SmallInt, iItemId, "@iItemId"),
                new EzSqlParam(SqlDbType.NVarChar, sParam, "@sParam"),
                new EzSqlParam(SqlDbType.NText, sValue, "@sValue") };
            // The row is updated where it exists and inserted otherwise; a count that fails
            // answers 0 and leads to the insert.
            if (ExecuteIntScalar("SELECT count(*) FROM " + sTable + " WHERE iItemId = " + iItemId.ToString() + " AND sParam = '" + sParam.Replace("'", "''") + "'") > 0)
                return ExecuteNonQuery("UPDATE " + sTable + " SET sValue = @sValue WHERE iItemId = @iItemId AND sParam = @sParam", aParams);
            return ExecuteNonQuery("INSERT INTO " + sTable + " (iItemId, sParam, sValue) VALUES (@iItemId, @sParam, @sValue)", aParams);
        }

        /// <summary>A date setting; 2000-01-01 where it is not set or is no date.</summary>
        public DateTime GetdtParam(string sParam)
        {
            return GetdtParam(0, sParam);
        }

        public DateTime GetdtParam(short iItemId, string sParam)
        {
            string s = GetParam(iItemId, sParam);
            DateTime dtValue;
            if (s != null && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
                return dtValue;
            return CMisc.dt20000101();
        }

        /// <summary>A long setting of a property (ParamsLong); "" where it is not set.</summary>
        public string GetParamLong(short iItemId, string sParam)
        {
            // A null from a missing row or a failed query becomes "".
            return ExecuteScaler("SELECT sValue FROM ParamsLong WHERE iItemId = " + iItemId.ToString() + " AND sParam = '" + sParam.Replace("'", "''") + "'") ?? "";
        }

        public bool SetParamLong(short iItemId, string sParam, string sValue)
        {
            return SetParam("ParamsLong", iItemId, sParam, sValue);
        }
        #endregion

        /// <summary>Message number iMsgId in that language (Msgs), else in English; "Msg iMsgId" where the table lacks it.</summary>
        public string Msg(int iMsgId, eLang_t eLang)
        {
            // Tries the requested language, then English, then a placeholder such as "Msg 42".
            return ExecuteScaler("SELECT sMsg FROM Msgs WHERE iMsgId = " + iMsgId.ToString() + " AND iLang = " + ((int)eLang).ToString())
                ?? ExecuteScaler("SELECT sMsg FROM Msgs WHERE iMsgId = " + iMsgId.ToString() + " AND iLang = " + ((int)eLang_t.English).ToString())
                ?? "Msg " + iMsgId.ToString();
        }

        /// <summary>A word in that language (Dictionary); the key itself where the table lacks it.</summary>
        public string Translate(string sKey, eLang_t eLang)
        {
            // A null key is looked up as "" and is answered as null where no row matches.
            return ExecuteScaler("SELECT sValue FROM Dictionary WHERE sKey = '" + (sKey ?? "").Replace("'", "''") + "' AND iLang = " + ((int)eLang).ToString())
                ?? sKey;
        }

        public int CountItems()
        {
            return ExecuteIntScalar("SELECT count(*) FROM Items");
        }

        public void Dispose()
        {
            // The flag is cleared first; otherwise Close would leave the connection open.
            _bKeepConnOpen = false;
            Close();
            _Conn.Dispose();
        }
    }
}
