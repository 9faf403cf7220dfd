// Stand-in for System.Data.SqlServerCe (SQL Server Compact): the command and the data adapter, which
// hand the program's T-SQL, rewritten by CTSql, on to SQLite. Only what EZdb.CMdb uses.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeCommand : IDisposable
    {
        public string CommandText;
        public SqlCeConnection Connection;
        public SqlCeParameterCollection Parameters = new SqlCeParameterCollection();

        public SqlCeCommand(string sCommandText, SqlCeConnection oConnection)
        {
            CommandText = sCommandText;
            Connection = oConnection;
        }

        internal SqliteCommand ToSqlite()
        {
            SqliteCommand cmd = new SqliteCommand(CTSql.ToSqlite(CommandText), Connection.Conn);
            foreach (SqlCeParameter p in Parameters)
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, CTSql.ToSqliteValue(p.Value)));
            return cmd;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = ToSqlite())
                return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand cmd = ToSqlite())
                return CTSql.FromSqliteValue(cmd.ExecuteScalar(), null);
        }

        /// <summary>
        /// Dispose does nothing in this stub, where SQL Server Compact's command frees its
        /// resources; here each execution builds its own SQLite command and disposes it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter Add(string sName, SqlDbType eType)
        {
            SqlCeParameter p = new SqlCeParameter(sName, eType);
            Add(p);
            return p;
        }
    }

    public class SqlCeDataAdapter
    {
        private SqlCeCommand _cmd;

        public SqlCeDataAdapter(SqlCeCommand cmd)
        {
            _cmd = cmd;
        }

        /// <summary>
        /// Fills one table a result set, typed as SQL Server would type it: whole numbers as int (bigint stays long),
        /// computed real numbers as decimal, dates as DateTime.
        /// </summary>
        public int Fill(DataSet ds)
        {
            int iRows = 0;
            // ADO.NET's adapters open a closed connection for the fill and close it again; this
            // stub leaves the connection as it finds it, so a closed one makes the SQLite reader
            // fail.
            using (SqliteCommand cmd = _cmd.ToSqlite())
            using (SqliteDataReader rdr = cmd.ExecuteReader())
            {
                int iTable = 0;
                do
                {
                    if (rdr.FieldCount == 0) continue;
                    DataTable dt = new DataTable(iTable == 0 ? "Table" : "Table" + iTable.ToString());
                    string[] asDeclared = new string[rdr.FieldCount];
                    List<object[]> lstRows = new List<object[]>();
                    while (rdr.Read())
                    {
                        object[] aValues = new object[rdr.FieldCount];
                        for (int i = 0; i < rdr.FieldCount; i++)
                            aValues[i] = rdr.IsDBNull(i) ? DBNull.Value : rdr.GetValue(i);
                        lstRows.Add(aValues);
                    }
                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        asDeclared[i] = (rdr.GetDataTypeName(i) ?? "").ToLowerInvariant();
                        Type t = CTSql.ClrType(asDeclared[i], lstRows, i);
                        string sName = rdr.GetName(i);
                        if (sName == "" || dt.Columns.Contains(sName)) sName = "Column" + (i + 1).ToString();
                        dt.Columns.Add(sName, t);
                    }
                    foreach (object[] aValues in lstRows)
                    {
                        for (int i = 0; i < aValues.Length; i++)
                            aValues[i] = CTSql.FromSqliteValue(aValues[i], dt.Columns[i].DataType);
                        dt.Rows.Add(aValues);
                    }
                    dt.AcceptChanges();
                    ds.Tables.Add(dt);
                    iRows += lstRows.Count;
                    iTable++;
                } while (rdr.NextResult());
            }
            return iRows;
        }
    }
}
