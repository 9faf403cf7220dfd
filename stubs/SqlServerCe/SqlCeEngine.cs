// Stand-in for System.Data.SqlServerCe.SqlCeEngine (SQL Server Compact's file maintenance), which can't run here:
// verifies, repairs, shrinks and upgrades the SQLite file that stands in for the database. Only what EZdb.CMdb uses.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum RepairOption
    {
        DeleteCorruptedRows = 0,
        RecoverCorruptedRows = 1
    }

    public class SqlCeEngine : IDisposable
    {
        private string _sConnectionString;

        public SqlCeEngine(string sConnectionString)
        {
            _sConnectionString = sConnectionString;
        }

        private object Execute(string sSql)
        {
            using (SqlCeConnection oConn = new SqlCeConnection(_sConnectionString))
            {
                oConn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sSql, oConn.Conn))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>True where the file is sound (SQLite's integrity check).</summary>
        public bool Verify()
        {
            return Convert.ToString(Execute("PRAGMA integrity_check")) == "ok";
        }

        /// <summary>Rebuilds the indexes and rewrites the file.</summary>
        public void Repair(string sConnectionString, RepairOption eOption)
        {
            Execute("REINDEX");
            Execute("VACUUM");
        }

        /// <summary>Gives the file's free pages back.</summary>
        public void Shrink()
        {
            Execute("VACUUM");
        }

        /// <summary>Brings a file of an older SQL Server Compact version to the current one. An SQLite file has one format:
        /// this only opens it and reads its schema, and fails where the file is no database.</summary>
        public void Upgrade()
        {
            Execute("PRAGMA schema_version");
        }

        public void Dispose()
        {
        }
    }
}
