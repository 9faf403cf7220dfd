/*
 * Checks how coupons are stored in a CTestDb. A dynamic coupon with one extra is inserted, read
 * back by its internal key and rendered to XML. A coupon series is inserted, then updated to mark
 * part of it sold. Each test opens its own database, seeds the rows the code joins against, and
 * disposes of it when the using block ends.
 */
using System;
using System.Data;
using EZCommon;
using Xunit;

namespace MidaLia.Tests
{
    public class CouponsTests
    {
        /// <summary>
        /// Builds an unsaved coupon bound to db's connection. Only the coupon number and guest
        /// client vary, so two calls differ in what Ins stores by those alone. The value 300,
        /// coupon type 4 and valid end are what the first test expects after reloading.
        /// </summary>
        private static CDynamicCoupon NewCoupon(CTestDb db, string sCouponNo, int iGuestClientId)
        {
            CDynamicCoupon oCoupon = new CDynamicCoupon();
            oCoupon._mdb = db.mdb;
            oCoupon.iItemId = 1;
            oCoupon.iCouponItemId = 1;
            oCoupon.iSeriesId = 2;
            oCoupon.iCouponId = 4;
            oCoupon.sCouponNo = sCouponNo;
            oCoupon.cValue = 300;
            oCoupon.iGuestClientId = iGuestClientId;
            oCoupon.dtValidEnd = new DateTime(2026, 12, 31);
            oCoupon.dtCreated = new DateTime(2026, 3, 5, 10, 15, 0);
            return oCoupon;
        }

        [Fact]
        public void DynamicCoupon_IsMadeAndFoundAgainByItsNumber_WithWhatItGives()
        {
            using (CTestDb db = new CTestDb())
            {
                // Item 1 goes both into the token's item list and into the Items table, because
                // sXML takes the token and its header carries the item name from the table.
                db.Token.lstItems.Add(new CItem { iItemId = 1, iParentItemId = 1, iRealParentItemId = 1 });
                db.Exec("INSERT INTO Items (iItemId, sName) VALUES (1, 'Hotel Dan')");
                db.Exec("INSERT INTO Clients (iItemId, sFullName, iLang) VALUES (1, 'Dana Levi', 1)");
                db.Exec("INSERT INTO CouponTypes (iItemId, iCouponId, sDesc) VALUES (1, 4, 'Spa voucher')");
                db.Exec("INSERT INTO ItemExtrasPriceList (iItemId, iExtraId, sDesc, cPrice) VALUES (1, 7, 'Massage', 250)");

                CDynamicCoupon oCoupon = NewCoupon(db, "C-1001", 1);
                oCoupon.lstCouponExtras.Add(new CDynamicCouponExtra { iExtraItemId = 1, iExtraId = 7, iQty = 2 });
                // Ins returns the new internal key: the first coupon gets 1 and the one inserted
                // right after gets 2, so keys count up from an empty table.
                int iKey = oCoupon.Ins();
                Assert.Equal(2, NewCoupon(db, "C-1002", 0).Ins());

                CDynamicCoupon oFound = new CDynamicCoupon();
                oFound._mdb = db.mdb;
                oFound.iCouponItemId = 1;
                // LoadFromDB is given only the coupon item and the internal key; number, type,
                // value, client, dates and extras all come from the stored rows.
                oFound.iCouponInternalKey = iKey;
                oFound.LoadFromDB();

                Assert.Equal(1, iKey);
                Assert.Equal("C-1001", oFound.sCouponNo);
                Assert.Equal(4, oFound.iCouponId);
                Assert.Equal(300m, oFound.cValue);
                Assert.Equal(1, oFound.iGuestClientId);
                Assert.Equal(new DateTime(2026, 12, 31), oFound.dtValidEnd);
                // bStatus was not set on either object by this test, yet it reads as true after
                // the load.
                Assert.True(oFound.bStatus);
                CDynamicCouponExtra oExtra = Assert.IsType<CDynamicCouponExtra>(Assert.Single(oFound.lstCouponExtras));
                Assert.Equal(7, oExtra.iExtraId);
                Assert.Equal(2, oExtra.iQty);

                // sXML pulls names from the other seeded tables: item name, client name and
                // language, coupon-type description and extra description. That is why those rows
                // were inserted before the coupon.
                string sXml = oFound.sXML(db.Token);
                Assert.Contains("<ResFormHeader><sItemName>Hotel Dan</sItemName>", sXml);
                Assert.Contains("<iLang>1</iLang>", sXml);
                Assert.Contains("<sCoupnDesc>Spa voucher</sCoupnDesc>", sXml);
                Assert.Contains("<CouponNo><iCouponId>4</iCouponId><sCouponNo>C-1001</sCouponNo></CouponNo>", sXml);
                Assert.Contains("<sGuestClientName>Dana Levi</sGuestClientName>", sXml);
                Assert.Contains("<Extra><sExtra>Massage</sExtra><iQty>2</iQty>", sXml);
            }
        }

