/*
 * Drives the cash register slip printing against a test database. Each test sets station
 * parameters, points the slip printer at the OPOS "demo" printer through UseDemoPosPrinter, calls
 * one CProcs print routine, then reads back the produced lines with Printed. Assertions match a
 * printed row by its label at the start and its value at the end, because padding fills the space
 * between them. Amounts are compared through ToString("N2") in the running culture, so the
 * expectations follow the same number format as the printing. The last test converts old
 * reservation form parameters into ResTerms rows instead of printing.
 */
using System;
using System.IO;
using System.Linq;
using EZCommon;
using Xunit;

namespace MidaLia.Tests
{
    public class CashRegisterTests
    {
        /// <summary>The station's slip printer as its settings name it: the OPOS printer "demo", that is the simulator (CPrintSettings.Init).</summary>
        internal static void UseDemoPosPrinter(CTestDb db)
        {
            // The parameters are written before Init is called on a fresh CPrintSettings, so Init
            // picks up this printer choice when it reads them.
            db.mdb.SetParam("bPosPrinter", true.ToString());
            db.mdb.SetParam("sPosPrinter", "demo");
            // A new CPrintSettings replaces whatever the token held, so no choice from an earlier
            // Init on the same database carries over.
            db.Token.PrintSettings = new CPrintSettings();
            db.Token.PrintSettings.Init(db.mdb);
        }

        /// <summary>
        /// Returns the demo printer's output as the lines of PosPrinter.txt in the test's data
        /// directory. When nothing was printed it returns an empty array, so a test can assert
        /// Empty rather than fail on a missing file.
        /// </summary>
        internal static string[] Printed(CTestDb db)
        {
            string sPath = Path.Combine(db.sDataDir, "PosPrinter.txt");
            return File.Exists(sPath) ? File.ReadAllLines(sPath) : new string[0];
        }

        [Fact]
        public void ExtraBon_PrintsTheOrdersExtraLineWithItsClientAndQuantity()
        {
            using (CTestDb db = new CTestDb())
            {
                UseDemoPosPrinter(db);
                db.Exec("INSERT INTO Items (iItemId, sName) VALUES (1, 'Hotel Dan')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName) VALUES (1, 'Dana Levi')");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iClientId) VALUES (1, 40, 1)");
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc) VALUES (1, 7, 'Massage')");
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iExtraId, iQty, cPrice, sRemark) VALUES (1, 40, 7, 3, 250, 'at noon')");

                // The extra line of order 40 (extra 7, quantity 3, remark) is printed as a
                // reservation in English, and the call reports success with true.
                Assert.True(CProcs.PosPrint_ExtraBon000(db.Token, db.mdb, db.Token.Item, 40, 1, eOrderLineType_t.Reservation, EZCommon.eLang_t.English));

