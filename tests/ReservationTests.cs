using System;
using Xunit;

namespace MidaLia.Tests
{
    public class ReservationTests
    {
        [Fact]
        public void MoveInTotals_SumDebitsLessCreditsPerAccount()
        {
            CMoveIn_Totals oTotals = new CMoveIn_Totals();
            oTotals.Add(new CMoveInLine { sAccDebit1 = "1100", cAccDebit1 = 117m, sAccCredit1 = "4000", cAccCredit1 = 100m, sAccCredit2 = "2200", cAccCredit2 = 17m });
            oTotals.Add(new CMoveInLine { sAccDebit1 = "1100", cAccDebit1 = 50m, sAccCredit1 = "4000", cAccCredit1 = 50m, sAccDebit2 = "9999", cAccDebit2 = 0m });

            Assert.Equal(new object[] { "1100", "4000", "2200" }, oTotals.lstsAcc.ToArray());
            Assert.Equal(new object[] { 167m, -150m, -17m }, oTotals.lstcAcc.ToArray());
        }

        [Fact]
        public void RoomInfoDup_TakesTheNightsBoardBase_ElseTheLines()
        {
            CRoomInfo oInfo = new CRoomInfo();
            oInfo.Clear();
            oInfo.iBoardBase = 1;
            oInfo.iRoomId = 12;
            oInfo.aiDailyBoardBase = new short[] { 2, 3 };

            Assert.Equal(3, oInfo.Dup(1).iBoardBase);
            Assert.Equal(1, oInfo.Dup(2).iBoardBase);
            Assert.False(oInfo.Dup(1).Equals(oInfo.Dup(0)));
        }
    }
}
