/*
 * Drives CImport.ImportReservations_FromXls with a booking sheet saved as an XML DataSet beside
 * its schema, then checks the Orders and Reservations rows it leaves for the property. WriteSheet
 * builds that file from string rows whose values follow _asCols by position. The first test covers
 * grouping sheet lines into orders by agent order number, matching an existing client, converting
 * board and dates, and the defaults for guest counts that are missing. The second checks the
 * client id given to an order when a Clients key made off-line is already recorded in
 * CtmpLineKeys.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace MidaLia.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Column names in the same order as the values of each row array; tbl.Rows.Add fills by
        /// position, so every row must give one string per name.
        /// </summary>
        private static readonly string[] _asCols = { "sForignOrderId", "iAgentId", "sClientName", "sTel1", "sFax", "CCNo", "CCExp", "dtStart", "dtCheckOut", "ארוח", "iAdults", "iChilds", "iSubItemId" };

        /// <summary>Writes the sheet as the import reads it: the rows in the second table of the file, beside its schema (.xsd).</summary>
        internal static string WriteSheet(CTestDb db, params string[][] aRows)
        {
            // The first table holds a single row naming the sheet, and the booking rows go into
            // the second table, which is the one the import reads.
            DataSet ds = new DataSet("Import");
            ds.Tables.Add("Sheet").Columns.Add("sName");
            DataTable tbl = ds.Tables.Add("Row");
            foreach (string sCol in _asCols)
                tbl.Columns.Add(sCol);
            ds.Tables[0].Rows.Add("Bookings");
            foreach (string[] aRow in aRows)
                tbl.Rows.Add(aRow);
            string sFile = Path.Combine(db.sDataDir, "Bookings.xml");
            // The schema is written before the data, to the same path with xml replaced by xsd.
            ds.WriteXmlSchema(sFile.Replace("xml", "xsd"));
            ds.WriteXml(sFile);
            return sFile;
        }

        [Fact]
        public void ImportFromXls_MakesAnOrderOfEachBookingWithItsLines_AndFindsOrAddsItsClient()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Token.iItemId = 31;
                db.Token.iParentItemId = 31;
                // An existing client with the same name and phone as the first booking; the import
                // is expected to reuse its id 40.
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName, sTel1) VALUES (31, 40, 'Dana Levi', '050-1111111')");
                // The first two rows share agent order 501 and so form one order of two lines; 502
                // forms a second order with no agent.
                string sFile = WriteSheet(db,
                    new[] { "501", "2", "Dana Levi", "050-1111111", "", "", "", "2026-05-01", "2026-05-04", "BB", "2", "1", "3" },
                    new[] { "501", "2", "Dana Levi", "050-1111111", "", "", "", "2026-05-01", "2026-05-04", "BB", "x", "", "4" },
                    new[] { "502", "", "Avi Cohen", "052-2222222", "", "", "", "2026-05-10", "2026-05-12", "HB", "1", "0", "3" });

                Assert.True(new CImport(db.Token, db.mdb).ImportReservations_FromXls(sFile));

                // The test relies on order 501 getting the lower iOrderId, so it comes first.
                DataTable tblOrders = db.mdb.ds("SELECT iOrderId, iClientId, sAgentOrderId, iAgentId, dtStart, iNights, iRooms, iBoardBase FROM Orders WHERE iItemId = 31 ORDER BY iOrderId").Tables[0];
                Assert.Equal(2, tblOrders.Rows.Count);
                DataRow drDana = tblOrders.Rows[0], drAvi = tblOrders.Rows[1];
                Assert.Equal("501", drDana["sAgentOrderId"]);
                Assert.Equal(40, Convert.ToInt32(drDana["iClientId"]));
                Assert.Equal(2, Convert.ToInt32(drDana["iAgentId"]));
                Assert.Equal(new DateTime(2026, 5, 1), drDana["dtStart"]);
                // From 1 to 4 May is 3 nights.
                Assert.Equal(3, Convert.ToInt32(drDana["iNights"]));
                // The test expects board BB to map to 3 and HB to 11.
                Assert.Equal(3, Convert.ToInt32(drDana["iBoardBase"]));
                Assert.Equal("502", drAvi["sAgentOrderId"]);
                Assert.Equal(11, Convert.ToInt32(drAvi["iBoardBase"]));
                int iAviId = Convert.ToInt32(drAvi["iClientId"]);
                Assert.True(iAviId > 0 && iAviId != 40, "the new client takes the number that the online service gives it");

                // Sorting by order, then line id, puts the two lines of 501 first, in sheet order.
                DataTable tblLines = db.mdb.ds("SELECT iOrderId, iSubItemId, dtStart, dtEnd, iAdults, iChilds, iResLineId FROM Reservations WHERE iItemId = 31 ORDER BY iOrderId, iResLineId").Tables[0];
                Assert.Equal(3, tblLines.Rows.Count);
                Assert.Equal(new object[] { drDana["iOrderId"], drDana["iOrderId"], drAvi["iOrderId"] }, new[] { tblLines.Rows[0]["iOrderId"], tblLines.Rows[1]["iOrderId"], tblLines.Rows[2]["iOrderId"] });
                // the last night is the day before check-out
                Assert.Equal(new DateTime(2026, 5, 3), tblLines.Rows[0]["dtEnd"]);
                Assert.Equal(4, Convert.ToInt32(tblLines.Rows[1]["iSubItemId"]));
                // a line whose adults are no number gets two adults, and no children where none are given
                Assert.Equal(2, Convert.ToInt32(tblLines.Rows[1]["iAdults"]));
                Assert.Equal(0, Convert.ToInt32(tblLines.Rows[1]["iChilds"]));
                Assert.Equal(1, Convert.ToInt32(tblLines.Rows[0]["iChilds"]));
            }
        }

        [Fact]
        public void ImportFromXls_WhileClientsMadeOffLineAreNotSent_AddsNoClientToTheService()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Token.iItemId = 32;
                db.Token.iParentItemId = 32;
                // A Clients off-line key for property 32 is recorded before the import runs.
                new CtmpLineKeys(db.mdb).Ins(32, EZCommon.eLineKeyType_t.Clients, 1001);
                string sFile = WriteSheet(db,
                    new[] { "601", "", "Avi Cohen", "052-2222222", "", "", "", "2026-05-10", "2026-05-12", "HB", "1", "0", "3" });

                Assert.True(new CImport(db.Token, db.mdb).ImportReservations_FromXls(sFile));

                DataTable tblOrders = db.mdb.ds("SELECT iClientId FROM Orders WHERE iItemId = 32 AND sAgentOrderId = '601'").Tables[0];
                // The order is still made, but with iClientId 0, and its single line is kept.
                Assert.Equal(0, Convert.ToInt32(((DataRow)Assert.Single(tblOrders.Rows))["iClientId"]));
                Assert.Equal(1, db.Count("Reservations"));
            }
        }
    }
}
