namespace EZCommon
{
    /// <summary>A meal type's code, as the dining room report asks for it.</summary>
    public enum eRoomMeals
    {
        Breakfast = 1,
        Lunch = 2,
        Dinner = 3
    }
}
