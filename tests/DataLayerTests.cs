/*
 * Checks the local database layer on the SQLite engine behind CTestDb. The tests cover emptying
 * the database, station and per-item parameters, the T-SQL forms queries are written in, the .NET
 * types that rows read back as, and how failed queries answer.
 */
using System;
using System.Data;
using Xunit;

namespace MidaLia.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void EmptyDB_EmptiesTheFilledTables_AndResetsTheStationParams()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO Clients (iItemId, sFullName) VALUES (1, 'Dana Levi')");
                db.Exec("INSERT INTO Orders (iItemId, iClientId, dtStart) VALUES (1, 1, '2026-03-01')");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, dtStart, dtEnd) VALUES (1, 1, '2026-03-01', '2026-03-04')");
                db.mdb.SetParam(1, "sItemParam", "x");
                db.mdb.SetParam("FirstInvoiceType_0", "1234");

                // EmptyDB clears the filled tables and the item parameters, but writes station
                // values back: FirstInvoiceType_0 becomes 8001 whatever it held, and iDBVer reads
                // 30.
                Assert.True(CLocalMdb.EmptyDB(db.mdb));

                Assert.Equal(0, db.Count("Clients"));
                Assert.Equal(0, db.Count("Orders"));
                Assert.Equal(0, db.Count("Reservations"));
                Assert.Null(db.mdb.GetParam(1, "sItemParam"));
                Assert.Equal("8001", db.mdb.GetParam("FirstInvoiceType_0"));
                Assert.Equal("30", db.mdb.GetParam("iDBVer"));
            }
        }

        [Fact]
        public void EmptyDB_Fails_WhenATableItEmptiesIsMissing()
        {
            using (CTestDb db = new CTestDb())
            {
                // Once one of the tables it empties is dropped, EmptyDB reports false instead of
                // throwing.
                db.Exec("DROP TABLE Notices");
                Assert.False(CLocalMdb.EmptyDB(db.mdb));
            }
        }

        [Fact]
        public void Params_ReadBackWhatWasSet_PerItem_AndUnsetIsNull()
        {
            using (CTestDb db = new CTestDb())
            {
                // An unset parameter reads as null. Setting one again overwrites it, and the item
                // 2 value is kept apart from the station-level one of the same name.
                Assert.Null(db.mdb.GetParam("sNoSuchParam"));
                Assert.True(db.mdb.SetParam("sMailUsrName", "desk"));
                Assert.True(db.mdb.SetParam("sMailUsrName", "front"));
                Assert.True(db.mdb.SetParam(2, "sMailUsrName", "other"));
                Assert.Equal("front", db.mdb.GetParam("sMailUsrName"));
                Assert.Equal("other", db.mdb.GetParam(2, "sMailUsrName"));

                DateTime dtWhen = new DateTime(2026, 5, 17, 14, 30, 0);
                db.mdb.SetParam("dtLastRepl", dtWhen);
                Assert.Equal(dtWhen, db.mdb.GetdtParam("dtLastRepl"));
                // An unset date parameter reads as a fixed default date, not null.
                Assert.Equal(new DateTime(2000, 1, 1), db.mdb.GetdtParam("dtNeverSet"));

                // Long parameters differ from plain ones: an unset one reads as an empty string.
                Assert.Equal("", db.mdb.GetParamLong(1, "RptOrders_Edt"));
                Assert.True(db.mdb.SetParamLong(1, "RptOrders_Edt", "O;iOrderId;40;0;"));
                Assert.Equal("O;iOrderId;40;0;", db.mdb.GetParamLong(1, "RptOrders_Edt"));
            }
        }

        /// <summary>
        /// Each row runs one T-SQL form and compares the scalar as a string. datediff counts
        /// boundaries crossed, so the month difference is 2 although only 29 days passed. TOP
        /// becomes a row limit, but the words inside a quoted literal stay text. + joins strings,
        /// an alias prefix resolves, and a -- comment containing an apostrophe is skipped.
        /// </summary>
        [Theory]
        [InlineData("SELECT datediff(d, '2026-02-27', '2026-03-02')", "3")]
        [InlineData("SELECT datediff(m, '2026-01-31', '2026-03-01')", "2")]
        [InlineData("SELECT dateadd(d, 3, '2026-02-27')", "2026-03-02")]
        [InlineData("SELECT isnull(NULL, 7)", "7")]
        [InlineData("SELECT N'שלום'", "שלום")]
        [InlineData("SELECT CONVERT(nvarchar(10), '2026-03-02 10:15:00', 103)", "02/03/2026")]
        [InlineData("SELECT CONVERT(int, '12')", "12")]
        [InlineData("SELECT TOP 1 sParam FROM Params ORDER BY sParam DESC", "VersionDots")]
        [InlineData("SELECT (SELECT TOP 1 sParam FROM Params ORDER BY sParam)", "dtLastSysTblsRepl")]
        [InlineData("SELECT count(*) FROM Params WHERE sValue = 'it''s TOP 5'", "0")]
        [InlineData("SELECT P.sParam + ': ' + sValue FROM Params P WHERE P.sParam = 'iDBVer'", "iDBVer: 30")]
        [InlineData("SELECT iItemId + 2 FROM Params WHERE sParam = 'iDBVer'", "2")]
        [InlineData("SELECT -- the guest's room\n isnull(NULL, 4)", "4")]
        public void TSqlForms_GiveWhatSqlServerGives(string sSQL, string sExpected)
        {
            using (CTestDb db = new CTestDb())
                Assert.Equal(sExpected, db.mdb.ExecuteScaler(sSQL));
        }

        [Fact]
        public void GetDate_IsTodayAndDatesReadBackAsDates()
        {
            using (CTestDb db = new CTestDb())
            {
                // getdate() gives today: its day difference to today's date string is 0.
                Assert.Equal(0, db.mdb.ExecuteIntScalar("SELECT datediff(d, getdate(), '" + DateTime.Now.ToString("yyyy-MM-dd") + "')"));
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, dtStart, dtEnd, cPrice, bPaid) VALUES (1, 5, '2026-03-01 00:00:00', '2026-03-04', 450.5, 1)");
                // A date-only literal matches a value stored with a midnight time. Columns come
                // back typed: DateTime, decimal, bool, short for iItemId and int for iOrderId.
                DataRow dr = db.mdb.ds("SELECT * FROM Reservations WHERE dtStart = '2026-03-01'").Tables[0].Rows[0];
                Assert.Equal(new DateTime(2026, 3, 4), dr["dtEnd"]);
                Assert.Equal(450.5m, dr["cPrice"]);
                Assert.Equal(true, dr["bPaid"]);
                Assert.Equal((short)1, dr["iItemId"]);
                Assert.Equal(5, dr["iOrderId"]);
            }
        }

        [Fact]
        public void FailedQueries_AnswerFalseNullAndZero()
        {
            using (CTestDb db = new CTestDb())
            {
                // By default failures are swallowed into false, null and 0. Passing true to
                // ExecuteScaler lets the SqliteException through instead.
                Assert.False(db.mdb.ExecuteSQL("DELETE FROM NoSuchTable"));
                Assert.Null(db.mdb.ds("SELECT * FROM NoSuchTable"));
                Assert.Equal(0, db.mdb.ExecuteIntScalar("SELECT x FROM NoSuchTable"));
                Assert.Throws<Mono.Data.Sqlite.SqliteException>(() => db.mdb.ExecuteScaler("SELECT x FROM NoSuchTable", true));
            }
        }
    }
}
