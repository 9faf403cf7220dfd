namespace EZCommon
{
    /// <summary>The mode of the rooms board: reservations, occupancy, cleanings, meals, attendance...</summary>
    public enum eRoomCalMode_t
    {
        Normal = 0,
        // the board of the reservations: the main window opens it as eOcp; the board shows its rooms and nights as Attendance,
        // and acts on their clicks as Client (and prints its day's rooming list as Calender)
        eOcp = 1, Calender = 1, Client = 1, Attendance = 1,
        ByCategories = 2,
        Cleanings = 5,
        CleaningSchedule = 6,
        NightCleaning = 7,
        Dinner = 8,
        KitchenOrders = 9
    }
}
