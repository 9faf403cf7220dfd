using System;

namespace EZBrain
{
    /// <summary>A room of the dining room report on one day: its order, its guest, and its diners at each meal (aaMeals, by CMealsTypes' order).</summary>
    public class CDinningRoomRpt2_Line
    {
        public short iItemId;
        public int iOrderId;
        public int iReservationLineId;
        public short iRoomId;
        public string sClientName = "";
        public CRoomMeal[] aaMeals;
    }
}