                string[] aLines = Printed(db);
                // Single items such as the property name, the extra's description and the copy
                // marker stand alone on their rows, hence Trim. Labelled rows end in a space and
                // the value, hence StartsWith plus EndsWith.
                Assert.Contains(aLines, s => s.Trim() == "Hotel Dan");
                Assert.Contains(aLines, s => s.StartsWith("reservation") && s.EndsWith(" 40"));
                Assert.Contains(aLines, s => s.StartsWith("Guest") && s.EndsWith(" Dana Levi"));
                Assert.Contains(aLines, s => s.Trim() == "Massage");
                Assert.Contains(aLines, s => s.StartsWith("Qty") && s.EndsWith(" 3"));
                Assert.Contains(aLines, s => s.StartsWith("Remark") && s.EndsWith(" at noon"));
                Assert.Contains(aLines, s => s.Trim() == "Original");
                // The slip's final line is a rule of exactly 32 equals signs.
                Assert.Equal(new string('=', 32), aLines.Last());
            }
        }

        [Fact]
        public void ExtraBon_OnAnEposPrinterThatDoesNotAnswer_PrintsNothingAndFails()
        {
            using (CTestDb db = new CTestDb())
            {
                // UseDemoPosPrinter is not called here: the alternative credit slip printer name
                // alone makes Init choose the Epos kind, as the first assertion checks.
                db.mdb.SetParam("sAltPrn_EZCreditSlip", "EPSON_TM");
                db.Token.PrintSettings = new CPrintSettings();
                db.Token.PrintSettings.Init(db.mdb);
                db.Exec("INSERT INTO Adds (iItemId, iOrderId, iExtraId, iQty) VALUES (1, 40, 7, 3)");

                Assert.Equal(EZMisc.ePosPrinter_t.Epos, db.Token.PrintSettings.ePosPrinter);
                // No such device answers during the test, so the call returns false, and the empty
                // result of Printed shows that nothing reached the demo output either.
                Assert.False(CProcs.PosPrint_ExtraBon000(db.Token, db.mdb, db.Token.Item, 40, 1, eOrderLineType_t.Reservation, EZCommon.eLang_t.English));
                Assert.Empty(Printed(db));
            }
        }

        [Fact]
        public void RptZ_PrintsEachTendersLinesAndTotalsAndTheGrandTotal()
        {
            using (CTestDb db = new CTestDb())
            {
                UseDemoPosPrinter(db);
                db.Token.eLang = EZCommon.eLang_t.English;
                // The report has two tenders. Cash has one currency summing 350.50 over 2 lines;
                // credit card has one card type with a single 1200 charge on a card ending 4580.
                // The report total is 350.50 + 1200 = 1550.50.
                string sXml =
                    "<RptZ><InvoiceBusinessName>Hotel Dan Ltd</InvoiceBusinessName><InvoiceSelfAddress>1 Sea Road</InvoiceSelfAddress>" +
                    "<sRptName>Z report 12</sRptName><iCashRegNo>2</iCashRegNo><sCashRegistrName>Front</sCashRegistrName>" +
                    "<dtCreated>2026-03-05 23:00</dtCreated><HPNumber>512345678</HPNumber>" +
                    "<Tender><iTenderId>1</iTenderId><sTenderId>Cash</sTenderId>" +
                    "<Currency><iCurrency>0</iCurrency><sCurrency>ILS</sCurrency><cSum>350.50</cSum><iCountTotal>2</iCountTotal></Currency>" +
                    "<cSum>350.50</cSum></Tender>" +
                    "<Tender><iTenderId>3</iTenderId><sTenderId>Credit card</sTenderId>" +
                    "<Currency><iCurrency>0</iCurrency><sCurrency>ILS</sCurrency>" +
                    "<CCType><iCCardId>1</iCCardId><sCCardId>Visa</sCCardId>" +
                    "<Table><dtCreated>2026-03-05 10:00</dtCreated><cAmount2>1200</cAmount2><CCNo>4580</CCNo></Table><cSum>1200</cSum></CCType>" +
                    "<cSum>1200</cSum></Currency><cSum>1200</cSum></Tender>" +
                    "<cSumTotal>1550.50</cSumTotal></RptZ>";

                CProcs.PosPrint_RptZ000(db.Token, db.mdb, sXml);

                string[] aLines = Printed(db);
                Assert.Contains(aLines, s => s.Trim() == "Z report 12");
                Assert.Contains(aLines, s => s.StartsWith("business No.") && s.EndsWith(" 512345678"));
                // Tender totals are labelled with the tender and currency names, and the line
                // count row takes its number from iCountTotal.
                Assert.Contains(aLines, s => s.StartsWith("Total Cash ILS") && s.EndsWith(" " + 350.50m.ToString("N2")));
                Assert.Contains(aLines, s => s.StartsWith("Total Lines") && s.EndsWith(" 2"));
                Assert.Contains(aLines, s => s.Trim() == "Visa");
                // A card charge row shows the card digits after " - " and ends with the charge
                // amount.
                Assert.Contains(aLines, s => s.Contains(" - 4580") && s.EndsWith(" " + 1200m.ToString("N2")));
                Assert.Contains(aLines, s => s.StartsWith("Total Visa") && s.EndsWith(" " + 1200m.ToString("N2")));
                // The grand total row also starts with "Total ". The tender, line count and card
                // type totals are excluded by their next letter, which singles out the row ending
                // in 1550.50.
                Assert.Contains(aLines, s => s.StartsWith("Total ") && !s.StartsWith("Total C") && !s.StartsWith("Total L") && !s.StartsWith("Total V") && s.EndsWith(" " + 1550.50m.ToString("N2")));
            }
        }

        [Fact]
        public void CCSlip_PrintsTheChargeTwice_TheClientsCopyWithASignatureLine()
        {
            using (CTestDb db = new CTestDb())
            {
                UseDemoPosPrinter(db);
                db.Token.eLang = EZCommon.eLang_t.English;
                // One charge of 1200 in a single payment, on a card shown masked as ****4580.
                string sXml = "<root><Slip><iLang>1</iLang><dtNow>2026-03-05 10:00</dtNow><sBussinessName>Hotel Dan Ltd</sBussinessName><sItemName>Hotel Dan</sItemName>" +
                    "<sTermId>0881234</sTermId><sTermVer>12</sTermVer><sBussinessNumber>512345678</sBussinessNumber><iActionType>1</iActionType><sActionType>01</sActionType>" +
                    "<bTuristCard>0</bTuristCard><bIsClientPresent>1</bIsClientPresent><sCCType>Visa</sCCType><sCCNumber>****4580</sCCNumber><sFullCCNumber>4580000000004580</sFullCCNumber>" +
                    "<sExpr>12/28</sExpr><iCCType>2</iCCType><iCurrency>1</iCurrency><cAmount>1200</cAmount><iPayments>1</iPayments><bCredit>0</bCredit>" +
                    "<cFirstPayment>1200</cFirstPayment><cOtherPayment>0</cOtherPayment><sValidationNumber>77123</sValidationNumber><sRemark></sRemark></Slip></root>";

                CProcs.PosPrint_CCSlip000(db.Token, db.mdb, sXml);

                string[] aLines = Printed(db);
                // The amount and card number rows each appear twice because the slip is printed as
                // two copies. The amount ends with "$" right after the number.
                Assert.Equal(2, aLines.Count(s => s.StartsWith("amount") && s.EndsWith(" " + 1200m.ToString("N2") + "$")));
                Assert.Equal(2, aLines.Count(s => s.StartsWith("Card No.") && s.EndsWith(" ****4580")));
                Assert.Equal(1, aLines.Count(s => s.StartsWith("Signature")));
                // The only signature row comes after the last amount row, so it belongs to the
                // second copy and not the first.
                Assert.True(Array.FindLastIndex(aLines, s => s.StartsWith("amount")) < Array.FindIndex(aLines, s => s.StartsWith("Signature")));
            }
        }

        [Fact]
        public void PaidOut_PrintsTheCashTakenOutInEachCurrency()
        {
            using (CTestDb db = new CTestDb())
            {
                UseDemoPosPrinter(db);
                db.Token.eLang = EZCommon.eLang_t.English;
                // Business name and address are stored under item 0, the same item the currencies
                // below belong to.
                db.mdb.SetParam(0, "InvoiceBusinessName", "Hotel Dan Ltd");
                db.mdb.SetParam(0, "InvoiceSelfAddress", "1 Sea Road");
                db.Exec("INSERT INTO Currencies (iItemId, iCurrencyId, sShortDesc, sCurrencySymbol) VALUES (0, 1, 'USD', '$')");
                // as the main window reads them (Form1_Shown)
                db.Token.dsCurrency = db.mdb.ds("select iCurrencyId, sShortDesc, sCurrencySymbol from Currencies where iItemId = 0");
                // sData holds currency^amount pairs separated by ~, here currency 0 with 150 and
                // currency 1 with 20.5. Currency 0 prints as "Cash " and currency 1 as "Cash $",
                // with the symbol from Token.dsCurrency, which is therefore filled before
                // printing.
                CCashRegHistory_sValue1Int1String oPaidOut = new CCashRegHistory_sValue1Int1String();
                oPaidOut.sData = "0^150~1^20.5";

                CProcs.PosPrint_PaidOut000(db.Token, db.mdb, oPaidOut);

                string[] aLines = Printed(db);
                Assert.Contains(aLines, s => s.Trim() == "PaidOut");
                Assert.Contains(aLines, s => s.Trim() == "Hotel Dan Ltd");
                Assert.Contains(aLines, s => s.StartsWith("Cash ") && s.EndsWith(" " + 150m.ToString("N2")));
                Assert.Contains(aLines, s => s.StartsWith("Cash $") && s.EndsWith(" " + 20.5m.ToString("N2")));
            }
        }

        [Fact]
        public void BOD_PrintsTheCashRegisterAndTheCashPutInAtTheOpeningOfTheDay()
        {
            using (CTestDb db = new CTestDb())
            {
                UseDemoPosPrinter(db);
                db.Token.eLang = EZCommon.eLang_t.English;
                // The invoice item id selects whose parameters are read, so the business details
                // and the register name are stored under item 1.
                db.Token.iInvoiceItemId = 1;
                db.mdb.SetParam(1, "InvoiceBusinessName", "Hotel Dan Ltd");
                db.mdb.SetParam(1, "InvoiceSelfAddress", "1 Sea Road");
                // Register 3 reads its display name from sCashRegistrName_3. The row then shows
                // "Bar" after the label, with the number 3 at its end.
                db.mdb.SetParam(1, "sCashRegistrName_3", "Bar");
                CCashRegHistory_sValue1Int1Decimal oBOD = new CCashRegHistory_sValue1Int1Decimal();
                oBOD._iCasgRegNo = 3;
                oBOD._dtCreated = new DateTime(2026, 3, 5, 7, 30, 0);
                oBOD.cCashAmount = 500;

                CProcs.PosPrint_BOD000(db.Token, db.mdb, oBOD);

                string[] aLines = Printed(db);
                Assert.Contains(aLines, s => s.Trim() == "BOD");
                Assert.Contains(aLines, s => s.StartsWith("cashregister No. Bar") && s.EndsWith(" 3"));
                // The date row is the short date and the short time of _dtCreated in the current
                // culture, joined by a space.
                Assert.Contains(aLines, s => s.StartsWith("date") && s.EndsWith(" " + oBOD._dtCreated.ToShortDateString() + " " + oBOD._dtCreated.ToShortTimeString()));
                Assert.Contains(aLines, s => s.StartsWith("Cash ") && s.EndsWith(" " + 500m.ToString("N2")));
            }
        }

        [Fact]
        public void OldWayToNewWay_KeepsTheFormsTermsAndWebSiteAsResTermsLines()
        {
            using (CTestDb db = new CTestDb())
            {
                // Item 1 is put on the token's item list as its own parent before the conversion
                // runs.
                db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1 });
                db.mdb.SetParamLong(1, "ResForm_sTermHeader_0", "Terms");
                db.mdb.SetParamLong(1, "ResForm_sTermLines_0", "No smoking");
                db.mdb.SetParam(1, "ResForm_bTermHeader_Lng_0_0_0", true.ToString());
                db.mdb.SetParam(1, "WebSite", "www.dan.example");

                // Converts item 1's old ResForm_ parameters and its WebSite parameter into
                // ResTerms rows. A null last argument is accepted, and the call returns true.
                Assert.True(CProcs.Old_Way_To_New_Way_Fill_tblResTerms(db.Token, db.mdb, null));

                System.Data.DataTable tbl = db.mdb.ds("SELECT iLang, iLineId, iType, sText, iFlag_eOrderLineType FROM ResTerms WHERE iItemId = 1 ORDER BY iLineId").Tables[0];
                Assert.Equal(2, tbl.Rows.Count);
                // The term header and its lines are joined with "~" into one sText, and that row
                // carries a non-zero iFlag_eOrderLineType.
                Assert.Equal("Terms~No smoking", tbl.Rows[0]["sText"]);
                Assert.NotEqual(0, Convert.ToInt32(tbl.Rows[0]["iFlag_eOrderLineType"]));
                Assert.Equal("www.dan.example", tbl.Rows[1]["sText"]);
                // Rows are numbered from 1 in the order written: the terms first, then the web
                // site.
                Assert.Equal(new[] { 1, 2 }, new[] { Convert.ToInt32(tbl.Rows[0]["iLineId"]), Convert.ToInt32(tbl.Rows[1]["iLineId"]) });
            }
        }
    }
}
