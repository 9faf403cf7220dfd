// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which can't run here: the connection,
// handing on to an SQLite file through Mono.Data.Sqlite. Only what EZdb.CMdb uses.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        internal SqliteConnection Conn;

        static SqlCeConnection()
        {
            SqliteFunction.RegisterFunction(typeof(CTSqlDateDiff));
            SqliteFunction.RegisterFunction(typeof(CTSqlDateAdd));
            SqliteFunction.RegisterFunction(typeof(CTSqlConvert103));
        }

        /// <summary>"Data Source=path" as SQL Server Compact takes it.</summary>
        public SqlCeConnection(string sConnectionString)
        {
            string sPath = sConnectionString;
            // Every part but Data Source, a Password among them, is dropped here, where SQL Server
            // Compact would honour it; with no Data Source part the whole string becomes the path.
            foreach (string sPart in sConnectionString.Split(';'))
            {
                string[] a = sPart.Split(new char[] { '=' }, 2);
                if (a.Length == 2 && a[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    sPath = a[1].Trim();
            }
            Conn = new SqliteConnection("Data Source=" + sPath + ";Version=3;DateTimeFormat=ISO8601");
        }

        public ConnectionState State { get { return Conn.State; } }

        public void Open()
        {
            Conn.Open();
        }

        public void Close()
        {
            Conn.Close();
        }

        public void Dispose()
        {
            Conn.Dispose();
        }
    }

    public class SqlCeParameter
    {
        public string ParameterName;
        public object Value;
        public SqlDbType SqlDbType;

        public SqlCeParameter(string sName, SqlDbType eType)
        {
            ParameterName = sName;
            SqlDbType = eType;
        }
    }
}
