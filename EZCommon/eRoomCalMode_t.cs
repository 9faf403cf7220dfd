namespace EZCommon
{
    /// <summary>The mode of the rooms board: reservations, occupancy, cleanings, meals, attendance...</summary>
    public enum eRoomCalMode_t
    {
        Normal = 0,
        Calender = 1,
        ByCategories = 2,
        eOcp = 3,
        Client = 4,
        Cleanings = 5,
        CleaningSchedule = 6,
        NightCleaning = 7,
        Dinner = 8,
        KitchenOrders = 9,
        Attendance = 10
    }
}
