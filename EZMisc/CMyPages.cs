namespace EZMisc
{
    /// <summary>The pages of the main window that a change elsewhere marks for redrawing (CMyPage.bNeedRefreshDisply).</summary>
    public class CMyPages
    {
        public CMyPage Reservations = new CMyPage();
        public CMyPage CalendarRooms = new CMyPage();
        public CMyPage ActivityBoard = new CMyPage();
        public CMyPage DayUseBoard = new CMyPage();
        public CMyPage ActvAirPortBoard = new CMyPage();
        public CMyPage AttractionsBoard = new CMyPage();
    }
}
