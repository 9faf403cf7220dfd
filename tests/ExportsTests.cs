using System;
using System.IO;
using System.Linq;
using System.Text;
using EZBrain.HashExport;
using EZdb;
using Xunit;

namespace MidaLia.Tests
{
    public class ExportsTests
    {
        /// <summary>Property 1's book keeping accounts, and four documents: invoice 11 (Dana, 1170 with 170 VAT) and receipt 12
        /// (Dana, 500) in March, credit invoice 13 (Eli, 117 with 17 VAT) on 31/3, and invoice 14 in April.</summary>
        private static void FillInvoices(CTestDb db)
        {
            db.mdb.SetParam(1, "sAccDebit1", "1000");
            db.mdb.SetParam(1, "sAccDebit2", "1100");
            db.mdb.SetParam(1, "sAccCredit2", "4000");
            db.Exec("INSERT INTO Clients (iItemId, iClientId, sFullName) VALUES (1, 1, 'Dana'), (1, 2, 'Eli')");
            db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceId, iInvoiceType, iClientId, dtDate, cTotal, cVat) VALUES " +
                "(1, 1, 11, 1, 1, '2026-03-02', 1170, 170), (1, 2, 12, 2, 1, '2026-03-05', 500, 0), (1, 3, 13, 4, 2, '2026-03-31', 117, 17), (1, 4, 14, 1, 2, '2026-04-01', 234, 34)");
        }

        private static CBookKeepingExportParams Params(CTestDb db, string sFileName)
        {
            CBookKeepingExportParams Params = new CBookKeepingExportParams(new CDBInterface(db.mdb), 1);
            Params.InitParams();
            Params.sFileName = db.sDataDir + "\\" + sFileName;
            return Params;
        }

        [Fact]
        public void Hashavshevet_MonthWritesAMovementAnInvoice()
        {
            using (CTestDb db = new CTestDb())
            {
                FillInvoices(db);
                CHashavshevet cs = new CHashavshevet();
                cs.StartParams(1, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0, new CDBInterface(db.mdb), Params(db, "MOVEIN.DOC"));
                string sErr = "";
                Assert.True(cs.Fill(ref sErr));
                Assert.True(cs.WriteToFile(db.sDataDir));

                string[] aLines = File.ReadAllLines(Path.Combine(db.sDataDir, "MOVEIN.DOC"), Encoding.GetEncoding(1255));
                Assert.Equal(3, aLines.Length);
                Assert.All(aLines, s => Assert.Equal(79, s.Length));
                Assert.Equal("000000011", aLines[0].Substring(0, 9));
                Assert.Equal("02/03/26", aLines[0].Substring(9, 8));
                // the invoice: the clients to the income; the receipt: the cash box from the clients; the credit: back
                Assert.Equal("1000    4000    ", aLines[0].Substring(39, 16));
                Assert.Equal("1100    1000    ", aLines[1].Substring(39, 16));
                Assert.Equal("4000    1000    ", aLines[2].Substring(39, 16));
                Assert.Equal(1787m, aLines.Sum(s => decimal.Parse(s.Substring(55, 12), System.Globalization.CultureInfo.InvariantCulture)));
                Assert.Equal(187m, aLines.Sum(s => decimal.Parse(s.Substring(67, 12), System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        [Fact]
        public void ByLine_ClientsList_ExportsTheDocumentsAfterTheLastOneToTheClientsAccounts()
        {
            using (CTestDb db = new CTestDb())
            {
                FillInvoices(db);
                db.mdb.SetParam(1, "bExportClientsList", "True");
                CHashavshevet cs = new CHashavshevet();
                cs.StartParams(1, 2, 4, 0, new CDBInterface(db.mdb), Params(db, "MOVEIN.DOC"));
                string sErr = "";
                Assert.True(cs.Fill(ref sErr));
                Assert.True(cs.WriteToFile(db.sDataDir));

                string[] aLines = File.ReadAllLines(Path.Combine(db.sDataDir, "MOVEIN.DOC"), Encoding.GetEncoding(1255));
                Assert.Equal(new[] { "000000013", "000000014" }, aLines.Select(s => s.Substring(0, 9)).ToArray());
                Assert.Equal("4000    2       ", aLines[0].Substring(39, 16));
                Assert.Equal(new[] { "2       Eli" }, File.ReadAllLines(Path.Combine(db.sDataDir, "HESHIN.DAT"), Encoding.GetEncoding(1255)).Select(s => s.TrimEnd()).ToArray());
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
                Assert.False(cs.Fill(ref sErr));
                Assert.Equal("sAccBank", sErr);

                db.mdb.SetParam(1, "sAccBank", "1200");
                cs.StartParams(1, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0, new CDBInterface(db.mdb), Params(db, "LOADFNC"));
                Assert.True(cs.Fill(ref sErr));
                Assert.True(cs.WriteToFile(db.sDataDir));
                Assert.Equal("1,06/03/2026,deposit,1200,1100,500.00,0.00", File.ReadAllLines(Path.Combine(db.sDataDir, "LOADFNC")).Last());
            }
        }
    }
}
