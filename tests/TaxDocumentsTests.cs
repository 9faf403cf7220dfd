/*
 * Checks that invoice rows read through the three-part OpenFrmt query become fixed-width tax
 * records with the expected text. Each test builds a CTestDb and inserts invoice rows. It fills a
 * CTaxInvoiceHeader from query part 0, then adds its line objects from part 1 and its tender
 * objects from part 2. Last, it formats each object and asserts on lengths, prefixes and the
 * signed amount fields.
 */
using System;
using System.Data;
using MidaLia.MyClasses;
using Xunit;

namespace MidaLia.Tests
{
    public class TaxDocumentsTests
    {
        /// <summary>Part iPart of the OpenFrmt query for invoicing property 1, March 2026, as COpenFrmt.MakeFiles fills it in.</summary>
        private static DataTable OpenFrmt(CTestDb db, int iPart)
        {
            // The query text holds several statements separated by '~'. Its parameters are
            // replaced as plain text, so the dates select 2026-03-01 up to 2026-04-01.
            string sSQL = db.mdb.SQLQuery("OpenFrmt").Replace("@iInvoiceItemId", "1").Replace("@iHPIndex", "0")
                .Replace("@dtStart", "2026-03-01").Replace("@dtEnd", "2026-04-01");
            return db.mdb.ds(sSQL.Split('~')[iPart]).Tables[0];
        }

        [Fact]
        public void TaxInvoiceHeader_FillsItsHeaderAndPaymentRecordsFromAnInvoice()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, iOrderId, iClientId, dtDate, cTotal, cVat, cVatPercent) " +
                        "VALUES (1, 12, 2, 7005, 40, 3, '2026-03-05 14:30', 1170, 170, 17)");
                // This invoice is dated 2026-04-02, after the range end, so part 0 must return
                // only invoice 7005.
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, dtDate, cTotal) VALUES (1, 13, 2, 7006, '2026-04-02', 50)");
                db.Exec("INSERT INTO InvoiceTender (iItemId, iInvoiceInternalKey, iTenderId, cAmount, sDetails) VALUES (1, 12, 3, 1170, '2;0')");
                db.Exec("INSERT INTO InvoiceLines (iItemId, iInvoiceInternalKey, iExtraId, sDesc, iQty, cPrice) VALUES (1, 12, 7, 'Massage', 2, 1170)");

                DataTable tblHeaders = OpenFrmt(db, 0);
                Assert.Equal(1, tblHeaders.Rows.Count);
                // The header must be filled before the lines and tenders, because each of their
                // Fill calls takes the header's VAT percent, and the lines also take its price
                // flag and invoice type.
                CTaxInvoiceHeader oH = new CTaxInvoiceHeader("512345678");
                oH.Fill(tblHeaders.Rows[0]);
                oH.sClientName = "Dana Levi";
                foreach (DataRowView dr in OpenFrmt(db, 1).DefaultView)
                {
                    CTaxInvoiceLine oL = new CTaxInvoiceLine();
                    oL.Fill(dr, oH.cVatPercent, oH.bPriceWithNoVat, oH.iInvoiceType);
                    oH.lstLine.Add(oL);
                }
                foreach (DataRowView dr in OpenFrmt(db, 2).DefaultView)
                {
                    CTaxTenderLine oTL = new CTaxTenderLine();
                    oTL.Fill(dr, oH.cVatPercent);
                    oH.lstTenderLine.Add(oTL);
                }

                // The key joins item id 1, invoice type 2 and internal key 12 from the inserted
                // row.
                Assert.Equal("1~2~12", oH.sKey);
                Assert.True(oH.bIsReservation);
                string sC100 = oH.Format(1, db.Token);
                Assert.Equal(444, sC100.Length);
                // The record code, the running number 1 padded to nine digits and the nine-digit
                // tax id take 22 characters. The three-character type field "320" follows for
                // invoice type 2.
                Assert.StartsWith("C100000000001512345678320" + "7005".PadRight(20) + "202603051430" + "Dana Levi", sC100);
                // before discount, discount, without VAT, VAT, with VAT
                Assert.Contains("+00000000100000+00000000000000+00000000100000+00000000017000+00000000117000", sC100);

                // the line without VAT: 2 massages of 500
                string sD110 = Assert.Single(oH.lstLine).Format(db.Token, 2, 1, "512345678", oH.iInvoiceId, oH.iInvoiceType, oH.cVatPercent, null);
                Assert.Equal(339, sD110.Length);
                Assert.StartsWith("D110000000002512345678320" + "7005".PadRight(20) + "0001", sD110);
                Assert.Contains("Massage".PadRight(30), sD110);
                // Quantity 2, unit price 500.00 and line total 1000.00 come after VAT is taken out
                // of the stored price of 1170 at 17 percent.
                Assert.Contains("+0000000000020000+00000000050000+00000000000000+000000001000001700", sD110);

                Assert.Single(oH.lstTenderLine);
                string sD120 = oH.lstTenderLine[0].Format(2, 1, "512345678", oH.iInvoiceId, oH.iInvoiceType, oH.cVatPercent);
                // Unlike the D110 record, this record pads the invoice number on the left with
                // zeros. Line number 0001 and tender id 3 follow it.
                Assert.StartsWith("D120000000002512345678320" + "7005".PadLeft(20, '0') + "00013", sD120);
                Assert.Contains("+00000000117000" + "2", sD120);
            }
        }

        [Fact]
        public void TaxInvoiceHeader_OfACreditNote_GivesNegativeAmounts_UnlessItIsTheReceiptOfItsRefund()
        {
            using (CTestDb db = new CTestDb())
            {
                db.Exec("INSERT INTO InvoiceHeader (iItemId, iInvoiceInternalKey, iInvoiceType, iInvoiceId, dtDate, cTotal, cVat, cVatPercent) " +
                        "VALUES (1, 14, 3, 6001, '2026-03-06', -117, -17, 17)");
                CTaxInvoiceHeader oH = new CTaxInvoiceHeader("512345678");
                oH.Fill(OpenFrmt(db, 0).Rows[0]);

                string sC100 = oH.Format(1, db.Token);
                // Offset 22 is the type field, and credit type 3 gives "330".
                Assert.Equal("330", sC100.Substring(22, 3));
                Assert.Contains("-00000000010000+00000000000000-00000000010000-00000000001700-00000000011700", sC100);

                // The same credit note is formatted again as type 1 with the extra flag set. This
                // gives type field "400", and the total 117.00 is then written as positive.
                oH.iInvoiceType = 1;
                string sReceipt = oH.Format(2, db.Token, true);
                Assert.Equal("400", sReceipt.Substring(22, 3));
                Assert.Contains("+00000000011700", sReceipt);
            }
        }
    }
}
