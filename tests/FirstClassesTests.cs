/*
 * Checks four small classes, each against its own CTestDb. CStat computes occupancy averages over
 * a period, CtmpLineKeys maps off-line keys to new values, ReplicationLogEntity looks up a new key
 * by transaction, and CRptCols round-trips a column layout through a long parameter. Each test
 * seeds rows with raw SQL through db.Exec, calls the class, then reads the result back through the
 * class's own members or through db.mdb.
 */
using System;
using MidaLia.MyClasses;
using Xunit;

namespace MidaLia.Tests
{
    public class FirstClassesTests
    {
        [Fact]
        public void CStat_CountsTheBookedRoomsAndBedsOfAPeriod()
        {
            using (CTestDb db = new CTestDb())
            {
                // One room type of quantity 4 with 2 standard persons. The expected 40 rooms and
                // 80 beds equal 4 and 8 times the ten days between 1 and 11 March.
                db.Exec("INSERT INTO SubItems (iItemId, iSubItemId, iQty, iStandardPersons) VALUES (1, 1, 4, 2)");
                db.Exec("INSERT INTO Orders (iItemId, iOrderId) VALUES (1, 10)");
                // Order 11 and its line set iStatus 0, and the expected sums leave them out; order
                // 10 leaves iStatus unset.
                db.Exec("INSERT INTO Orders (iItemId, iOrderId, iStatus) VALUES (1, 11, 0)");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, dtStart, dtEnd, iAdults, iChilds, cPrice) VALUES (1, 10, '2026-03-02', '2026-03-04', 2, 1, 300)");
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, iStatus, dtStart, dtEnd, iAdults) VALUES (1, 11, 0, '2026-03-02', '2026-03-03', 2)");
                // This April line of order 10 lies outside the period, so it must add nothing to
                // the sums.
                db.Exec("INSERT INTO Reservations (iItemId, iOrderId, dtStart, dtEnd) VALUES (1, 10, '2026-04-02', '2026-04-04')");
                db.Exec("INSERT INTO RoomMaintenance (iItemId, iRoomId, dtStart, dtEnd) VALUES (1, 3, '2026-03-01', '2026-03-01')");

                // Fill loads the period's rows and CalcSums turns them into the averages, so both
                // must run before the averages are read.
                CStat oStat = new CStat(db.Token, db.mdb);
                Assert.True(oStat.Fill(1, new DateTime(2026, 3, 1), new DateTime(2026, 3, 11)));
                oStat.CalcSums();

                // the active order fills 3 room-nights of 3 beds (its check-out day counted), of 40 rooms and 80 beds
                Assert.Equal(3m / 40m, oStat.AvgRooms);
                // 3 nights (2, 3 and 4 March) times 3 persons (2 adults and 1 child) gives the 9
                // bed-nights.
                Assert.Equal(9m / 80m, oStat.AvgBegs);
            }
        }

        [Fact]
        public void CtmpLineKeys_MapsAnOffLineKeyToItsNewValue()
        {
            using (CTestDb db = new CTestDb())
            {
                CtmpLineKeys oKeys = new CtmpLineKeys(db.mdb);
                // Ins returns the new row's number; the second call's number is one more than the
                // first's.
                int iFirst = oKeys.Ins(1, EZCommon.eLineKeyType_t.Clients, 501);
                int iSecond = oKeys.Ins(1, EZCommon.eLineKeyType_t.Clients, 502);
                Assert.Equal(iFirst + 1, iSecond);
                // Only the row whose old value is 502 gets a new value; 501 keeps a null iNewVal,
                // which the DataTable shows as DBNull.Value.
                Assert.True(oKeys.UpdNewVal(1, EZCommon.eLineKeyType_t.Clients, 502, 9002));

                System.Data.DataTable dt = oKeys.ds(1, EZCommon.eLineKeyType_t.Clients).Tables[0];
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal(9002, dt.Select("iOldVal = 502")[0]["iNewVal"]);
                Assert.Equal(DBNull.Value, dt.Select("iOldVal = 501")[0]["iNewVal"]);
            }
        }

        [Fact]
        public void ReplicationLogEntity_FindsTheNewKeyOfItsTransactionOnly()
        {
            using (CTestDb db = new CTestDb())
            {
                // Key 15 is logged under transactions 7 and 8 with different new keys, so the
                // lookup must filter by transaction to return 4015 and not 5015.
                Assert.True(new ReplicationLogEntity(db.mdb, 7).LogLine(1, EZdb.eReplEntityType_t.Order, 15, 4015, 0));
                Assert.True(new ReplicationLogEntity(db.mdb, 8).LogLine(1, EZdb.eReplEntityType_t.Order, 15, 5015, 0));
                Assert.Equal(4015, new ReplicationLogEntity(db.mdb, 7).Get_iNewKey(7, EZdb.eReplEntityType_t.Order, 1, 15));
                // A Client lookup of the same key matches no line and returns 0.
                Assert.Equal(0, new ReplicationLogEntity(db.mdb, 7).Get_iNewKey(7, EZdb.eReplEntityType_t.Client, 1, 15));
            }
        }

        [Fact]
        public void CRptCols_KeepTheChosenColumnsInParamsLong()
        {
            using (CTestDb db = new CTestDb())
            {
                CRptCols oCols = new CRptCols();
                // Columns are separated by '~' and each column's fields by ';': table letter,
                // column name, width, a 0/1 flag and caption. The test reads the flag back as
                // bMetaDataCode.
                oCols.FromString("O;iOrderId;40;0;Order~C;sFullName;120;0;Client~R;_iStatus;30;1;Status");
                db.mdb.SetParamLong(1, "RptOrders_Edt", oCols.ToString());

                CRptCols oRead = new CRptCols();
                oRead.FromString(db.mdb.GetParamLong(1, "RptOrders_Edt"));
                // lstColls keeps the columns in the order they appear in the string.
                Assert.Equal(new[] { "iOrderId", "sFullName", "_iStatus" }, new System.Collections.Generic.List<string>(oRead.lstColls.Keys));
                Assert.Equal("C", oRead.lstColls["sFullName"].sTbl);
                Assert.Equal(120, oRead.lstColls["sFullName"].iWidth);
                Assert.True(oRead.lstColls["_iStatus"].bMetaDataCode);
            }
        }
    }
}
