namespace EZMisc
{
    /// <summary>The main window's boards (CInfoToken.MyPages): each marked when its data changed, to be shown afresh when it is next displayed.</summary>
    public class CMyPages
    {
        public class CPage
        {
            public bool bNeedRefreshDisply;
        }

        public CPage Reservations = new CPage();
        public CPage CalendarRooms = new CPage();
        public CPage ActivityBoard = new CPage();
        public CPage DayUseBoard = new CPage();
        public CPage ActvAirPortBoard = new CPage();
        public CPage AttractionsBoard = new CPage();
    }
}
