#if MAINWINDOW
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using EZCommon;
using EZMisc;
using EZResMgr.MyClasses;
using Xunit;

namespace MidaLia.Tests
{
    /// <summary>
    /// The rooms board of the main window. The board's HTML is what CRoomCalendar computes, through the page's
    /// sheet (CalendarRooms_2.xsl); its page's drop calls CalendarRooms.OnDragDrop (window.external).
    /// </summary>
    public class CalendarTests
    {
        private static readonly DateTime dtToday = DateTime.Today;

        /// <summary>The board as the main window computes it (CRoomCalendar), for the period from today.</summary>
        private static CRoomCalendar Calendar(CTestDb db, ePeriod_t ePeriod, CRoomsBoardFilter Filter)
        {
            CRoomCalendar RoomCal = new CRoomCalendar(db.Token, db.mdb, eRoomCalMode_t.Attendance);
            if (Filter != null)
                RoomCal._Filter = Filter;
            RoomCal.Init(dtToday, ePeriod, eRoomCalMode_t.Attendance);
            RoomCal.Fill(dtToday);
            return RoomCal;
        }

        /// <summary>The board's HTML (the rooms' rows and their nights' cells), through the page's sheet.</summary>
        private static XmlDocument Html(CTestDb db, CRoomCalendar RoomCal, ePeriod_t ePeriod)
        {
            XmlDocument docXml = new XmlDocument();
            docXml.LoadXml(RoomCal.GetXml(ePeriod));
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(EZMiscForms.XslFactory.XmlXslPath(db.Token, db.mdb, db.Token.eLang, "CalendarRooms_2.xsl"));
            StringWriter sw = new StringWriter();
            transform.Transform(docXml, null, sw);
            XmlDocument docHtml = new XmlDocument();
            docHtml.LoadXml("<html>" + sw + "</html>");
            return docHtml;
        }

        private static XmlElement Row(XmlDocument docHtml, short iRoomId)
        {
            return (XmlElement)docHtml.SelectSingleNode("//tr[@iRoomId='" + iRoomId + "']");
        }

        /// <summary>The order shown in room iRoomId's cell of night iDays from today; 0 where it is free.</summary>
        private static int Shown(XmlDocument docHtml, short iRoomId, int iDays)
        {
            foreach (XmlElement td in Row(docHtml, iRoomId).SelectNodes("td[@name='DragDrop']"))
                if (DateTime.Parse(td.GetAttribute("dtDate")) == dtToday.AddDays(iDays))
                {
                    Assert.Equal(td.GetAttribute("iOrderId") == "0", td.GetAttribute("class") == "BoardCell_Free");
                    return Convert.ToInt32(td.GetAttribute("iOrderId"));
                }
            throw new Exception("no cell of room " + iRoomId + " on " + ReservationTests.Day(iDays));
        }

        [Fact]
        public void Week_ShowsEachBookedRoomOnItsNights_AndTheFreeRoomsFree()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                ReservationTests.Booking(db, 7, 101, 1, 3, 100);
                XmlDocument docHtml = Html(db, Calendar(db, ePeriod_t.Week, null), ePeriod_t.Week);