        [Fact]
        public void CouponSeries_IsNumberedFromItsFirstNumber_AndASaleTakesItsFirstFreeCoupons()
        {
            using (CTestDb db = new CTestDb())
            {
                CCouponHeaderLine oSeries = new CCouponHeaderLine();
                oSeries.mdb = db.mdb;
                oSeries.iCouponId = 4;
                oSeries.sCouponSerialNoStart = "5001";
                oSeries.iQty = 3;
                oSeries.cValue = 100;
                oSeries.dtValidStart = new DateTime(2026, 1, 1);
                oSeries.dtValidEnd = new DateTime(2026, 12, 31);
                // InsUpd(1, 0, 0) creates a series for item 1, returns its series id 1 and writes
                // iQty coupon lines numbered up from the start number: 5001, 5002 and 5003.
                Assert.Equal(1, oSeries.InsUpd(1, 0, 0));

                oSeries.iQty = 2;
                // Called again with client 9 and series 1, InsUpd marks the first iQty (now 2)
                // lines of the series sold, with status 1 and client 9. The third line stays at 0,
                // and no second header is written, as the count below shows.
                Assert.Equal(1, oSeries.InsUpd(1, 9, 1));

                DataTable tbl = db.mdb.ds("SELECT sCouponNo, iStatus, iClientId FROM CouponLines WHERE iItemId = 1 AND iSeriesId = 1 ORDER BY iCouponInternalKey").Tables[0];
                Assert.Equal(new[] { "5001", "5002", "5003" }, new[] { tbl.Rows[0][0], tbl.Rows[1][0], tbl.Rows[2][0] });
                Assert.Equal(new object[] { (short)1, (short)1, (short)0 }, new[] { tbl.Rows[0][1], tbl.Rows[1][1], tbl.Rows[2][1] });
                Assert.Equal(9, Convert.ToInt32(tbl.Rows[1][2]));
                Assert.Equal(1, db.Count("CouponHeader"));

                // a first number that is no number makes no series; one past the int range numbers on from itself
                Func<string, CCouponHeaderLine> fnSeries = sStart => new CCouponHeaderLine { mdb = db.mdb, iCouponId = 4, sCouponSerialNoStart = sStart, iQty = 2, cValue = 100,
                    dtValidStart = new DateTime(2026, 1, 1), dtValidEnd = new DateTime(2026, 12, 31) };
                // A start number that does not parse as a number gives 0 and no series.
                Assert.Equal(0, fnSeries("A100").InsUpd(1, 0, 0));
                // A start beyond the Int32 range still makes series 2, and its coupons count up by
                // one from the start.
                Assert.Equal(2, fnSeries("9000000001").InsUpd(1, 0, 0));
                tbl = db.mdb.ds("SELECT sCouponNo FROM CouponLines WHERE iSeriesId = 2 ORDER BY iCouponInternalKey").Tables[0];
                Assert.Equal(new[] { "9000000001", "9000000002" }, new[] { tbl.Rows[0][0], tbl.Rows[1][0] });
            }
        }
    }
}
