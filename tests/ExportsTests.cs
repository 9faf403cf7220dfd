/*
 * Exercises the bookkeeping exports and related reports on a test database. FillInvoices and
 * Params set up one property's accounts, four documents and the export parameters. Each export is
 * started with StartParams, filled with Fill, which names a missing parameter in sErr on failure,
 * and written with WriteToFile; its fixed-width or comma-separated output is then read back, with
 * Accounts and Amount slicing MOVEIN lines by column. Further tests cover the daily dining room
 * report, the stored export record, and copying an order into a reservation.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EZBrain.HashExport;
using EZdb;
using Xunit;

namespace MidaLia.Tests
{
    public class ExportsTests
    {
        /// <summary>Property 1's book keeping accounts, and four documents (eInvoiceType_t): invoice 11 (Dana, 1170 with 170 VAT) and receipt 12
        /// (Dana, 500) in March, credit invoice 13 (Eli, -117 with -17 VAT, kept negative as the invoice screen makes it) on 31/3, and invoice receipt 14 in April.</summary>
        private static void FillInvoices(CTestDb db)
        {
            // As the assertions below show, the exports use 1000 as the clients account, 1100 as
            // the cash box and 4000 as income.
            db.mdb.SetParam(1, "sAccDebit1", "1000");
            db.mdb.SetParam(1, "sAccDebit2", "1100");
            db.mdb.SetParam(1, "sAccCredit2", "4000");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana'), (1, 2, 'Eli')");
            db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceId, iInvoiceType, iClientId, dtDate, cTotal, cVat) VALUES " +
                "(1, 1, 11, 0, 1, '2026-03-02', 1170, 170), (1, 2, 12, 1, 1, '2026-03-05', 500, 0), (1, 3, 13, 3, 2, '2026-03-31', -117, -17), (1, 4, 14, 2, 2, '2026-04-01', 234, 34)");
        }

        private static CBookKeepingExportParams Params(CTestDb db, string sFileName)
        {
            CBookKeepingExportParams Params = new CBookKeepingExportParams(new CDBInterface(db.mdb), 1);
            Params.InitParams();
            // The output file goes to the test's data directory under the given name, joined with
            // a backslash.
            Params.sFileName = db.sDataDir + "\\" + sFileName;
            return Params;
        }

        /// <summary>The debit and credit accounts of a MOVEIN line (MOVEIN.PRM: 62-69, 78-85).</summary>
        internal static string[] Accounts(string sLine)
        {
            // Substring is zero-based, so layout columns 62 and 78 start at 61 and 77. Each field
            // is 8 wide and padded, hence Trim.
            return new[] { sLine.Substring(61, 8).Trim(), sLine.Substring(77, 8).Trim() };
        }

        private static decimal Amount(string sLine, int iStart)
        {
            // Reads a 12-character amount field in the invariant culture, so the decimal point
            // parses the same on any machine.
            return decimal.Parse(sLine.Substring(iStart, 12), System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Hashavshevet_MonthWritesAMovementAnInvoice()
        {
            using (CTestDb db = new CTestDb())
            {
                FillInvoices(db);
                CHashavshevet cs = new CHashavshevet();
                // The period covers the first three documents. The document on the end date is not
                // written, so the file has three lines.
                cs.StartParams(1, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0, new CDBInterface(db.mdb), Params(db, "MOVEIN.DOC"));
                string sErr = "";
                Assert.True(cs.Fill(ref sErr));
                Assert.True(cs.WriteToFile(db.sDataDir));

                string[] aLines = File.ReadAllLines(Path.Combine(db.sDataDir, "MOVEIN.DOC"), Encoding.GetEncoding("ISO-8859-8-I"));
                Assert.Equal(3, aLines.Length);
                // Every MOVEIN record is 213 characters long. The document number sits at offset
                // 3, zero-padded to nine digits, and the date sits at offset 21 as six digits.
                Assert.All(aLines, s => Assert.Equal(213, s.Length));
                Assert.Equal("000000011", aLines[0].Substring(3, 9));
                Assert.Equal("020326", aLines[0].Substring(21, 6));
                // the invoice: the clients to the income; the receipt: the cash box from the clients; the credit: back
                Assert.Equal(new[] { "1000", "4000" }, Accounts(aLines[0]));
                Assert.Equal(new[] { "1100", "1000" }, Accounts(aLines[1]));
                Assert.Equal(new[] { "4000", "1000" }, Accounts(aLines[2]));
                // Amounts are written without sign: 1170 + 500 + 117 = 1787, and VAT 170 + 0 + 17
                // = 187. The credit's negative values become positive, and its accounts are
                // swapped instead.
                Assert.Equal(1787m, aLines.Sum(s => Amount(s, 93)));
                Assert.Equal(187m, aLines.Sum(s => Amount(s, 189)));

                // read back as the program shows it (CShowMoveIn, with the MOVEIN.PRM that the export copies): each account's balance
                db.Token.lstItems.Add(new EZCommon.CItem { iItemId = 1, iParentItemId = 1, iInvoiceItemId = 1 });
                db.mdb.SetParam(1, "sHashExportDir", db.sDataDir);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "MOVEIN.PRM"), Path.Combine(db.sDataDir, "movein.prm"));
                // (Windows reads MOVEIN.DOC as movein.doc; this file system minds the case)
                File.Move(Path.Combine(db.sDataDir, "MOVEIN.DOC"), Path.Combine(db.sDataDir, "movein.doc"));
                new CShowMoveIn(db.Token, db.mdb).Run();
                // The report opens as a form, and the newest frmSimpleHtml is the one just shown.
                // It is disposed in finally so it does not stay open for later tests.
                EZResMgr.frmSimpleHtml frm = System.Windows.Forms.Application.OpenForms.OfType<EZResMgr.frmSimpleHtml>().Last();
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(frm.sXML);
                    // One Table row per movement, three here.
                    Assert.Equal(3, doc.SelectNodes("/NewDataSet/Table").Count);
                    var lstTotals = doc.SelectNodes("/NewDataSet/Totals/Table").Cast<XmlNode>().ToDictionary(x => x.SelectSingleNode("sAcc").InnerText.Trim(),
                        x => decimal.Parse(x.SelectSingleNode("cAcc").InnerText, System.Globalization.CultureInfo.InvariantCulture));
                    // A balance is debits minus credits. Account 1000 gets 1170 from the invoice
                    // less 500 from the receipt and 117 from the credit, giving 553. Account 1100
                    // gets 500, and 4000 gets -1170 + 117 = -1053, so the three sum to zero.
                    Assert.Equal(553m, lstTotals["1000"]);
                    Assert.Equal(500m, lstTotals["1100"]);
                    Assert.Equal(-1053m, lstTotals["4000"]);
                }
                finally { frm.Dispose(); }
            }
        }

        [Fact]
        public void ByLine_ClientsList_ExportsTheDocumentsAfterTheLastOneToTheClientsAccounts()
        {
            using (CTestDb db = new CTestDb())
            {
                FillInvoices(db);
                // With bExportClientsList on, the client's own id replaces the clients account,
                // and a clients file HESHIN.DAT is written beside MOVEIN.DOC.
                db.mdb.SetParam(1, "bExportClientsList", "True");
                CHashavshevet cs = new CHashavshevet();
                // This overload takes a document range instead of dates. The bounds 2 and 4 yield
                // the documents with internal keys 3 and 4 (numbers 13 and 14), so the lower bound
                // is left out.
                cs.StartParams(1, 2, 4, 0, new CDBInterface(db.mdb), Params(db, "MOVEIN.DOC"));
                string sErr = "";
                Assert.True(cs.Fill(ref sErr));
                Assert.True(cs.WriteToFile(db.sDataDir));

                string[] aLines = File.ReadAllLines(Path.Combine(db.sDataDir, "MOVEIN.DOC"), Encoding.GetEncoding("ISO-8859-8-I"));
                Assert.Equal(new[] { "000000013", "000000014" }, aLines.Select(s => s.Substring(3, 9)).ToArray());
                // The credit moves from income to client 2, and the invoice receipt moves from the
                // cash box to income.
                Assert.Equal(new[] { "4000", "2" }, Accounts(aLines[0]));
                Assert.Equal(new[] { "1100", "4000" }, Accounts(aLines[1]));
                // Only the client with a document in the range is listed, with its id padded to
                // eight characters before the name.
                Assert.Equal(new[] { "2       Eli" }, File.ReadAllLines(Path.Combine(db.sDataDir, "HESHIN.DAT"), Encoding.GetEncoding("ISO-8859-8-I")).Select(s => s.TrimEnd()).ToArray());
            }
        }

        [Fact]
        public void BankDeposits_WithNoBankAccount_FillFails()
        {
            using (CTestDb db = new CTestDb())
            {
                FillInvoices(db);
                db.mdb.SetParam(1, "bExportBankDeposits", "True");
                db.Exec("INSERT INTO Deposits (iItemId, iDepositId, dtDate) VALUES (1, 1, '2026-03-06')");
                db.Exec("INSERT INTO DepositLines (iItemId, iDepositId, iLineId, cAmount) VALUES (1, 1, 1, 300), (1, 1, 2, 200)");
                CZoom cs = new CZoom();
                cs.StartParams(1, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0, new CDBInterface(db.mdb), Params(db, "LOADFNC"));
                string sErr = "";
                // With deposits to export and no bank account set, Fill returns false, and sErr
                // names the missing parameter.
                Assert.False(cs.Fill(ref sErr));
                Assert.Equal("sAccBank", sErr);

                db.mdb.SetParam(1, "sAccBank", "1200");
                // StartParams is called again so that the export reads the bank account parameter
                // just set.
                cs.StartParams(1, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0, new CDBInterface(db.mdb), Params(db, "LOADFNC"));
                Assert.True(cs.Fill(ref sErr));
                Assert.True(cs.WriteToFile(db.sDataDir));
                // The deposit's two lines of 300 and 200 are summed into one 500.00 row, moving
                // money from the cash box 1100 to the bank 1200, with the deposit id first.
                Assert.Equal("1,06/03/2026,deposit,1200,1100,500.00,0.00", File.ReadAllLines(Path.Combine(db.sDataDir, "LOADFNC")).Last());
            }
        }

        [Fact]
        public void DailyDinningRoom_CountsTheMealsOfTheBoardBookedForTheDay()
        {
            using (CTestDb db = new CTestDb())
            {
                // Dana: 2 adults and a child, half board (breakfast and dinner) from 1/3 to 4/3; a cancelled line beside it
                db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana')");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId, iStatus, dtStart, dtEnd) VALUES (1, 1, 1, 1, '2026-03-01', '2026-03-04')");
                db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iRoomId, iStatus, iBoardBase, iAdults, iChilds, dtStart, dtEnd) VALUES " +
                    "(1, 1, 1, 101, 1, 11, 2, 1, '2026-03-01', '2026-03-04'), (1, 2, 1, 102, 0, 11, 4, 0, '2026-03-01', '2026-03-04')");

                // The report runs for a single day inside the stay, so exactly one DayDevide block
                // is expected.
                MidaLia.MyClasses.COpenRpts.OpenRpt(db.Token, db.mdb, "DailyDinningRoom", true, new DateTime(2026, 3, 2), new DateTime(2026, 3, 2), "", 0);

                EZResMgr.frmSimpleHtml frm = System.Windows.Forms.Application.OpenForms.OfType<EZResMgr.frmSimpleHtml>().Last();
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(frm.sXML);
                    XmlNodeList lstDays = doc.SelectNodes("/NewDataSet/DayDevide");
                    Assert.Equal(1, lstDays.Count);
                    XmlNodeList lstMeals = lstDays[0].SelectNodes("Room/Meals/Meal");
                    // Only the active line counts, and the cancelled line with 4 adults adds
                    // nothing. Each of the board's two meals gets 2 adults and 1 child, and the
                    // middle entry gets 0.
                    Assert.Equal(new[] { "2", "0", "2" }, lstMeals.Cast<XmlNode>().Select(x => x.SelectSingleNode("iAdults").InnerText).ToArray());
                    Assert.Equal(new[] { "1", "0", "1" }, lstMeals.Cast<XmlNode>().Select(x => x.SelectSingleNode("iChilds").InnerText).ToArray());
                    // The HTML shows adults and children together as 2+1.
                    Assert.Contains("<td>2+1</td>", frm.sHtml);
                }
                finally { frm.Dispose(); }
            }
        }

        [Fact]
        public void BookKeepingRecord_IsOneRowAProperty_ThatTheNextExportReads()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Token.iInvoiceItemId = 1;
                EZResMgr.CBookKeepingExport kk = new EZResMgr.CBookKeepingExport(db.Token, db.mdb);
                // LoadFromDB answers false while the property has no stored record yet.
                Assert.False(kk.LoadFromDB());
                kk.iHashFileNumerator = 1;
                kk.iLastExport_End = 10;
                Assert.True(kk.UpsertDB());
                kk.iHashFileNumerator = 2;
                kk.iLastExport_End = 14;
                kk.dtLastExport_End = new DateTime(2026, 3, 31);
                // The second UpsertDB updates the same row instead of adding one, so one row
                // remains and the reload gets the later values.
                Assert.True(kk.UpsertDB());

                EZResMgr.CBookKeepingExport kk2 = new EZResMgr.CBookKeepingExport(db.Token, db.mdb);
                Assert.True(kk2.LoadFromDB());
                Assert.Equal(1, db.Count("BookKeepingExport"));
                Assert.Equal(2, kk2.iHashFileNumerator);
                Assert.Equal(14, kk2.iLastExport_End);
                Assert.Equal(new DateTime(2026, 3, 31), kk2.dtLastExport_End);
            }
        }

        [Fact]
        public void FillReservation_CopiesTheOrderWithItsActiveLinesAndExtras()
        {
            using (CTestDb db = new CTestDb())
            {
                // order 1 of Dana: two lines (one cancelled), an extra on the first line and one on the whole order
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iLineType, iClientId, iStatus, dtStart, iNights, cPrice, sRemark) VALUES (1, 1, 0, 7, 1, '2026-03-01', 3, 900, 'late')");
                db.Exec("INSERT INTO Reservations (iItemId, iLineId, iOrderId, iLineType, iSubItemId, iRoomId, iResLineId, iStatus, iLineStatus, iAdults, cPrice, dtStart, dtEnd) VALUES " +
                    "(1, 1, 1, 0, 2, 101, 1, 1, 1, 2, 600, '2026-03-01', '2026-03-03'), (1, 2, 1, 0, 2, 102, 2, 0, 1, 2, 300, '2026-03-01', '2026-03-03')");
                db.Exec("INSERT INTO Adds (iItemId, iLineId, iOrderId, iLineType, iReservationLineId, iExtraId, iQty, cPrice, iLineStatus) VALUES (1, 1, 1, 0, 1, 5, 2, 40, 1), (1, 2, 1, 0, 0, 6, 1, 25, 1)");

                EZCommon.CReservation Res = new EZCommon.COffLineReservation(1, db.Token, db.mdb);
                int iClientId = 0;
                // Order 1 is copied into Res, and the order's client id comes back through the ref
                // parameter.
                Assert.True(EZResMgr.CMakeRes.FillReservation(db.Token, db.mdb, 1, 1, EZCommon.eOrderLineType_t.Single, ref Res, ref iClientId));
                // An order that does not exist answers false. The third call refills the same Res,
                // and the single-item assertions below show that nothing was added twice.
                Assert.False(EZResMgr.CMakeRes.FillReservation(db.Token, db.mdb, 1, 9, EZCommon.eOrderLineType_t.Single, ref Res, ref iClientId));
                Assert.True(EZResMgr.CMakeRes.FillReservation(db.Token, db.mdb, 1, 1, EZCommon.eOrderLineType_t.Single, ref Res, ref iClientId));

                Assert.Equal(7, iClientId);
                Assert.Equal("late", Res.sRemark);
                Assert.Single(Res.lstSubItems);
                Assert.Equal((short)101, Res.lstSubItems[0].iRoomId);
                Assert.Equal((short)5, Res.lstSubItems[0].lstAdds.Single().iExtraId);
                Assert.Equal((short)6, Res.lstAdds.Single().iExtraId);
                // made anew (as the agent moves it on): a new order with the line
                int iNewOrderId = Res.MakeReservation(iClientId, Res.sRemark, true, false).iOrderId;
                Assert.Equal(2, iNewOrderId);
                Assert.Equal(600, db.mdb.ExecuteIntScalar("SELECT sum(cPrice) FROM Reservations WHERE iOrderId = 2"));
            }
        }
    }
}
