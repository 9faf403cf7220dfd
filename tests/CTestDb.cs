/*
 * Creates a throwaway database for a test: a unique temp directory, a SQLite file built from
 * Blank.sql, a token pointing at it, and a CMdb and dictionary opened on it. Dispose closes the
 * CMdb, then deletes the directory.
 */
using System;
using System.IO;
using EZdb;
using EZMisc;
using Mono.Data.Sqlite;

namespace MidaLia.Tests
{
    /// <summary>A fresh data directory with a database made from db/Blank.sql, and the CMdb of the program on it.</summary>
    public sealed class CTestDb : IDisposable
    {
        public string sDataDir;
        public CInfoToken Token;
        public CMdb mdb;

        public CTestDb()
        {
            string sBin = AppDomain.CurrentDomain.BaseDirectory;
            // A new GUID per instance keeps each test's directory separate.
            sDataDir = Path.Combine(Path.GetTempPath(), "MidaLiaTest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDataDir);
            Token = new CInfoToken();
            Token.sDataDir = sDataDir + Path.DirectorySeparatorChar;
            Token.sMdbPath = Path.Combine(sDataDir, "EZData.sdf");
            Token.sQueriesDir = Path.Combine(sBin, "Queries") + Path.DirectorySeparatorChar;
            Token.iItemId = 1;
            Token.iParentItemId = 1;
            // Opening the connection creates EZData.sdf, and Blank.sql builds its schema before
            // CMdb opens it.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Token.sMdbPath + ";Version=3"))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.Combine(sBin, "Blank.sql")), conn))
                    cmd.ExecuteNonQuery();
            }
            mdb = new CMdb(Token, Path.Combine(sDataDir, "ErrLog.txt"));
            // The dictionary reads through mdb, so it must come after it.
            Token.Dictionary = new EZResMgr.CDictionary(mdb, Token.eLang);
            Token.Dictionary.Init();
        }

        public void Exec(string sSQL)
        {
            // ExecuteSQL reports failure by returning false, so this turns that into an exception
            // that fails the test.
            if (!mdb.ExecuteSQL(sSQL)) throw new Exception("failed: " + sSQL);
        }

        public int Count(string sTable)
        {
            return mdb.ExecuteIntScalar("SELECT count(*) FROM " + sTable);
        }

        public void Dispose()
        {
            // The database is closed first so its file is released before deletion.
            mdb.Dispose();
            // Any error while deleting is ignored, so cleanup cannot fail a test.
            try { Directory.Delete(sDataDir, true); }
            catch { }
        }
    }
}
