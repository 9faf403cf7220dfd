// Stand-in for System.Data.SqlServerCe (SQL Server Compact): rewrites the T-SQL forms that the program sends
// into SQLite's, and holds the T-SQL functions that SQLite lacks (datediff, dateadd, CONVERT(.., 103)).
// Dates are kept as text: 'yyyy-MM-dd' for a day, 'yyyy-MM-dd HH:mm:ss' for a moment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class CTSql
    {
        private static readonly CultureInfo _Inv = CultureInfo.InvariantCulture;

        public static string ToSqlite(string sSql)
        {
            // Set the string literals and the comments aside, so that only the SQL itself is rewritten
            List<string> lstStrings = new List<string>();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < sSql.Length; i++)
            {
                char c = sSql[i];
                if (c == '\'')
                {
                    int j = i + 1;
                    while (j < sSql.Length)
                    {
                        if (sSql[j] == '\'' && j + 1 < sSql.Length && sSql[j + 1] == '\'') j += 2;
                        else if (sSql[j] == '\'') break;
                        else j++;
                    }
                    string sLit = sSql.Substring(i, Math.Min(j + 1, sSql.Length) - i);
                    if (sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n')
                        && (sb.Length == 1 || !(char.IsLetterOrDigit(sb[sb.Length - 2]) || sb[sb.Length - 2] == '_')))
                        sb.Length--; // N'...'
                    sb.Append('\u0001').Append(lstStrings.Count).Append('\u0001');
                    lstStrings.Add(NormalizeDateLiteral(sLit));
                    i = j;
                }
                else if ((c == '-' || c == '/') && i + 1 < sSql.Length && sSql[i + 1] == (c == '-' ? '-' : '*'))
                {
                    // a comment (-- to the end of the line, /* ... */) is set aside whole, apostrophes and all
                    int j = c == '-' ? sSql.IndexOf('\n', i) : sSql.IndexOf("*/", i + 2);
                    j = j < 0 ? sSql.Length : (c == '-' ? j : j + 2);
                    sb.Append('\u0002').Append(lstStrings.Count).Append('\u0002');
                    lstStrings.Add(sSql.Substring(i, j - i));
                    i = j - 1;
                }
                else sb.Append(c);
            }
            string s = sb.ToString();
            // getdate becomes local time as text to the whole second, whereas SQL Server's getdate
            // gives a datetime with fractions of a second.
            s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\blen\s*\(", "length(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\b(datediff|dateadd)\s*\(\s*(\w+)\s*,", "$1('$2',", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            // the identity's next value (CRptZResetList): SQLite keeps it in sqlite_sequence
            s = Regex.Replace(s, @"\bALTER\s+TABLE\s+(\w+)\s+ALTER\s+COLUMN\s+\w+\s+IDENTITY\s*\(\s*(\d+)\s*,\s*\d+\s*\)",
                "DELETE FROM sqlite_sequence WHERE name = '$1'; INSERT INTO sqlite_sequence (name, seq) VALUES ('$1', $2 - 1)", RegexOptions.IgnoreCase);
            // The IDENTITY rewrite just above stores seed - 1 so that SQLite's next row gets the
            // seed. The step is dropped, so new ids always rise by 1, unlike SQL Server Compact,
            // where the given step applies.
            s = RewriteConvert(s);
            s = RewriteStringPlus(s);
            s = RewriteTop(s);
            return Regex.Replace(s, "[\u0001\u0002](\\d+)[\u0001\u0002]", m => lstStrings[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>'2024-05-01 00:00:00' and the like are the day '2024-05-01', as the dates are kept.</summary>
        private static string NormalizeDateLiteral(string sLit)
        {
            Match m = Regex.Match(sLit, @"^'(\d{4}-\d{2}-\d{2})[ T]00:00(:00(\.0+)?)?'$");
            return m.Success ? "'" + m.Groups[1].Value + "'" : sLit;
        }

        /// <summary>CONVERT(type, x, 103) gives dd/MM/yyyy; CONVERT(type, x) is a CAST.</summary>
        private static string RewriteConvert(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bCONVERT\s*\(", RegexOptions.IgnoreCase)).Success)
            {
                int iOpen = m.Index + m.Length - 1;
                List<string> lstArgs = new List<string>();
                int iDepth = 0, iStart = iOpen + 1, iEnd = -1;
                for (int i = iOpen; i < s.Length && iEnd < 0; i++)
                {
                    if (s[i] == '(') iDepth++;
                    else if (s[i] == ')')
                    {
                        iDepth--;
                        if (iDepth == 0) { lstArgs.Add(s.Substring(iStart, i - iStart)); iEnd = i; }
                    }
                    else if (s[i] == ',' && iDepth == 1) { lstArgs.Add(s.Substring(iStart, i - iStart)); iStart = i + 1; }
                }
                if (iEnd < 0 || lstArgs.Count < 2) break;
                string sType = lstArgs[0].Trim().ToLowerInvariant();
                string sNew;
                // Style 103 here always formats the value as dd/MM/yyyy text, whatever the target
                // type. SQL Server instead uses 103 to parse text when the target is a date type.
                // A date or datetime target passes the value through unchanged rather than
                // converting it.
                if (lstArgs.Count > 2 && lstArgs[2].Trim() == "103") sNew = "convert103(" + lstArgs[1] + ")";
                else if (sType.StartsWith("int") || sType.StartsWith("smallint") || sType.StartsWith("bigint") || sType.StartsWith("bit")) sNew = "CAST(" + lstArgs[1] + " AS INTEGER)";
                else if (sType.StartsWith("money") || sType.StartsWith("decimal") || sType.StartsWith("float") || sType.StartsWith("numeric")) sNew = "CAST(" + lstArgs[1] + " AS REAL)";
                else if (sType.StartsWith("datetime") || sType.StartsWith("date")) sNew = "(" + lstArgs[1] + ")";
                else sNew = "CAST(" + lstArgs[1] + " AS TEXT)";
                s = s.Substring(0, m.Index) + sNew + s.Substring(iEnd + 1);
            }
            return s;
        }

        /// <summary>
        /// T-SQL joins strings with +, SQLite with ||: a + beside a string literal or a text column (named s..., as the
        /// program names them) joins strings.
        /// </summary>
        private static string RewriteStringPlus(string s)
        {
            const string sText = @"(?:\u0001\d+\u0001|\b(?:\w+\.)?s[A-Z]\w*\b(?!\s*\())";
            string sPrev;
            do
            {
                sPrev = s;
                s = Regex.Replace(s, "(" + sText + @")\s*\+", "$1 ||");
                s = Regex.Replace(s, @"\+(\s*" + sText + ")", "||$1");
            } while (s != sPrev);
            return s;
        }

        /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n, at the end of its (sub)query.</summary>
        private static string RewriteTop(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase)).Success)
            {
                int iDepth = 0, iEnd = s.Length;
                for (int i = m.Index + m.Length; i < s.Length; i++)
                {
                    if (s[i] == '(') iDepth++;
                    else if (s[i] == ')') { if (iDepth == 0) { iEnd = i; break; } iDepth--; }
                    else if (s[i] == ';' && iDepth == 0) { iEnd = i; break; }
                }
                string sHead = "SELECT" + m.Groups[1].Value + " ";
                s = s.Substring(0, m.Index) + sHead + s.Substring(m.Index + m.Length, iEnd - m.Index - m.Length)
                    + " LIMIT " + m.Groups[2].Value + s.Substring(iEnd);
            }
            return s;
        }

        public static string DateToSql(DateTime dtValue)
        {
            return dtValue.TimeOfDay == TimeSpan.Zero ? dtValue.ToString("yyyy-MM-dd", _Inv) : dtValue.ToString("yyyy-MM-dd HH:mm:ss", _Inv);
        }

        public static DateTime SqlToDate(object o)
        {
            if (o is DateTime) return (DateTime)o;
            string s = Convert.ToString(o, _Inv).Trim();
            DateTime dt;
            if (DateTime.TryParseExact(s, new string[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd" }, _Inv, DateTimeStyles.None, out dt))
                return dt;
            return DateTime.Parse(s, _Inv);
        }

        public static object ToSqliteValue(object o)
        {
            if (o == null || o == DBNull.Value) return DBNull.Value;
            if (o is DateTime) return DateToSql((DateTime)o);
            if (o is bool) return (bool)o ? 1 : 0;
            if (o is decimal) return Convert.ToDouble(o);
            if (o is Enum) return Convert.ToInt32(o);
            return o;
        }

        /// <summary>The .NET type SQL Server would give a column of this declared type; a computed column by its values.</summary>
        public static Type ClrType(string sDeclared, List<object[]> lstRows, int iCol)
        {
            if (sDeclared.StartsWith("bigint")) return typeof(long);
            if (sDeclared.StartsWith("smallint")) return typeof(short);
            if (sDeclared.StartsWith("tinyint")) return typeof(byte);
            if (sDeclared.StartsWith("int")) return typeof(int);
            if (sDeclared.StartsWith("bit")) return typeof(bool);
            if (sDeclared.StartsWith("money") || sDeclared.StartsWith("decimal") || sDeclared.StartsWith("numeric")) return typeof(decimal);
            // real maps to double here, whereas SQL Server reads a real column as a Single.
            if (sDeclared.StartsWith("float") || sDeclared.StartsWith("real") || sDeclared.StartsWith("double")) return typeof(double);
            if (sDeclared.StartsWith("datetime") || sDeclared == "date") return typeof(DateTime);
            if (sDeclared != "") return typeof(string);
            Type t = null;
            foreach (object[] a in lstRows)
            {
                object o = a[iCol];
                if (o == DBNull.Value) continue;
                Type tv = (o is long || o is int) ? typeof(int) : (o is double ? typeof(decimal) : o.GetType());
                if (t == null || t == tv) t = tv;
                else if ((t == typeof(int) && tv == typeof(decimal)) || (t == typeof(decimal) && tv == typeof(int))) t = typeof(decimal);
                else return typeof(string);
            }
            return t ?? typeof(string);
        }

        public static object FromSqliteValue(object o, Type t)
        {
            if (o == null || o == DBNull.Value) return DBNull.Value;
            if (t == null)
            {
                if (o is long && (long)o <= int.MaxValue && (long)o >= int.MinValue) return Convert.ToInt32(o);
                if (o is double) return Convert.ToDecimal(o);
                return o;
            }
            if (o.GetType() == t) return o;
            try
            {
                if (t == typeof(DateTime)) return SqlToDate(o);
                if (t == typeof(bool)) return (o is string) ? (((string)o) == "1" || bool.Parse((string)o)) : Convert.ToInt64(o) != 0;
                if (t == typeof(string)) return Convert.ToString(o, _Inv);
                return Convert.ChangeType(o, t, _Inv);
            }
            catch
            {
                return DBNull.Value;
            }
        }
    }

    [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class CTSqlDateDiff : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[1] == null || args[1] == DBNull.Value || args[2] == null || args[2] == DBNull.Value) return DBNull.Value;
            DateTime d1 = CTSql.SqlToDate(args[1]), d2 = CTSql.SqlToDate(args[2]);
            switch (Convert.ToString(args[0]).ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return (long)(d2.Year - d1.Year);
                case "m": case "mm": case "month": return (long)((d2.Year - d1.Year) * 12 + d2.Month - d1.Month);
                case "hh": case "hour": return (long)(d2.Date.AddHours(d2.Hour) - d1.Date.AddHours(d1.Hour)).TotalHours;
                case "mi": case "n": case "minute": return (long)(new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, 0) - new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, 0)).TotalMinutes;
                // Any other datepart, such as week, second or quarter, counts days here, while SQL
                // Server counts in that unit.
                default: return (long)(d2.Date - d1.Date).TotalDays;
            }
        }
    }

    [SqliteFunction(Name = "dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class CTSqlDateAdd : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[2] == null || args[2] == DBNull.Value) return DBNull.Value;
            DateTime d = CTSql.SqlToDate(args[2]);
            int n = Convert.ToInt32(args[1]);
            switch (Convert.ToString(args[0]).ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": d = d.AddYears(n); break;
                case "m": case "mm": case "month": d = d.AddMonths(n); break;
                case "hh": case "hour": d = d.AddHours(n); break;
                case "mi": case "n": case "minute": d = d.AddMinutes(n); break;
                // As in datediff, any other datepart adds days here, whereas SQL Server adds
                // weeks, seconds or quarters.
                default: d = d.AddDays(n); break;
            }
            return CTSql.DateToSql(d);
        }
    }

    [SqliteFunction(Name = "convert103", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class CTSqlConvert103 : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] == DBNull.Value) return DBNull.Value;
            return CTSql.SqlToDate(args[0]).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
