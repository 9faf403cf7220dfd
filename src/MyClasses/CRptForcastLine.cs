using System;
using System.Collections.Generic;

namespace MidaLia.MyClasses
{
    /// <summary>A day of the forecast (CRptForcast): the rooms, their arrivals, stays and departures, the guests, the activities by department and the meals.</summary>
    public class CRptForcastLine
    {
        public DateTime dtDate;
        public int iQtyRooms;
        public int iQtyOccRooms;
        public int iQtyDayUse;
        public int iCheckIn;
        public int iCheckOut;
        public int iStay;
        public int iAdults;
        public int iChilds;
        public int iInfants;
        public int iRoom_Expected;
        public int iRoom_InSite;
        public int iRoom_OffSite;
        public int iRoomGuest_CheckIn;
        public int iRoomGuest_CheckOut;
        public int iGuestAdults;
        public int iGuestChilds;
        public int iGuest_CheckIn;
        public int iGuest_CheckOut;
        public int iOther_Expected;
        public int iOther_InSite;
        public int iOther_OffSite;
        public Dictionary<int, CRptForcastDeptLine> lstDepts;
        public Dictionary<int, CRptForcastMealLine> lstMeals;
        public string sRemark = "";
    }
}