                Assert.Equal(7, Row(docHtml, 101).SelectNodes("td[@name='DragDrop']").Count);
                Assert.Equal(new int[] { 0, 7, 7, 7, 0, 0, 0 }, new int[] { Shown(docHtml, 101, 0), Shown(docHtml, 101, 1), Shown(docHtml, 101, 2),
                    Shown(docHtml, 101, 3), Shown(docHtml, 101, 4), Shown(docHtml, 101, 5), Shown(docHtml, 101, 6) });
                for (int i = 0; i < 7; i++)
                    Assert.Equal(0, Shown(docHtml, 102, i));
            }
        }

        [Fact]
        public void PeriodAndRoomsGroup_ChangeTheNightsAndTheRoomsShown()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                ReservationTests.Booking(db, 7, 101, 1, 3, 100);
                XmlDocument docMonth = Html(db, Calendar(db, ePeriod_t.Month, null), ePeriod_t.Month);
                Assert.Equal(DateTime.DaysInMonth(dtToday.Year, dtToday.Month), Row(docMonth, 101).SelectNodes("td[@name='DragDrop']").Count);

                CRoomsBoardFilter Filter = new CRoomsBoardFilter();
                Filter.iRoomsGroup = 2;
                XmlDocument docGroup = Html(db, Calendar(db, ePeriod_t.Week, Filter), ePeriod_t.Week);
                Assert.Equal("display:none", Row(docGroup, 101).GetAttribute("style"));
                Assert.Equal("", Row(docGroup, 102).GetAttribute("style"));
            }
        }

        /// <summary>The board's window as the main window opens it, showing the week that RoomCal computed (its page is not drawn under Mono).</summary>
        private static CalendarRooms Board(CTestDb db, CRoomCalendar RoomCal)
        {
            CSettings oSettings = new CSettings();
            oSettings.Token = db.Token;
            oSettings.mdb = db.mdb;
            CalendarRooms frm = new CalendarRooms(oSettings, eRoomCalMode_t.Attendance);
            typeof(CalendarRooms).GetField("_RoomCal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(frm, RoomCal);
            return frm;
        }

        /// <summary>The cell id of room iRoomId's night iDays from today on RoomCal's board.</summary>
        private static string CellId(CRoomCalendar RoomCal, short iRoomId, int iDays)
        {
            return "Cell[" + RoomCal.RoomList.FindIndex(r => r.iRoomId == iRoomId) + "][" + (dtToday.AddDays(iDays) - RoomCal.dtStart).Days + "]";
        }

        [Fact]
        public void DragDrop_OntoAFreeRoom_MovesTheReservation_AndTheBoardShowsItThere()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                ReservationTests.Booking(db, 7, 101, 1, 3, 100);
                CRoomCalendar RoomCal = Calendar(db, ePeriod_t.Week, null);
                using (CalendarRooms frm = Board(db, RoomCal))
                    Assert.True(frm.OnDragDrop(CellId(RoomCal, 101, 1), CellId(RoomCal, 102, 2)));

                XmlDocument docHtml = Html(db, Calendar(db, ePeriod_t.Week, null), ePeriod_t.Week);
                for (int i = 0; i < 7; i++)
                {
                    Assert.Equal(0, Shown(docHtml, 101, i));
                    Assert.Equal(i >= 2 && i <= 4 ? 7 : 0, Shown(docHtml, 102, i));
                }
            }
        }

        [Fact]
        public void DragDrop_OntoARoomHeldOnOneOfTheNights_IsRefused()
        {
            using (CTestDb db = ReservationTests.Hotel())
            {
                ReservationTests.Booking(db, 7, 101, 1, 3, 100);
                ReservationTests.Booking(db, 8, 102, 3, 3, 100);
                CRoomCalendar RoomCal = Calendar(db, ePeriod_t.Week, null);
                string sMsg = null;
                Timer tm = new Timer();
                tm.Interval = 50;
                tm.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.Visible && f.Name == "frmMsg")
                        {
                            tm.Stop();
                            sMsg = f.Text;
                            ((Button)f.Controls.Find("bt1", true)[0]).PerformClick();
                            return;
                        }
                };
                tm.Start();
                bool bMoved;
                using (CalendarRooms frm = Board(db, RoomCal))
                    bMoved = frm.OnDragDrop(CellId(RoomCal, 101, 1), CellId(RoomCal, 102, 1));
                tm.Dispose();

                Assert.False(bMoved);
                Assert.NotNull(sMsg);
                XmlDocument docHtml = Html(db, Calendar(db, ePeriod_t.Week, null), ePeriod_t.Week);
                Assert.Equal(new int[] { 7, 7, 7, 0, 0, 8 }, new int[] { Shown(docHtml, 101, 1), Shown(docHtml, 101, 2), Shown(docHtml, 101, 3),
                    Shown(docHtml, 102, 1), Shown(docHtml, 102, 2), Shown(docHtml, 102, 3) });
            }
        }
    }
}
#endif
